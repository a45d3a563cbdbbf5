/*
 * Hands a new DatevCallhistoryContext and version 1 to DatabaseHelper, which raises an older
 * stored user_version.
 */
namespace QUAROZO.Domain.Models.Database.DatevCallhistory
{
    public class DatevCallhistoryDatabaseManager
    {
        public const int DatabaseVersion = 1;

        public static void CheckDatabaseVersion()
        {
            DatabaseHelper.CheckDatabaseVersion(new DatevCallhistoryContext(), DatabaseVersion);
        }
    }
}
