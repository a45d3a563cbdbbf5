/*
 * Holds chats in a string-keyed dictionary; the setter replaces the whole dictionary, null
 * included.
 */
using System.Collections.Generic;



namespace QUAROZO.Domain.Models.Messaging
{
    public class Historie
    {
        private Dictionary<string, Chat> _chats = new Dictionary<string, Chat>();

        public Dictionary<string, Chat> Chats
        {
            get { return this._chats; }
            set { this._chats = value; }
        }
    }
}
