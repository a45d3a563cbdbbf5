/*
 * Marker attribute with no data, applicable to classes only.
 */
using System;

namespace QUAROZO.Domain.Models.Settings.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class SettingsAwareAttribute : Attribute
    {
    }
}
