/*
 * Empty subclass of Contact that adds no members of its own.
 */
using PhoneNumbers;
using QUAROZO.Domain.Models.Contacts;

namespace QUAROZO.Domain.Models.Datev
{
    public class Adressat : Contact
    {
        public Adressat()
        {
        }
    }
}
