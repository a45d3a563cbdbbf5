/*
 * Plain data holder for a participant's ids and names; only UserAccountId is non-nullable, every
 * other member may be null.
 */
namespace QUAROZO.Domain.Models.Others
{
    public class ParticipantInfo
    {
        public int? CustomerId { get; set; }
        public int? SectionId { get; set; }
        public int UserAccountId { get; set; }
        public int? MainSipId { get; set; }
        public string? DisplayName { get; set; }
        public string? ImUsername { get; set; }
    }

}
