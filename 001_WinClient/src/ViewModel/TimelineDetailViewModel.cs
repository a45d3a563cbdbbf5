/*
 * Holds an application base, a detail page and a contact passed in by the constructor, and raises
 * property change notifications for bindings.
 */
using QUAROZO.Domain.Models.CallHistory;
using QUAROZO.Domain.Models.Contacts;
using QUAROZO.Domain.Models.Messaging;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Services.Logging.Interfaces;
using QUAROZO.Domain.Utilities;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Web;
using System.Windows;
using WinClient.Model;
using WinClient.Tools;
using WinClient.UserControls;
using WinClient.View;
using Application = System.Windows.Application;
using Path = System.IO.Path;

namespace WinClient.ViewModel;

public class TimelineDetailViewModel : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler? PropertyChanged;

    public TimelineDetailPage _page;

    private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    private ApplicationBase _applicationBase;
    private Kontakt _kontakt;

    public TimelineDetailViewModel(ApplicationBase applicationBase, TimelineDetailPage page, Kontakt kontakt)
    {
        _applicationBase = applicationBase;
        _page = page;
        _kontakt = kontakt;
    }

    /// <summary>
    /// Raises PropertyChanged with the given name; with no subscribers the null-conditional call
    /// does nothing.
    /// </summary>
    public void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
