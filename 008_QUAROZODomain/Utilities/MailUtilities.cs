using System;

namespace QUAROZO.Utilities
{
    public static class MailUtilities
    {
        /// <summary>
        /// Opens a new mail in the default mail program, addressed and filled in.
        /// </summary>
        public static void Mailto(string address, string subject, string body)
        {
            CommonUtils.OpenURL("mailto:" + address + "?subject=" + Uri.EscapeDataString(subject ?? string.Empty) + "&body=" + Uri.EscapeDataString(body ?? string.Empty));
        }
    }
}
