/*
 * Removes a previously installed product by first moving one of its current-user registry keys
 * aside and then running whichever silent uninstaller is found on disk. Main renames the key, then
 * tries the setup.exe at a fixed path and falls back to an uninstaller located through an
 * uninstall-registry entry. For the first route, a response file is extracted from embedded
 * resources into the temp folder before setup.exe is launched. Both routes share ExecuteUninstall,
 * which starts the process and then polls for up to about three minutes until no process with the
 * executable's name remains.
 */
using Microsoft.Win32;
using System.Diagnostics;

namespace Uninstaller
{
    internal class Program
    {
        /// <summary>
        /// Built from the local application data folder, for example C:\Users\x\AppData\Local
        /// becomes C:\Users\x\AppData\Local\Temp.
        /// </summary>
        private static string SystemTempPath => Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Temp";

        private static void Main(string[] args)
        {
            // Runs before either uninstaller, whether or not one is found; a missing source key
            // just makes RenameSubKey return false.
            RenameSubKey(Registry.CurrentUser, @"SOFTWARE\Quarolin", @"SOFTWARE\Quarolin_F258A2F4-4833-4FDE-B695-DA9D2178DBAD");

            // Short-circuit evaluation means the second route is tried only when the first finds
            // no setup.exe.
            if (!UninstallInstallShield() && !UninstallInstallAware())
            {
                Console.WriteLine("Nothing found to uninstall");
            }
        }

        /// <summary>
        /// Returns true as soon as setup.exe exists, even if extraction or launching later fails.
        /// </summary>
        private static bool UninstallInstallShield()
        {
            var setupFileName = @"C:\Program Files (x86)\InstallShield Installation Information\{B303639A-2CDF-42A1-8532-0E3338CE5A6D}\setup.exe";

            if (File.Exists(setupFileName))
            {
                Console.WriteLine("Try uninstalling InstallShield-based installation");

                // Must run first because the arguments below point at the file this writes.
                ExtractInstallShieldResponseFile();

                // The response file path is quoted so a temp path containing spaces stays one
                // argument.
                ExecuteUninstall(
                    setupFileName,
                    @" /s /f1""" + SystemTempPath + @"\uninstallInstallShield.iss"" -runfromtemp -l0x0007 -uninst"
                );

                return true;
            }

            return false;
        }

        /// <summary>
        /// The uninstaller path comes from the UninstallString value under HKLM; a missing key or
        /// value gives null.
        /// </summary>
        private static bool UninstallInstallAware()
        {
            var setupFileName = (string?)ReadRegistryValue(
                    Registry.LocalMachine,
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{C01CB605-F572-4864-B2A1-1F82B36C52F6}",
                    "UninstallString"
                );

            // File.Exists returns false for null, so a missing registry value falls through to
            // false.
            if (File.Exists(setupFileName))
            {
                Console.WriteLine("Try uninstalling InstallAware-based installation");

                ExecuteUninstall(setupFileName!, "/s MODIFY=FALSE REMOVE=TRUE UNINSTALL=YES");

                return true;
            }

            return false;
        }

        private static void ExtractInstallShieldResponseFile()
        {
            try
            {
                // Make sure the directory exists...
                if (!Directory.Exists(SystemTempPath))
                {
                    Directory.CreateDirectory(SystemTempPath);
                }

                string outputFilePath = SystemTempPath + @"\uninstallInstallShield.iss";

                // The old file is deleted so FileMode.CreateNew below does not fail on an existing
                // file.
                if (File.Exists(outputFilePath))
                {
                    File.Delete(outputFilePath);
                }

                byte[] buffer = Properties.Resources.uninstallInstallShield;

                var outputStream = new FileStream(outputFilePath, FileMode.CreateNew);
                
                for (int i = 0; i < buffer.Length; i++)
                {
                    outputStream.WriteByte(buffer[i]);
                }

                outputStream.Close();
            }
            catch (Exception exception)
            {
                Console.WriteLine("Error extracting InstallShield response file: " + exception.Message);
            }

        }

        /// <summary>
        /// A missing file, a failed start or any exception is only logged, so callers never see an
        /// error.
        /// </summary>
        private static void ExecuteUninstall(string fileName, string parameters)
        {
            try
            {
                if (!File.Exists(fileName))
                {
                    Console.WriteLine("Product not exists");

                    return;
                }

                Console.WriteLine("Begin uninstalling " + fileName);

                // Runs the uninstaller from its own folder so relative paths in it resolve there.
                var directoryPath = Path.GetDirectoryName(fileName) ?? string.Empty;

                var startInfo = new ProcessStartInfo(fileName, parameters)
                {
                    UseShellExecute = false,
                    WorkingDirectory = directoryPath,
                    CreateNoWindow = true,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true
                };

                if (Process.Start(startInfo) != null)
                {
                    Console.WriteLine("Uninstaller process started");

                    // Waits by process name rather than on the started process, so any process
                    // with that name, such as setup for setup.exe, keeps the wait going.
                    WaitForProcess(Path.GetFileNameWithoutExtension(fileName));
                }
                else
                {
                    Console.WriteLine("Unable starting uninstaller process " + fileName);
                }
            }
            catch (Exception exception)
            {
                Console.WriteLine("Error starting uninstaller process: " + exception.Message);
            }
        }

        /// <summary>
        /// Sleeps 5 seconds before each check; count reaches 37 after 36 sleeps, so the wait gives
        /// up after about 180 seconds.
        /// </summary>
        private static void WaitForProcess(string processName)
        {
            Console.WriteLine("Wait for uninstaller has finished: " + processName);

            var count = 0;

            try
            {
                while (true)
                {
                    if (++count > 36)
                    {
                        Console.WriteLine("Timeout while waiting for uninstaller has finished: " + processName);

                        break;
                    }

                    Thread.Sleep(5000);

                    // An empty result means no process of that name is running any more.
                    if (Process.GetProcessesByName(processName).Length == 0)
                    {
                        Console.WriteLine("Uninstaller has finished");

                        break;
                    }

                    Console.WriteLine("Still waiting for uninstaller has finished ...");
                }
            }
            catch (Exception exception)
            {
                Console.WriteLine("Error while monitoring uninstaller process: " + exception.Message);
            }
        }

        /// <summary>
        /// Returns null when the key is absent, the value is absent or opening fails.
        /// </summary>
        private static object? ReadRegistryValue(RegistryKey sectionKey, string path, string key)
        {
            try
            {
                using var pathKey = sectionKey.OpenSubKey(path);

                return pathKey?.GetValue(key);
            }
            catch (Exception exception)
            {
                Console.WriteLine($"Error reading registry value (path: {path}, key: {key}): {exception.Message}");
            }

            return null;
        }

        /// <summary>
        /// Emulates a rename as copy-then-delete; the source is deleted only after the copy
        /// completes, so a failed copy leaves the original in place.
        /// </summary>
        public static bool RenameSubKey(RegistryKey sectionKey, string subKeyName, string newSubKeyName)
        {
            try
            {
                using (var subkey = sectionKey.OpenSubKey(subKeyName, writable: false))
                {
                    // Nothing to rename, so no destination key is created.
                    if (subkey == null)
                    {
                        return false;
                    }
                }

                CopyKey(sectionKey, subKeyName, newSubKeyName);

                // Removes the original key with all its subkeys.
                sectionKey.DeleteSubKeyTree(subKeyName);

                return true;
            }
            catch (Exception exception)
            {
                Console.WriteLine($"Error renaming registry key (key: {subKeyName}, to: {newSubKeyName}): {exception.Message}");
            }

            return false;
        }

        /// <summary>
        /// CreateSubKey opens an existing destination, so copied values merge into and overwrite
        /// what is already there; the result is always true.
        /// </summary>
        public static bool CopyKey(RegistryKey parentKey, string keyNameToCopy, string newKeyName)
        {
            //Create new key
            using var destinationKey = parentKey.CreateSubKey(newKeyName)!;

            //Open the sourceKey we are copying from
            using var sourceKey = parentKey.OpenSubKey(keyNameToCopy);

            if (sourceKey != null)
            {
                RecurseCopyKey(sourceKey, destinationKey);
            }

            return true;
        }

        /// <summary>
        /// Copies depth-first: all values of a key, then each subkey recursively.
        /// </summary>
        private static void RecurseCopyKey(RegistryKey sourceKey, RegistryKey destinationKey)
        {
            //copy all the values
            var sourceValueNames = sourceKey.GetValueNames();

            foreach (string valueName in sourceValueNames)
            {
                var objValue = sourceKey.GetValue(valueName);
                // The value kind is copied too, so DWORD, binary and multi-string values keep
                // their type.
                var valKind = sourceKey.GetValueKind(valueName);

                destinationKey.SetValue(valueName, objValue, valKind);
            }

            //For Each subKey 
            //Create a new subKey on destinationKey 
            //Call myself 
            var sourceSubKeyNames = sourceKey.GetSubKeyNames();

            foreach (string sourceSubKeyName in sourceSubKeyNames)
            {
                using var sourceSubKey = sourceKey.OpenSubKey(sourceSubKeyName);
                // The destination subkey is created even when the source subkey cannot be opened,
                // leaving it empty.
                using var destSubKey = destinationKey.CreateSubKey(sourceSubKeyName);

                if (sourceSubKey != null)
                {
                    RecurseCopyKey(sourceSubKey, destSubKey!);
                }
            }
        }
    }
}
