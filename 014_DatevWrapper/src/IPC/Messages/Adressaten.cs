/*
 * Message types named by static ID strings; Adressaten also holds a list of Adressat entries.
 */
using System.Collections.Generic;

namespace DatevWrapper.IPC.Messages
{
    class Adressaten
    {
        public static string ID = "Adressaten";
        public List<Adressat> AdressatenList { get; set; }
    }

    class Institutionen
    {
        public static string ID = "Institutionen";
    }
}
