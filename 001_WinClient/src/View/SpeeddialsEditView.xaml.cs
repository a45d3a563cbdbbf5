/*
 * Hosts a WebView2 page that edits the speed dial key layout and connects it to the native buttons
 * and callbacks. The constructor starts WebView2 setup with a user data folder used only by this
 * view, then subscribes to page messages and navigation events. LoadView stores the saved and
 * cancelled callbacks and points the view at a URL built from server, participant, language and
 * layout values. After each navigation the current access token is pushed into the page. Save asks
 * the page to save, and the page reports back with a "saved" message, which runs the saved
 * callback and ends edit mode on the PhoneViewModel held in Tag.
 */
using Microsoft.Web.WebView2.Core;
using Newtonsoft.Json;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Services.Settings;
using QUAROZO.Domain.Utilities;
using QUAROZO.Language;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using WinClient.Model.Phone;
using WinClient.ViewModel;

namespace WinClient.View
{
    public partial class SpeeddialsEditView : UserControl
    {
        /// <summary>
        /// Shape of the JSON events the page posts. A missing "type" makes deserialization throw,
        /// and that exception is caught and logged in OnWebMessageReceived.
        /// </summary>
        public class SpeeddialsEditEvent
        {
            [JsonProperty("type", Required = Required.Always)]
            public string? Type { get; set; }
            [JsonProperty("detail", Required = Required.AllowNull)]
            public SpeeddialsEditEventDetail? Detail { get; set; }
        }

        public class SpeeddialsEditEventDetail
        {
            [JsonProperty("message", Required = Required.DisallowNull)]
            public string Message { get; set; }
        }

        private static readonly LoggerService log = LoggerService.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private static readonly string _componentPath = "/webcomponents/speeddialkeyedit/index.html";

        private readonly ApplicationBaseX _applicationBase;
        private WinClient.ViewModel.SpeeddialsEditViewModel ViewModel { get; set; }
        private Action? _savedCallback;
        private Action? _cancelledCallback;

        public SpeeddialsEditView()
        {
            _applicationBase = ApplicationBaseX.Instance();
            ViewModel = new WinClient.ViewModel.SpeeddialsEditViewModel();
            DataContext = ViewModel;

            InitializeComponent();
            // Not awaited: the constructor returns before WebView2 is ready, and the message and
            // navigation handlers are attached only once setup finishes.
            InitializeWebViewAsync();
        }

        private async void InitializeWebViewAsync()
        {
            var env = await CoreWebView2Environment.CreateAsync(null, Constants.AppDataLocalPath + @"WebView2\SpeeddialsEditView", null);
            await SpeeddialsView.EnsureCoreWebView2Async(env);
            SpeeddialsView.WebMessageReceived += OnWebMessageReceived;
            SpeeddialsView.NavigationCompleted += OnNavigationCompleted;
        }

        private void OnNavigationCompleted(object? sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            // Runs after every navigation, including reloads, so each page load gets a token. An
            // empty string is sent when there is no login profile.
            SetAccessToken(LoginProfile.GetCurrentLoginProfile()?.AccessToken ?? string.Empty);
        }

        private void OnWebMessageReceived(object? sender, CoreWebView2WebMessageReceivedEventArgs e)
        {
            try
            {
                // WebMessageAsJson is the JSON form of the posted message. When the page posts a
                // string, it arrives as a quoted, escaped literal. Removing every backslash and
                // then the first and last character turns "{\"type\":\"saved\"}" into
                // {"type":"saved"}.
                string messageValue = e.WebMessageAsJson.Replace(@"\", "").Remove(0, 1);
                SpeeddialsEditEvent? speeddialsEditEvent = JsonConvert.DeserializeObject<SpeeddialsEditEvent>(messageValue.Remove(messageValue.Length - 1, 1));
                if (speeddialsEditEvent is not null)
                {
                    // Event types not listed here, and "initialized", are ignored.
                    switch (speeddialsEditEvent.Type)
                    {
                        case "initialized": break;
                        case "log":
                            if (speeddialsEditEvent.Detail is not null)
                                log.Info("SpeeddialsEditWebViewMessage: " + speeddialsEditEvent.Detail.Message);
                            break;
                        case "error":
                            if (speeddialsEditEvent.Detail is not null)
                                log.Error("SpeeddialsEditWebViewMessage: " + speeddialsEditEvent.Detail.Message);
                            break;
                        case "saved":
                            {
                                log.Debug("Speeddials saved");
                                if (_savedCallback is not null)
                                {
                                    _savedCallback();
                                    // The callback is cleared after it runs, so a repeated "saved"
                                    // message does not call it a second time.
                                    _savedCallback = null;
                                }
                                ((WinClient.ViewModel.PhoneViewModel)Tag).IsEditingSpeeddials = false;
                            }
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("", ex);
            }
        }

        private void SetAccessToken(string token)
        {
            try
            {
                // SerializeObject produces a quoted JavaScript string literal with the token's
                // special characters escaped. For example, abc becomes "abc".
                _ = SpeeddialsView.ExecuteScriptAsync($"window.SpeedDialKeyEditMethods.setAccessToken({JsonConvert.SerializeObject(token)})");
            }
            catch (Exception ex)
            {
                log.Error("Unable setting AccessToken: ", ex);
            }
        }

        /// <summary>
        /// Calls the cancel callback once and leaves edit mode without asking the page to save.
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            if (_cancelledCallback is not null)
            {
                _cancelledCallback();
                _cancelledCallback = null;
            }
            ((WinClient.ViewModel.PhoneViewModel)Tag).IsEditingSpeeddials = false;
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only starts the save. The result comes back as a "saved" web message, and the
                // callback and edit mode are handled in OnWebMessageReceived.
                _ = SpeeddialsView.CoreWebView2.ExecuteScriptAsync($"window.SpeedDialKeyEditMethods.save()");
            }
            catch (Exception ex)
            {
                log.Error("Unable to save Speedials: ", ex);
            }
        }

        public void LoadView(int rowColumnCount, SpeeddialsOrientationType orientation, Action savedCallback, Action cancelledCallback)
        {
            _savedCallback = savedCallback;
            _cancelledCallback = cancelledCallback;
            string ori = (orientation == SpeeddialsOrientationType.Vertical) ? "vertical" : "horizontal";
            string source = $"""
							{_applicationBase.MyServer}{_componentPath}
							?customerId={_applicationBase.ParticipantInfo.CustomerId}
							&sipId={_applicationBase.ParticipantInfo.MainSipId}
							&target=APP
							&locale={Localization.IETF_From3LetterAcronym(_applicationBase.Settings.GetStringValue(typeof(SettingLanguage)) ?? "deu")}
							&keysDirection={ori}
							&numberOfKeysInDirection={Convert.ToString(rowColumnCount)}
							&canChangeNumberOfKeysInDirection=false
							&canChangeKeysDirection=false
							&colorScheme=dark
							&eventHandlerFn=window.chrome.webview.postMessage
							&v={Convert.ToString(DateTime.Now.Ticks)}
						""".Replace("\t", "").Replace("\r\n", "").Replace(" ", "")
                .Replace("http://", "https://");
            // Setting Source starts navigation, and OnNavigationCompleted then sends the access
            // token to the newly loaded page.
            SpeeddialsView.Source = new Uri(source);
        }
    }
}
