/*
 * Maps one row of the AudioProfile table: a named set of render, capture and ringtone devices,
 * each stored as an identifier plus a display name, with an optional volume for each.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace QUAROZO.Domain.Models.Database.Settings
{
    [Table("AudioProfile")]
    public class AudioProfile
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string RenderDevice { get; set; }
        public string RenderDeviceName { get; set; }
        public string CaptureDevice { get; set; }
        public string CaptureDeviceName { get; set; }
        public string RingtoneDevice { get; set; }
        public string RingtoneDeviceName { get; set; }
        public long? RenderVolume { get; set; }
        public long? CaptureVolume { get; set; }
        public long? RingtoneVolume { get; set; }
        /// <summary>
        /// Active and IsDefault are nullable integers rather than booleans, so a missing value
        /// reads as null and not as false.
        /// </summary>
        public long? Active { get; set; }
        public long? IsDefault { get; set; }
    }
}
