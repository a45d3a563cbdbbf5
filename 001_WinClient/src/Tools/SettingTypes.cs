namespace WinClient.Tools
{
    /// <summary>
    /// The settings view's page and category button states.
    /// </summary>
    public static class SettingTypes
    {
        /// <summary>
        /// The pages of the settings view, in the order of its category buttons, then the sub-pages
        /// opened from them.
        /// </summary>
        public enum SettingPageType
        {
            Common,
            Devices,
            Messaging,
            Notification,
            Telephony,
            CallCenter,
            Redirections,
            Network,
            Contacts,
            HotKeys,
            AppsAndDevices,
            Connectors,
            Datev,
            Info,
            Audio,
            AudioProfileEdit,
            CallRecordingSettings,
            CallbackSettings,
            ConnectorProperties,
            ConnectorSelection,
            ContactSourceProperties,
            ContactSourceSelection,
            ContactViewer,
            KuandoBusylightSettings,
            OutlookAppointmentsPreview,
            OutlookCalendarSettings,
            RedirectionProfileEdit,
            TapiSettings
        }

        /// <summary>
        /// Marks the category button of the page shown.
        /// </summary>
        public enum SettingRubrikStateType
        {
            Inactive,
            Active
        }
    }
}
