/*
 * Holds a codec's name and whether it is active.
 */
namespace QUAROZO.Domain.Models.Audio;

public class AudioCodec
{
    public string Name { get; set; }
    public bool Active { get; set; }
}
