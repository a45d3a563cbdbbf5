/*
 * Builds a one-line, localized description of a ContactSource's replication schedule for display.
 * Each schedule kind maps to a localized resource string. The periodic kind adds a prefix, the
 * cyclic value and a unit name. If nothing was appended, an undefined-schedule label is used. When
 * a last run time is set, it is appended after a comma. A null source yields an empty string.
 */
using QUAROZO.Domain.Models.Contacts;
using QUAROZO.Domain.Services.Contacts;
using QUAROZO.Language;
using System;
using System.Globalization;
using System.Text;
using System.Windows.Data;

namespace WinClient.Converter
{
    public sealed class ContactReplicationScheduleToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // This cast lets null through, which leads to an empty result, but a bound value of
            // any other type throws.
            ContactSource source = (ContactSource)value;
            var result = string.Empty;
            var sb = new StringBuilder();
            if (source != null)
            {
                switch (source.ReplicationSchedule)
                {
                    case ContactRepository.ReplicationSchedule.Daily:
                        sb.Append(QUAROZO.Language.Localization.GetString("ContactSource_ScheduleDaily"));
                        break;
                    case ContactRepository.ReplicationSchedule.Weekly:
                        sb.Append(QUAROZO.Language.Localization.GetString("ContactSource_ScheduleWeekly"));
                        break;
                    case ContactRepository.ReplicationSchedule.Monthly:
                        sb.Append(QUAROZO.Language.Localization.GetString("ContactSource_ScheduleMonthly"));
                        break;
                    case ContactRepository.ReplicationSchedule.Manually:
                        sb.Append(QUAROZO.Language.Localization.GetString("ContactSource_ScheduleManually"));
                        break;
                    case ContactRepository.ReplicationSchedule.Periodic:
                        // Example: a cyclic value of 15 with unit Minutes gives the prefix, " 15 "
                        // and the minute label. A unit outside the three listed leaves only the
                        // prefix, the value and a trailing space.
                        sb.Append(QUAROZO.Language.Localization.GetString("ContactSource_ScheduleReplicationInfoPrefix") + " " + source.ReplicationCyclicValue.ToString() + " ");
                        switch (source.ReplicationCyclicUnit)
                        {
                            case ContactRepository.ReplicationCyclicUnit.Minutes:
                                sb.Append(QUAROZO.Language.Localization.GetString("ContactSource_ScheduleUnitMinute"));
                                break;
                            case ContactRepository.ReplicationCyclicUnit.Hours:
                                sb.Append(QUAROZO.Language.Localization.GetString("ContactSource_ScheduleUnitHour"));
                                break;
                            case ContactRepository.ReplicationCyclicUnit.Days:
                                sb.Append(QUAROZO.Language.Localization.GetString("ContactSource_ScheduleUnitDay"));
                                break;
                        }
                        break;
                }
                // This covers schedule kinds outside the listed cases, and localized strings that
                // come back empty or whitespace.
                if (string.IsNullOrWhiteSpace(sb.ToString()))
                {
                    sb.Append(QUAROZO.Language.Localization.GetString("ContactSource_ScheduleUndefined"));
                }
                result = sb.ToString();

                // DateTime.MinValue is treated as having no last run, so no last-run part is
                // added.
                if (source.LastRun != DateTime.MinValue)
                {
                    // The fixed day.month.year format with 24-hour time ignores the culture
                    // argument passed to the converter.
                    result += ", " + QUAROZO.Language.Localization.GetString("ContactSource_LastReplicationLabel") + " " + source.LastRun.ToString("dd.MM.yyyy HH:mm:ss");
                }
            }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
