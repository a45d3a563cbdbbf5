/*
 * Points Entity Framework at a per-user SQLite file holding HistoryItem rows. Each context
 * instance builds its path from the username that is set when the context is configured.
 */
using System;
using Microsoft.EntityFrameworkCore;
using System.Reflection;

using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Utilities;
using QUAROZO.Domain.Models.Others;

namespace QUAROZO.Domain.Models.Database.DatevCallhistory
{
    public class DatevCallhistoryContext : DbContext
    {
        private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public virtual DbSet<HistoryItem> HistoryItems { get; set; }

        /// <summary>
        /// Like SettingsContext, the database file lies in the folder of the user set at that moment.
        /// </summary>
        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            string myusername = ApplicationBaseX.Instance().MyUsername;
            if (!String.IsNullOrEmpty(myusername)) {
                // The path is joined with no separator after AppDataRoamingPath, so that constant
                // must already end in one.
                optionsBuilder.UseSqlite("Data Source=" + Constants.AppDataRoamingPath + myusername + "\\" + "DatevCallhistory.db;");
            }
            else
            {
                // No provider is set on this path, so the context cannot reach any database until
                // a username exists.
                log.Error("Empty username. Database folder cannot be detected.");
            }
        }
    }
}
