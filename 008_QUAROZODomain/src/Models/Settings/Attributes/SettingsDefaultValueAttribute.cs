/*
 * Class-level attribute holding a setting's default value as an object. Setting falls back to it
 * when a stored string cannot be converted.
 */
using System;

namespace QUAROZO.Domain.Models.Settings.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class SettingsDefaultValueAttribute : Attribute
    {
        public SettingsDefaultValueAttribute(object value)
        {
            this._value = value;
        }

        private object _value;
        public object Value
        {
            get { return _value; }
        }
    }
}
