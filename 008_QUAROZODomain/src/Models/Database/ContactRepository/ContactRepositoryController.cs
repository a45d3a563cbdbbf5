using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using PluginBase;

using QUAROZO.Domain.Models.Contacts;

namespace QUAROZO.Domain.Models.Database.ContactRepository
{
    /// <summary>
    /// Reads and writes ContactRepository.db; errors reach the caller.
    /// </summary>
    public class ContactRepositoryController
    {
        public static void InitDatabase()
        {
            DatabaseHelper.InitDatabase(new ContactRepositoryContext());
        }

        /// <summary>
        /// Replaces every contact of the source with the given entries in one transaction, so a
        /// failing replication keeps the previous contacts. Returns the number of contacts stored.
        /// </summary>
        public static int ReplaceContacts(string sourceId, ICollection<PhonebookEntry> entries)
        {
            using (var db = new ContactRepositoryContext())
            {
                using var transaction = db.Database.BeginTransaction();
                db.Contacts.Where(c => c.SourceId == sourceId).ExecuteDelete();
                foreach (var entry in entries)
                {
                    var sqliteContact = ContactUtils.PhonebookEntry2DbContact(entry);
                    sqliteContact.SourceId = sourceId;
                    db.Contacts.Add(sqliteContact);
                }
                db.SaveChanges();
                transaction.Commit();
                return entries.Count;
            }
        }

        /// <summary>
        /// Contacts holding a number whose E.164 form equals the given one.
        /// </summary>
        public static List<ContactNextGeneration> FindForNumber(string numberE164)
        {
            using (var db = new ContactRepositoryContext())
            {
                return ToContacts(db.Contacts.Where(c => c.Numbers.Any(n => n.ValueE164 == numberE164)));
            }
        }

        /// <summary>
        /// Contacts whose JID equals the given bare JID, ignoring case.
        /// </summary>
        public static List<ContactNextGeneration> FindForJid(string bareJid)
        {
            using (var db = new ContactRepositoryContext())
            {
                return ToContacts(db.Contacts.Where(c => c.Jid.ToLower() == bareJid.ToLower()));
            }
        }

        /// <summary>
        /// Every word of the text (split at blanks and commas, e.g. "Doe, Jane") must occur in one
        /// of the name, company, city, email or number fields.
        /// </summary>
        public static List<ContactNextGeneration> Find(string text)
        {
            using (var db = new ContactRepositoryContext())
            {
                IQueryable<Contact> query = db.Contacts;
                foreach (var word in text.Split(new[] { ' ', ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    var pattern = "%" + word + "%";
                    query = query.Where(c => EF.Functions.Like(c.Lastname, pattern) || EF.Functions.Like(c.Firstname, pattern) ||
                        EF.Functions.Like(c.Company, pattern) || EF.Functions.Like(c.City, pattern) || EF.Functions.Like(c.Email, pattern) ||
                        c.Numbers.Any(n => EF.Functions.Like(n.Value, pattern)));
                }
                return ToContacts(query);
            }
        }

        /// <summary>
        /// The contacts of one source, or of all sources for null, ordered by "firstname",
        /// "company" or else by last name.
        /// </summary>
        public static List<ContactNextGeneration> GetContacts(string sourceId, string sortBy)
        {
            using (var db = new ContactRepositoryContext())
            {
                IQueryable<Contact> query = db.Contacts;
                if (sourceId != null)
                {
                    query = query.Where(c => c.SourceId == sourceId);
                }
                query = sortBy switch
                {
                    "firstname" => query.OrderBy(c => c.Firstname).ThenBy(c => c.Lastname),
                    "company" => query.OrderBy(c => c.Company).ThenBy(c => c.Lastname),
                    _ => query.OrderBy(c => c.Lastname).ThenBy(c => c.Firstname)
                };
                return ToContacts(query);
            }
        }

        /// <summary>
        /// Updates the row with the contact's Id, or inserts one for a new contact (Id 0) and gives
        /// the contact the new Id.
        /// </summary>
        public static void SaveContact(ContactNextGeneration contact)
        {
            using (var db = new ContactRepositoryContext())
            {
                var sqliteContact = db.Contacts.Include(c => c.Numbers).FirstOrDefault(c => c.Id == contact.Id);
                if (sqliteContact == null)
                {
                    sqliteContact = new Contact();
                    db.Contacts.Add(sqliteContact);
                }
                ContactUtils.Contact2DbContact(contact, sqliteContact);
                db.SaveChanges();
                contact.Id = sqliteContact.Id;
            }
        }

        public static void DeleteContact(long id)
        {
            using (var db = new ContactRepositoryContext())
            {
                db.Contacts.Where(c => c.Id == id).ExecuteDelete();
            }
        }

        public static void DeleteContacts(string sourceId)
        {
            using (var db = new ContactRepositoryContext())
            {
                db.Contacts.Where(c => c.SourceId == sourceId).ExecuteDelete();
            }
        }

        private static List<ContactNextGeneration> ToContacts(IQueryable<Contact> query)
        {
            return query.Include(c => c.Numbers).AsNoTracking().AsEnumerable()
                .Select(c => ContactUtils.DbContact2Contact(c, c.Id)).ToList();
        }
    }
}
