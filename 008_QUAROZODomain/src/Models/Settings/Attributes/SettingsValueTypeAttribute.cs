/*
 * Class-level attribute naming a CLR type. Setting converts incoming string values to that type
 * with Convert.ChangeType.
 */
using System;

namespace QUAROZO.Domain.Models.Settings.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class SettingsValueTypeAttribute : Attribute
    {
        public SettingsValueTypeAttribute(Type value)
        {
            this._value = value;
        }

        private readonly Type _value;
        public Type Value
        {
            get { return _value; }
        }
    }
}
