/*
 * Creates or migrates DatevCallhistory.db through DatabaseHelper and switches it to write-ahead
 * logging.
 */
namespace QUAROZO.Domain.Models.Database.DatevCallhistory
{
    public class DatevCallhistoryController
    {
        public static void InitDatabase()
        {
            DatabaseHelper.InitDatabase(new DatevCallhistoryContext());
        }
    }
}
