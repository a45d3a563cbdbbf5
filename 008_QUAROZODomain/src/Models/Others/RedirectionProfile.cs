using log4net;
using Microsoft.EntityFrameworkCore;
using QUAROZO.Domain.Models.Database.Settings;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Services.Rest;
using QUAROZO.Domain.Utilities;
using QUAROZO.Language;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace QUAROZO.Domain.Models.Others
{
    /// <summary>
    /// The application-wide CloneUpdate event keeps a reference to each subscribed instance until
    /// Dispose removes the handler, so callers that build profiles through the subscribing
    /// constructors should dispose them once they are done with them.
    /// </summary>
    public class RedirectionProfile : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// The numeric values are written to the settings database as longs and cast back on load,
        /// so reordering or inserting members changes the meaning of rows that are already stored.
        /// </summary>
        public enum RedirectionAction
        {
            No,         // = 0
            Voicemail,  // = 1
            Number      // = 2
        }

        /// <summary>
        /// Delay means the unreachable redirection waits for the matching delay field, and Instant
        /// means it does not. Only the delay value is persisted, and loading turns it back into a
        /// mode: a delay above zero means Delay, anything else means Instant.
        /// </summary>
        public enum RedirectionTime
        {
            Instant,    // = 0
            Delay       // = 1
        }

        public long Id { get; set; }

        /// <summary>
        /// A single logger shared by every instance, named after the declaring type, which is found
        /// through reflection on the current method.
        /// </summary>
        protected static readonly LoggerService log = LoggerService.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Set by Dispose. OnCloneUpdate checks this flag on both the receiver and the sender, so a
        /// disposed profile neither takes values from peers nor hands values to them.
        /// </summary>
        protected bool _isDisposed = false;

        protected string _debugId = Guid.NewGuid().ToString();

        protected string _name;
        protected bool _active;
        protected bool _standard;

        /// <summary>
        /// The target-number strings start out empty rather than null. The row constructor and the
        /// copy constructor can still assign null from their source, and the Missing checks use
        /// IsNullOrWhiteSpace so they treat both cases alike.
        /// </summary>
        protected string _internTargetNumberBusy = "";
        protected string _internAdditionalNumber = "";
        protected string _internTargetNumberUnaccessible = "";
        protected RedirectionProfile.RedirectionAction _internActionBusy;
        protected RedirectionProfile.RedirectionAction _internActionUnaccessible;
        /// <summary>
        /// Only the row constructor, the copy constructor and the InternUnaccessibleInstant setter
        /// change this mode. The explicit-value constructor leaves it at Instant even when a
        /// positive delay is passed in.
        /// </summary>
        protected RedirectionProfile.RedirectionTime _internUnaccessibleInstant = RedirectionTime.Instant;
        protected int _internDelay;
        protected bool _internRingAdditionalNumber;

        protected string _externTargetNumberBusy = "";
        protected string _externAdditionalNumber = "";
        protected string _externTargetNumberUnaccessible = "";
        protected RedirectionProfile.RedirectionAction _externActionBusy;
        protected RedirectionProfile.RedirectionAction _externActionUnaccessible;
        protected RedirectionProfile.RedirectionTime _externUnaccessibleInstant = RedirectionTime.Instant;
        protected int _externDelay;
        protected bool _externRingAdditionalNumber;

        public static async Task UpdateCurrentRedirectionProfileAsync() {
            // The null-coalescing fallback covers the service handing back no task at all, so the
            // await yields null instead of throwing. A fetch that yields no profile leaves the
            // current settings unchanged.
            var redirectionProfile = await (RESTWebservice.Instance().GetRedirectSettingsAsync(ApplicationBaseX.Instance().ApplicationShutdowncancellationToken, false) ?? Task.FromResult<RedirectionProfile>(null));
            if (redirectionProfile != null) {
                // The fetched instance is stored before activation runs.
                // ActivateMatchingRedirectionProfile may overwrite this same object's Id, Name,
                // Standard and Active when no stored profile matches it.
                ApplicationBaseX.Instance().CurrentRedirectionSettings = redirectionProfile;
                ActivateMatchingRedirectionProfile(redirectionProfile);
                // Disposing unsubscribes the fetched instance from CloneUpdate. The object kept in
                // CurrentRedirectionSettings therefore stays readable but no longer follows
                // updates from peers.
                redirectionProfile.Dispose();
            }
        }        

        /// <summary>
        /// All fields keep their initial values: empty strings, No actions, zero delays and Instant
        /// modes. Id stays at 0, which OnCloneUpdate never treats as a match.
        /// </summary>
        public RedirectionProfile()
        {
            ApplicationBaseX.Instance().EVENTS.CloneUpdate += new AppEvents.CloneUpdateEventHandler(OnCloneUpdate);
        }

        /// <summary>
        /// Name, Id and both Instant/Delay modes are not set here, so a profile built this way has
        /// a null name, an Id of 0 and Instant modes whatever delays are given. The parameter order
        /// differs from the field order, so callers must pass arguments by position with care.
        /// </summary>
        public RedirectionProfile(bool active, bool standard, string externAdditionalNumber, int externDelay, bool externRingAdditionalNumber, string externTargetNumberBusy, string externTargetNumberUnaccessible, RedirectionAction externActionUnaccessible, RedirectionAction externActionBusy, string internAdditionalNumber, int internDelay, bool internRingAdditionalNumber, string internTargetNumberBusy, string internTargetNumberUnaccessible, RedirectionAction internActionUnaccessible, RedirectionAction internActionBusy)
        {
            _active = active;
            _standard = standard;
            _externAdditionalNumber = externAdditionalNumber;
            _externDelay = externDelay;
            _externRingAdditionalNumber = externRingAdditionalNumber;
            _externTargetNumberBusy = externTargetNumberBusy;
            _externTargetNumberUnaccessible = externTargetNumberUnaccessible;
            _externActionBusy = externActionBusy;
            _externActionUnaccessible = externActionUnaccessible;
            _internAdditionalNumber = internAdditionalNumber;
            _internDelay = internDelay;
            _internRingAdditionalNumber = internRingAdditionalNumber;
            _internTargetNumberBusy = internTargetNumberBusy;
            _internTargetNumberUnaccessible = internTargetNumberUnaccessible;
            _internActionBusy = internActionBusy;
            _internActionUnaccessible = internActionUnaccessible;
            ApplicationBaseX.Instance().EVENTS.CloneUpdate += new AppEvents.CloneUpdateEventHandler(OnCloneUpdate);
        }

        /// <summary>
        /// Unlike the other constructors, this copy does not subscribe to CloneUpdate, so it never
        /// receives peer updates. Dispose on it only sets the flag.
        /// </summary>
        public RedirectionProfile(RedirectionProfile redirectionProfile)
        {
            Id = redirectionProfile.Id;
            _active = redirectionProfile.Active;
            _standard = redirectionProfile.Standard;
            _name = redirectionProfile.Name;
            _internActionBusy = redirectionProfile.InternActionBusy;
            _internActionUnaccessible = redirectionProfile.InternActionUnaccessible;
            _internAdditionalNumber = redirectionProfile.InternAdditionalNumber;
            _internDelay = redirectionProfile.InternDelay;
            // The mode is derived from the source's delay rather than copied. A source with a
            // delay of 20 but an Instant mode yields a copy with a Delay mode.
            _internUnaccessibleInstant = redirectionProfile.InternDelay > 0 ? RedirectionTime.Delay : RedirectionTime.Instant;
            _internRingAdditionalNumber = redirectionProfile.InternRingAdditionalNumber;
            _internTargetNumberBusy = redirectionProfile.InternTargetNumberBusy;
            _internTargetNumberUnaccessible = redirectionProfile.InternTargetNumberUnaccessible;
            _externActionBusy = redirectionProfile.ExternActionBusy;
            _externActionUnaccessible = redirectionProfile.ExternActionUnaccessible;
            _externAdditionalNumber = redirectionProfile.ExternAdditionalNumber;
            _externDelay = redirectionProfile.ExternDelay;
            _externUnaccessibleInstant = redirectionProfile.ExternDelay > 0 ? RedirectionTime.Delay : RedirectionTime.Instant;
            _externRingAdditionalNumber = redirectionProfile.ExternRingAdditionalNumber;
            _externTargetNumberBusy = redirectionProfile.ExternTargetNumberBusy;
            _externTargetNumberUnaccessible = redirectionProfile.ExternTargetNumberUnaccessible;
        }

        /// <summary>
        /// Builds a profile from a settings-database row in which flags, enums and delays are
        /// stored as nullable longs. A null column reads as 0, which becomes false, No or a zero
        /// delay.
        /// </summary>
        public RedirectionProfile(Domain.Models.Database.Settings.RedirectionProfile dbRedirectionProfile)
        {
            Id = dbRedirectionProfile.Id;
            // A flag is true for any positive stored value. For example, 1 and 5 both become true,
            // while 0, negative values and null become false.
            _active = dbRedirectionProfile.Active.GetValueOrDefault() > 0L;
            _standard = dbRedirectionProfile.Standard.GetValueOrDefault() > 0L;
            _name = dbRedirectionProfile.Name;
            // The stored long is cast straight to the enum. A value outside 0 to 2 survives as an
            // unnamed enum value, and the Build*Info switches then add no text for it.
            _internActionBusy = (RedirectionAction)dbRedirectionProfile.InternActionBusy.GetValueOrDefault();
            _internActionUnaccessible = (RedirectionAction)dbRedirectionProfile.InternActionUnaccessible.GetValueOrDefault();
            _internAdditionalNumber = dbRedirectionProfile.InternAdditionalNumber;
            // The long is narrowed to int with an unchecked cast. The next line derives the mode
            // from it: a stored 15 gives Delay with 15, and a stored 0 or null gives Instant with
            // 0.
            _internDelay = (int)dbRedirectionProfile.InternDelay.GetValueOrDefault();
            _internUnaccessibleInstant = _internDelay > 0 ? RedirectionTime.Delay : RedirectionTime.Instant;
            _internRingAdditionalNumber = dbRedirectionProfile.InternRingAdditionalNumber.GetValueOrDefault() > 0L;
            _internTargetNumberBusy = dbRedirectionProfile.InternTargetNumberBusy;
            _internTargetNumberUnaccessible = dbRedirectionProfile.InternTargetNumberUnaccessible;
            _externActionBusy = (RedirectionAction)dbRedirectionProfile.ExternActionBusy.GetValueOrDefault();
            _externActionUnaccessible = (RedirectionAction)dbRedirectionProfile.ExternActionUnaccessible.GetValueOrDefault();
            _externAdditionalNumber = dbRedirectionProfile.ExternAdditionalNumber;
            _externDelay = (int)dbRedirectionProfile.ExternDelay.GetValueOrDefault();
            _externUnaccessibleInstant = _externDelay > 0 ? RedirectionTime.Delay : RedirectionTime.Instant;
            _externRingAdditionalNumber = dbRedirectionProfile.ExternRingAdditionalNumber.GetValueOrDefault() > 0L;
            _externTargetNumberBusy = dbRedirectionProfile.ExternTargetNumberBusy;
            _externTargetNumberUnaccessible = dbRedirectionProfile.ExternTargetNumberUnaccessible;
            ApplicationBaseX.Instance().EVENTS.CloneUpdate += new AppEvents.CloneUpdateEventHandler(OnCloneUpdate);
        }

        /// <summary>
        /// Builds a new row without an Id, so it is meant for inserting. Unlike
        /// PopulateSQLiteEntity, it writes the delays as they are even when the matching mode is
        /// Instant.
        /// </summary>
        public Domain.Models.Database.Settings.RedirectionProfile GetSQLiteEntity()
        {
            // Booleans are written as 1 or 0 and enums as their numeric value, which mirrors the
            // decoding done by the row constructor.
            return new Domain.Models.Database.Settings.RedirectionProfile()
            {
                Name = Name,
                InternActionBusy = new long?((long)InternActionBusy),
                InternActionUnaccessible = new long?((long)InternActionUnaccessible),
                InternRingAdditionalNumber = new long?(InternRingAdditionalNumber ? 1L : 0L),
                InternAdditionalNumber = InternAdditionalNumber,
                InternDelay = new long?(InternDelay),
                InternTargetNumberBusy = InternTargetNumberBusy,
                InternTargetNumberUnaccessible = InternTargetNumberUnaccessible,
                ExternActionBusy = new long?((long)ExternActionBusy),
                ExternActionUnaccessible = new long?((long)ExternActionUnaccessible),
                ExternRingAdditionalNumber = new long?(ExternRingAdditionalNumber ? 1L : 0L),
                ExternAdditionalNumber = ExternAdditionalNumber,
                ExternDelay = new long?(ExternDelay),
                ExternTargetNumberBusy = ExternTargetNumberBusy,
                ExternTargetNumberUnaccessible = ExternTargetNumberUnaccessible,
                Standard = new long?(Standard ? 1L : 0L),
                Active = new long?(Active ? 1L : 0L)
            };
        }

        /// <summary>
        /// Copies the values into an existing row, for example one that is being updated, and
        /// leaves its Id untouched.
        /// </summary>
        public void PopulateSQLiteEntity(Domain.Models.Database.Settings.RedirectionProfile sqliteRedirectionProfile)
        {
            sqliteRedirectionProfile.Name = Name;
            sqliteRedirectionProfile.Active = new long?(Active ? 1L : 0L);
            sqliteRedirectionProfile.Standard = new long?(Standard ? 1L : 0L);
            sqliteRedirectionProfile.InternActionBusy = new long?((long)InternActionBusy);
            sqliteRedirectionProfile.InternActionUnaccessible = new long?((long)InternActionUnaccessible);
            sqliteRedirectionProfile.InternRingAdditionalNumber = new long?(InternRingAdditionalNumber ? 1L : 0L);
            sqliteRedirectionProfile.InternAdditionalNumber = InternAdditionalNumber;
            // The delay is kept only when the mode is Delay. With InternDelay 15 and an Instant
            // mode, 0 is written, and reloading that row yields Instant with a delay of 0.
            sqliteRedirectionProfile.InternDelay = new long?(InternUnaccessibleInstant == RedirectionTime.Delay ? InternDelay : 0L);
            sqliteRedirectionProfile.InternTargetNumberBusy = InternTargetNumberBusy;
            sqliteRedirectionProfile.InternTargetNumberUnaccessible = InternTargetNumberUnaccessible;
            sqliteRedirectionProfile.ExternActionBusy = new long?((long)ExternActionBusy);
            sqliteRedirectionProfile.ExternActionUnaccessible = new long?((long)ExternActionUnaccessible);
            sqliteRedirectionProfile.ExternRingAdditionalNumber = new long?(ExternRingAdditionalNumber ? 1L : 0L);
            sqliteRedirectionProfile.ExternAdditionalNumber = ExternAdditionalNumber;
            sqliteRedirectionProfile.ExternDelay = new long?(ExternUnaccessibleInstant == RedirectionTime.Delay ? ExternDelay : 0L);
            sqliteRedirectionProfile.ExternTargetNumberBusy = ExternTargetNumberBusy;
            sqliteRedirectionProfile.ExternTargetNumberUnaccessible = ExternTargetNumberUnaccessible;
        }

        /// <summary>
        /// Builds a one-line, localized summary for internal calls. It has the shape "&lt;internal
        /// calls&gt;: &lt;busy&gt; =&gt; &lt;busy action&gt;, &lt;unreachable&gt; =&gt;
        /// &lt;unreachable action&gt; [&lt;after&gt; N &lt;seconds&gt; | &lt;instant&gt;]". Only
        /// the Number action appends its target number.
        /// </summary>
        private string BuildInternInfo()
        {
            // The busy case gets no timing suffix. Only the unreachable case below is described
            // with a delay or as instant.
            string msg = Localization.GetString("RedirectionProfile_InternalCalls") + ": " + Localization.GetString("RedirectionProfile_Busy") + " => ";
            switch (_internActionBusy)
            {
                case RedirectionAction.No:
                    msg += Localization.GetString("RedirectionProfile_NoRedirection");
                    break;
                case RedirectionAction.Number:
                    msg = msg + Localization.GetString("RedirectionProfile_RedirectionToNumber") + " " + _internTargetNumberBusy;
                    break;
                case RedirectionAction.Voicemail:
                    msg += Localization.GetString("RedirectionProfile_RedirectionToVoicemail");
                    break;
            }

            // The unreachable target number is shown only for the Number action. A Voicemail
            // action shows the voicemail text without any number.
            msg = msg + ", " + Localization.GetString("RedirectionProfile_Unaccessible") + " => ";
            switch (_internActionUnaccessible)
            {
                case RedirectionAction.No:
                    msg += Localization.GetString("RedirectionProfile_NoRedirection");
                    break;
                case RedirectionAction.Number:
                    msg = msg + Localization.GetString("RedirectionProfile_RedirectionToNumber") + " " + _internTargetNumberUnaccessible;
                    break;
                case RedirectionAction.Voicemail:
                    msg += Localization.GetString("RedirectionProfile_RedirectionToVoicemail");
                    break;
            }
            // The timing suffix depends on the delay value, not on _internUnaccessibleInstant. For
            // example, a Voicemail action with a delay of 30 gets the "after 30 seconds" text even
            // when the mode is Instant.
            if (_internActionUnaccessible != RedirectionAction.No)
            {
                if (_internDelay > 0)
                    msg += $" {Localization.GetString("RedirectionProfile_RedirectionAfter")} {Convert.ToString(_internDelay)} {Localization.GetString("Common_Seconds")}";
                else
                    msg = msg + " " + Localization.GetString("RedirectionProfile_Instant");
            }
            return msg;
        }

        /// <summary>
        /// Builds the same summary as BuildInternInfo, but from the extern fields and with the
        /// external-calls label.
        /// </summary>
        private string BuildExternInfo()
        {
            string msg = Localization.GetString("RedirectionProfile_ExternalCalls") + ": " + Localization.GetString("RedirectionProfile_Busy") + " => ";
            switch (_externActionBusy)
            {
                case RedirectionAction.No:
                    msg += Localization.GetString("RedirectionProfile_NoRedirection");
                    break;
                case RedirectionAction.Number:
                    msg = msg + Localization.GetString("RedirectionProfile_RedirectionToNumber") + " " + _externTargetNumberBusy;
                    break;
                case RedirectionAction.Voicemail:
                    msg += Localization.GetString("RedirectionProfile_RedirectionToVoicemail");
                    break;
            }
            msg = msg + ", " + Localization.GetString("RedirectionProfile_Unaccessible") + " => ";
            switch (_externActionUnaccessible)
            {
                case RedirectionAction.No:
                    msg += Localization.GetString("RedirectionProfile_NoRedirection");
                    break;
                case RedirectionAction.Number:
                    msg = msg + Localization.GetString("RedirectionProfile_RedirectionToNumber") + " " + _externTargetNumberUnaccessible;
                    break;
                case RedirectionAction.Voicemail:
                    msg += Localization.GetString("RedirectionProfile_RedirectionToVoicemail");
                    break;
            }
            // As for internal calls, the suffix is driven by _externDelay alone and is left out
            // entirely when the unreachable action is No.
            if (_externActionUnaccessible != RedirectionAction.No)
            {
                if (_externDelay > 0)
                    msg += $" {Localization.GetString("RedirectionProfile_RedirectionAfter")} {Convert.ToString(_externDelay)} {Localization.GetString("Common_Seconds")}";
                else
                    msg = msg + " " + Localization.GetString("RedirectionProfile_Instant");
            }
            return msg;
        }

        /// <summary>
        /// Each assignment goes through its property setter, so every line raises PropertyChanged
        /// and calls Save, which makes 16 Save calls in total. Id, Name, Active and Standard are
        /// left unchanged.
        /// </summary>
        public void Reset()
        {
            InternActionBusy = RedirectionAction.No;
            InternActionUnaccessible = RedirectionAction.No;
            InternAdditionalNumber = string.Empty;
            InternDelay = 0;
            InternUnaccessibleInstant = RedirectionTime.Instant;
            InternRingAdditionalNumber = false;
            InternTargetNumberBusy = string.Empty;
            InternTargetNumberUnaccessible = string.Empty;
            ExternActionBusy = RedirectionAction.No;
            ExternActionUnaccessible = RedirectionAction.No;
            ExternAdditionalNumber = string.Empty;
            ExternDelay = 0;
            ExternUnaccessibleInstant = RedirectionTime.Instant;
            ExternRingAdditionalNumber = false;
            ExternTargetNumberBusy = string.Empty;
            ExternTargetNumberUnaccessible = string.Empty;
        }

        /// <summary>
        /// Removes the database row with this instance's Id. It returns false only when an
        /// exception is thrown, so an Id that matches no row still returns true.
        /// </summary>
        public bool Delete()
        {            
            using (SettingsContext db = new SettingsContext())
            {
                try
                {
                    // ExecuteDelete sends one DELETE statement straight to the database without
                    // loading or tracking any entity.
                    db.RedirectionProfiles.Where(s => s.Id == Id).ExecuteDelete();
                }
                catch (Exception ex)
                {
                    log.Error("Unable deleting redirection profile", ex);
                    return false;
                }                
            }
            return true;
        }

        /// <summary>
        /// Every property setter and OnCloneUpdate call this method. The argument is true by
        /// default, while the Name and Standard setters pass false, and the Active setter passes
        /// true. Here it does nothing, so what happens depends on the runtime type.
        /// </summary>
        public virtual void Save(bool activateProfile = true)
        {
        }

        /// <summary>
        /// Looks up the Id of the row whose Standard column is 1. If no row is marked standard, or
        /// the query fails, the catch logs the error and returns -1, which
        /// ActivateMatchingRedirectionProfile reads as "no standard profile".
        /// </summary>
        private static long GetStandardProfileId()
        {            
            using (SettingsContext db = new SettingsContext())
            {
                try
                {
                    // When several rows are marked standard, FirstOrDefault picks whichever the
                    // database returns first, because the query has no ordering.
                    var standard = db.RedirectionProfiles.Where(s => s.Standard == 1).FirstOrDefault();
                    return standard.Id;
                }
                catch (Exception ex)
                {
                    log.Error("Error getting profile id", ex);
                    return -1;
                }
            }
        }

        /// <summary>
        /// Tells whether two profiles would redirect calls the same way. Id, Name, Active, Standard
        /// and the Instant/Delay modes are ignored, and target numbers and delays count only where
        /// the matching action or ring flag makes them take effect.
        /// </summary>
        public bool Equals(RedirectionProfile redirectionProfile)
        {
            if (redirectionProfile == null)
                return false;
            // The first gate compares the actions and the ring flags outright. Only if it passes
            // do the per-case rules below decide on the numbers and delays.
            if (this._externActionBusy == redirectionProfile._externActionBusy && this._externActionUnaccessible == redirectionProfile._externActionUnaccessible && this._externRingAdditionalNumber == redirectionProfile._externRingAdditionalNumber && this._internActionBusy == redirectionProfile._internActionBusy && this._internActionUnaccessible == redirectionProfile._internActionUnaccessible && this._internRingAdditionalNumber == redirectionProfile._internRingAdditionalNumber)
            {
                bool externBusyMatches = false;
                if (this._externActionBusy == RedirectionAction.No || this._externTargetNumberBusy == redirectionProfile._externTargetNumberBusy)
                    externBusyMatches = true;
                bool externUnaccessibleMatches = false;
                // The && binds tighter than ||, so the unreachable case matches when the action is
                // No, or when both the target and the delay are equal. For example, the same
                // Number target with delays of 0 and 20 does not match, but two No actions with
                // different targets do.
                if (this._externActionUnaccessible == RedirectionAction.No || this._externTargetNumberUnaccessible == redirectionProfile._externTargetNumberUnaccessible && this._externDelay == redirectionProfile._externDelay)
                    externUnaccessibleMatches = true;
                bool externAdditionalNumberMatches = false;
                // A number to ring alongside is compared only when ringing it is enabled. Two
                // profiles with the ring flag off and different additional numbers still match.
                if (!this._externRingAdditionalNumber || this._externAdditionalNumber == redirectionProfile._externAdditionalNumber)
                    externAdditionalNumberMatches = true;
                bool internBusyMatches = false;
                if (this._internActionBusy == RedirectionAction.No || this._internTargetNumberBusy == redirectionProfile._internTargetNumberBusy)
                    internBusyMatches = true;
                bool internUnaccessibleMatches = false;
                if (this._internActionUnaccessible == RedirectionAction.No || this._internTargetNumberUnaccessible == redirectionProfile._internTargetNumberUnaccessible && this._internDelay == redirectionProfile._internDelay)
                    internUnaccessibleMatches = true;
                bool internAdditionalNumberMatches = false;
                if (!this._internRingAdditionalNumber || this._internAdditionalNumber == redirectionProfile._internAdditionalNumber)
                    internAdditionalNumberMatches = true;
                // The non-short-circuit & is used here, and on bools it gives the same result as
                // &&, since every operand has already been computed.
                return externBusyMatches & externUnaccessibleMatches & internBusyMatches & internUnaccessibleMatches & externAdditionalNumberMatches & internAdditionalNumberMatches;
            }
            else
                return false;
        }

        /// <summary>
        /// Compares Id, Active, the actions, the delays, the ring flags, the target numbers and the
        /// additional numbers. Name, Standard and the Instant/Delay modes are not part of it.
        /// OnCloneUpdate uses this to skip copying when nothing relevant differs.
        /// </summary>
        public bool EqualsStrict(RedirectionProfile redirectionProfile)
        {
            if (redirectionProfile == null)
                return false;
            // Fields and properties are mixed on the right-hand side, but each getter used returns
            // its backing field, so the comparison is field by field.
            if (this.Id == redirectionProfile.Id && this._active == redirectionProfile.Active && this._externActionBusy == redirectionProfile._externActionBusy && this._externActionUnaccessible == redirectionProfile._externActionUnaccessible && this._externAdditionalNumber == redirectionProfile._externAdditionalNumber && this._externDelay == redirectionProfile.ExternDelay && this._externRingAdditionalNumber == redirectionProfile._externRingAdditionalNumber && this._externTargetNumberBusy == redirectionProfile._externTargetNumberBusy && this._externTargetNumberUnaccessible == redirectionProfile.ExternTargetNumberUnaccessible && this._internActionBusy == redirectionProfile._internActionBusy && this._internActionUnaccessible == redirectionProfile._internActionUnaccessible && this._internAdditionalNumber == redirectionProfile._internAdditionalNumber && this._internDelay == redirectionProfile.InternDelay && this._internRingAdditionalNumber == redirectionProfile._internRingAdditionalNumber && this._internTargetNumberBusy == redirectionProfile._internTargetNumberBusy && this._internTargetNumberUnaccessible == redirectionProfile.InternTargetNumberUnaccessible)
                return true;
            else
                return false;
        }       

        /// <summary>
        /// Handler for CloneUpdate. The sender is the profile that changed, and userdata, when it
        /// is a bool, is passed on to Save. It keeps live instances that stand for the same stored
        /// profile in step.
        /// </summary>
        protected void OnCloneUpdate(object sender, object userdata)
        {            
            // It ignores events this instance raised about itself and events from senders that are
            // not profiles.
            if (sender == null || sender == this || !(sender is RedirectionProfile))
                return;
            RedirectionProfile redirectionProfile = (RedirectionProfile)sender;
            if (this._isDisposed || redirectionProfile._isDisposed)
                return;
            // It copies only when the Ids are equal and positive and the values differ. The
            // EqualsStrict check stops Save from running, and the event from being handled again,
            // when nothing relevant changed.
            if (!this.EqualsStrict(redirectionProfile) && this.Id > 0L && redirectionProfile.Id == this.Id)
            {
                // The values are written to the fields directly, so no setter runs Save once per
                // field. Name, Standard, Id and the Instant/Delay modes are not copied.
                this._active = redirectionProfile.Active;
                this._externActionBusy = redirectionProfile.ExternActionBusy;
                this._externActionUnaccessible = redirectionProfile.ExternActionUnaccessible;
                this._externAdditionalNumber = redirectionProfile.ExternAdditionalNumber;
                this._externDelay = redirectionProfile.ExternDelay;
                this._externRingAdditionalNumber = redirectionProfile.ExternRingAdditionalNumber;
                this._externTargetNumberBusy = redirectionProfile.ExternTargetNumberBusy;
                this._externTargetNumberUnaccessible = redirectionProfile.ExternTargetNumberUnaccessible;
                this._internActionBusy = redirectionProfile.InternActionBusy;
                this._internActionUnaccessible = redirectionProfile.InternActionUnaccessible;
                this._internAdditionalNumber = redirectionProfile.InternAdditionalNumber;
                this._internDelay = redirectionProfile.InternDelay;
                this._internRingAdditionalNumber = redirectionProfile.InternRingAdditionalNumber;
                this._internTargetNumberBusy = redirectionProfile.InternTargetNumberBusy;
                this._internTargetNumberUnaccessible = redirectionProfile.InternTargetNumberUnaccessible;                
                // An empty property name tells bindings that every property may have changed, so
                // they re-read all of them after the bulk copy.
                this.OnPropertyChanged("");
                // ActivateMatchingRedirectionProfile raises the event with false, which reaches
                // Save(false) here. A missing or non-bool userdata falls back to Save's default of
                // true.
                if (userdata != null && userdata is bool)
                    this.Save((bool)userdata);
                else
                    this.Save();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The setter also raises MissingName so that validation bindings refresh, and it saves
        /// with false.
        /// </summary>
        public string Name
        {
            get
            {
                return this._name;
            }
            set
            {
                this._name = value;
                this.OnPropertyChanged("Name");
                this.OnPropertyChanged("MissingName");
                this.Save(false);
            }
        }

        public bool Active
        {
            get
            {
                return this._active;
            }
            set
            {
                this._active = value;
                this.OnPropertyChanged("Active");
                // This is the only property setter that passes true explicitly. Use SetActive to
                // change the flag without triggering Save.
                this.Save(true);
            }
        }

        /// <summary>
        /// Changes the flag and notifies bindings without calling Save, unlike the Active setter.
        /// </summary>
        public void SetActive(bool value)
        {
            this._active = value;            
            this.OnPropertyChanged("Active");            
        }

        public bool Standard
        {
            get
            {
                return this._standard;
            }
            set
            {
                this._standard = value;
                this.OnPropertyChanged("Standard");
                this.Save(false);
            }
        }

        /// <summary>
        /// This setter and the other intern and extern setters follow one pattern: assign the
        /// field, raise the property's own name, raise the dependent Missing flag if there is one,
        /// then call Save() with its default argument.
        /// </summary>
        public string InternTargetNumberBusy
        {
            get
            {
                return this._internTargetNumberBusy;
            }
            set
            {
                this._internTargetNumberBusy = value;
                this.OnPropertyChanged("InternTargetNumberBusy");
                this.OnPropertyChanged("InternBusyMissingNumber");
                this.Save();
            }
        }

        public string InternAdditionalNumber
        {
            get
            {
                return this._internAdditionalNumber;
            }
            set
            {
                this._internAdditionalNumber = value;
                this.OnPropertyChanged("InternAdditionalNumber");
                this.OnPropertyChanged("InternMissingAdditionalNumber");
                this.Save();
            }
        }

        public string InternTargetNumberUnaccessible
        {
            get
            {
                return this._internTargetNumberUnaccessible;
            }
            set
            {
                this._internTargetNumberUnaccessible = value;
                this.OnPropertyChanged("InternTargetNumberUnaccessible");
                this.OnPropertyChanged("InternMissingNumber");
                this.Save();
            }
        }

        public RedirectionProfile.RedirectionAction InternActionBusy
        {
            get
            {
                return this._internActionBusy;
            }
            set
            {
                this._internActionBusy = value;
                this.OnPropertyChanged("InternActionBusy");
                this.OnPropertyChanged("InternBusyMissingNumber");
                this.Save();
            }
        }

        public RedirectionProfile.RedirectionAction InternActionUnaccessible
        {
            get
            {
                return this._internActionUnaccessible;
            }
            set
            {
                this._internActionUnaccessible = value;
                this.OnPropertyChanged("InternActionUnaccessible");
                this.OnPropertyChanged("InternMissingNumber");
                this.Save();
            }
        }

        /// <summary>
        /// Changing the mode does not touch InternDelay. The delay only counts as zero when
        /// PopulateSQLiteEntity writes the row.
        /// </summary>
        public RedirectionProfile.RedirectionTime InternUnaccessibleInstant
        {
            get
            {
                return this._internUnaccessibleInstant;
            }
            set
            {
                this._internUnaccessibleInstant = value;
                this.OnPropertyChanged("InternUnaccessibleInstant");
                this.Save();
            }
        }

        /// <summary>
        /// The value is not checked here, so negative values are stored as given. The row
        /// constructor and the copy constructor map any value of zero or below to Instant.
        /// </summary>
        public int InternDelay
        {
            get
            {
                return this._internDelay;
            }
            set
            {
                this._internDelay = value;
                this.OnPropertyChanged("InternDelay");
                this.Save();
            }
        }

        public bool InternRingAdditionalNumber
        {
            get
            {
                return this._internRingAdditionalNumber;
            }
            set
            {
                this._internRingAdditionalNumber = value;
                this.OnPropertyChanged("InternRingAdditionalNumber");
                this.OnPropertyChanged("InternMissingAdditionalNumber");
                this.Save();
            }
        }

        public string ExternTargetNumberBusy
        {
            get
            {
                return this._externTargetNumberBusy;
            }
            set
            {
                this._externTargetNumberBusy = value;
                this.OnPropertyChanged("ExternTargetNumberBusy");
                this.OnPropertyChanged("ExternBusyMissingNumber");
                this.Save();
            }
        }

        public string ExternAdditionalNumber
        {
            get
            {
                return this._externAdditionalNumber;
            }
            set
            {
                this._externAdditionalNumber = value;
                this.OnPropertyChanged("ExternAdditionalNumber");
                this.OnPropertyChanged("ExternMissingAdditionalNumber");
                this.Save();
            }
        }

        public string ExternTargetNumberUnaccessible
        {
            get
            {
                return this._externTargetNumberUnaccessible;
            }
            set
            {
                this._externTargetNumberUnaccessible = value;
                this.OnPropertyChanged("ExternTargetNumberUnaccessible");
                this.OnPropertyChanged("ExternMissingNumber");
                this.Save();
            }
        }

        public RedirectionProfile.RedirectionAction ExternActionBusy
        {
            get
            {
                return this._externActionBusy;
            }
            set
            {
                this._externActionBusy = value;
                this.OnPropertyChanged("ExternActionBusy");
                this.OnPropertyChanged("ExternBusyMissingNumber");
                this.Save();
            }
        }

        public RedirectionProfile.RedirectionAction ExternActionUnaccessible
        {
            get
            {
                return this._externActionUnaccessible;
            }
            set
            {
                this._externActionUnaccessible = value;
                this.OnPropertyChanged("ExternActionUnaccessible");
                this.OnPropertyChanged("ExternMissingNumber");
                this.Save();
            }
        }

        public RedirectionProfile.RedirectionTime ExternUnaccessibleInstant
        {
            get
            {
                return this._externUnaccessibleInstant;
            }
            set
            {
                this._externUnaccessibleInstant = value;
                this.OnPropertyChanged("ExternUnaccessibleInstant");
                this.Save();
            }
        }

        public int ExternDelay
        {
            get
            {
                return this._externDelay;
            }
            set
            {
                this._externDelay = value;
                this.OnPropertyChanged("ExternDelay");
                this.Save();
            }
        }

        public bool ExternRingAdditionalNumber
        {
            get
            {
                return this._externRingAdditionalNumber;
            }
            set
            {
                this._externRingAdditionalNumber = value;
                this.OnPropertyChanged("ExternRingAdditionalNumber");
                this.OnPropertyChanged("ExternMissingAdditionalNumber");
                this.Save();
            }
        }

        /// <summary>
        /// The summary is rebuilt from the fields on every read, so it always reflects the current
        /// values. Nothing raises PropertyChanged for InternInfo or ExternInfo, though.
        /// </summary>
        public string InternInfo
        {
            get
            {
                return this.BuildInternInfo();
            }
        }

        public string ExternInfo
        {
            get
            {
                return this.BuildExternInfo();
            }
        }

        /// <summary>
        /// True for a null, empty or whitespace-only name. The Name setter raises this property.
        /// </summary>
        public bool MissingName
        {
            get
            {
                return string.IsNullOrWhiteSpace(this._name);
            }
        }

        /// <summary>
        /// True only when the unreachable action is Number and its target is null or whitespace.
        /// With No or Voicemail, a blank target does not count as missing.
        /// </summary>
        public bool InternMissingNumber
        {
            get
            {
                if (this._internActionUnaccessible == RedirectionAction.Number)
                    return string.IsNullOrWhiteSpace(this._internTargetNumberUnaccessible);
                else
                    return false;
            }
        }

        public bool InternBusyMissingNumber
        {
            get
            {
                if (this._internActionBusy == RedirectionAction.Number)
                    return string.IsNullOrWhiteSpace(this._internTargetNumberBusy);
                else
                    return false;
            }
        }

        /// <summary>
        /// True only when ringing the additional number is enabled and that number is blank.
        /// </summary>
        public bool InternMissingAdditionalNumber
        {
            get
            {
                if (this._internRingAdditionalNumber)
                    return string.IsNullOrWhiteSpace(this._internAdditionalNumber);
                else
                    return false;
            }
        }

        public bool ExternMissingNumber
        {
            get
            {
                if (this._externActionUnaccessible == RedirectionAction.Number)
                    return string.IsNullOrWhiteSpace(this._externTargetNumberUnaccessible);
                else
                    return false;
            }
        }

        public bool ExternBusyMissingNumber
        {
            get
            {
                if (this._externActionBusy == RedirectionAction.Number)
                    return string.IsNullOrWhiteSpace(this._externTargetNumberBusy);
                else
                    return false;
            }
        }

        public bool ExternMissingAdditionalNumber
        {
            get
            {
                if (this._externRingAdditionalNumber)
                    return string.IsNullOrWhiteSpace(this._externAdditionalNumber);
                else
                    return false;
            }
        }

        public virtual void Dispose()
        {
            this._isDisposed = true;
            // Removal works with a new delegate instance because delegates compare equal when they
            // share target and method. Removing a handler that was never added, as for a
            // copy-constructed profile, does nothing.
            ApplicationBaseX.Instance().EVENTS.CloneUpdate -= new AppEvents.CloneUpdateEventHandler(this.OnCloneUpdate);            
        }

        /// <summary>
        /// True when neither the busy nor the unreachable internal action redirects. Unlike
        /// IsRedirectionActive, the ring-additional-number flag is ignored here.
        /// </summary>
        public bool IsNoRedirectionIntern
        {
            get
            {
                if (_internActionBusy == RedirectionAction.No)
                    return _internActionUnaccessible == RedirectionAction.No;
                else
                    return false;
            }            
        }

        public bool IsNoRedirectionExtern
        {
            get
            {
                if (_externActionBusy == RedirectionAction.No)
                    return _externActionUnaccessible == RedirectionAction.No;
                else
                    return false;
            }
        }

        /// <summary>
        /// True when any required field is blank: the name, any target number whose action is
        /// Number, or any additional number whose ring flag is set.
        /// </summary>
        public bool MissingInput
        {
            get
            {
                return MissingName || InternMissingNumber || InternBusyMissingNumber || ExternMissingNumber || InternMissingAdditionalNumber || ExternBusyMissingNumber || ExternMissingAdditionalNumber;
            }
        }        

        /// <summary>
        /// Marks the stored profile that redirects calls the same way as the given settings as
        /// active and every other stored profile as inactive. It works through CloneUpdate and the
        /// property setters, so the changes are saved by whatever overrides Save.
        /// </summary>
        public static void ActivateMatchingRedirectionProfile(RedirectionProfile redirectionProfile)
        {
            if (redirectionProfile == null)
                return;
            // A count of -1 after a database error is not 0, so a failed count falls through to
            // the branch that loads the stored profiles.
            if (RedirectionProfile.GetRedirectionProfilesCount() == 0)
            {               
                // When no profile is stored yet, a persistent profile is built from the given
                // settings and made the active standard profile. Each of the three setter calls
                // below triggers Save on it.
                PersistentRedirectionProfile redirect = new PersistentRedirectionProfile(redirectionProfile);
                redirect.Standard = true;
                redirect.Name = Localization.GetString("RedirectionProfile_Standardname");
                redirect.Active = true;                
                // The event is raised with the incoming instance, not with the new persistent one.
                // Handlers copy its values only into instances whose positive Id equals its own.
                ApplicationBaseX.Instance().EVENTS.RaiseCloneUpdate(redirectionProfile, false);
            }
            else
            {
                List<RedirectionProfile> redirectProfils = RedirectionHelper.GetRedirectionProfiles();
                bool found = false;

                if (redirectProfils != null)
                {
                    foreach (RedirectionProfile storedProfile in redirectProfils)
                    {
                        // Every stored profile is first switched off through the setter, which
                        // saves it. A matching profile is then switched back on, so it is saved
                        // twice.
                        storedProfile.Active = false;

                        // Every stored profile that matches is activated. found becomes true on
                        // the first match, and later matches are activated as well.
                        if (storedProfile.Equals(redirectionProfile))
                        {
                            storedProfile.Active = true;
                            found = true;
                        }

                        // The event lets other live instances with the same Id pick up the new
                        // Active value. They save with false, as passed here.
                        ApplicationBaseX.Instance().EVENTS.RaiseCloneUpdate(storedProfile, false);
                        // Each loaded profile is disposed right after its event, so it stops
                        // listening to CloneUpdate.
                        storedProfile.Dispose();
                    }
                }
                
                // When nothing matches, the incoming settings are written over the standard
                // profile. When no standard profile can be found, the Id is -1 and no profile is
                // changed.
                if (!found) {                
                    long standardProfileId = RedirectionProfile.GetStandardProfileId();
                    if (standardProfileId >= 0L)
                    {
                        // Id is an auto property, so taking over the standard profile's Id neither
                        // notifies nor saves. The setters below do both.
                        redirectionProfile.Id = standardProfileId;
                        redirectionProfile.Name = Localization.GetString("RedirectionProfile_Standardname");
                        redirectionProfile.Standard = true;
                        redirectionProfile.Active = true;                        
                        // The live instance of the standard profile with this Id then copies the
                        // incoming values through OnCloneUpdate and saves with false.
                        ApplicationBaseX.Instance().EVENTS.RaiseCloneUpdate(redirectionProfile, false);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the number of rows in the profiles table. It returns -1 when the query throws,
        /// after logging the error.
        /// </summary>
        public static int GetRedirectionProfilesCount()
        {
            int count = -1;
            
            using (SettingsContext db = new SettingsContext())
            {
                try
                {
                    count = db.RedirectionProfiles.Count();
                }
                catch (Exception ex)
                {
                    log.Error("Error counting items", ex);                    
                }
            }

            return count;
        }
        
        /// <summary>
        /// True when anything redirects or rings: either ring flag is set, or any of the four
        /// actions is not No. It returns false only when all six settings are off.
        /// </summary>
        public bool IsRedirectionActive()
        {
            if (!_internRingAdditionalNumber && _internActionBusy == RedirectionAction.No && _internActionUnaccessible == RedirectionAction.No && !_externRingAdditionalNumber && _externActionBusy == RedirectionAction.No)
            {
                return _externActionUnaccessible != RedirectionAction.No;
            }
            return true;
        }        

        /// <summary>
        /// The underlying notification used by every setter, by SetActive and by OnCloneUpdate. The
        /// name is passed through unchanged, including the empty name OnCloneUpdate uses for "all
        /// properties".
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local first, so a listener removed between the null check
            // and the call cannot cause a call on null.
            PropertyChangedEventHandler propertyChangedEventHandler = this.PropertyChanged;
            if (propertyChangedEventHandler == null)
                return;
            propertyChangedEventHandler((object)this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
