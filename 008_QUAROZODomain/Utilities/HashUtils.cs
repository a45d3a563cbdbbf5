using System.Security.Cryptography;
using System.Text;

namespace QUAROZO.Utilities
{
    public static class HashUtils
    {
        /// <summary>
        /// SHA-256 of the UTF-8 text as lowercase hex.
        /// </summary>
        public static string ComputeSha256Hash(string text)
        {
            using var sha256 = SHA256.Create();
            return string.Concat(sha256.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
        }
    }
}
