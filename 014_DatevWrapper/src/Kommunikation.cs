/*
 * One telephone entry: number, remark and the service's normalized number.
 */
namespace DatevWrapper
{
    public class Kommunikation
    {
        public string Telefonnummer;
        public string TelefonBemerkung;
        public string DatevNormierteNummer;
    }
}
