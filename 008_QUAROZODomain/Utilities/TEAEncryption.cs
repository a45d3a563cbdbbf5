using System;
using System.Text;

namespace QUAROZO.Utilities
{
    /// <summary>
    /// Tiny Encryption Algorithm (64-bit blocks, 128-bit key, 32 cycles), for the passwords older
    /// versions stored. Cipher text is hex, 16 digits per block, each block two big-endian words
    /// v0 v1; the key is the UTF-8 key text cut or zero-padded to 16 bytes, read as four
    /// little-endian words; the plain text is UTF-8 with trailing zero bytes as padding.
    /// </summary>
    public class TEAEncryption
    {
        private const uint Delta = 0x9E3779B9;

        /// <summary>
        /// An empty string for empty or malformed cipher text.
        /// </summary>
        public string Decrypt(string data, string key)
        {
            if (string.IsNullOrEmpty(data) || data.Length % 16 != 0)
            {
                return string.Empty;
            }
            byte[] keyBytes = new byte[16];
            byte[] keyText = Encoding.UTF8.GetBytes(key ?? string.Empty);
            Array.Copy(keyText, keyBytes, Math.Min(keyText.Length, 16));
            uint[] k = new uint[4];
            for (int i = 0; i < 4; i++)
            {
                k[i] = BitConverter.ToUInt32(keyBytes, i * 4);
            }

            byte[] plain = new byte[data.Length / 2];
            try
            {
                for (int block = 0; block < data.Length / 16; block++)
                {
                    uint v0 = Convert.ToUInt32(data.Substring(block * 16, 8), 16);
                    uint v1 = Convert.ToUInt32(data.Substring(block * 16 + 8, 8), 16);
                    uint sum = unchecked(Delta * 32);
                    for (int round = 0; round < 32; round++)
                    {
                        unchecked
                        {
                            v1 -= ((v0 << 4) + k[2]) ^ (v0 + sum) ^ ((v0 >> 5) + k[3]);
                            v0 -= ((v1 << 4) + k[0]) ^ (v1 + sum) ^ ((v1 >> 5) + k[1]);
                            sum -= Delta;
                        }
                    }
                    BitConverter.GetBytes(v0).CopyTo(plain, block * 8);
                    BitConverter.GetBytes(v1).CopyTo(plain, block * 8 + 4);
                }
            }
            catch (FormatException)
            {
                return string.Empty;
            }
            return Encoding.UTF8.GetString(plain).TrimEnd('\0');
        }
    }
}
