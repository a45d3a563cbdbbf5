/*
 * Tracks established calls and, on a repeating 10-second timer, opens a popup for each enabled
 * countdown whose duration the call has passed. OnEstablishedCall registers a call and starts the
 * timer. OnTimerElapsed checks every active call against the list given to setConfig.
 * OnClearedCall removes the call, stops the timer once no calls remain and closes that call's
 * popups. Each popup runs its own message loop on a new thread. The timer thread, the popup
 * threads and the call event callers all touch _dictActiveCalls and each ActivateCountdowns, so
 * each of those collections serves as its own lock.
 */
using PluginBase;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Timers;

namespace CountdownConnector
{
    /// <summary>
    /// Per-call state; Cleared is set under the ActivateCountdowns lock when the call ends, so a
    /// popup thread that finishes opening later knows to close its window.
    /// </summary>
    class CallInfo
    {
        public string CallId;
        public DateTime EstablishedTime;
        public bool Incoming = true;
        public bool Cleared;
        /// <summary>
        /// Maps config Guid to the popup shown for it. An entry marks that countdown as already
        /// fired for this call, even after its window has been closed.
        /// </summary>
        public Dictionary<string, FormPopup> ActivateCountdowns = new Dictionary<string, FormPopup>();
    }

    /// <summary>
    /// Every new instance gets a random Guid, which identifies the countdown in each call's
    /// ActivateCountdowns.
    /// </summary>
    internal class CountdownConfig
    {
        public string Guid;
        public bool Enabled;
        public string? Text;
        public uint CountdownSeconds;

        public CountdownConfig()
        {
            Guid = global::System.Guid.NewGuid().ToString();
        }
    }

    internal class CountdownHandler : PluginLogger
    {
        private List<CountdownConfig> _listCountdowns = new List<CountdownConfig>();
        private Dictionary<string, CallInfo> _dictActiveCalls = new Dictionary<string, CallInfo>();
        private System.Timers.Timer? _timer;


        public CountdownHandler() {
            InitializeTimer();
        }


        /// <summary>
        /// With AutoReset the timer fires every 10 seconds while enabled, so a popup can appear up
        /// to about 10 seconds after its threshold. Elapsed runs on a pool thread, hence the
        /// locking elsewhere.
        /// </summary>
        private void InitializeTimer()
        {
            _timer = new System.Timers.Timer();
            _timer.Interval = 10000; // 10 seconds
            _timer.Enabled = false; // Start only when a call is established
            _timer.AutoReset = true; // Reset the timer for each interval
            _timer.Elapsed += OnTimerElapsed;
        }

        private void OnTimerElapsed(object? sender, ElapsedEventArgs e)
        {
            List<CallInfo> activeCalls;
            // Copies the calls under the lock so they can be added or removed while this loop
            // runs.
            lock (_dictActiveCalls) activeCalls = _dictActiveCalls.Values.ToList();
            foreach (var callInfo in activeCalls)
            {
                if (callInfo == null)
                    continue;
                var callId = callInfo.CallId;
                // Includes enabled configs that have already fired; the ActivateCountdowns check
                // below skips those.
                var relevantConfigs = FindRelevantConfigsForCall(callInfo);
                Log($"{relevantConfigs.Count()} countdowns found for call {callId}.");
                foreach (var config in relevantConfigs)
                {
                    bool shown;
                    lock (callInfo.ActivateCountdowns) shown = callInfo.ActivateCountdowns.ContainsKey(config.Guid);
                    if (!shown)
                    {
                        Log($"Countdown {config.Guid} elapsed for call {callId}. Popup will be opened with text {config.Text} ({callInfo.EstablishedTime.ToString()} - {DateTime.Now.ToString()} > {config.CountdownSeconds} s)");
                        // Before each new popup, every visible popup of every call is closed, so
                        // only the newest stays open. A countdown at 300 s opens first, and at 600
                        // s the second opens while the first closes. Closed entries stay recorded
                        // and are not reopened.
                        CloseAllOpenDialogs();

                        // The form needs a message loop, which the timer thread lacks.
                        // Application.Run keeps this thread alive until the popup closes.
                        new Thread(() =>
                        {
                            var popup = new FormPopup();
                            popup.Config = config;
                            popup.Call = callInfo;
                            popup.NumberOfActiveWindows = relevantConfigs.Count;
                            popup.ShowInTaskbar = false;
                            popup.Show();
                            popup.TopMost = true;
                            bool cleared;
                            lock (callInfo.ActivateCountdowns)
                            {
                                // A call cleared while the popup opened has had its popups closed
                                // already, so this one is closed here.
                                cleared = callInfo.Cleared;
                                // The Cleared check and the registration share a lock with
                                // OnClearedCall's flag and Clear, so either OnClearedCall sees
                                // this popup or this thread sees Cleared.
                                if (!cleared) callInfo.ActivateCountdowns[config.Guid] = popup;
                            }
                            if (cleared)
                            {
                                popup.Close();
                                popup.Dispose();
                                return;
                            }
                            System.Windows.Forms.Application.Run(popup);
                        }).Start();
                    }
                }

            }
        }

        /// <summary>
        /// Returns a copy so callers can iterate and Invoke without holding the lock.
        /// </summary>
        private static List<FormPopup> SnapshotPopups(CallInfo callInfo)
        {
            lock (callInfo.ActivateCountdowns)
            {
                return callInfo.ActivateCountdowns.Values.ToList();
            }
        }

        /// <summary>
        /// A call with no established time yields nothing. At 305 seconds into a call, an enabled
        /// 300-second config qualifies and a 600-second one does not. The list is whatever
        /// setConfig last assigned.
        /// </summary>
        private List<CountdownConfig> FindRelevantConfigsForCall(CallInfo callInfo)
        {
            if (callInfo == null || callInfo.EstablishedTime == DateTime.MinValue)
            {
                return new List<CountdownConfig>();
            }
            var configsResult = new List<CountdownConfig>();
            var elapsedCallTime = (DateTime.Now - callInfo.EstablishedTime).TotalSeconds;
            foreach (var config in _listCountdowns)
            {
                if (elapsedCallTime >= config.CountdownSeconds
                    && config.Enabled == true)
                {
                    configsResult.Add(config);
                }
            }
            return configsResult;
        }

        /// <summary>
        /// Invoke runs Close on each popup's own thread, where it was created. Entries are left in
        /// ActivateCountdowns, so closed countdowns do not fire again.
        /// </summary>
        internal void CloseAllOpenDialogs()
        {
            Log("Try to close all open windows.");
            List<CallInfo> activeCalls;
            lock (_dictActiveCalls) activeCalls = _dictActiveCalls.Values.ToList();
            foreach (var callInfo in activeCalls)
            {
                if (callInfo != null)
                {
                    foreach (FormPopup popup in SnapshotPopups(callInfo))
                    {
                        Log("Window found " + popup);
                        if (popup != null && popup.Visible)
                        {
                            popup.Invoke(popup.Close);
                            Log("Closed window " + popup);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Dictionary.Add throws if callId is already active. The timer is enabled under the same
        /// lock that OnClearedCall uses to disable it, so the two stay ordered.
        /// </summary>
        internal void OnEstablishedCall(string callId)
        {
            var callInfo = new CallInfo();
            callInfo.CallId = callId;
            callInfo.Incoming = true;
            callInfo.EstablishedTime = DateTime.Now;
            lock (_dictActiveCalls)
            {
                _dictActiveCalls.Add(callId, callInfo);
                _timer!.Enabled = true;
            }
            Log("Call " + callId + " established at " + callInfo.EstablishedTime.ToString());
        }

        /// <summary>
        /// For an unknown callId only the timer check runs. The timer stops when the last call is
        /// removed.
        /// </summary>
        internal void OnClearedCall(string callId)
        {
            Log($"Call {callId} finished.");
            CallInfo callInfo;
            bool found;
            lock (_dictActiveCalls)
            {
                found = _dictActiveCalls.TryGetValue(callId, out callInfo);
                if (found) _dictActiveCalls.Remove(callId);
                if (_dictActiveCalls.Count <= 0)
                {
                    _timer!.Enabled = false;
                }
            }
            if (found)
            {
                List<FormPopup> popups;
                lock (callInfo.ActivateCountdowns)
                {
                    // Marking Cleared and emptying the map under one lock makes a popup thread
                    // that registers concurrently close itself instead.
                    callInfo.Cleared = true;
                    popups = callInfo.ActivateCountdowns.Values.ToList();
                    callInfo.ActivateCountdowns.Clear();
                }
                Log($"Call {callId} has active popup windows: {(popups.Count > 0 ? "true" : "false")}");
                foreach (var popup in popups)
                {
                    if (popup != null && popup.Visible == true)
                    {
                        // Closing on the popup's own thread ends its Application.Run, which lets
                        // that thread finish.
                        popup.Invoke(() =>
                        {
                            popup.Close();
                            popup.Dispose();
                        });
                        Log($"Popup {popup?.ToString()} closed for call {callId}.");
                    }
                }
            }
        }

        /// <summary>
        /// Aggregate throws on an empty sequence, hence the count check first; two enabled configs
        /// log as "300s, 600s". Assigning a new list takes effect on the next timer tick.
        /// </summary>
        internal void setConfig(List<CountdownConfig> configs)
        {
            Log($"Configuration loaded: {configs.Count} elements.");
            Log("Active Timers: " + (configs.Count(a => a.Enabled) > 0 ? 
                configs.Where(a => a.Enabled).Select(a => a.CountdownSeconds.ToString() + "s").Aggregate((a, b) => a + ", " + b) : 
                "0"));
            _listCountdowns = configs;
        }
    }
}
