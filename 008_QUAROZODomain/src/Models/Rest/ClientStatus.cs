/*
 * Holds a client-locked flag, an update suggestion, a user message and further properties by name.
 */
namespace QUAROZO.Domain.Models.Rest
{
    public class ClientStatus
    {
        public bool ClientLocked { get; set; }
        public bool UpdateSuggested { get; set; }
        public string UserMessage { get; set; }
        public IDictionary<string, object> AdditionalProperties { get; set; }
    }
}
