/*
 * Base record for contacts and institutions that is serialized to JSON: ID, name, remark and
 * telephone entries.
 */
using System.Collections.Generic;

namespace DatevWrapper
{
    public class Contact
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Bemerkung { get; set; }

        public override string ToString()
        {
            // The remark is appended in parentheses without a space, e.g. "A" and "B" give "A(B)".
            if (!string.IsNullOrWhiteSpace(Bemerkung))
            {
                return Name + "(" + Bemerkung + ")";
            }
            return Name;
        }

        public List<Kommunikation> Numbers = new List<Kommunikation>();
    }
}
