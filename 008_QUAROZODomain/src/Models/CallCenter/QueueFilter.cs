using QUAROZO.Domain.Models.Messaging;

namespace QUAROZO.Domain.Models.CallCenter;

/// <summary>
/// Id and name pair used to filter by queue.
/// </summary>
public class QueueFilter
{
    public int Id { get; set; }
    public string Name {  get; set; }
}
