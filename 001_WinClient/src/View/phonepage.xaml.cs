/*
 * Hosts the phone page: a speed-dial grid with a right-click or press-and-hold context menu,
 * conference controls and a speed-dial editing mode. CreateAsync keeps one page per application in
 * PageCache and returns it after awaiting its stored initialization task. InitializeAsync takes
 * the phone view model from ViewModelCache, or creates and caches it, and then builds the XAML.
 * Speed-dial handlers read the entry from the Tag of the clicked Grid or of the context menu. From
 * there they dial, pick up, transfer, open a chat or the edit popup, or save changes through
 * SpeeddialHandler.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using WinClient.Model;
using WinClient.Model.Events;
using WinClient.Model.Phone;
using WinClient.Tools;
using WinClient.UserControls;
using Newtonsoft.Json;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Services;
using QUAROZO.Domain.Services.Rest;
using QUAROZO.Domain.Services.Settings;
using QUAROZO.Domain.Utilities;
using QUAROZO.Language;
using WinClient.ViewModel;

namespace WinClient.View;

public partial class PhonePage : UserControl
{
  private static readonly QUAROZO.Domain.Services.Logging.LoggerService log = QUAROZO.Domain.Services.Logging.LoggerService.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
  #region Fields

  /// <summary>
  /// The application object the caller passed in, giving access to the caches, CallService,
  /// GlobalViewModel and MainButtonBar; _applicationBase below is the singleton returned by
  /// ApplicationBaseX.Instance().
  /// </summary>
  private ApplicationBase _applicationBaseUI;
  private QUAROZO.Domain.Models.Others.ApplicationBaseX _applicationBase;
  /// <summary>
  /// Stored so that later CreateAsync calls can await the first initialization before using a
  /// cached page.
  /// </summary>
  private Task<PhonePage> _initializeTask;
  /// <summary>
  /// Pixel sizes passed to RefreshSpeeddialRepresentation each time the page is created or fetched
  /// from the cache.
  /// </summary>
  public const int
    SPEEDDIAL_WIDTH = 220,
    SPEEDDIAL_HEIGHT = 50,
    SPEEDDIAL_HORIZONTAL_SPACING = 20,
    SPEEDDIAL_VERTICAL_SPACING = 2;
  /// <summary>
  /// Scroll bar settings saved when speed-dial editing starts and restored by both edit callbacks.
  /// </summary>
  ScrollBarVisibility
    _savedhhHorizontalScrollbarVisibility,
    _savedVerticalScrollbarVisibility;

  #endregion

  #region Properties

  public PhoneViewModel ViewModel { get; set; }
  public GlobalViewModel GlobalViewModel => _applicationBaseUI.GlobalViewModel;

  #endregion

  #region Constructor

  public static async Task<PhonePage> CreateAsync(ApplicationBase applicationBase)
  {
    AppCenterHelper.TrackEvent("OpenPagePhone");

    var key = typeof(PhonePage).FullName;

    if (applicationBase.PageCache.TryGetValue(key, out var cachedUserControl))
    {
      var cachedSpeedDial = (PhonePage)cachedUserControl;
      await cachedSpeedDial._initializeTask;
      // A cached page still refreshes its layout, so each request for the page ends in the same
      // refresh as a new page.
      cachedSpeedDial.ViewModel.RefreshSpeeddialRepresentation(
          SPEEDDIAL_WIDTH,
          SPEEDDIAL_HEIGHT,
          SPEEDDIAL_HORIZONTAL_SPACING,
          SPEEDDIAL_VERTICAL_SPACING
        );
      return cachedSpeedDial;
    }

    var speedDialPage = new PhonePage();
    // The page is cached before initialization has finished. A second call that arrives while
    // InitializeAsync is still running waits for that initialization to complete.
    applicationBase.PageCache.Add(key, speedDialPage);
    speedDialPage._initializeTask = speedDialPage.InitializeAsync(applicationBase);
    try
    {
      return await speedDialPage._initializeTask;
    }
    catch
    {
      // Removing the entry lets the next call build a fresh page instead of awaiting the failed
      // task.
      applicationBase.PageCache.Remove(key);
      throw;
    }
  }

  async Task<PhonePage> InitializeAsync(ApplicationBase applicationBase)
  {
    _applicationBaseUI = applicationBase;
    _applicationBase = QUAROZO.Domain.Models.Others.ApplicationBaseX.Instance();

    // The view model is cached separately from the page, under its own type name. A freshly built
    // page therefore reuses the existing view model; either way its layout is refreshed.
    var className = typeof(PhoneViewModel).FullName;

    if (applicationBase.ViewModelCache.TryGetValue(className, out var value))
    {
      ViewModel = (PhoneViewModel)value;
    }
    else
    {
      ViewModel = await PhoneViewModel.CreateAsync(_applicationBaseUI);
      applicationBase.ViewModelCache.Add(className, ViewModel);
    }
    ViewModel.RefreshSpeeddialRepresentation(
        SPEEDDIAL_WIDTH,
        SPEEDDIAL_HEIGHT,
        SPEEDDIAL_HORIZONTAL_SPACING,
        SPEEDDIAL_VERTICAL_SPACING
      );

    // Runs after ViewModel is set, so the bindings in the XAML see the view model from the start.
    InitializeComponent();

    return this;
  }

  #endregion

  #region Event Handler

  private void UserControl_Unloaded(object sender, RoutedEventArgs e)
  {
    // Cleared on unload and set on load, so PhonePageVisible is true only while this page is
    // shown.
    _applicationBaseUI.GlobalViewModel.PhonePageVisible = false;
  }

  private void UserControl_Loaded(object sender, RoutedEventArgs e)
  {
    //Aktiver Button in MainButtonBar setzen
    if (_applicationBaseUI.MainButtonBar != null)
    {
      ((MainButtonBar)_applicationBaseUI.MainButtonBar).ActiveButton = ActiveButtonType.Phone;
    }

    _applicationBaseUI.GlobalViewModel.PhonePageVisible = true;
  }

  private void btnConference_MouseDown(object sender, MouseButtonEventArgs e)
  {
    // The same button toggles: it starts a conference when none is active and otherwise ends it.
    if (!_applicationBase.Telephony.IsConferenceActive())
    {
      _applicationBase.Telephony.StartConference();
    }
    else
    {
      _applicationBase.Telephony.EndConference();
    }
  }

  private void btnConferencePhoneOff_Click(object sender, AppButtonClickedEventArgs e)
  {
    _applicationBase.Telephony.PhoneOff(-1);
  }

  private void btnConferenceMicroMute_Click(object sender, AppButtonClickedEventArgs e)
  {
    MessageBox.Show("Funktion wird noch nicht unterstützt");
  }

  private void btnConferenceHold_Click(object sender, AppButtonClickedEventArgs e)
  {
    _applicationBase.Telephony.ToggleHoldCall(-1);
  }

  int GetSpeeddialsRowCount(ItemsControl itemsControl)
  {
    // Counts leading items whose vertical position keeps rising, which is the length of the first
    // column. With items at Y = 0, 50, 100, 0 the loop stops at index 3 and returns 3. If every Y
    // rises, it returns Items.Count. This depends on item containers having been generated.
    double lastY = -1;

    // Find the row and column of the last item generated
    int index;
    for (index = 0; index < itemsControl.Items.Count; index++)
    {
      var container = (UIElement)itemsControl.ItemContainerGenerator.ContainerFromIndex(index);
      double Y = container.TranslatePoint(new Point(), itemsControl).Y;
      if (Y <= lastY)
      {
        break;
      }

      lastY = Y;
    }

    return index;
  }

  int GetSpeeddialsColumnCount(ItemsControl itemsControl)
  {
    // Same loop as GetSpeeddialsRowCount, but it compares the X position, so it counts the items
    // in the first row. With X = 0, 240, 480, 0 it returns 3.
    double lastY = -1;

    // Find the row and column of the last item generated
    int index;
    for (index = 0; index < itemsControl.Items.Count; index++)
    {
      var container = (UIElement)itemsControl.ItemContainerGenerator.ContainerFromIndex(index);
      double Y = container.TranslatePoint(new Point(), itemsControl).X;
      if (Y <= lastY)
      {
        break;
      }

      lastY = Y;
    }

    return index;
  }

  void ButtonEditSpeeddials_Click(object sender, AppButtonClickedEventArgs e)
  {
    // Editing needs a REST API version of at least 230. Older servers only get a log entry.
    if (_applicationBase.RESTVersion.ApiVersion < 230)
    {
      log.Error(Utils.BuildApiVersionTooLowLoggingMessage(_applicationBase.RESTVersion.ApiVersion, 230));
      return;
    }

    _savedhhHorizontalScrollbarVisibility = ViewModel.HorizontalScrollBarVisibility;
    _savedVerticalScrollbarVisibility = ViewModel.VerticalScrollBarVisibility;
    // Scrolling stays disabled for the whole edit session. SpeeddialsEditSavedCallback or
    // SpeeddialsEditCancelledCallback restores it.
    ViewModel.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
    ViewModel.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
    var type = (SpeeddialsOrientationType)_applicationBase.Settings.GetIntValue(typeof(SettingSpeeddialsOrientation)).GetValueOrDefault();

    // Edit mode is switched on before the positions are measured. The count is the number of rows
    // for vertical orientation and the number of columns otherwise.
    ViewModel.IsEditingSpeeddials = true;
    var count = (type == SpeeddialsOrientationType.Vertical)
      ? GetSpeeddialsRowCount(SpeeddialItemsControl)
      : GetSpeeddialsColumnCount(SpeeddialItemsControl);
    SpeeddialsEditView.LoadView(count, type, SpeeddialsEditSavedCallback, SpeeddialsEditCancelledCallback);
  }

  public void SpeeddialsEditSavedCallback()
  {
    ViewModel.HorizontalScrollBarVisibility = _savedhhHorizontalScrollbarVisibility;
    ViewModel.VerticalScrollBarVisibility = _savedVerticalScrollbarVisibility;
    // After a save, the speed dials are loaded again, tied to the application shutdown token.
    ViewModel.FillKurzwahlenAsync(
      _applicationBase.ApplicationShutdowncancellationToken,
      true);
  }

  public void SpeeddialsEditCancelledCallback()
  {
    ViewModel.HorizontalScrollBarVisibility = _savedhhHorizontalScrollbarVisibility;
    ViewModel.VerticalScrollBarVisibility = _savedVerticalScrollbarVisibility;
  }

  void btnKurzwahlBearbeiten_Click(object sender, RoutedEventArgs e)
  {
    // Set before the edit popup opens, in the same way the text box focus handlers in
    // QuickSettings set it during typing.
    _applicationBase.IgnoreKeyPress = true;
    contextMenuKurzwahl.IsOpen = false;
    // ShowMenu put the clicked speed dial into the menu's Tag. Every context-menu handler reads it
    // back from there.
    var kurzwahl = (Kurzwahl)contextMenuKurzwahl.Tag;
    popupSpeeddialEdit.SetData(kurzwahl);
    popupSpeeddialEdit.Visibility = Visibility.Visible;
  }

  async void btnKurzwahlLöschen_Click(object sender, RoutedEventArgs e)
  {
    contextMenuKurzwahl.IsOpen = false;

    var speeddial = (Kurzwahl)contextMenuKurzwahl.Tag;
    // The handler is told about the deletion as old value to null while the entry still holds its
    // data. Only then is it cleared and saved.
    await _applicationBase.SpeeddialHandler.SpeeddialEdited(speeddial, null);
    speeddial.Clear();
    await _applicationBase.SpeeddialHandler.SaveSpeeddialAsync(speeddial);
  }

  async void btnAnrufen_Click(object sender, RoutedEventArgs e)
  {
    contextMenuKurzwahl.IsOpen = false;
    var kurzwahl = (Kurzwahl)contextMenuKurzwahl.Tag;
    if (!string.IsNullOrWhiteSpace(kurzwahl.Number))
    {
      await _applicationBaseUI.CallService.MakeCallAsync(kurzwahl.Number, string.Empty);
    }
  }

  private void btnChatStarten_Click(object sender, RoutedEventArgs e)
  {
    contextMenuKurzwahl.IsOpen = false;
    var kurzwahl = (Kurzwahl)contextMenuKurzwahl.Tag;
    StartChat(kurzwahl);
  }

  async void kurzwahlListEntry_MouseDown(object sender, MouseButtonEventArgs e)
  {
    var element = (Grid)sender;
    var kurzwahl = (Kurzwahl)element.Tag;

    if (e.ChangedButton == MouseButton.Left)
    {
      // A left press held for 0.4 seconds opens the context menu. A shorter press acts as a click.
      if (await Gestures.TouchHold((FrameworkElement)sender, TimeSpan.FromSeconds(0.4)))
      {
        ShowMenu(kurzwahl, sender);
        e.Handled = true;
      }
      else
      {
        if (kurzwahl.Platzhalter)
        {
          // A click on an empty placeholder opens the edit popup only when the API version is
          // below 230. From 230 on, editing goes through ButtonEditSpeeddials_Click.
          if (_applicationBase.RESTVersion.ApiVersion < 230)
          {
            _applicationBase.IgnoreKeyPress = true;
            popupSpeeddialEdit.SetData(kurzwahl);
            popupSpeeddialEdit.Visibility = Visibility.Visible;
          }
        }
        else
        {
          // While a transfer is in progress, a click transfers to this number instead of dialing
          // it.
          if (_applicationBase.Telephony.IsInTransferWorkflow())
          {
            _applicationBase.Telephony.Transfer(-1, kurzwahl.Number);
          }
          else
          {
            var number = kurzwahl.Number;
            if (kurzwahl.IsRinging)
            {
              // A ringing entry can only be picked up. The pickup prefix from the settings is put
              // in front of the number, so prefix "X" and number "100" dial "X100". If pickup is
              // not possible, nothing is done.
              if (kurzwahl.IsPickupPossible)
              {
                log.Info("pickup number " + number);
                number = _applicationBase.Settings.GetStringValue(typeof(SettingPickupPrefix)) + number;
                await _applicationBaseUI.CallService.MakeCallAsync(number, string.Empty);
              }
            }
            else
            {
              if (kurzwahl.Dialnow)
              {
                await _applicationBaseUI.CallService.MakeCallAsync(number, string.Empty);
              }
              else
              {
                // Without Dialnow the number is only placed in the main window's dial line, with
                // focus and the caret set there for the user to finish or dial.
                Switcher.mainWindow.textBoxMainLine.Text = number;
                Switcher.mainWindow.textBoxMainLine.Focus();
                Switcher.mainWindow.textBoxMainLine.CaretIndex = int.MaxValue;
              }
            }
          }
        }
        e.Handled = true;
      }
    }
  }

  void kurzwahlListEntry_MouseUp(object sender, MouseButtonEventArgs e)
  {
    var kurzwahl = (Kurzwahl)((Grid)sender).Tag;
    if (e.ChangedButton == MouseButton.Right)
    {
      ShowMenu(kurzwahl, sender);
      e.Handled = true;
    }
  }

  void ShowMenu(Kurzwahl kurzwahl, object kurzwahlUIElement)
  {
    contextMenuKurzwahl.Tag = kurzwahl;
    contextMenuKurzwahl.IsOpen = true;
    // Chat needs a non-placeholder entry with a Jid, and calling needs a non-blank number. The
    // menu items are enabled to match.
    btnChatStarten.IsEnabled = CanStartChat(kurzwahl);
    btnAnrufen.IsEnabled = !string.IsNullOrWhiteSpace(kurzwahl.Number);
  }

  async void StartChat(Kurzwahl kurzwahl)
  {
    if (!CanStartChat(kurzwahl))
    {
      return;
    }
    // If CreateAsync returns a null task, a completed task with a null page is awaited instead.
    var chatPage = await (ChatPage.CreateAsync(_applicationBaseUI, Utils.CreateJid(kurzwahl.Jid), string.Empty) ?? Task.FromResult<ChatPage>(null));
    Switcher.Switch(chatPage);
  }

  bool CanStartChat(Kurzwahl kurzwahl)
  {
    return !kurzwahl.Platzhalter && !string.IsNullOrWhiteSpace(kurzwahl.Jid);
  }

  async void popupSpeeddialEdit_OkButtonClick(object sender, SpeedialEditOkEventArgs args)
  {
    // A placeholder is appended before the edit is reported to SpeeddialHandler.
    ViewModel.AddPlaceholderAtEnd();
    await _applicationBase.SpeeddialHandler.SpeeddialEdited(args.OldValue, args.NewValue);
  }
  #endregion
}
