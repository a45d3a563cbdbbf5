/*
 * Provides the private phonebook as a singleton plugin backed by the REST webservice: a one-chunk
 * list, plus save and delete. Init must run before SaveEntryAsync or DeleteEntryAsync, because
 * both read the shutdown token from the stored application base. Saving adds or updates an entry
 * depending on its Id and returns the entry as stored by the service.
 */
using System;
using System.Collections.Generic;
using QUAROZO.Language;
using System.Threading;
using System.Threading.Tasks;
using QUAROZO.Domain.Models.Contacts;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Services.Rest;
using System.Linq;
using PluginBase;
using QUAROZO.Utilities;

namespace QUAROZO.Domain.Services.Others
{
  public class PhonebookPrivateStaticPlugin
  {
    public static readonly string PluginId = "37F3911C-8886-4B09-BCB5-11BD35CF8D8A";
    private ApplicationBaseX _applicationBase;

    /// <summary>
    /// A private constructor means instances come only through Instance().
    /// </summary>
    private PhonebookPrivateStaticPlugin() { }

    public static PhonebookPrivateStaticPlugin Instance()
    {
      return Singleton<PhonebookPrivateStaticPlugin>.Instance;
    }

    public void Init(ApplicationBaseX applicationBase)
    {
      _applicationBase = applicationBase;
    }

    public string GetPluginName()
    {
      return Localization.GetString("Plugin_PhoneBookPrivateName");
    }

    public async Task<List<PhonebookEntry>> GetListAsync(bool firstChunk, CancellationToken cancellationToken)
    {
      // Only the first chunk loads data. Null is returned when the service returns no task or no
      // collection.
      if (!firstChunk) return new List<PhonebookEntry>();
      var result = await (RESTWebservice.Instance().GetPhonebookPrivateAsync(cancellationToken, false) ?? Task.FromResult<ICollection<PhonebookEntry>>(null));
      return result?.ToList();
    }

    /// <summary>
    /// Id rules: empty or whitespace, or "0", means add; "42" updates entry 42; a non-numeric or
    /// out-of-range Id such as "abc" throws in Convert.ToInt32 and returns null. Both service calls
    /// use the application shutdown token rather than the cancellationToken parameter.
    /// </summary>
    public async Task<PhonebookEntry> SaveEntryAsync(PhonebookEntry phonebookEntry, CancellationToken cancellationToken)
    {
      ContactNextGeneration newEntry = null;
      int id = 0;
      try
      {
        if (!string.IsNullOrWhiteSpace(phonebookEntry.Id)) id = Convert.ToInt32(phonebookEntry.Id);
      }
      catch (Exception)
      {
        return null;
      }
      if (id == 0) // Add
        newEntry = await (RESTWebservice.Instance().AddPhonebookPrivateAsync(phonebookEntry.PhonebookEntry2Contact(), _applicationBase.ApplicationShutdowncancellationToken, false)
          ?? Task.FromResult<ContactNextGeneration>(null));
      else // Change
        newEntry = await (RESTWebservice.Instance().UpdatePhonebookPrivateAsync(id, phonebookEntry.PhonebookEntry2Contact(), _applicationBase.ApplicationShutdowncancellationToken, false)
          ?? Task.FromResult<ContactNextGeneration>(null));
      // Null when the service returns no task or no contact; otherwise the stored contact is
      // converted back to an entry.
      if (newEntry == null)
        return null;

      return newEntry.Contact2PhonebookEntry();
    }

    /// <summary>
    /// Returns the service's result as is; cancellation follows the application shutdown token.
    /// </summary>
    public async Task<bool> DeleteEntryAsync(int id, CancellationToken cancellationToken)
    {
      return await RESTWebservice.Instance().DeletePhonebookPrivateAsync(id, _applicationBase.ApplicationShutdowncancellationToken, false);
    }

    public int GetCapabilities() => 5;
  }
}
