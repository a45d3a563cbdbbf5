/*
 * Time range filter whose display text comes from localization keys through the type converter;
 * values 0 to 3 are explicit.
 */
using QUAROZO.Language;
using System.ComponentModel;

namespace QUAROZO.Domain.Models.Others
{
    [TypeConverter(typeof(EnumLocalizationConverter))]
    public enum TimeFilter
    {
        [EnumLocalization("Common_Filter_TimeAll")]
        All = 0,
        [EnumLocalization("Common_Filter_TimeToday")]
        Today = 1,
        [EnumLocalization("Common_Filter_TimeLastSeven")]
        LastSeven = 2,
        [EnumLocalization("Common_Filter_TimeLastThirty")]
        LastThirty = 3,
    }
}
