/*
 * Opens the per-user SQLite settings database through Entity Framework Core and exposes one DbSet
 * per settings table. Each context reads the current username when EF configures it and builds the
 * database path from that name.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using System.Reflection;

using QUAROZO.Domain.Models.Database.Settings;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Utilities;
using QUAROZO.Domain.Models.Others;

namespace QUAROZO.Domain.Models.Database.Settings
{
    public class SettingsContext : DbContext
    {
        /// <summary>
        /// GetCurrentMethod runs inside the static constructor here, so DeclaringType resolves to
        /// SettingsContext.
        /// </summary>
        private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public virtual DbSet<Attachment> Attachments { get; set; }
        public virtual DbSet<Global> Globals { get; set; }
        public virtual DbSet<RosterItem> RosterItems { get; set; }
        public virtual DbSet<Setting> Settings { get; set; }
        public virtual DbSet<ContactSource> ContactSources { get; set; }
        public virtual DbSet<AudioProfile> AudioProfiles { get; set; }
        public virtual DbSet<RedirectionProfile> RedirectionProfiles { get; set; }
        public virtual DbSet<HotKey> HotKeys { get; set; }
        public virtual DbSet<EventConnector> EventConnectors { get; set; }
        public virtual DbSet<Queue> Queues { get; set; }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            // The username is read every time a context is configured, not cached.
            string myusername = ApplicationBaseX.Instance().MyUsername;
            if (!String.IsNullOrEmpty(myusername)) {
                // The root path and the username are joined with no separator, so
                // Constants.AppDataRoamingPath must end in one. With user alice the data source
                // becomes <root>alice\Settings.db.
                optionsBuilder.UseSqlite("Data Source=" + Constants.AppDataRoamingPath + myusername + "\\" + "Settings.db;");
            }
            else
            {
                // This branch configures no provider, so EF Core throws as soon as this context is
                // used.
                log.Error("Empty username. Database folder cannot be detected.");
            }
        }
    }
}
