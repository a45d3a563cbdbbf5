/*
 * Keeps an observable list of contacts loaded from the contact repository, and removes the
 * contacts of a given source from that list. Changes to the list's contents are made through the
 * WPF dispatcher so a bound view sees them on the UI thread. The collection object is created once
 * and kept, so bindings to Contacts stay attached to the same instance.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using QUAROZO.Domain.Models.Contacts;
using QUAROZO.Domain.Services.Contacts;
using QUAROZO.Domain.Services.Logging;
using WinClient.Model;
using WinClient.UIModel;

namespace WinClient.ViewModel.Settings;

public class ContactViewerViewModel
{
    private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    private ApplicationBase _applicationBase;
    public SettingsViewModel _baseViewModel;
    private ObservableCollection<ContactNextGeneration> _contacts = new();

    public ObservableCollection<ContactNextGeneration> Contacts
    {
        get => _contacts;
        set
        {
            _contacts = value;
            OnPropertyChanged("Contacts");
        }
    }

    public ContactViewerViewModel(ApplicationBase applicationBase, SettingsViewModel baseViewModel)
    {
        _applicationBase = applicationBase;
        _baseViewModel = baseViewModel;
    }

    public async Task LoadContactsAsync()
    {
        var contactList = await ContactRepository.Instance().GetContactsAsync("lastname");
        var tmpList = contactList;

        // The awaited list is copied into the existing collection instead of replacing it, so no
        // property change is needed for a bound view to see the new items.
        System.Windows.Application.Current.Dispatcher.Invoke(() =>
        {
            _contacts.Clear();
            foreach (var c in tmpList)
                _contacts.Add(c);
        });
    }

    public void DeleteContacts(ContactSource contactSource)
    {
        // Matches are gathered into a separate list first, because removing items from a
        // collection while enumerating that same collection would throw.
        var itemsToRemove = _contacts.Where(s => s.SourceId == contactSource.UniqueId).ToList();
        System.Windows.Application.Current.Dispatcher.Invoke(() =>
        {
            foreach (var c in itemsToRemove)
                _contacts.Remove(c);
        });
    }

    public async Task ReloadContactsAsync()
    {
        _contacts.Clear();
        await LoadContactsAsync();
    }

    public event PropertyChangedEventHandler PropertyChanged;

    private void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
