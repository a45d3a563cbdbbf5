/*
 * Parses and rebuilds identifiers of the form user@server/resource, keeping the three parts in
 * separate fields. Set splits on the first '@' and first '/', Bare and Full join the parts again,
 * and IsValid requires a non-blank username and server. User and Context split the username at a
 * fixed offset of five characters. Equals with ignoreContext uses them to match Jids whose
 * usernames differ only by that five-character prefix.
 */
using System;

namespace QUAROZO.Domain.Models.Messaging
{
    public class Jid
    {
        private string _username;
        private string _resource;
        private string _server;

        public string Username
        {
            get
            {
                return this._username;
            }
            set
            {
                this._username = value;
            }
        }
        public string User
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_username)) return string.Empty;

                // Usernames longer than five characters lose their first five, so "abcde1234"
                // gives "1234"; shorter ones come back whole.
                if (_username.Length > 5)
                {
                    return _username.Substring(5, _username.Length - 5);
                }
                else
                {
                    return _username;
                }
            }
        }
        public string Context
        {
            get
            {
                // Returns the first five characters, so "abcde1234" gives "abcde", while "abc"
                // gives an empty string.
                if (string.IsNullOrWhiteSpace(_username) || string.IsNullOrEmpty(_username)) return string.Empty;

                if (_username.Length > 5)
                {
                    return _username.Substring(0, 5);
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        public string Resource
        {
            get
            {
                return this._resource;
            }
            set
            {
                this._resource = value;
            }
        }
        public string Server
        {
            get
            {
                return this._server;
            }
            set
            {
                this._server = value;
            }
        }

        public string Bare
        {
            get
            {
                // Null fields concatenate as empty strings, so a Jid whose input Set ignored
                // yields "@", and Full yields "@/".
                return _username + "@" + _server;
            }
        }

        public string Full
        {
            get
            {
                return _username + "@" + _server + "/" + _resource;
            }
        }

        public Jid(string value)
        {
            Set(value);
        }

        public static Jid Create(string value)
        {
            Jid jid = new Jid(value);
            // Returns null when parsing left the username or server blank.
            return jid.IsValid() ? jid : null;
        }

        /// <summary>
        /// Legt einen neuen Wert für die Jid fest. Der PrimaryKey und ein möglicher Datenbankzugriff bleiben unverändert.
        /// </summary>
        /// <param name="value">Der neue Wert.</param>
        public void Set(string value)
        {
            // Blank input, or input without '@', leaves every field unchanged, which is null for a
            // new Jid.
            if (string.IsNullOrWhiteSpace(value)) return;

            //Jids bestehen aus user@domain/resource

            int pos_monkey = value.IndexOf('@');
            // For "a@b/c" this yields username "a", server "b" and resource "c"; a '/' before the
            // '@' makes the server length negative and Substring throws.
            int pos_slash = value.IndexOf('/');

            if (pos_monkey != -1)
            {
                this._username = value.Substring(0, pos_monkey);

                if (pos_slash != -1)
                {
                    this._server = value.Substring(pos_monkey + 1, pos_slash - pos_monkey - 1);
                    this._resource = value.Substring(pos_slash + 1, value.Length - pos_slash - 1);
                }
                else
                {
                    // The old _resource is not cleared here, so calling Set again on an existing
                    // Jid can keep a previous resource.
                    this._server = value.Substring(pos_monkey + 1, value.Length - pos_monkey - 1);
                }
            }
        }

        /// <summary>
        /// Parses a throwaway Jid through Create just to test it.
        /// </summary>
        public static Boolean IsValid(string jid)
        {
            return (Jid.Create(jid) != null);
        }

        public Boolean IsValid()
        {
            return (!string.IsNullOrWhiteSpace(this._username) && !string.IsNullOrWhiteSpace(this._server));
        }

        public static string GetBare(string jid)
        {
            return (new Jid(jid)).Bare;
        }

        public Boolean Equals(Jid jid, bool ignoreContext = false)
        {
            // Bare forms are compared first, so resources never affect equality; a null argument
            // throws.
            if (jid.Bare == this.Bare) return true;

            //Besonderheit Speeddialkontakte
            if (ignoreContext == true && jid.Server == this._server)
            {
                // The server must match and one raw username must equal the other's with five
                // leading characters removed: "abcde1234" matches "1234".
                if (jid.User == this._username || jid.Username == this.User) return true;
            }

            return false;
        }
    }
}
