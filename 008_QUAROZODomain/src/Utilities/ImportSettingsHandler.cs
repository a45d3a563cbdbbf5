/*
 * Reads contact-source definitions for two connectors from subkeys under a current-user registry
 * path and turns each one into a ContactSource. ImportSettings fills two public lists with one
 * record per readable subkey. ImportContactSources later walks those lists, saves each source the
 * repository does not report as existing, and writes its connector-specific strings under a second
 * registry path. The call order matters: ImportContactSources only sees what an earlier
 * ImportSettings call added, so calling it first saves nothing. Instances come from Instance(),
 * since the constructor is private.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.Win32;
using QUAROZO.Domain.Models.Contacts;
using QUAROZO.Domain.Services.Contacts;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Utilities;

namespace QUAROZO.Domain.Utilities;

public class ImportSettingsHandler
{
    /// <summary>
    /// One ODBC entry. id is the registry subkey name and becomes the saved source's UniqueId,
    /// while the three ints are cast to ContactRepository enum types on import.
    /// </summary>
    public record OdbcContactSourceImportSetting(
        string id,
        string dataSource,
        string selectList,
        bool active,
        string description,
        int replicationCyclicUnit,
        int replicationCyclicValue,
        int replicationSchedule
    );

    /// <summary>
    /// One Outlook entry. contactsfolder and ignoreEmailFields are not stored on the ContactSource;
    /// they are copied to the registry after a successful save.
    /// </summary>
    public record OutlookContactSourceImportSetting(
        string id,
        string contactsfolder,
        string ignoreEmailFields,
        bool active,
        string description,
        int replicationCyclicUnit,
        int replicationCyclicValue,
        int replicationSchedule
    );
    
    /// LogHelper
    private static readonly LoggerService log = LoggerService.GetLogger(
        MethodBase.GetCurrentMethod().DeclaringType
    );

    /// Container for Odbc configuration
    public List<OdbcContactSourceImportSetting> _odbcContactSourceImportSettings =
        new List<OdbcContactSourceImportSetting>();

    /// Container for Outlook configuration
    public List<OutlookContactSourceImportSetting> _outlookContactSourceImportSettings =
        new List<OutlookContactSourceImportSetting>();

    /// <summary>
    /// class ImportSettingsHandler - private constructor (singleton)
    /// </summary>
    private ImportSettingsHandler() { }

    /// <summary>
    /// class ImportSettingsHandler - create instance if not exist
    /// </summary>
    public static ImportSettingsHandler Instance() => Singleton<ImportSettingsHandler>.Instance;

    /// Read ODBC and Outlook connector definitions from the registry
    public void ImportSettings()
    {
        // Each connector has its own outer try, so a failure to list or open its keys stops only
        // that connector's loop, and the Outlook block still runs.
        try
        {
            // Every subkey name found under the connector key is treated as one source id.
            var configNames = RegistryUtils.GetKeyList(Constants.RegistryPathImportContactSources +"OdbcConnector");
            foreach (string id in configNames)
            {
                // A missing subkey gives null here and is skipped with no log entry. An exception
                // thrown here goes to the outer catch and ends this connector's loop.
                using (RegistryKey tmpKey = Registry.CurrentUser.OpenSubKey(Constants.RegistryPathImportContactSources + "OdbcConnector\\" + id))
                {
                    if (tmpKey != null)
                    {
                        // The int casts unbox directly, so a missing value or one stored as a
                        // string throws and drops only this source; the loop goes on with the next
                        // one. "active" counts as true only when it is exactly "true"; a missing
                        // value or any other text, including "True", gives false.
                        try
                        {
                        // The record is added only after every value has been read and converted,
                        // so the list never holds a partly read entry.
                        _odbcContactSourceImportSettings.Add(
                            new(
                                id,
                                (string)RegistryUtils.ReadValue(tmpKey, "dataSource"),
                                (string)RegistryUtils.ReadValue(tmpKey, "selectList"),
                                ((string)RegistryUtils.ReadValue(tmpKey, "active") ?? "false") == "true" ? true : false,
                                (string)RegistryUtils.ReadValue(tmpKey, "description"),
                                (int)RegistryUtils.ReadValue(tmpKey, "replicationCyclicUnit"),
                                (int)RegistryUtils.ReadValue(tmpKey, "replicationCyclicValue"),
                                (int)RegistryUtils.ReadValue(tmpKey, "replicationSchedule")
                                )
                            );
                        }
                        catch (Exception ex)
                        {
                            log.Error("Error importing ODBC contact source " + id, ex);
                        }
                    }
                }
            }
        }catch (Exception ex)
        {
            // Entries added before the failure stay in the list.
            log.Error("Error importing ODBC contact sources", ex);
        }
        try
        {
            // Same steps as the ODBC block, using the Outlook value names.
            var configNames = RegistryUtils.GetKeyList(Constants.RegistryPathImportContactSources +"OutlookConnector");
            foreach (string id in configNames)
            {
                using (RegistryKey tmpKey = Registry.CurrentUser.OpenSubKey(Constants.RegistryPathImportContactSources + "OutlookConnector\\" + id))
                {
                    if (tmpKey != null)
                    {
                        // The lists are never cleared, so calling ImportSettings twice appends the
                        // same ids again. A bad int value drops only this source.
                        try
                        {
                        _outlookContactSourceImportSettings.Add(
                            new(
                                id,
                                (string)RegistryUtils.ReadValue(tmpKey, "contactsfolder"),
                                (string)RegistryUtils.ReadValue(tmpKey, "ignoreEmailFields"),
                                ((string)RegistryUtils.ReadValue(tmpKey, "active") ?? "false") == "true" ? true : false,
                                (string)RegistryUtils.ReadValue(tmpKey, "description"),
                                (int)RegistryUtils.ReadValue(tmpKey, "replicationCyclicUnit"),
                                (int)RegistryUtils.ReadValue(tmpKey, "replicationCyclicValue"),
                                (int)RegistryUtils.ReadValue(tmpKey, "replicationSchedule")
                                )
                            );
                        }
                        catch (Exception ex)
                        {
                            log.Error("Error importing Outlook contact source " + id, ex);
                        }
                    }
                }
            }
        }catch (Exception ex)
        {
            log.Error("Error importing Outlook contact sources", ex);
        }
    }

    /// <summary>
    /// Registers the sources read by ImportSettings with the contact repository. Nothing here
    /// catches exceptions, so a throw from the repository, Save or a registry write ends the method
    /// and leaves the rest of both lists unprocessed.
    /// </summary>
    public async Task ImportContactSources()
    {
        // The available plugin list decides which connectors are imported at all. If it has no
        // entry with a matching PluginId, all of that connector's settings are skipped.
        var availableSources = await ContactRepository.Instance().GetAvailablePhonebookSourcesAsync();
        // get outlook source
        var outlook = availableSources.FirstOrDefault(c => c.PluginId == "595CDA71-207C-480D-9D6E-19E6D01013F6");
        // The field initializer never leaves the list null; the check only matters because the
        // field is public and can be reassigned.
        if (outlook is not null && _outlookContactSourceImportSettings is not null)
        {
            foreach (var config in _outlookContactSourceImportSettings)
            {
                // PluginId and Name come from the available plugin, the rest from the registry
                // record. The enum casts accept any int, so a value with no named member passes
                // through unchanged.
                var contactSource = new ContactSource
                {
                    PluginId = outlook.PluginId,
                    Name = outlook.Name,                    
                    Active = config.active,
                    Description = config.description,
                    ReplicationCyclicUnit = (ContactRepository.ReplicationCyclicUnit)config.replicationCyclicUnit,
                    ReplicationCyclicValue = config.replicationCyclicValue,
                    ReplicationSchedule = (ContactRepository.ReplicationSchedule)config.replicationSchedule,
                    UniqueId = config.id
                };
                // check if source exists
                if (contactSource.Exists() == false)
                {
                    // Only sources for which Exists returns false are saved, so a changed registry
                    // entry for an id that already exists never updates it. The registry values
                    // are written only after Save returns true, so a failed save creates no
                    // connector key.
                    if (contactSource.Save() == false)
                        // failed to save contact source
                        log.Error("Error saving contact source: " + contactSource.UniqueId);
                    else
                    {
                        // The path is keyed by the saved source's UniqueId, which is the subkey id
                        // read in ImportSettings.
                        var path = Constants.RegistryPathClientBaseBase+"\\OutlookConnector\\" + contactSource.UniqueId;
                        RegistryUtils.RegistryCreateKey(Registry.CurrentUser, path);
                        RegistryUtils.SetRegistryValue(path, "contactsfolder", config.contactsfolder);
                        RegistryUtils.SetRegistryValue(path, "ignoreEmailFields", config.ignoreEmailFields);
                    }
                }
            }
        }
        // Runs after the Outlook loop whatever its outcome, as long as nothing in that loop threw.
        var odbc = availableSources.FirstOrDefault(c => c.PluginId == "D2ABEE02-64A2-4206-8DE8-6E53BAD181EA");
        if (odbc is not null && _odbcContactSourceImportSettings is not null)
        {
            foreach (var config in _odbcContactSourceImportSettings)
            {
                var contactSource = new ContactSource
                {
                    PluginId = odbc.PluginId,
                    Name = odbc.Name,                    
                    Active = config.active,
                    Description = config.description,
                    ReplicationCyclicUnit = (ContactRepository.ReplicationCyclicUnit)config.replicationCyclicUnit,
                    ReplicationCyclicValue = config.replicationCyclicValue,
                    ReplicationSchedule = (ContactRepository.ReplicationSchedule)config.replicationSchedule,
                    UniqueId = config.id
                };
                // check if source exists
                if (contactSource.Exists() == false)
                {
                    // As with Outlook, only new ids are saved, and dataSource and selectList are
                    // written only when Save succeeds.
                    if (contactSource.Save() == false)
                        // failed to save contact source
                        log.Error("Error saving contact source: " + contactSource.UniqueId);
                    else
                    {
                        // Keyed by the same UniqueId, so each source's ODBC strings sit under a
                        // subkey named after it.
                        var path = Constants.RegistryPathClientBaseBase+"OdbcConnector\\" + contactSource.UniqueId;
                        RegistryUtils.RegistryCreateKey(Registry.CurrentUser, path);
                        RegistryUtils.SetRegistryValue(path, "dataSource", config.dataSource);
                        RegistryUtils.SetRegistryValue(path, "selectList", config.selectList);
                    }
                }
            }
        }
    }
}
