/*
 * Exposes the calls of one XMPPLib object as awaitable methods, each running its library call on
 * the thread pool through Task.Run so the caller's thread is not held up. Methods share one path:
 * log on entry, often check the XmppConnected flag on the ApplicationBaseX singleton and throw
 * NotConnectedException, make a single _xmppLib call inside a PerformanceMonitor scope, then turn
 * any JSON string the library returns into models with Json.NET. Most methods catch and log
 * library exceptions and hand back a neutral value (null, false, the input value or nothing),
 * while a few let the exception reach the awaiting caller. This class reads XmppConnected but
 * never sets it. Chats are written as serialized ChatStore JSON and read back the same way, and a
 * sent text is also persisted through the application's XMPPHandler.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using log4net;
using Newtonsoft.Json;
using QUAROZO.Domain.Models.Messaging;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Models.Others.Exceptions;
using QUAROZO.Domain.Models.Xmpp;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Services.Xmpp;
using QUAROZO.Domain.Utilities;
using QUAROZO.Utilities;
using Message = QUAROZO.Domain.Models.Messaging.Message;

namespace QUAROZO.Domain.Services.Messaging
{
    /// <summary>
    /// Holds one XMPPLib instance, built in the constructor and never reassigned here, so every
    /// call on an XMPPInterface goes to the same library object and any state inside it.
    /// </summary>
    public class XMPPInterface
    {
        /// <summary>
        /// One logger per type, resolved through reflection on the declaring type and shared by all
        /// instances; Debug marks entry and DebugEx with a level marks the "&lt;--" exit of each
        /// operation.
        /// </summary>
        private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Application singleton, read for the XmppConnected gate before network operations and for
        /// XMPPHandler when a sent text message must be stored.
        /// </summary>
        private readonly ApplicationBaseX _applicationBase;
        /// <summary>
        /// Becomes true only after InitStore_ has returned without throwing, so a failed store init
        /// leaves it false and a later InitStoreAsync call tries again.
        /// </summary>
        private bool _storeInitialized = false;
        /// <summary>
        /// Every public operation goes through this field; none of the methods here guard it
        /// against concurrent use.
        /// </summary>
        private XMPPLib _xmppLib;

        /// <summary>
        /// Takes the singleton before creating the library object, and passes this instance to the
        /// XMPPLib constructor.
        /// </summary>
        public XMPPInterface()
        {
            _applicationBase = ApplicationBaseX.Instance();
            _xmppLib = new XMPPLib(this);
        }

        /// <summary>
        /// Starts the library session with server, credentials, port and storage paths; any failure
        /// is only logged, so the returned task completes normally even when the connection was not
        /// set up.
        /// </summary>
        public async Task ConnectAsync(string server, string username, string password, int port, string workingFolder, string roamingFilePath)
        {
            log.Debug("Connect");
            await Task.Run(() =>
            {
                try
                {
                    // The refresh-token key is the SHA-256 hash of MAC address, CPU id and
                    // username joined by "-", e.g. "mac-cpu-alice" hashed; the same user on the
                    // same hardware always gets the same key, and changing either gives a new one.
                    var keyRefreshToken = HashUtils.ComputeSha256Hash(VariousUtils.GetMACAddress() + "-" + VariousUtils.GetCPUId() + "-" + username);
                    using (new PerformanceMonitor("XMPPLib.Init", 5000))
                    {
                        // The device label passed to the library is built from the machine name,
                        // e.g. a machine called PC01 gives "Windows (PC01)".
                        _xmppLib.Init_(server, username, password, port, "Windows (" + Environment.MachineName + ")", keyRefreshToken, workingFolder, roamingFilePath);
                    }
                }
                catch (Exception exp)
                {
                    // The exception is swallowed, so callers cannot tell from this task whether
                    // Init_ succeeded.
                    log.Error("", exp);
                }
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Opens the library's local store from the working folder and roaming file path at most
        /// once per successful run; repeated calls after success only log.
        /// </summary>
        public async Task InitStoreAsync(string workingFolder, string roamingFilePath)
        {
            log.Debug("InitStore");
            // The flag is read before the background work starts and set inside it, so its value
            // only changes once the awaited task has run.
            if (!_storeInitialized)
            {
                await Task.Run(() =>
                {
                    try
                    {
                        using (new PerformanceMonitor("XMPPLib.InitStore", 5000))
                        {
                            _xmppLib.InitStore_(workingFolder, roamingFilePath);
                        }

                        // Reached only when InitStore_ did not throw; an exception jumps to the
                        // catch and leaves the flag false.
                        _storeInitialized = true;
                    }
                    catch (Exception exp)
                    {
                        log.Error("", exp);
                    }
                }).ConfigureAwait(false);
            }
            else
            {
                log.Debug("InitStore already done");
            }
            // Logged on every path, including the already-initialized and failed ones.
            log.DebugEx(3,"<-- InitStore");
        }

        /// <summary>
        /// Fetches messages newer than lastQueryTime and returns the time value to use for the next
        /// query.
        /// </summary>
        public async Task<int> QueryMessagesAsync(int lastQueryTime)
        {
            log.Debug("QueryMessages");

            // Throwing inside an async method stores the exception in the returned task, so the
            // caller sees it when awaiting, before any library work is queued.
            if (!_applicationBase.XmppConnected)
            {
                log.DebugEx(1,"XMPP not connected");
                throw new NotConnectedException();
            }
            int newQueryTime = 0;
            return await Task.Run(() =>
            {
                //performance monitoring
                try
                {
                    using (new PerformanceMonitor("XMPPLib.QueryMessages", 5000))
                    {
                        // The library writes the new query time through the out parameter; the
                        // value starts at 0 and is only meaningful if this call returns.
                        _xmppLib.QueryMessages_(lastQueryTime, out newQueryTime);
                    }

                    // On success the library's value is returned directly, even if it equals or is
                    // below lastQueryTime.
                    return newQueryTime;
                }
                catch (Exception exp)
                {
                    log.Error("", exp);
                }
                log.DebugEx(3, "<-- QueryMessages");

                // On failure the input time is returned unchanged, so the next query starts again
                // from the same point, e.g. passing 1000 and failing gives back 1000.
                return lastQueryTime;
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Reads the current account's device list as JSON and deserializes it into DeviceInfos;
        /// returns null when the library gives an empty or whitespace string or anything throws,
        /// including JSON parsing.
        /// </summary>
        public async Task<DeviceInfos> ReadOwnDeviceListAsync()
        {
            log.Debug("ReadOwnDeviceList");
            return await Task.Run( () =>
            {
                try
                {
                    string strDeviceInfo;
                    //performance monitoring
                    using (new PerformanceMonitor("XMPPLib.ReadOwnDeviceInfo", 5000))
                    {
                        _xmppLib.ReadOwnDeviceInfo_(out strDeviceInfo);
                    }
                    log.DebugEx(3,"<-- ReadOwnDeviceList");
                    // IsNullOrWhiteSpace covers both a null out value and a blank one, so neither
                    // reaches the deserializer.
                    if (!string.IsNullOrWhiteSpace(strDeviceInfo))
                    {
                        return JsonConvert.DeserializeObject<DeviceInfos>(strDeviceInfo);
                    }
                    else
                    {
                        log.Error("Result of ReadOwnDeviceInfo is null");
                    }
                }
                catch (Exception exp)
                {
                    log.Error("Error reading device infos", exp);
                }

                log.DebugEx(3, "<-- ReadOwnDeviceList");
                return null;
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Same as ReadOwnDeviceListAsync but for another user's bare JID; unlike most network
        /// calls it does not check XmppConnected.
        /// </summary>
        public async Task<DeviceInfos> ReadDeviceListAsync(Jid user)
        {
            log.Debug("ReadDeviceList");
            // The null check throws before Task.Run, so a null user never reaches the library and
            // surfaces as a faulted task.
            if (user == null)
            {
                throw new ArgumentNullException(nameof(user));
            }
            return await Task.Run(() =>
            {
                try
                {
                    string strDeviceInfo;
                    //performance monitoring
                    using (new PerformanceMonitor("XMPPLib.ReadDeviceInfo", 5000))
                    {
                        // Bare is passed, so any resource part of the JID is not sent to the
                        // library.
                        _xmppLib.ReadDeviceInfo_(user.Bare, out strDeviceInfo);
                    }
                    log.DebugEx(3, "<-- ReadDeviceList");
                    if (!string.IsNullOrWhiteSpace(strDeviceInfo))
                    {
                        return JsonConvert.DeserializeObject<DeviceInfos>(strDeviceInfo);
                    }
                    else
                    {
                        log.Error("Result of ReadDeviceInfo is null");
                    }
                }
                catch (Exception exp)
                {
                    log.Error("Error reading device infos", exp);
                }

                log.DebugEx(3, "<-- ReadDeviceList");
                return null;
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Removes a device by id; this method has no catch, so an exception from RemoveDevice_
        /// reaches the caller through the awaited task.
        /// </summary>
        public async Task RemoveDeviceAsync(string deviceId)
        {
            log.Debug("RemoveDevice");
            if (!_applicationBase.XmppConnected)
            {
                log.DebugEx(1,"XMPP not connected");
                throw new NotConnectedException();
            }
            await Task.Run(() =>
            {
                //performance monitoring
                using (new PerformanceMonitor("XMPPLib.RemoveDevice", 5000))
                {
                    _xmppLib.RemoveDevice_(deviceId);
                }
            }).ConfigureAwait(false);

            log.DebugEx(3,"<-- RemoveDevice");
        }

		/// <summary>
		/// Triggers the library's encryption rescan and repair; like RemoveDeviceAsync it lets
		/// library exceptions propagate and requires a connection.
		/// </summary>
		public async Task RescanAndRepairEncryptionAsync()
		{
			log.Debug("RescanAndRepairEncryption");
			if (!_applicationBase.XmppConnected)
			{
				log.DebugEx(1,"XMPP not connected");
				throw new NotConnectedException();
			}
			await Task.Run(() =>
			{
				//performance monitoring
				using (new PerformanceMonitor("XMPPLib.RescanAndRepairEncryption", 5000))
				{
					_xmppLib.RescanAndRepairEncryption_();
				}
			}).ConfigureAwait(false);

			log.DebugEx(3, "<-- RescanAndRepairEncryption");
		}

		/// <summary>
		/// Re-keys one device of a user; the connection check runs before the null check, so a null
		/// user while disconnected yields NotConnectedException rather than ArgumentNullException.
		/// </summary>
		public async Task ReKeyDeviceAsync(Jid user, string deviceId)
        {
            log.Debug("ReKeyDevice");
            if (!_applicationBase.XmppConnected)
            {
                log.DebugEx(1,"XMPP not connected");
                throw new NotConnectedException();
            }
            if (user == null)
            {
                throw new ArgumentNullException(nameof(user));
            }
            await Task.Run(() =>
            {
                //performance monitoring
                using (new PerformanceMonitor("XMPPLib.ReKeyDevice", 5000))
                {
                    // Library exceptions are not caught here and reach the awaiting caller.
                    _xmppLib.ReKeyDevice_(user.Bare, deviceId);
                }
            }).ConfigureAwait(false);

            log.DebugEx(3, "<-- ReKeyDevice");
        }

        /// <summary>
        /// Shuts the library down without a connection check, so it can be called in any state;
        /// failures are only logged.
        /// </summary>
        public async Task ExitAsync()
        {
            log.Debug("");
            await Task.Run(() =>
            {
                try
                {
                    //performance monitoring
                    using (new PerformanceMonitor("XMPPLib.Exit", 5000))
                    {
                        _xmppLib.Exit_();
                    }
                }
                catch (Exception exp)
                {
                    log.Error("", exp);
                }
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Disconnects with no connection check; prepareForReconnect is forwarded unchanged to the
        /// library and its effect is decided there.
        /// </summary>
        public async Task DisconnectAsync(bool prepareForReconnect = false)
        {
            log.Debug("Disconnect");
            await Task.Run(() =>
            {
                try
                {
                    //performance monitoring
                    using (new PerformanceMonitor("XMPPLib.Disconnect", 5000))
                    {
                        _xmppLib.Disconnect_(prepareForReconnect);
                    }
                }
                catch (Exception exp)
                {
                    log.Error("", exp);
                }
            }).ConfigureAwait(false);
            log.DebugEx(3,"<-- Disconnect");
        }

        /// <summary>
        /// Asks the library to reconnect without first checking XmppConnected, since reconnecting
        /// is meant for the case where it may be false.
        /// </summary>
        public async Task ReconnectAsync()
        {
            log.Debug("Reconnect");
            await Task.Run(() =>
            {
                try
                {
                    //performance monitoring
                    using (new PerformanceMonitor("XMPPLib.Reconnect", 5000))
                    {
                        _xmppLib.Reconnect_();
                    }
                }
                catch (Exception exp)
                {
                    log.Error("", exp);
                }
            }).ConfigureAwait(false);
            log.DebugEx(3, "<-- Reconnect");
        }

        /// <summary>
        /// Sends a text and returns (success, messageId, sentTime); null means the library reported
        /// a failed send, while false in the first item means an exception occurred.
        /// </summary>
        public async Task<Tuple<bool, string, DateTime>> SendTextMessageAsync(Jid recipient, string text, string subject, bool secure)
        {
            log.Debug("SendTextMessage");
            if (!_applicationBase.XmppConnected)
            {
                log.DebugEx(1,"XMPP not connected");
                throw new NotConnectedException();
            }

            // The lambda is async, so Task.Run returns the inner task's result and awaiting it
            // also waits for the message to be stored.
            return await Task.Run(async () =>
            {
                var messageId = string.Empty;
                // Defaults in case the library call throws before setting its out values: an empty
                // id and the local time taken here.
                var senttime = DateTime.Now;
                var retVal = true;
                try
                {


                    bool sendMessageSuccess = false;

                    using (new PerformanceMonitor("XMPPLib.SendTextMessage", 5000))
                    {
                        // A null recipient throws at .Bare inside the try, which is caught and
                        // turns into a false result rather than an ArgumentNullException.
                        sendMessageSuccess = _xmppLib.SendTextMessage_(recipient.Bare, text, subject, secure, out messageId, out senttime);
                    }
                    if (sendMessageSuccess == false)
                    {
                        // Returning null here skips storage and analytics, so an unsent text is
                        // never recorded as outgoing.
                        return null;
                    }
                    else
                    {
                        // The outgoing message is persisted with the id and time the library
                        // produced, so the stored entry matches what was sent.
                        await _applicationBase.XMPPHandler.StoreTextMessageAsync(messageId, recipient.Bare, text, subject, senttime, DirectionType.Out, secure, false);
                        // An analytics event is recorded only after both the send and the store
                        // succeeded.
                        AppCenterHelper.TrackEvent("SentTextmessage", null);
                    }
                }
                catch (Exception exp)
                {
                    log.Error("", exp);
                    // retVal is false, but messageId and senttime may already hold the library's
                    // values if the failure happened during storage, so a caller can still see the
                    // id.
                    retVal = false;
                }

                log.DebugEx(3,"<-- SendTextMessage");
                return new Tuple<bool, string, DateTime>(retVal, messageId, senttime);
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Publishes the global presence state and message; Convert.ToInt32 on an int only
        /// reproduces the value for the log line.
        /// </summary>
        public async Task SetGlobalPEPStatusAsync(int state, string message)
        {
            log.Debug($"SetGlobalPEPStatus (status: {Convert.ToInt32(state)}, message: {message})");
            if (!_applicationBase.XmppConnected)
            {
                log.DebugEx(1,"XMPP not connected");
                throw new NotConnectedException();
            }
            await Task.Run(() =>
            {
                try
                {
                    //performance monitoring
                    using (new PerformanceMonitor("XMPPLib.SetGlobalPEPStatus", 5000))
                    {
                        _xmppLib.SetGlobalPEPStatus_(state, message);
                    }
                }
                catch (Exception exp)
                {
                    log.Error("", exp);
                }
            }).ConfigureAwait(false);
            log.DebugEx(3,"<-- SetGlobalPEPStatus");
        }

        /// <summary>
        /// Publishes the automatic status with an expiry value passed straight to the library;
        /// failures after the connection check are only logged.
        /// </summary>
        public async Task SetAutoPEPStatusAsync(int state, string message, long validUntil)
        {
            log.Debug("SetAutoPEPStatus");
            if (!_applicationBase.XmppConnected)
            {
                log.DebugEx(1,"XMPP not connected");
                throw new NotConnectedException();
            }
            await Task.Run(() =>
            {
                try
                {
                    //performance monitoring
                    using (new PerformanceMonitor("XMPPLib.SetAutoPEPStatus", 5000))
                    {
                        _xmppLib.SetAutoPEPStatus_(state, message, validUntil);
                    }
                }
                catch (Exception exp)
                {
                    log.Error("", exp);
                }
            }).ConfigureAwait(false);
            log.DebugEx(3,"<-- SetAutoPEPStatus");
        }

        /// <summary>
        /// Publishes the phone status and its expiry; the caller cannot tell from the task whether
        /// the library call failed.
        /// </summary>
        public async Task SetPhonePEPStatusAsync(int state, long validUntil)
        {
            log.Debug("SetPhonePEPStatus");
            if (!_applicationBase.XmppConnected)
            {
                log.DebugEx(1,"XMPP not connected");
                throw new NotConnectedException();
            }
            await Task.Run(() =>
            {
                try
                {
                    //performance monitoring
                    using (new PerformanceMonitor("XMPPLib.SetPhonePEPStatus", 5000))
                    {
                        _xmppLib.SetPhonePEPStatus_(state, validUntil);
                    }
                }
                catch (Exception exp)
                {
                    log.Error("", exp);
                }
            }).ConfigureAwait(false);
            log.DebugEx(3,"<-- SetPhonePEPStatus");
        }

        /// <summary>
        /// Reads all status parts of a user and returns them in one tuple: Item1 success, Item2
        /// global state, Item3 global message, Item4 auto state, Item5 auto message, Item6 global
        /// valid-until, Item7 phone state, Rest.Item1 auto valid-until.
        /// </summary>
        public async Task<Tuple<bool, int, string, int, string, long, int, Tuple<long>>> GetPEPStatusAsync(string user)
        {
            log.DebugEx(1, $"GetPEPStatus {user}");
            if (!_applicationBase.XmppConnected)
            {
                log.DebugEx(1, "XMPP not connected");
                throw new NotConnectedException();
            }
            return await Task.Run(() =>
            {
                // Zero and empty defaults are what the tuple carries when the library call throws,
                // alongside a false success flag.
                int myGlobalState = 0;
                int myAutoState = 0;
                int myPhoneState = 0;
                long myGlobalValidUntil = 0;
                long myAutoValidUntil = 0;
                string myGlobalMessage = string.Empty;
                string myAutoMessage = string.Empty;
                var retVal = true;
                try
                {
                    //performance monitoring
                    using (new PerformanceMonitor("XMPPLib.GetPEPStatus (" + user + ")", 5000))
                    {
                        // The library fills values in the same order as the tuple layout; keeping
                        // both orders aligned is what makes the tuple indexes correct.
                        _xmppLib.GetPEPStatus_(user, out myGlobalState, out myGlobalMessage, out myAutoState, out myAutoMessage, out myGlobalValidUntil, out myPhoneState, out myAutoValidUntil);
                    }
                }
                catch (Exception exp)
                {
                    log.Error("", exp);
                    retVal = false;
                }

                // A Tuple can hold at most seven items directly, so the eighth value travels in a
                // nested Tuple<long> as the Rest element.
                var x = new Tuple<bool, int, string, int, string, long, int, Tuple<long>>(retVal, myGlobalState, myGlobalMessage, myAutoState, myAutoMessage, myGlobalValidUntil, myPhoneState, new Tuple<long>(myAutoValidUntil));
                log.DebugEx(3,$"<-- GetPEPStatus");
                return x;
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns the roster as a list of strings parsed from a JSON array; null when the result
        /// is blank or any step throws, with no connection check first.
        /// </summary>
        public async Task<List<string>> GetRosterAsync()
        {
            log.Debug("GetRosterAsync");

            return await Task.Run(() =>
            {
                try
                {
                    string strRosterInfo;
                    //performance monitoring
                    using (new PerformanceMonitor("XMPPLib.GetRosterList", 5000))
                    {
                        _xmppLib.GetRosterList_(out strRosterInfo);
                    }

                    log.DebugEx(3, "<-- GetRosterAsync");
                    if (!string.IsNullOrWhiteSpace(strRosterInfo))
                    {
                        return JsonConvert.DeserializeObject<List<string>>(strRosterInfo);
                    }
                    else
                    {
                        log.Error("Result of GetRoster is null");
                    }
                }
                catch (Exception exp)
                {
                    log.Error("Error reading device infos", exp);
                }

                log.DebugEx(3, "<-- GetRosterAsync");
                return null;
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// A null jid returns immediately, before the connection check, so it never throws even
        /// when disconnected; ack is passed through to accept or decline.
        /// </summary>
        public async Task AckSubscriptionRequestAsync(Jid jid, bool ack)
        {
            if (jid == null)
            {
                return;
            }
            log.Debug("AckSubscriptionRequest");
            if (!_applicationBase.XmppConnected)
            {
                log.DebugEx(1, "XMPP not connected");
                throw new NotConnectedException();
            }
            await Task.Run(() =>
            {
                try
                {
                    //performance monitoring
                    using (new PerformanceMonitor("XMPPLib.AckSubscriptionRequest", 5000))
                    {
                        _xmppLib.AckSubscriptionRequest_(jid.Bare, ack);
                    }
                }
                catch (Exception exp)
                {
                    log.Error("", exp);
                }
            }).ConfigureAwait(false);
            log.DebugEx(3,"<-- AckSubscriptionRequest");
        }

        /// <summary>
        /// Subscribes to a contact's roster presence under the given display name; null jid is
        /// ignored silently and library failures are only logged.
        /// </summary>
        public async Task SubscribeToRosterAsync(Jid jid, string name)
        {
            if (jid == null)
            {
                return;
            }
            log.Debug("SubscribeToRoster");
            if (!_applicationBase.XmppConnected)
            {
                log.DebugEx(1, "XMPP not connected");
                throw new NotConnectedException();
            }

            await Task.Run(() =>
            {
                try
                {
                    using (new PerformanceMonitor("XMPPLib.SubscribeToRoster", 5000))
                    {
                        _xmppLib.SubscribeToRoster_(jid.Bare, name);
                    }
                }
                catch (Exception exp)
                {
                    log.Error("", exp);
                }
            }).ConfigureAwait(false);
            log.DebugEx(3,"<-- SubscribeToRoster");
        }

        /// <summary>
        /// Takes the JID as a plain string and forwards it as given, without reducing it to a bare
        /// JID, together with the message.
        /// </summary>
        public async Task UnsubscribeFromRosterAsync(string jid, string message)
        {
            if (jid == null)
            {
                return;
            }
            log.Debug("UnsubscribeFromRoster");
            if (!_applicationBase.XmppConnected)
            {
                log.DebugEx(1, "XMPP not connected");
                throw new NotConnectedException();
            }

            await Task.Run(() =>
            {
                try
                {
                    using (new PerformanceMonitor("XMPPLib.UnsubscribeFromRoster", 5000))
                    {
                        _xmppLib.UnsubscribeFromRoster_(jid, message);
                    }
                }
                catch (Exception exp)
                {
                    log.Error("", exp);
                }
            }).ConfigureAwait(false);
            log.DebugEx(3,"<-- UnsubscribeFromRoster");
        }

        /// <summary>
        /// Adds a contact by string JID and name; like the other roster writers a null jid returns
        /// early and errors are logged only.
        /// </summary>
        public async Task AddToRosterAsync(string jid, string name)
        {
            if (jid == null)
            {
                return;
            }
            log.Debug("AddToRoster");
            if (!_applicationBase.XmppConnected)
            {
                log.DebugEx(1, "XMPP not connected");
                throw new NotConnectedException();
            }
            await Task.Run(() =>
            {
                try
                {
                    //performance monitoring
                    using (new PerformanceMonitor("XMPPLib.AddToRoster", 5000))
                    {
                        _xmppLib.AddToRoster_(jid, name);
                    }
                }
                catch (Exception exp)
                {
                    log.Error("", exp);
                }
            }).ConfigureAwait(false);
            log.DebugEx(3,"<-- AddToRoster");
        }

        /// <summary>
        /// Removes a contact by its bare JID; null input returns without doing anything.
        /// </summary>
        public async Task RemoveFromRosterAsync(Jid jid)
        {
            if (jid == null)
            {
                return;
            }
            log.Debug("RemoveFromRoster");
            if (!_applicationBase.XmppConnected)
            {
                log.DebugEx(1, "XMPP not connected");
                throw new NotConnectedException();
            }
            await Task.Run(() =>
            {
                try
                {
                    using (new PerformanceMonitor("XMPPLib.RemoveFromRoster", 5000))
                    {
                        _xmppLib.RemoveFromRoster_(jid.Bare);
                    }
                }
                catch (Exception exp)
                {
                    log.Error("", exp);
                }
            }).ConfigureAwait(false);
            log.DebugEx(3,"<-- RemoveFromRoster");
        }

        /// <summary>
        /// Unlike the neighbouring roster methods there is no null check, so a null jid is passed
        /// to the library and any resulting exception is logged.
        /// </summary>
        public async Task CancelSubscriptionAsync(string jid, string message)
        {
            log.Debug("CancelSubscription");
            if (!_applicationBase.XmppConnected)
            {
                log.DebugEx(1, "XMPP not connected");
                throw new NotConnectedException();
            }
            await Task.Run(() =>
            {
                try
                {
                    using (new PerformanceMonitor("XMPPLib.CancelSubscription", 5000))
                    {
                        _xmppLib.CancelSubscription_(jid, message);
                    }
                }
                catch (Exception exp)
                {
                    log.Error("", exp);
                }
            }).ConfigureAwait(false);
            log.DebugEx(3, "<-- CancelSubscription");
        }

        /// <summary>
        /// Returns the roster entry for a contact, with three outcomes: a parsed item, a
        /// placeholder when the library returns nothing, or null for null input or an exception.
        /// </summary>
        public async Task<RosterItem> GetRosterItemAsync(Jid jid)
        {
            if (jid == null)
            {
                return null;
            }
            log.Debug("GetRosterItem");
            if (!_applicationBase.XmppConnected)
            {
                log.DebugEx(1, "XMPP not connected");
                throw new NotConnectedException();
            }

            return await Task.Run(() =>
            {
                try
                {
                    string strRosterInfo;
                    //performance monitoring
                    using (new PerformanceMonitor("XMPPLib.GetRosterItem", 5000))
                    {
                        _xmppLib.GetRosterItem_(jid.Bare, out strRosterInfo);
                    }
                    log.DebugEx(3,"<-- GetRosterItem");
                    if (!string.IsNullOrWhiteSpace(strRosterInfo))
                    {
                        // The JSON is first read into RosterItemJSON and then converted by the
                        // RosterItem constructor.
                        return new RosterItem(JsonConvert.DeserializeObject<RosterItemJSON>(strRosterInfo));
                    }
                    else
                    {
                        log.Error("Result of GetRosterItem is null");
                        // A blank result still yields an item built from the bare JID with empty
                        // and zero values, so callers get a non-null object for an unknown
                        // contact.
                        return new RosterItem(jid.Bare, string.Empty, 0, false);
                    }
                }
                catch (Exception exp)
                {
                    log.Error("", exp);
                }

                log.DebugEx(3,"<-- GetRosterItem");
                return null;
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends a read receipt for messageId; note the library takes the id first and the bare
        /// recipient second, the reverse of this method's parameters.
        /// </summary>
        public async Task SendReadReceiptAsync(Jid recipient, string messageId)
        {
            if (recipient == null)
            {
                return;
            }
            log.Debug("SendReadReceipt");
            if (!_applicationBase.XmppConnected)
            {
                log.DebugEx(1, "XMPP not connected");
                throw new NotConnectedException();
            }
            await Task.Run(() =>
            {
                try
                {
                    //performance monitoring
                    using (new PerformanceMonitor("XMPPLib.SendReadReceipt", 5000))
                    {
                        _xmppLib.SendReadReceipt_(messageId, recipient.Bare);
                    }
                }
                catch (Exception exp)
                {
                    log.Error("", exp);
                }
            }).ConfigureAwait(false);
            log.DebugEx(3, "<-- SendReadReceipt");
        }

        /// <summary>
        /// Same shape as SendReadReceiptAsync, with null recipient ignored and library errors only
        /// logged.
        /// </summary>
        public async Task SendDeliveryReceiptAsync(Jid recipient, string messageId)
        {
            if (recipient == null)
            {
                return;
            }
            log.Debug("SendDeliveryReceipt");
            if (!_applicationBase.XmppConnected)
            {
                log.DebugEx(1, "XMPP not connected");
                throw new NotConnectedException();
            }
            await Task.Run(() =>
            {
                try
                {
                    //performance monitoring
                    using (new PerformanceMonitor("XMPPLib.SendDeliveryReceipt", 5000))
                    {
                        _xmppLib.SendDeliveryReceipt_(messageId, recipient.Bare);
                    }
                }
                catch (Exception exp)
                {
                    log.Error("", exp);
                }
            }).ConfigureAwait(false);
            log.DebugEx(3,"<-- SendDeliveryReceipt");
        }

        /// <summary>
        /// Serializes a chat into a ChatStore and writes it to the library store keyed by its other
        /// party; it does not need a connection.
        /// </summary>
        public async Task StoreChatSecureAsync(Chat chat, bool withoutMessages)
        {
            log.Debug("StoreChatSecure");
            await Task.Run(() =>
            {
                try
                {
                    // withoutMessages is handed to the ChatStore constructor, which decides what
                    // part of the chat is kept in the serialized form.
                    var chatStore = new ChatStore(chat, withoutMessages);

                    string sChatStore = JsonConvert.SerializeObject(chatStore);
                    using (new PerformanceMonitor("XMPPLib.StoreChat", 5000))
                    {
                        // The key is ChatStore.OtherParty, the same value LoadChatsAsync later
                        // uses as dictionary key.
                        _xmppLib.StoreChat_(chatStore.OtherParty, sChatStore);
                    }
                }
                catch (Exception exp)
                {
                    log.Error("", exp);
                }

            }).ConfigureAwait(false);
            log.DebugEx(3,"<-- StoreChatSecure");
        }

        /// <summary>
        /// Writes one message payload into the named chat's store without any connection check.
        /// </summary>
        public async Task StoreMessageSecureAsync(string chatName, string message, string messageId)
        {
            log.Debug("StoreMessageSecure");
            await Task.Run(() =>
            {
                try
                {
                    using (new PerformanceMonitor("XMPPLib.StoreMessage", 5000))
                    {
                        // The library expects the id before the payload, so message and messageId
                        // are passed in the opposite order to this method's parameters.
                        _xmppLib.StoreMessage_(chatName, messageId, message);
                    }
                }
                catch (Exception exp)
                {
                    log.Error("", exp);
                }
            }).ConfigureAwait(false);
            log.DebugEx(3,"<-- StoreMessageSecure");
        }

        /// <summary>
        /// Returns the stored payload for a message, or null when the library throws; a null out
        /// value from the library is also returned as is.
        /// </summary>
        public async Task<string> LoadMessageAsync(string otherParty, string messageId)
        {
            log.Debug("LoadMessage");

            return await Task.Run(() =>
            {
                try
                {
                    string payload;
                    using (new PerformanceMonitor("XMPPLib.LoadMessage", 5000))
                    {
                        _xmppLib.LoadMessage_(otherParty, messageId, out payload);
                    }

                    log.DebugEx(3,"<-- LoadMessage");
                    return payload;
                }
                catch (Exception exp)
                {
                    log.Error("", exp);
                }

                log.DebugEx(3,"<-- LoadMessage");
                return null;
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Deletes a stored message keyed by its other party and id; a null message or id, or an
        /// OtherParty whose IsValid() is false, only logs an error.
        /// </summary>
        public async Task DeleteMessageAsync(Message message)
        {
            log.Debug("DeleteMessage");
            if (message?.MessageId == null || !message.OtherParty.IsValid())
            {
                log.Error("DeleteMessage failed. Invalid message.");
                return;
            }
            await Task.Run(() =>
            {
                try
                {
                    using (new PerformanceMonitor("XMPPLib.DeleteMessage", 5000))
                    {
                        _xmppLib.DeleteMessage_(message.OtherParty.Bare, message.MessageId);
                    }
                }
                catch (Exception exp)
                {
                    log.Error("", exp);
                }
            }).ConfigureAwait(false);
            log.DebugEx(3,"<-- DeleteMessage");
        }

        /// <summary>
        /// Rebuilds all stored chats from their JSON payloads into a dictionary keyed by other
        /// party.
        /// </summary>
        public async Task<Dictionary<string, Chat>> LoadChatsAsync()
        {
            log.Debug("LoadChatsAsync");

            // Created outside the lambda, so entries added before an exception are kept and
            // returned instead of an empty result.
            var chats = new Dictionary<string, Chat>();

            return await Task.Run(() =>
            {
                try
                {
                    List<string> payloads;
                    using (new PerformanceMonitor("XMPPLib.LoadChats", 5000))
                    {
                        payloads = _xmppLib.LoadChats_();
                    }

                    // A null list from the library leaves the dictionary empty.
                    if (payloads != null)
                    {
                        foreach (string payload in payloads)
                        {
                            ChatStore chatStore = JsonConvert.DeserializeObject<ChatStore>(payload);
                            // Add throws on a repeated OtherParty or a payload that does not
                            // parse; the catch logs it and the loop stops, so later chats are
                            // missing from the result.
                            chats.Add(chatStore.OtherParty, new Chat(chatStore));
                        }
                    }
                }
                catch (Exception exp)
                {
                    log.Error("", exp);
                }

                log.DebugEx(3,"<-- LoadChatsAsync");
                return chats;
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Loads one stored chat by the bare JID and builds a Chat from it; returns null when
        /// nothing is stored or anything throws.
        /// </summary>
        public async Task<Chat> LoadChatAsync(Jid otherParty)
        {
            log.Debug("LoadChat");

            return await Task.Run(() =>
            {
                try
                {
                    string payload;
                    using (new PerformanceMonitor("XMPPLib.LoadChat", 5000))
                    {
                        // A null otherParty fails at .Bare inside the try, so it ends as a logged
                        // error and a null result.
                        _xmppLib.LoadChat_(otherParty.Bare, out payload);
                    }
                    log.DebugEx(3,"<-- LoadChat");
                    if (!string.IsNullOrWhiteSpace(payload))
                    {
                        var chatStore = JsonConvert.DeserializeObject<ChatStore>(payload);
                        return new Chat(chatStore);
                    }
                    else
                    {
                        log.Error("Result of JsonMessage_LoadChatSecure is null");
                    }
                }
                catch (Exception exp)
                {
                    log.Error("", exp);
                }

                log.DebugEx(3,"<-- LoadChat");
                return null;
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Reports whether the library holds a crypto context for the user; null user or an
        /// exception both give false, after the connection check.
        /// </summary>
        public async Task<bool> HasCryptoContextAsync(Jid user)
        {
            log.Debug("HasCryptoContext");
            if (!_applicationBase.XmppConnected)
            {
                log.DebugEx(1, "XMPP not connected");
                throw new NotConnectedException();
            }
            return await Task.Run(() =>
            {
                try
                {
                    // The null check is inside the lambda, so a null user still requires a
                    // connection and only then yields false.
                    if (user != null)
                    {
                        bool hasCryptoContext;
                        //performance monitoring
                        using (new PerformanceMonitor("XMPPLib.HasCryptoContext", 5000))
                        {
                            _xmppLib.HasCryptoContext_(user.Bare, out hasCryptoContext);
                        }
                        log.DebugEx(3,"<-- HasCryptoContext");
                        return hasCryptoContext;
                    }
                }
                catch (Exception exp)
                {
                    log.Error("", exp);
                }

                log.DebugEx(3,"<-- HasCryptoContext");
                return false;
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Tells the library to drop its crypto context; requires a connection, while failures in
        /// the library call are only logged.
        /// </summary>
        public async Task RemoveCryptoContextAsync()
        {
            log.Debug("RemoveCryptoContext");
            if (!_applicationBase.XmppConnected)
            {
                log.DebugEx(1, "XMPP not connected");
                throw new NotConnectedException();
            }
            await Task.Run(() =>
            {
                try
                {
                    //performance monitoring
                    using (new PerformanceMonitor("XMPPLib.RemoveCryptoContext_", 5000))
                    {
                        _xmppLib.RemoveCryptoContext_();
                    }
                }
                catch (Exception exp)
                {
                    log.Error("", exp);
                }
            }).ConfigureAwait(false);
            log.DebugEx(3,"<-- RemoveCryptoContext");
        }
    }
}
