/*
 * Wraps one named setting value and persists it to the store chosen for its key. Values assigned
 * through Value are normalised: strings starting with "**" are deserialized into objects. Other
 * strings are converted to the type named by the setting class's SettingsValueTypeAttribute, with
 * the class default used on failure. UIValue is the binding surface: reading returns the default
 * for blank strings, and writing notifies and saves at once. The store target is resolved at
 * construction from SettingsStoreTargetAttribute, and Save dispatches on it to the local database,
 * the server plus the local database, or the registry.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using QUAROZO.Domain.Models.Database.Settings;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Models.Settings.Attributes;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Services.Settings;
using QUAROZO.Utilities;

namespace QUAROZO.Domain.Models.Settings
{
    public class Setting : INotifyPropertyChanged
    {
        private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public enum ProvisionLevelType
        {
            Global = 0,
            Customer = 1,
            Section = 2,
            User = 3
        }

        private object _value;
        public bool ClientOnly { get; set; }
        public bool Empty { get; set; }
        public int KeyId { get; set; }
        public string KeyName { get; set; }
        public ProvisionLevelType ProvisionLevel { get; set; }
        public bool Readonly { get; set; }
        public bool NotReadonly
        {
            get { return !Readonly; }
        }

        public object Value
        {
            get => _value;
            // This setter neither raises PropertyChanged nor saves; only UIValue does both.
            set
            {
                // The raw value is stored first. Non-string values, and strings whose key has no
                // registered type or no value-type attribute, are therefore kept exactly as given.
                _value = value;
                // Example: "**x" has length 3 and starts with "**", so it is deserialized. A
                // single "*" fails the length check and goes on to type conversion.
                if (value is string valueString && valueString.Length >= 2 && valueString.Substring(0, 2) == "**")
                {
                    _value = Services.Settings.Settings.DeserializeSettingsObject(valueString);
                }
                else if (value is string)
                {
                    Type settingType = ApplicationBaseX.Instance().Settings.GetSettingType(KeyName);
                    if (settingType != null)
                    {
                        SettingsValueTypeAttribute sttype = (SettingsValueTypeAttribute)settingType.GetCustomAttribute(typeof(SettingsValueTypeAttribute));
                        if (sttype != null)
                        {
                            try
                            {
                                // Example: with an int value type, "42" becomes 42, while "abc"
                                // throws and the catch substitutes the class's default value.
                                _value = Convert.ChangeType(value, sttype.Value);
                            }
                            catch (Exception)
                            {
                                _value = ((SettingsDefaultValueAttribute)settingType.GetCustomAttribute(typeof(SettingsDefaultValueAttribute))).Value;
                                log.Info("Cannot set value '" + value + "' for setting '" + KeyName +
                                         "'. Using default value '" + _value + "' for setting");
                            }
                        }
                    }
                }
            }
        }

        public object UIValue
        {
            get 
            {
                // check if value is empty, return default setting value (e.g. URL with empty string = corporate identity url)
                if ((_value is string s) && (string.IsNullOrWhiteSpace(s)))
                {
                    // Only null, empty or whitespace strings trigger the lookup. When no default
                    // exists, the blank string itself is returned, and non-string values,
                    // including null, pass straight through.
                    var settingsDefaultValue = Services.Settings.Settings.GetDefaultValue(KeyName);
                    if (settingsDefaultValue != null)
                    {
                        return settingsDefaultValue;
                    }
                }
                return _value;
            }
            set
            {
                // Unlike Value, this writes the field directly with no string parsing before
                // notifying and persisting. Save is async void, so the setter returns before any
                // awaited server call completes.
                _value = value;
                OnPropertyChanged("UIValue");
                Save();
            }
        }

        public StoreTargetType StoreTarget { get; set; }

        public Setting(string key)
        {
            KeyName = key;
            AttachStoreTargetType(key);
        }

        /// <summary>
        /// KeyName must be set before Value, because the Value setter looks up the setting type by
        /// KeyName.
        /// </summary>
        public Setting(string key, object value)
        {
            KeyName = key;
            Value = value;
            ClientOnly = false;
            Empty = false;
            KeyId = 0;
            Readonly = false;
            ProvisionLevel = ProvisionLevelType.User;
            AttachStoreTargetType(key);
        }

        private void AttachStoreTargetType(string key)
        {
            // Before the settings service exists, settings default to the registry. A registered
            // key takes its target from its class attribute, and an unknown key goes to the local
            // database.
            if (ApplicationBaseX.Instance().Settings == null)
            {
                // not yet fully initialized
                StoreTarget = StoreTargetType.Registry;
                return;
            }
            Type settingType = ApplicationBaseX.Instance().Settings.GetSettingType(key);
            if (settingType != null)
            {
                SettingsStoreTargetAttribute sttype =
                    (SettingsStoreTargetAttribute)
                        settingType.GetCustomAttribute(typeof(SettingsStoreTargetAttribute));
                StoreTarget = sttype.Value;
            }
            else
            {
                StoreTarget = StoreTargetType.DatabaseLocal;
            }
        }

        public async void Save()
        {
            try
            {
                // Each branch serializes only values its store cannot hold natively; supported
                // types are written as they are.
                object serializedValue = _value;

                if (StoreTarget == StoreTargetType.DatabaseLocal)
                {
                    // The local-database branch serializes with the third argument true and then
                    // writes through SettingsController.
                    if (!Services.Settings.Settings.IsStoreSupportedDataType(_value))
                    {
                        serializedValue = Services.Settings.Settings.SerializeSettingsObject(StoreTarget, _value, true);
                    }
                    SettingsController.SaveSetting(KeyName, serializedValue);
                }
                else if (StoreTarget == StoreTargetType.DatabaseServer)
                {
                    if (!Services.Settings.Settings.IsStoreSupportedDataType(_value))
                    {
                        serializedValue = Services.Settings.Settings.SerializeSettingsObject(StoreTarget, _value, false);
                    }
                    // The server receives a fresh Setting built from the unserialized value, which
                    // runs the Value parsing again. When the REST call returns no task, the
                    // null-coalesce awaits an already completed one.
                    var settings = new System.Collections.Generic.List<Setting>() { new Setting(KeyName, _value) };
                    await (Services.Rest.RESTWebservice.Instance().SetProvisionedSettingsAsync(settings, null, ApplicationBaseX.Instance().ApplicationShutdowncancellationToken, false) ?? System.Threading.Tasks.Task.CompletedTask);
                    // After the server update the value is serialized again, this time with true,
                    // and also written to the local database.
                    if (!Services.Settings.Settings.IsStoreSupportedDataType(_value))
                    {
                        serializedValue = Services.Settings.Settings.SerializeSettingsObject(StoreTarget, _value, true);
                    }
                    SettingsController.SaveSetting(KeyName, serializedValue);
                }
                else if (StoreTarget == StoreTargetType.Registry)
                {
                    if (!Services.Settings.Settings.IsStoreSupportedDataType(_value))
                    {
                        serializedValue = Services.Settings.Settings.SerializeSettingsObject(StoreTarget, _value, false);
                    }
                    // The value is written under the client registry path, with KeyName as the
                    // value name.
                    RegistryUtils.SetRegistryValue(Utilities.Constants.RegistryPathClient, KeyName, serializedValue);
                }
            }
            catch (Exception e)
            {
                // Failures in any branch are only logged; callers get no result because the method
                // returns void.
                log.Error("Unable to save setting: " + KeyName, e);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string propertyName)
        {
            // Raised synchronously on the caller's thread, with no dispatcher involved.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
