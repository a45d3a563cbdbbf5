/*
 * Collects the phonebook sources that the contact repository reports as available and wraps each
 * one in a UI item for a selection view. InitializeAsync must run before ContactSources holds
 * anything; until then the property is null.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows.Forms;
using PluginBase;
using QUAROZO.Domain.Models.Contacts;
using QUAROZO.Domain.Services.Contacts;
using QUAROZO.Domain.Services.Logging;
using WinClient.Model;
using WinClient.UIModel.Contacts;

namespace WinClient.ViewModel.Settings;

public class ContactSourceSelectionViewModel : INotifyPropertyChanged
{
    private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    private ApplicationBase _applicationBase;
    public SettingsViewModel _baseViewModel;
    private ObservableCollection<ContactSourceUI> _contactSources;

    public ObservableCollection<ContactSourceUI> ContactSources
    {
        get => _contactSources;
        set
        {
            _contactSources = value;
            OnPropertyChanged("ContactSources");
        }
    }

    public ContactSourceSelectionViewModel(ApplicationBase applicationBase, SettingsViewModel baseViewModel)
    {
        _applicationBase = applicationBase;
        _baseViewModel = baseViewModel;
    }

    public async Task InitializeAsync()
    {
        // When this is started on the WPF UI thread, the await resumes there, so the new
        // collection is built and announced on that thread.
        var contactSources = await ContactRepository.Instance().GetAvailablePhonebookSourcesAsync();

        // Each call creates a new collection to replace any previous one, so calling
        // InitializeAsync twice does not duplicate entries. The field is set directly, and a
        // single notification follows the loop.
        _contactSources = new ObservableCollection<ContactSourceUI>();
        foreach (var source in contactSources) _contactSources.Add(new ContactSourceUI(source));

        OnPropertyChanged("ContactSources");
    }

    public event PropertyChangedEventHandler PropertyChanged;

    private void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
