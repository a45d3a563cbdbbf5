/*
 * Adds database persistence and event wiring to RedirectionProfile. Every instance subscribes to
 * CloneUpdate when built and unsubscribes in Dispose, so each one should be disposed. The copy
 * constructor takes over a plain profile's values. Save writes the profile to the settings
 * database in a transaction, then, if active, makes it the current redirection settings and queues
 * it for the REST service.
 */
using System;
using System.Linq;
using QUAROZO.Domain.Models.Database.Settings;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Services.Rest;
using QUAROZO.Domain.Services.Settings;


namespace QUAROZO.Domain.Models.Others;

public class PersistentRedirectionProfile : RedirectionProfile
{
    #region constructors

    /// <summary>
    /// Subscribes to CloneUpdate on the shared application events; Dispose removes that handler.
    /// </summary>
    public PersistentRedirectionProfile()
    {
        AppEvents events = ApplicationBaseX.Instance().EVENTS;
        events.CloneUpdate += OnCloneUpdate;
    }

    public override void Dispose()
    {
        // Marks the instance as disposed and detaches from CloneUpdate without calling a base
        // Dispose.
        _isDisposed = true;
        AppEvents events = ApplicationBaseX.Instance().EVENTS;
        events.CloneUpdate -= OnCloneUpdate;
    }

    /// <summary>
    /// Copies id, flags, name and the internal and external redirect settings from the given
    /// profile into the backing fields.
    /// </summary>
    public PersistentRedirectionProfile(RedirectionProfile redirectionProfile)
    {
        Id = redirectionProfile.Id;
        _active = redirectionProfile.Active;
        _standard = redirectionProfile.Standard;
        _name = redirectionProfile.Name;

        _internActionBusy = redirectionProfile.InternActionBusy;
        _internActionUnaccessible = redirectionProfile.InternActionUnaccessible;
        _internAdditionalNumber = redirectionProfile.InternAdditionalNumber;
        _internDelay = redirectionProfile.InternDelay;
        // The instant flag is derived from the delay, e.g. InternDelay 20 gives (RedirectionTime)1
        // and 0 gives (RedirectionTime)0; the external side follows the same rule.
        _internUnaccessibleInstant = (RedirectionTime)(redirectionProfile.InternDelay > 0 ? 1 : 0);
        _internRingAdditionalNumber = redirectionProfile.InternRingAdditionalNumber;
        _internTargetNumberBusy = redirectionProfile.InternTargetNumberBusy;
        _internTargetNumberUnaccessible = redirectionProfile.InternTargetNumberUnaccessible;

        _externActionBusy = redirectionProfile.ExternActionBusy;
        _externActionUnaccessible = redirectionProfile.ExternActionUnaccessible;
        _externAdditionalNumber = redirectionProfile.ExternAdditionalNumber;
        _externDelay = redirectionProfile.ExternDelay;
        _externUnaccessibleInstant = (RedirectionTime)(redirectionProfile.ExternDelay > 0 ? 1 : 0);
        _externRingAdditionalNumber = redirectionProfile.ExternRingAdditionalNumber;
        _externTargetNumberBusy = redirectionProfile.ExternTargetNumberBusy;
        _externTargetNumberUnaccessible = redirectionProfile.ExternTargetNumberUnaccessible;

        AppEvents events = ApplicationBaseX.Instance().EVENTS;
        events.CloneUpdate += OnCloneUpdate;
    }

    #endregion constructors

    #region public methods

    public override void Save(bool activateProfile = true)
    {
        // Profiles with a negative Id or with MissingInput set are skipped silently.
        if (Id < 0 || MissingInput) return;

        using SettingsContext context = new SettingsContext();
        using var transaction = context.Database.BeginTransaction();
        try
        {

            // Updates the row with this Id if one exists, otherwise adds a new entity built from
            // this profile.
            var profilesEntity = context.RedirectionProfiles
                .Where(s => s.Id == Id)
                .FirstOrDefault();
            if (profilesEntity != null)
            {
                PopulateSQLiteEntity(profilesEntity);
            }
            else
            {
                //new redirect profile
                profilesEntity = GetSQLiteEntity();
                context.RedirectionProfiles.Add(profilesEntity);
            }

            context.SaveChanges();
            transaction.Commit();
            // After SaveChanges the entity holds its stored Id, which is copied back so later
            // saves update that row rather than adding another.
            this.Id = profilesEntity.Id;
        }
        catch (Exception ex)
        {
            // On failure nothing is committed and the activation step below is skipped.
            transaction.Rollback();
            log.Error("Unable saving redirection profile", ex);
            return;
        }

        // Only an active profile becomes the current settings and is queued for the REST service,
        // and only when activateProfile is true; the queued call uses the application's shutdown
        // cancellation token.
        if (_active && activateProfile)
        {
            // just save only if the profile is active
            ApplicationBaseX.Instance().CurrentRedirectionSettings = this;
            RESTWebservice.Instance().SaveAndActivateRedirectSettingsQueued(this, ApplicationBaseX.Instance().ApplicationShutdowncancellationToken);
        }
    }

    #endregion  public methods
}
