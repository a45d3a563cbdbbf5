/*
 * Enums with explicit integer values. Medium and Verwendungszweck skip 4, so casting 4 to either
 * yields a value matching no named member.
 */
using PhoneNumbers;
using System.Net.Mail;
using System.Windows.Forms;

namespace DatevWrapper
{
    public enum Medium
    {
        Telefon = 1,
        EMail = 2,
        Internet = 3,
        Fax = 5,
        Sonstige = 6
    }

    public enum Verwendungszweck
    {
        StandardTelefon = 1
        ,
        StandardEMail = 2
        ,
        StandardInternet = 3
        ,
        StandardFax = 5
        ,
        Geschäftsleitungstelefon = 6
    }

    /// <summary>
    /// Zero is AllAdressaten, so an uninitialized or default filter value equals AllAdressaten.
    /// </summary>
    public enum AdressatenFilter
    {
        AllAdressaten = 0
        ,
        OnlyActiveAdressaten = 1
    }
}
