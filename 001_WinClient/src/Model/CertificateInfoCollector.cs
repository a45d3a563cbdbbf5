/*
 * Plain holders for certificate details: CertificateInfo groups issuer, subject, expiry, serial
 * number and public key, and CertificateChainMember splits a comma-separated name string into its
 * CN, O, OU, L, S and C parts.
 */
using System;
using System.Text.RegularExpressions;
using System.Net.Http;

namespace WinClient.Model
{
    public class CertificateInfo
    {
        public CertificateChainMember Issuer { get; set; }
        public CertificateChainMember Subject { get; set; }
        public DateTime ExpirationDate { get; set; }
        public string SerialNumber { get; set; }
        public string PublicKey { get; set; }
    }

    public class CertificateChainMember
    {
        public CertificateChainMember(string value)
        {
            // The pattern needs a comma after every value, so one is appended to let the last pair
            // match; e.g. "CN=host, O=Org" yields CN "host" and O "Org", as the key part cannot
            // start on whitespace.
            value = value + ",";
            Regex regex = new Regex(@"([^=\s]+)=([^']*?),");

            foreach (Match match in regex.Matches(value))
            {
                // Keys other than the six listed are ignored, a key absent from the input leaves
                // its property null, and a repeated key keeps its last value.
                switch (match.Groups[1].ToString())
                {
                    case "CN":
                        CN = match.Groups[2].ToString();
                        break;
                    case "O":
                        O = match.Groups[2].ToString();
                        break;
                    case "OU":
                        OU = match.Groups[2].ToString();
                        break;
                    case "L":
                        L = match.Groups[2].ToString();
                        break;
                    case "S":
                        S = match.Groups[2].ToString();
                        break;
                    case "C":
                        C = match.Groups[2].ToString();
                        break;
                }
            }

        }
        public string CN { get; set; }
        public string O { get; set; }
        public string OU { get; set; }
        public string L { get; set; }
        public string S { get; set; }
        public string C { get; set; }
   
    }
}
