/*
 * Lists agent first and last name and caller name and number fields.
 */
namespace QUAROZO.Domain.Models.CallCenter
{
    public enum CallHistoryTypeType
    {
        AgentFirstName,
        AgentLastName,
        CallerName,
        CallerNumber,
    }
}
