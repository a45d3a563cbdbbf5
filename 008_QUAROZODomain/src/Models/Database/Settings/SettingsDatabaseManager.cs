/*
 * Stamps Settings.db with version 1 through DatabaseHelper, using a new SettingsContext that the
 * helper disposes.
 */
namespace QUAROZO.Domain.Models.Database.Settings
{
    public class SettingsDatabaseManager
    {
        public const int DatabaseVersion = 1;

        public static void CheckDatabaseVersion()
        {
            DatabaseHelper.CheckDatabaseVersion(new SettingsContext(), DatabaseVersion);
        }
    }
}
