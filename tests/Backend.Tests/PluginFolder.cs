namespace Backend.Tests
{
    /// <summary>
    /// Lays out a plug-ins folder as the client has it (plugins\&lt;sub folder&gt;\*.dll) from the plug-in
    /// projects' build output; the test project builds them first through ProjectReferences with
    /// ReferenceOutputAssembly=false.
    /// </summary>
    internal static class PluginFolder
    {
        public static string RepositoryRoot
        {
            get
            {
                var dir = new DirectoryInfo(AppContext.BaseDirectory);
                while (!File.Exists(Path.Combine(dir.FullName, "Backend.sln")))
                {
                    dir = dir.Parent!;
                }
                return dir.FullName;
            }
        }

        /// <summary>Copies the net48 build output of each named part (e.g. "012_TANSSEventConnector") into its own sub folder.</summary>
        public static string Create(params string[] parts)
        {
            var configuration = new DirectoryInfo(AppContext.BaseDirectory).Parent!.Name;
            var plugins = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "plugins-" + Guid.NewGuid())).FullName;
            foreach (var part in parts)
            {
                var output = Path.Combine(RepositoryRoot, part, "bin", configuration, "net48");
                var target = Directory.CreateDirectory(Path.Combine(plugins, part)).FullName;
                foreach (var file in Directory.GetFiles(output))
                {
                    File.Copy(file, Path.Combine(target, Path.GetFileName(file)));
                }
            }
            return plugins;
        }
    }
}
