/*
 * Backs the page that edits one persistent redirection profile. The caller passes in the profile
 * with SetRedirectionProfile and calls Enter to look up whether a voicemail box exists. When the
 * page closes, the caller calls Leave, which may switch redirection off and then disposes the
 * profile.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Services.Rest;
using PluginBase;
using System.Reflection;
using QUAROZO.Domain.Services.Logging;

namespace WinClient.ViewModel.Settings
{
    public class RedirectionProfileEditViewModel : INotifyPropertyChanged
    {
        private ApplicationBaseX _applicationBase;
        public SettingsViewModel _baseViewModel = null;

        PersistentRedirectionProfile _redirectionProfile;
        bool _hasVoicemailBox = false;

        public RedirectionProfileEditViewModel(ApplicationBaseX applicationBase, SettingsViewModel baseViewModel)
        {
            _applicationBase = applicationBase;
            _baseViewModel = baseViewModel;
        }
        public void Initialize()
        {
        }
        /// <summary>
        /// Asks the REST service whether the user has a voicemail box, with the application's
        /// shutdown token for cancellation. The HasVoicemailBox setter raises a notification, so
        /// bound controls update when the result arrives.
        /// </summary>
        public async Task Enter()
        {
            HasVoicemailBox = await RESTWebservice.Instance().HasVoicemailboxAsync(_applicationBase.ApplicationShutdowncancellationToken, false);
        }
        /// <summary>
        /// A profile left with MissingInput is deactivated, announced through RaiseCloneUpdate, and
        /// replaced by no redirection, so the incomplete profile is not left active. The profile is
        /// disposed in both cases, but this class keeps its reference.
        /// </summary>
        public void Leave()
        {
            if (RedirectionProfile != null)
            {
                if (RedirectionProfile.MissingInput)
                {
                    RedirectionProfile.Active = false;
                    _applicationBase.EVENTS.RaiseCloneUpdate(RedirectionProfile, false);
                    _applicationBase.RedirectionHelper.SetNoRedirection();
                }
                RedirectionProfile.Dispose();
            }
        }

        /// <summary>
        /// Disposes the current profile before switching to a different one. Passing the profile
        /// already held does nothing, and passing null disposes the current profile and clears the
        /// reference.
        /// </summary>
        public void SetRedirectionProfile(PersistentRedirectionProfile redirectionProfile)
        {
            if (redirectionProfile != RedirectionProfile)
            {
                if (RedirectionProfile != null)
                {
                    RedirectionProfile.Dispose();
                }
                RedirectionProfile = redirectionProfile;
            }
        }
        public PersistentRedirectionProfile RedirectionProfile
        {
            get { return _redirectionProfile; }
            set { _redirectionProfile = value; OnPropertyChanged("RedirectionProfile"); }
        }
        // The choices the edit page offers for the profile's actions and its unaccessible timing.
        public Array RedirectionActions => Enum.GetValues(typeof(RedirectionProfile.RedirectionAction));
        public Array RedirectionTimes => Enum.GetValues(typeof(RedirectionProfile.RedirectionTime));
        public bool HasVoicemailBox
        {
            get { return _hasVoicemailBox; }
            set { _hasVoicemailBox = value; OnPropertyChanged("HasVoicemailBox"); }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region Logging
        private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        #endregion

    }
}
