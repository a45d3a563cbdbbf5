using PluginBase;
using QUAROZO.Domain.Models.Database.ContactRepository;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Services.Settings;
using QUAROZO.Domain.Utilities;

namespace QUAROZO.Domain.Models.Contacts;

/// <summary>
/// Static converters that copy contact fields between plugin phone book entries, database contacts
/// and ContactNextGeneration, in each direction; every overload with a target argument overwrites
/// that target in place.
/// </summary>
public static class ContactUtils
{
    /// <summary>
    /// Global function to transform a plugin's phone book entry into the db contact.
    /// Useful for phone book plugins that cannot directly control its phone book entries.
    /// It contains all numbers of the entry.
    /// </summary>
    /// <returns>The corresponding db contact.</returns>
    /// <param name="phonebookEntry">The eentry of the plugin.</param>
    public static Domain.Models.Database.ContactRepository.Contact PhonebookEntry2DbContact(PhonebookEntry phonebookEntry)
    {
        // The new db contact is filled by the overload below, so both paths share one mapping.
        var sqliteContact = new Domain.Models.Database.ContactRepository.Contact();
        PhonebookEntry2DbContact(phonebookEntry, sqliteContact);
        return sqliteContact;
    }

    /// <summary>
    /// Overwrites scalar fields on an existing db contact; when the entry has a null Numbers list,
    /// the contact's current numbers are kept rather than cleared.
    /// </summary>
    public static void PhonebookEntry2DbContact(PhonebookEntry phonebookEntry, Domain.Models.Database.ContactRepository.Contact sqliteContact)
    {
        sqliteContact.Firstname = phonebookEntry.Firstname;
        sqliteContact.Lastname = phonebookEntry.Lastname;
        sqliteContact.City = phonebookEntry.City;
        sqliteContact.Company = phonebookEntry.Company;
        sqliteContact.Email = phonebookEntry.Email;
        sqliteContact.Jid = phonebookEntry.ImAddress;
        // The enum is stored as its numeric value, so renumbering DataSourceType changes how
        // stored rows read back.
        sqliteContact.Source = (long)phonebookEntry.Source;
        sqliteContact.OriginalId = phonebookEntry.Id;
        sqliteContact.SourceId = phonebookEntry.SourceId;
        if (phonebookEntry.Numbers != null)
        {
            // Replace, not merge: any number already on the db contact is dropped before the
            // entry's numbers are added.
            sqliteContact.Numbers.Clear();
            foreach (var number in phonebookEntry.Numbers)
            {
                // ValueE164 is recomputed from the maximum internal length setting each time,
                // falling back to 0 when that setting has no value; IsDefault becomes 1 or 0 for
                // the database column.
                sqliteContact.Numbers.Add(new Domain.Models.Database.ContactRepository.Number()
                {
                    Value = number.Number,
                    ValueE164 = Formatter.FormatPhonenumberE164(number.Number, ApplicationBaseX.Instance().Settings.GetIntValue(typeof(SettingMaxInternLength)) ?? 0),
                    IsDefault = number.IsDefault ? 1 : 0,
                    Type = (long)number.Type,
                    UnknownTypeString = number.UnknownTypeString,
                });
            }
        }
    }

    /// <summary>
    /// Global function to transform the plugin's phone book entry into the new contact.
    /// Useful for phone book plugins that cannot directly control its phone book entries.
    /// All numbers of the entry are copied.
    /// </summary>
    /// <returns>The corresponding new contact.</returns>
    /// <param name="phonebookEntry">The eentry of the plugin.</param>
    public static ContactNextGeneration PhonebookEntry2Contact(this PhonebookEntry phonebookEntry)
    {
        // Id 0 is passed because a plugin entry carries no local contact id.
        var contact = new ContactNextGeneration(0);
        PhonebookEntry2Contact(phonebookEntry, contact);
        return contact;
    }
    /// <summary>
    /// Same rules as the db variant: a null Numbers list on the entry leaves the contact's numbers
    /// untouched, otherwise they are replaced.
    /// </summary>
    public static void PhonebookEntry2Contact(PhonebookEntry phonebookEntry, ContactNextGeneration contact)
    {
        contact.Firstname = phonebookEntry.Firstname;
        contact.Lastname = phonebookEntry.Lastname;
        contact.City = phonebookEntry.City;
        contact.Company = phonebookEntry.Company;
        contact.Email = phonebookEntry.Email;
        contact.Jid = phonebookEntry.ImAddress;
        contact.Source = phonebookEntry.Source;
        contact.OriginalId = phonebookEntry.Id;
        contact.SourceId = phonebookEntry.SourceId;
        if (phonebookEntry.Numbers != null)
        {
            contact.Numbers.Clear();
            foreach (var number in phonebookEntry.Numbers)
            {
                contact.Numbers.Add(new ContactNumber()
                {
                    Number = number.Number,
                    IsDefault = number.IsDefault,
                    Type = (ContactNumberTypes.NumberType)number.Type,
                    UnknownTypeString = number.UnknownTypeString,
                });
            }
        }
    }

    /// <summary>
    /// Global function to transform the db contact into the new contact.
    /// It replaces the number set with every number of the db contact.
    /// </summary>
    /// <returns>The corresponding new contact.</returns>
    /// <param name="sqliteContact">The db contact.</param>
    public static ContactNextGeneration DbContact2Contact(Domain.Models.Database.ContactRepository.Contact sqliteContact, long id)
    {
        var contact = new ContactNextGeneration(id);
        DbContact2Contact(sqliteContact, contact);
        return contact;
    }
    /// <summary>
    /// Null database values map to defaults: a missing Source becomes the DataSourceType with value
    /// 0, and a missing IsDefault or Type becomes false or the NumberType with value 0.
    /// </summary>
    public static void DbContact2Contact(Domain.Models.Database.ContactRepository.Contact sqliteContact, ContactNextGeneration contact)
    {
        contact.Firstname = sqliteContact.Firstname;
        contact.Lastname = sqliteContact.Lastname;
        contact.City = sqliteContact.City;
        contact.Company = sqliteContact.Company;
        contact.Email = sqliteContact.Email;
        contact.Jid = sqliteContact.Jid;
        // The long is narrowed to int before the enum cast, so values outside the int range wrap
        // instead of throwing.
        contact.Source = (DataSourceType)(int)sqliteContact.Source.GetValueOrDefault();
        contact.OriginalId = sqliteContact.OriginalId;
        contact.SourceId = sqliteContact.SourceId;
        if (sqliteContact.Numbers != null)
        {
            contact.Numbers.Clear();
            foreach (var number in sqliteContact.Numbers)
            {
                contact.Numbers.Add(new ContactNumber()
                {
                    Number = number.Value,
                    IsDefault = number.IsDefault.GetValueOrDefault() != 0,
                    Type = (ContactNumberTypes.NumberType)(int)number.Type.GetValueOrDefault(),
                    UnknownTypeString = number.UnknownTypeString,
                });
            }
        }
    }

    /// <summary>
    /// Global function to transform the new contact into the db contact.
    /// All numbers are added.
    /// </summary>
    /// <returns>The corresponding db contact.</returns>
    /// <param name="contact">The new contact.</param>
    public static Domain.Models.Database.ContactRepository.Contact Contact2DbContact(ContactNextGeneration contact)
    {
        var sqliteContact = new Domain.Models.Database.ContactRepository.Contact();
        Contact2DbContact(contact, sqliteContact);
        return sqliteContact;
    }

    /// <summary>
    /// A null Jid is stored as an empty string; ValueE164 is derived here just as in
    /// PhonebookEntry2DbContact, so both write paths store the same form.
    /// </summary>
    public static void Contact2DbContact(ContactNextGeneration contact, Domain.Models.Database.ContactRepository.Contact sqliteContact)
    {
        sqliteContact.Firstname = contact.Firstname;
        sqliteContact.Lastname = contact.Lastname;
        sqliteContact.City = contact.City;
        sqliteContact.Company = contact.Company;
        sqliteContact.Email = contact.Email;
        sqliteContact.Jid = contact.Jid ?? string.Empty;
        sqliteContact.Source = (long)contact.Source;
        sqliteContact.OriginalId = contact.OriginalId;
        sqliteContact.SourceId = contact.SourceId;
        if (contact.Numbers != null)
        {
            sqliteContact.Numbers.Clear();
            foreach (var number in contact.Numbers)
            {
                sqliteContact.Numbers.Add(new Domain.Models.Database.ContactRepository.Number()
                {
                    Value = number.Number,
                    ValueE164 = Formatter.FormatPhonenumberE164(number.Number, ApplicationBaseX.Instance().Settings.GetIntValue(typeof(SettingMaxInternLength)) ?? 0),
                    IsDefault = number.IsDefault ? 1 : 0,
                    Type = (long)number.Type,
                    UnknownTypeString = number.UnknownTypeString,
                });
            }
        }
    }

    /// <summary>
    /// Global function to transform the new contact into the phone book entry.
    /// Useful for phone book plugins that cannot directly control its phone book entries.
    /// It contains all numbers of the contact.
    /// </summary>
    /// <returns>The corresponding phone book entry.</returns>
    /// <param name="contact">The new contact.</param>
    public static PhonebookEntry Contact2PhonebookEntry(this ContactNextGeneration contact)
    {
        var phonebookEntry = new PhonebookEntry();
        Contact2PhonebookEntry(contact, phonebookEntry);
        return phonebookEntry;
    }

    /// <summary>
    /// A null contact Jid becomes an empty ImAddress; the entry's Numbers list is created lazily,
    /// so a contact with an empty number list leaves a null list still null.
    /// </summary>
    public static void Contact2PhonebookEntry(ContactNextGeneration contact, PhonebookEntry phonebookEntry)
    {
        phonebookEntry.Firstname = contact.Firstname;
        phonebookEntry.Lastname = contact.Lastname;
        phonebookEntry.City = contact.City;
        phonebookEntry.Company = contact.Company;
        phonebookEntry.Email = contact.Email;
        phonebookEntry.ImAddress = contact.Jid ?? string.Empty;
        phonebookEntry.Source = contact.Source;
        phonebookEntry.Id = contact.OriginalId;
        phonebookEntry.SourceId = contact.SourceId;
        if (contact.Numbers != null)
        {
            // The list may be null on the entry, hence the conditional clear before the lazy
            // creation in the loop.
            phonebookEntry.Numbers?.Clear();
            foreach (var number in contact.Numbers)
            {
                phonebookEntry.Numbers ??= new System.Collections.Generic.List<PhoneNumber>();
                phonebookEntry.Numbers.Add(new PhoneNumber()
                {
                    Number = number.Number,
                    IsDefault = number.IsDefault,
                    Type = (PhoneNumberType)number.Type,
                    UnknownTypeString = number.UnknownTypeString,
                });
            }
        }
    }
}
