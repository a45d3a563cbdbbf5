/*
 * Handles incoming presence for contacts and translates between chat-state codes and local
 * presence codes. HandlePresenceStateAsync records which resources of a bare JID are online in the
 * shared PEPStatusHandler resource map, then delegates state resolution to that handler.
 * GetPepMessages supplies the selectable status messages from settings or localized defaults.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using QUAROZO.Domain.Models.Messaging;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Services.Settings;
using QUAROZO.Language;

namespace QUAROZO.Domain.Services.Messaging;

public class PresenceHandler
{
	private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

	private ApplicationBaseX _applicationBase;

	public enum StateType
	{
		Global,
		Auto,
		Phone
	}

	public PresenceHandler()
	{
		_applicationBase = ApplicationBaseX.Instance();
	}

	public async Task HandlePresenceStateAsync(Jid from, string message, int state)
	{
		if (from == null || !from.IsValid())
		{
			return;
		}
		string bare = from.Bare;
		// The set is shared with PEPStatusHandler. If another thread adds the key first, TryAdd
		// fails and this call keeps updating its own unregistered set.
		if (!PEPStatusHandler.Instance()._userResources.TryGetValue(bare, out var value))
		{
			value = new HashSet<string>();
			PEPStatusHandler.Instance()._userResources.TryAdd(bare, value);
		}
		// XMPP state 5 is the unavailable value, so that resource is dropped. Any other state
		// records the resource as present.
		if (state == 5)
		{
			value.Remove(from.Resource);
		}
		else
		{
			value.Add(from.Resource);
		}
		await PEPStatusHandler.Instance().RequestPEPStateAsync(from, message, state);
	}

	/// <summary>
	/// Maps the single-bit codes 1, 2, 4, 8 and 16 to local values 5 through 9; any other input
	/// gives 0.
	/// </summary>
	public static int TranslateChatState2LocalPresence(int chatState)
	{
		switch (chatState)
		{
		case 1:
			return 5;
		case 2:
			return 6;
		case 4:
			return 7;
		case 8:
			return 8;
		case 16:
			return 9;
		default:
			return 0;
		}
	}

	/// <summary>
	/// The reverse of TranslateChatState2LocalPresence. Local values 5 through 9 map back to 1, 2,
	/// 4, 8 and 16; anything else gives 32.
	/// </summary>
	public static int TranslateLocalPresence2ChatState(int value)
	{
		switch (value)
		{
		case 5:
			return 1;
		case 6:
			return 2;
		case 7:
			return 4;
		case 8:
			return 8;
		case 9:
			return 16;
		default:
			return 32;
		}
	}

	public List<string> GetPepMessages()
	{
		List<string> list = null;
		string stringValue = _applicationBase.Settings.GetStringValue(typeof(SettingPepDefaultMessages));
		// The setting holds Base64 of a UTF-8 JSON string array. A blank value or the literal
		// "empty" yields three localized defaults, and a decode failure is logged and returns
		// null.
		if (!string.IsNullOrWhiteSpace(stringValue) && stringValue != "empty")
		{
			try
			{
				log.Info("Reading PEP messages");
				byte[] bytes = Convert.FromBase64String(stringValue);
				list = JsonConvert.DeserializeObject<List<string>>(Encoding.UTF8.GetString(bytes, 0, bytes.Length));
			}
			catch (Exception exception)
			{
				log.Error("Unable reading PEP messages", exception);
			}
		}
		else
		{
			log.Info("Setting default PEP messages");
			list = new List<string>();
			list.Add(Localization.GetString("Settings_Default_PEPMessage_1"));
			list.Add(Localization.GetString("Settings_Default_PEPMessage_2"));
			list.Add(Localization.GetString("Settings_Default_PEPMessage_3"));
		}
		return list;
	}
}
