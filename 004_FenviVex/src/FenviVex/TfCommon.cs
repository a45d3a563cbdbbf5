using System;
using System.Collections.Generic;
using Microsoft.Office.Interop.Outlook;

namespace FenviVex
{
    /// <summary>
    /// Reads the phone numbers of Outlook contacts, and of the contacts behind a mail's sender.
    /// </summary>
    public class TfCommon
    {
        /// <summary>Set by TfRibbon.SetMailItemSelected.</summary>
        public bool m_MailItemSelected = false;

        /// <summary>Number types in display order, with their labels and how to read them.</summary>
        private static readonly (string Type, string Label, Func<ContactItem, string> Read)[] NumberTypes =
        {
            ("Business", "Geschäftlich", c => c.BusinessTelephoneNumber),
            ("Business2", "Geschäftlich 2", c => c.Business2TelephoneNumber),
            ("Mobile", "Mobil", c => c.MobileTelephoneNumber),
            ("Home", "Privat", c => c.HomeTelephoneNumber),
            ("Other", "Weitere", c => c.OtherTelephoneNumber),
        };

        public string GetStringForNumberType(string numberType)
        {
            foreach (var t in NumberTypes)
            {
                if (t.Type == numberType) return t.Label;
            }
            return numberType;
        }

        /// <summary>
        /// Refills index (the types that have a number, in display order) and numbers (type to
        /// number). A null contact leaves both empty.
        /// </summary>
        public void FillContactNumbersForContact(ContactItem contact, ref List<string> index, ref Dictionary<string, string> numbers)
        {
            index.Clear();
            numbers.Clear();
            if (contact == null) return;

            foreach (var t in NumberTypes)
            {
                string number = t.Read(contact);
                if (!string.IsNullOrWhiteSpace(number))
                {
                    index.Add(t.Type);
                    numbers[t.Type] = number;
                }
            }
        }

        /// <summary>
        /// Refills index with the names of the contacts whose e-mail address is the mail's sender,
        /// and numbers with each name's numbers (number to "type: number" label).
        /// </summary>
        public void FillContactNumbersForMailContact(MailItem mail, ref List<string> index, ref Dictionary<string, Dictionary<string, string>> numbers)
        {
            index.Clear();
            numbers.Clear();
            if (mail == null || string.IsNullOrEmpty(mail.SenderEmailAddress)) return;

            string address = mail.SenderEmailAddress;
            string query = "[Email1Address]='" + address + "' OR [Email2Address]='" + address + "' OR [Email3Address]='" + address + "'";
            foreach (MAPIFolder folder in TfUtils.GetContactFolders(true).Keys)
            {
                ContactItem contact = folder.Items.Find(query) as ContactItem;
                if (contact == null) continue;

                var types = new List<string>();
                var contactNumbers = new Dictionary<string, string>();
                FillContactNumbersForContact(contact, ref types, ref contactNumbers);
                string name = contact.FullName ?? mail.SenderName;
                if (!numbers.ContainsKey(name))
                {
                    index.Add(name);
                    numbers[name] = new Dictionary<string, string>();
                }
                foreach (string type in types)
                {
                    numbers[name][contactNumbers[type]] = GetStringForNumberType(type) + ": " + contactNumbers[type];
                }
                TfUtils.SafeReleaseComObject(contact);
            }
        }
    }
}
