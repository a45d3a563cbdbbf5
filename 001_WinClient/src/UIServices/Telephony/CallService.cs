/*
 * Places and controls calls for the client by routing application call requests and headset
 * actions to the telephony service. MakeCallAsync decides whether a call goes through CTI or the
 * app when the settings require that choice, checks the current microphone and then starts the
 * call. Event subscriptions made in the constructor are removed by Dispose, which takes effect
 * only once.
 */
using QUAROZO.Domain.Models.Datev;
using Datev.Cti.Buddylib;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Services.Phone;
using QUAROZO.Domain.Services.Settings;
using QUAROZO.Language;
using QUAROZO.Utilities;
using SfTechGrp.Headsets;
using SfTechGrp.Headsets.Interfaces;
using System;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using WinClient.Model;
using WinClient.Tools;
using WinClient.UIServices.Telephony.Interfaces;

namespace WinClient.UIServices.Telephony
{
    public class CallService : ICallService, IDisposable
    {
        #region Fields

        private static readonly LoggerService log = LoggerService.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The UI application object is passed in and used only for the microphone check; the X
        /// object is the shared singleton that supplies settings, events and devices.
        /// </summary>
        private ApplicationBase _applicationBaseUI;
        private ApplicationBaseX _applicationBase;
        private QUAROZO.Domain.Services.Phone.Telephony _telephony;

        #region For Dispose
        /// <summary>
        /// Makes repeated Dispose calls do nothing, so the handlers are detached only once.
        /// </summary>
        private bool _disposed;
        #endregion

        #endregion // Fields

        #region Constructor

        public CallService(ApplicationBase applicationBase, QUAROZO.Domain.Services.Phone.Telephony telephony)
        {
            _applicationBaseUI = applicationBase;
            _applicationBase = ApplicationBaseX.Instance();
            _telephony = telephony;

            _applicationBase.EVENTS.Callto += OnCallto;
            _applicationBase.EVENTS.MakeCall += OnMakeCall;

            // HeadsetWrapper must already exist when the service is built, or this line throws.
            _applicationBase.HeadsetWrapper.HeadsetAction += OnHeadsetAction;
        }

        #endregion Constructor

        #region Dispose

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The handlers are detached only when disposing is true, but the flag is set either way,
        /// so any later call returns immediately.
        /// </summary>
        public void Dispose(bool disposing)
        {
            if (_disposed)
                return;

            if (disposing)
            {
                _applicationBase.EVENTS.Callto -= OnCallto;
                _applicationBase.EVENTS.MakeCall -= OnMakeCall;
                _applicationBase.HeadsetWrapper.HeadsetAction -= OnHeadsetAction;
            }

            _disposed = true;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Returns the telephony result, or -1 when the user cancels the CTI-or-app dialog.
        /// </summary>
        public async Task<int> MakeCallAsync(string number, string callerId = "", CallData datevCallData = null)
        {
            // The choice logic runs only when CTI is on and the ask setting is set; otherwise the
            // existing CTI state is used unchanged.
            if (_applicationBase.Settings.GetBoolValue(typeof(SettingIsCti)) == true)
            {
                bool isCti;
                if (_applicationBase.Settings.GetBoolValue(typeof(SettingAskForCtiOrAppCall)) == true)
                {
                    // Unknown means no choice has been remembered, so the user is asked; a stored
                    // choice is reused without showing a dialog.
                    if (_applicationBase.CtiCallDevice == CtiCallDeviceType.Unknown)
                    {
                        View.Dialogs.OptionButtonView askAppCtiView = new View.Dialogs.OptionButtonView(
                            Localization.GetString("Message_AskForCtiOrAppCall_Header"),
                            Localization.GetString("Message_AskForCtiOrAppCall_Text"),
                            true,
                            Localization.GetString("Message_AskForCtiOrAppCall_App"),
                            Localization.GetString("Message_AskForCtiOrAppCall_CTI"),
                            Localization.GetString("Message_AskForCtiOrAppCall_RememberDecision"),
                            false);

                        askAppCtiView.Owner = Application.Current.MainWindow;
                        askAppCtiView.WindowStartupLocation = WindowStartupLocation.CenterOwner;

                        if (askAppCtiView.ShowDialog() == true)
                        {
                            // The second button means CTI and the first means the app. When
                            // IsOption1 is set, the choice is stored in CtiCallDevice. Example:
                            // the user picks CTI with IsOption1 set, so CtiCallDevice becomes Cti
                            // and later calls skip the dialog.
                            isCti = (askAppCtiView.OptionButtonResult == View.Dialogs.OptionButtonView.OptionButtonResultType.OptionButton2);
                            if (askAppCtiView.IsOption1)
                                _applicationBase.CtiCallDevice = isCti ? CtiCallDeviceType.Cti : CtiCallDeviceType.App;
                        }
                        else // cancel call
                            return -1;
                    }
                    else
                        isCti = (_applicationBase.CtiCallDevice == CtiCallDeviceType.Cti);

                    // Choosing the app sets the temporary CTI-disabled flag, and choosing CTI
                    // clears it, before IsCTI is read below.
                    _applicationBase.IsCtiTemporaryDisabled = !isCti;
                }
            }

            // Runs for every call, CTI or not; with no capture device, null is passed as the
            // device name.
            WinClient.Tools.Utilities.CheckMicrophoneAccessibility(_applicationBase, _applicationBaseUI, _applicationBase.AudioDeviceService.GetCurrentCaptureDevice()?.FriendlyName);

            return await _telephony.MakeCallAsync(_applicationBase.IsCTI, number, callerId, datevCallData);
        }

        #endregion // Methods

        #region Event Handlers

        /// <summary>
        /// The call's result code is discarded here.
        /// </summary>
        private async void OnMakeCall(AppEvents.MakeCallEventArgs args)
        {
            await MakeCallAsync(args.Number, args.CallerId, args.DatevCallData);
        }

        private async void OnCallto(AppEvents.CalltoEventArgs args)
        {
            // Empty or whitespace numbers are ignored, and the caller ID is always empty for these
            // requests.
            if (!String.IsNullOrWhiteSpace(args.Number))
                await MakeCallAsync(args.Number, String.Empty);
        }

        /// <summary>
        /// pjCallId selects the call for Answer, Decline, Hold and DTMF; digits carry the number
        /// for Callto and the tones for DTMF. Actions not listed here are ignored.
        /// </summary>
        private async void OnHeadsetAction(Headsets.HeadsetAction headsetAction, int pjCallId, string digits)
        {
            log.Debug($"Headsetaction: {headsetAction}, callID: {pjCallId}, digits: {digits}");

            switch (headsetAction)
            {
                case Headsets.HeadsetAction.Answer:
                    _telephony.PhoneOn(pjCallId);
                    break;
                case Headsets.HeadsetAction.Decline:
                    _telephony.RejectCall(pjCallId);
                    break;
                case Headsets.HeadsetAction.Hold:
                    _telephony.PhoneOff(pjCallId);
                    break;
                case Headsets.HeadsetAction.Redial:
                    // Redial takes the telephony's last dialed number through the same CTI-or-app
                    // decision as any new call.
                    await MakeCallAsync(_telephony.LastDialedNumber, "");
                    break;
                case Headsets.HeadsetAction.Callto:
                    await MakeCallAsync(digits, "");
                    break;
                case Headsets.HeadsetAction.DTMF:
                    _telephony.SendDTMF(digits, pjCallId);
                    break;
            }
        }

        #endregion // Event Handlers
    }
}
