/*
 * Type converter that turns enum values into display strings: for a string target it reads the
 * first DescriptionAttribute on the value's field, such as EnumLocalizationAttribute, and falls
 * back to the member name when there is none or its text is empty.
 */
using System;
using System.ComponentModel;

namespace QUAROZO.Language
{
    public class EnumLocalizationConverter : EnumConverter
    {
        public EnumLocalizationConverter(Type type) : base(type) {}

        public override object? ConvertTo(ITypeDescriptorContext? context, System.Globalization.CultureInfo? culture, object? value, Type destinationType) {
            if (destinationType != typeof(string)) {
                return base.ConvertTo(context, culture, value, destinationType);
            }

            // A null value, an undefined numeric value such as "5", or combined flags such as "A,
            // B" match no single field, so those go to the base converter.
            var fieldInfo = value?.GetType().GetField(value.ToString()!);
            if (fieldInfo == null) {
                return base.ConvertTo(context, culture, value, destinationType);
            }

            // Inherited attributes are not searched, and only the first match is used.
            var attributeArray = (DescriptionAttribute[])fieldInfo.GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (attributeArray.Length == 0 || string.IsNullOrEmpty(attributeArray[0].Description)) {
                return value!.ToString();
            }

            return attributeArray[0].Description;
        }
    }
}
