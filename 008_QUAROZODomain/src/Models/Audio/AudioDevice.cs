/*
 * Describes an audio device by names, id and index; the attributes mark the properties the
 * settings code handles, and two static strings are fixed markers.
 */
using QUAROZO.Domain.Models.Settings.Attributes;

namespace QUAROZO.Domain.Models.Audio;

[SettingsAware]
public class AudioDevice
{
    public static readonly string DefaultCommunicationDevice = "defaulCommunicationDevice";
    public static readonly string DefaultDevice = "defaulDevice";

    [SettingsElement]
    public string FriendlyName { get; set; }

    [SettingsElement]
    public string DeviceFriendlyName { get; set; }

    [SettingsElement]
    public string DeviceId { get; set; }

    public int WmmeIndex { get; set; }
}
