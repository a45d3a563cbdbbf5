// Stand-in for OutlookInterop (the client's Outlook calendar and mail wrapper over Outlook's COM automation):
// only the types and members the client calls. Outlook itself is not rebuilt: without it, connecting fails,
// no calendars or appointments are found and no mail is sent, which the client treats as "Outlook not running".
using System.Collections.Specialized;

namespace OutlookInterop
{
    public enum OutlookBusyStatus
    {
        olFree,
        olBusy
    }

    public class OutlookAppointment
    {
        public string Subject { get; set; }
        public string Location { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public bool Private { get; set; }
        public OutlookBusyStatus Status { get; set; }
    }

    public class OutlookFolderInfo
    {
        public string EntryID { get; set; }
        public bool Selected { get; set; }
    }

    public delegate void OutlookEventHandler();

    /// <summary>Outlook's calendar and application events, as the wrapper passes them on.</summary>
    public class OutlookEvents
    {
#pragma warning disable CS0067 // raised by Outlook, which this stand-in does not run
        public event OutlookEventHandler CalendarItemAdd;
        public event OutlookEventHandler CalendarItemChange;
        public event OutlookEventHandler CalendarItemRemove;
        public event OutlookEventHandler OutlookQuit;
        public event OutlookEventHandler OutlookStart;
#pragma warning restore CS0067
    }

    public class OutlookWrapper
    {
        public OutlookEvents _events = new OutlookEvents();

        public bool ConnectOutlook(string consumerId) => false;
        public void DisconnectOutlook(string consumerId) { }
        public void EstablishCalendarEventListeners() { }
        public void LoadTermine(StringCollection calendarEntryIds, List<OutlookAppointment> appointments, List<OutlookAppointment> appointmentsFullDay) { }
        public List<OutlookFolderInfo> LoadCalendars() => new List<OutlookFolderInfo>();
        public bool SendEmailWithAttachment(bool showDialog, string emailAddress, string subject, string body, string attachmentPath) => false;
    }
}
