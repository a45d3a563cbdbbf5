using System;
using Microsoft.EntityFrameworkCore;
using System.Reflection;

using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Utilities;
using QUAROZO.Domain.Models.Others;

namespace QUAROZO.Domain.Models.Database.ContactRepository
{
    public class ContactRepositoryContext : DbContext
    {
        private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public virtual DbSet<Contact> Contacts { get; set; }
        public virtual DbSet<Number> Numbers { get; set; }
        public virtual DbSet<RepositorySetting> RepositorySettings { get; set; }

        /// <summary>
        /// Like SettingsContext, the database file lies in the folder of the user set at that moment.
        /// </summary>
        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            string myusername = ApplicationBaseX.Instance().MyUsername;
            if (!String.IsNullOrEmpty(myusername)) {
                optionsBuilder.UseSqlite("Data Source=" + Constants.AppDataRoamingPath + myusername + "\\" + "ContactRepository.db;");
            }
            else
            {
                log.Error("Empty username. Database folder cannot be detected.");
            }
        }

        /// <summary>
        /// Deleting a contact deletes its numbers; numbers are looked up by their E.164 form.
        /// </summary>
        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<Contact>().HasMany(c => c.Numbers).WithOne(n => n.Contact).OnDelete(DeleteBehavior.Cascade);
            modelBuilder.Entity<Number>().HasIndex(n => n.ValueE164);
            modelBuilder.Entity<Contact>().HasIndex(c => c.SourceId);
        }
    }
}
