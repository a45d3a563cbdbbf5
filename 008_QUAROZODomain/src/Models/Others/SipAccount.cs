using System;
using log4net;

namespace QUAROZO.Domain.Models.Others
{
    /// <summary>
    /// Account settings for a SIP login, compared by Server and Username.
    /// </summary>
    public class SipAccount
    {
        public string Server { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }

        /// <summary>
        /// Check for equality
        /// </summary>
        /// <param name="obj">The other SipAccount</param>
        /// <returns>Returns true when Server and Username are equal</returns>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            // The cast throws InvalidCastException when obj is not a SipAccount, so Equals is only
            // meant for comparing two SipAccount instances.
            SipAccount item = (SipAccount)obj;

            // Password takes no part in equality, so two accounts for the same login on the same
            // server compare equal whatever their passwords.
            return this.Server == item.Server && this.Username == item.Username;
        }
        /// <summary>
        /// Calculates the hascode
        /// </summary>
        public override int GetHashCode()
        {
            // Uses only Server and Username, matching Equals; a null value contributes 0.
            return (13 * 7 + (this.Server == null ? 0 : this.Server.GetHashCode())) * 7 + (this.Username == null ? 0 : this.Username.GetHashCode());
        }
        /// <summary>
        /// Overloaded '=='-Operator
        /// </summary>
        public static bool operator ==(SipAccount account1, SipAccount account2)
        {
            //check for null on left side
            if (Object.ReferenceEquals(account1, null))
            {
                //check for both sides null
                return Object.ReferenceEquals(account2, null);
            }

            // Reached only when account1 is not null; account2 may still be null, and Equals then
            // returns false.
            return account1.Equals(account2);
        }
        /// <summary>
        /// Overloaded '!='-Operator
        /// </summary>
        public static bool operator !=(SipAccount account1, SipAccount account2)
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
