/*
 * Chooses and activates call-redirection profiles when presence changes, and refreshes the current
 * redirection settings from the REST service on a timer. The constructor subscribes to the
 * presence and settings-loaded events, and the settings-loaded handler creates the polling timer.
 * UpdatePollingTimer later reschedules that timer, and Dispose stops it and unsubscribes.
 * CalculateRedirectProfile maps a presence change to a profile id read from a per-action setting.
 * ActivateRedirectionProfile then marks that profile active and the others inactive, raising an
 * update event for each. The shared AutoRedirectionLocked flag blocks automatic mapping unless a
 * forcing setting is on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using QUAROZO.Domain.Models.Database.Settings;
using QUAROZO.Domain.Models.Messaging;
using QUAROZO.Domain.Models.Others;
using static QUAROZO.Domain.Models.Others.AppEvents;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Services.Rest;
using QUAROZO.Domain.Services.Settings;
using QUAROZO.Language;
using QUAROZO.Utilities;
using RedirectionProfile = QUAROZO.Domain.Models.Others.RedirectionProfile;
using Type = System.Type;

namespace QUAROZO.Domain.Utilities
{
    public class RedirectionHelper : IDisposable
    {
        private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Created only in OnSettingsLoaded, so it stays null until settings have loaded.
        /// </summary>
        private Timer _refreshRedirectionsTimer;
        private readonly ApplicationBaseX _applicationBase;

        /// <summary>
        /// Each of the nine members has its own setting type in GetActionSettingType, and that
        /// setting's string value names the profile to activate for the trigger.
        /// </summary>
        public enum RedirectionActionType
        {
            AutoAwayInactive = 0,
            ApplicationStart = 1,
            ApplicationStop = 2,
            AutoAvailable = 3,
            AutoAwayScreenlock = 4,
            ManualAvailable = 5,
            ManualAway = 6,
            ManualDnd = 7,
            OutlookAppointment = 8,
        }

        public RedirectionHelper()
        {
            _applicationBase = ApplicationBaseX.Instance();
            // Handlers are attached here and detached in Dispose; until then the event source
            // keeps this instance referenced.
            _applicationBase.EVENTS.MyPEPStateChanged += OnMyPEPStateChanged;
            _applicationBase.EVENTS.SettingsLoaded += OnSettingsLoaded;
        }

        public void Dispose()
        {
            _refreshRedirectionsTimer?.Dispose();
            _applicationBase.EVENTS.MyPEPStateChanged -= OnMyPEPStateChanged;
            _applicationBase.EVENTS.SettingsLoaded -= OnSettingsLoaded;
        }

        private void OnSettingsLoaded(object sender, EventArgs e)
        {
            // A missing setting (null) or a value below one is raised to one minute, so the
            // interval is never zero or negative. For example, 5 gives 300000 ms for both the
            // first delay and the period.
            int redirectionRefreshInterval = _applicationBase.Settings.GetIntValue(typeof(SettingRedirectSettingsPollIntervalMinutes)) ?? 0;

            if (redirectionRefreshInterval < 1)
            {
                redirectionRefreshInterval = 1;
            }

            // Because due time and period are equal, the first refresh fires one full interval
            // after settings load rather than immediately.
            _refreshRedirectionsTimer = new Timer(RefreshRedirections, null, redirectionRefreshInterval * 60000, redirectionRefreshInterval * 60000);
        }

        public void UpdatePollingTimer()
        {
            int redirectionRefreshInterval = _applicationBase.Settings.GetIntValue(typeof(SettingRedirectSettingsPollIntervalMinutes)) ?? 0;

            if (redirectionRefreshInterval < 1)
            {
                redirectionRefreshInterval = 1;
            }

            // Requires OnSettingsLoaded to have run first, since the timer is created there;
            // Change restarts the countdown with the new interval.
            _refreshRedirectionsTimer.Change(redirectionRefreshInterval * 60000, redirectionRefreshInterval * 60000);
        }

        /// <summary>
        /// Runs as the timer callback, so no caller awaits it. For that reason the service call is
        /// wrapped in a catch that logs the error and returns.
        /// </summary>
        private async void RefreshRedirections(object o)
        {
            RedirectionProfile settings;
            try
            {
                // The null-coalescing fallback turns a null task from the service into a completed
                // null result. The await then does not throw, and the null check below skips the
                // update.
                settings = await (RESTWebservice.Instance().GetRedirectSettingsAsync(_applicationBase.ApplicationShutdowncancellationToken, false) ??
                                  Task.FromResult<RedirectionProfile>(null));
            }
            catch (Exception ex)
            {
                log.Error("Error refreshing redirection settings", ex);
                return;
            }

            // A null result, whether from the service or from the fallback, leaves the current
            // settings unchanged.
            if (settings != null)
            {
                _applicationBase.CurrentRedirectionSettings = settings;
                settings.Dispose();
            }
        }

        private void OnMyPEPStateChanged(object sender, MyPEPStateChangedEventArgs e)
        {
            // Outlook states are not processed here; they go through HandleOutlookTriggeredState,
            // which calls the same mapping with the Outlook source.
            if (e.Source == PresenceStateSourceType.Outlook)
            {
                return;
            }

            long redirectProfileId = CalculateRedirectProfile(e.State, e.Source);

            // Zero means no mapping applied. The sentinels NOOP (-2) and RESET (-1) are non-zero,
            // so they reach ActivateRedirectionProfile, which handles them before looking up any
            // profile.
            if (redirectProfileId != 0)
            {
                ActivateRedirectionProfile(redirectProfileId, false);
            }
        }

        /// <summary>
        /// State is read from outlook as int -> we have to avoid using TransientPresenceState enum because the value could be unknown (mMessageDaemonId plugin entry-dll could be older, can not update because improvements could annoy users)    
        /// </summary>
        public void HandleOutlookTriggeredState(int state, long validUntilTimestamp = 0)
        {
            // The state stays an int and is compared with enum casts, so an unknown value matches
            // no branch, yields 0, and nothing is activated.
            long redirectProfileId = CalculateRedirectProfile(state, PresenceStateSourceType.Outlook);

            if (redirectProfileId != 0)
            {
                ActivateRedirectionProfile(redirectProfileId, false);
            }
        }

        public RedirectionProfile GetRedirectionProfile(long redirectionProfileId)
        {
            // Loads every profile and returns the first with a matching Id, or null when none
            // matches.
            return GetRedirectionProfiles().FirstOrDefault(p => p.Id == redirectionProfileId);
        }

        /// <summary>
        /// Sets active redirection profien and deactivates all other profiles
        /// </summary>
        /// <param name="redirectionProfileId"></param>
        /// <param name="manually"></param>
        /// <returns>ID of first redirection profile which was set active or -1 if none was changed</returns>
        public long ActivateRedirectionProfile(long redirectionProfileId, bool manually, bool activateImmediately = true)
        {
            // -1 also serves as the "nothing changed" result, including when the requested profile
            // was already active.
            long changedProfileId = -1;

            if (redirectionProfileId == REDIRECT_ACTION_RESET)
            {
                DeactivateAllRedirections();
                return changedProfileId;
            }

            if (redirectionProfileId == REDIRECT_ACTION_NOOP)
            {
                return changedProfileId;
            }

            List<RedirectionProfile> allProfilesFromDb = GetRedirectionProfiles();
            // An id absent from the loaded profiles returns before the loop, so no profile changes
            // and AutoRedirectionLocked keeps its previous value.
            if (!allProfilesFromDb.Any(item => item.Id == redirectionProfileId))
            {
                return changedProfileId;
            }

            foreach (RedirectionProfile item in allProfilesFromDb)
            {
                PersistentRedirectionProfile p = new PersistentRedirectionProfile(item);

                // A target with MissingInput set falls into the else branch, so it is deactivated
                // like every other profile and the call returns -1.
                if ((p.Id == redirectionProfileId) && (p.MissingInput == false))
                {
                    if (!p.Active)
                    {
                        // Only a matching profile that was inactive reaches this choice;
                        // activateImmediately selects between the Active setter and SetActive.
                        if (activateImmediately)
                        {
                            p.Active = true;
                        }
                        else
                        {
                            p.SetActive(true);
                        }

                        changedProfileId = p.Id;
                    }
                }
                else
                {
                    if (p.Active)
                    {
                        p.Active = false;
                    }
                }

                // The update event fires for every profile on each call, changed or not, and both
                // the wrapper and the loaded profile are disposed afterwards.
                _applicationBase.EVENTS.RaiseCloneUpdate(p, false);
                p.Dispose();
                item.Dispose();
            }

            // Set from the caller's flag whenever the id exists. A manual activation locks
            // CalculateRedirectProfile out of later automatic changes, and an automatic one clears
            // the lock.
            _applicationBase.AutoRedirectionLocked = manually;

            return changedProfileId;
        }

        public void DeactivateAllRedirections()
        {
            foreach (RedirectionProfile p in GetRedirectionProfiles())
            {
                // Every profile ends either active and reset (standard) or inactive (all others),
                // so afterwards only standard profiles are active.
                if (p.Standard)
                {
                    p.Active = true;
                    p.Reset();
                }
                else
                {
                    p.Active = false;
                }

                _applicationBase.EVENTS.RaiseCloneUpdate(p, false);
                p.Dispose();
            }

            // After the local profiles are updated, an empty profile is made current and queued
            // for saving through the REST service.
            SetNoRedirection();

            _applicationBase.AutoRedirectionLocked = false;
        }

        public void SetNoRedirection()
        {
            RedirectionProfile p = new QUAROZO.Domain.Models.Others.RedirectionProfile();
            p.Name = "empty Profile";
            _applicationBase.CurrentRedirectionSettings = p;
            RESTWebservice.Instance().SaveAndActivateRedirectSettingsQueued(p, _applicationBase.ApplicationShutdowncancellationToken);
            p.Dispose();
        }

        public static List<RedirectionProfile> GetRedirectionProfiles()
        {
            // Yields an empty list when the context has no profile set and null if loading throws,
            // so callers can see three outcomes.
            List<RedirectionProfile> list = new List<RedirectionProfile>();

            using (SettingsContext context = new SettingsContext())
            {
                try
                {
                    if (context.RedirectionProfiles != null)
                    {
                        // Each database entity is wrapped in a domain RedirectionProfile while the
                        // context is still open; the using block disposes the context once
                        // enumeration ends.
                        foreach (Domain.Models.Database.Settings.RedirectionProfile p in context.RedirectionProfiles)
                        {
                            RedirectionProfile p2 = new RedirectionProfile(p);
                            list.Add(p2);
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Error loading redirection profiles", ex);
                    return null;
                }
            }

            return list;
        }

        private long CalculateRedirectProfile(int state, PresenceStateSourceType source)
        {
            long redirectionProfileId = 0;

            // While a manual activation holds the lock, automatic mapping returns 0 (no change)
            // unless SettingForceAutoRedirectProfiles is true.
            if (_applicationBase.AutoRedirectionLocked && (_applicationBase.Settings.GetBoolValue(typeof(SettingForceAutoRedirectProfiles)) == false))
            {
                return 0;
            }

            // Available and Chatting share the ManualAvailable action, while Away and Busy have
            // their own; any other manual state leaves the id at 0.
            if (source == PresenceStateSourceType.Manually)
            {
                switch (state)
                {
                    case (Int32)TransientPresenceState.Available:
                    case ((int)TransientPresenceState.Chatting):
                    {
                        redirectionProfileId = GetRedirectionProfileActionIdFromSetting(RedirectionActionType.ManualAvailable);
                        break;
                    }
                    case (Int32)TransientPresenceState.Away:
                    {
                        redirectionProfileId = GetRedirectionProfileActionIdFromSetting(RedirectionActionType.ManualAway);
                        break;
                    }
                    case (Int32)TransientPresenceState.Busy:
                    {
                        redirectionProfileId = GetRedirectionProfileActionIdFromSetting(RedirectionActionType.ManualDnd);
                        break;
                    }
                }
            }

            // None of the branches below match the Manually source, so a result from the switch
            // survives. For example, Screenlock with Away selects AutoAwayScreenlock, and Idle or
            // Screenlock with Available selects AutoAvailable.
            if ((source == PresenceStateSourceType.Idle) && (state == (int)TransientPresenceState.Away))
            {
                redirectionProfileId = GetRedirectionProfileActionIdFromSetting(RedirectionActionType.AutoAwayInactive);
            }
            else if (((source == PresenceStateSourceType.Screenlock) || (source == PresenceStateSourceType.Idle)) && (state == (int)TransientPresenceState.Available))
            {
                redirectionProfileId = GetRedirectionProfileActionIdFromSetting(RedirectionActionType.AutoAvailable);
            }
            else if ((source == PresenceStateSourceType.Screenlock) && (state == (int)TransientPresenceState.Away))
            {
                redirectionProfileId = GetRedirectionProfileActionIdFromSetting(RedirectionActionType.AutoAwayScreenlock);
            }
            else if (source == PresenceStateSourceType.Outlook)
            {
                // Outlook states other than Busy and Away leave the id at 0.
                if ((state == (int)TransientPresenceState.Busy) || (state == (int)TransientPresenceState.Away))
                {
                    redirectionProfileId = GetRedirectionProfileActionIdFromSetting(RedirectionActionType.OutlookAppointment);
                }
            }
            else if (source == PresenceStateSourceType.OnPhone)
            {
                // A phone call yields NOOP for every state, and ActivateRedirectionProfile answers
                // NOOP by returning -1 without touching any profile.
                redirectionProfileId = REDIRECT_ACTION_NOOP;
            }

            return redirectionProfileId;
        }

        /// <summary>
        /// The setting holds either "id:label" or a bare marker. "12:Holiday" gives 12, and
        /// "**Reset_Current_Redirection**" without a colon keeps NOOP and then becomes RESET (-1).
        /// "7:**Dont_Touch_Current_Redirection**" ends as NOOP, as does a value with no colon, more
        /// than one colon, or a non-numeric prefix.
        /// </summary>
        public long GetRedirectionProfileActionIdFromSetting(RedirectionActionType actionType)
        {
            Type actionSettingType = GetActionSettingType(actionType);

            // Only an enum value outside the nine named members yields no setting type.
            if (actionSettingType == null)
            {
                return REDIRECT_ACTION_NOOP;
            }

            long redirectionProfileId = REDIRECT_ACTION_NOOP;
            string value = _applicationBase.Settings.GetStringValue(actionSettingType);
            string[] actionsTokenized = value.Split(':');

            if ((actionsTokenized.Length == 2) && actionsTokenized[0].IsNumeric())
            {
                redirectionProfileId = Convert.ToInt64(actionsTokenized[0]);
                value = actionsTokenized[1];
            }

            if (value == "**Dont_Touch_Current_Redirection**")
            {
                redirectionProfileId = REDIRECT_ACTION_NOOP;
            }
            else if (value == "**Reset_Current_Redirection**")
            {
                redirectionProfileId = REDIRECT_ACTION_RESET;
            }

            return redirectionProfileId;
        }
        /// <summary>
        /// Sentinel profile ids that both differ from 0, which CalculateRedirectProfile uses to
        /// mean no mapping; ActivateRedirectionProfile checks them before any database lookup.
        /// </summary>
        public static readonly int REDIRECT_ACTION_RESET = -1;
        public static readonly int REDIRECT_ACTION_NOOP = -2;

        public static Type GetActionSettingType(RedirectionActionType actionType)
        {
            // Each of the nine actions has its own setting type; undefined values fall through to
            // null.
            switch (actionType)
            {
                case RedirectionActionType.AutoAwayInactive:
                    return typeof(SettingRedirectProfileAutoAwayInactive);

                case RedirectionActionType.AutoAwayScreenlock:
                    return typeof(SettingRedirectProfileAutoAwayScreenlock);

                case RedirectionActionType.ApplicationStart:
                    return typeof(SettingRedirectProfileApplicationStart);

                case RedirectionActionType.ApplicationStop:
                    return typeof(SettingRedirectProfileApplicationStop);

                case RedirectionActionType.AutoAvailable:
                    return typeof(SettingRedirectProfileAutoAvailable);

                case RedirectionActionType.ManualAvailable:
                    return typeof(SettingRedirectProfileManualAvailable);

                case RedirectionActionType.ManualAway:
                    return typeof(SettingRedirectProfileManualAway);

                case RedirectionActionType.ManualDnd:
                    return typeof(SettingRedirectProfileManualDnd);

                case RedirectionActionType.OutlookAppointment:
                    return typeof(SettingRedirectProfileOutlookAppointment);

                default:
                    return null;
            }
        }

        public void MigrateLegacyRedirectionProfileSettings()
        {
            // Each legacy entry becomes a new PersistentRedirectionProfile, with the external and
            // internal halves mapped the same way.
            foreach (LegacySettingsHandler.RedirectProfileSetting item in LegacySettingsHandler.Instance()._redirectProfileSettings)
            {
                PersistentRedirectionProfile rProfile = new PersistentRedirectionProfile();
                rProfile.Name = item.Name;

                rProfile.ExternAdditionalNumber = item.Extern.AdditionalNumber;
                // For each condition the number flag wins over the voicemail flag, and with
                // neither set the action is No. For example, Unaccessible false with
                // VoicemailUnaccessible true gives Voicemail.
                rProfile.ExternActionUnaccessible = item.Extern.Unaccessible ? RedirectionProfile.RedirectionAction.Number : (item.Extern.VoicemailUnaccessible ? RedirectionProfile.RedirectionAction.Voicemail : RedirectionProfile.RedirectionAction.No);
                rProfile.ExternActionBusy = item.Extern.Busy ? RedirectionProfile.RedirectionAction.Number : (item.Extern.VoicemailBusy ? RedirectionProfile.RedirectionAction.Voicemail : RedirectionProfile.RedirectionAction.No);
                rProfile.ExternTargetNumberBusy = item.Extern.TargetNumberBusy;
                rProfile.ExternTargetNumberUnaccessible = item.Extern.TargetNumberUnaccessible;
                rProfile.ExternRingAdditionalNumber = item.Extern.RingAdditionalNumber;
                rProfile.ExternDelay = item.Extern.UnaccessibleSeconds;
                // Any positive seconds count selects Delay, and zero or less selects Instant. The
                // seconds are copied to the delay field in both cases, so 20 gives Delay with 20
                // seconds.
                rProfile.ExternUnaccessibleInstant = item.Extern.UnaccessibleSeconds > 0 ? RedirectionProfile.RedirectionTime.Delay : RedirectionProfile.RedirectionTime.Instant;

                rProfile.InternAdditionalNumber = item.Intern.AdditionalNumber;
                rProfile.InternActionUnaccessible = item.Intern.Unaccessible ? RedirectionProfile.RedirectionAction.Number : (item.Intern.VoicemailUnaccessible ? RedirectionProfile.RedirectionAction.Voicemail : RedirectionProfile.RedirectionAction.No);
                rProfile.InternActionBusy = item.Intern.Busy ? RedirectionProfile.RedirectionAction.Number : (item.Intern.VoicemailBusy ? RedirectionProfile.RedirectionAction.Voicemail : RedirectionProfile.RedirectionAction.No);
                rProfile.InternTargetNumberBusy = item.Intern.TargetNumberBusy;
                rProfile.InternTargetNumberUnaccessible = item.Intern.TargetNumberUnaccessible;
                rProfile.InternRingAdditionalNumber = item.Intern.RingAdditionalNumber;
                rProfile.InternDelay = item.Intern.UnaccessibleSeconds;
                rProfile.InternUnaccessibleInstant = item.Intern.UnaccessibleSeconds > 0 ? RedirectionProfile.RedirectionTime.Delay : RedirectionProfile.RedirectionTime.Instant;
            }

            // Clearing the legacy list afterwards means a second call finds nothing to migrate.
            LegacySettingsHandler.Instance()._redirectProfileSettings.Clear();
        }
    }
}
