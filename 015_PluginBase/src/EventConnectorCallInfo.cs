/*
 * Carries the details of one call that EventPluginManager passes to an event connector's call
 * handlers. Each property starts at a marker value: empty strings, CallId -1, DateTime.MinValue
 * for the three times, and the undefined direction and end reason. A handler can compare against
 * these markers to tell an unset field from one that was filled in. Duration and IsIntern start at
 * 0 and false.
 */
using System;

namespace PluginBase
{
    public class EventConnectorCallInfo
    {
        public string MyNumber { get; set; } = string.Empty;
        public string MyName { get; set; } = string.Empty;
        public string CallerNumber { get; set; } = string.Empty;
        public string CallerName { get; set; } = string.Empty;
        public int CallId { get; set; } = -1;
        public string UniqueCallId { get; set; } = string.Empty;
        public DateTime CallConnectedTime { get; set; } = DateTime.MinValue;
        public DateTime CallStartTime { get; set; } = DateTime.MinValue;
        public DateTime CallEndTime { get; set; } = DateTime.MinValue;
        public int Duration { get; set; }
        public bool IsIntern { get; set; }
        public EventConnectorCallDirection CallDirection { get; set; } = EventConnectorCallDirection.CallDirectionUndefined;
        public EventConnectorCallEndReason CallEndReason { get; set; } = EventConnectorCallEndReason.CallEndReasonUndefined;

        public EventConnectorCallInfo() { }
    }
}
