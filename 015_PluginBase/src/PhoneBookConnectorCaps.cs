/*
 * Flag bits for phonebook connector capabilities; no member has the value zero.
 */
using System;

namespace PluginBase
{
    [Flags]
    public enum PhoneBookConnectorCaps
    {
        CanAddEntry = 0x0001,
        HasSettingsDialog = 0x0002,
        HasGetList = 0x0004
    }


}
