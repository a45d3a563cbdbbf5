/*
 * Resolves a logo from a skin file, a local path or a URL and places a copy in the Internet cache
 * folder under a fixed prefix. The resulting path is reported to an optional callback and to the
 * application's LogoLoaded event. LoadLogoAsync chooses the source and copies local files
 * directly; any other source goes through DownloadLogoAsync, which first deletes every prefixed
 * file. Any failure is logged and reported as an empty path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WinClient.Model;
using System.IO;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Language;
using QUAROZO.Domain.Models.Others;

namespace WinClient.Tools
{
    public class Logo
    {
        private static readonly LoggerService log = LoggerService.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private static string _logoPath = Environment.GetFolderPath(Environment.SpecialFolder.InternetCache);
        /// <summary>
        /// Marks files owned by this class, so DeleteOldLogos can find them with a name pattern.
        /// </summary>
        private static string _logoPrefix = "F6EF8083-90F1-495A-909D-B75876785851_";

        public delegate void LogoLoadedCallback(string logoTarget);

        public static async Task LoadLogoAsync(string logoSource, LogoLoadedCallback callback = null)
        {
            try
            {
                if (String.IsNullOrWhiteSpace(logoSource))
                    logoSource = "logo.svg";

                // A bare file name with no directory is resolved against the skin folder by plain
                // concatenation, so SkinPath must end with a separator. Example: "logo.svg"
                // becomes SkinPath + "logo.svg"; if that file is missing, the skin's logo.png is
                // used instead.
                if (logoSource == Path.GetFileName(logoSource))
                {
                    var skinPath = App.Current?.ApplicationBase.SKIN.SkinPath;
                    if (!String.IsNullOrWhiteSpace(skinPath))
                    {
                        logoSource = skinPath + logoSource;
                        if (!File.Exists(logoSource))
                            logoSource = skinPath + "logo.png";
                    }
                }

                // The target name is the prefix plus the source's file name, for example prefix +
                // "logo.png".
                var logoTarget = _logoPath + "\\" + _logoPrefix + Path.GetFileName(logoSource);

                if (!String.IsNullOrWhiteSpace(logoSource))
                {
                    if (File.Exists(logoSource))
                    {
                        // File.Delete does nothing when the target does not exist, so File.Copy
                        // always writes into a free slot.
                        File.Delete(logoTarget);
                        File.Copy(logoSource, logoTarget);

                        NotifyLogoLoaded(callback, logoTarget);
                    }
                    else
                    {
                        // Any source that is not an existing file is treated as a URL to download.
                        bool bOk = await DownloadLogoAsync(logoSource);
                        if (bOk)
                            NotifyLogoLoaded(callback, logoTarget);
                        else
                            NotifyLogoLoaded(callback, "");
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("Error loading logo", ex);
                NotifyLogoLoaded(callback, "");
            }
        }

        /// <summary>
        /// Runs the caller's callback first, then raises LogoLoaded so every listener gets the same
        /// path.
        /// </summary>
        private static void NotifyLogoLoaded(LogoLoadedCallback callback, string logoTarget)
        {
            if (callback != null)
                callback(logoTarget);

            ApplicationBaseX.Instance().EVENTS.RaiseLogoLoaded(logoTarget);
        }

        private static async Task<bool> DownloadLogoAsync(string url)
        {
            try
            {
                Uri uri = new Uri(url);
                // The file name comes from the URI's local path, so any query string is left out.
                var logoTarget = _logoPath + "\\" + _logoPrefix + Path.GetFileName(uri.LocalPath);

                // Removes every prefixed file before writing, so only the newest logo stays in the
                // cache folder.
                DeleteOldLogos();

                using (var client = new System.Net.Http.HttpClient())
                {
                    using (Stream output = await client.GetStreamAsync(url))
                    {
                        // OpenOrCreate does not truncate, but the deletion above means this file
                        // is always new.
                        using (FileStream fileStream = new FileStream(logoTarget, FileMode.OpenOrCreate))
                        {
                            output.CopyTo(fileStream);
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                log.Error("Error downloading logo from " + url, ex);
                return false;
            }

            return true;
        }

        private static void DeleteOldLogos()
        {
            var dir = new DirectoryInfo(_logoPath);
            var logoFiles = dir.EnumerateFiles(_logoPrefix + "*").ToList();
            logoFiles.ForEach(f => f.Delete());
        }
    }
}
