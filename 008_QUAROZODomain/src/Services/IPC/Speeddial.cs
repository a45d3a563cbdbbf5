/*
 * Plain data holder for one speed-dial entry: number, Jid, label, and the Dialnow and Intern
 * flags.
 */
namespace QUAROZO.Domain.Services.IPC
{
    public class Speeddial
    {
        public string Number { get; set; }
        public string Jid { get; set; }
        public string Label { get; set; }
        public bool Dialnow { get; set; }
        public bool Intern { get; set; }

        public Speeddial()
        {
        }
    }
}
