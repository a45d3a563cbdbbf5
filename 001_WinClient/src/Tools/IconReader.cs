using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace WinClient.Tools
{
    public class IconReader
    {
        public enum IconSize
        {
            Large,
            Small
        }

        public enum FolderType
        {
            Open,
            Closed
        }

        /// <summary>
        /// Because of SHGFI_USEFILEATTRIBUTES the file need not exist, and the icon is chosen from
        /// the name and extension.
        /// </summary>
        public static Icon GetFileIcon(string name, IconSize size, bool linkOverlay)
        {
            Shell32.SHFILEINFO shfi = new Shell32.SHFILEINFO();
            uint flags = Shell32.SHGFI_ICON | Shell32.SHGFI_USEFILEATTRIBUTES;

            if (linkOverlay == true)
            {
                // The flags are distinct bits, so adding them equals OR-ing them.
                flags += Shell32.SHGFI_LINKOVERLAY;
            }

            /* Check the size specified for return. */
            if (IconSize.Small == size)
            {
                flags += Shell32.SHGFI_SMALLICON; // include the small icon flag 
            }
            else
            {
                flags += Shell32.SHGFI_LARGEICON; // include the large icon flag 
            }

            Shell32.SHGetFileInfo(name,
                Shell32.FILE_ATTRIBUTE_NORMAL,
                ref shfi,
                (uint)Marshal.SizeOf(shfi),
                flags);

            // Copy (clone) the returned icon to a new object, thus allowing us 
            // to call DestroyIcon immediately 
            Icon icon = (Icon)System.Drawing.Icon.FromHandle(shfi.hIcon).Clone();
            User32.DestroyIcon(shfi.hIcon); // Cleanup
            return icon;
        }

        public static Icon GetFolderIcon(IconSize size, FolderType folderType)
        {
            uint flags = Shell32.SHGFI_ICON | Shell32.SHGFI_USEFILEATTRIBUTES;

            if (FolderType.Open == folderType)
            {
                flags += Shell32.SHGFI_OPENICON; 
            }

            if (IconSize.Small == size)
            {
                flags += Shell32.SHGFI_SMALLICON; // include the small icon flag
            }
            else
            {
                flags += Shell32.SHGFI_LARGEICON; // include the large icon flag 
            }

            // Get the folder icon 
            Shell32.SHFILEINFO shfi = new Shell32.SHFILEINFO();
            // With FILE_ATTRIBUTE_DIRECTORY and no path, this returns the generic folder icon.
            Shell32.SHGetFileInfo(null, Shell32.FILE_ATTRIBUTE_DIRECTORY, ref shfi,
                (uint)Marshal.SizeOf(shfi), flags);

            System.Drawing.Icon.FromHandle(shfi.hIcon); // Load the icon from an HICON handle 

            // Now clone the icon, so that it can be successfully stored in an ImageList
            Icon icon = (Icon)System.Drawing.Icon.FromHandle(shfi.hIcon).Clone();
            User32.DestroyIcon(shfi.hIcon); // Cleanup
            return icon;
        }
    }

    public class User32
    {
        [DllImport("User32.dll")]
        public static extern int DestroyIcon(IntPtr hIcon);
    }
}
