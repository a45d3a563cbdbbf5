/*
 * Declares the phonebook operations a plugin implements on top of IPlugin. Each one takes the
 * context, which PhonebookPluginManager passes through unchanged.
 */
using System.Collections.Generic;

namespace PluginBase
{
    public interface IPhonebookConnector : IPlugin
    {
        List<PhonebookEntry> GetList(string context, bool firstChunk);
        List<PhonebookEntry> Search(string context, string searchParams);
        void OpenSettings(string context);
        bool DeleteEntry(string context, int id);
        bool UpdateEntry(string context, PhonebookEntry entry);
        PhonebookEntry CreateEntry(string context, PhonebookEntry entry);
    }
}
