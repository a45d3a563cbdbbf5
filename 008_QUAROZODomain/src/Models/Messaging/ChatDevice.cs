/*
 * Holds a chat device's descriptive strings and splits Fingerprint into four consecutive parts.
 */
namespace QUAROZO.Domain.Models.Messaging
{
    public class ChatDevice
    {
        public string Name { get; set; }
        public string Id { get; set; }
        public string CreationTime { get; set; }
        public string Fingerprint { get; set; }
        public string LastEncrypted { get; set; }
        public string LastDecrypted { get; set; }

        /// <summary>
        /// With q = (Length+1)/4, parts start at 0, q, 2q and 3q; for 63 characters q is 16, giving
        /// lengths 16, 16, 16 and 15 that cover the whole string. A null Fingerprint throws.
        /// </summary>
        public string FingerprintPart1 { get { return Fingerprint.Substring(0, ((Fingerprint.Length + 1) / 4)); } }

        public string FingerprintPart2 { get { return Fingerprint.Substring(((Fingerprint.Length + 1) / 4), ((Fingerprint.Length + 1) / 4)); } }

        public string FingerprintPart3 { get { return Fingerprint.Substring(2 * ((Fingerprint.Length + 1) / 4), ((Fingerprint.Length + 1) / 4)); } }

        public string FingerprintPart4 { get { return Fingerprint.Substring(3 * ((Fingerprint.Length + 1) / 4), (((Fingerprint.Length + 1) / 4) - 1)); } }
    }
}
