/*
 * Pairs a number type with the label text shown for it.
 */
namespace QUAROZO.Domain.Models.Contacts
{
    public class ContactNumberType
    {
        public ContactNumberTypes.NumberType NumberType { get; set; }
        public string Label { get; set; }
    }
}
