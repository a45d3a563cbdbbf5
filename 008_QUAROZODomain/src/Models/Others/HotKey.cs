namespace QUAROZO.Domain.Models.Others
{
    /// <summary>
    /// A keyboard shortcut for one client action, as the settings hold it; a provisioned one can be
    /// read-only. ExtraData carries the action's argument (the redirection profile id).
    /// </summary>
    public class HotKey
    {
        public HotKeyActionType Id { get; set; }
        public string Description { get; set; }
        public string Shortcut { get; set; }
        public string ExtraData { get; set; }
        public bool IsClientOnly { get; set; }
        public bool IsReadOnly { get; set; }
    }
}
