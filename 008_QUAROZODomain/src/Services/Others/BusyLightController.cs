/*
 * Drives a Kuando Busylight lamp from the user's own presence (PEP) state and telephony state. The
 * constructor subscribes to application events, creates the SDK device under the white-label
 * product name, and registers a "Light" and an "Alert" event type for it. Phone events set
 * _isPhoneState, and while it is set, PEP changes are only recorded; going idle restores the last
 * recorded PEP state. SetState maps a presence value to one of five configurable colours and skips
 * repeats unless forced. Settings loaded later replace the constructor's ringtone defaults and the
 * colours, and Dispose removes the three event handlers.
 */
using System;
using Busylight;
using Colors = System.Windows.Media.Colors;
using Color = System.Windows.Media.Color;
using QUAROZO.Domain.Utilities;
using QUAROZO.Domain.Models.Contacts;
using QUAROZO.Domain.Services.Logging;
using static System.Reflection.MethodBase;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Services.Settings;
using QUAROZO.Domain.Services.Sip.Interfaces;

namespace QUAROZO.Domain.Services.Others
{
  public class BusyLightController : IDisposable
  {
    /// <summary>
    /// One logger per class, named after the declaring type.
    /// </summary>
    private static readonly LoggerService log = LoggerService.GetLogger(GetCurrentMethod().DeclaringType);

    /// <summary>
    /// These names are used only when the data source is registered in the constructor; Light and
    /// Blink calls below pass colours, not event names.
    /// </summary>
    private const string EventOff = "Off";
    private const string EventBusy = "Busy";
    private const string EventAvailable = "Available";
    private const string EventAway = "Away";
    private const string EventDnd = "Dnd";
    private const string EventRinging = "Ringing";
    private const string EventStopRinging = "StopRinging";

    /// <summary>
    /// Last presence value sent to the lamp. It starts at 0, so an unforced SetState(0) before any
    /// other state is skipped.
    /// </summary>
    private int _currentState = 0;

    /// <summary>
    /// Fallback colours, used when a colour setting is missing or holds the int.MinValue sentinel.
    /// Each instance copies them into its fields at construction.
    /// </summary>
    public static Color ColorRingingDefault = Colors.Red;
    public static Color ColorInCallDefault = Colors.Red;
    public static Color ColorAvailableDefault = Colors.Green;
    /// <summary>
    /// Converted to lamp scale by GetBusylightColorFromColor: (255,250,0) becomes (100,98,0), and
    /// the Dnd default (204,41,0) becomes (80,16,0).
    /// </summary>
    public static Color ColorAwayDefault = Color.FromRgb(255, 250, 0);
    public static Color ColorDndDefault = Color.FromRgb(204, 41, 0);

    private Color _colorRinging = ColorRingingDefault;
    /// <summary>
    /// The setter only stores the value and does not light the lamp; OnSettingsLoaded assigns
    /// through these properties, so loading settings causes no test flash.
    /// </summary>
    public Color ColorRinging { 
      get 
      {
        return _colorRinging;
      }
      set
      {
        _colorRinging = value;
      }
    }

    /// <summary>
    /// Stores the colour and lights it at once as a preview. _currentState is untouched, so the
    /// preview stays visible until a different state arrives or UpdateState forces a refresh.
    /// </summary>
    public void SetColorRinging(Color color)
    {
      _colorRinging = color;
      TestColor(color);
    }

    private Color _colorInCall = ColorInCallDefault;
    public Color ColorInCall { 
      get 
      {
        return _colorInCall;
      }
      set
      {
        _colorInCall = value;
      }
    }

    public void SetColorInCall(Color color)
    {
      _colorInCall = color;
      TestColor(color);
    }

    private Color _colorAvailable = ColorAvailableDefault;
    public Color ColorAvailable { 
      get 
      {
        return _colorAvailable;
      }
      set
      {
        _colorAvailable = value;
      }
    }

    public void SetColorAvailable(Color color)
    {
      _colorAvailable = color;
      TestColor(color);
    }

    private Color _colorAway = ColorAwayDefault;
    public Color ColorAway { 
      get 
      {
        return _colorAway;
      }
      set
      {
        _colorAway = value;
      }
    }

    public void SetColorAway(Color color)
    {
      _colorAway = color;
      TestColor(color);
    }

    private Color _colorDnd = ColorDndDefault;
    public Color ColorDnd { 
      get 
      {
        return _colorDnd;
      }
      set
      {
        _colorDnd = value;
      }
    }

    public void SetColorDnd(Color color)
    {
      _colorDnd = color;
      TestColor(color);
    }

    /// <summary>
    /// Matched case-sensitively against clip names in PlayRinging; null or unknown names play the
    /// Quiet clip.
    /// </summary>
    public string CurrentRingtone { get; set; } // #7015
    public bool PlayRingtone { get; set; } // #7012
    /// <summary>
    /// Expected range 0 to 4 (Mute to Max); any other value plays at Middle.
    /// </summary>
    public int CurrentRingtoneVolume { get; set; } // #7013

    /// <summary>
    /// The single lamp handle, created in the constructor and used by every light, blink and alert
    /// call.
    /// </summary>
    private readonly Busylight.KuandoSDK _device;
    private readonly ApplicationBaseX _applicationBase;
    /// <summary>
    /// Most recent PEP state. OnMyPEPStateChanged updates it even during calls, so Idle can restore
    /// it.
    /// </summary>
    private int _currentPEPStatus;
    /// <summary>
    /// While true, OnMyPEPStateChanged records the new state without changing the lamp.
    /// </summary>
    private bool _isPhoneState; // Wird gesetzt, wenn via OnMyPhoneStatusChanged ein Phone.Busy oder Phone.Ringing event geworfen wird

    /// <summary>
    /// The product name serves as the SDK identity, the data source name and the priority sender.
    /// </summary>
    public BusyLightController()
    {
      _applicationBase = ApplicationBaseX.Instance();
      _applicationBase.EVENTS.MyPEPStateChanged += OnMyPEPStateChanged;
      _applicationBase.EVENTS.MyPhoneStatusChanged += OnMyPhoneStatusChanged;
      _applicationBase.EVENTS.SettingsLoaded += OnSettingsLoaded;

      string product = _applicationBase.CONFIG.WhitelabelProductName;
      // These two type names must match the keys registered in the data source below.
      _device = new KuandoSDK(product)
      {
        LightEventType = "Light",
        AlertEventType = "Alert"
      };

      // Registers "Light" as a normal-priority type with six names and "Alert" as an
      // alert-priority type with Ringing and StopRinging.
      _device.RegisterDataSource(new BusylightHubDataSourceParameter()
      {
        DataSourceName = product,
        eventnames = new()
        {
          { "Light", new BusylightEventType()
            {
              IsAlertPriority = false,
              EventNames = new()
              {
                EventOff,
                EventBusy,
                EventAvailable,
                EventAway,
                EventDnd,
                EventRinging
              }
            }
          },
          { "Alert", new BusylightEventType()
            {
              IsAlertPriority = true,
              EventNames = new()
              {
                EventRinging,
                EventStopRinging
              }
            }
          }
        }
      });
      // Initial priority entry: enabled, not alert priority, sent as the product, with no event
      // type and an empty name list.
      _device.CreateInitialPriority(new BusylightHubPriorityParameter()
      {
        enabled = true,
        IsAlertPriority = false,
        sender = product,
        eventtype = null,
        eventnames = new()
      });

      // Defaults are set, loading Settings later via OnSettingsLoaded event
      PlayRingtone = true;
      // Volume 2 maps to Middle in PlayRinging.
      CurrentRingtoneVolume = 2;
      CurrentRingtone = "OpenOffice";
    }

    /// <summary>
    /// After this, events raised by the application base no longer reach this instance.
    /// </summary>
    public void Dispose()
    {
      _applicationBase.EVENTS.SettingsLoaded -= OnSettingsLoaded;
      _applicationBase.EVENTS.MyPEPStateChanged -= OnMyPEPStateChanged;
      _applicationBase.EVENTS.MyPhoneStatusChanged -= OnMyPhoneStatusChanged;
    }

    /// <summary>
    /// Missing values turn the ringtone off (false) and the volume to 0, which is Mute. A null
    /// ringtone name falls back to Quiet. Colours are stored without lighting the lamp, so the lamp
    /// keeps its colour until the next state change or UpdateState.
    /// </summary>
    private void OnSettingsLoaded(object sender, EventArgs e)
    {
        PlayRingtone = _applicationBase.Settings.GetBoolValue(typeof(SettingKuandoPlayRingingSound)) ?? false;
        CurrentRingtone = _applicationBase.Settings.GetStringValue(typeof(SettingKuandoRingingSound));
        CurrentRingtoneVolume = _applicationBase.Settings.GetIntValue(typeof(SettingKuandoRingingSoundVolume)) ?? 0;

        // Each colour setting is read twice: once for the test and once for the value. Null and
        // int.MinValue both mean "use the default"; any other integer goes through
        // Utils.Integer2Color.
        ColorRinging = (_applicationBase.Settings.GetIntValue(typeof(SettingBusylightColorRinging)) ?? int.MinValue) != int.MinValue
          ? Utils.Integer2Color(_applicationBase.Settings.GetIntValue(typeof(SettingBusylightColorRinging)).Value) : ColorRingingDefault;
        ColorInCall = (_applicationBase.Settings.GetIntValue(typeof(SettingBusylightColorInCall)) ?? int.MinValue) != int.MinValue
          ? Utils.Integer2Color(_applicationBase.Settings.GetIntValue(typeof(SettingBusylightColorInCall)).Value) : ColorInCallDefault;
        ColorAvailable = (_applicationBase.Settings.GetIntValue(typeof(SettingBusylightColorAvailable)) ?? int.MinValue) != int.MinValue
          ? Utils.Integer2Color(_applicationBase.Settings.GetIntValue(typeof(SettingBusylightColorAvailable)).Value) : ColorAvailableDefault;
        ColorAway = (_applicationBase.Settings.GetIntValue(typeof(SettingBusylightColorAway)) ?? int.MinValue) != int.MinValue
          ? Utils.Integer2Color(_applicationBase.Settings.GetIntValue(typeof(SettingBusylightColorAway)).Value) : ColorAwayDefault;
        ColorDnd = (_applicationBase.Settings.GetIntValue(typeof(SettingBusylightColorDnd)) ?? int.MinValue) != int.MinValue
          ? Utils.Integer2Color(_applicationBase.Settings.GetIntValue(typeof(SettingBusylightColorDnd)).Value) : ColorDndDefault;
    }

    /// <summary>
    /// Busylight-Lampe anhand des aktuellen Status (Status des eigenen PEPs) setzen
    /// </summary>
    public void UpdateState()
    {
      // Forced, so the current state is sent again even though it has not changed, for example
      // after new colours were loaded.
      SetState(_currentState, true);
    }

    /// <summary>
    /// Handler: Telephony state (in call (busy) or ringing) changed
    /// </summary>
    private void OnMyPhoneStatusChanged(ContactStatus.Phone state)
    {
      switch (state)
      {
        // An offline PEP shows the available colour after a call instead of turning the lamp off.
        // The flag is cleared after SetState, and it is false again once the handler returns.
        case ContactStatus.Phone.Idle:
          if (_currentPEPStatus == (int)PresenceState.PresenceStatus.offline) 
            SetState((int)PresenceState.PresenceStatus.available, false);
          else
            SetState(_currentPEPStatus, false);
          _isPhoneState = false;
          break;
        case ContactStatus.Phone.Busy:
          // The flag is set before the lamp changes, so PEP events during the call cannot
          // overwrite the call colour.
          _isPhoneState = true;
          SetState((int)PresenceState.PresenceStatus.onphone, false);
          break;
        case ContactStatus.Phone.Ringing:
          _isPhoneState = true;
          SetState((int)PresenceState.PresenceStatus.ringin, false);
          break;
        // Any other phone state clears the flag and shows the last PEP state.
        default:
          _isPhoneState = false;
          SetState(_currentPEPStatus, false);
          break;
      }
    }

    /// <summary>
    /// Handler: State of the own user's PEP changed
    /// </summary>
    private void OnMyPEPStateChanged(object sender, AppEvents.MyPEPStateChangedEventArgs e)
    {
      // Always recorded, even during calls, so the Idle branch has the right state to return to.
      _currentPEPStatus = e.State;

      if (!_isPhoneState)
      {
        SetState(e.State, false);
      }
    }

    /// <summary>
    /// Ausschalten der Busylight-Lampe
    /// </summary>
    public void SetOff()
    {
      // Turns the lamp off without changing _currentState. Example: state is available, SetOff
      // runs, and then an unforced SetState(available) is skipped; only UpdateState relights the
      // lamp.
      _device?.Light(BusylightColor.Off);
    }

    /// <summary>
    /// Eingestellte Farben am Busylight Testen
    /// </summary>
    private void TestColor(Color color)
    {
      // Previews a colour directly, bypassing _currentState and the duplicate check.
      _device.Light(GetBusylightColorFromColor(color));
    }
    /// <summary>
    /// Busylight anhand des Status ansteuern
    /// </summary>
    private void SetState(int state, bool force = false)
    {
      // An unforced call with the same value is dropped, so repeated events do not resend
      // commands.
      if (!force && state == _currentState) {
        return; // Prevent redundant commands to Busylight
      }
      // The new state is recorded before the device is called, so a later identical request is
      // skipped even if this one fails.
      _currentState = state;

      log.DebugEx("State: " + Convert.ToString(state));

      switch (state)
      {
        case (int)PresenceState.PresenceStatus.available :
          log.DebugEx("BusyLight: Available");
          _device.Light(GetBusylightColorFromColor(_colorAvailable));
          break;
        case (int)PresenceState.PresenceStatus.away :
          log.DebugEx("BusyLight: Away");
          _device.Light(GetBusylightColorFromColor(_colorAway));
          break;
        case (int)PresenceState.PresenceStatus.dnd :
          log.DebugEx("BusyLight: Dnd");
          _device.Light(GetBusylightColorFromColor(_colorDnd));
          break;
        case (int)PresenceState.PresenceStatus.onphone :
          log.DebugEx("BusyLight: OnPhone");
          _device.Light(GetBusylightColorFromColor(_colorInCall));
          break;
        case (int)PresenceState.PresenceStatus.ringin :
          log.DebugEx("BusyLight: Ringing");
          // A ringing state with PlayRingtone set goes through PlayRinging only when the device
          // reports sound support; otherwise the lamp blinks in the ringing colour.
          if (PlayRingtone && _device.IsSoundSupported) {
            PlayRinging(true, GetBusylightColorFromColor(_colorRinging));
          } else {
            // Used when ringtones are off or the device has no sound support.
            _device.Blink(GetBusylightColorFromColor(_colorRinging), 5, 3);
          }
          break;
        // Any value without its own case, offline for example, turns the lamp off.
        default :
          log.DebugEx("BusyLight: Off");
          _device.Light(BusylightColor.Off);
          break;
      }
    }

    /// <summary>
    /// Umwandlung TalvaFen Color zu BusyLight Color (Konvertierung RGB -> 0-100 Skala)
    /// </summary>
    /// <returns> BusyLight-Color </returns>
    private BusylightColor GetBusylightColorFromColor(Color color)
    {
      // Pure black maps to the SDK's Off value instead of a 0/0/0 colour.
      if (color.B == 0 && color.G == 0 && color.R == 0) {
        return BusylightColor.Off;
      }
      // Scales 0–255 to 0–100 with integer division, so values are truncated: 128 gives 12800/255
      // = 50, and 255 gives 100.
      return new BusylightColor()
      {
        RedRgbValue = color.R * 100 / 255,
        GreenRgbValue = color.G * 100 / 255,
        BlueRgbValue = color.B * 100 / 255
      };
    }

    /// <summary>
    /// Does nothing when play is false. It checks sound support again, although SetState only calls
    /// it when support is reported.
    /// </summary>
    private void PlayRinging(bool play, BusylightColor color)
    {
      if (play)
      {
        log.Debug("Klingeltöne in den Einstellungen aktiviert");
        if (_device.IsSoundSupported)
        {
          log.Debug("Klingeltöne werden vom Busylight unterstützt");
          // Quiet is the clip for any name the switch does not match.
          BusylightSoundClip sc = BusylightSoundClip.Quiet;
          switch (CurrentRingtone)
          {
            case "OpenOffice":
              sc = BusylightSoundClip.OpenOffice;
              break;
            case "Quiet":
              sc = BusylightSoundClip.Quiet;
              break;
            case "Funky":
              sc = BusylightSoundClip.Funky;
              break;
            case "FairyTale":
              sc = BusylightSoundClip.FairyTale;
              break;
            case "KuandoTrain":
              sc = BusylightSoundClip.KuandoTrain;
              break;
            case "TelephoneNordic":
              sc = BusylightSoundClip.TelephoneNordic;
              break;
            case "TelephoneOriginal":
              sc = BusylightSoundClip.TelephoneOriginal;
              break;
            case "TelephonePickMeUp":
              sc = BusylightSoundClip.TelephonePickMeUp;
              break;
          }

          // Middle is the volume for any value outside 0 to 4.
          BusylightVolume vol = BusylightVolume.Middle;
          switch (CurrentRingtoneVolume)
          {
            case 0:
              vol = BusylightVolume.Mute;
              break;
            case 1:
              vol = BusylightVolume.Low;
              break;
            case 2:
              vol = BusylightVolume.Middle;
              break;
            case 3:
              vol = BusylightVolume.High;
              break;
            case 4:
              vol = BusylightVolume.Max;
              break;
          }

          log.Debug("Abspielen Klingelton: " + CurrentRingtone);
          // Sets the colour, clip and volume in one alert call.
          _device.Alert(color, sc, vol); 
        }
        else
        {
          log.Debug("Busylight unterstützt keine Klingeltöne");
        }
      }
    }
  }
}
