/*
 * Defines the categories a contact phone number can have and turns each one into a display label
 * read from the localization resources. GetTextForNumberType builds the resource key from the
 * category. GetNumberTypes pairs every category with its label in a fresh ContactNumberType list,
 * for example to fill a selection list. Labels are looked up at call time, so the text follows
 * whatever language the localization service is using when the list is requested.
 */
using System.Collections.Generic;

namespace QUAROZO.Domain.Models.Contacts;

public class ContactNumberTypes
{
    /// <summary>
    /// Members have no explicit values, so each takes its declaration position: Unknown is 0 and is
    /// the default of an unset field, Business is 1 and Intern is 24. Inserting or reordering
    /// members shifts every later value, which changes what any integer cast back to this enum
    /// means.
    /// </summary>
    public enum NumberType
    {
        Unknown,
        Business,
        Business2,
        Private,
        Private2,
        Other,
        Other2,
        Other3,
        Other4,
        FaxPrivate,
        FaxBusiness,
        FaxOther,
        Isdn,
        Pager,
        Main,
        Mobile,
        Mobile2,
        Company,
        Car,
        Assistant,
        Radio,
        Telex,
        Textphone,
        Callback,
        Intern
    }

    /// <summary>
    /// Returns the localized label whose key is "Contact_NumberType_" followed by the member name,
    /// so Mobile2 reads "Contact_NumberType_Mobile2". Unknown has no case of its own and falls to
    /// the default branch. That branch also catches any integer cast to this enum that matches no
    /// member, so (NumberType)99 yields the Unknown label. A new enum member needs its own case
    /// here, or it is shown as Unknown.
    /// </summary>
    public static string GetTextForNumberType(NumberType numberType)
    {
        switch (numberType)
        {
            case NumberType.Business: return Language.Localization.GetString("Contact_NumberType_Business");
            case NumberType.Business2: return Language.Localization.GetString("Contact_NumberType_Business2");
            case NumberType.Private: return Language.Localization.GetString("Contact_NumberType_Private");
            case NumberType.Private2: return Language.Localization.GetString("Contact_NumberType_Private2");
            case NumberType.Other: return Language.Localization.GetString("Contact_NumberType_Other");
            case NumberType.Other2: return Language.Localization.GetString("Contact_NumberType_Other2");
            case NumberType.Other3: return Language.Localization.GetString("Contact_NumberType_Other3");
            case NumberType.Other4: return Language.Localization.GetString("Contact_NumberType_Other4");
            case NumberType.FaxPrivate: return Language.Localization.GetString("Contact_NumberType_FaxPrivate");
            case NumberType.FaxBusiness: return Language.Localization.GetString("Contact_NumberType_FaxBusiness");
            case NumberType.FaxOther: return Language.Localization.GetString("Contact_NumberType_FaxOther");
            case NumberType.Isdn: return Language.Localization.GetString("Contact_NumberType_Isdn");
            case NumberType.Pager: return Language.Localization.GetString("Contact_NumberType_Pager");
            case NumberType.Main: return Language.Localization.GetString("Contact_NumberType_Main");
            case NumberType.Mobile: return Language.Localization.GetString("Contact_NumberType_Mobile");
            case NumberType.Mobile2: return Language.Localization.GetString("Contact_NumberType_Mobile2");
            case NumberType.Company: return Language.Localization.GetString("Contact_NumberType_Company");
            case NumberType.Car: return Language.Localization.GetString("Contact_NumberType_Car");
            case NumberType.Assistant: return Language.Localization.GetString("Contact_NumberType_Assistant");
            case NumberType.Radio: return Language.Localization.GetString("Contact_NumberType_Radio");
            case NumberType.Telex: return Language.Localization.GetString("Contact_NumberType_Telex");
            case NumberType.Textphone: return Language.Localization.GetString("Contact_NumberType_Textphone");
            case NumberType.Callback: return Language.Localization.GetString("Contact_NumberType_Callback");
            case NumberType.Intern: return Language.Localization.GetString("Contact_NumberType_Intern");
            default: return Language.Localization.GetString("Contact_NumberType_Unknown");
        }
    }

    /// <summary>
    /// Shorthand for GetNumberTypes. Every read builds a new list and repeats all lookups, so each
    /// caller gets current labels but no shared instance, and changes to one returned list never
    /// reach another.
    /// </summary>
    public static List<ContactNumberType> NumberTypes => GetNumberTypes();
    /// <summary>
    /// Lists all 25 members in declaration order with Unknown first, each paired with its label
    /// from GetTextForNumberType. The order here is the order a consumer shows. A member added to
    /// the enum appears only if an entry is also added here.
    /// </summary>
    public static List<ContactNumberType> GetNumberTypes()
    {
        return new List<ContactNumberType>
        {
            new ContactNumberType{ NumberType = NumberType.Unknown, Label = GetTextForNumberType(NumberType.Unknown)},
            new ContactNumberType{ NumberType = NumberType.Business, Label = GetTextForNumberType(NumberType.Business)},
            new ContactNumberType{ NumberType = NumberType.Business2, Label = GetTextForNumberType(NumberType.Business2)},
            new ContactNumberType{ NumberType = NumberType.Private, Label = GetTextForNumberType(NumberType.Private)},
            new ContactNumberType{ NumberType = NumberType.Private2, Label = GetTextForNumberType(NumberType.Private2)},
            new ContactNumberType{ NumberType = NumberType.Other, Label = GetTextForNumberType(NumberType.Other)},
            new ContactNumberType{ NumberType = NumberType.Other2, Label = GetTextForNumberType(NumberType.Other2)},
            new ContactNumberType{ NumberType = NumberType.Other3, Label = GetTextForNumberType(NumberType.Other3)},
            new ContactNumberType{ NumberType = NumberType.Other4, Label = GetTextForNumberType(NumberType.Other4)},
            new ContactNumberType{ NumberType = NumberType.FaxPrivate, Label = GetTextForNumberType(NumberType.FaxPrivate)},
            new ContactNumberType{ NumberType = NumberType.FaxBusiness, Label = GetTextForNumberType(NumberType.FaxBusiness)},
            new ContactNumberType{ NumberType = NumberType.FaxOther, Label = GetTextForNumberType(NumberType.FaxOther)},
            new ContactNumberType{ NumberType = NumberType.Isdn, Label = GetTextForNumberType(NumberType.Isdn)},
            new ContactNumberType{ NumberType = NumberType.Pager, Label = GetTextForNumberType(NumberType.Pager)},
            new ContactNumberType{ NumberType = NumberType.Main, Label = GetTextForNumberType(NumberType.Main)},
            new ContactNumberType{ NumberType = NumberType.Mobile, Label = GetTextForNumberType(NumberType.Mobile)},
            new ContactNumberType{ NumberType = NumberType.Mobile2, Label = GetTextForNumberType(NumberType.Mobile2)},
            new ContactNumberType{ NumberType = NumberType.Company, Label = GetTextForNumberType(NumberType.Company)},
            new ContactNumberType{ NumberType = NumberType.Car, Label = GetTextForNumberType(NumberType.Car)},
            new ContactNumberType{ NumberType = NumberType.Assistant, Label = GetTextForNumberType(NumberType.Assistant)},
            new ContactNumberType{ NumberType = NumberType.Radio, Label = GetTextForNumberType(NumberType.Radio)},
            new ContactNumberType{ NumberType = NumberType.Telex, Label = GetTextForNumberType(NumberType.Telex)},
            new ContactNumberType{ NumberType = NumberType.Textphone, Label = GetTextForNumberType(NumberType.Textphone)},
            new ContactNumberType{ NumberType = NumberType.Callback, Label = GetTextForNumberType(NumberType.Callback)},
            new ContactNumberType{ NumberType = NumberType.Intern, Label = GetTextForNumberType(NumberType.Intern)}
        };
    }
}
