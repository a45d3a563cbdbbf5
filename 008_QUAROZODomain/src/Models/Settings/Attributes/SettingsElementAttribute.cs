/*
 * Marker attribute with no data, applicable to properties only.
 */
using System;

namespace QUAROZO.Domain.Models.Settings.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class SettingsElementAttribute : Attribute
    {
    }
}
