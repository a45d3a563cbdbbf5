/*
 * Classifies a phone number. Each member has an explicit value from 0 to 24, and Unknown, being 0,
 * is what an unset PhoneNumber.Type holds.
 */
namespace PluginBase
{
    public enum PhoneNumberType
    {
        Unknown = 0,
        Business = 1,
        Business2 = 2,
        Private = 3,
        Private2 = 4,
        Other = 5,
        Other2 = 6,
        Other3 = 7,
        Other4 = 8,
        FaxPrivate = 9,
        FaxBusiness = 10,
        FaxOther = 11,
        Isdn = 12,
        Pager = 13,
        Main = 14,
        Mobile = 15,
        Mobile2 = 16,
        Company = 17,
        Car = 18,
        Assistant = 19,
        Radio = 20,
        Telex = 21,
        Textphone = 22,
        Callback = 23,
        Intern = 24
    }
}
