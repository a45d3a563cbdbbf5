/*
 * Holds one speed-dial entry, as parsed from the JSON list in a Speeddials message.
 */
namespace FenviVex
{
    public class Speeddial
    {
        public string Number { get; set; }

        public string Jid { get; set; }

        public string Label { get; set; }

        public bool Dialnow { get; set; }

        public bool Intern { get; set; }
    }
}
