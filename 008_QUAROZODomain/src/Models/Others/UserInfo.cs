/*
 * Holds user account details. UserAccountId is a plain int that defaults to 0, while customer,
 * section and participant IDs are nullable and can be absent.
 */
using QUAROZO.Domain.Models.Messaging;
using QUAROZO.Domain.Utilities;

namespace QUAROZO.Domain.Models.Others
{
    public class UserInfo
    {
        public int? CustomerId { get; set; }
        public int? SectionId { get; set; }
        public int UserAccountId { get; set; }
        public int? ParticipantId { get; set; }

        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Username { get; set; }
    }
}
