/*
 * Maps file extensions to icons for display. LoadExtensionsInfo fills a shared table of registered
 * file types and their icon files, and GetIcon looks up a lower-cased type and extracts that icon.
 * GetIcon returns null when the table has not been loaded, the type is absent, its icon entry is
 * empty, or any step throws, so callers must always handle null.
 */
using System;
using System.Collections;
using System.Drawing;
using WinClient.Tools;
using WinClient.Model;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Language;

namespace WinClient.Tools
{
    public class  ExtensionIconHelper
    {
        public static Hashtable s_iconsInfo = null;

        public static void LoadExtensionsInfo()
        {
            s_iconsInfo = RegisteredFileType.GetFileTypeAndIcon();
        }

        public static Icon GetIcon(string fileType)
        {
            if (s_iconsInfo == null)
                return null;

            try
            { 
                fileType = fileType.ToLower();
                if (!s_iconsInfo.ContainsKey(fileType))
                    return null;
                
                string iconFile = s_iconsInfo[fileType].ToString();
                if (String.IsNullOrEmpty(iconFile))
                    return null;
                else
                {
                    return RegisteredFileType.ExtractIconFromFile(iconFile, true);
                }
            }
            catch (Exception)
            {
                return null;
            }  
        }
    }

   
}
