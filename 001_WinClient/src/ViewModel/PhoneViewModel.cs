/*
 * Keeps the phone panel's speeddial grid and its list of live calls in step with the telephony
 * layer, for WPF binding. CreateAsync builds the model, wires it to the application's speeddial,
 * call-state and conference events, and starts loading the speeddials. FillKurzwahlenAsync loads
 * the speeddials on a worker thread. It holds a static semaphore while doing so, and it writes the
 * bound collection only through the dispatcher. Call-state events go through UpdateUI, which adds,
 * updates or removes CallControlItems on the UI thread, raises notifications and starts contact
 * reverse lookups. Dispose detaches the same three handlers that InitializeAsync attaches.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using WinClient.Model;
using WinClient.Model.Notifier;
using WinClient.Model.Phone;
using QUAROZO.Domain.Models.CallCenter;
using QUAROZO.Domain.Models.Contacts;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Models.Phone;
using QUAROZO.Domain.Services.CallCenter;
using QUAROZO.Domain.Services.Contacts;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Services.Phone;
using QUAROZO.Domain.Services.Settings;
using QUAROZO.Domain.Services.Speeddials;
using QUAROZO.Domain.Utilities;
using QUAROZO.Language;

namespace WinClient.ViewModel
{
    /// <summary>
    /// Functional Area: Phonepad and speeddials to receive, make and transfer calls
    /// </summary>
    public class PhoneViewModel : INotifyPropertyChanged, IDisposable
    {
        #region static declarations

        private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod()!.DeclaringType!);

        /// <summary>
        /// Static, so it is shared by every PhoneViewModel in the process. It lets only one
        /// FillKurzwahlenAsync clear and refill a speeddial collection at a time, even when several
        /// reloads overlap.
        /// </summary>
        private static SemaphoreSlim s_mutex = new SemaphoreSlim(1, 1);

        #endregion

        /// <summary>
        /// Backing stores for the two bound CollectionViews. They are only modified on the
        /// dispatcher thread, because views obtained from CollectionViewSource.GetDefaultView do
        /// not accept changes from other threads.
        /// </summary>
        private ObservableCollection<Kurzwahl> _kurzwahlenRaw = new ObservableCollection<Kurzwahl>();
        private ObservableCollection<CallControlItem> _callControlItemsRaw = new ObservableCollection<CallControlItem>();

        private ApplicationBase _applicationBaseUI;  // access MainWindow, properties and services
        private ApplicationBaseX _applicationBase;             // logic methods

        /// <summary>
        /// Speeddial tile size and spacing as last reported by RefreshSpeeddialRepresentation. They
        /// stay 0 until that call, so the panel size and spacing derived from them are 0 until
        /// then.
        /// </summary>
        private double _speeddialWidth;
        private double _speeddialHeight;
        private double _speeddialHorizontalSpacing;
        private double _speeddialVerticalSpacing;

        /// <summary>
        /// Views over the raw collections. They are null until InitializeAsync runs, and the
        /// Kurzwahlen and CallControlItems getters return them as they are.
        /// </summary>
        private CollectionView _kurzwahlen;
        private CollectionView _callControlItems;
        private bool _isEditingSpeeddials;

        private ScrollBarVisibility _verticalScrollBarVisibility;
        private ScrollBarVisibility _horizontalScrollBarVisibility;
        private System.Windows.Controls.Orientation _speedialsPanelOrientation;

        /// <summary>
        /// Get the <see cref="Kurzwahl"/>s
        /// </summary>
        public CollectionView Kurzwahlen
        {
            get
            {
                return _kurzwahlen;
            }
        }

        /// <summary>
        /// Get the <see cref="CallControlItem"/>s
        /// </summary>
        public CollectionView CallControlItems
        {
            get
            {
                return _callControlItems;
            }
        }

        #region initialization

        /// <summary>
        /// create PhoneViewModel
        /// </summary>
        /// <param name="applicationBase"></param>
        public static Task<PhoneViewModel> CreateAsync(ApplicationBase applicationBase)
        {
            // The model is only usable after InitializeAsync has set the application references
            // and the views, so callers should obtain it through this factory and await it.
            PhoneViewModel model = new PhoneViewModel();
            return model.InitializeAsync(applicationBase);
        }

        /// <summary>
        /// asynchronous initialization
        /// </summary>
        /// <param name="applicationBase"></param>
        private async Task<PhoneViewModel> InitializeAsync(ApplicationBase applicationBase)
        {
            _applicationBaseUI = applicationBase;
            // From here on the model uses _applicationBase for events, settings, telephony and the
            // speeddial handler, while _applicationBaseUI is only used for the GlobalViewModel.
            _applicationBase = ApplicationBaseX.Instance();

            //Collection view for the speeddials
            _kurzwahlen = CollectionViewSource.GetDefaultView(_kurzwahlenRaw) as CollectionView;

            // get speeddials and register for change notification
            _applicationBase.EVENTS.OnSpeeddialsChanged += OnSpeeddialsChanged;

            // register for call state change notification
            _applicationBase.EVENTS.CallStateChanged += OnCallStateChanged;

            // register for conference status update notifications
            _applicationBase.EVENTS.ConferenceStatusUpdate += OnConferenceStatusUpdate;

            // load and prepare speeddial items when RESTVersion is available
            FillKurzwahlenAsync(_applicationBase.ApplicationShutdowncancellationToken);

            //Collection view for active calls
            _callControlItems = CollectionViewSource.GetDefaultView(_callControlItemsRaw) as CollectionView;
            // Higher CallIds are listed first. The CallId property of each CallControlItem must
            // exist under exactly this name, because the sort resolves it by its string name.
            _callControlItems.SortDescriptions.Add(new SortDescription("CallId", ListSortDirection.Descending));

            // Sets the orientation and scrollbar fields from settings before the view first binds.
            // The panel width and height still depend on the tile sizes passed later.
            CalculateSpeeddialsPanelOrientation();

            return this;
        }

        /// <summary>
        /// Unregister events
        /// </summary>
        public void Dispose()
        {
            // unregister events
            _applicationBase.EVENTS.OnSpeeddialsChanged -= OnSpeeddialsChanged;

            // These removals must match the handlers added in InitializeAsync. Calling Dispose
            // before initialization would dereference a null _applicationBase.
            _applicationBase.EVENTS.CallStateChanged -= OnCallStateChanged;

            _applicationBase.EVENTS.ConferenceStatusUpdate -= OnConferenceStatusUpdate;
        }

        /// <summary>
        /// Speeddial change event handler
        /// </summary>
        private void OnSpeeddialsChanged(object sender, EventArgs e)
        {
            // A change notification always reloads with reload left false, and each reload queues
            // on the shared semaphore behind any fill already running.
            FillKurzwahlenAsync(_applicationBase.ApplicationShutdowncancellationToken);
        }
        /// <summary>
        /// Call state changed event handler
        /// </summary>
        private void OnCallStateChanged(QUAROZO.Domain.Models.Others.AppEvents.CallStateChangedEventArgs e)
        {
            // Forwards straight to UpdateUI, which marshals to the dispatcher itself, so this
            // handler may be raised from any thread.
            UpdateUI(e.Call, e.State);
        }

        /// <summary>
        /// Conference event handler
        /// </summary>
        private void OnConferenceStatusUpdate()
        {
            UpdateConferenceStatus();
        }

        /// <summary>
        /// get speeddials from SpeeddialHandler and fill the speeddial collection
        /// </summary>
        /// <param name="reload">reload</param>
        public async Task FillKurzwahlenAsync(CancellationToken cancellationToken, bool reload = false)
        {
            // The whole load runs on a thread-pool thread, so the blocking wait below does not
            // freeze the UI.
            await Task.Run(async () =>
            {
                // This wait sits outside the try. A cancellation while waiting throws before the
                // semaphore is held, so the finally block never releases a slot it did not take.
                await s_mutex.WaitAsync(cancellationToken);

                try
                {
                    // Blocks the worker until the speeddial handler signals that its data has been
                    // loaded. It is not bounded by the cancellation token.
                    SpeeddialHandler.SpeeddialsLoadedWaitHandle.WaitOne();
                    List<Kurzwahl> speeddials = await _applicationBase.SpeeddialHandler.GetSpeeddialsAsync(withPlaceholders: true, reload: reload);

                    // A null result leaves the current collection untouched, so the previous
                    // speeddials stay visible.
                    if (speeddials != null)
                    {
                        // Invoke is synchronous, so the collection is fully rebuilt before the
                        // semaphore is released in finally.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            // fill the speeddial collection
                            _kurzwahlenRaw.Clear();
                            foreach (Kurzwahl speeddial in speeddials)
                            {
                                // On cancellation the loop stops mid-way and keeps the items
                                // already added, so the list can be left partial during shutdown.
                                if (cancellationToken.IsCancellationRequested)
                                {
                                    return;
                                }

                                _kurzwahlenRaw.Add(speeddial);
                            }
                        });
                    }
                }
                finally
                {
                    s_mutex.Release();
                }
            });

            // Runs after the semaphore has been released, on the UI thread. Only for REST API
            // versions below 230 does this view add its own trailing blank speeddial and apply the
            // Id sort.
            if ((_applicationBase.RESTVersion.ApiVersion < 230))
            {
                Application.Current.Dispatcher.Invoke(() => AddPlaceholderAtEnd());
            }
        }

        #endregion initialization

        #region speeddial properties

        /// <summary>
        /// Update the speeddial dimensions from the <see cref="MainView"/>
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="horizontalSpacing"></param>
        /// <param name="verticalSpacing"></param>
        public void RefreshSpeeddialRepresentation(int width, int height, int horizontalSpacing, int verticalSpacing)
        {
            // The int arguments are widened to double, so the width and height formulas divide
            // without integer truncation.
            _speeddialWidth = width;
            _speeddialHeight = height;
            _speeddialHorizontalSpacing = horizontalSpacing;
            _speeddialVerticalSpacing = verticalSpacing;

            CalculateSpeeddialsPanelOrientation();

            // The names must match the property names exactly, or bindings will not pick up the
            // change. The panel width and height are recomputed on read, so raising them is
            // enough.
            OnPropertyChanged("VerticalScrollBarVisibility");
            OnPropertyChanged("HorizontalScrollBarVisibility");
            OnPropertyChanged("SpeedialsPanelOrientation");
            OnPropertyChanged("SpeedialsPanelHeight");
            OnPropertyChanged("SpeedialsPanelWidth");
        }

        private void CalculateSpeeddialsPanelOrientation()
        {
            // Missing settings fall back to 0, which means horizontal orientation with no fixed
            // count.
            int speeddialOrientation = _applicationBase.Settings.GetIntValue(typeof(SettingSpeeddialsOrientation)) ?? 0;
            int inOrientationCount = _applicationBase.Settings.GetIntValue(typeof(SettingSpeeddialsInOrientationCount)) ?? 0;

            // Any value other than 0 selects vertical, not just 1.
            if (speeddialOrientation == 0)  // 0 = Horizontal, 1 = Vertical
            {
                _speedialsPanelOrientation = System.Windows.Controls.Orientation.Horizontal;
                _verticalScrollBarVisibility = ScrollBarVisibility.Disabled;
                // With a fixed count the panel size is computed and scrolling along the flow axis
                // is switched off. With a count of 0, scrolling is left to Auto. The cross axis is
                // always disabled.
                _horizontalScrollBarVisibility = inOrientationCount > 0 ? ScrollBarVisibility.Disabled : ScrollBarVisibility.Auto;
            }
            else
            {
                _speedialsPanelOrientation = System.Windows.Controls.Orientation.Vertical;
                _verticalScrollBarVisibility = inOrientationCount > 0 ? ScrollBarVisibility.Disabled : ScrollBarVisibility.Auto;
                _horizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
            }
        }

        private double CalculateSpeedialsPanelWidth()
        {
            // The setting is read again on every call, so a changed count takes effect on the next
            // property read even without a new orientation calculation.
            int inOrientationCount = _applicationBase.Settings.GetIntValue(typeof(SettingSpeeddialsInOrientationCount)) ?? 0;

            if (_speedialsPanelOrientation == System.Windows.Controls.Orientation.Horizontal && inOrientationCount > 0)
            {
                double singleElementWidth = _speeddialWidth + _speeddialHorizontalSpacing;

                // One tile step is the tile width plus spacing, and half a step is added as slack.
                // For example, width 100, spacing 10 and count 4 give 4 × 110 + 55 = 495.
                return (inOrientationCount * singleElementWidth) + (singleElementWidth / 2);
            }

            // NaN leaves the panel's size on automatic in WPF, which is used whenever there is no
            // fixed count or the panel flows the other way.
            return double.NaN;
        }

        private double CalculateSpeedialsPanelHeight()
        {
            int inOrientationCount = _applicationBase.Settings.GetIntValue(typeof(SettingSpeeddialsInOrientationCount)) ?? 0;

            if (_speedialsPanelOrientation == System.Windows.Controls.Orientation.Vertical && inOrientationCount > 0)
            {
                double singleElementHeight = _speeddialHeight + _speeddialVerticalSpacing;

                // The same formula as the width, applied vertically. For example, height 60,
                // spacing 8 and count 3 give 3 × 68 + 34 = 238.
                return (inOrientationCount * singleElementHeight) + (singleElementHeight / 2);
            }

            return double.NaN;
        }

        /// <summary>
        /// Add ability to add a new speeddial with a blank element, sets its id to the highest id in place
        /// </summary>
        public void AddPlaceholderAtEnd()
        {
            // existsAlready is overwritten for each item, so after the loop it reflects only the
            // last item in the collection's own order. An empty collection gives false and maxId
            // 0.
            bool existsAlready = false;
            int maxId = 0;

            foreach (var item in _kurzwahlenRaw)
            {
                if (item.Id > maxId)
                {
                    maxId = item.Id;
                }
                existsAlready = item.Platzhalter;
            }

            if (!existsAlready)
            {
                // The new placeholder takes the highest id plus one, for example 7 when the ids
                // are 1, 2 and 6. The ascending Id sort below then shows it last.
                Kurzwahl kurzwahl = new()
                {
                    Platzhalter = true,
                    Id = maxId + 1
                };

                // Must run on the dispatcher thread, as FillKurzwahlenAsync ensures, because the
                // collection is bound.
                _kurzwahlenRaw.Add(kurzwahl);
            }

            SetKurzwahlenViewSort();
        }

        public void RefreshKurzwahlenView()
        {
            // Refresh re-applies the current sort descriptions to the view. The property
            // notification then makes bindings re-read Kurzwahlen.
            _kurzwahlen.Refresh();
            OnPropertyChanged("Kurzwahlen");
        }

        private void SetKurzwahlenViewSort()
        {
            if (_kurzwahlen != null)
            {
                // Clearing first prevents a second Id sort description from being stacked on each
                // call.
                _kurzwahlen.SortDescriptions.Clear();
                _kurzwahlen.SortDescriptions.Add(new SortDescription("Id", ListSortDirection.Ascending));
                RefreshKurzwahlenView();
            }
        }

        /// <summary>
        /// Callback method after reverse lookup of a phone number
        /// </summary>
        /// <param name="userData">the call to display or null for reload</param>
        /// <param name="contacts">the list of contacts or null</param>
        public void DisplayNumberReverseLookupCallback(object? userData, List<ContactNextGeneration>? contacts)
        {
            // A null userData does nothing here. Any non-null value must be a Call, or the cast
            // throws InvalidCastException.
            if (userData != null)
            {
                Call call = (Call)userData;

                // The call may already have ended and been removed before the background lookup
                // finished. In that case no item is found and the result is dropped.
                CallControlItem? callControlItem = GetCallItem(call.Id);

                if (callControlItem != null)
                {
                    // The name is taken from the Call object passed back as userData, and the
                    // matching contacts are handed to the item as they are, which may be null.
                    callControlItem.Name = call.Name;

                    callControlItem.SetContacts(contacts);
                }
            }
        }

        #endregion speeddial properties

        #region speeddial editing

        public bool IsEditingSpeeddials
        {
            get
            {
                return _isEditingSpeeddials;
            }
            set
            {
                // Raises the notification on every assignment, even when the value is unchanged.
                _isEditingSpeeddials = value;
                OnPropertyChanged("IsEditingSpeeddials");
            }
        }

        #endregion speeddial editing

        #region call and phone functions

        /// <summary>
        /// Add a call to the view, return its CallControlItem, if it already exists return the existing one
        /// </summary>
        /// <param name="call"></param>
        /// <returns></returns>
        public CallControlItem? AddCall(Call? call)
        {
            if (call == null)
            {
                return null;
            }

            // Calls are keyed by CallId. A second PreAlerting or Ringing for the same call returns
            // the existing item, so no duplicate entry or notification is created.
            var callControlItem = _callControlItemsRaw.FirstOrDefault(s => s.CallId == call.Id);

            if (callControlItem != null)
            {
                return callControlItem;
            }

            // A CTI target, when present and not blank, is shown instead of the dialled number.
            // UpdateUI's Updating branch and the reverse lookup use the same preference.
            string displayNumber = (!string.IsNullOrWhiteSpace(call.CtiTarget) ? call.CtiTarget : call.Number);
            // CallState is copied once here. UpdateUI overwrites it again from call.CallState
            // after each state change.
            callControlItem = new CallControlItem()
            {
                Call = call,
                CallState = call.CallState,
                Name = call.Name,
                DisplayNumber = displayNumber,
                RemotePartyName = call.Name,
                RedirectName = call.RedirectName,
                RedirectNumber = call.RedirectNumber,
                RemotePartyNumber = (call.Name != call.Number) ? call.Number : string.Empty
            };

            // Added directly to the raw collection, so AddCall must be called on the dispatcher
            // thread, as UpdateUI does.
            _callControlItemsRaw.Add(callControlItem);

            // show call notification window if not prevented via settings
            bool? preventCallNotificationWindow = _applicationBase.Settings.GetBoolValue(typeof(SettingPreventCallNotificationWindow));
            // Only an explicit true suppresses the popup. A missing setting (null) or false still
            // shows it.
            if (preventCallNotificationWindow != true)
            {
                Notification.Notify(new CallNotificationRequestInfo()
                {
                    ClickHandler = OnNotificationClick,
                    CallControlItem = callControlItem,
                });
            }

            return callControlItem;
        }

        /// <summary>
        /// async void, so an exception thrown after the await in the Callback case cannot be caught
        /// by the caller.
        /// </summary>
        public async void OnNotificationClick(NotificationResponseInfo info)
        {
            // Checked before the type switch, so this action is handled for any response type.
            // Removing the notifier type closes any rework popups that are still open.
            if (info.Action == NotificationResponseInfo.ResonseActions.StopCallCenterAutoRework)
            {
                Notification.RemoveType(typeof(CallCenterAutoReworkNotifierItem));

                if (_applicationBase.IsCallCenterAgent)
                {
                    // set agent status
                    CallCenter.SetQueueStatusAsync(0, CallCenterAgentStatusType.Active, _applicationBase.ApplicationShutdowncancellationToken);
                }
            }

            if (info is CallNotificationResponseInfo callNotificationResponseInfo)
            {
                switch (callNotificationResponseInfo.Action)
                {
                    case NotificationResponseInfo.ResonseActions.Record:
                        // enable/disable call recording
                        callNotificationResponseInfo.CallControlItem.IsRecording = _applicationBase.Telephony!.ToggleRecordCall(callNotificationResponseInfo.CallControlItem.CallId);
                        break;
                    case NotificationResponseInfo.ResonseActions.PhoneOn:
                        _applicationBase.Telephony?.PhoneOn(callNotificationResponseInfo.CallControlItem.CallId);
                        break;
                    case NotificationResponseInfo.ResonseActions.PhoneOff:
                        _applicationBase.Telephony?.PhoneOff(callNotificationResponseInfo.CallControlItem.CallId);
                        break;
                    case NotificationResponseInfo.ResonseActions.Hold:
                        _applicationBase.Telephony?.ToggleHoldCall(callNotificationResponseInfo.CallControlItem.CallId);
                        break;
                    case NotificationResponseInfo.ResonseActions.Transfer:
                        // The transfer target is whatever text is currently in the global display
                        // field.
                        _applicationBase.Telephony?.Transfer(callNotificationResponseInfo.CallControlItem.CallId, _applicationBaseUI.GlobalViewModel.DisplayText);
                        break;
                    case NotificationResponseInfo.ResonseActions.Callback:
                        CallControlItem callControlItem = callNotificationResponseInfo.CallControlItem;
                        // CallTimerTime must be a TimeSpan for this subtraction to yield a
                        // DateTime, so the result is the time the timer started. For example, at
                        // 14:30:00 with a 00:05:00 timer the message gets 14:25:00.
                        DateTime callTimerDuration = DateTime.Now - callControlItem.CallTimerTime;
                        // A blank Name falls back to RemotePartyName for the callback message.
                        await CallbackMessage.SendCallbackMessageAsync(_applicationBase, _applicationBaseUI, string.IsNullOrWhiteSpace(callControlItem.Name) ? callControlItem.RemotePartyName : callControlItem.Name, callControlItem.RemotePartyNumber, callTimerDuration.ToString("dd.MM.yyyy HH:mm:ss"), callControlItem.Company, callControlItem.City, callControlItem.Email);
                        break;
                }
            }
            else if (info is ConferenceNotificationResponseInfo conferenceNotificationResponseInfo)
            {
                switch (conferenceNotificationResponseInfo.Action)
                {
                    case NotificationResponseInfo.ResonseActions.PhoneOffConference:
                    case NotificationResponseInfo.ResonseActions.HoldConference:
                        // Both conference actions toggle hold with -1 instead of a single call's
                        // id.
                        _applicationBase.Telephony?.ToggleHoldCall(-1);
                        break;
                }
            }
        }

        /// <summary>
        /// Remove a Call from the Call collection
        /// </summary>
        /// <param name="callId"></param>
        public void RemoveCall(int callId)
        {
            // Returning right after Remove is required. Continuing the foreach over a collection
            // that was just modified would throw InvalidOperationException. Only the first
            // matching item is removed.
            foreach (CallControlItem callControlItem in _callControlItemsRaw)
            {
                if (callControlItem.CallId == callId)
                {
                    _callControlItemsRaw.Remove(callControlItem);
                    // The popup for the call is removed together with its list entry, keyed by the
                    // same call id.
                    Notification.Remove(callId);
                    return;
                }
            }
        }

        /// <summary>
        /// Get the <see cref="CallControlItem"/> for this callId
        /// </summary>
        /// <param name="callId"></param>
        /// <returns></returns>
        public CallControlItem? GetCallItem(int callId)
        {
            // Returns null when no item has this id. UpdateUI passes -1 for a null call, which
            // normally finds nothing.
            return _callControlItemsRaw.FirstOrDefault(q => q.CallId == callId);
        }

        /// <summary>
        /// return the current call state
        /// </summary>
        public CallStateType CurrentCallState
        {
            get
            {
                // Read straight from telephony on each access. The UI refreshes it through the
                // CurrentCallState notification that UpdateUI raises.
                return _applicationBase.Telephony.CurrentState;
            }
        }

        #endregion call and phone functions

        #region telephony function handling

        /// <summary>
        /// Update UI and handle the call according to a new call state
        /// </summary>
        /// <returns>For new calls the CallControlItem that was created can be returned for own use.</returns>
        public CallControlItem? UpdateUI(Call? call, CallStateType newCallState)
        {
            // Assigned inside the dispatcher delegate. Because Invoke is synchronous, the value is
            // set before the method returns it.
            CallControlItem? callControlItem = null;

            Application.Current.Dispatcher.Invoke(() =>
            {
                switch (newCallState)
                {
                    // Idle stops the call's timer and removes it from the list and its
                    // notification. An unknown or null call makes both steps no-ops.
                    case CallStateType.Idle:
                        // adapt UI: find the call in the collection
                        callControlItem = GetCallItem(call?.Id ?? -1);
                        if (callControlItem != null)
                        {
                            callControlItem.StopCallTimer();
                        }
                        RemoveCall(call?.Id ?? -1);

                        // has a callcenter redirect? must not be a conference call
                        if ((call != null) && !call.IsConference)
                        {
                            // Only calls that ended by being forwarded, and that are not
                            // conferences, can trigger the auto-rework handling.
                            if (call.CallEndReason == Telephony.CallEndReason.CallEndReasonEndedByCallForwarded)
                            {
                                // callcenter agent and the setting is enabled to set the agent state to enabled
                                if (_applicationBase.Settings.GetBoolValue(typeof(SettingCallCenterAutoRework)) == true && _applicationBase.IsCallCenterAgent)
                                {
                                    // set agent status
                                    CallCenter.SetQueueStatusAsync(0, CallCenterAgentStatusType.Active, _applicationBase.ApplicationShutdowncancellationToken);

                                    // remove existing control item if let
                                    Notification.RemoveType(typeof(CallCenterAutoReworkNotifierItem));

                                    // show notification
                                    Notification.Notify(new CallCenterAutoReworkNotificationRequestInfo()
                                    {
                                        ClickHandler = OnNotificationClick,
                                        CallCenterAutoReworkControlItem = new CallCenterAutoReworkControlItem(OnNotificationClick, _applicationBase.Settings.GetIntValue(typeof(SettingCallCenterAutoReworkTime)) ?? 0),
                                    });
                                }
                            }
                        }

                        break;

                    // PreAlerting and Ringing are the only states that create an item. Every other
                    // state only updates an existing item, so it is ignored for a call not yet in
                    // the list.
                    case CallStateType.PreAlerting:
                        // add new created call to the control item list
                        callControlItem = AddCall(call);
                        if (callControlItem != null)
                        {
                            callControlItem.CallInfo = Localization.GetString("Telephony_DisplayInfo_PreAlerting");
                        }

                        break;

                    case CallStateType.Alerting:
                        callControlItem = GetCallItem(call?.Id ?? -1);
                        if (callControlItem != null)
                        {
                            // The null-forgiving call! is safe here only because a null call
                            // yields id -1, and so no item is found.
                            callControlItem.CallInfo = !string.IsNullOrWhiteSpace(call!.CtiTarget) ? Localization.GetString("Telephony_DisplayInfo_CtiCall") : Localization.GetString("Telephony_DisplayInfo_Alerting");
                        }
                        break;

                    case CallStateType.Active:
                        callControlItem = GetCallItem(call?.Id ?? -1);
                        if (callControlItem != null)
                        {
                            callControlItem.CallInfo = Localization.GetString("Telephony_DisplayInfo_Established");
                            // The call timer starts only when the call reaches Active.
                            callControlItem.StartCallTimer();
                        }
                        break;

                    case CallStateType.Congestion:
                        callControlItem = GetCallItem(call?.Id ?? -1);
                        if (callControlItem != null)
                        {
                            callControlItem.CallInfo = Localization.GetString("Telephony_DisplayInfo_Error");
                        }
                        break;

                    case CallStateType.Busy:
                        callControlItem = GetCallItem(call?.Id ?? -1);
                        if (callControlItem != null)
                        {
                            callControlItem.CallInfo = Localization.GetString("Telephony_DisplayInfo_Busy");
                        }
                        break;

                    case CallStateType.Hold:
                        callControlItem = GetCallItem(call?.Id ?? -1);
                        if (callControlItem != null)
                        {
                            callControlItem.CallInfo = Localization.GetString("Telephony_DisplayInfo_Hold");
                        }
                        break;

                    case CallStateType.Ringing:
                        // add new created call to the control item list
                        callControlItem = AddCall(call);
                        if (callControlItem != null)
                        {
                            callControlItem.CallInfo = Localization.GetString("Telephony_DisplayInfo_Ringing");

                            if (!string.IsNullOrWhiteSpace(call?.Number))
                            {
                                // The area name is added only when no name differs from the number
                                // and the number parses as a long. A number already shown under a
                                // contact name gets no area lookup.
                                if ((call?.Number == call?.Name) && long.TryParse(call.Number, out _))
                                {
                                    callControlItem.AdditionalInfo = Utils.GetAreaName(call.Number);
                                }
                            }
                        }

                        break;

                    case CallStateType.TransferRequestTarget:
                        callControlItem = GetCallItem(call?.Id ?? -1);
                        if (callControlItem != null)
                        {
                            callControlItem.CallInfo = Localization.GetString("Telephony_DisplayInfo_TransferRequestTarget");
                        }
                        break;

                    case CallStateType.Updating:
                        callControlItem = GetCallItem(call?.Id ?? -1);
                        if (callControlItem != null)
                        {
                            // Refreshes the number with the CTI preference used in AddCall. The
                            // name is replaced only when a non-empty one arrives, so a known name
                            // is not wiped.
                            callControlItem.DisplayNumber = !string.IsNullOrWhiteSpace(call!.CtiTarget) ? call!.CtiTarget : call.Number;
                            if (!string.IsNullOrEmpty(call.Name))
                            {
                                callControlItem.SetName(call.Name);
                            }
                        }
                        break;

                    case CallStateType.SimulatedCTI:
                        callControlItem = GetCallItem(call?.Id ?? -1);
                        if (callControlItem != null)
                        {
                            callControlItem.CallInfo = Localization.GetString("Telephony_DisplayInfo_CtiCallInProgress");
                        }
                        break;

                    default:
                        break;
                }

                // update main window properties
                OnPropertyChanged("CurrentCallState");
                OnPropertyChanged("TransferPossible");

                // update conference status display
                UpdateConferenceStatus();

                // The item's state comes from the Call object, not from newCallState, so the two
                // can differ if the call changed again in the meantime.
                if (call != null && callControlItem != null)
                {
                    callControlItem.CallState = call.CallState;
                }

                // set focussed
                foreach (var item in _callControlItemsRaw)
                {
                    // Every item is told to re-read Focussed, because a state change on one call
                    // can shift the focus between calls.
                    item.OnPropertyChanged("Focussed");
                }

                Notification.Update();

                // The global active-call flag follows telephony's own call count rather than the
                // number of items in the list.
                _applicationBaseUI!.GlobalViewModel.IsActiveCall = _applicationBase.Telephony.HasCalls();
            });

            // Runs outside the dispatcher block, so the lookup is started from the calling thread.
            // It is only for the states that bring a new or changed number: Alerting, Ringing and
            // Updating.
            if (newCallState == CallStateType.Alerting || newCallState == CallStateType.Ringing || newCallState == CallStateType.Updating)
            {
                // search in all contacts for a reverse lookup
                if (call != null)
                {
                    // The call is passed as user data, so DisplayNumberReverseLookupCallback can
                    // find the matching item when the results arrive.
                    ContactRepository.Instance().FindForNumberInBackground(string.IsNullOrWhiteSpace(call.CtiTarget) ? call.Number : call.CtiTarget, call, DisplayNumberReverseLookupCallback);
                }
            }

            return callControlItem;
        }

        /// <summary>
        /// Update the conference call status display
        /// </summary>
        private void UpdateConferenceStatus()
        {
            // update main window properties
            OnPropertyChanged("IsConferencePossible");
            // Both getters ask telephony directly, so raising the notifications is all that is
            // needed to refresh the buttons.
            OnPropertyChanged("IsConferenceActive");
        }

        /// <summary>
        /// Only call transfer on an established or hold or transfer target call possible
        /// </summary>
        public bool TransferPossible
        {
            get
            {
                // Transfer is possible only while the current call is Active, on Hold or a
                // transfer target.
                return _applicationBase.Telephony.CurrentState == CallStateType.Active
                    || _applicationBase.Telephony.CurrentState == CallStateType.Hold
                    || _applicationBase.Telephony.CurrentState == CallStateType.TransferRequestTarget;
            }
        }

        /// <summary>
        /// Are all conditions for a conference initialize fulfilled
        /// </summary>
        public bool IsConferencePossible
        {
            // Evaluated on every read by the binding, with no cached value.
            get { return _applicationBase.Telephony.IsConferencePossible(); }
        }

        /// <summary>
        /// Is there an active conference call
        /// </summary>
        public bool IsConferenceActive
        {
            get { return _applicationBase.Telephony.IsConferenceActive(); }
        }

        #endregion telephony function handling

        #region properties provided via notification

        public ScrollBarVisibility VerticalScrollBarVisibility
        {
            get
            {
                return _verticalScrollBarVisibility;
            }
            set
            {
                // The setters raise a notification only on a real change.
                // RefreshSpeeddialRepresentation assigns the backing fields directly and then
                // raises the notifications itself.
                if (_verticalScrollBarVisibility != value)
                {
                    _verticalScrollBarVisibility = value;
                    OnPropertyChanged("VerticalScrollBarVisibility");
                }
            }
        }

        public ScrollBarVisibility HorizontalScrollBarVisibility
        {
            get
            {
                return _horizontalScrollBarVisibility;
            }
            set
            {
                if (_horizontalScrollBarVisibility != value)
                {
                    _horizontalScrollBarVisibility = value;
                    OnPropertyChanged("HorizontalScrollBarVisibility");
                }
            }
        }

        public System.Windows.Controls.Orientation SpeedialsPanelOrientation
        {
            get
            {
                return _speedialsPanelOrientation;
            }
            set
            {
                if (_speedialsPanelOrientation != value)
                {
                    _speedialsPanelOrientation = value;
                    OnPropertyChanged("SpeedialsPanelOrientation");
                }
            }
        }

        public double SpeedialsPanelWidth
        {
            get
            {
                // Computed on each read from the current orientation, the stored tile size and the
                // count setting.
                return CalculateSpeedialsPanelWidth();
            }
        }

        public double SpeedialsPanelHeight
        {
            get
            {
                return CalculateSpeedialsPanelHeight();
            }
        }

        public double SpeeddialsWidth
        {
            get
            {
                return _speeddialWidth;
            }
        }

        public double SpeeddialsHeight
        {
            get
            {
                return _speeddialHeight;
            }
        }

        /// <summary>
        /// The speeddials spacing (central value)
        /// </summary>
        public Thickness SpeeddialsSpacing
        {
            get
            {
                // Each tile gets half the spacing on every side, so two neighbours together leave
                // the full gap. For example, spacing 10 becomes 5 + 5 between tiles and 5 at the
                // panel edge.
                return new Thickness(_speeddialHorizontalSpacing / 2, _speeddialVerticalSpacing / 2, _speeddialHorizontalSpacing / 2, _speeddialVerticalSpacing / 2);
            }
        }

        #endregion properties provided via notification

        #region Property handling

        public event PropertyChangedEventHandler? PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            // Does nothing when no binding is subscribed. Callers pass property names as plain
            // strings, so a misspelt name fails silently.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion Property handling
    }
}
