/*
 * Static helpers for the Windows client: Win32 clipboard, window and GDI calls through P/Invoke,
 * WPF screen capture and image saving, phone-number, JID and display-text formatting, file and
 * registry housekeeping, update-info persistence and mailing of log files. Most methods stand
 * alone and keep no state of their own. The shared values they use come from the ApplicationBaseX
 * singleton (configuration, user context, XMPP server, product code) and from Constants paths, and
 * each is read at the moment of the call. Some methods work in pairs: LoadUpdateInfo parses the
 * colon-separated key file that SaveUpdateInfo writes, Integer2Color reverses Color2Integer, and
 * CreateFingerprint builds on CreateSHA256. Most failures are caught and logged through the class
 * logger, and the method then returns an empty string, null or false.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Drawing;
using System.Drawing.Imaging;
using QUAROZO.Domain.Models.Audio;
using QUAROZO.Domain.Models.Messaging;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Models.Phone;
using QUAROZO.Domain.Models.Xmpp;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Services.Settings;
using QUAROZO.Language;
using QUAROZO.Utilities;
using PhonebookEntry = PluginBase.PhonebookEntry;
using PhoneNumber = PluginBase.PhoneNumber;
using Color = System.Windows.Media.Color;
using Localization = QUAROZO.Language.Localization;

namespace QUAROZO.Domain.Utilities
{
    // ReSharper disable InconsistentNaming
    public static class Utils
    {
        /// <summary>
        /// Logger named after this class; the catch blocks below report through it.
        /// </summary>
        private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// These are the standard Win32 clipboard format ids: CF_TEXT (1) is ANSI text and
        /// CF_UNICODETEXT (13) is UTF-16 text. GetClipboardText reads only the UTF-16 format.
        /// </summary>
        public const uint CfText = 1;
        public const uint CfUnicodeText = 13;

        /// <summary>
        /// GlobalLock turns the clipboard's memory handle into a readable pointer, and each lock
        /// needs a matching GlobalUnlock; GetClipboardText uses both.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern IntPtr GlobalLock(IntPtr hMem);

        [DllImport("kernel32.dll")]
        public static extern bool GlobalUnlock(IntPtr hMem);

        /// <summary>
        /// Clipboard access is exclusive: between OpenClipboard and CloseClipboard no other process
        /// can open it, so each successful open needs a matching close.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool OpenClipboard(IntPtr hWndNewOwner);

        [DllImport("user32.dll")]
        public static extern bool EmptyClipboard();

        [DllImport("user32.dll")]
        public static extern bool IsClipboardFormatAvailable(uint format);

        [DllImport("user32.dll")]
        public static extern IntPtr GetClipboardData(uint uFormat);
        [DllImport("user32.dll")]
        public static extern IntPtr SetClipboardData(uint uFormat, IntPtr hMem);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool CloseClipboard();

        /// <summary>
        /// Synchronous Win32 message send; the call blocks until the target window procedure has
        /// handled the message.
        /// </summary>
        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// ApplicationIsActivated uses this together with GetWindowThreadProcessId to map the
        /// active window to the process that owns it.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
        static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        static extern int GetWindowThreadProcessId(IntPtr handle, out int processId);

        /// <summary>
        /// Attaches a text reason to a window, which Windows shows while that window blocks
        /// shutdown; ShutdownBlockReasonDestroy removes the reason again.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern bool ShutdownBlockReasonCreate(
            IntPtr hWnd,
            [MarshalAs(UnmanagedType.LPWStr)]string reason);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool ShutdownBlockReasonDestroy(IntPtr hWnd);

        /// <summary>
        /// Frees GDI objects such as the HBITMAP created in GetScreenImage, which the garbage
        /// collector does not track.
        /// </summary>
        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// Get the a free tcp port.
        /// https://stackoverflow.com/a/150974
        /// </summary>
        /// <returns>The free port number</returns>
        public static int GetFreeTcpPort()
        {
            // Binding to port 0 on loopback makes the OS pick an unused ephemeral port. The
            // listener is stopped before returning, so nothing keeps that port reserved once the
            // caller has the number.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public static ImageSource BitmapFromUri(Uri source)
        {
            // Property changes are accepted only between BeginInit and EndInit.
            var bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.UriSource = source;
            // OnLoad decodes the whole image during EndInit and closes the source, so the file is
            // not kept locked. IgnoreImageCache makes a changed file at the same URI load again
            // instead of coming from WPF's cache.
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
            bitmap.EndInit();
            return bitmap;
        }

        /// <summary>
        /// Gets an unique device id.
        /// </summary>
        /// <returns>The unique device id</returns>
        public static string GetDeviceId()
        {
            // A stored id is used as it is. A null registry value becomes an empty string, so the
            // whitespace test below creates a new id.
            string deviceId = Convert.ToString(RegistryUtils.GetRegistryValue(Microsoft.Win32.Registry.CurrentUser, Constants.RegistryPathClient, "deviceId") ?? string.Empty);
            if (string.IsNullOrWhiteSpace(deviceId))
            {
                // create a new device id
                deviceId = HashUtils.ComputeSha256Hash(VariousUtils.GetMACAddress() + "-" + VariousUtils.GetCPUId());
                // The new hash is written back under the same client path, so later calls return
                // the stored id instead of recomputing it from hardware values.
                RegistryUtils.SetRegistryValue(Constants.RegistryPathClient, "deviceId", deviceId);
            }
            return deviceId;
        }

        public static string SanitiseFileName(string filename)
        {
            // Each invalid file-name character is escaped so it can sit inside a regex character
            // class.
            var regexSearch = Regex.Escape(new string(Path.GetInvalidFileNameChars()));
            // There are two alternatives: trailing dots (optionally preceded by invalid
            // characters) and any run of invalid characters. Each match becomes a single
            // underscore, so "a?b." becomes "a_b_" and "x<>y" becomes "x_y".
            var r = new Regex(string.Format("([{0}]*\\.+$)|([{0}]+)", regexSearch));
            return r.Replace(filename, "_");
        }

        public static string SanitisePhonenumber(string number)
        {
            // http://www.stackoverflow.com/a/495618/626755
            var result = string.Empty;
            // Only '+', '*' and digits are kept; spaces, brackets and dashes are dropped. For
            // example, "+49 (30) 12-34" gives "+49301234". number must not be null.
            string allowedchars = "+*1234567890";
            for (int i = 0; i < number.Length; i++)
                if (allowedchars.IndexOf(number.Substring(i, 1)) != -1)
                    result += number.Substring(i, 1);
            return result;
        }

        public static Jid CreateJid(string imAddress)
        {
            Jid jid = null;
            if (!string.IsNullOrEmpty(imAddress))
            {
                // An address containing "@" is used as given. A bare name gets MyContext in front
                // and "@" plus MyXmppServer after it. Null or empty input returns null.
                if (imAddress.IndexOf("@") != -1)
                    jid = new Jid(imAddress);
                else
                    jid = new Jid(ApplicationBaseX.Instance().MyContext + imAddress + "@" + ApplicationBaseX.Instance().MyXmppServer);
            }
            return jid;
        }

        public static bool IsFromMyCompany(Jid jid)
        {
            if (jid == null)
            {
                return false;
            }

            // The first five characters of the username are compared with MyContext. Shorter
            // usernames can never match, and Substring would throw on them.
            if (jid.Username.Length < 5)
            {
                return false;
            }

            return ApplicationBaseX.Instance().MyContext == jid.Username.Substring(0, 5);
        }

        public static string GetFileIconImageString(string extension)
        {
            // Matching is exact and case-sensitive, so ".JPG" or ".jpeg" get the default icon.
            switch (extension)
            {
                case ".bmp": return "image.png";
                case ".tif": return "image.png";
                case ".tiff": return "image.png";
                case ".jpg": return "image.png";
                case ".png": return "image.png";
                case ".pdf": return "pdf.png";
                case ".txt": return "txt.png";
                case ".doc": return "word.png";
                case ".docx": return "word.png";
                case ".xls": return "excel.png";
                case ".xlsx": return "excel.png";
                case ".ppt": return "powerpoint.png";
                case ".pptx": return "powerpoint.png";
                case ".mp3": return "sound.png";
                case ".wav": return "sound.png";
                default:
                    return "file.png";
            }
        }

        public static bool ApplicationIsActivated()
        {
            var activatedHandle = GetForegroundWindow();
            if (activatedHandle == IntPtr.Zero)
            {
                return false; // No window is currently activated
            }

            // The app counts as active when the foreground window belongs to this process,
            // whichever of its windows that is.
            var procId = Process.GetCurrentProcess().Id;
            int activeProcId;
            GetWindowThreadProcessId(activatedHandle, out activeProcId);
            return activeProcId == procId;
        }

        /// <summary>
        /// Split a pattern and add the text to a chunk list.
        /// </summary>
        /// <param name="pattern">A Regular Expression pattern.</param>
        /// <param name="patternType">Type of the chunk.</param>
        /// <param name="chunks">List of chunks to split.</param>
        public static void SplitText(string pattern, TextChunk.ChunkType patternType, List<TextChunk> chunks)
        {
            // chunks.Count is read again on each pass because the list grows as chunks are split.
            for (int i = 0; i < chunks.Count; i++)
            {
                var chunk = chunks[i];

                // Executed only in the case of unprocessed text
                if (chunk.Type != TextChunk.ChunkType.Text || string.IsNullOrEmpty(chunk.Text))
                {
                    continue;
                }
                // The plain-text chunk is replaced in place by its tokens, in order, and i is
                // moved past the inserted tokens.
                var tokenized = RegularExpression.TokenizeTextChunks(chunk.Text, pattern, patternType);
                chunks.RemoveAt(i);
                foreach (var chunk1 in tokenized)
                {
                    chunks.Insert(i++, chunk1);
                }
            }
        }

        public static void SafeReleaseComObject(object o)
        {
            try
            {
                // Exceptions, such as the one for a non-COM object, are swallowed, so callers can
                // call this without checking first.
                Marshal.ReleaseComObject(o);
            }
            catch (Exception)
            {
                // ignore
            }
        }

        public static BitmapSource GetScreenImage()
        {
            // ReSharper disable PossibleLossOfFraction
            int width = (int)SystemParameters.PrimaryScreenWidth;
            // SystemParameters gives the primary screen size in device-independent units; the int
            // cast drops any fraction.
            int height = (int)SystemParameters.PrimaryScreenHeight;
            // ReSharper restore PossibleLossOfFraction
            BitmapSource bmpSrc = null;
            using (var bmp = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb))
            {
                using (Graphics gfx = Graphics.FromImage(bmp))
                {
                    // Copies the screen pixels, starting at the top-left corner, into the bitmap
                    // at the bitmap's size.
                    gfx.CopyFromScreen(0, 0, 0, 0, bmp.Size);

                    // The HBITMAP from GetHbitmap is released with DeleteObject after the
                    // conversion.
                    var hBitmap = bmp.GetHbitmap();
                    try
                    {
                        // Converts the GDI bitmap to a WPF BitmapSource. The finally block below
                        // runs even if this throws, so the GDI handle is freed either way.
                        bmpSrc = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty,
                            BitmapSizeOptions.FromEmptyOptions());
                    }
                    finally
                    {
                        DeleteObject(hBitmap);
                    }
                }
            }
            return bmpSrc;
        }

        public static void SaveImageToFile(BitmapSource bmp, string format, string filepath)
        {
            // A null image is ignored without logging.
            if (bmp == null)
            {
                return;
            }
            try
            {
                using (FileStream stream = new FileStream(filepath, FileMode.Create))
                {
                    BitmapEncoder encoder = null;
                    // Format keys are lowercase and have no dot. Any other value leaves encoder
                    // null, and the else branch below logs it.
                    switch (format)
                    {
                        case "bmp":
                            encoder = new BmpBitmapEncoder();
                            break;
                        case "png":
                            encoder = new PngBitmapEncoder();
                            break;
                        case "gif":
                            encoder = new GifBitmapEncoder();
                            break;
                        case "jpg":
                            encoder = new JpegBitmapEncoder();
                            break;
                        case "tif":
                            encoder = new TiffBitmapEncoder();
                            break;
                    }

                    if (encoder != null)
                    {
                        // A single frame is added from the source and then encoded into the open
                        // stream.
                        encoder.Frames.Add(BitmapFrame.Create(bmp));
                        encoder.Save(stream);
                    }
                    else
                    {
                        log.Error("Unable to save file. Unsupported format: " + format);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any I/O or encoding error is logged and swallowed, so callers get no sign of
                // failure.
                log.Error("", ex);
            }
        }

        public static string CreateInitials(string value)
        {
            // Builds short avatar text. For example, "john smith" gives "JS", "Anna" gives "ANN",
            // "12" gives "12", and "1234", "+4930" or "a@b" give "#".
            if (string.IsNullOrWhiteSpace(value)) return "";

            value = value.Trim().ToUpper();
            // http://regexlib.com/RETester.aspx?regexp_id=1258

            if (value.IndexOf("@") != -1)
            {
                return "#";
            }

            if (value.Length > 0)
            {
                // A leading '+' or '*' marks a phone-style value, which is shown as "#".
                if (value.Substring(0, 1) == "+" || value.Substring(0, 1) == "*")
                    return "#";
            }

            if (value.IndexOf(' ') == -1)
            {
                // Single word
                if (Regex.IsMatch(value, "[a-zA-Z].*", RegexOptions.ExplicitCapture))
                {
                    if (value.Length < 3)
                        return value.Substring(0, value.Length);
                    else
                        return value.Substring(0, 3);
                }
                else
                {
                    // A word with no letters is shown as it is if it has at most three characters;
                    // longer ones fall through to "#".
                    if (value.Length > 0 && value.Length <= 3)
                        return value;
                }
            }

            if (value.IndexOf(' ') != -1)
            {
                // Joined from multiple words
                if (Regex.IsMatch(value, "[a-zA-Z].*", RegexOptions.ExplicitCapture))
                {
                    // Only the first character of the whole value and of its last word are used,
                    // so "Mary Ann Lee" gives "ML". Trim above ensures the last word is not empty.
                    int idx = value.LastIndexOf(' ');
                    string secondWord = value.Substring(idx + 1, value.Length - idx - 1);
                    if (Regex.IsMatch(secondWord, "[a-zA-Z].*", RegexOptions.ExplicitCapture))
                        return value.Substring(0, 1) + secondWord.Substring(0, 1);
                }
            }

            return "#";
        }

        public static Tuple<string, string> ParseVoicemailCallerId(string callerId)
        {
            string callerName = callerId;
            string callerNumber = callerId;
            // Matches the form "Name" <Number>: "\"Reception\" <200>" gives ("Reception", "200").
            // Without a match, both items are the whole input.
            var patternNameNumber = "(\\\"(?<Name>.+)\\\" \\<(?<Number>.+)\\>)";
            var m = System.Text.RegularExpressions.Regex.Match(callerId, patternNameNumber, RegexOptions.ExplicitCapture);
            if (m.Success)
            {
                callerName = m.Groups["Name"].Value;
                callerNumber = m.Groups["Number"].Value;
            }
            return new Tuple<string, string>(callerName, callerNumber);
        }

        public static string SaveSentItem(FileInfo fileInfo)
        {
            int cnt = 0;
            var targetfile = new FileInfo(Constants.SentAttachmentsPath + "\\" + fileInfo.Name);
            string newPath = targetfile.FullName;
            try
            {
                // Each retry builds the name from the original base name, so "report.pdf" becomes
                // "report(1).pdf", then "report(2).pdf", never "report(1)(2).pdf".
                while (File.Exists(newPath))
                {
                    cnt++;
                    string withoutExt = targetfile.Name.Substring(0, targetfile.Name.Length - targetfile.Extension.Length);
                    newPath = targetfile.DirectoryName + "\\" + withoutExt + "(" + Convert.ToString(cnt) + ")" + targetfile.Extension;
                }
                // File.Copy here does not overwrite; if the target exists by the time of the copy,
                // it throws and the catch below handles it.
                File.Copy(fileInfo.FullName, newPath);
            }
            catch (Exception ex)
            {
                log.Error("", ex);
                // Failure is signalled with an empty string, not null.
                return string.Empty;
            }
            return newPath;
        }

        public static int GetNthIndex(string s, char t, int n)
        {
            // thanks to: http://stackoverflow.com/a/10852072/626755
            int count = 0;
            // n counts from 1: s = "a.b.c", t = '.', n = 2 returns 3. An n of zero or less, or
            // fewer than n matches, returns -1.
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == t)
                {
                    count++;
                    if (count == n)
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        public static string CreateFingerprint(byte[] bytes)
        {
            // SHA-256 gives 32 bytes, shown as uppercase hex pairs joined by colons, which makes
            // 95 characters.
            return BitConverter.ToString(CreateSHA256(bytes)).Replace("-", ":");
        }

        public static byte[] CreateSHA256(byte[] bytes)
        {
            using (var algorithm = System.Security.Cryptography.SHA256.Create())
            {
                return algorithm.ComputeHash(bytes);
            }
        }

        public static void SendAppMessage(Visual visual, uint message)
        {
            // A visual that is not hosted in a Win32 window has no HwndSource, and nothing is
            // sent.
            HwndSource hwndSource = PresentationSource.FromVisual(visual) as HwndSource;
            if (hwndSource == null) return;
            IntPtr handle = hwndSource.Handle;
            // 0x0112 is WM_SYSCOMMAND. message goes in wParam and is read as a system command code
            // such as SC_MINIMIZE or SC_CLOSE.
            Utils.SendMessage(handle, 0x0112, (IntPtr)message, IntPtr.Zero);
        }

        /// <summary>
        /// Gets the name of the registered whitelabel product
        /// </summary>
        public static string WhitelabelProductname
        {
            // Null in the configuration comes back as an empty string, so callers never get null.
            get { return ApplicationBaseX.Instance().CONFIG.WhitelabelProductName ?? ""; }
        }

        public static string WhitelabelProductnameSanitised
        {
            get { return ApplicationBaseX.Instance().CONFIG.WhitelabelProductNameSanitised ?? ""; }
        }

        public static string Version
        {
            get { return ApplicationBaseX.Instance().CONFIG.Version ?? ""; }
        }

        public static string BuildUserAgentComment()
        {
            // The result has the shape "(API <version>; Whitelabel <name>; Platform WIN; OSVersion
            // <major.minor.build.revision>)", with the product name reduced by OnlyAlphanumeric.
            StringBuilder sb = new StringBuilder();
            sb.Append('(');
            sb.Append($"API {ApplicationBaseX.Instance().SupportedRestVersion}; ");
            sb.Append($"Whitelabel {VariousUtils.OnlyAlphanumeric(Utils.WhitelabelProductname)}; ");
            sb.Append("Platform WIN; ");
            sb.Append($"OSVersion {Environment.OSVersion.Version}");
            sb.Append(')');

            return sb.ToString();
        }

        public static ChatDevice CreateChatDevice(DeviceInfo deviceInfo)
        {
            var chatDevice = new ChatDevice();
            // IdentityKey must be valid Base64, or Convert throws FormatException here.
            var bytes = Convert.FromBase64String(deviceInfo.IdentityKey);
            chatDevice.Fingerprint = Utils.CreateFingerprint(bytes);
            chatDevice.Name = deviceInfo.DeviceName;
            chatDevice.Id = deviceInfo.DeviceId;
            // A missing timestamp shows as "N/A"; a present one is converted to local time and
            // formatted day-first as dd.MM.yyyy HH:mm.
            chatDevice.CreationTime = deviceInfo.CreationTime == null ? "N/A" : deviceInfo.CreationTime.Value.ToLocalTime().ToString("dd.MM.yyyy HH:mm");
            chatDevice.LastEncrypted = deviceInfo.LastEncryptionTime == null ? "N/A" : deviceInfo.LastEncryptionTime.Value.ToLocalTime().ToString("dd.MM.yyyy HH:mm");
            chatDevice.LastDecrypted = deviceInfo.LastDecryptionTime == null ? "N/A" : deviceInfo.LastDecryptionTime.Value.ToLocalTime().ToString("dd.MM.yyyy HH:mm");
            return chatDevice;
        }

        /// <summary>
        /// Read whole content of file (asynchron)
        /// </summary>
        /// <param name="path">path of file</param>
        /// <param name="encoding"></param>
        /// <returns>file content</returns>
        public static Task<string> ReadFileStringAsync(string path, Encoding encoding)
        {
            // Reading runs on a thread-pool thread. Any failure faults the returned task with a
            // wrapping Exception whose InnerException holds the cause.
            return Task.Run(() =>
            {
                var outStr = string.Empty;
                try
                {
                    using (var sr = new StreamReader(path, encoding))
                    {
                        outStr = sr.ReadToEnd();
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception("Unable reading file content", ex);
                }

                return outStr;
            });
        }

        /// <summary>
        /// Creates all folders you need to work.
        /// </summary>
        public static void CreateWorkingFolders()
        {
            // The per-user folder under roaming AppData takes its name from MyUsername as it is
            // set when this method is called.
            var currentFolder = Constants.AppDataRoamingPath + "\\" + ApplicationBaseX.Instance().MyUsername;
            if (!Directory.Exists(currentFolder))
            {
                // CreateDirectory also creates missing parent folders; folders that already exist
                // are left untouched.
                Directory.CreateDirectory(currentFolder);
            }

            if (!Directory.Exists(Constants.AttachmentsPath))
            {
                Directory.CreateDirectory(Constants.AttachmentsPath);
            }

            if (!Directory.Exists(Constants.SentAttachmentsPath))
            {
                Directory.CreateDirectory(Constants.SentAttachmentsPath);
            }

            if (!Directory.Exists(Constants.VoicemessagesPath))
            {
                Directory.CreateDirectory(Constants.VoicemessagesPath);
            }

            if (!Directory.Exists(Constants.TemporaryPath))
            {
                Directory.CreateDirectory(Constants.TemporaryPath);
            }

            if (!Directory.Exists(Constants.UpdatesPath))
            {
                Directory.CreateDirectory(Constants.UpdatesPath);
            }
        }

        public static string BuildErrorText(TextMessage message)
        {
            var mtext = message.Text;
            // A text longer than one character that starts with "-" is treated as an error code,
            // not as message content.
            if (message.Text.Length > 1 && message.Text.Substring(0, 1) == "-")
            {
                if (message.Direction == DirectionType.In)
                {
                    // Incoming and outgoing messages get different headlines. The result looks
                    // like "<headline>\r\n<error code label>: -5".
                    mtext = Localization.GetString("Error_Decrypt_Message");
                }
                else
                {
                    mtext = Localization.GetString("Error_Sending_Message");
                }
                mtext = mtext + "\r\n";
                mtext = mtext + Localization.GetString("Error_ErrorCode");
                mtext = mtext + ": " + message.Text;
            }

            return mtext;
        }

        public static bool IsInQuotes(string text)
        {
            // For a one-character string both tests look at the same character, so "\"" on its own
            // counts as quoted. text must not be null.
            return text.StartsWith("\"") && text.EndsWith("\"");
        }

        public static string CreatePhonebookEntryHash(PhonebookEntry phonebookEntry)
        {
            // Fields are joined in a fixed order with no separator. Changing the order or adding a
            // field changes every stored hash.
            var bldr = new StringBuilder();
            bldr.Append(phonebookEntry.Firstname ?? string.Empty);
            bldr.Append(phonebookEntry.Lastname ?? string.Empty);
            bldr.Append(phonebookEntry.City ?? string.Empty);
            bldr.Append(phonebookEntry.Company ?? string.Empty);
            bldr.Append(phonebookEntry.Address1 ?? string.Empty);
            bldr.Append(phonebookEntry.Address2 ?? string.Empty);
            bldr.Append(phonebookEntry.Email ?? string.Empty);
            bldr.Append(phonebookEntry.ImAddress ?? string.Empty);
            bldr.Append(phonebookEntry.PostalCode ?? string.Empty);
            bldr.Append(phonebookEntry.Source);
            bldr.Append(phonebookEntry.SourceId);
            bldr.Append(phonebookEntry.Notes);
            // Numbers are appended in list order, so the same numbers in a different order give a
            // different hash.
            if (phonebookEntry.Numbers != null)
            {
                foreach (var number in phonebookEntry.Numbers)
                {
                    bldr.Append(number.Number);
                    bldr.Append(number.Type);
                    bldr.Append(number.UnknownTypeString);
                }
            }
            return HashUtils.ComputeSha256Hash(bldr.ToString());
        }

        public static UpdateInfo LoadUpdateInfo()
        {
            try
            {
                // The file is at <public folder>\<WhitelabelCompanyNameShort>\<ProductCode>, the
                // same path SaveUpdateInfo writes to.
                var lines = File.ReadAllLines(GetPublicFolderPath() + "\\" + (ApplicationBaseX.Instance().CONFIG.WhitelabelCompanyNameShort ?? string.Empty) + "\\" + ApplicationBaseX.Instance().ProductCode);

                UpdateInfo info = new UpdateInfo();
                // Each line has the form "Key:Value". Unknown keys are ignored, and only the text
                // between the first and second colon is kept as the value.
                foreach (var line in lines)
                {
                    var splitted = line.Split(':');
                    if (splitted[0] == "UpdateInfo")
                    {
                        info.Info = splitted[1];
                    }
                    else if (splitted[0] == "UpdateVersion")
                    {
                        info.Version = splitted[1];
                    }
                    else if (splitted[0] == "UpdateMandatory")
                    {
                        // Mandatory is true for "true" in any letter case, since SaveUpdateInfo
                        // writes bool.ToString(), which is "True".
                        info.Mandatory = string.Equals(splitted[1], "true", StringComparison.OrdinalIgnoreCase) ? true : false;
                    }
                    else if (splitted[0] == "IgnoreVersions")
                    {
                        info.IgnoreVersions = splitted[1];
                    }
                }

                // Properties whose keys were missing from the file keep UpdateInfo's defaults.
                return info;
            }
            catch (Exception ex)
            {
                log.Error("unable to read update info", ex);
            }
            // Null means the file was missing or unreadable, or a known key had no value after it.
            return null;
        }

        public static void SaveUpdateInfo(UpdateInfo updateInfo)
        {
            try
            {
                // Key names must match the parser in LoadUpdateInfo. Mandatory is written as
                // "True" or "False", which the parser reads without regard to case.
                string[] lines =
                {
                    "UpdateInfo:" + updateInfo.Info,
                    "UpdateVersion:" + updateInfo.Version,
                    "UpdateMandatory:" + updateInfo.Mandatory.ToString(),
                    "IgnoreVersions:" + updateInfo.IgnoreVersions
                };

                // WriteAllLines does not create the company folder, so if it is missing the write
                // fails into the logging catch.
                File.WriteAllLines(GetPublicFolderPath() + "\\" + (ApplicationBaseX.Instance().CONFIG.WhitelabelCompanyNameShort ?? string.Empty) + "\\" + ApplicationBaseX.Instance().ProductCode, lines);
            }
            catch (Exception ex)
            {
                log.Error("unable to write update info", ex);
            }
        }

        /// <summary>
        /// Gets the path to the public documents folder of your system.
        ///
        /// I.e. if documents are in:
        /// C:\Users\Public\Documents
        /// This method returns:
        /// C:\Users\Public
        /// </summary>
        /// <returns>path to the folder</returns>
        public static string GetPublicFolderPath()
        {
            var publicDocumentsFolder = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments));
            return publicDocumentsFolder.Parent.FullName;
        }

        public static string GetNumberFromUsername(string username)
        {
            // Removes the five-character prefix that IsFromMyCompany checks: "abcde1234" gives
            // "1234". Five or fewer characters give an empty string.
            if (username.Length > 5)
                return username.Substring(5, username.Length - 5);
            return string.Empty;
        }

        public static string GetAreaName(string number)
        {
            string area;
            try
            {
                var li = LocationInfo.GetLocationInfo();
                // A number without a country code is read in the region from LocationInfo, or in
                // "DE" when that region is blank.
                var phone = PhoneNumbers.PhoneNumberUtil.GetInstance().Parse(number, string.IsNullOrWhiteSpace(li.RegionCode) ? "DE" : li.RegionCode);
                var locale = PhoneNumbers.Locale.English;
                var systemUiCultureLanguageName = System.Globalization.CultureInfo.InstalledUICulture.TwoLetterISOLanguageName;
                // The description language follows the installed Windows UI language. German,
                // French and Italian get their own locale; all other languages use English.
                switch (systemUiCultureLanguageName)
                {
                    case "de":
                        locale = PhoneNumbers.Locale.German;
                        break;
                    case "fr":
                        locale = PhoneNumbers.Locale.French;
                        break;
                    case "it":
                        locale = PhoneNumbers.Locale.Italian;
                        break;
                    default:
                        locale = PhoneNumbers.Locale.English;
                        break;
                }
                // Offline geocoding from the phone-number library's bundled data; it returns an
                // empty description when no location is known for the number.
                area = PhoneNumbers.PhoneNumberOfflineGeocoder.GetInstance().GetDescriptionForNumber(phone, locale);
            }
            catch (Exception)
            {
                // eat exceptions if any occur
                area = string.Empty;
            }
            return area;
        }

        public static string GetProductCode()
        {
            try
            {
                // The key is
                // HKLM\Software\<WhitelabelCompanyNameShort>\<WhitelabelProductNameSanitised>. A
                // missing key, a non-string value or any error all return "".
                using (var registryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\" + ApplicationBaseX.Instance().CONFIG.WhitelabelCompanyNameShort + "\\" + ApplicationBaseX.Instance().CONFIG.WhitelabelProductNameSanitised))
                {
                    if (registryKey != null)
                    {
                        return registryKey.GetValue("ProductCode") as string ?? "";
                    }
                }
            }
            catch (Exception)
            {
            }
            return "";
        }

        public static void SetAutostart(bool value)
        {
            if (value)
            {
                // The Run value is named after the product and holds the quoted full path of the
                // executable in the application folder. BaseDirectory ends with a separator, so
                // the file name is appended directly.
                RegistryUtils.SetRegistryValue("Software\\Microsoft\\Windows\\CurrentVersion\\Run\\", ApplicationBaseX.Instance().CONFIG.WhitelabelProductName, "\"" + AppDomain.CurrentDomain.BaseDirectory + "TeamSIP2go.exe\"");
            }
            else
            {
                // Turning autostart off removes the value with the same name.
                RegistryUtils.DeleteRegistryValue("Software\\Microsoft\\Windows\\CurrentVersion\\Run\\", ApplicationBaseX.Instance().CONFIG.WhitelabelProductName);
            }
        }

        public static void SendLogfiles(string emailAddress, string emailName, string subject, string body)
        {
            log.Debug("");
            // The archive path is fixed, so repeated calls reuse one file in the temporary folder.
            string zipFilepath = Constants.TemporaryPath + "\\Logfiles.zip";
            ZipArchive zip = null;

            try
            {
                // Create mode throws IOException when the file already exists, which leads to the
                // branch below.
                zip = ZipFile.Open(zipFilepath, ZipArchiveMode.Create);

            }
            catch (IOException i)
            {
                //
                // File exists, clear it before at first
                //
                log.Info($"File {zipFilepath} already exits. Take it.");
                try
                {
                    // The existing archive is reopened in Update mode and emptied. The do-while
                    // reads Entries[0] before checking the count, so an empty archive throws here;
                    // that is logged, but zip stays open and still receives the new files.
                    zip = ZipFile.Open(zipFilepath, ZipArchiveMode.Update);
                    do
                    {
                        zip.Entries[0].Delete();
                    }
                    while (zip.Entries.Count > 0);
                }
                catch (Exception ex)
                {
                    log.Error("", ex);
                }

            }
            catch (Exception ex)
            {
                log.Error("", ex);
            }

            // Files are added only when an archive was opened. A failure on one log file is
            // logged, and the other file is still tried.
            if (zip != null)
            {
                //
                // Add files to zip file
                //

                if (!ZipFileToArchive(zip, Constants.AppDataLocalPath + "Client.log"))
                {
                    log.Error("Error zipping Client.log");
                }

                if (!ZipFileToArchive(zip, Constants.AppDataLocalPath + "SIP.log"))
                {
                    log.Error("Error zipping SIP.log");
                }

                // Save zip file
                zip.Dispose();
                // Dispose above writes the archive's central directory and releases the file; this
                // has to happen before the path is handed to the mail step.
                log.Debug("Logfiles zipped");

                //
                // Send the generated zip file by e-mail
                //
                var mapi = new MAPI();

                // MAPI opens the compose dialog of the default mail client with recipient and
                // attachment filled in; a non-zero result counts as failure.
                mapi.AddRecipientTo(emailAddress);
                mapi.AddAttachment(zipFilepath);

                var mapiResult = mapi.SendMailWithDialog(subject, body);
                if (mapiResult != 0)
                {
                    log.Debug("MAPI send mail failed. Try it with Outlook COM interop");
                    // The OutlookWrapper fallback connects and disconnects with the same
                    // identifier string. If sending fails there too, the log folder is opened so
                    // the files can be attached by hand; if connecting fails, nothing more
                    // happens.
                    if (ApplicationBaseX.Instance().OutlookWrapper.ConnectOutlook("2A62F308-9D0D-43B5-AA4C-4385512F149D"))
                    {
                        if (!ApplicationBaseX.Instance().OutlookWrapper.SendEmailWithAttachment(true, emailAddress, subject, body, zipFilepath))
                        {
                            log.Warn("Unable sending logfiles");
                            VariousUtils.OpenFolder(Constants.AppDataLocalPath);
                        }
                        ApplicationBaseX.Instance().OutlookWrapper.DisconnectOutlook("2A62F308-9D0D-43B5-AA4C-4385512F149D");
                    }
                }
            }
        }

        private static bool ZipFileToArchive(ZipArchive zip, string filepath)
        {
            try
            {
                // A missing log file is skipped, and the method still returns true.
                if (File.Exists(filepath))
                {
                    string tempFilepath = Constants.TemporaryPath + "\\" + Path.GetFileName(filepath);
                    // File.Copy without overwrite throws if the target exists, so a leftover temp
                    // copy is deleted first.
                    if (File.Exists(tempFilepath))
                    {
                        File.Delete(tempFilepath);
                    }

                    // Copy locked logfiles
                    File.Copy(filepath, tempFilepath);

                    // Add to zip file
                    zip.CreateEntryFromFile(tempFilepath, Path.GetFileName(tempFilepath), CompressionLevel.Optimal);

                    // Delete copied file
                    if (File.Exists(tempFilepath))
                    {
                        File.Delete(tempFilepath);
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("", ex);
                return false;
            }
            return true;
        }

        public static void LogTimestamp(string customText)
        {
            // Logs local time with millisecond precision.
            log.Debug("Timestamp(" + customText + "): " + DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss.fff"));
        }

        public static string GetRegionCode(int countryCode)
        {
            var regionCode = PhoneNumbers.PhoneNumberUtil.GetInstance().GetRegionCodeForCountryCode(countryCode);
            // "ZZ" is the phone-number library's code for an unknown region and is turned into an
            // empty string. For example, country code 49 gives "DE".
            return regionCode != "ZZ" ? regionCode : string.Empty;
        }

        public static void OpenWindowsLocationInfoDialog()
        {
            // Runs the Windows telephony control panel applet through rundll32.
            VariousUtils.StartProcess("rundll32.exe", "shell32.dll,Control_RunDLL telephon.cpl", true);
        }

        /// <summary>
        /// Starts the external updater program
        /// </summary>
        /// <param name="filepath">Filepath of the update executable</param>
        /// <returns>True if starting was successfull, False otherwise</returns>
        public static bool StartUpdater(string filepath)
        {
            try
            {
                // Updater.exe is expected in the application folder. Its arguments are the quoted
                // update file path followed by the ProductCode.
                var startInfo = new ProcessStartInfo(AppDomain.CurrentDomain.BaseDirectory + "Updater.exe")
                {
                    UseShellExecute = true,
                    CreateNoWindow = false,
                    WindowStyle = ProcessWindowStyle.Hidden,
                    Arguments = "\"" + filepath + "\" " + ApplicationBaseX.Instance().ProductCode
                };

                // With UseShellExecute true, WindowStyle applies and CreateNoWindow is ignored. A
                // null result from Process.Start, like any exception, gives false.
                return Process.Start(startInfo) != null;
            }
            catch (Exception e)
            {
                log.Error("Error starting update", e);
                return false;
            }
        }

        /// <summary>
        /// Build a nice update message with highlighted headlines.
        /// </summary>
        /// <param name="releaseNotesFormat">Format of the release notes (PLAIN or HTML)</param>
        /// <param name="releaseNotes">Release notes in defined format</param>
        /// <param name="releaseNotesUrl">URL to a website with additional release infos</param>
        /// <returns>Nicely formatted update info text</returns>
        public static string BuildUpdateInfo(string releaseNotesFormat, string releaseNotes, string releaseNotesUrl)
        {
            var sb = new StringBuilder();
            // The text built here is HTML. It holds a localized placeholder only when both the
            // notes and the URL are blank.
            if (string.IsNullOrWhiteSpace(releaseNotes) && string.IsNullOrWhiteSpace(releaseNotesUrl))
            {
                sb.AppendLine(Localization.GetString("AutoUpdate_UpdateInfos_Empty"));
            }
            else
            {
                // Both known formats are appended unchanged. Any other format drops the notes,
                // leaving only the button when a URL is given.
                switch (releaseNotesFormat)
                {
                    case "PLAIN":
                        sb.Append(releaseNotes);
                        break;
                    case "HTML":
                        sb.Append(releaseNotes);
                        break;
                }

                if (!string.IsNullOrWhiteSpace(releaseNotesUrl))
                {
                    sb.AppendLine("<br>");
                    sb.AppendLine("<br>");
                    // The button's click sets the page location to the release-notes URL, and its
                    // label is localized.
                    sb.AppendLine($"<button onclick=\"window.location.href='{releaseNotesUrl}';\">{Localization.GetString("AutoUpdate_MoreInfos")}</button>");
                }
            }
            return sb.ToString();
        }

        public static string BuildApiVersionTooLowLoggingMessage(int currentVersion, int neededVersion)
        {
            // For example, (3, 5) gives "Server API version too low (your version is 3, minimum
            // needed version is 5)".
            return $"Server API version too low (your version is {Convert.ToString(currentVersion)}, minimum needed version is {Convert.ToString(neededVersion)})";
        }

        public static string GetClipboardText()
        {
            log.Debug("");
            // Up to ten attempts 200 ms apart, about two seconds in all, because another process
            // may be holding the clipboard open.
            int iCfTextTry = 10;
            while (iCfTextTry > 0)
            {
                iCfTextTry--;
                try
                {
                    string sClipboardText = string.Empty;
                    log.Debug("Clipboard contains text?");
                    // Only CF_UNICODETEXT is read. Windows synthesizes it from CF_TEXT, so text
                    // placed in either format is found.
                    if (IsClipboardFormatAvailable(CfUnicodeText)) //this is one way to see if text is in the clipboard, other than UTF16 format.
                    {
                        log.Debug("Clipboard contains text!");
                        log.Debug("Open clipboard");
                        if (OpenClipboard(IntPtr.Zero))
                        {
                            var clipboardData = GetClipboardData(CfUnicodeText);
                            if (clipboardData != IntPtr.Zero)
                            {
                                // The pointer is valid only while the memory is locked, so the
                                // string is copied out first; PtrToStringUni reads up to the
                                // terminating null.
                                var firstChar = GlobalLock(clipboardData); //returns pointer to first character in the string.
                                if (firstChar != IntPtr.Zero)
                                {
                                    sClipboardText = Marshal.PtrToStringUni(firstChar);
                                    GlobalUnlock(firstChar);
                                }
                                else
                                {
                                    log.Warn("Could not lock clipboard data");
                                }
                            }
                            else
                            {
                                log.Warn("Could not get clipboard data");
                            }
                            CloseClipboard();
                            //Good idea to Close the clipboard after accessing it.
                        }
                    }

                    // An empty result, whether the clipboard holds no text or could not be opened,
                    // leads to another attempt, so an empty clipboard costs the full wait.
                    if (!string.IsNullOrEmpty(sClipboardText))
                    {
                        log.Debug("Got text from clipboard");
                        return sClipboardText;
                    }
                }
                catch (Exception ex)
                {
                    // Only the last attempt's error is logged; earlier errors lead straight to a
                    // retry.
                    if (iCfTextTry == 0)
                    {
                        log.Warn("GetClipboardText: Error while getting text from clipboard.", ex);
                    }
                }
                //Wait some time and try again
                System.Threading.Thread.Sleep(200);
            }
            // After all attempts fail, an empty string is returned.
            log.Debug("Timeout, empty data");
            return string.Empty;
        }

        /// <summary>
        /// Both schemes go through the same reset. The friendly name each passes decides whether
        /// its FileExts entry is kept.
        /// </summary>
        public static void RegisterProtocols()
        {
            //
            // Support for CallTo protocol
            // ->
            ResetProtocolAssociationUserChoice("callto", "CallTo Protocol");

            //
            // Support for Tel protocol
            // ->
            ResetProtocolAssociationUserChoice("tel", "Tel Protocol");
        }

        static void ResetProtocolAssociationUserChoice(string name, string friendlyName)
        {
            // Two per-user places where Windows keeps the chosen handler for a URL scheme. For
            // "tel", the first becomes
            // Software\Microsoft\Windows\Shell\Associations\UrlAssociations\tel\UserChoice.
            var relevantKeyPaths = new List<string>
            {
                @"Shell\Associations",
                @"Roaming\OpenWith"
            };
            foreach (var relevantKeyPath in relevantKeyPaths.Select(subKeyPart => $@"Software\Microsoft\Windows\{subKeyPart}\UrlAssociations\{name}\UserChoice"))
            {
                try
                {
                    // The key is opened writable. A missing key just skips that location.
                    var regKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(relevantKeyPath, true);
                    if (regKey == null)
                    {
                        continue;
                    }

                    // Whether a Hash value exists is read before anything is deleted.
                    var hasHash = HasHash();
                    bool HasHash()
                    {
                        try
                        {
                            var valueNames = regKey.GetValueNames();
                            return valueNames.Length > 0 && valueNames.Contains("Hash");
                        }
                        catch (Exception ex)
                        {
                            log.Error(ex);
                        }
                        return false;
                    }

                    void TryDeleteValues()
                    {
                        try
                        {
                            // Without a ProgId there is no stored choice to reset.
                            var progId = regKey.GetValue("ProgId") as string;
                            if (string.IsNullOrEmpty(progId))
                            {
                                return;
                            }
                            // The only ProgId kept is this product's own,
                            // "<WhitelabelProductnameSanitised> URL".
                            var handledProgIds = new HashSet<string>
                            {
                                (Utils.WhitelabelProductnameSanitised + " URL").ToString()
                            };

                            // Only reset handled values
                            if (handledProgIds.Contains(progId))
                            {
                                return;
                            }
                            
                            // Any other choice is removed: ProgId first, then Hash only if it was
                            // present, since DeleteValue throws for a name that does not exist.
                            regKey.DeleteValue("ProgId");
                            if (!hasHash)
                            {
                                return;
                            }
                            regKey.DeleteValue("Hash");
                        }
                        catch (Exception ex)
                        {
                            log.Error(ex);
                        }
                    }

                    TryDeleteValues();
                }
                catch (Exception ex)
                {
                    log.Error(ex);
                }
            }
            TryDeleteExtensionsSubkeys();

            void TryDeleteExtensionsSubkeys()
            {
                try
                {
                    // Explorer keeps per-extension lists under FileExts; here the scheme name is
                    // used as the subkey name.
                    var fileExtsKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts", true);
                    var resetOpenWithProgId =
                        fileExtsKey
                            ?.OpenSubKey(name, true)
                            ?.OpenSubKey("OpenWithProgids", true);
                    var valueNames = resetOpenWithProgId?.GetValueNames();
                    // Nothing is done when the subkey or its OpenWithProgids list is missing or
                    // empty.
                    if (valueNames == null || valueNames.Length == 0)
                    {
                        return;
                    }

                    // When the friendly name is listed, the entry stays. Otherwise the whole
                    // FileExts\<name> subtree is removed, and the false argument means no error if
                    // it is already gone.
                    if (valueNames.Contains(friendlyName))
                    {
                        return;
                    }

                    fileExtsKey.DeleteSubKeyTree(name, false);
                }
                catch (Exception ex)
                {
                    log.Error(ex);
                }
            }
        }

        public static void SaveAudioCodecs(List<AudioCodec> codecs)
        {
            var codecsString = string.Empty;
            // Stored as Name(T) or Name(F) for each codec, joined by commas in list order, e.g.
            // "A(T),B(F)".
            foreach (var codec in codecs)
            {
                if (!string.IsNullOrEmpty(codecsString)) codecsString += ",";
                codecsString = codecsString + codec.Name + "(" + (codec.Active ? "T" : "F") + ")";
            }

            // An empty list writes nothing, so the previous setting stays.
            if (!string.IsNullOrEmpty(codecsString))
            {
                ApplicationBaseX.Instance().Settings.SetValue(typeof(SettingAudioCodecs), codecsString);
            }
        }

        public static int Color2Integer(System.Windows.Media.Color color)
        {
            // Packs the color as 0xRRGGBB and drops alpha. For example, R = 0x12, G = 0x34, B =
            // 0x56 gives 0x123456 (1193046).
            return (0
                        | (color.R << 16)
                        | (color.G << 8)
                        | (color.B << 0));
        }

        public static Color Integer2Color(int color)
        {
            // Reverses Color2Integer. The top byte is ignored and alpha is always 255, so 0x123456
            // gives an opaque color with R = 0x12, G = 0x34, B = 0x56.
            byte r = (byte)((color >> 16) & 0xFF);
            byte g = (byte)((color >> 8) & 0xFF);
            byte b = (byte)((color) & 0xFF);
            return Color.FromRgb(r, g, b);
        }
    }
}
