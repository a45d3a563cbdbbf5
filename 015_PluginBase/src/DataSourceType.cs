/*
 * Lists the sources a phonebook entry can come from, as held in PhonebookEntry.Source.
 */
namespace PluginBase
{
    public enum DataSourceType
    {
        Other,
        Outlook,
        Teambase,
        Favorite,
        ODBC,
        Datev,
        SpeedDials,
        CallHistory,
        MicrosoftCloud,
        HubSpot,
        ExchangeWebService,
        File,
        Server
    }
}
