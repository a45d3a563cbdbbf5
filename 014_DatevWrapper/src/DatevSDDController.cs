/*
 * Owns the AdressatenVerwaltung instance that ClientHandler dispatches requests to.
 */
namespace DatevWrapper
{
    public class DatevSDDController
    {
        public AdressatenVerwaltung            AdressatenVerwaltung            { get; set; }


        public DatevSDDController()
        {
            this.AdressatenVerwaltung            = new AdressatenVerwaltung();
        }
    }
}
