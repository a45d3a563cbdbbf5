/*
 * Reads the Windows file-type registry under HKEY_CLASSES_ROOT to map extensions to icon
 * locations, and turns such a location into a System.Drawing icon through shell32.
 * GetFileTypeAndIcon yields the "file,index" strings that ExtractIconFromFile accepts, and
 * GetEmbeddedIconInfo splits them into a file name and an index.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using Microsoft.Win32;

namespace WinClient.Tools
{
    /// <summary>
    /// The file types registered with Windows and their icons.
    /// </summary>
    public class RegisteredFileType
    {
        /// <summary>
        /// Maps each registered extension (lower case, with its dot, e.g. ".pdf") to the icon
        /// location of its file type ("file,index").
        /// </summary>
        public static Hashtable GetFileTypeAndIcon()
        {
            var iconsInfo = new Hashtable();
            using RegistryKey classesRoot = Registry.ClassesRoot;
            foreach (string keyName in classesRoot.GetSubKeyNames())
            {
                // Only keys beginning with a dot are extensions. Their default value names the
                // file type, and that type's DefaultIcon default value is the icon location.
                if (!keyName.StartsWith(".", StringComparison.Ordinal))
                    continue;

                try
                {
                    using RegistryKey extensionKey = classesRoot.OpenSubKey(keyName);
                    string fileType = extensionKey?.GetValue(string.Empty) as string;
                    if (string.IsNullOrEmpty(fileType))
                        continue;

                    using RegistryKey iconKey = classesRoot.OpenSubKey(fileType + @"\DefaultIcon");
                    string iconLocation = iconKey?.GetValue(string.Empty) as string;
                    // Keys are stored in lower case, so extensions that differ only in case share
                    // one entry and the last one read wins.
                    if (!string.IsNullOrEmpty(iconLocation))
                        iconsInfo[keyName.ToLower()] = iconLocation;
                }
                catch (Exception)
                {
                    // Keys without read access are skipped.
                }
            }
            return iconsInfo;
        }

        /// <summary>
        /// Gives the icon at a location such as "C:\Windows\system32\shell32.dll,-152", or null
        /// when there is none.
        /// </summary>
        public static Icon ExtractIconFromFile(string fileAndParam, bool isLarge)
        {
            EmbeddedIconInfo iconInfo = GetEmbeddedIconInfo(fileAndParam);
            IntPtr[] handles = new IntPtr[1];
            uint count = isLarge
                ? Shell32.ExtractIconEx(iconInfo.FileName, iconInfo.IconIndex, handles, null, 1)
                : Shell32.ExtractIconEx(iconInfo.FileName, iconInfo.IconIndex, null, handles, 1);
            if (count == 0 || handles[0] == IntPtr.Zero)
                return null;

            // Icon.FromHandle does not own the handle. The clone owns its own copy, so the native
            // icon can be destroyed before returning.
            Icon icon = (Icon)Icon.FromHandle(handles[0]).Clone();
            User32.DestroyIcon(handles[0]);
            return icon;
        }

        private static EmbeddedIconInfo GetEmbeddedIconInfo(string fileAndParam)
        {
            var info = new EmbeddedIconInfo();
            string location = Environment.ExpandEnvironmentVariables(fileAndParam.Trim());
            int comma = location.LastIndexOf(',');
            // Only the last comma splits, and only when an integer follows it and it is not the
            // first character. E.g. %SystemRoot%\system32\shell32.dll,-152 is expanded, then gives
            // that path and -152; a negative index names an icon resource ID.
            if (comma > 0 && int.TryParse(location.Substring(comma + 1).Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int index))
            {
                info.FileName = location.Substring(0, comma).Trim().Trim('"');
                info.IconIndex = index;
            }
            else
            {
                // No comma, or no number after it, keeps the whole location as the file with index
                // 0.
                info.FileName = location.Trim('"');
                info.IconIndex = 0;
            }
            return info;
        }
    }
}
