/*
 * Class-level attribute naming where a setting is stored. Setting reads it at construction to
 * choose the local database, the server or the registry when saving.
 */
using System;

namespace QUAROZO.Domain.Models.Settings.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class SettingsStoreTargetAttribute : Attribute
    {
        public SettingsStoreTargetAttribute(StoreTargetType value)
        {
            _value = value;
        }

        private StoreTargetType _value;
        public StoreTargetType Value
        {
            get { return _value; }
        }
    }
}
