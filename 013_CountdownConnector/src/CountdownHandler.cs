using PluginBase;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Timers;

namespace CountdownConnector
{
    /// <summary>
    /// Per-call state. ActivateCountdowns maps a config Guid to its popup, which marks that
    /// countdown as shown for this call.
    /// </summary>
    class CallInfo
    {
        public string CallId;
        public DateTime EstablishedTime;
        public bool Incoming = true;
        public Dictionary<string, FormPopup> ActivateCountdowns = new Dictionary<string, FormPopup>();
    }

    /// <summary>
    /// Guid is the key in ActivateCountdowns, so it must be unique across the loaded list.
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

    /// <summary>
    /// Polls active calls every 10 seconds, so a popup appears up to 10 seconds after its
    /// threshold. A 300 s countdown triggers between 300 and 310 s into the call.
    /// </summary>
    internal class CountdownHandler : PluginLogger
    {
        private List<CountdownConfig> _listCountdowns = new List<CountdownConfig>();
        private Dictionary<string, CallInfo> _dictActiveCalls = new Dictionary<string, CallInfo>();
        private System.Timers.Timer? _timer;


        public CountdownHandler() {
            InitializeTimer();
        }


        private void InitializeTimer()
        {
            _timer = new System.Timers.Timer();
            _timer.Interval = 10000; // 10 seconds
            _timer.Enabled = false; // Start only when a call is established
            _timer.AutoReset = true; // Reset the timer for each interval
            _timer.Elapsed += OnTimerElapsed;
        }

        /// <summary>
        /// Elapsed runs on a thread pool thread, not on a UI thread.
        /// </summary>
        private void OnTimerElapsed(object? sender, ElapsedEventArgs e)
        {
            foreach (var callId in _dictActiveCalls.Keys)
            {
                var callInfo = _dictActiveCalls[callId];
                if (callInfo == null)
                    continue;
                var relevantConfigs = FindRelevantConfigsForCall(callInfo);
                Log($"{relevantConfigs.Count()} countdowns found for call {callId}.");
                foreach (var config in relevantConfigs)
                {
                    if (!callInfo.ActivateCountdowns.ContainsKey(config.Guid))
                    {
                        Log($"Countdown {config.Guid} elapsed for call {callId}. Popup will be opened with text {config.Text} ({callInfo.EstablishedTime.ToString()} - {DateTime.Now.ToString()} > {config.CountdownSeconds} s)");
                        // Every open popup of every call is closed first, so only the newest
                        // reminder stays visible.
                        CloseAllOpenDialogs();

                        // Each popup gets its own thread and message loop, because the pool thread
                        // has none. Other threads must use Invoke to touch it.
                        new Thread(() =>
                        {
                            var popup = new FormPopup();
                            popup.Config = config;
                            popup.Call = callInfo;
                            // Counts all configs past their threshold, including ones already
                            // shown.
                            popup.NumberOfActiveWindows = relevantConfigs.Count;
                            popup.ShowInTaskbar = false;
                            popup.Show();
                            popup.TopMost = true;
                            callInfo.ActivateCountdowns.Add(config.Guid, popup);
                            System.Windows.Forms.Application.Run(popup);
                        }).Start();
                    }
                }

            }
        }

        private List<CountdownConfig> FindRelevantConfigsForCall(CallInfo callInfo)
        {
            // MinValue marks a call without a start time, and such a call never triggers a
            // countdown.
            if (callInfo == null || callInfo.EstablishedTime == DateTime.MinValue)
            {
                return new List<CountdownConfig>();
            }
            var configsResult = new List<CountdownConfig>();
            var elapsedCallTime = (DateTime.Now - callInfo.EstablishedTime).TotalSeconds;
            foreach (var config in _listCountdowns)
            {
                // The comparison is inclusive, and disabled configs never trigger.
                if (elapsedCallTime >= config.CountdownSeconds
                    && config.Enabled == true)
                {
                    configsResult.Add(config);
                }
            }
            return configsResult;
        }

        internal void CloseAllOpenDialogs()
        {
            Log("Try to close all open windows.");
            foreach (var callInfo in _dictActiveCalls.Values)
            {
                if (callInfo != null)
                {
                    foreach (FormPopup popup in callInfo.ActivateCountdowns.Values)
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

        internal void OnEstablishedCall(string callId)
        {
            var callInfo = new CallInfo();
            callInfo.CallId = callId;
            callInfo.Incoming = true;
            callInfo.EstablishedTime = DateTime.Now;
            // A callId that is already active throws ArgumentException.
            _dictActiveCalls.Add(callId, callInfo);
            Log("Call " + callId + " established at " + callInfo.EstablishedTime.ToString());
            // The timer runs only while at least one call is active.
            _timer!.Enabled = true;
        }

        internal void OnClearedCall(string callId)
        {
            Log($"Call {callId} finished.");
            CallInfo callInfo;
            if (_dictActiveCalls.TryGetValue(callId, out callInfo))
            {
                _dictActiveCalls.Remove(callId);
                Log($"Call {callId} has active popup windows: {(callInfo.ActivateCountdowns.Count > 0 ? "true" : "false")}");
                foreach (var popup in callInfo.ActivateCountdowns.Values)
                {
                    if (popup != null && popup.Visible == true)
                    {
                        popup.Invoke(() =>
                        {
                            popup.Close();
                            popup.Dispose();
                        });
                        Log($"Popup {popup?.ToString()} closed for call {callId}.");
                    }
                }
                callInfo.ActivateCountdowns.Clear();
            }
            if (_dictActiveCalls.Count <= 0)
            {
                _timer!.Enabled = false;
            }
        }

        internal void setConfig(List<CountdownConfig> configs)
        {
            Log($"Configuration loaded: {configs.Count} elements.");
            // Aggregate without a seed throws on an empty sequence, so the count is checked first.
            Log("Active Timers: " + (configs.Count(a => a.Enabled) > 0 ? 
                configs.Where(a => a.Enabled).Select(a => a.CountdownSeconds.ToString() + "s").Aggregate((a, b) => a + ", " + b) : 
                "0"));
            // The list is kept by reference, not copied.
            _listCountdowns = configs;
        }
    }
}
