/*
 * Exposes one contact source for a properties view, together with the value lists a view can offer
 * for its replication settings. Assigning ContactSource, either directly or through
 * SetContactSource, raises a change notification for it.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using QUAROZO.Domain.Models.Contacts;
using QUAROZO.Domain.Services.Contacts;
using QUAROZO.Domain.Services.Logging;
using WinClient.Model;

namespace WinClient.ViewModel.Settings;

public class ContactSourcePropertiesViewModel : INotifyPropertyChanged
{
    private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    private ApplicationBase _applicationBase;
    public SettingsViewModel _baseViewModel;
    private ContactSource _contactSource;

    public ContactSourcePropertiesViewModel(ApplicationBase applicationBase, SettingsViewModel baseViewModel)
    {
        _applicationBase = applicationBase;
        _baseViewModel = baseViewModel;
    }

    public void SetContactSource(ContactSource contactSource)
    {
        // Routed through the property so that bound views receive the ContactSource notification.
        ContactSource = contactSource;
    }

    public ContactSource ContactSource
    {
        get => _contactSource;
        set
        {
            _contactSource = value;
            OnPropertyChanged("ContactSource");
        }
    }

    /// <summary>
    /// Each read builds a fresh array of every value the enum declares, in declared order, which
    /// suits an items source for a selector.
    /// </summary>
    public Array ReplicationSchedules => Enum.GetValues(typeof(ContactRepository.ReplicationSchedule));
    public Array ReplicationCyclicUnits => Enum.GetValues(typeof(ContactRepository.ReplicationCyclicUnit));

    public event PropertyChangedEventHandler PropertyChanged;

    private void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
