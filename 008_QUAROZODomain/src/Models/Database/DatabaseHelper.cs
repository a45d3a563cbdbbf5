using System.Reflection;
using Microsoft.EntityFrameworkCore;

using QUAROZO.Domain.Services.Logging;

namespace QUAROZO.Domain.Models.Database
{
    /// <summary>
    /// Steps the database controllers and managers share for their SQLite files.
    /// </summary>
    internal static class DatabaseHelper
    {
        private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Creates or upgrades the schema through the context's migrations, as SettingsController
        /// does for Settings.db, and switches the file to write-ahead logging.
        /// </summary>
        public static void InitDatabase(DbContext db)
        {
            using (db)
            {
                db.Database.Migrate();
                db.Database.ExecuteSqlRaw("PRAGMA journal_mode=WAL;");
            }
        }

        /// <summary>
        /// Compares the version stored in the file (PRAGMA user_version, 0 for a new file) with the
        /// one this client writes. An older file is marked with the current version, its schema
        /// having been brought up to date by the migrations; a newer one, written by a later client,
        /// is kept as it is and logged.
        /// </summary>
        public static void CheckDatabaseVersion(DbContext db, int currentVersion)
        {
            using (db)
            {
                try
                {
                    var cn = db.Database.GetDbConnection();
                    cn.Open();
                    using var cmd = cn.CreateCommand();
                    cmd.CommandText = "PRAGMA user_version;";
                    long storedVersion = (long)cmd.ExecuteScalar();
                    if (storedVersion > currentVersion)
                    {
                        log.Warn($"{db.GetType().Name}: database version {storedVersion} is newer than {currentVersion}");
                    }
                    else if (storedVersion < currentVersion)
                    {
                        // PRAGMA takes no parameters; the value is a number from this code.
                        cmd.CommandText = "PRAGMA user_version=" + currentVersion + ";";
                        cmd.ExecuteNonQuery();
                        log.Info($"{db.GetType().Name}: database version {storedVersion} updated to {currentVersion}");
                    }
                }
                catch (System.Exception e)
                {
                    log.Error("Unable checking database version", e);
                }
            }
        }
    }
}
