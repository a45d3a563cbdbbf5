/*
 * Enums for call center queues: search attributes, call status, callback filters shown with
 * localized text, and agent status.
 */
using QUAROZO.Language;
using System.ComponentModel;

namespace QUAROZO.Domain.Models.CallCenter
{
    public enum CallHistorySearchTextAttributeType
    {
        ParticipantName,
        Name,
        Number,
    }

    public enum QueueCallStatusType
    {
        InConversation,
        Completed,
        Waiting,
        Missed
    }

    /// <summary>
    /// The converter shows each member by its resource key in EnumLocalization rather than by its
    /// member name.
    /// </summary>
    [TypeConverter(typeof(EnumLocalizationConverter))]
    public enum CallbackTypeFilter
    {
        [EnumLocalization("Common_Filter_CallbackTypeAll")]
        All,
        [EnumLocalization("Common_Filter_CallbackTypeRequested")]
        CallbackRequested,
        [EnumLocalization("Common_Filter_CallbackTypeInProgress")]
        CallbackInProgress,
        [EnumLocalization("Common_Filter_CallbackTypeCompleted")]
        CallbackCompleted,
    }

    public enum CallCenterAgentStatusType
    {
        Offline = 0,
        Active = 1,
        Paused = 2,
        Reworking = 3,
        /// <summary>
        /// Values are explicit, so casting an integer gives a named member only for 0–3, 42 and 99.
        /// </summary>
        Unpause = 42,
        Unknown = 99,
    }



}
