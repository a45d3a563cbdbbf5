/*
 * Code-behind for the per-call controls. Every button handler reads the CallControlItem from the
 * sending SVGButton's Tag. It then passes that item's CallId, or other call data, to the telephony
 * layer and controllers of the ApplicationBaseX singleton. The notes box switches key handling off
 * while it has focus.
 */
using System;
using System.Windows.Markup;
using System.Windows;
using System.Windows.Controls;

using QUAROZO.Domain.Models.Others;

using WinClient.Model;
using WinClient.Model.Events;
using WinClient.Model.Phone;
using WinClient.UserControls;

namespace WinClient.Dictionaries
{
    public partial class CallControlItemUI
    {
        /// <summary>
        /// The UI-level application object, taken from App.Current, supplies GlobalViewModel. The
        /// ApplicationBaseX singleton supplies telephony and controllers. Both are captured before
        /// InitializeComponent, so handlers can use them at once.
        /// </summary>
        private ApplicationBase _applicationBaseUI;
        private ApplicationBaseX _applicationBase;

        public CallControlItemUI()
        {
            this._applicationBaseUI = App.Current.ApplicationBase;
            this._applicationBase = ApplicationBaseX.Instance();

            InitializeComponent();
        }

        private void btnDatevKlick_Click(object sender, AppButtonClickedEventArgs e)
        {
            // A missing Tag gives empty notes and a null call, passed on as they are.
            CallControlItem? item = (CallControlItem?)((SVGButton)sender).Tag;
            string datevNotes = item?.DatevNotes ?? string.Empty;
            this._applicationBase.DatevController?.DatevKlick(item?.Call, datevNotes);
        }

        private void datevNotes_GotFocus(object sender, RoutedEventArgs e)
        {
            // while the notes box has the focus, typed digits are neither dialled nor sent as DTMF
            this._applicationBase.IgnoreKeyPress = true;
        }

        private void datevNotes_LostFocus(object sender, RoutedEventArgs e)
        {
            // Turns key handling back on. This must pair with the GotFocus handler, or typed
            // digits would stay ignored.
            this._applicationBase.IgnoreKeyPress = false;
        }

        private void btnPhoneOn_Click(object sender, AppButtonClickedEventArgs? e)
        {
            CallControlItem? item = (CallControlItem?)((SVGButton?)sender)?.Tag;
            // The Tag must hold a CallControlItem; with a null item, the null-forgiving access
            // throws NullReferenceException. The same holds for the handlers below.
            this._applicationBase.Telephony.PhoneOn(item!.CallId);
        }

        private void btnPhoneOff_Click(object sender, AppButtonClickedEventArgs e)
        {
            CallControlItem? item = (CallControlItem?)((SVGButton?)sender)?.Tag;
            this._applicationBase.Telephony.PhoneOff(item!.CallId);
        }

        private void btnHold_Click(object sender, AppButtonClickedEventArgs e)
        {
            CallControlItem? item = (CallControlItem?)((SVGButton?)sender)?.Tag;
                this._applicationBase.Telephony.ToggleHoldCall(item!.CallId);
        }

        private void btnTransfer_Click(object sender, AppButtonClickedEventArgs e)
        {
            CallControlItem? item = (CallControlItem?)((SVGButton)sender)?.Tag;
                // The transfer target is the GlobalViewModel's current DisplayText.
                this._applicationBase.Telephony.Transfer(item!.CallId, _applicationBaseUI.GlobalViewModel.DisplayText);
        }

        private void btnRecord_Click(object sender, AppButtonClickedEventArgs e)
        {
            CallControlItem? item = (CallControlItem?)((SVGButton)sender)?.Tag;
            // Stores the result of ToggleRecordCall back into IsRecording, so the item shows the
            // state the telephony layer reports.
            item!.IsRecording = this._applicationBase.Telephony.ToggleRecordCall(item.CallId);
        }

        private void btnCallback_Click(object sender, AppButtonClickedEventArgs e)
        {
            CallControlItem? item = (CallControlItem?)((SVGButton)sender)!.Tag;
            // Subtracting the elapsed call time from now gives the moment the call timer started.
            // For example, an elapsed 5 minutes gives the time five minutes ago.
            DateTime t = DateTime.Now - item!.CallTimerTime;

            // Uses item.Name unless it is blank, otherwise RemotePartyName. The start time is
            // formatted as day.month.year hours:minutes:seconds.
            CallbackMessage.SendCallbackMessageAsync(
                this._applicationBase, 
                this._applicationBaseUI, 
                !string.IsNullOrWhiteSpace(item.Name) ? item.Name : item.RemotePartyName, 
                item.RemotePartyNumber,
                t.ToString(@"dd.MM.yyyy HH:mm:ss"),
                item.Company,
                item.City,
                item.Email
            );
        }
    }
}
