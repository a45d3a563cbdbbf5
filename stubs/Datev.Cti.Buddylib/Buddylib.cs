// Stand-in for the DATEV CTI type library (Datev.Cti.Buddylib, a COM interop assembly installed with DATEV):
// only the types and members the client calls. DATEV itself is not rebuilt; without it no notification object
// is found in the running object table, so the client's DATEV link stays idle.
namespace Datev.Cti.Buddylib
{
    public enum ENUM_CALLSTATE
    {
        CST_IDLE,
        CST_TALKING,
        CST_MISSED,
        CTI_TELEPHONIESTART,
        CTI_TELEPHONIELAEUFT,
        CTI_TELEPHONIEEND
    }

    public enum ENUM_DIRECTION
    {
        CTI_ENUM_INIT,
        CTI_Eingehend,
        CTI_Ausgehend
    }

    /// <summary>The data of one call as DATEV and the client exchange it.</summary>
    public interface IDatevCtiData
    {
        string CallID { get; set; }
        string SyncID { get; set; }
        string CalledNumber { get; set; }
        string AdressatenId { get; set; }
        string Adressatenname { get; set; }
        string DataSource { get; set; }
        string Note { get; set; }
        DateTime Begin { get; set; }
        DateTime End { get; set; }
        ENUM_CALLSTATE CallState { get; set; }
        ENUM_DIRECTION Direction { get; set; }
    }

    public class CallData : IDatevCtiData
    {
        public string CallID { get; set; } = string.Empty;
        public string SyncID { get; set; } = string.Empty;
        public string CalledNumber { get; set; } = string.Empty;
        public string AdressatenId { get; set; } = string.Empty;
        public string Adressatenname { get; set; } = string.Empty;
        public string DataSource { get; set; } = string.Empty;
        public string Note { get; set; } = string.Empty;
        public DateTime Begin { get; set; }
        public DateTime End { get; set; }
        public ENUM_CALLSTATE CallState { get; set; }
        public ENUM_DIRECTION Direction { get; set; }
    }

    /// <summary>Implemented by the client: DATEV asks it to dial or drop a call.</summary>
    public interface IDatevCtiControl
    {
        void Dial(object pCallData);
        void Drop(object pCallData);
    }

    /// <summary>Implemented by the client: DATEV asks it for the data of a journal entry.</summary>
    public interface IDatevCtiHistory
    {
        void GetCallData(object pCallData);
    }

    /// <summary>Implemented by DATEV: the client tells it of calls and journal entries.</summary>
    public interface IDatevCtiNotification
    {
        void NewCall(object pCallData);
        void CallStateChanged(object pCallData);
        void NewJournal(object pCallData);
    }
}
