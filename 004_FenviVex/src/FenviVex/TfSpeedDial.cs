namespace FenviVex
{
    /// <summary>
    /// One speed dial button's data. _currentState is the last PhoneState of _Number
    /// (0 unknown, 1 free, 2 on the phone, 3 ringing).
    /// </summary>
    public class TfSpeedDial
    {
        public string _Number;
        public string _label;
        public string _jid;
        public bool _intern;
        public int _currentState;
    }
}
