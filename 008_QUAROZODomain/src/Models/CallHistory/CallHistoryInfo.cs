/*
 * Holds a callback status and a comment for a call, together with related ids, a version and
 * timestamps. Only CallbackStatus and Comment raise PropertyChanged, and only when their value
 * actually changes.
 */
using System;
using System.ComponentModel;

namespace QUAROZO.Domain.Models.CallHistory;

public class CallHistoryInfo : INotifyPropertyChanged
{
    private CallerHistoryInfoCallbackStatusType _callbackStatus;
    private string _comment;

    public int? Id { get; set; }
    public int? Version { get; set; }
    public int? QueueCallLogId { get; set; }
    public long? CallHistoryId { get; set; }
    public long? OutgoingCallHistoryId { get; set; }
    public DateTime? CreatedTimestamp { get; set; }
    public DateTime? LastModifiedCallbackStatusTimestamp { get; set; }
    public CallerHistoryInfoCallbackStatusType CallbackStatus
    {
        get
        {
            return _callbackStatus;
        }
        set
        {
            // Because the value is compared before it is stored, assigning the same status again
            // raises no event, unlike the setters in CallCenterQueue.
            if (_callbackStatus != value)
            {
                _callbackStatus = value;
                OnPropertyChanged(nameof(CallbackStatus));
            }
        }
    }
    public string Comment
    {
        get
        {
            return _comment;
        }
        set
        {
            // String != compares contents, so an equal string held in a different instance raises
            // nothing either.
            if (_comment != value)
            {
                _comment = value;
                OnPropertyChanged(nameof(Comment));
            }
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;
    private void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Copies only the ids, version and timestamps. Id, CallbackStatus and Comment keep their local
    /// values. The copied properties are auto-properties, so no PropertyChanged fires here.
    /// </summary>
    public void UpdateWith(CallHistoryInfo callHistoryInfo)
    {
        Version = callHistoryInfo.Version;
        QueueCallLogId = callHistoryInfo.QueueCallLogId;
        CallHistoryId = callHistoryInfo.CallHistoryId;
        OutgoingCallHistoryId = callHistoryInfo.OutgoingCallHistoryId;
        CreatedTimestamp = callHistoryInfo.CreatedTimestamp;
        LastModifiedCallbackStatusTimestamp = callHistoryInfo.LastModifiedCallbackStatusTimestamp;
    }
}
