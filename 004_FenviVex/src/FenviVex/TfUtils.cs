/*
 * Static helpers shared across the add-in: trace logging, picking a free loopback port, reading
 * and writing HKCU values, releasing COM objects, and collecting Outlook contact folders. The
 * registry helpers log exceptions and do not throw them, so callers must accept a null read or a
 * write that did not happen. GetContactFolders starts from the session's default contacts folder,
 * and AddContactFolder recurses through its subfolders into one shared dictionary.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace FenviVex
{
    public class TfContactFolderInfo
    {
        public string Name { get; set; }
    }

    public static class TfUtils
    {
        public static void Log(string text)
        {
            Trace.WriteLine(DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss.fff") + "\t" + text);
        }

        public static int GetFreeTcpPort()
        {
            // Port 0 makes the system assign an unused loopback port. The port is read from the
            // bound endpoint before the listener is stopped.
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>
        /// Returns null when the key or the value is missing, or when reading fails.
        /// </summary>
        public static object GetRegistryValue(RegistryKey root, string path, string name)
        {
            try
            {
                using (RegistryKey key = root.OpenSubKey(path))
                {
                    // key is null when the path does not exist, so a missing key returns null
                    // instead of throwing.
                    return key?.GetValue(name);
                }
            }
            catch (Exception ex)
            {
                Log(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Writes a DWORD under HKCU, creating the key when it is missing.
        /// </summary>
        public static void SetRegistryValue(string path, string name, int value)
        {
            try
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(path))
                {
                    key.SetValue(name, value, RegistryValueKind.DWord);
                }
            }
            catch (Exception ex)
            {
                Log(ex.Message);
            }
        }

        public static void SafeReleaseComObject(object o)
        {
            // Null and non-COM objects are ignored, so callers can pass any item without checking
            // it first.
            if (o != null && Marshal.IsComObject(o))
            {
                Marshal.ReleaseComObject(o);
            }
        }

        /// <summary>
        /// The default contacts folder, and with includeSubFolders all folders below it.
        /// </summary>
        public static Dictionary<Outlook.MAPIFolder, TfContactFolderInfo> GetContactFolders(bool includeSubFolders)
        {
            var folders = new Dictionary<Outlook.MAPIFolder, TfContactFolderInfo>();
            AddContactFolder(Globals.TfAddIn.Application.Session.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderContacts), includeSubFolders, folders);
            return folders;
        }

        private static void AddContactFolder(Outlook.MAPIFolder folder, bool includeSubFolders, Dictionary<Outlook.MAPIFolder, TfContactFolderInfo> folders)
        {
            folders[folder] = new TfContactFolderInfo { Name = folder.Name };
            if (includeSubFolders)
            {
                // The recursion passes true down, so folders at every depth below the default
                // contacts folder are added. With includeSubFolders false, only the default folder
                // is returned.
                foreach (Outlook.MAPIFolder sub in folder.Folders)
                {
                    AddContactFolder(sub, true, folders);
                }
            }
        }
    }
}
