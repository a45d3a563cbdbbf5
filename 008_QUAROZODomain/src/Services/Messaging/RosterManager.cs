using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

using Microsoft.EntityFrameworkCore.Storage;

using QUAROZO.Domain.Models.Configuration;
using QUAROZO.Domain.Models.Messaging;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Models.Others.Exceptions;
using QUAROZO.Domain.Services.Logging;

namespace QUAROZO.Domain.Services.Messaging
{
    /// <summary>
    /// Manages the roster of XMPP contacts for presence and subscription management.
    /// </summary>
    public class RosterManager
    {
        private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private ApplicationBaseX _applicationBase;
        private static System.Threading.SemaphoreSlim _subscriptionMutex = new System.Threading.SemaphoreSlim(1, 1);

        /// <summary>
        /// Initializes a new instance of the <see cref="RosterManager"/> class.
        /// </summary>
        public RosterManager()
        {
            _applicationBase = ApplicationBaseX.Instance();

        }

        /// <summary>
        /// Gets the localized text representation for a subscription type.
        /// </summary>
        /// <param name="subscriptionType">The subscription type to localize (0-8).</param>
        /// <returns>Localized string for the subscription type.</returns>
        public static string GetTextForSubscriptionType(int subscriptionType)
        {
            // The values 0 to 8 map to fixed resource keys; anything else, including negatives
            // such as the -1 stored by SubscribeAsync, yields the Unknown text.
            switch (subscriptionType)
            {
                case 0: return Language.Localization.GetString("Roster_Subscription_Type_None");
                case 1: return Language.Localization.GetString("Roster_Subscription_Type_NoneOut");
                case 2: return Language.Localization.GetString("Roster_Subscription_Type_NoneIn");
                case 3: return Language.Localization.GetString("Roster_Subscription_Type_NoneOutIn");
                case 4: return Language.Localization.GetString("Roster_Subscription_Type_To");
                case 5: return Language.Localization.GetString("Roster_Subscription_Type_ToIn");
                case 6: return Language.Localization.GetString("Roster_Subscription_Type_From");
                case 7: return Language.Localization.GetString("Roster_Subscription_Type_FromOut");
                case 8: return Language.Localization.GetString("Roster_Subscription_Type_Both");
                default: return Language.Localization.GetString("Roster_Subscription_Type_Unknown");
            }
        }

        /// <summary>
        /// Subscribes to presence updates for a single contact.
        /// </summary>
        /// <param name="otherParty">The JID of the contact to subscribe to.</param>
        /// <param name="name">The friendly name to store for the contact.</param>
        public async Task SubscribeAsync(Jid otherParty, string name)
        {
            // Null or invalid JIDs are ignored silently rather than raising.
            if (otherParty is null || !otherParty.IsValid())
            {
                return;
            }

            try
            {
                await _applicationBase.XMPPInterface.SubscribeToRosterAsync(otherParty, name);

                // The row is written only after the server call returns; a NotConnectedException
                // skips it, leaving the contact eligible again on the next non-forced pass.
                SaveRosterItem(new RosterItem(otherParty.Bare, name, -1, true));

            }
            catch (NotConnectedException)
            {
            }
        }

        /// <summary>
        /// Subscribes to presence updates for multiple contacts.
        /// </summary>
        /// <param name="others">The set of JIDs to subscribe to.</param>
        public async Task SubscribeAsync(HashSet<Jid> others)
        {
            foreach (Jid other in others)
            {
                if (other is not null && other.IsValid())
                {
                    await SubscribeAsync(other, string.Empty);
                }
            }
        }

        /// <summary>
        /// Subscribes to all speed dial contacts.
        /// Handles both new subscriptions and renewals for previously missing contacts.
        /// </summary>
        /// <param name="force">
        /// If <c>true</c>, subscribes to all speed dials even if they have already been subscribed.
        /// If <c>false</c>, only subscribes to new speed dials that have never been subscribed.
        /// </param>
        public async Task SubscribeAllSpeeddialsAsync(bool force = false)
        {
            // The semaphore is static, so concurrent calls from any RosterManager instance run one
            // at a time; release happens in finally even when an early return or exception occurs.
            await _subscriptionMutex.WaitAsync();

            try
            {
                log.Debug("force = " + Convert.ToString(force));
                List<Kurzwahl>? kurzwahlen = await _applicationBase.SpeeddialHandler.GetSpeeddialsAsync(false, false);
                if (kurzwahlen is null)
                {
                    return;
                }

                // Subscribe new speed dials that haven't been subscribed yet
                foreach (Kurzwahl kurzwahl in kurzwahlen)
                {
                    if (!string.IsNullOrWhiteSpace(kurzwahl.Jid))
                    {
                        // Without force, a contact is subscribed only when its stored row is
                        // missing or has InitialSubscriptionDone at zero, so each speed dial is
                        // normally subscribed once.
                        if (force || !HasInitialSubscriptionDone(kurzwahl.JidJid.Bare))
                        {
                            await SubscribeAsync(kurzwahl.JidJid, string.Empty);
                        }
                    }
                }

                // Renew subscriptions for contacts that should be in roster but are missing
                List<string>? roster = await _applicationBase.XMPPInterface.GetRosterAsync();
                // A null roster skips renewal entirely; an empty roster renews every speed dial
                // with a Jid.
                if (roster is not null)
                {
                    foreach (Kurzwahl kurzwahl in kurzwahlen)
                    {
                        if (!string.IsNullOrWhiteSpace(kurzwahl.Jid))
                        {
                            // If this speed dial is missing from roster, renew it
                            if (!roster.Contains(kurzwahl.JidJid.Bare))
                            {
                                await SubscribeAsync(kurzwahl.JidJid, string.Empty);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure ends both passes for the remaining speed dials; it is logged and not
                // rethrown.
                log.Error(nameof(SubscribeAllSpeeddialsAsync), ex);
            }
            finally
            {
                _subscriptionMutex.Release();
            }
        }

        /// <summary>
        /// Checks whether initial subscription has been completed for a contact.
        /// </summary>
        /// <param name="jid">The bare JID of the contact.</param>
        /// <returns><c>true</c> if initial subscription is done; otherwise <c>false</c>.</returns>
        private bool HasInitialSubscriptionDone(string jid)
        {
            // Stays false when no row exists or the lookup fails, which makes the caller subscribe
            // again.
            bool result = false;
            using (Models.Database.Settings.SettingsContext sqlite = new Models.Database.Settings.SettingsContext())
            using (IDbContextTransaction transaction = sqlite.Database.BeginTransaction())
            {
                try
                {
                    Models.Database.Settings.RosterItem? sqliteRosterItem = sqlite.RosterItems.Where(s => s.Jid == jid).FirstOrDefault();
                    if (sqliteRosterItem is not null)
                        result = sqliteRosterItem.InitialSubscriptionDone > 0;

                    // The transaction only wraps a read; committing just ends it.
                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    transaction.Rollback();
                    log.Error("", ex);
                }
            }
            log.DebugEx(1, jid + ": " + Convert.ToString(result));
            return result;
        }

        /// <summary>
        /// Saves or updates a roster item in the local database.
        /// </summary>
        /// <param name="rosterItem">The roster item to save.</param>
        private void SaveRosterItem(RosterItem rosterItem)
        {
            using (Models.Database.Settings.SettingsContext sqlite = new Models.Database.Settings.SettingsContext())
            using (IDbContextTransaction transaction = sqlite.Database.BeginTransaction())
            {
                try
                {
                    // Lookup is by exact Jid string, so one row per bare JID is kept as long as
                    // callers pass the bare form.
                    Models.Database.Settings.RosterItem? sqliteRosterItem = sqlite.RosterItems.Where(s => s.Jid == rosterItem.Jid).FirstOrDefault();
                    if (sqliteRosterItem is not null)
                    {
                        PopulateRosterItem(sqliteRosterItem, rosterItem);
                    }
                    else
                    {
                        // A new entity is populated before Add so it enters the context already
                        // complete.
                        sqliteRosterItem = new();
                        PopulateRosterItem(sqliteRosterItem, rosterItem);
                        sqlite.RosterItems.Add(sqliteRosterItem);
                    }
                    sqlite.SaveChanges();
                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    transaction.Rollback();
                    // Save failures are logged and swallowed, so the caller cannot tell whether
                    // the row was written.
                    log.Error("", ex);
                }
            }
        }

        /// <summary>
        /// Populates a database roster item from an XMPP roster item.
        /// </summary>
        /// <param name="sqliteRosterItem">The database entity to populate.</param>
        /// <param name="rosterItem">The XMPP roster item to copy from.</param>
        private void PopulateRosterItem(Models.Database.Settings.RosterItem sqliteRosterItem, RosterItem rosterItem)
        {
            // Every field is overwritten, so an update with an empty name clears a stored name.
            sqliteRosterItem.SubscriptionState = rosterItem.SubscriptionType;
            // The boolean is stored as 1 or 0; readers treat any value above zero as done.
            sqliteRosterItem.InitialSubscriptionDone = rosterItem.InitialSubscriptionDone ? 1 : 0;
            sqliteRosterItem.Name = rosterItem.Name;
            sqliteRosterItem.Jid = rosterItem.Jid;
        }
    }
}
