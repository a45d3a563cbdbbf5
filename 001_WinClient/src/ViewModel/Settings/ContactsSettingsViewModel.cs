/*
 * Shows the configured contact sources in a WPF collection view sorted by SortIndex, highest
 * first, and keeps the view current when sources are reloaded or removed. The backing list is
 * observable, so additions and removals made through the dispatcher reach the view without a
 * manual refresh. ContactSources and ContactSourcesLoaded report null and false until
 * InitializeAsync completes.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Data;
using QUAROZO.Domain.Models.Contacts;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Services.Contacts;
using QUAROZO.Domain.Services.Logging;
using WinClient.UIModel.Contacts;

namespace WinClient.ViewModel.Settings;

public class ContactsSettingsViewModel : INotifyPropertyChanged
{
    private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    private ApplicationBaseX _applicationBase;
    public SettingsViewModel _baseViewModel;
    private CollectionView _contactSources;
    private ObservableCollection<ContactSourceUI> _contactSourcesRaw = new();

    public ContactsSettingsViewModel(ApplicationBaseX applicationBase, SettingsViewModel baseViewModel)
    {
        _applicationBase = applicationBase;
        _baseViewModel = baseViewModel;
    }

    public async Task InitializeAsync()
    {
        // The repository is read on a worker thread, while the list itself is filled through the
        // dispatcher on the UI thread, where the view is bound.
        await Task.Run(LoadContactSources);

        _contactSources = (CollectionView)CollectionViewSource.GetDefaultView(_contactSourcesRaw);
        // Descending order puts the source with the highest SortIndex first; for example, 5, 3, 1.
        _contactSources.SortDescriptions.Add(new SortDescription("SortIndex", ListSortDirection.Descending));
        OnPropertyChanged("ContactSources");
    }

    public CollectionView ContactSources => _contactSources;

    private void LoadContactSources()
    {
        // A null result becomes an empty list, which then clears the displayed sources.
        var tmpList = ContactRepository.Instance().GetContactSources() ?? new List<ContactSource>();

        System.Windows.Application.Current.Dispatcher.Invoke(() =>
        {
            _contactSourcesRaw.Clear();
            foreach (var c in tmpList) _contactSourcesRaw.Add(new ContactSourceUI(c));
        });
    }

    public void ReloadContactSources()
    {
        LoadContactSources();
    }

    public bool ContactSourcesLoaded => _contactSources?.Count > 0;

    public void RemoveContactSource(ContactSourceUI contactSource)
    {
        // Comparing with true also covers a null argument, because the conditional call then
        // yields null. Plugin cleanup, removal from the list and deletion of the source's items
        // happen only after a successful delete.
        var deletedState = contactSource?.Delete();
        if (deletedState == true)
        {
            _applicationBase.PluginManager.PhonebookPluginManager.Cleanup(contactSource.PluginId,
                contactSource.UniqueId);
            System.Windows.Application.Current.Dispatcher.Invoke(() => _contactSourcesRaw.Remove(contactSource));
            ContactRepository.Instance().DeleteItemsAsync(contactSource.UniqueId);
        }
    }

    private void RefreshContactSourceList()
    {
        _contactSources.Refresh();
        OnPropertyChanged("ContactSources");
    }

    public event PropertyChangedEventHandler PropertyChanged;

    public void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
