/*
 * Where a setting lives: local or server database, registry, or not persisted.
 */
using Microsoft.Win32;
using PhoneNumbers;
using QUAROZO.Domain.Models.Others;

namespace QUAROZO.Domain.Models.Settings
{
    public enum StoreTargetType
    {
        DatabaseLocal,
        DatabaseServer,
        Registry,
        NonPersistant
    }
}
