/*
 * Holds the TAPI phone-number format choice for a settings page: a fixed list of six format
 * constants to choose from, the current format read from settings with a default when none is
 * stored, and a sample number that previews the chosen format. Each accepted selection is saved
 * straight to the settings and recomputes the preview.
 */
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Services.Settings;
using QUAROZO.Domain.Utilities;
using System.Collections.Generic;
using System.ComponentModel;

namespace WinClient.ViewModel.Settings
{
    public class TapiViewModel : INotifyPropertyChanged, System.IDisposable
    {
        private QUAROZO.Domain.Models.Others.ApplicationBaseX _applicationBase;
        public SettingsViewModel _baseViewModel;

        private QUAROZO.Domain.Models.Settings.Setting _currentNumberFormatSetting;
        private string _currentNumberFormat;
        private string _sampleNumber;

        private List<string> _numberFormat = new List<string>();

        public TapiViewModel(ApplicationBaseX applicationBase, SettingsViewModel baseViewModel)
        {
            _applicationBase = applicationBase;
            _baseViewModel = baseViewModel;

            if (_numberFormat.Count == 0)
            {
                _numberFormat.Add(Constants.NUMBER_FORMAT_PLUS);
                _numberFormat.Add(Constants.NUMBER_FORMAT_E123);
                _numberFormat.Add(Constants.NUMBER_FORMAT_PLUS_ZERO);
                _numberFormat.Add(Constants.NUMBER_FORMAT_ZERO);
                _numberFormat.Add(Constants.NUMBER_FORMAT_ZERO_ZERO);
                _numberFormat.Add(Constants.NUMBER_FORMAT_PLUS_ZERO_BRACKET);
            }
        }

        public void Initialize()
        {
            // Assigned through the property, so the loaded or default value is written back to the
            // settings and SampleNumber is computed; a blank or whitespace stored value falls back
            // to NUMBER_FORMAT_DEFAULT.
            CurrentNumberFormat = !string.IsNullOrWhiteSpace(_applicationBase.Settings.GetStringValue(typeof(SettingTapiNumberFormat))) ? _applicationBase.Settings.GetStringValue(typeof(SettingTapiNumberFormat)) : Constants.NUMBER_FORMAT_DEFAULT;
            _currentNumberFormatSetting = _applicationBase.Settings.GetSetting(typeof(SettingTapiNumberFormat));
            // The setting object is read after the format and its field is set directly, so only
            // this notification tells bindings about it.
            OnPropertyChanged("CurrentNumberFormatSetting");
        }

        public List<string> NumberFormat
        {
            get
            {
                return _numberFormat;
            }
        }

        public QUAROZO.Domain.Models.Settings.Setting CurrentNumberFormatSetting
        {
            get
            {
                return _currentNumberFormatSetting;
            }
        }

        public string CurrentNumberFormat
        {
            get
            {
                return _currentNumberFormat;
            }

            set
            {
                // Null is ignored and the old format stays; an empty string is accepted and saved.
                if (value != null)
                {
                    _currentNumberFormat = value;
                    OnPropertyChanged("CurrentNumberFormat");

                    _applicationBase.Settings.SetValue(typeof(SettingTapiNumberFormat), value);

                    SampleNumber = FormatSampleNumber(value);
                }
            }
        }

        /// <summary>
        /// Beispielnummer für die Vorschau des TAPI Nummernformats.
        /// TSIP-617
        /// </summary>
        public string SampleNumber
        {
            get
            {
                return _sampleNumber;
            }
            set
            {
                _sampleNumber = value;
                OnPropertyChanged(nameof(SampleNumber));
            }
        }

        // IDisposable Implementation

        public void Dispose()
        {
        }

        /// <summary>
        /// Replaces placeholder letters in order, C with 49, A with 89 and N with 123456, so a
        /// pattern such as "+C A N" gives "+49 89 123456". The inserted text holds only digits, so
        /// later replacements never change earlier output; matching is case-sensitive and covers
        /// every occurrence.
        /// </summary>
        private string FormatSampleNumber(string formattedNumber)
        {
            formattedNumber = formattedNumber.Replace("C", "49");
            formattedNumber = formattedNumber.Replace("A", "89");
            formattedNumber = formattedNumber.Replace("N", "123456");

            return formattedNumber;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the given name only when a handler is attached.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
