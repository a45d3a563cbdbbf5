/*
 * Checks that the uninstaller's entry point moves the settings key under HKCU to a key with a GUID
 * suffix. It loads the entry point by reflection and runs it. The values, their kinds and the
 * subkeys must all arrive, and the old key must be gone.
 */
using Microsoft.Win32;
using System.Reflection;
using Xunit;

namespace Backend.Tests
{
    public class UninstallerTests
    {
        [Fact]
        public void MovesTheSettingsKeyWholeToTheGuidSuffixedKey()
        {
            const string moved = @"SOFTWARE\Quarolin_F258A2F4-4833-4FDE-B695-DA9D2178DBAD";
            // Clears any target left by an earlier run, so the assertions see only what this run
            // moved; false keeps a missing key from throwing.
            Registry.CurrentUser.DeleteSubKeyTree(moved, false);
            using (var key = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Quarolin"))
            {
                key.SetValue("Name", "alice");
                key.SetValue("Port", 5060, RegistryValueKind.DWord);
                using var sub = key.CreateSubKey("Profiles");
                sub.SetValue("Last", "work");
            }

            // Main is non-public and static, so it is looked up by reflection in the Uninstaller
            // assembly and invoked with an empty argument array.
            var main = Assembly.Load("Uninstaller").GetType("Uninstaller.Program")!.GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static)!;
            main.Invoke(null, new object[] { new string[0] });

            Assert.Null(Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Quarolin"));
            using var target = Registry.CurrentUser.OpenSubKey(moved)!;
            Assert.Equal("alice", target.GetValue("Name"));
            Assert.Equal(5060, target.GetValue("Port"));
            // Checks the value kind as well, so a move that rewrote the DWORD as another kind
            // would fail.
            Assert.Equal(RegistryValueKind.DWord, target.GetValueKind("Port"));
            using var profiles = target.OpenSubKey("Profiles")!;
            Assert.Equal("work", profiles.GetValue("Last"));
        }
    }
}
