/*
 * One number of a phonebook entry: Type classifies it, and IsDefault marks the preferred number.
 */
namespace PluginBase
{
    public class PhoneNumber
    {
        public bool IsDefault { get; set; }
        public PhoneNumberType Type { get; set; }
        public string Number { get; set; }
        public string UnknownTypeString { get; set; } // eg. use "Customer" for PhoneNumberType.Other

        public PhoneNumber()
        {
        }
    }
}
