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
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
        }
    }
}
