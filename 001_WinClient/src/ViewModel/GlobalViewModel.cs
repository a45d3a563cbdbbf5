/*
 * Exposes application-wide state to WPF bindings: login status, page and call-center panel
 * visibility, call and missed-item flags, logo sources, and the current call redirection profile
 * as flags and localized text. Most getters read live values from the ApplicationBaseX instance or
 * from the UI ApplicationBase's AppData, so bindings see a change only when PropertyChanged is
 * raised for that name. The constructor subscribes to the shared EVENTS hub and turns setting,
 * redirection, missed-item and call-state events into property notifications. UpdateLogo and
 * UpdateRedirections let other code refresh the computed groups on demand.
 */
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Models.Phone;
using QUAROZO.Domain.Models.Rest;
using QUAROZO.Domain.Utilities;
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows.Media;
using WinClient.Model;
using QUAROZO.Domain.Services.Logging;
using System.Windows;

namespace WinClient.ViewModel
{
	public class GlobalViewModel : INotifyPropertyChanged
	{
		/// <summary>
		/// Backend state taken from ApplicationBaseX.Instance(); the source of connection, call,
		/// CTI, configuration and redirection values.
		/// </summary>
		private ApplicationBaseX _applicationBase;

		/// <summary>
		/// UI-side ApplicationBase passed to the constructor; only its AppData.LogoTarget is read
		/// here.
		/// </summary>
		private ApplicationBase _applicationBaseUI;

		private bool _showLogo;

		/// <summary>
		/// Bitmap cached by the Logo getter; LogoVisible reads this cache, so it reflects the last
		/// successful load rather than the file on disk.
		/// </summary>
		private ImageSource _logo;

		/// <summary>
		/// Path cached by the SVGLogo getter and read by SVGLogoVisible.
		/// </summary>
		private string _svgLogo;

		private bool _phonePageVisible;

		private bool _callhistoryPageVisible;

		private bool _callCenterMiniVisible;

		private bool _isActiveCall;

		private bool _missedCallsAvailable;

		private bool _missedVoicemessagesAvailable;

		private string _displayText;

		private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		public QUAROZO.Domain.Services.Messaging.ChatHandler.ImFeatureMode ImFeatureMode => _applicationBase.ConnectionManager.XmppLoginService.ImFeatureMode;

		/// <summary>
		/// True only when a bitmap has been cached and the logo is switched on, so it stays false
		/// until the Logo getter has loaded one.
		/// </summary>
		public bool LogoVisible
		{
			get
			{
				if (_logo != null)
				{
					return _showLogo;
				}
				return false;
			}
		}

		public bool ShowLogo
		{
			get
			{
				return _showLogo;
			}
			set
			{
				_showLogo = value;
				// Both visibility flags combine the cached logo with this flag, so they are
				// re-announced whenever it changes.
				OnPropertyChanged("ShowLogo");
				OnPropertyChanged("LogoVisible");
				OnPropertyChanged("SVGLogoVisible");
			}
		}

		public ImageSource Logo
		{
			get
			{
				// The file extension, compared in lower case so ".SVG" also counts, decides the
				// format. An existing non-SVG file is loaded as a bitmap, an SVG file yields null
				// here and is served by SVGLogo instead, and load failures are logged and also
				// give null.
				if (!string.IsNullOrWhiteSpace(_applicationBaseUI.AppData.LogoTarget) && File.Exists(_applicationBaseUI.AppData.LogoTarget))
				{
					try
					{
						FileInfo fileInfo = new FileInfo(_applicationBaseUI.AppData.LogoTarget);
						if (fileInfo.Extension.ToLower() != ".svg")
						{
							_logo = Utils.BitmapFromUri(new Uri(_applicationBaseUI.AppData.LogoTarget));
							return _logo;
						}
					}
					catch
					{
						log.Error("Could not load logo");
					}
				}
				return null;
			}
		}

		public bool SVGLogoVisible
		{
			get
			{
				if (!string.IsNullOrWhiteSpace(_svgLogo))
				{
					return _showLogo;
				}
				return false;
			}
		}

		public string SVGLogo
		{
			get
			{
				// Reset on every read, so a removed or non-SVG target clears the path that
				// SVGLogoVisible depends on. Example: an existing target named brand.SVG is
				// returned as is; a .png target gives an empty string.
				_svgLogo = string.Empty;
				if (!string.IsNullOrWhiteSpace(_applicationBaseUI.AppData.LogoTarget) && File.Exists(_applicationBaseUI.AppData.LogoTarget) && new FileInfo(_applicationBaseUI.AppData.LogoTarget).Extension.ToLower() == ".svg")
				{
					_svgLogo = _applicationBaseUI.AppData.LogoTarget;
				}
				return _svgLogo;
			}
		}

		public bool LoggedIn
		{
			get
			{
				// Reports the backend's HTTP connection state instead of a stored field; bindings
				// refresh it only when some caller raises PropertyChanged with this name.
				return _applicationBase.HttpConnected;
			}
			private set
			{
			}
		}

		public bool PhonePageVisible
		{
			get
			{
				return _phonePageVisible;
			}
			set
			{
				_phonePageVisible = value;
				OnPropertyChanged("PhonePageVisible");
			}
		}

		public bool CallhistoryPageVisible
		{
			get
			{
				return _callhistoryPageVisible;
			}
			set
			{
				_callhistoryPageVisible = value;
				OnPropertyChanged("CallhistoryPageVisible");
			}
		}

		/// <summary>
		/// Hides the mini call-center panel without writing the IsCallCenterOpen setting, so the
		/// stored open state survives; the setter below is the path that persists it.
		/// </summary>
		public void CloseCallCenterMiniWithoutSavingStatus()
		{
			_callCenterMiniVisible = false;
			OnPropertyChanged("CallCenterMiniVisible");
		}

		public bool CallCenterMiniVisible
		{
			get
			{
				return _callCenterMiniVisible;
			}
			set
			{
				_callCenterMiniVisible = value;
				// Stored as the string "true" or "false" under the global key IsCallCenterOpen on
				// every set, even when the value is unchanged.
				QUAROZO.Domain.Models.Database.Settings.SettingsController.SetGlobal("IsCallCenterOpen", value ? "true" : "false");
				OnPropertyChanged("CallCenterMiniVisible");
			}
		}

		public bool IsActiveCall
		{
			get
			{
				return _isActiveCall;
			}
			set
			{
				_isActiveCall = value;
				OnPropertyChanged("IsActiveCall");
			}
		}

		public bool MissedCallsAvailable
		{
			get
			{
				return _missedCallsAvailable;
			}
			set
			{
				_missedCallsAvailable = value;
				OnPropertyChanged("MissedCallsAvailable");
			}
		}

		public bool MissedVoicemessagesAvailable
		{
			get
			{
				return _missedVoicemessagesAvailable;
			}
			set
			{
				_missedVoicemessagesAvailable = value;
				OnPropertyChanged("MissedVoicemessagesAvailable");
			}
		}

		public string DisplayText
		{
			get
			{
				return _displayText;
			}
			set
			{
				_displayText = value;
				OnPropertyChanged("DisplayText");
			}
		}

		public bool IsCallCenterAgent => _applicationBase.IsCallCenterAgent;

		/// <summary>
		/// False when no DatevController exists.
		/// </summary>
		public bool IsDatevAvailable => _applicationBase.DatevController?.IsDatev ?? false;

		public bool IsRedirectionInternBusyNumber
		{
			get
			{
				// Each of the eight IsRedirection flags reads the current profile afresh and gives
				// false when no profile is loaded. A Number/Voicemail pair for the same case can't
				// both be true, because both compare the same action field.
				RedirectionProfile currentRedirectionSettings = _applicationBase.CurrentRedirectionSettings;
				if (currentRedirectionSettings == null)
				{
					return false;
				}
				return currentRedirectionSettings.InternActionBusy == RedirectionProfile.RedirectionAction.Number;
			}
		}

		public bool IsRedirectionInternBusyVoicebox
		{
			get
			{
				RedirectionProfile currentRedirectionSettings = _applicationBase.CurrentRedirectionSettings;
				if (currentRedirectionSettings == null)
				{
					return false;
				}
				return currentRedirectionSettings.InternActionBusy == RedirectionProfile.RedirectionAction.Voicemail;
			}
		}

		public bool IsRedirectionInternUnaccessibleNumber
		{
			get
			{
				RedirectionProfile currentRedirectionSettings = _applicationBase.CurrentRedirectionSettings;
				if (currentRedirectionSettings == null)
				{
					return false;
				}
				return currentRedirectionSettings.InternActionUnaccessible == RedirectionProfile.RedirectionAction.Number;
			}
		}

		public bool IsRedirectionInternUnaccessibleVoicebox
		{
			get
			{
				RedirectionProfile currentRedirectionSettings = _applicationBase.CurrentRedirectionSettings;
				if (currentRedirectionSettings == null)
				{
					return false;
				}
				return currentRedirectionSettings.InternActionUnaccessible == RedirectionProfile.RedirectionAction.Voicemail;
			}
		}

		public bool IsRedirectionExternBusyNumber
		{
			get
			{
				RedirectionProfile currentRedirectionSettings = _applicationBase.CurrentRedirectionSettings;
				if (currentRedirectionSettings == null)
				{
					return false;
				}
				return currentRedirectionSettings.ExternActionBusy == RedirectionProfile.RedirectionAction.Number;
			}
		}

		public bool IsRedirectionExternBusyVoicebox
		{
			get
			{
				RedirectionProfile currentRedirectionSettings = _applicationBase.CurrentRedirectionSettings;
				if (currentRedirectionSettings == null)
				{
					return false;
				}
				return currentRedirectionSettings.ExternActionBusy == RedirectionProfile.RedirectionAction.Voicemail;
			}
		}

		public bool IsRedirectionExternUnaccessibleNumber
		{
			get
			{
				RedirectionProfile currentRedirectionSettings = _applicationBase.CurrentRedirectionSettings;
				if (currentRedirectionSettings == null)
				{
					return false;
				}
				return currentRedirectionSettings.ExternActionUnaccessible == RedirectionProfile.RedirectionAction.Number;
			}
		}

		public bool IsRedirectionExternUnaccessibleVoicebox
		{
			get
			{
				RedirectionProfile currentRedirectionSettings = _applicationBase.CurrentRedirectionSettings;
				if (currentRedirectionSettings == null)
				{
					return false;
				}
				return currentRedirectionSettings.ExternActionUnaccessible == RedirectionProfile.RedirectionAction.Voicemail;
			}
		}

		public string RedirectionInternBusyInfo
		{
			get
			{
				RedirectionProfile currentRedirectionSettings = _applicationBase.CurrentRedirectionSettings;
				if (currentRedirectionSettings == null)
				{
					return "";
				}
				// The info texts start from the localized no-redirection text and replace it only
				// for the Number or Voicemail actions. A missing profile yields an empty string
				// instead of that text.
				string text = QUAROZO.Language.Localization.GetString("Redirection_Intern_NoRedirection");
				if (currentRedirectionSettings.InternActionBusy == RedirectionProfile.RedirectionAction.Number)
				{
					text = QUAROZO.Language.Localization.GetString("Redirection_Intern_BusyNumber").Replace("%num", currentRedirectionSettings.InternTargetNumberBusy);
				}
				else if (currentRedirectionSettings.InternActionBusy == RedirectionProfile.RedirectionAction.Voicemail)
				{
					text = QUAROZO.Language.Localization.GetString("Redirection_Intern_BusyVoicemail");
				}
				return text;
			}
		}

		public string RedirectionInternUnaccessibleInfo
		{
			get
			{
				RedirectionProfile currentRedirectionSettings = _applicationBase.CurrentRedirectionSettings;
				if (currentRedirectionSettings == null)
				{
					return "";
				}
				string text = QUAROZO.Language.Localization.GetString("Redirection_Intern_NoRedirection");
				if (currentRedirectionSettings.InternActionUnaccessible == RedirectionProfile.RedirectionAction.Number)
				{
					// Example: action Number, target 200 and delay 20 fill the
					// UnaccessibleNumberDelay template with 200 for %num and 20 for %sec. A null
					// target number removes %num, since string.Replace treats a null replacement
					// as empty.
					text = QUAROZO.Language.Localization.GetString("Redirection_Intern_UnaccessibleNumberDelay").Replace("%num", currentRedirectionSettings.InternTargetNumberUnaccessible).Replace("%sec", Convert.ToString(currentRedirectionSettings.InternDelay));
				}
				else if (currentRedirectionSettings.InternActionUnaccessible == RedirectionProfile.RedirectionAction.Voicemail)
				{
					text = QUAROZO.Language.Localization.GetString("Redirection_Intern_UnaccessibleVoicemailDelay").Replace("%sec", Convert.ToString(currentRedirectionSettings.InternDelay));
				}
				return text;
			}
		}

		public string RedirectionExternBusyInfo
		{
			get
			{
				RedirectionProfile currentRedirectionSettings = _applicationBase.CurrentRedirectionSettings;
				if (currentRedirectionSettings == null)
				{
					return "";
				}
				// Mirrors the intern variant but reads the Extern fields and the
				// Redirection_Extern resource keys.
				string text = QUAROZO.Language.Localization.GetString("Redirection_Extern_NoRedirection");
				if (currentRedirectionSettings.ExternActionBusy == RedirectionProfile.RedirectionAction.Number)
				{
					text = QUAROZO.Language.Localization.GetString("Redirection_Extern_BusyNumber").Replace("%num", currentRedirectionSettings.ExternTargetNumberBusy);
				}
				else if (currentRedirectionSettings.ExternActionBusy == RedirectionProfile.RedirectionAction.Voicemail)
				{
					text = QUAROZO.Language.Localization.GetString("Redirection_Extern_BusyVoicemail");
				}
				return text;
			}
		}

		public string RedirectionExternUnaccessibleInfo
		{
			get
			{
				RedirectionProfile currentRedirectionSettings = _applicationBase.CurrentRedirectionSettings;
				if (currentRedirectionSettings == null)
				{
					return "";
				}
				string text = QUAROZO.Language.Localization.GetString("Redirection_Extern_NoRedirection");
				if (currentRedirectionSettings.ExternActionUnaccessible == RedirectionProfile.RedirectionAction.Number)
				{
					text = QUAROZO.Language.Localization.GetString("Redirection_Extern_UnaccessibleNumberDelay").Replace("%num", currentRedirectionSettings.ExternTargetNumberUnaccessible).Replace("%sec", Convert.ToString(currentRedirectionSettings.ExternDelay));
				}
				else if (currentRedirectionSettings.ExternActionUnaccessible == RedirectionProfile.RedirectionAction.Voicemail)
				{
					text = QUAROZO.Language.Localization.GetString("Redirection_Extern_UnaccessibleVoicemailDelay").Replace("%sec", Convert.ToString(currentRedirectionSettings.ExternDelay));
				}
				return text;
			}
		}

		public string RedirectionInternNoRedirection
		{
			get
			{
				RedirectionProfile currentRedirectionSettings = _applicationBase.CurrentRedirectionSettings;
				if (currentRedirectionSettings == null)
				{
					return "";
				}
				QUAROZO.Language.Localization.GetString("Redirection_Intern_NoRedirection");
				// Unlike the info texts, this returns the no-redirection text only when the
				// profile's IsNoRedirectionIntern flag is set, and an empty string otherwise.
				if (!currentRedirectionSettings.IsNoRedirectionIntern)
				{
					return "";
				}
				return QUAROZO.Language.Localization.GetString("Redirection_Intern_NoRedirection");
			}
		}

		public string RedirectionExternNoRedirection
		{
			get
			{
				RedirectionProfile currentRedirectionSettings = _applicationBase.CurrentRedirectionSettings;
				if (currentRedirectionSettings == null)
				{
					return "";
				}
				if (!currentRedirectionSettings.IsNoRedirectionExtern)
				{
					return "";
				}
				return QUAROZO.Language.Localization.GetString("Redirection_Extern_NoRedirection");
			}
		}

		public bool IsCtiActive
		{
			get
			{
				return _applicationBase.IsCtiActive;
			}
			set
			{
				_applicationBase.IsCtiActive = value;
			}
		}

		/// <summary>
		/// Pass-through with no notification of its own; OnCallStateChanged announces it when a
		/// call becomes active.
		/// </summary>
		public bool IsMicroMuted => _applicationBase.IsMicroMuted;

		public RESTVersionInfo RestVersion => _applicationBase.RESTVersion;

		public string ProductName => _applicationBase.CONFIG.WhitelabelProductName;

		public string CompanyName => _applicationBase.CONFIG.WhitelabelCompanyName;

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Wires backend events to property notifications. The backend comes from Instance(), while
		/// the argument only supplies UI data such as the logo target.
		/// </summary>
		public GlobalViewModel(ApplicationBase applicationBase)
		{
			_applicationBaseUI = applicationBase;
			_applicationBase = ApplicationBaseX.Instance();
			_applicationBase.EVENTS.SettingChanged += OnSettingChanged;
			_applicationBase.EVENTS.RedirectionChanged += OnRedirectionChanged;
			_applicationBase.EVENTS.MissedCallsAvailable += OnMissedCallsAvailable;
			_applicationBase.EVENTS.MissedVoicemessagesAvailable += OnMissedVoicemessagesAvailable;
			_applicationBase.EVENTS.CallStateChanged += OnCallStateChanged;
		}

		/// <summary>
		/// Forwards the setting name unchanged as a property name, so a binding refreshes only when
		/// the setting name equals a property name of this class.
		/// </summary>
		private void OnSettingChanged(string propertyName)
		{
			OnPropertyChanged(propertyName);
		}

		private void OnRedirectionChanged(object sender, EventArgs e)
		{
			UpdateRedirections();
		}

		private void OnCallStateChanged(QUAROZO.Domain.Models.Others.AppEvents.CallStateChangedEventArgs e)
		{
			// Only the change to Active is handled: the display text is cleared and the mute state
			// is re-announced, and every other state is ignored.
			if (e.State == CallStateType.Active)
			{
				DisplayText = string.Empty;
				OnPropertyChanged("IsMicroMuted");
			}
		}

		private void OnMissedCallsAvailable(bool available)
		{
			MissedCallsAvailable = available;
		}

		private void OnMissedVoicemessagesAvailable(bool available)
		{
			MissedVoicemessagesAvailable = available;
		}

		/// <summary>
		/// Logo is raised before LogoVisible and SVGLogo before SVGLogoVisible because the
		/// visibility getters read fields those getters cache. A listener that re-reads in
		/// notification order therefore sees fresh values.
		/// </summary>
		public void UpdateLogo()
		{
			OnPropertyChanged("Logo");
			OnPropertyChanged("LogoVisible");
			OnPropertyChanged("SVGLogo");
			OnPropertyChanged("SVGLogoVisible");
			OnPropertyChanged("ShowLogo");
		}

		/// <summary>
		/// Re-announces every redirection-derived property; call it after
		/// CurrentRedirectionSettings changes, since those getters raise nothing themselves.
		/// </summary>
		public void UpdateRedirections()
		{
			OnPropertyChanged("RedirectionExternUnaccessibleInfo");
			OnPropertyChanged("RedirectionExternBusyInfo");
			OnPropertyChanged("RedirectionInternUnaccessibleInfo");
			OnPropertyChanged("RedirectionInternBusyInfo");
			OnPropertyChanged("IsRedirectionExternUnaccessibleVoicebox");
			OnPropertyChanged("IsRedirectionExternUnaccessibleNumber");
			OnPropertyChanged("IsRedirectionExternBusyVoicebox");
			OnPropertyChanged("IsRedirectionExternBusyNumber");
			OnPropertyChanged("IsRedirectionInternUnaccessibleVoicebox");
			OnPropertyChanged("IsRedirectionInternUnaccessibleNumber");
			OnPropertyChanged("IsRedirectionInternBusyVoicebox");
			OnPropertyChanged("IsRedirectionInternBusyNumber");
			OnPropertyChanged("RedirectionInternNoRedirection");
			OnPropertyChanged("RedirectionExternNoRedirection");
		}

		/// <summary>
		/// Public so other classes can force a refresh of the pass-through properties; does nothing
		/// when no handler is attached.
		/// </summary>
		public void OnPropertyChanged(string propertyName)
		{
			if (this.PropertyChanged != null)
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}

}
