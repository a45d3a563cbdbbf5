/*
 * Holds a contact with an id, a name, an optional remark and its phone numbers. ToString appends
 * the remark in parentheses when one is present.
 */
using System.Collections.Generic;

namespace QUAROZO.Domain.Models.Datev
{
    public class Contact
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Bemerkung { get; set; }
        public List<Number> Numbers { get; set; }

        public override string ToString()
        {
            // A remark made only of whitespace counts as absent. Name "Muster" with remark "Büro"
            // gives "Muster(Büro)", with no space before the parenthesis.
            if (!string.IsNullOrWhiteSpace(Bemerkung))
            {
                return Name + "(" + Bemerkung + ")";
            }
            return Name;
        }
    }
}
