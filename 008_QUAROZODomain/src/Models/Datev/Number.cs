/*
 * Holds one phone number with its remark and a normalized form of the number.
 */
namespace QUAROZO.Domain.Models.Datev
{
    public class Number
    {
        public string Telefonnummer { get; set; }
        public string TelefonBemerkung { get; set; }
        public string DatevNormierteNummer { get; set; }
    }
}
