/*
 * Class-level attribute carrying a string value fixed at construction; Value only has a getter.
 */
using System;

namespace QUAROZO.Domain.Models.Settings.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class SettingsKeyAttribute : Attribute
    {
        public SettingsKeyAttribute(string value)
        {
            this._value = value;
        }

        private string _value;
        public string Value
        {
            get { return _value; }
        }
    }
}
