/*
 * Backs the login form: it loads the saved login profiles, pre-fills server, username, proxy and
 * saved-password state from the current profile, and picks a skin logo. The constructor writes the
 * backing fields directly, so no notifications or setter rules run during construction.
 * DeleteLoginProfile removes a profile from storage and from the list, then Reset returns the form
 * fields to configuration defaults.
 */
using QUAROZO.Domain.Models.Database.Settings;
using QUAROZO.Domain.Models.Database;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Utilities;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows.Media;
using WinClient.Model;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Models.Rest;
using System.Windows;

namespace WinClient.ViewModel
{
	public class LoginViewModel : INotifyPropertyChanged
	{
		private ApplicationBase _applicationBaseUI;

		private ApplicationBaseX _applicationBase;

		/// <summary>
		/// Skin logo file chosen in the constructor; null when the skin has neither logo.svg nor
		/// logo.png.
		/// </summary>
		private string _logoSource;

		private LoginProfile _currentLoginProfile;

		private string _server;

		private string _username;

		private string _password;

		private bool _isSavePassword;

		private bool _useHttpProxy;

		private string _httpProxyAddress;

		private int _httpProxyPort;

		private string _httpProxyUsername;

		private string _httpProxyPassword;

		private string _error;

		private string _greeting;

		private ImageSource _logo;

		private string _svgLogo;

		private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		public ObservableCollection<LoginProfile> LoginProfiles { get; private set; } = new ObservableCollection<LoginProfile>();


		/// <summary>
		/// Password loaded from a profile saved with SavePassword; the Password setter clears it
		/// once the user edits a typed password.
		/// </summary>
		public string SavedPassword { get; set; }

		/// <summary>
		/// True when more than one profile exists or when there is no current profile.
		/// </summary>
		public bool OfferLoginProfileSelection { get; }

		public LoginProfile CurrentLoginProfile
		{
			get
			{
				return _currentLoginProfile;
			}
			set
			{
				_currentLoginProfile = value;
				OnPropertyChanged("CurrentLoginProfile");
			}
		}

		public string Server
		{
			get
			{
				return _server;
			}
			set
			{
				_server = value;
				OnPropertyChanged("Server");
			}
		}

		public string Username
		{
			get
			{
				return _username;
			}
			set
			{
				_username = value;
				OnPropertyChanged("Username");
			}
		}

		public string Password
		{
			get
			{
				return _password;
			}
			set
			{
				// Example: typing "a" into an empty box keeps SavedPassword, but the next change
				// from "a" to "ab" clears it because the old value is now non-empty. Password is
				// announced even when the value is unchanged.
				if (_password != value)
				{
					if (!string.IsNullOrEmpty(_password))
					{
						SavedPassword = string.Empty;
					}
					_password = value;
				}
				OnPropertyChanged("Password");
			}
		}

		public bool IsSavePassword
		{
			get
			{
				return _isSavePassword;
			}
			set
			{
				_isSavePassword = value;
				OnPropertyChanged("IsSavePassword");
				OnPropertyChanged("IsShowPseudoPassword");
			}
		}

		public bool IsShowPseudoPassword
		{
			get
			{
				// A placeholder is shown only when saving is enabled and a stored password is
				// present.
				if (_isSavePassword)
				{
					return !string.IsNullOrEmpty(SavedPassword);
				}
				return false;
			}
		}

		public bool UseHttpProxy
		{
			get
			{
				return _useHttpProxy;
			}
			set
			{
				_useHttpProxy = value;
				OnPropertyChanged("UseHttpProxy");
			}
		}

		public string HttpProxyAddress
		{
			get
			{
				return _httpProxyAddress;
			}
			set
			{
				_httpProxyAddress = value;
				OnPropertyChanged("HttpProxyAddress");
			}
		}

		public int HttpProxyPort
		{
			get
			{
				return _httpProxyPort;
			}
			set
			{
				_httpProxyPort = value;
				OnPropertyChanged("HttpProxyPort");
			}
		}

		public string HttpProxyUsername
		{
			get
			{
				return _httpProxyUsername;
			}
			set
			{
				_httpProxyUsername = value;
				OnPropertyChanged("HttpProxyUsername");
			}
		}

		public string HttpProxyPassword
		{
			get
			{
				return _httpProxyPassword;
			}
			set
			{
				_httpProxyPassword = value;
				OnPropertyChanged("HttpProxyPassword");
			}
		}

		public string Error
		{
			get
			{
				return _error;
			}
			set
			{
				_error = value;
				OnPropertyChanged("Error");
			}
		}

		public string Greeting
		{
			get
			{
				return _greeting;
			}
			set
			{
				_greeting = value;
				OnPropertyChanged("Greeting");
			}
		}

		public bool LogoVisible
		{
			get
			{
				// Reads the bitmap cached by the Logo getter, so it stays false until Logo has
				// been read and loaded successfully.
				return _logo != null;
			}
		}

		public ImageSource Logo
		{
			get
			{
				// Same format split as the global logo: non-SVG files load as bitmaps, and SVG
				// files or load failures give null.
				if (!string.IsNullOrWhiteSpace(_logoSource) && File.Exists(_logoSource))
				{
					try
					{
						FileInfo fileInfo = new FileInfo(_logoSource);
						if (fileInfo.Extension.ToLower() != ".svg")
						{
							_logo = Utils.BitmapFromUri(new Uri(_logoSource));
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
				// Depends on the SVGLogo getter having filled _svgLogo; no show flag is involved
				// here.
				return !string.IsNullOrWhiteSpace(_svgLogo);
			}
		}

		public string SVGLogo
		{
			get
			{
				_svgLogo = string.Empty;
				if (!string.IsNullOrWhiteSpace(_logoSource) && File.Exists(_logoSource) && new FileInfo(_logoSource).Extension.ToLower() == ".svg")
				{
					_svgLogo = _logoSource;
				}
				return _svgLogo;
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public LoginViewModel(ApplicationBase applicationBase)
		{
			_applicationBaseUI = applicationBase;
			_applicationBase = ApplicationBaseX.Instance();
			// The configured webservice URL is the default; a current profile's server overrides
			// it below.
			_server = _applicationBase.CONFIG.WebserviceUrl;
			foreach (LoginProfile loginProfilesList in LoginProfile.GetLoginProfilesList())
			{
				LoginProfiles.Add(loginProfilesList);
			}
			// Example: two saved profiles give true, and one profile with no current profile also
			// ends up true through the else branch.
			OfferLoginProfileSelection = LoginProfiles.Count > 1;
			LoginProfile currentLoginProfile = LoginProfile.GetCurrentLoginProfile();
			if (currentLoginProfile != null)
			{
				_currentLoginProfile = currentLoginProfile;
				_server = currentLoginProfile.Server;
				_username = currentLoginProfile.LoginUsername;
				_useHttpProxy = currentLoginProfile.UseHttpProxy;
				_httpProxyAddress = currentLoginProfile.HttpProxyAddress;
				_httpProxyPort = currentLoginProfile.HttpProxyPort;
				_httpProxyUsername = currentLoginProfile.HttpProxyUsername;
				_httpProxyPassword = currentLoginProfile.HttpProxyPassword;
				_isSavePassword = currentLoginProfile.SavePassword;
				if (_isSavePassword)
				{
					// Read from the profile only when it was saved with SavePassword.
					SavedPassword = currentLoginProfile.Password;
					OnPropertyChanged("IsShowPseudoPassword");
				}
			}
			else
			{
				OfferLoginProfileSelection = true;
			}
			_greeting = _applicationBase.CONFIG.LoginGreeting;
			// SkinPath is joined directly to the file name, so it must end in a path separator;
			// logo.svg takes priority over logo.png.
			string skinPath = _applicationBaseUI.SKIN.SkinPath;
			if (!string.IsNullOrWhiteSpace(skinPath))
			{
				if (File.Exists(skinPath + "logo.svg"))
				{
					_logoSource = skinPath + "logo.svg";
				}
				else if (File.Exists(skinPath + "logo.png"))
				{
					_logoSource = skinPath + "logo.png";
				}
			}
		}

		public void DeleteLoginProfile(LoginProfile loginProfile)
		{
			// Deletes by Name from storage, then removes the same instance from the bound list.
			LoginProfile.Delete(loginProfile.Name);
			LoginProfiles.Remove(loginProfile);
			Reset();
		}

		/// <summary>
		/// Restores defaults through the setters so bindings update; CurrentLoginProfile, Password,
		/// Error and Greeting are left as they are.
		/// </summary>
		public void Reset()
		{
			Server = _applicationBase.CONFIG.WebserviceUrl;
			Username = string.Empty;
			SavedPassword = string.Empty;
			IsSavePassword = false;
			UseHttpProxy = false;
			HttpProxyAddress = string.Empty;
			HttpProxyPort = 0;
			HttpProxyUsername = string.Empty;
			HttpProxyPassword = string.Empty;
		}

		private void OnPropertyChanged(string propertyName)
		{
			if (this.PropertyChanged != null)
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}

}
