/*
 * Backs a settings page for a busylight device. Initialize loads the ringtone choice, the ringtone
 * volume and five status colors from the application's settings store, and it fills the list of
 * ringtone names. Each writable property then does three things: it updates its field, raises
 * PropertyChanged, and writes the value back to the settings store. It also pushes the value to
 * the application's BusyLightController, so one change persists and reaches the device at once.
 * The constructor only stores references, so the properties hold loaded values only after
 * Initialize has run.
 */
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Models.Settings;
using QUAROZO.Domain.Services.Others;
using QUAROZO.Domain.Services.Settings;
using QUAROZO.Domain.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media;

namespace WinClient.ViewModel.Settings
{
    /// <summary>
    /// Implements INotifyPropertyChanged so that bound controls refresh whenever one of the setters
    /// below runs.
    /// </summary>
    public class KuandoBusylightSettingsViewModel : INotifyPropertyChanged, IDisposable
    {
        private ApplicationBaseX _applicationBase;
        public SettingsViewModel _baseViewModel;

        private Setting _playRingingSound;
        private Setting _ringingSoundSetting;
        private string _ringingSound;
        /// <summary>
        /// The volume is kept as a double for binding, but the store and the controller take whole
        /// numbers. See RingingsoundVolume.
        /// </summary>
        private double _ringingsoundVolume;
        private Color _colorRinging;
        private Color _colorInCall;
        private Color _colorAvailable;
        private Color _colorAway;
        private Color _colorDnd;

        /// <summary>
        /// Initialize fills this list with eight fixed ringtone names. RingingSounds exposes the
        /// same list instance, so it is empty until Initialize has run.
        /// </summary>
        private List<string> _ringingSounds = new List<string>();
        public List<string> RingingSounds => _ringingSounds;

        public KuandoBusylightSettingsViewModel(ApplicationBaseX applicationBase, SettingsViewModel baseViewModel)
        {
            _applicationBase = applicationBase;
            _baseViewModel = baseViewModel;
        }

        public void Initialize()
        {
            _playRingingSound = _applicationBase.Settings.GetSetting(typeof(SettingKuandoPlayRingingSound));
            _ringingSound = _applicationBase.Settings.GetStringValue(typeof(SettingKuandoRingingSound));
            _ringingSoundSetting = _applicationBase.Settings.GetSetting(typeof(SettingKuandoRingingSound));
            // A missing volume becomes 0 through default(int).
            _ringingsoundVolume = _applicationBase.Settings.GetIntValue(typeof(SettingKuandoRingingSoundVolume)) ?? default;
            // Each Initialize call appends these names, and nothing clears the list first.
            _ringingSounds.Add("OpenOffice");
            _ringingSounds.Add("Quiet");
            _ringingSounds.Add("Funky");
            _ringingSounds.Add("FairyTale");
            _ringingSounds.Add("KuandoTrain");
            _ringingSounds.Add("TelephoneNordic");
            _ringingSounds.Add("TelephoneOriginal");
            _ringingSounds.Add("TelephonePickMeUp");

            // Int32.MinValue acts as the "not set" marker: a null from GetIntValue is mapped to
            // it, and in either case the color falls back to the controller's default. Otherwise
            // the stored integer is read a second time and converted with Utils.Integer2Color. The
            // four colors below follow the same rule.
            _colorRinging = (_applicationBase.Settings.GetIntValue(typeof(SettingBusylightColorRinging)) ?? Int32.MinValue) != Int32.MinValue ? 
                Utils.Integer2Color(_applicationBase.Settings.GetIntValue(typeof(SettingBusylightColorRinging)).Value) : 
                BusyLightController.ColorRingingDefault;
            _colorInCall = (_applicationBase.Settings.GetIntValue(typeof(SettingBusylightColorInCall)) ?? Int32.MinValue) != Int32.MinValue ?
                Utils.Integer2Color(_applicationBase.Settings.GetIntValue(typeof(SettingBusylightColorInCall)).Value) : 
                BusyLightController.ColorInCallDefault;
            _colorAvailable = (_applicationBase.Settings.GetIntValue(typeof(SettingBusylightColorAvailable)) ?? Int32.MinValue) != Int32.MinValue ?
                Utils.Integer2Color(_applicationBase.Settings.GetIntValue(typeof(SettingBusylightColorAvailable)).Value) : 
                BusyLightController.ColorAvailableDefault;
            _colorAway = (_applicationBase.Settings.GetIntValue(typeof(SettingBusylightColorAway)) ?? Int32.MinValue) != Int32.MinValue ?
                Utils.Integer2Color(_applicationBase.Settings.GetIntValue(typeof(SettingBusylightColorAway)).Value) : 
                BusyLightController.ColorAwayDefault;
            _colorDnd = (_applicationBase.Settings.GetIntValue(typeof(SettingBusylightColorDnd)) ?? Int32.MinValue) != Int32.MinValue ?
                Utils.Integer2Color(_applicationBase.Settings.GetIntValue(typeof(SettingBusylightColorDnd)).Value) : 
                BusyLightController.ColorDndDefault;
        }

        public void Dispose()
        {
        }

        public Setting PlayRingingSound => _playRingingSound;
        public Setting RingingSoundSetting => _ringingSoundSetting;
        /// <summary>
        /// None of these setters compares the new value with the old one. Every assignment
        /// therefore raises PropertyChanged, writes to the store and updates the controller.
        /// </summary>
        public string RingingSound
        {
            get => _ringingSound;
            set
            { 
                _ringingSound = value;
                OnPropertyChanged("RingingSound");
                // The value is persisted after the change notification, and then the controller
                // switches its current ringtone to the new name.
                _applicationBase.Settings.SetValue(typeof(SettingKuandoRingingSound), value);
                _applicationBase.BusyLightController.CurrentRingtone = value;
            }
        }
        public double RingingsoundVolume
        {
            get => _ringingsoundVolume;
            set
            {
                _ringingsoundVolume = value;
                OnPropertyChanged("RingingsoundVolume");
                // The cast truncates. For example, 42.7 is stored and sent as 42, while the field
                // keeps 42.7 until the next Initialize.
                _applicationBase.Settings.SetValue(typeof(SettingKuandoRingingSoundVolume), (int)value);
                _applicationBase.BusyLightController.CurrentRingtoneVolume = (int)value;
            }
        }

        public Color ColorRinging
        {
            get => _colorRinging;
            set
            {
                _colorRinging = value;
                OnPropertyChanged("ColorRinging");
                // The color is persisted as the integer from Utils.Color2Integer, which Initialize
                // turns back with Integer2Color, while the controller receives the Color itself.
                // ColorInCall, ColorAvailable, ColorAway and ColorDnd repeat this pattern with
                // their own setting and controller method.
                _applicationBase.Settings.SetValue(typeof(SettingBusylightColorRinging), Utils.Color2Integer(value));
                _applicationBase.BusyLightController.SetColorRinging(value);
            }
        }
        public Color ColorInCall
        {
            get => _colorInCall;
            set
            {
                _colorInCall = value;
                OnPropertyChanged("ColorInCall");
                _applicationBase.Settings.SetValue(typeof(SettingBusylightColorInCall), Utils.Color2Integer(value));
                _applicationBase.BusyLightController.SetColorInCall(value);
            }
        }
        public Color ColorAvailable
        {
            get => _colorAvailable;
            set
            {
                _colorAvailable = value;
                OnPropertyChanged("ColorAvailable");
                _applicationBase.Settings.SetValue(typeof(SettingBusylightColorAvailable), Utils.Color2Integer(value));
                _applicationBase.BusyLightController.SetColorAvailable(value);
            }
        }
        public Color ColorAway
        {
            get => _colorAway;
            set
            {
                _colorAway = value;
                OnPropertyChanged("ColorAway");
                _applicationBase.Settings.SetValue(typeof(SettingBusylightColorAway), Utils.Color2Integer(value));
                _applicationBase.BusyLightController.SetColorAway(value);
            }
        }
        public Color ColorDnd
        {
            get => _colorDnd;
            set
            {
                _colorDnd = value;
                OnPropertyChanged("ColorDnd");
                _applicationBase.Settings.SetValue(typeof(SettingBusylightColorDnd), Utils.Color2Integer(value));
                _applicationBase.BusyLightController.SetColorDnd(value);
            }
        }

        //###########################################################################################

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with the given name. The null-conditional call makes this a no-op
        /// when no handler is attached.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
