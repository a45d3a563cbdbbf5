/*
 * Collects recipients and attachment paths in two lists, marshals them into unmanaged arrays of
 * native descriptors, and passes those arrays to MAPISendMail. Each array that ToArray allocates
 * registers its own release action. The finally block runs every release action whether the call
 * returns, fails because of a missing DLL, or throws. The lists are never cleared, so a second
 * send on the same instance includes the earlier recipients and attachments again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace QUAROZO.Domain.Utilities
{
    /// <summary>
    /// Sends a mail through Windows' Simple MAPI (mapi32.dll, the default mail program), with the
    /// program's compose dialog. Where no MAPI mail program is installed the send fails with a
    /// non-zero MAPI code and the caller falls back to Outlook.
    /// </summary>
    public class MAPI
    {
        /// <summary>
        /// Combined in SendMailWithDialog: the mail program may prompt for a logon and shows its
        /// compose window, so the user finishes the mail there.
        /// </summary>
        private const int MAPI_LOGON_UI = 0x00000001;
        private const int MAPI_DIALOG = 0x00000008;
        private const int MAPI_TO = 1;
        private const int MAPI_E_FAILURE = 2;

        /// <summary>
        /// The field order and types must match the native Simple MAPI layout. As classes, these
        /// are passed to the native call as pointers, and their strings are marshalled as ANSI.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiMessage
        {
            public int reserved;
            public string subject;
            public string noteText;
            public string messageType;
            public string dateReceived;
            public string conversationID;
            public int flags;
            public IntPtr originator;
            public int recipCount;
            public IntPtr recips;
            public int fileCount;
            public IntPtr files;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiRecipDesc
        {
            public int reserved;
            public int recipClass;
            public string name;
            public string address;
            public int eIDSize;
            public IntPtr entryID;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiFileDesc
        {
            public int reserved;
            public int flags;
            /// <summary>
            /// A position of -1 keeps the attachment out of the body text.
            /// </summary>
            public int position = -1;
            public string path;
            public string name;
            public IntPtr type;
        }

        [DllImport("MAPI32.DLL", CharSet = CharSet.Ansi)]
        private static extern int MAPISendMail(IntPtr session, IntPtr hwnd, MapiMessage message, int flags, int reserved);

        private readonly List<string> _recipientsTo = new List<string>();
        private readonly List<string> _attachments = new List<string>();

        public void AddRecipientTo(string email)
        {
            _recipientsTo.Add(email);
        }

        public void AddAttachment(string path)
        {
            _attachments.Add(path);
        }

        /// <summary>
        /// Returns 0 when the mail was handed to the mail program, else the MAPI error code.
        /// </summary>
        public int SendMailWithDialog(string subject, string body)
        {
            var message = new MapiMessage { subject = subject, noteText = body };
            var allocated = new List<Action>();
            try
            {
                // The "SMTP:" prefix gives MAPI the address type along with the address.
                message.recips = ToArray(_recipientsTo, s => new MapiRecipDesc { recipClass = MAPI_TO, name = s, address = "SMTP:" + s }, allocated);
                message.recipCount = _recipientsTo.Count;
                message.files = ToArray(_attachments, s => new MapiFileDesc { path = s, name = Path.GetFileName(s) }, allocated);
                message.fileCount = _attachments.Count;
                // A zero session makes MAPI open one for this call only, and a zero window handle
                // leaves the dialog without an owner window.
                return MAPISendMail(IntPtr.Zero, IntPtr.Zero, message, MAPI_LOGON_UI | MAPI_DIALOG, 0);
            }
            catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException)
            {
                // Only a missing DLL or entry point is turned into a MAPI failure code; any other
                // exception still reaches the caller.
                return MAPI_E_FAILURE;
            }
            finally
            {
                // The arrays are freed only after MAPISendMail has returned, because the native
                // call reads them during the send.
                allocated.ForEach(free => free());
            }
        }

        /// <summary>
        /// Writes one struct per value back to back in a single block. For two recipients of size
        /// s, they sit at array and array+s. An empty list yields IntPtr.Zero, which together with
        /// a count of 0 means none.
        /// </summary>
        private static IntPtr ToArray<T>(List<string> values, Func<string, T> create, List<Action> allocated)
        {
            if (values.Count == 0)
            {
                return IntPtr.Zero;
            }
            int size = Marshal.SizeOf(typeof(T));
            IntPtr array = Marshal.AllocHGlobal(size * values.Count);
            for (int i = 0; i < values.Count; i++)
            {
                // fDeleteOld is false because the block is fresh from AllocHGlobal and holds no
                // earlier structures to free.
                Marshal.StructureToPtr(create(values[i]), array + i * size, false);
            }
            allocated.Add(() =>
            {
                for (int i = 0; i < values.Count; i++)
                {
                    // DestroyStructure frees the ANSI strings that StructureToPtr allocated for
                    // each element, before the block itself is released.
                    Marshal.DestroyStructure(array + i * size, typeof(T));
                }
                Marshal.FreeHGlobal(array);
            });
            return array;
        }
    }
}
