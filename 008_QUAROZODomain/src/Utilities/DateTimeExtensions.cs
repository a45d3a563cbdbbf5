/*
 * Rounds a DateTime down to a whole multiple of a span, counted in ticks from DateTime.MinValue; a
 * zero span and the extreme values are returned unchanged.
 */
using System;

namespace QUAROZO.Domain.Utilities
{
    public static class DateTimeExtensions
    {
        public static DateTime Truncate(this DateTime dateTime, TimeSpan timeSpan)
        {
            if (timeSpan == TimeSpan.Zero) return dateTime;
            if (dateTime == DateTime.MinValue || dateTime == DateTime.MaxValue) return dateTime;
            return dateTime.AddTicks(-(dateTime.Ticks % timeSpan.Ticks));
        }
    }
}
