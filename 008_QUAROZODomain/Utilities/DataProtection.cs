using System;
using System.Security.Cryptography;
using System.Text;

namespace QUAROZO.Utilities
{
    /// <summary>
    /// Protects stored secrets (passwords, tokens) for the current Windows user (DPAPI), as Base64.
    /// </summary>
    public static class DataProtection
    {
        public static string Protect(string text)
        {
            return Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(text), null, DataProtectionScope.CurrentUser));
        }

        /// <summary>
        /// An empty string when nothing is stored or the value cannot be unprotected (e.g. it was
        /// protected by another user).
        /// </summary>
        public static string Unprotect(string protectedText)
        {
            if (string.IsNullOrEmpty(protectedText))
            {
                return string.Empty;
            }
            try
            {
                return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(protectedText), null, DataProtectionScope.CurrentUser));
            }
            catch (Exception ex) when (ex is CryptographicException || ex is FormatException)
            {
                return string.Empty;
            }
        }
    }
}
