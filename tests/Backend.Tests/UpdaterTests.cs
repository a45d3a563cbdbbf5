/*
 * Runs Updater.exe under mono as a child process, passing the installer path and product code as
 * quoted arguments. Each run gets a fresh temporary home, so its TFUpdater.log can be found and
 * read afterwards. One test uses an executable shell script as installer, which touches a marker
 * file; it checks the logged start line and the marker. The other passes a path that doesn't exist
 * and expects a logged error with exit code zero.
 */
using System.Diagnostics;
using Xunit;

namespace Backend.Tests
{
    public class UpdaterTests
    {
        private static (int exitCode, string log) RunUpdater(string installer, string productCode)
        {
            var home = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "upd-" + Guid.NewGuid())).FullName;
            Directory.CreateDirectory(Path.Combine(home, "Temp"));
            var exe = Path.Combine(AppContext.BaseDirectory, "Updater.exe");
            var start = new ProcessStartInfo("mono", $"\"{exe}\" \"{installer}\" \"{productCode}\"") { UseShellExecute = false };
            // HOME and XDG_DATA_HOME both point at the fresh directory so the updater's files,
            // including its log, land under it.
            start.EnvironmentVariables["HOME"] = home;
            start.EnvironmentVariables["XDG_DATA_HOME"] = home;
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            using var process = Process.Start(start)!;
            // Fails the test if the updater hasn't exited within 60 seconds.
            Assert.True(process.WaitForExit(60000));
            // Searches the whole home tree because the log's subfolder isn't fixed here; if no log
            // exists, the result is an empty string.
            var log = Directory.GetFiles(home, "TFUpdater.log", SearchOption.AllDirectories).Select(File.ReadAllText).FirstOrDefault() ?? "";
            return (process.ExitCode, log);
        }

        [Fact]
        public void StartsTheInstallerWhenNoProductCodeIsGiven()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "inst-" + Guid.NewGuid())).FullName;
            var marker = Path.Combine(dir, "ran");
            var installer = Path.Combine(dir, "setup.sh");
            File.WriteAllText(installer, "#!/bin/sh\ntouch '" + marker + "'\n");
            Process.Start("chmod", "+x \"" + installer + "\"")!.WaitForExit();

            var (exitCode, log) = RunUpdater(installer, "");

            Assert.Equal(0, exitCode);
            Assert.Contains("Start updating (" + installer + ")", log);
            // Polls up to 50 times at 100 ms, about 5 seconds, because the started installer may
            // still be running after the updater has exited.
            for (var i = 0; i < 50 && !File.Exists(marker); i++) Thread.Sleep(100);
            Assert.True(File.Exists(marker));
        }

        [Fact]
        public void MissingInstallerIsLoggedAndStillExitsZero()
        {
            var (exitCode, log) = RunUpdater("/nonexistent/setup.exe", "");

            Assert.Equal(0, exitCode);
            Assert.Contains("Error starting update", log);
        }
    }
}
