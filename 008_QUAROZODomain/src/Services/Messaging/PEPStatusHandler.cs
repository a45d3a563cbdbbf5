/*
 * Tracks the presence (PEP) state of the local user and of roster contacts, and pushes the local
 * user's own state to the XMPP interface. Outgoing changes come from screen lock, the idle timer,
 * app start or stop, phones and manual input; SetPEPStateAsync routes each of them to a global,
 * auto or phone status and stores it in the registry. Incoming states pass through
 * RequestPEPStateAsync, which merges the global and auto values into _presenceStateCache via
 * UpdatePresenceState and then raises UI and connector events in NotifyState. Per-contact
 * expiration timers re-query a contact once its auto state lapses.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using Microsoft.Win32;
using Newtonsoft.Json;
using PluginBase;
using QUAROZO.Domain.Models.IPC.OutlookMessages;
using QUAROZO.Domain.Models.Messaging;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Models.Others.Exceptions;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Services.Plugins;
using QUAROZO.Domain.Services.Settings;
using QUAROZO.Domain.Utilities;
using QUAROZO.Language;
using QUAROZO.Utilities;
using Timer = System.Timers.Timer;
using Localization = QUAROZO.Language.Localization;

namespace QUAROZO.Domain.Services.Messaging;

/// <summary>
/// Used as a singleton through Instance(). The private constructor fills the client-prefix list and
/// subscribes to session lock and unlock events.
/// </summary>
public class PEPStatusHandler
{
	private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

	public const int XMPP_PRESENCE_STATE_UNKNOWN = -1;

	public const int XMPP_PRESENCE_STATE_AVAILABLE = 0;

	public const int XMPP_PRESENCE_STATE_AVAILABLE_TO_CHAT = 1;

	public const int XMPP_PRESENCE_STATE_AWAY = 2;

	public const int XMPP_PRESENCE_STATE_DND = 3;

	public const int XMPP_PRESENCE_STATE_EXTENDED_AWAY = 4;

	public const int XMPP_PRESENCE_STATE_UNAVAILABLE = 5;

	/// <summary>
	/// Expiration timers keyed by bare JID. Each timer is created once per contact and then reused
	/// by StartExpirationTimer.
	/// </summary>
	public Dictionary<string, Timer> _expirationTimers = new Dictionary<string, Timer>();

	/// <summary>
	/// Resource-name prefixes checked by HasOnlyCryptoCompatibleClients; matching uses StartsWith,
	/// so versioned resource suffixes still match.
	/// </summary>
	private List<string> _oldClientsWhitelist = new List<string>();

	/// <summary>
	/// Last known state per contact, keyed by "Username@Server". Access is guarded by
	/// s_stateCacheMutex.
	/// </summary>
	private Dictionary<string, PresenceInfo> _presenceStateCache = new Dictionary<string, PresenceInfo>();

	/// <summary>
	/// The semaphore is not reentrant. Code that holds it must not call UpdatePresenceState or
	/// RequestPEPStateAsync, because both acquire it again.
	/// </summary>
	private static readonly SemaphoreSlim s_stateCacheMutex = new SemaphoreSlim(1, 1);

	private SystemIdleTimer _idleTimer;

	public string CurrentPEPStatusMessage { get; set; }

	public int CurrentPEPStatus { get; set; }

	private ApplicationBaseX _applicationBase;

	/// <summary>
	/// Known resources per bare JID, filled by PresenceHandler.HandlePresenceStateAsync.
	/// </summary>
	public ConcurrentDictionary<string, HashSet<string>> _userResources = new ConcurrentDictionary<string, HashSet<string>>();

	/// <summary>
	/// Makes AppStartActionsAsync run only once.
	/// </summary>
	public bool _executeXMPPStartActions = true;

	private PEPStatusHandler()
	{
		_applicationBase = ApplicationBaseX.Instance();
		_oldClientsWhitelist.Add("cloudPhone");
		_oldClientsWhitelist.Add("MIKATEL");
		_oldClientsWhitelist.Add("TeamSIP");
		_oldClientsWhitelist.Add("PMG");
		_oldClientsWhitelist.Add("Cloud PC-phone");
		_oldClientsWhitelist.Add("trilan business phone");
		_oldClientsWhitelist.Add("CloudFon4All");
		_oldClientsWhitelist.Add("mx3cloud");
		_oldClientsWhitelist.Add("CrossPBX CHEAP");
		_oldClientsWhitelist.Add("Managed Com Business");
		_oldClientsWhitelist.Add("IT-Fone Centrex");
		_applicationBase.EVENTS.SessionChanged += OnSessionChanged;
	}

	public static PEPStatusHandler Instance()
	{
		return Singleton<PEPStatusHandler>.Instance;
	}

	private async void OnSessionChanged(AppEvents.SessionChangedEventArgs e)
	{
		switch (e.Reason)
		{
		case SessionChangedReason.SessionLock:
			// State 2 is the away value, the same value the idle timer uses. SetPEPStateAsync
			// gives it a 10-day expiry for the screen-lock source.
			if (_applicationBase.Settings.GetBoolValue(typeof(SettingScreenlockAutoAway)) == true)
			{
				log.Debug("Set presence away because of screen locked");
				await SetPEPStateAsync(2, _applicationBase.Settings.GetStringValue(typeof(SettingScreenlockAutoAwayMessage)), PresenceStateSourceType.Screenlock);
			}
			break;
		case SessionChangedReason.SessionUnlock:
			if (_applicationBase.Settings.GetBoolValue(typeof(SettingScreenlockAutoAway)) == true)
			{
				log.Debug("Set presence available because of screen unlocked");
				await SetPEPStateAsync(1, string.Empty, PresenceStateSourceType.Screenlock);
			}
			break;
		}
	}

	/// <summary>
	/// Returns false as soon as any known resource of the bare JID starts with a listed prefix. A
	/// JID with no recorded resources counts as compatible.
	/// </summary>
	public bool HasOnlyCryptoCompatibleClients(Jid jid)
	{
		string bare = jid.Bare;
		if (_userResources.TryGetValue(bare, out var value))
		{
			foreach (string resource in value)
			{
				foreach (string oldClient in _oldClientsWhitelist)
				{
					if (resource.StartsWith(oldClient))
					{
						return false;
					}
				}
			}
		}
		return true;
	}

	public void ActivateIdleTimer()
	{
		// The setting is in minutes and falls back to 1; SystemIdleTimer takes seconds, so 5
		// minutes becomes 300.
		int idleMinutes = _applicationBase.Settings.GetIntValue(typeof(SettingIdleAutoAwayTime)).GetValueOrDefault(1);
		_idleTimer = new SystemIdleTimer(idleMinutes * 60, OnIdleTimerCallback);
	}

	public void DeactivateIdleTimer()
	{
		_idleTimer?.StopTimer();
	}

	public int IdleAutoAwayTime
	{
		// Has no effect until ActivateIdleTimer has created the timer.
		set
		{
			if (_idleTimer != null)
			{
				_idleTimer.IdleTimeLimit = value * 60;
			}
		}
	}

	private async void OnIdleTimerCallback(object sender, SystemIdleTimerEventArgs e)
	{
		if (_applicationBase.Settings.GetBoolValue(typeof(SettingIdleAutoAway)) != true)
		{
			return;
		}
		// When the limit is reached the state is set to away for 10 days; any other callback sets
		// available with no expiry.
		if (e.LimitReached)
		{
			DateTime utcNow = DateTime.UtcNow;
			long validUntilTimestamp = new DateTimeOffset(utcNow.AddDays(10.0)).ToUnixTimeMilliseconds();
			string pepMessage = _applicationBase.Settings.GetStringValue(typeof(SettingIdleAutoAwayMessage));
			await SetPEPStateAsync(2, pepMessage ?? string.Empty, PresenceStateSourceType.Idle, validUntilTimestamp);
		}
		else
		{
			await SetPEPStateAsync(1, string.Empty, PresenceStateSourceType.Idle);
		}
	}

	/// <summary>
	/// Sends the local user's state to the XMPP interface in the slot chosen by source, then stores
	/// state, message and source in the registry so GetPEPStateSource can read the source back.
	/// This is a no-op when there is no XMPP interface. NotConnectedException is swallowed; other
	/// exceptions reach the caller.
	/// </summary>
	public async Task SetPEPStateAsync(int state, string message, PresenceStateSourceType source, long validUntilTimestamp = 0L)
	{
		if (_applicationBase.XMPPInterface == null)
		{
			return;
		}
		try
		{
			DateTime now = DateTime.UtcNow;
			bool pepStateCaching = true;
			switch (source)
			{
			case PresenceStateSourceType.Manually:
				// A manual change first resets the auto status to available with no expiry, so an
				// older idle or screen-lock state cannot override the new global one.
				await _applicationBase.XMPPInterface.SetAutoPEPStatusAsync(1, string.Empty, 0L);
				await _applicationBase.XMPPInterface.SetGlobalPEPStatusAsync(state, message);
				break;
			case PresenceStateSourceType.InternalReset:
				pepStateCaching = false;
				await _applicationBase.XMPPInterface.SetGlobalPEPStatusAsync(state, message);
				break;
			case PresenceStateSourceType.Outlook:
				await _applicationBase.XMPPInterface.SetAutoPEPStatusAsync(state, message, validUntilTimestamp);
				break;
			case PresenceStateSourceType.Idle:
				await _applicationBase.XMPPInterface.SetAutoPEPStatusAsync(state, message, validUntilTimestamp);
				break;
			case PresenceStateSourceType.AppStart:
			case PresenceStateSourceType.AppStop:
				await _applicationBase.XMPPInterface.SetGlobalPEPStatusAsync(state, message);
				break;
			case PresenceStateSourceType.Screenlock:
			{
				// Uses the caller's timestamp when one is given, otherwise now plus 10 days in
				// Unix milliseconds.
				now = now.AddDays(10.0);
				long expiration = new DateTimeOffset(now).ToUnixTimeMilliseconds();
				await _applicationBase.XMPPInterface.SetAutoPEPStatusAsync(state, message, (validUntilTimestamp > 0L) ? validUntilTimestamp : expiration);
				break;
			}
			case PresenceStateSourceType.OnPhone:
			{
				pepStateCaching = false;
				now = now.AddMinutes(5.0);
				long expiration = new DateTimeOffset(now).ToUnixTimeMilliseconds();
				// Only source state 4 marks the phone status as 2 with a 5-minute expiry; any
				// other state sends 1 with no expiry. Phone states are never written to the
				// registry.
				await _applicationBase.XMPPInterface.SetPhonePEPStatusAsync((state == 4) ? 2 : 1, (state == 4) ? expiration : 0);
				break;
			}
			}
			if (pepStateCaching)
			{
				RegistryUtils.SetRegistryValue(Constants.RegistryPathClient, "currentPEPStatus", state);
				RegistryUtils.SetRegistryValue(Constants.RegistryPathClient, "currentPEPMessage", message);
				RegistryUtils.SetRegistryValue(Constants.RegistryPathClient, "currentPEPSource", (int)source);
			}
		}
		catch (NotConnectedException)
		{
		}
	}

	/// <summary>
	/// Fetches a contact's PEP status and resolves a single state. It starts from the global state
	/// and lets the auto state override it only while that state is unexpired and numerically
	/// higher. For example, global 1 with auto 2 valid until the future gives state 2 and that
	/// expiry. The result is cached and notified, and an expiration timer is armed. It returns null
	/// when there is no interface, the query fails, or nothing usable is known.
	/// </summary>
	public async Task<Tuple<string, int, bool>> RequestPEPStateAsync(Jid user, string xmppMessage, int xmppState)
	{
		if (_applicationBase.XMPPInterface == null)
		{
			return null;
		}
		log.DebugEx(1, "RequestPEPStateAsync: " + user.Bare);
		try
		{
			// Item1 is the success flag; Rest.Item1 carries the phone validity timestamp.
			if (await _applicationBase.XMPPInterface?.GetPEPStatusAsync(user.Bare) is Tuple<bool, int, string, int, string, long, int, Tuple<long>> tuple && tuple.Item1)
			{
				int globalState = tuple.Item2;
				string globalMessage = tuple.Item3;
				int autoState = tuple.Item4;
				string autoMessage = tuple.Item5;
				long autoValidUntil = tuple.Item6;
				int phoneState = tuple.Item7;
				long phoneValidUntil = tuple.Rest.Item1;
				int pepState = TranslateXmppPresence2PepPresence(xmppState);
				string pepMessage = xmppMessage;
				long validUntil = 0L;
				bool onPhone = false;
				if (globalState != 0 || autoState != 0)
				{
					pepState = globalState;
					pepMessage = globalMessage;
					long now = new DateTimeOffset(DateTime.UtcNow).ToUnixTimeMilliseconds();
					if (autoValidUntil != 0L && autoValidUntil > now && autoState > pepState)
					{
						pepState = autoState;
						pepMessage = autoMessage;
						validUntil = autoValidUntil;
					}
					// The on-phone flag is only computed when a global or auto state is present.
					if (phoneValidUntil != 0L && phoneValidUntil > now && phoneState == 2)
					{
						onPhone = true;
					}
				}
				else
				{
					log.Warn("PEP status unknown. Message: " + globalMessage + ", user: " + user.Bare);
					// With no PEP state, the XMPP presence is used instead: for example, XMPP 2
					// keeps state 2 and the XMPP message. An XMPP value that translates to 0
					// (unavailable or unknown) yields null and is not cached.
					if (pepState == 0)
					{
						return null;
					}
				}
				log.DebugEx(1, "Got PEP status from: " + user.Bare + " Status: " + pepState + " Statustext: " + pepMessage);
				UpdatePresenceState(user, pepMessage, pepState, validUntil, onPhone);
				if (validUntil > 0)
				{
					long nowTimestamp = new DateTimeOffset(DateTime.UtcNow).ToUnixTimeMilliseconds();
					if (validUntil > nowTimestamp)
					{
						long timeout = validUntil - nowTimestamp;
						StartExpirationTimer(user, timeout);
					}
				}
				return new Tuple<string, int, bool>(pepMessage, pepState, onPhone);
			}
		}
		catch (NotConnectedException)
		{
		}
		catch (Exception ex)
		{
			log.Error("", ex);
		}
		return null;
	}

	public int GetPEPStateSource(string from)
	{
		if (from == _applicationBase.MyJid.Bare)
		{
			// A missing registry value becomes int.MinValue. Any JID other than the local user's
			// gets 0.
			return Convert.ToInt32(RegistryUtils.GetRegistryValue(Registry.CurrentUser, Constants.RegistryPathClient, "currentPEPSource") ?? ((object)int.MinValue));
		}
		return 0;
	}

	private void StopExpirationTimer(Jid user)
	{
		if (_expirationTimers.TryGetValue(user.Bare, out var value))
		{
			value.Stop();
			_expirationTimers.Remove(user.Bare);
		}
	}

	/// <summary>
	/// A timeout above int.MaxValue milliseconds (about 24.8 days) is capped, and a negative
	/// timeout becomes 0. An existing timer is stopped and re-armed rather than replaced.
	/// </summary>
	private void StartExpirationTimer(Jid user, long timeout)
	{
		if (user == null || !user.IsValid())
		{
			return;
		}
		if (!_expirationTimers.TryGetValue(user.Bare, out var value))
		{
			value = new Timer();
			value.Elapsed += delegate(object sender, ElapsedEventArgs e)
			{
				StateExpirationTimer_Tick(sender, e, user);
			};
			_expirationTimers.Add(user.Bare, value);
		}
		else
		{
			value.Stop();
		}
		if (timeout > int.MaxValue)
		{
			timeout = int.MaxValue;
			log.Warn("Timer value too big. Limited to Int32.MaxValue");
		}
		if (timeout < 0)
		{
			timeout = 0L;
			log.Warn("Timer value must not be less than zero");
		}
		value.Interval = timeout;
		value.Start();
	}

	private async void StateExpirationTimer_Tick(object sender, EventArgs e, Jid user)
	{
		// Returns early when the timer was already removed by StopExpirationTimer. The Stop call
		// is needed because System.Timers.Timer repeats by default.
		if (!_expirationTimers.TryGetValue(user.Bare, out var value))
		{
			return;
		}
		value.Stop();
		PresenceInfo presenceInfo = await GetPresenceInfoAsync(user);
		if (presenceInfo == null)
		{
			return;
		}
		long now = new DateTimeOffset(DateTime.UtcNow).ToUnixTimeMilliseconds();
		if (presenceInfo.ValidUntil > now)
		{
			StartExpirationTimer(user, presenceInfo.ValidUntil);
			return;
		}
		// After the state has lapsed, the timer is discarded and the contact is queried again with
		// an unknown XMPP state.
		StopExpirationTimer(user);
		await RequestPEPStateAsync(user, string.Empty, -1);
	}

	/// <summary>
	/// Maps XMPP presence to the PEP scale used here. XMPP 0 and 1 become 1, 2 and 3 are kept, and
	/// 5 or any unknown value (including -1) becomes 0.
	/// </summary>
	public static int TranslateXmppPresence2PepPresence(int xmppPresence)
	{
		switch (xmppPresence)
		{
		case 0:
		case 1:
			return 1;
		case 2:
			return 2;
		case 5:
			return 0;
		case 3:
			return 3;
		default:
			return 0;
		}
	}

	/// <summary>
	/// Returns the configured close status (0 when unset) and message, or null when the
	/// close-status setting is off.
	/// </summary>
	public Tuple<int, string> CheckForCloseStatus()
	{
		if (_applicationBase.Settings.GetBoolValue(typeof(SettingStatusOnClose)) == true)
		{
			return new Tuple<int, string>(_applicationBase.Settings.GetIntValue(typeof(SettingStatusOnCloseStatus)) ?? 0, _applicationBase.Settings.GetStringValue(typeof(SettingStatusOnCloseMessage)));
		}
		return null;
	}

	public async Task AppCloseActionsAsync()
	{
		DeactivateIdleTimer();
		if (CheckForCloseStatus() != null)
		{
			log.Debug("Set presence away because of app close or logoff or system shutdown");
			await SetPEPStateAsync(_applicationBase.Settings.GetIntValue(typeof(SettingStatusOnCloseStatus)) ?? 0, _applicationBase.Settings.GetStringValue(typeof(SettingStatusOnCloseMessage)), PresenceStateSourceType.AppStop);
		}
	}

	public async Task<bool> AppStartActionsAsync()
	{
		// The flag is cleared before the setting is checked, so a later call returns false even
		// when the first call set nothing.
		if (_executeXMPPStartActions)
		{
			_executeXMPPStartActions = false;
			if (_applicationBase.Settings.GetBoolValue(typeof(SettingStatusOnStart)) == true)
			{
				await SetPEPStateAsync(1, _applicationBase.Settings.GetStringValue(typeof(SettingStatusOnStartMessage)), PresenceStateSourceType.AppStart);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Re-raises notifications for every cached contact. NotifyState runs while the semaphore is
	/// held, so handlers must not re-enter the cache.
	/// </summary>
	public void DumpStates()
	{
		s_stateCacheMutex.Wait();
		try
		{
			foreach (KeyValuePair<string, PresenceInfo> item in _presenceStateCache)
			{
				NotifyState(Utils.CreateJid(item.Key), item.Value.Statemessage, item.Value.State, item.Value.OnPhone);
			}
		}
		finally
		{
			s_stateCacheMutex.Release();
		}
	}

	public void RequestState(Jid jid)
	{
		s_stateCacheMutex.Wait();
		try
		{
			if (jid != null && jid.IsValid() && _presenceStateCache.TryGetValue(jid.Username + "@" + jid.Server, out var value))
			{
				NotifyState(jid, value.Statemessage, value.State, value.OnPhone);
			}
		}
		finally
		{
			s_stateCacheMutex.Release();
		}
	}

	private void NotifyState(Jid jid, string message, int state, bool onPhone)
	{
		// A state of -1 is never announced. The local user's state also updates the Current*
		// properties, raises the own-state event with its registry source, and sends a JSON
		// PresenceState over OutlookPlug. UI events are posted through the WPF dispatcher.
		if (state != -1)
		{
			bool isOwnState = false;
			if (_applicationBase.MyJid?.Bare == jid.Bare)
			{
				CurrentPEPStatusMessage = message;
				CurrentPEPStatus = state;
				PresenceStateSourceType source = (PresenceStateSourceType)GetPEPStateSource(jid.Bare);
				Application.Current.Dispatcher.BeginInvoke(new Action(() =>
				{
					_applicationBase.EVENTS.RaiseMyPEPStateChanged(new AppEvents.MyPEPStateChangedEventArgs(message, state, source));
				}));
				isOwnState = true;
			}
			Application.Current.Dispatcher.BeginInvoke(new Action(() =>
			{
				_applicationBase.EVENTS.RaisePEPStatusChanged(jid, message, state, onPhone);
			}));
			if (isOwnState)
			{
				EventConnectorManager.Instance().NotifyMyPresenceStateChangedAsync(_applicationBase, new EventConnectorPresenceInfo
				{
					Jid = jid.Bare,
					State = state,
					Message = message
				});
				_applicationBase.OutlookPlug.SendMessage(PresenceState.ID, JsonConvert.SerializeObject(new PresenceState
				{
					Message = message,
					State = state
				}));
			}
			else
			{
				EventConnectorManager.Instance().NotifyPresenceStateChangedAsync(_applicationBase, new EventConnectorPresenceInfo
				{
					Jid = jid.Bare,
					State = state,
					Message = message
				});
			}
		}
	}

	/// <summary>
	/// Replaces the cache entry, storing non-positive states as 0 with an empty message. It then
	/// notifies outside the lock using the raw state and message.
	/// </summary>
	public void UpdatePresenceState(Jid from, string message, int state, long validUntil, bool onPhone)
	{
		s_stateCacheMutex.Wait();
		_presenceStateCache.Remove(from.Username + "@" + from.Server);
		PresenceInfo presenceInfo = new PresenceInfo
		{
			Jid = from.Bare,
			State = ((state > 0) ? state : 0),
			Statemessage = ((state > 0) ? message : string.Empty),
			ValidUntil = validUntil,
			OnPhone = onPhone
		};
		_presenceStateCache.Add(from.Username + "@" + from.Server, presenceInfo);
		s_stateCacheMutex.Release();
		NotifyState(from, message, state, onPhone);
	}

	public async Task<PresenceInfo> GetPresenceInfoAsync(Jid jid)
	{
		if (jid == null || !jid.IsValid())
		{
			return null;
		}
		// The lock is released before RequestPEPStateAsync is awaited, because that path takes the
		// same semaphore in UpdatePresenceState. A cached entry with a blank message gets the
		// localized default for its state.
		s_stateCacheMutex.Wait();
		PresenceInfo presenceInfo = null;
		if (_presenceStateCache.TryGetValue(jid.Username + "@" + jid.Server, out var value))
		{
			presenceInfo = new PresenceInfo
			{
				Jid = jid.Bare,
				State = ((value.State > 0) ? value.State : 0),
				Statemessage = ((value.State > 0) ? (string.IsNullOrWhiteSpace(value.Statemessage) ? GetStateMessageDefault(value.State) : value.Statemessage) : string.Empty)
			};
		}
		s_stateCacheMutex.Release();
		if (presenceInfo == null)
		{
			Tuple<string, int, bool> tuple = await RequestPEPStateAsync(jid, string.Empty, -1);
			if (tuple != null)
			{
				presenceInfo = new PresenceInfo
				{
					Jid = jid.Bare,
					Statemessage = tuple.Item1,
					State = tuple.Item2,
					ValidUntil = 0L,
					OnPhone = tuple.Item3
				};
			}
		}
		return presenceInfo;
	}

	public static string GetStateMessageDefault(int state)
	{
		return state switch
		{
			1 => Localization.GetString("PresenceAvailableMessage"), 
			2 => Localization.GetString("PresenceAwayMessage"), 
			3 => Localization.GetString("PresenceDnDMessage"), 
			_ => string.Empty, 
		};
	}

	public async Task RequestRosterItemPEPStatesAsync()
	{
		// Quotes are stripped from each roster entry, and each contact is queried in sequence with
		// an unknown XMPP state. Contacts with no PEP data therefore return null and stay out of
		// the cache.
		List<string> list = await _applicationBase.XMPPInterface.GetRosterAsync();
		if (list == null)
		{
			return;
		}
		foreach (string rosterItem in list)
		{
			string bareJid = rosterItem.Replace("\"", "");
			await RequestPEPStateAsync(new Jid(bareJid), string.Empty, XMPP_PRESENCE_STATE_UNKNOWN);
		}
	}
}
