using System;
#pragma warning disable CA1416
using QUAROZO.Utilities;

namespace QUAROZO.Domain.Utilities;

internal record OsVersion(int Major, int Minor, int Build, int UpdateBuildRevision, bool IsServer);

internal class SystemInfo
{
    private const int OS_ANYSERVER = 29;

    /// <summary>
    /// IsOS is imported by ordinal 437 from shlwapi.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("shlwapi.dll", SetLastError = true, EntryPoint = "#437")]
    private static extern bool IsOS(int os);

    public static OsVersion GetVersion()
    {
        var version = Environment.OSVersion.Version;
        // UBR is read from the registry because Environment.OSVersion does not include it; -1
        // means the value was missing or not an int.
        var reg    = RegistryUtils.GetRegistryValue(Microsoft.Win32.Registry.LocalMachine, "SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion", "UBR");
        int UpdateBuildRevision = -1;

        if (reg is int i)
        {
            UpdateBuildRevision = i;
        }

        // Windows 11 still reports major version 10, so builds of 22000 and above are reported as
        // 11.
        return new OsVersion(version.Build >= 22000 ? 11 : version.Major, version.Minor, version.Build, UpdateBuildRevision, IsWindowsServer());
    }

    //
    // Summary:
    //     Indicates whether the current application is running on Windows Server.
    //
    // Returns:
    //     true if the current application is running on Windows Server; false if the current
    //     application is running on a Windows client operating system.
    public static bool IsWindowsServer()
    {
        return IsOS(OS_ANYSERVER);
    }
}
