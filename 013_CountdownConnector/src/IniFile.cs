/*
 * Reads and writes an INI file through the kernel32 profile-string functions, using the section
 * "general" when none is given. The constructor turns the path into an absolute one. Deleting
 * passes a null value to remove a key, or a null key to remove a whole section, as the Windows API
 * defines.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace CountdownConnector
{
    class IniFile
    {
        string Path;
        string DefaultSection = "general";

        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        static extern long WritePrivateProfileString(string Section, string Key, string Value, string FilePath);
        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        static extern int GetPrivateProfileString(string Section, string Key, string Default, StringBuilder RetVal, int Size, string FilePath);

        public IniFile(string IniPath)
        {
            Path = new FileInfo(IniPath).FullName;
        }

        /// <summary>
        /// The buffer holds 255 characters, so longer values come back truncated. A missing key
        /// returns the empty default.
        /// </summary>
        public string Read(string Key, string? Section = null)
        {
            var RetVal = new StringBuilder(255);
            GetPrivateProfileString(Section ?? DefaultSection, Key, "", RetVal, 255, Path);
            return RetVal.ToString();
        }

        public void Write(string Key, string Value, string? Section = null)
        {
            WritePrivateProfileString(Section ?? DefaultSection, Key ?? String.Empty, Value ?? String.Empty, Path);
        }

        public void DeleteKey(string Key, string? Section = null)
        {
            // A null value makes WritePrivateProfileString remove the key.
            WritePrivateProfileString(Section ?? DefaultSection, Key, null!, Path);
        }

        public void DeleteSection(string? Section = null)
        {
            WritePrivateProfileString(Section ?? DefaultSection, null!, null!, Path);
        }

        /// <summary>
        /// A key whose stored value is empty is reported as absent.
        /// </summary>
        public bool KeyExists(string Key, string? Section = null)
        {
            return Read(Key, Section).Length > 0;
        }
    }
}
