/*
 * Describes one call that passed through a queue: caller, agent, section, wait and call durations,
 * status, and the attached CallHistoryInfo. It raises no change events itself. UpdateWith
 * refreshes an existing item from a newer copy.
 */
using QUAROZO.Domain.Models.CallHistory;
using System;

namespace QUAROZO.Domain.Models.CallCenter;

public class QueueCallHistoryItem
{
    public int CallLogId { get; set; }
    public int CustomerId { get; set; }
    public DateTime? CallTime { get; set; }
    public int? SectionId { get; set; }
    public string SectionName { get; set; }
    public TimeSpan? WaitDuration { get; set; }
    public TimeSpan? CallDuration { get; set; }
    public int QueueId { get; set; }
    public string QueueName { get; set; }
    public string QueueNumber { get; set; }
    public int? AgentUserAccountId { get; set; }
    public string AgentFirstName { get; set; }
    public string AgentLastName { get; set; }
    public string AgentExtension { get; set; }
    public string CallerName { get; set; }
    public string CallerNumber { get; set; }
    public QueueCallStatusType CallStatus { get; set; }
    public CallHistoryInfo InfoData { get; set; }

    /// <summary>
    /// Copies every field except CallLogId. InfoData is merged in place rather than replaced, so
    /// anything holding or subscribed to the existing CallHistoryInfo keeps seeing it.
    /// </summary>
    public void UpdateWith(QueueCallHistoryItem queueCallHistoryItem)
    {
        CustomerId = queueCallHistoryItem.CustomerId;
        CallTime = queueCallHistoryItem.CallTime;
        SectionId = queueCallHistoryItem.SectionId;
        SectionName = queueCallHistoryItem.SectionName;
        WaitDuration = queueCallHistoryItem.WaitDuration;
        CallDuration = queueCallHistoryItem.CallDuration;
        QueueId = queueCallHistoryItem.QueueId;
        QueueName = queueCallHistoryItem.QueueName;
        QueueNumber = queueCallHistoryItem.QueueNumber;
        AgentUserAccountId = queueCallHistoryItem.AgentUserAccountId;
        AgentFirstName = queueCallHistoryItem.AgentFirstName;
        AgentLastName = queueCallHistoryItem.AgentLastName;
        AgentExtension = queueCallHistoryItem.AgentExtension;
        CallerName = queueCallHistoryItem.CallerName;
        CallerNumber = queueCallHistoryItem.CallerNumber;
        CallStatus = queueCallHistoryItem.CallStatus;

        // Both this item's InfoData and the argument's must be non-null, or this line throws.
        // CallHistoryInfo.UpdateWith leaves Id, CallbackStatus and Comment untouched.
        InfoData.UpdateWith(queueCallHistoryItem.InfoData);
    }
}
