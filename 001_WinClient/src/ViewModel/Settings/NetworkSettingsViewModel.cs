/*
 * Binds the network settings page to stored settings: listener port, RTP port range, SIP proxy,
 * STUN-based IP translation, manual SIP port and connection type. Initialize reads each option
 * from _applicationBase.Settings, and it must run before any property is read, since every field
 * starts as null or 0. For each option it keeps two things: the Setting object, exposed read-only,
 * and a typed copy of its value. Each typed setter updates that copy, raises PropertyChanged, and
 * then writes the value back with Settings.SetValue keyed by the setting's type. Edits are
 * therefore stored as they are made, not on a separate save step.
 */
using System;
using System.ComponentModel;
using QUAROZO.Domain.Models.Settings;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Services.Settings;
using PluginBase;
using QUAROZO.Domain.Services.Logging;
using System.Reflection;

namespace WinClient.ViewModel.Settings
{
    public class NetworkSettingsViewModel : INotifyPropertyChanged
    {
        private ApplicationBaseX _applicationBase;
        public SettingsViewModel _baseViewModel = null;

        Setting _useListenerPort = null;
        Setting _listenerPortSetting = null;
        int _listenerPort = 0;

        Setting _useRtpPorts = null;
        Setting _rtpPortFromSetting = null;
        int _rtpPortFrom = 0;
        Setting _rtpPortToSetting = null;
        int _rtpPortTo = 0;

        Setting _useSipProxy = null;
        Setting _sipProxyAddressSetting = null;
        string _sipProxyAddress = null;
        Setting _sipProxyPortSetting = null;
        int _sipProxyPort = 0;

        Setting _ipTranslationMode = null;
        Setting _stunServerSetting = null;
        string _stunServer = null;

        Setting _useSipPort = null;
        Setting _sipPortSetting = null;
        int _sipPort = 0;

        Setting _connectionTypeSetting = null;
        string _connectionType = null;

        public NetworkSettingsViewModel(ApplicationBaseX applicationBase, SettingsViewModel baseViewModel)
        {
            _applicationBase = applicationBase;
            _baseViewModel = baseViewModel;
        }

        public void Initialize()
        {
            // Only the Setting object is kept for the translation mode, with no typed copy.
            // UseStun reads and writes its UIValue directly.
            _ipTranslationMode = _applicationBase.Settings.GetSetting(typeof(SettingIpTranslationMode));
            // A missing STUN server becomes an empty string, and the missing port values below
            // become 0, so bindings see no null for these.
            _stunServer = _applicationBase.Settings.GetStringValue(typeof(SettingStunServer)) ?? "";
            _stunServerSetting = _applicationBase.Settings.GetSetting(typeof(SettingStunServer));

            _useSipPort = _applicationBase.Settings.GetSetting(typeof(SettingUseManualSipPort));
            _sipPort = _applicationBase.Settings.GetIntValue(typeof(SettingManualSipPort)) ?? 0;
            _sipPortSetting = _applicationBase.Settings.GetSetting(typeof(SettingManualSipPort));

            // Unlike the STUN server, the connection type has no fallback. When it is null, none
            // of ConnectionTypeUDP, ConnectionTypeTCP or ConnectionTypeTLS reads true.
            _connectionType = _applicationBase.Settings.GetStringValue(typeof(SettingConnectionType));
            _connectionTypeSetting = _applicationBase.Settings.GetSetting(typeof(SettingConnectionType));

            _useRtpPorts = _applicationBase.Settings.GetSetting(typeof(SettingUseManualRtpPorts));
            _rtpPortFrom = _applicationBase.Settings.GetIntValue(typeof(SettingRtpPortFrom)) ?? 0;
            _rtpPortFromSetting = _applicationBase.Settings.GetSetting(typeof(SettingRtpPortFrom));
            _rtpPortTo = _applicationBase.Settings.GetIntValue(typeof(SettingRtpPortTo)) ?? 0;
            _rtpPortToSetting = _applicationBase.Settings.GetSetting(typeof(SettingRtpPortTo));

            _useListenerPort = _applicationBase.Settings.GetSetting(typeof(SettingUseManualListenerPort));
            _listenerPort = _applicationBase.Settings.GetIntValue(typeof(SettingManualListenerPort)) ?? 0;
            _listenerPortSetting = _applicationBase.Settings.GetSetting(typeof(SettingManualListenerPort));

            _useSipProxy = _applicationBase.Settings.GetSetting(typeof(SettingUseSipProxy));
            // The proxy address has no fallback either, so it can be null when nothing is stored.
            _sipProxyAddress = _applicationBase.Settings.GetStringValue(typeof(SettingSipProxyAddress));
            _sipProxyAddressSetting = _applicationBase.Settings.GetSetting(typeof(SettingSipProxyAddress));
            _sipProxyPort = _applicationBase.Settings.GetIntValue(typeof(SettingSipProxyPort)) ?? 0;
            _sipProxyPortSetting = _applicationBase.Settings.GetSetting(typeof(SettingSipProxyPort));
        }

        public Setting UseListenerPort
        {
            get { return _useListenerPort; }
        }
        public Setting ListenerPortSetting
        {
            get { return _listenerPortSetting; }
        }
        /// <summary>
        /// The setter runs in this order: assign the field, raise the change notification, then
        /// persist. Every typed property below follows the same order. The value is passed to
        /// SetValue as given, with no range check here, so 0 or 70000 reaches it unchanged.
        /// </summary>
        public int ListenerPort
        {
            get { return _listenerPort; }
            set
            {
                _listenerPort = value;
                OnPropertyChanged("ListenerPort");
                _applicationBase.Settings.SetValue(typeof(SettingManualListenerPort), value);
            }
        }

        public Setting UseRtpPorts
        {
            get { return _useRtpPorts; }
        }
        public Setting RtpPortFromSetting
        {
            get { return _rtpPortFromSetting; }
        }
        /// <summary>
        /// RtpPortFrom and RtpPortTo are stored independently. Nothing in this class keeps From at
        /// or below To, so a From of 20000 and a To of 10000 are both stored as entered.
        /// </summary>
        public int RtpPortFrom
        {
            get { return _rtpPortFrom; }
            set
            {
                _rtpPortFrom = value;
                OnPropertyChanged("RtpPortFrom");
                _applicationBase.Settings.SetValue(typeof(SettingRtpPortFrom), value);
            }
        }
        public Setting RtpPortToSetting
        {
            get { return _rtpPortToSetting; }
        }
        public int RtpPortTo
        {
            get { return _rtpPortTo; }
            set
            {
                _rtpPortTo = value;
                OnPropertyChanged("RtpPortTo");
                _applicationBase.Settings.SetValue(typeof(SettingRtpPortTo), value);
            }
        }

        public Setting UseSipProxy
        {
            get { return _useSipProxy; }
        }

        public Setting SipProxyAddressSetting
        {
            get { return _sipProxyAddressSetting; }
        }
        public string SipProxyAddress
        {
            get { return _sipProxyAddress; }
            set
            {
                _sipProxyAddress = value;
                OnPropertyChanged("SipProxyAddress");
                _applicationBase.Settings.SetValue(typeof(SettingSipProxyAddress), value);
            }
        }
        public Setting SipProxyPortSetting
        {
            get { return _sipProxyPortSetting; }
        }
        public int SipProxyPort
        {
            get { return _sipProxyPort; }
            set
            {
                _sipProxyPort = value;
                OnPropertyChanged("SipProxyPort");
                _applicationBase.Settings.SetValue(typeof(SettingSipProxyPort), value);
            }
        }

        public Setting IpTranslationMode
        {
            get { return _ipTranslationMode; }
        }

        /// <summary>
        /// STUN counts as on exactly when the translation mode's UIValue converts to 1; 0 or any
        /// other number reads as false. The property depends on Initialize having set
        /// _ipTranslationMode. The setter writes 1 or 0 onto the Setting object itself rather than
        /// through Settings.SetValue.
        /// </summary>
        public bool UseStun
        {
            get
            {
                return Convert.ToInt32(_ipTranslationMode.UIValue) == 1;
            }
            set
            {
                if (value == true)
                {
                    _ipTranslationMode.UIValue = 1;
                }
                else
                {
                    _ipTranslationMode.UIValue = 0;
                }
            }
        }

        public Setting StunServerSetting
        {
            get { return _stunServerSetting; }
        }
        public string StunServer
        {
            get { return _stunServer; }
            set
            {
                _stunServer = value;
                OnPropertyChanged("StunServer");
                _applicationBase.Settings.SetValue(typeof(SettingStunServer), value);
            }
        }

        public Setting UseSipPort
        {
            get { return _useSipPort; }
        }
        public Setting SipPortSetting
        {
            get { return _sipPortSetting; }
        }
        public int SipPort
        {
            get { return _sipPort; }
            set
            {
                _sipPort = value;
                OnPropertyChanged("SipPort");
                _applicationBase.Settings.SetValue(typeof(SettingManualSipPort), value);
            }
        }

        public Setting ConnectionTypeSetting
        {
            get { return _connectionTypeSetting; }
        }
        /// <summary>
        /// The three ConnectionType flags act as a radio group over one string. Only a true write
        /// changes anything, here storing "UDP"; a false write, such as when another option gets
        /// checked, is ignored. For example, picking TCP stores "TCP" through ConnectionTypeTCP,
        /// while the false sent to this setter has no effect. The comparison is case-sensitive, so
        /// a stored "udp" matches none of the three flags.
        /// </summary>
        public bool ConnectionTypeUDP
        {
            get { return _connectionType == "UDP"; }
            set
            {
                if (value)
                {
                    _connectionType = "UDP";
                    OnPropertyChanged("ConnectionTypeUDP");
                    _applicationBase.Settings.SetValue(typeof(SettingConnectionType), _connectionType);
                }
            }
        }
        public bool ConnectionTypeTCP
        {
            get { return _connectionType == "TCP"; }
            set
            {
                if (value)
                {
                    _connectionType = "TCP";
                    OnPropertyChanged("ConnectionTypeTCP");
                    _applicationBase.Settings.SetValue(typeof(SettingConnectionType), _connectionType);
                }
            }
        }
        public bool ConnectionTypeTLS
        {
            get { return _connectionType == "TLS"; }
            set
            {
                if (value)
                {
                    _connectionType = "TLS";
                    OnPropertyChanged("ConnectionTypeTLS");
                    _applicationBase.Settings.SetValue(typeof(SettingConnectionType), _connectionType);
                }
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for the named property only when a handler is attached. It is
        /// public, so callers outside the class can also trigger a refresh.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region Logging
        /// <summary>
        /// Logger keyed by this class's type, which is found through reflection on the declaring
        /// type of the running static initializer.
        /// </summary>
        private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        #endregion
    }

}
