/*
 * Loads, saves, lists and deletes login profiles kept as subkeys of the current user's registry.
 * Each profile lives under a '#'-prefixed key below Constants.RegistryPathLoginProfiles, and
 * secrets pass through DataProtection on the way in and out. GetCurrentLoginProfile reads the
 * selected profile name and loads it with Load. If that fails, it migrates a profile from an older
 * registry location through GetLegacyLoginProfile and LoadLegacy, then stores it with Save. Save
 * first calls DeleteOldIdentical, which scans GetLoginProfilesList and removes an existing entry
 * with the same identity, so repeated saves do not pile up duplicates.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Win32;
using QUAROZO.Domain.Models.Messaging;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Utilities;
using QUAROZO.Utilities;
using static QUAROZO.Utilities.RegistryUtils;

namespace QUAROZO.Domain.Models.Others;

public class LoginProfile
{
    /// <summary>
    /// One logger shared by all instances, resolved once for the declaring type.
    /// </summary>
    private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    public string? Name { get; set; }
    public string? Server { get; set; } /* legacy property */
    public string? LoginUsername { get; set; } /* Username used for login sso or form login*/
    public string? Username { get; set; } /* username */
    public string? Password { get; set; }
    public string? AccessToken { get; set; } /* bearer token */
    public string? RefreshToken { get; set; }
    public string? DeviceId { get; set; }
    public Jid? Jid { get; set; }
    public bool UseHttpProxy { get; set; }

    public string? HttpProxyAddress { get; set; }

    public int HttpProxyPort { get; set; } = 0;

    public string? HttpProxyUsername { get; set; }

    public string? HttpProxyPassword { get; set; }

    public bool SavePassword { get; set; }

    public string? LoginProfileInfo
    {
        get { return LoginUsername + " (" + Server + ")"; }
    }


    /// <summary>
    /// Returns null only when neither the current store nor the legacy location yields a profile; a
    /// blank or missing registry name makes Load return null straight away, so the legacy path is
    /// tried.
    /// </summary>
    public static LoginProfile? GetCurrentLoginProfile()
    {
        string loginProfileName =
            Convert.ToString(GetRegistryValue(Registry.CurrentUser, Constants.RegistryPathClient,
                "currentLoginProfile") ?? string.Empty);

        LoginProfile? profile = Load(loginProfileName);

        if (profile == null)
        {
            // Legacy fallback: a profile found there is migrated by saving it into the current
            // store.
            profile = GetLegacyLoginProfile();
            if (profile == null)
            {
                log.Error("Login profile not found: " + loginProfileName);
                return null;
            }

            profile.Save();
        }

        // A non-numeric Username is only logged; the profile is still returned to the caller.
        if (!long.TryParse(profile?.Username, out _))
        {
            log.Error("Ungültiges Login-Profil. Username ist nicht numerisch: " + profile.Username + " (bitte Benutzerprofil löschen und am Server neu anmelden)");
        }

        return profile;
    }


    /// <summary>
    /// Builds the list from the registry subkeys under the profiles path, loading each one through
    /// Load.
    /// </summary>
    public static List<LoginProfile> GetLoginProfilesList()
    {
        List<LoginProfile?> list = new List<LoginProfile?>();
        string loginProfilesListPath = Constants.RegistryPathLoginProfiles;
        try
        {
            // Only subkeys whose names start with '#' are profiles; a subkey that Load cannot read
            // adds a null entry, which callers such as DeleteOldIdentical skip.
            foreach (string name in GetKeyList(loginProfilesListPath))
                if (name.StartsWith('#'))
                {
                    LoginProfile? profile = LoginProfile.Load(name);
                    list.Add(profile);
                }
        }
        catch (Exception)
        {
            // On a registry error the profiles collected so far are still returned, so the result
            // can be partial or empty.
            log.Error("Error reading login profiles list from registry path " + loginProfilesListPath);
        }

        return list;
    }

    /// <summary>
    /// Reads the profile name selected under the older registry location and loads it with
    /// LoadLegacy; null means nothing usable was found there.
    /// </summary>
    private static LoginProfile? GetLegacyLoginProfile()
    {
        string loginProfileName =
            Convert.ToString(GetRegistryValue(Registry.CurrentUser, @"Software\Quarolin\TeamSIP 2go\",
                "currentLoginProfile") ?? string.Empty);

        LoginProfile? profile = LoginProfile.LoadLegacy(loginProfileName);

        if (profile == null)
        {
            log.Error("Legacy login profile not found: " + loginProfileName);
            return null;
        }

        return profile;
    }

    /// <summary>
    /// Maps the older value names (loginAddress, loginPassword, ...) onto a new instance; any
    /// exception or a missing key yields null.
    /// </summary>
    private static LoginProfile? LoadLegacy(string name)
    {
        log.Debug("load legacy login profile: " + name);
        if (string.IsNullOrWhiteSpace(name)) return null;

        string loginProfilesRegistryPath = @"Software\Quarolin\TeamSIP 2go\LoginProfiles\";

        LoginProfile tl = new LoginProfile();
        string profileRegistryPath = loginProfilesRegistryPath + name;

        try
        {
            using RegistryKey? profileKey = Registry.CurrentUser.OpenSubKey(profileRegistryPath);
            if (profileKey == null)
            {
                log.Error("Unable loading login profile: " + name);
                return null;
            }

            tl.Server = (string?)ReadValue(profileKey, "loginAddress");
            tl.LoginUsername = (string?)ReadValue(profileKey, "loginUsername");
            tl.Username = (string?)ReadValue(profileKey, "username");
            // Older profiles may lack "username", so LoginUsername stands in for it.
            if (string.IsNullOrWhiteSpace(tl.Username)) tl.Username = tl.LoginUsername;
            string encryptedPassword = (string?)ReadValue(profileKey, "loginPassword");
            TEAEncryption tea = new TEAEncryption();
            // The stored password is decrypted with TEAEncryption and a fixed key, unlike Load,
            // which uses DataProtection.
            tl.Password = tea.Decrypt(encryptedPassword, "<LEGACY_PASSWORD_KEY>");

            string jidStr = (string?)ReadValue(profileKey, "jid");
            if (!string.IsNullOrWhiteSpace(jidStr))
                tl.Jid = new Jid(jidStr);
            else
                tl.Jid = null;

            if (!string.IsNullOrWhiteSpace(tl.Server) && !string.IsNullOrWhiteSpace(tl.Username))
            {
                tl.Name = tl.Username + "@";
                if (tl.Server.StartsWith("https://"))
                {
                    tl.Name += tl.Server.Remove(0, "https://".Length);
                    if (tl.Name.EndsWith("/")) tl.Name = tl.Name.Remove(tl.Name.Length - 1);
                }
            }
        }
        catch (Exception ex)
        {
            log.Error("Unable loading login profile: " + name, ex);
            return null;
        }

        return tl;
    }

    /// <summary>
    /// Reads one profile from the registry; registryPath defaults to
    /// Constants.RegistryPathLoginProfiles when blank, and a blank name, missing key or read error
    /// returns null.
    /// </summary>
    public static LoginProfile? Load(string name, string registryPath = "")
    {
        log.Debug("load login profile: " + name);
        if (String.IsNullOrWhiteSpace(name))
        {
            return null;
        }

        if (string.IsNullOrWhiteSpace(registryPath))
        {
            registryPath = Constants.RegistryPathLoginProfiles;
        }

        var p = new LoginProfile() {
            Name = name
        };

        // "abc" and "#abc" both open the key "#abc", while Name keeps the argument exactly as
        // passed.
        var sName = name.StartsWith('#') ? name : "#" + name;
        string profileRegistryPath = registryPath + sName;

        try
        {
            using RegistryKey? profileKey = Registry.CurrentUser.OpenSubKey(profileRegistryPath);
            if (profileKey == null)
            {
                log.Error("Unable loading login profile: " + name);
                return null;
            }

            p.Server = (string?)ReadValue(profileKey, "address");
            p.LoginUsername = (string?)ReadValue(profileKey, "loginUsername");
            p.Username = (string?)ReadValue(profileKey, "username");
            // Secret values are stored protected and are unprotected here.
            p.Password = DataProtection.Unprotect((string?)ReadValue(profileKey, "password"));
            p.AccessToken = DataProtection.Unprotect((string?)ReadValue(profileKey, "accessToken"));
            p.RefreshToken = DataProtection.Unprotect((string?)ReadValue(profileKey, "refreshToken"));
            // UseHttpProxy is true only for the exact string "true", while a missing savePassword
            // value counts as true.
            p.UseHttpProxy = (string?)ReadValue(profileKey, "useHttpProxy") == "true" ? true : false;
            p.SavePassword = ((string?)ReadValue(profileKey, "savePassword") ?? "true") == "true" ? true : false;
            p.HttpProxyAddress = (string?)ReadValue(profileKey, "httpProxyAddress");
            // A missing port value reads as 0.
            p.HttpProxyPort = (int?)(ReadValue(profileKey, "httpProxyPort") ?? 0) ?? 0;
            p.HttpProxyUsername = (string?)ReadValue(profileKey, "httpProxyUsername");
            string protectedHttpPw = (string?)(ReadValue(profileKey, "httpProxyPassword") ?? String.Empty) ?? string.Empty;
            // A blank stored proxy password becomes an empty string without calling Unprotect.
            p.HttpProxyPassword = string.IsNullOrWhiteSpace(protectedHttpPw) ? string.Empty : DataProtection.Unprotect(protectedHttpPw);

            string jidStr = (string?)ReadValue(profileKey, "jid");
            // An empty or missing jid leaves Jid null; Save writes an empty string when Jid is
            // null.
            if (!string.IsNullOrWhiteSpace(jidStr))
                p.Jid = new Jid(jidStr);
            else
                p.Jid = null;
        }
        catch (Exception ex)
        {
            log.Error("Unable loading login profile: " + name, ex);
            return null;
        }

        return p;
    }

    /// <summary>
    /// Writes every field under "#" + Name, creating the key first; returns false if any write
    /// throws, after the key may already exist with some values written.
    /// </summary>
    public bool Save()
    {
        // Runs before writing, so an identical entry under another name is removed and replaced by
        // this one.
        DeleteOldIdentical();
        string profileRegistryPath = Constants.RegistryPathLoginProfiles + "#" + Name;
        RegistryCreateKey(Registry.CurrentUser, profileRegistryPath);

        string profileKeyPath = (profileRegistryPath);
        try
        {
            using RegistryKey? profileKey = Registry.CurrentUser.OpenSubKey(profileKeyPath, true);
            WriteValue(profileKey, "address", Server);
            WriteValue(profileKey, "loginUsername", LoginUsername);
            WriteValue(profileKey, "username", Username);
            // Null secrets are stored as protected empty strings rather than omitted.
            WriteValue(profileKey, "password", DataProtection.Protect(Password ?? string.Empty));
            WriteValue(profileKey, "accessToken", DataProtection.Protect(AccessToken ?? string.Empty));
            WriteValue(profileKey, "refreshToken", DataProtection.Protect(RefreshToken ?? string.Empty));
            WriteValue(profileKey, "jid", Jid?.Bare ?? string.Empty);
            WriteValue(profileKey, "useHttpProxy", UseHttpProxy ? "true" : "false");
            WriteValue(profileKey, "savePassword", SavePassword ? "true" : "false");
            WriteValue(profileKey, "httpProxyAddress", HttpProxyAddress);
            WriteValue(profileKey, "httpProxyPort", HttpProxyPort);
            WriteValue(profileKey, "httpProxyUsername", HttpProxyUsername);
            WriteValue(profileKey, "httpProxyPassword", DataProtection.Protect(HttpProxyPassword ?? string.Empty));
        }
        catch (Exception ex)
        {
            log.Error("Unable saving login profile: " + Name, ex);
            return false;
        }

        return true;
    }

    /// <summary>
    /// The name is passed on unchanged with no '#' added, so callers must give the stored key name,
    /// as DeleteOldIdentical does with names from GetLoginProfilesList.
    /// </summary>
    public static void Delete(string name)
    {
        if (string.IsNullOrWhiteSpace(name)) return;
        DeleteSubKey(Constants.RegistryPathLoginProfiles, name);
    }

    public static string BuildName(string server, string username)
    {
        // E.g. server "host" and username "123" give "123@host".
        return username + "@" + server;
    }

    /// <summary>
    /// Deletes at most one stored profile whose Jid bare value, Server, Username and LoginUsername
    /// all equal this instance's.
    /// </summary>
    private void DeleteOldIdentical()
    {
        List<LoginProfile>? profiles = GetLoginProfilesList();

        foreach (LoginProfile profile in profiles)
        {
            if (profile != null && profile.Name.IndexOf("https://") == -1)
                if (profile.Jid?.Bare == Jid?.Bare && profile.Server == Server && profile.Username == Username && profile.LoginUsername == LoginUsername)
                {
                    Delete(profile.Name);
                    break;
                }
        }
    }
}
