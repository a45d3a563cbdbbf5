using System;

namespace QUAROZO.Utilities
{
    public static class Converter
    {
        /// <summary>
        /// Unix seconds (UTC) as local time, e.g. from the native engines' time stamps.
        /// </summary>
        public static DateTime UnixTimeSecondsUtcToLocalTime(long unixTimeSeconds)
        {
            return DateTimeOffset.FromUnixTimeSeconds(unixTimeSeconds).LocalDateTime;
        }
    }
}
