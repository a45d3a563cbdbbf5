/*
 * Flag bits for an event connector's capabilities, combined with bitwise OR.
 */
using System;

namespace PluginBase
{
    [Flags]
    public enum EventConnectorCaps
    {
        None = 0,
        IsDefaultActive = 0x0001,
        HasSettingsDialog = 0x0002,
        InitialzeSettingsWhenCreated = 0x0004
    }
}
