/*
 * Passes a new ContactRepositoryContext and version 1 to DatabaseHelper, which raises an older
 * stored user_version.
 */
namespace QUAROZO.Domain.Models.Database.ContactRepository
{
    public class ContactRepositoryDatabaseManager
    {
        public const int DatabaseVersion = 1;

        public static void CheckDatabaseVersion()
        {
            DatabaseHelper.CheckDatabaseVersion(new ContactRepositoryContext(), DatabaseVersion);
        }
    }
}
