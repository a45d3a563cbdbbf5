/*
 * Class-level attribute carrying one boolean flag, fixed by the constructor because its setter is
 * private.
 */
using System;

namespace QUAROZO.Domain.Models.Settings.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class SettingsForceDefaultIfEmptyStringAttribute : Attribute
    {
        public SettingsForceDefaultIfEmptyStringAttribute(bool value)
        {
            Value = value;
        }

        public bool Value { get; private set; }
    }
}
