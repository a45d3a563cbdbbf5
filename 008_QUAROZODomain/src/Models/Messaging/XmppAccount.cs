using System;
using log4net;

namespace QUAROZO.Domain.Models.Messaging
{
    /// <summary>
    /// Account settings for an XMPP login, compared by Server and Username.
    /// </summary>
    public class XmppAccount
    {
       
        public string Server { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }

        /// <summary>
        /// Check for equality
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            // The cast throws InvalidCastException when obj is not an XmppAccount.
            XmppAccount item = (XmppAccount)obj;

            // Password takes no part in equality, so accounts differing only in password compare
            // equal.
            return this.Server == item.Server && this.Username == item.Username;
        }
        /// <summary>
        /// Calculate Hashcode
        /// </summary>
        public override int GetHashCode()
        {
            // Uses only Server and Username, matching Equals; a null value contributes 0.
            return (13 * 7 + (this.Server == null ? 0 : this.Server.GetHashCode())) * 7 + (this.Username == null ? 0 : this.Username.GetHashCode());
        }
        /// <summary>
        /// Overloaded '=='-Operator
        /// </summary>
        public static bool operator ==(XmppAccount account1, XmppAccount account2)
        {
            //check for null on left side
            if (Object.ReferenceEquals(account1, null))
            {
                //check for both sides null
                return Object.ReferenceEquals(account2, null);
            }

            // Reached only when account1 is not null; a null account2 yields false.
            return account1.Equals(account2);
        }
        /// <summary>
        /// Overloaded '!='-Operator
        /// </summary>
        public static bool operator !=(XmppAccount account1, XmppAccount account2)
        {
            //check for null on left side
            if (Object.ReferenceEquals(account1, null))
            {
                //check for both sides not null
                return !Object.ReferenceEquals(account2, null);
            }

            // Reached only when account1 is not null, so this is the negation of Equals.
            return !account1.Equals(account2);
        }
    }
}
