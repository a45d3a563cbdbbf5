/*
 * Static helpers for per-user registry configuration and for formatting HubSpot fields. Settings
 * live under the current user at Defines.APP_REGISTRY_PATH plus a context. LoadValues copies the
 * stored token and an optional base URL into the PluginImpl and HubSpotApi statics, SaveValues
 * writes the token back, and DeleteValues removes a context's subtree. It also formats UTC
 * timestamps and maps call end reasons to HubSpot status and disposition values.
 */
using System;
using System.Globalization;
using Microsoft.Win32;
using PluginBase;

namespace HubSpotEventConnector
{
	class Utils
	{
		/// <summary>
		/// Joins the context directly onto the path, adding no separator; a missing key or any
		/// exception yields null.
		/// </summary>
		public static object GetRegistryValue(string context, string valueName)
		{
			string value = Defines.APP_REGISTRY_PATH + context;

			object result = null;

			try
			{
				using var regKeyAppHistory = Registry.CurrentUser.OpenSubKey(value);
				if (regKeyAppHistory == null) return null;

				result = regKeyAppHistory.GetValue(valueName);
			}
			catch (Exception)
			{
				return null;
			}

			return result;
		}

		public static void SetRegistryValue(string context, string valueName, object value)
		{
			string configKey = Defines.APP_REGISTRY_PATH + context;

			try
			{
				// CreateSubKey creates the key when it is missing, so a first save succeeds.
				using var regKeyAppHistory = Registry.CurrentUser.CreateSubKey(configKey);
				if (regKeyAppHistory == null) return;

				regKeyAppHistory.SetValue(valueName, value);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Uses CreateSubKey rather than OpenSubKey, so a missing key is created empty, leaving the
		/// token empty and the base URL at its default.
		/// </summary>
		public static void LoadValues(string context)
		{
			string configKey = string.IsNullOrEmpty(context) ?
				Defines.APP_REGISTRY_PATH :
				Defines.APP_REGISTRY_PATH + "\\" + context;

			RegistryKey regKeyAppRoot;
			try
			{
				regKeyAppRoot = Registry.CurrentUser.CreateSubKey(configKey);
			}
			catch (Exception)
			{
				return;
			}

			if (regKeyAppRoot != null)
			{
				PluginImpl.AccessToken = (string)(regKeyAppRoot.GetValue(Defines.REGISTRY_KEY_ACCESS_TOKEN) ?? string.Empty);

				string baseUrl = LoadValue(regKeyAppRoot, Defines.REGISTRY_KEY_BASE_URL);
				// An empty stored value keeps HubSpotApi's current base URL.
				if (baseUrl != string.Empty) HubSpotApi.baseUrl = baseUrl;
			}
		}

		/// <summary>
		/// Reads a plain string first. If that cast throws or the result is empty, it retries the
		/// value as a multi-string and joins it, e.g. {"a","b"} becomes "a" + NewLine + "b". Any
		/// other type gives an empty string.
		/// </summary>
		private static string LoadValue(RegistryKey regKeyAppRoot, string key)
		{
			var value = string.Empty;
			bool hasLegacyType = true;
			bool hasType = true;

			try
			{
				value = (string)(regKeyAppRoot.GetValue(key) ?? string.Empty);
			}
			catch (Exception x)
			{
				hasLegacyType = false;
				var _ = x.Message;
			}

			if (value == string.Empty)
			{
				try
				{
					if (regKeyAppRoot.GetValue(key) is string[] values)
					{
						foreach (string s in values)
						{
							if (value != string.Empty) value += Environment.NewLine;
							value += s;
						}
					}
				}
				catch (Exception x)
				{
					hasType = false;
					var _ = x.Message;
				}
			}

			return value;
		}

		public static void SaveValues(string context)
		{
			string configKey = string.IsNullOrEmpty(context) ?
				Defines.APP_REGISTRY_PATH :
				Defines.APP_REGISTRY_PATH + "\\" + context;

			RegistryKey regKeyAppRoot;
			try
			{
				regKeyAppRoot = Registry.CurrentUser.CreateSubKey(configKey);
			}
			catch (Exception)
			{
				return;
			}

			regKeyAppRoot.SetValue(Defines.REGISTRY_KEY_ACCESS_TOKEN, PluginImpl.AccessToken);
		}

		public static void DeleteValues(string context)
		{
			// An empty context returns early, so DeleteSubKeyTree never gets an empty name.
			if (string.IsNullOrEmpty(context)) return;

			string configKey = Defines.APP_REGISTRY_PATH;

			try
			{
				// The key is opened writable because DeleteSubKeyTree needs it; a missing key
				// gives null and nothing happens.
				using var subKey = Registry.CurrentUser.OpenSubKey(configKey, true);
				subKey?.DeleteSubKeyTree(context);
			}
			catch (Exception)
			{
			}
		}

		public static string GetLegacyClientSetting(string key)
		{
			// Reads from the legacy client's key, built from the whitelabel company and product
			// names.
			string SubKey = @"Software\" + Defines.WhitelabelCompanyNameShort + @"\" + Defines.WhitelabelProductName;

			string value = string.Empty;

			try
			{
				using var subKey = Registry.CurrentUser.OpenSubKey(SubKey);

				if (subKey != null)
				{
					value = (string)(subKey.GetValue(key) ?? string.Empty);
				}
			}
			catch (Exception)
			{
				return string.Empty;
			}

			return value;
		}

		public static string GetUTCTimeString(DateTime time)
		{
			// Times of Local or Unspecified kind are treated as local and converted; the output is
			// ISO 8601 with milliseconds and a Z suffix, using the invariant culture.
			return time.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Two end reasons share one disposition id, and any reason not listed gets the default id.
		/// </summary>
		public static string TranslateCallEndReasonToHubSpotDisposition(EventConnectorCallEndReason reason)
		{
			switch (reason)
			{
				case EventConnectorCallEndReason.CallEndReasonEndedByLocalOrRemoteUser: return "f240bbac-87c9-4f6e-bf70-924b57d47db7"; // Connected
				case EventConnectorCallEndReason.CallEndReasonEndedByCallerAbort: return "73a0d17f-1163-4015-bdd5-ec830791da20"; // No answer
				case EventConnectorCallEndReason.CallEndReasonEndedByNoUser: return "73a0d17f-1163-4015-bdd5-ec830791da20"; // No answer
				case EventConnectorCallEndReason.CallEndReasonEndedByRemoteBusy: return "9d9162e7-6cf3-4944-bf63-4dff82258764"; // Busy
				default: return "17b47fee-58de-441e-a44c-c6300d46f273"; // Network error
			};
		}

		/// <summary>
		/// Uses the same grouping as the disposition mapping, so status and disposition stay
		/// consistent for each end reason.
		/// </summary>
		public static string TranslateCallEndReasonToHubSpotStatus(EventConnectorCallEndReason reason)
		{
			switch (reason)
			{
				case EventConnectorCallEndReason.CallEndReasonEndedByLocalOrRemoteUser: return "COMPLETED";
				case EventConnectorCallEndReason.CallEndReasonEndedByCallerAbort: return "NO_ANSWER";
				case EventConnectorCallEndReason.CallEndReasonEndedByNoUser: return "NO_ANSWER";
				case EventConnectorCallEndReason.CallEndReasonEndedByRemoteBusy: return "BUSY";
				default: return "FAILED";
			};
		}
	}
}
