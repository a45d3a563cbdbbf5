using System.Collections.Concurrent;
using System.IO;

namespace WinClient.Tools
{
    /// <summary>
    /// Resolves the skin's SVG paths once. Get gives null for a file that does not exist, so the
    /// callers keep the picture they show.
    /// </summary>
    public static class SVGImageCache
    {
        private static readonly ConcurrentDictionary<string, Uri> s_cache = new ConcurrentDictionary<string, Uri>(StringComparer.OrdinalIgnoreCase);

        public static Uri Get(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return null;
            }

            return s_cache.GetOrAdd(path, p => File.Exists(p) ? new Uri(Path.GetFullPath(p)) : null);
        }
    }
}
