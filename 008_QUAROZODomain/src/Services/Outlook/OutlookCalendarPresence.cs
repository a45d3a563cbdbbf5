/*
 * Drives the user's presence from Outlook calendar appointments. Once activated, it connects
 * through the shared Outlook wrapper and loads the appointments of the calendars listed in the
 * registry. It then picks the first appointment running now that is not skipped as private or
 * free, and sets an away or do-not-disturb state whose message and expiry come from that
 * appointment. Calendar add, change and remove events trigger a reload and recheck, and a
 * five-second timer rechecks once each time the clock minute changes. Loading and checking share
 * the two appointment lists under one lock, and a static semaphore serializes activation and
 * deactivation. Deactivating or disposing clears the lists and resets presence to online.
 */
using OutlookInterop;
using PEPState = QUAROZO.Domain.Models.Messaging.PEPState;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Services.Messaging;
using QUAROZO.Domain.Services.Settings;
using QUAROZO.Domain.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using Timer = System.Timers.Timer;
using ElapsedEventArgs = System.Timers.ElapsedEventArgs;
using ElapsedEventHandler = System.Timers.ElapsedEventHandler;
using QUAROZO.Domain.Services.Outlook;
using QUAROZO.Domain.Models.Messaging;
using Microsoft.Win32;
using QUAROZO.Language;

namespace QUAROZO.Domain.Services.Outlook
{
    public class OutlookCalendarPresence : IDisposable
    {
        private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Registry value name under the Outlook path whose string holds the comma-separated
        /// calendar folder descriptors handed to the wrapper.
        /// </summary>
        public static readonly string REGISTRY_KEY_CALENDAR_FOLDERS = "calendarPresenceFolder";

        /// <summary>
        /// Identifies this class to the wrapper's ConnectOutlook and DisconnectOutlook calls.
        /// </summary>
        public static readonly string OUTLOOK_CONSUMER_ID = "5B88E21A-0C65-4726-AAB8-3059F0E6FC2D";
        private ApplicationBaseX _applicationBase;
        /// <summary>
        /// Static, so every instance shares it and only one activation or deactivation runs at a
        /// time.
        /// </summary>
        private static SemaphoreSlim s_mutexStartStop = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Seeded with the current minute, so timer ticks within the starting minute do not trigger
        /// a check.
        /// </summary>
        private int _oldMinuteValue = DateTime.Now.Minute;
        /// <summary>
        /// Returns the same list that LoadTermine clears and refills under _syncTerminliste, not a
        /// copy.
        /// </summary>
        public List<OutlookAppointment> Appointments { get { return _appointments; } }
        private List<OutlookAppointment> _appointments = new List<OutlookAppointment>();
        public List<OutlookAppointment> AppointmentsFullDay { get { return _appointmentsFullDay; } }
        private List<OutlookAppointment> _appointmentsFullDay = new List<OutlookAppointment>();
        private Timer _frequentlyCheckTermine;
        /// <summary>
        /// Guards both appointment lists for LoadTermine and CheckTermine, which run on event,
        /// timer and activation threads.
        /// </summary>
        private object _syncTerminliste = new object();
        /// <summary>
        /// Set by ActivateCalendarPresenceAsync before connecting, so it stays true even when the
        /// connection fails.
        /// </summary>
        public bool _isActive;
        private bool _showDetails;
        private bool _showDateTime;
        private bool _showEndTime;
        private bool _showPrivate;
        private bool _showFree;
        private string _imText = "";
        private string _privateText = "";
        /// <summary>
        /// Only "dnd" changes the resulting state; CheckTermine maps any other value, including
        /// this default, to away.
        /// </summary>
        private string _imStatus = "away";
        /// <summary>
        /// LoadTermine reloads only while this is true; it is set by connecting and by Outlook
        /// start and quit events.
        /// </summary>
        private bool _isOutlookRunning = false;

        /// <summary>
        /// Subscribes to the wrapper's calendar and lifecycle events; no appointments are loaded
        /// until activation.
        /// </summary>
        public OutlookCalendarPresence()
        {
            _applicationBase = ApplicationBaseX.Instance();
            _applicationBase.OutlookWrapper._events.CalendarItemAdd += OnCalendarItemAdd;
            _applicationBase.OutlookWrapper._events.CalendarItemChange += OnCalendarItemChange;
            _applicationBase.OutlookWrapper._events.CalendarItemRemove += OnCalendarItemRemove;
            _applicationBase.OutlookWrapper._events.OutlookQuit += OnOutlookQuit;
            _applicationBase.OutlookWrapper._events.OutlookStart += OnOutlookStart;
        }

        void OnOutlookQuit()
        {
            _isOutlookRunning = false;
        }
        /// <summary>
        /// The reactivation is not awaited and runs in the background, and it only happens when
        /// Outlook presence is enabled in settings.
        /// </summary>
        void OnOutlookStart()
        {
            _isOutlookRunning = true;

            if (_applicationBase.Settings.GetBoolValue(typeof(SettingEnableOutlookPresence)) == true)
            {
                ReActivateCalendarPresenceAsync();
            }
        }

        /// <summary>
        /// Task.Run keeps the reload off the event thread; the lock inside LoadTermine and
        /// CheckTermine orders it against timer checks.
        /// </summary>
        private void OnCalendarItemRemove()
        {
            Task.Run(() =>
            {
                LoadTermine();
                CheckTermine();
            });
        }

        private void OnCalendarItemChange()
        {
            Task.Run(() =>
            {
                LoadTermine();
                CheckTermine();
            });
        }

        private void OnCalendarItemAdd()
        {
            Task.Run(() =>
            {
                LoadTermine();
                CheckTermine();
            });
        }

        /// <summary>
        /// Unsubscribes first so later wrapper events no longer schedule reloads, then tears down
        /// the same way deactivation does.
        /// </summary>
        public void Dispose()
        {
            _applicationBase.OutlookWrapper._events.CalendarItemAdd -= OnCalendarItemAdd;
            _applicationBase.OutlookWrapper._events.CalendarItemChange -= OnCalendarItemChange;
            _applicationBase.OutlookWrapper._events.CalendarItemRemove -= OnCalendarItemRemove;
            _applicationBase.OutlookWrapper._events.OutlookQuit -= OnOutlookQuit;
            _applicationBase.OutlookWrapper._events.OutlookStart -= OnOutlookStart;
            Cleanup();
        }

        private void Cleanup()
        {
            if (_frequentlyCheckTermine != null)
            {
                // Disabling stops further ticks, and nulling the field lets the next activation
                // create a fresh timer.
                _frequentlyCheckTermine.Enabled = false;
                _frequentlyCheckTermine = null;
            }

            DisconnectOutlook();

            _appointments.Clear();
            _appointmentsFullDay.Clear();
            // Resets presence to online with a zero valid-until timestamp.
            SetState((int)PEPState.ONLINE, "", PresenceStateSourceType.Outlook);
        }

        /// <summary>
        /// Pushes the state both to the presence handler and to the redirection helper;
        /// validUntilTimestamp is milliseconds since the Unix epoch, as CheckTermine computes it.
        /// </summary>
        private void SetState(int state, string message, PresenceStateSourceType source, long validUntilTimestamp)
        {
            PEPStatusHandler.Instance().SetPEPStateAsync(state, message, source, validUntilTimestamp);
            _applicationBase.RedirectionHelper.HandleOutlookTriggeredState(state, validUntilTimestamp);
        }

        private void SetState(int state, string message, PresenceStateSourceType source)
        {
            PEPStatusHandler.Instance().SetPEPStateAsync(state, message, source, 0);
            _applicationBase.RedirectionHelper.HandleOutlookTriggeredState(state, 0);
        }

        /// <summary>
        /// Rechecks the current lists with freshly read settings but does not reload appointments
        /// from Outlook.
        /// </summary>
        public void Update()
        {
            Task.Run(() =>
            {
                CheckTermine();
            });
        }

        /// <summary>
        /// Running off then on through the semaphore tears down and rebuilds the connection, lists
        /// and timer in that order.
        /// </summary>
        public async Task ReActivateCalendarPresenceAsync()
        {
            await ActivateCalendarPresenceAsync(false);
            await ActivateCalendarPresenceAsync(true);
        }

        public async Task ActivateCalendarPresenceAsync(bool activate)
        {
            await Task.Run(async () =>
            {
                // The wait sits before the try, so if shutdown cancels it, the finally does not
                // release a semaphore that was never acquired.
                await s_mutexStartStop.WaitAsync(_applicationBase.ApplicationShutdowncancellationToken);
                try
                {
                    _isActive = activate;

                    if (_isActive == true)
                    {
                        // On failure no listeners, lists or timer are set up; the finally block
                        // still releases the semaphore.
                        if (ConnectOutlook() == false)
                        {
                            // Outlook is not installed or could not be called
                            return;
                        }

                        EstablishEventListeners();
                        LoadTermine();
                        CheckTermine();

                        // The null check keeps a repeated activation from adding a second timer.
                        if (_frequentlyCheckTermine == null)
                        {
                            _frequentlyCheckTermine = new Timer();
                            // With a 5000 ms interval and the per-minute filter in the handler,
                            // checks happen at most once a minute, within about five seconds of
                            // each minute change.
                            _frequentlyCheckTermine.Interval = 5000;
                            _frequentlyCheckTermine.Elapsed += new ElapsedEventHandler(CheckTermineFrequently_TimerEventHandler);
                            _frequentlyCheckTermine.Enabled = true;
                        }
                    }
                    else
                    {
                        Cleanup();
                    }
                }
                finally
                {
                    s_mutexStartStop.Release();
                }
            });
        }

        private bool ConnectOutlook()
        {
            if (_applicationBase.OutlookWrapper.ConnectOutlook(OUTLOOK_CONSUMER_ID))
            {
                _isOutlookRunning = true;
                return true;
            }
            return false;
        }

        private void DisconnectOutlook()
        {
            _applicationBase.OutlookWrapper.DisconnectOutlook(OUTLOOK_CONSUMER_ID);
            _isOutlookRunning = false;
        }

        private void EstablishEventListeners()
        {
            _applicationBase.OutlookWrapper.EstablishCalendarEventListeners();
        }

        /// <summary>
        /// Clears both lists and refills them from the wrapper using the calendar descriptors read
        /// from the registry; while Outlook is not running, the lists are left as they are.
        /// </summary>
        private void LoadTermine()
        {
            log.Debug("LoadTermine");
            lock (_syncTerminliste)
            {
                if (_isOutlookRunning == true)
                {
                    try
                    {
                        _appointments.Clear();
                        _appointmentsFullDay.Clear();

                        StringCollection strAppointmentDescriptor = new StringCollection();

                        // CreateSubKey opens the key or creates it, so a missing key gives an
                        // empty descriptor collection rather than an error.
                        using (RegistryKey rk = Registry.CurrentUser.CreateSubKey(Constants.RegistryPathOutlook))
                        {
                            ReadActiveCalendarsFromRegistry(rk, strAppointmentDescriptor);
                        }

                        _applicationBase.OutlookWrapper.LoadTermine(strAppointmentDescriptor, _appointments, _appointmentsFullDay);
                    }
                    catch (Exception exp)
                    {
                        // Because the lists were cleared first, a failure here leaves them empty
                        // or partly filled until the next successful load.
                        log.Error("Error loading calendar settings from registry", exp);
                    }
                }
            }
            log.DebugEx(3, "<-- LoadTermine");
        }

        /// <summary>
        /// For example, ticks at 10:14:58 and 10:15:03 see the minute change from 14 to 15, so the
        /// second tick checks; later ticks within minute 15 do nothing.
        /// </summary>
        private void CheckTermineFrequently_TimerEventHandler(object sender, EventArgs e)
        {
            int iCurrentMinuteValue = DateTime.Now.Minute;
            if (_oldMinuteValue != iCurrentMinuteValue)
            {
                _oldMinuteValue = iCurrentMinuteValue;
                CheckTermine();
            }
        }

        /// <summary>
        /// Settings are reread on every check, so a changed option takes effect at the next check;
        /// absent values fall back to empty text or false.
        /// </summary>
        private void LoadSettings()
        {
            _imText = _applicationBase.Settings.GetStringValue(typeof(SettingOutlookPresenceIMText)) ?? string.Empty;
            _showDetails = _applicationBase.Settings.GetBoolValue(typeof(SettingOutlookPresenceShowDetails)) ?? false;
            _showDateTime = _applicationBase.Settings.GetBoolValue(typeof(SettingOutlookPresenceShowDateTime)) ?? false;
            _showEndTime = _applicationBase.Settings.GetBoolValue(typeof(SettingOutlookPresenceShowEndTime)) ?? false;
            _imStatus = _applicationBase.Settings.GetStringValue(typeof(SettingOutlookPresenceIMStatus)) ?? string.Empty;
            _showPrivate = _applicationBase.Settings.GetBoolValue(typeof(SettingOutlookPresenceShowPrivate)) ?? false;
            _showFree = _applicationBase.Settings.GetBoolValue(typeof(SettingOutlookPresenceShowFree)) ?? false;
            _privateText = _applicationBase.Settings.GetStringValue(typeof(SettingOutlookPresenceIMTextPrivate)) ?? string.Empty;
        }

        /// <summary>
        /// A time today gives only "HH:mm", for example "14:30", while a time on any other day is
        /// prefixed with its date in day.month.year order.
        /// </summary>
        private string FormatDateTime(DateTime time)
        {
            if (time.Date == DateTime.Today)
            {
                return time.ToString("HH:mm");
            }
            return time.ToString($"dd.MM.yyyy HH:mm");
        }

        private void CheckTermine()
        {
            log.Debug("CheckTermine");
            LoadSettings();

            lock (_syncTerminliste)
            {
                DateTime currTime = DateTime.Now;
                bool foundAppointment = false;

                // Timed appointments are added before full-day ones, so a timed appointment
                // covering the current moment is considered first.
                List<OutlookAppointment> termine = new List<OutlookAppointment>();
                termine.AddRange(_appointments);
                termine.AddRange(_appointmentsFullDay);

                foreach (OutlookAppointment termin in termine)
                {
                    try
                    {
                        StringBuilder terminDetails = new StringBuilder();

                        // Start is inclusive and end exclusive, so a 10:00 to 11:00 appointment
                        // counts at 10:00 but no longer at 11:00.
                        if (termin.Start <= currTime && termin.End > currTime)
                        {
                            if (termin.Private)
                            {
                                // A hidden private appointment sets online and moves on, so a
                                // later current appointment can still set a busy state.
                                if (_showPrivate == false)
                                {
                                    SetState((int)PEPState.ONLINE, "", PresenceStateSourceType.Outlook);
                                    continue;
                                }

                                // Private appointments show only the private text; times, subject
                                // and location are never added for them.
                                if (_privateText != string.Empty)
                                {
                                    terminDetails.Append(_privateText);
                                }
                            }
                            else
                            {
                                if (!string.IsNullOrEmpty(_imText))
                                {
                                    terminDetails.Append(_imText);
                                }

                                if (_showDateTime)
                                {
                                    // Each part is separated by a space, except that the subject
                                    // line is separated by a newline.
                                    if (terminDetails.Length > 0)
                                    {
                                        terminDetails.Append(' ');
                                    }

                                    terminDetails.Append($"{Localization.GetString("Common_From")} {FormatDateTime(termin.Start)} {Localization.GetString("Common_Until")} {FormatDateTime(termin.End)}");
                                }

                                if (_showEndTime)
                                {
                                    if (terminDetails.Length > 0)
                                    {
                                        terminDetails.Append(' ');
                                    }

                                    terminDetails.Append($"{Localization.GetString("Common_Until")} {FormatDateTime(termin.End)}");
                                }

                                if (_showDetails)
                                {
                                    if (terminDetails.Length > 0)
                                    {
                                        terminDetails.Append(Environment.NewLine);
                                    }

                                    terminDetails.Append($"{termin.Subject} {(!string.IsNullOrEmpty(termin.Location) ? " (" + termin.Location + ")" : "")}");
                                }
                            }

                            // Free appointments are tested after the text is built; they count
                            // only when showing free time is enabled.
                            if (termin.Status == OutlookBusyStatus.olFree && _showFree == false)
                            {
                                SetState((int)PEPState.ONLINE, "", PresenceStateSourceType.Outlook);
                                continue;
                            }

                            int newPresenceState = (int)PEPState.AWAY;
                            switch (_imStatus)
                            {
                                case "away":
                                    newPresenceState = (int)PEPState.AWAY;
                                    break;
                                case "dnd":
                                    newPresenceState = (int)PEPState.DONOTDISTURB;
                                    break;
                            }

                            // Converting the end to UTC and subtracting the epoch gives
                            // milliseconds since the Unix epoch; an end one second past the epoch
                            // yields 1000.
                            TimeSpan span = termin.End.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0);
                            long validUntilTimestamp = (long)span.TotalMilliseconds;
                            SetState(newPresenceState, terminDetails.ToString(), PresenceStateSourceType.Outlook, validUntilTimestamp);
                            foundAppointment = true;
                            // The first qualifying appointment decides the state and ends the
                            // loop.
                            break;
                        }
                    }
                    catch (Exception exp)
                    {
                        // An error in one appointment is logged and the loop goes on with the next
                        // one.
                        log.Error("", exp);
                    }
                }

                termine.Clear();
                termine = null;

                // With no qualifying appointment, presence falls back to online with no expiry.
                if (!foundAppointment)
                {
                    SetState((int)PEPState.ONLINE, "", PresenceStateSourceType.Outlook);
                }
            }
            log.DebugEx(3, "<-- CheckTermine");
        }

        /// <summary>
        /// Splits the registry string on commas without trimming, so empty or space-padded entries
        /// are passed on as they are; an absent value leaves the collection unchanged, and a
        /// non-string value makes the cast throw.
        /// </summary>
        public static void ReadActiveCalendarsFromRegistry(RegistryKey registryKey, StringCollection calendars)
        {
            string values = (string)registryKey.GetValue(REGISTRY_KEY_CALENDAR_FOLDERS);
            if (values == null)
            {
                return;
            }

            foreach (string value in values.Split(','))
            {
                calendars.Add(value);
            }
        }
    }
}
