/*
 * Provides static methods for every read and write on the per-user settings database. Each method
 * creates and disposes its own SettingsContext, so calls share no state apart from the logger.
 * InitDatabase applies the migrations that create the tables the other methods query. Attachments,
 * settings and globals all follow one pattern: look up a row by its string key, update it if it is
 * found or add it if not, then save and commit inside an explicit transaction. Errors are logged
 * and not rethrown, so callers get an empty, default or null result instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.EntityFrameworkCore;

using QUAROZO.Domain.Models.Settings;
using QUAROZO.Domain.Models.Database.Settings;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Models.Others;

namespace QUAROZO.Domain.Models.Database.Settings
{
    public class SettingsController
    {
        public static void InitDatabase()
        {
            using (var db = new SettingsContext())
            {
                db.Database.Migrate();
                var cn = db.Database.GetDbConnection();
                cn.Open();
                using (var cmd = cn.CreateCommand())
                {
                    // In SQLite, foreign_keys applies only to the connection that runs it.
                    cmd.CommandText = "PRAGMA foreign_keys=ON;";
                    cmd.ExecuteNonQuery();
                }
                using (var cmd = cn.CreateCommand())
                {
                    // WAL journal mode is stored in the database file, so connections opened later
                    // also use it.
                    cmd.CommandText = "PRAGMA journal_mode=WAL;";
                    cmd.ExecuteNonQuery();
                }
                // Closed explicitly because it was opened explicitly.
                cn.Close();
            }
        }

        // Für Attachments
        public static void SaveAttachment(string messageId, string filename, string localFilePath, string attachmentDescriptor)
        {
            // Upserts the attachment row for a message id. The lookup and the write run in one
            // transaction, so a failed save leaves the table unchanged.
            using (var db = new SettingsContext())
            {
                using var transaction = db.Database.BeginTransaction();
                {
                    try
                    {
                        // If several rows share the message id, only the first one returned is
                        // updated.
                        Attachment sqliteAttachment = db.Attachments.Where(s => s.MessageId == messageId).FirstOrDefault();

                        if (sqliteAttachment != null)
                        {
                            sqliteAttachment.Filename = filename;
                            sqliteAttachment.Filepath = localFilePath;
                            sqliteAttachment.AttachmentDescriptor = attachmentDescriptor;
                        }
                        else
                        {
                            sqliteAttachment = new Attachment();
                            sqliteAttachment.Filename = filename;
                            sqliteAttachment.Filepath = localFilePath;
                            sqliteAttachment.AttachmentDescriptor = attachmentDescriptor;
                            sqliteAttachment.MessageId = messageId;
                            db.Attachments.Add(sqliteAttachment);
                        }

                        // SaveChanges writes the row inside the open transaction, and the row
                        // becomes durable only when Commit succeeds.
                        db.SaveChanges();
                        transaction.Commit();
                    }
                    catch (Exception e)
                    {
                        // After the rollback the exception is only logged, so the caller is never
                        // told the save failed.
                        transaction.Rollback();

                        log.Error("Unable saving attachment", e);
                    }
                }
            }
        }

        // Für Attachments
        public static string GetAttachmentDescriptor(string messageId)
        {
            // Returns the empty string when no row matches or the read fails. It returns null when
            // the matching row has a null descriptor.
            string result = string.Empty;

            using (var db = new SettingsContext())
            {
                try
                {
                    Attachment sqliteAttachment = db.Attachments.Where(s => s.MessageId == messageId).FirstOrDefault();

                    if (sqliteAttachment != null)
                    {
                        result = sqliteAttachment.AttachmentDescriptor;
                    }
                }
                catch (Exception e)
                {
                    log.Error("Unable read attachment info", e);
                }
            }

            return result;
        }

        // Für Kontakte
        private static void PopulateContact(QUAROZO.Domain.Models.Database.Settings.Contact sqliteContact, QUAROZO.Domain.Models.Messaging.Kontakt kontakt)
        {
            // Copies a Kontakt into a Contact row. LastChatTime is stored as its Ticks count,
            // State as its numeric value, and the Jid in bare form.
            sqliteContact.LastChatTime = kontakt.LastChatTime.Ticks;
            sqliteContact.Name = kontakt.Name;
            // PermanentMUC is always written as 0 and Type as 1, whatever the source contact
            // holds.
            sqliteContact.PermanentMUC = 0;
            sqliteContact.State = (long)kontakt.State;
            sqliteContact.Type = 1;
            sqliteContact.Jid = kontakt.Jid.Bare;
        }

        /// <summary>
        /// Shared by all the static methods; it is created in the static constructor, so
        /// DeclaringType is SettingsController.
        /// </summary>
        private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        // Für Settings mit einfachen Werten
        public static Dictionary<string, QUAROZO.Domain.Models.Settings.Setting> LoadSettings()
        {
            // Builds a dictionary of every Settings row, keyed by Key.
            Dictionary<string, QUAROZO.Domain.Models.Settings.Setting> result = new Dictionary<string, QUAROZO.Domain.Models.Settings.Setting>();
            using (var db = new SettingsContext())
            {
                try
                {
                    var dbSettings = db.Settings;

                    if (dbSettings == null)
                    {
                        // This branch returns null, not an empty dictionary, unlike the exception
                        // path.
                        return default;
                    }

                    // Enumerating the DbSet loads every row from the Settings table.
                    foreach (var sqliteSetting in dbSettings)
                    {
                        string key = sqliteSetting.Key;
                        object value = default;

                        // An integer column wins over a string column; a row with neither set
                        // yields a null value.
                        if (sqliteSetting.IntValue.HasValue)
                        {
                            // The stored long is converted to the type registered for the key. For
                            // example, if that type is Int32, a stored 5L becomes the int 5.
                            System.Type valueType = Domain.Services.Settings.Settings.GetSettingValueType(key);

                            value = Convert.ChangeType(sqliteSetting.IntValue, valueType);
                        }
                        else
                        {
                            value = sqliteSetting.StringValue;
                        }

                        QUAROZO.Domain.Models.Settings.Setting setting = new QUAROZO.Domain.Models.Settings.Setting(key, value);

                        // Add throws on a duplicate key. The catch then logs the error and returns
                        // the entries read so far.
                        result.Add(key, setting);
                    }
                }
                catch (Exception e)
                {
                    log.Error("", e);
                }
            }
            return result;
        }

        /// <summary>
        /// Upserts one setting by key in its own transaction.
        /// </summary>
        public static void SaveSetting(string key, object value)
        {
            using (var db = new SettingsContext())
            {
                using var transaction = db.Database.BeginTransaction();
                {
                    try
                    {
                        Setting sqliteSetting = db.Settings.Where(s => s.Key == key).FirstOrDefault();

                        if (sqliteSetting != null)
                        {
                            PopulateSetting(sqliteSetting, value);
                        }
                        else
                        {
                            // A value that is neither a string nor an Int32 leaves this new row
                            // with both value columns null.
                            sqliteSetting = new Setting() { Key = key };
                            PopulateSetting(sqliteSetting, value);
                            db.Settings.Add(sqliteSetting);
                        }

                        db.SaveChanges();
                        transaction.Commit();
                    }
                    catch (Exception e)
                    {
                        transaction.Rollback();

                        log.Error("", e);
                    }
                }
            }
        }

        /// <summary>
        /// Upserts a batch of settings in a single transaction, so one failure rolls back the whole
        /// batch.
        /// </summary>
        public static void SaveSettings(Dictionary<string, object> settings)
        {
            using (var db = new SettingsContext())
            {
                using var transaction = db.Database.BeginTransaction();
                {
                    try
                    {
                        // Each key is looked up separately, and new rows are only tracked until
                        // SaveChanges. Dictionary keys are unique, so no key is added twice.
                        foreach (var settingKVP in settings)
                        {
                            Setting sqliteSetting = db.Settings.Where(s => s.Key == settingKVP.Key).FirstOrDefault();

                            if (sqliteSetting != null)
                            {
                                PopulateSetting(sqliteSetting, settingKVP.Value);
                            }
                            else
                            {
                                sqliteSetting = new Setting() { Key = settingKVP.Key };
                                PopulateSetting(sqliteSetting, settingKVP.Value);
                                db.Settings.Add(sqliteSetting);
                            }
                        }

                        // One SaveChanges for the whole batch writes all updates and inserts
                        // together.
                        db.SaveChanges();
                        transaction.Commit();
                    }
                    catch (Exception e)
                    {
                        transaction.Rollback();

                        log.Error("", e);
                    }
                }
            }
        }

        /// <summary>
        /// Stores a string or an Int32 in the matching column and clears the other one. For
        /// example, "abc" gives StringValue "abc" and IntValue null, while 7 gives IntValue 7 and
        /// StringValue null.
        /// </summary>
        private static void PopulateSetting(Setting sqliteSetting, object value)
        {
            // Any other type, including null, a bool or a long, matches neither branch and leaves
            // the row unchanged.
            if (value is string)
            {
                sqliteSetting.StringValue = (string)value;
                sqliteSetting.IntValue = null;
            }
            else if (value is Int32)
            {
                sqliteSetting.StringValue = null;
                sqliteSetting.IntValue = (Int32)value;
            }
        }

        // globals
        public static void SetGlobal(string key, string value)
        {
            // Logs the key and the value in plain text at debug level.
            log.Debug($"Set global ({key}, {value})");
            using (var db = new SettingsContext())
            {
                using var transaction = db.Database.BeginTransaction();
                {
                    try
                    {
                        // Upserts the global by key, following the same pattern as SaveSetting.
                        Global sqliteGlobal = db.Globals.Where(s => s.Key == key).FirstOrDefault();

                        if (sqliteGlobal != null)
                        {
                            sqliteGlobal.Value = value;
                        }
                        else
                        {
                            sqliteGlobal = new Global();
                            sqliteGlobal.Key = key;
                            sqliteGlobal.Value = value;
                            db.Globals.Add(sqliteGlobal);
                        }

                        db.SaveChanges();
                        transaction.Commit();
                    }
                    catch (Exception e)
                    {
                        transaction.Rollback();

                        log.Error("", e);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the empty string when the key is missing, the stored value when it is found
        /// (which can be null), and null when the read throws.
        /// </summary>
        public static string GetGlobal(string key)
        {
            string result = String.Empty;
            using (var db = new SettingsContext())
            {
                try
                {
                    Global sqliteGlobal = db.Globals.Where(s => s.Key == key).FirstOrDefault();

                    if (sqliteGlobal != null)
                    {
                        result = sqliteGlobal.Value;
                    }
                }
                catch (Exception e)
                {
                    log.Error("", e);
                    return null;
                }
            }
            return result;
        }
    }
}
