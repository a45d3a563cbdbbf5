/*
 * Provides the global phonebook as a singleton plugin that loads the whole list from the REST
 * webservice in one request. Only the first-chunk call fetches data; later chunk calls return an
 * empty list.
 */
using System.Collections.Generic;
using QUAROZO.Language;
using System.Threading;
using System.Threading.Tasks;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Services.Rest;
using System.Linq;
using PluginBase;
using QUAROZO.Domain.Models.Contacts;
using QUAROZO.Utilities;

namespace QUAROZO.Domain.Services.Others
{
  public class PhonebookGlobalStaticPlugin
  {
    /// <summary>
    /// Fixed identifier for this plugin.
    /// </summary>
    public static readonly string PluginId = "FD1370C6-455C-4CA4-977D-FE23E9951EDF";
    private ApplicationBaseX _applicationBase;

    /// <summary>
    /// A private constructor means instances come only through Instance().
    /// </summary>
    private PhonebookGlobalStaticPlugin() { }

    public static PhonebookGlobalStaticPlugin Instance()
    {
      return Singleton<PhonebookGlobalStaticPlugin>.Instance;
    }

    public void Init(ApplicationBaseX applicationBase)
    {
      _applicationBase = applicationBase;
    }

    public string GetPluginName()
    {
      return Localization.GetString("Plugin_PhoneBookGlobalName");
    }

    /// <summary>
    /// Returns an empty list for every chunk after the first. Returns null when the service returns
    /// no task or no collection.
    /// </summary>
    public async Task<List<PhonebookEntry>> GetListAsync(bool firstChunk, CancellationToken cancellationToken)
    {
      if (!firstChunk) return new List<PhonebookEntry>();
      // All six text arguments are empty. The ?? turns a null task into a null result instead of
      // an exception.
      var result = await (RESTWebservice.Instance().FindPhonebookGlobalAsync("", "", "", "", "", "", cancellationToken, false) 
        ?? Task.FromResult<ICollection<PhonebookEntry>>(null));
      return result?.ToList();
    }

    public int GetCapabilities() => 4;
  }
}
