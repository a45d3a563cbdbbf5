/*
 * Code-behind for the conference notification templates. Starting, ending and hanging up a
 * conference go directly to the application's Telephony service. Hold is instead reported to the
 * requester through the ConferenceNotificationRequestInfo's ClickHandler, the same way call items
 * report their actions.
 */
using QUAROZO.Domain.Models.Others;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WinClient.Model.Events;
using WinClient.Model.Notifier;

namespace WinClient.View.Notifier
{
    public partial class ConferenceItem : ResourceDictionary
    {
        /// <summary>
        /// Fetched once in the constructor, before InitializeComponent, so every handler reuses the
        /// same instance.
        /// </summary>
        private ApplicationBaseX _applicationBase;

        public ConferenceItem()
        {
            _applicationBase = ApplicationBaseX.Instance();
            InitializeComponent();
        }

        private void btnPhoneOn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var item = (CallNotifierItem)((Border)sender).Tag;
        }

        private void btnPhoneOff_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var item = (CallNotifierItem)((Border)sender).Tag;
        }

        private void btnConference_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // One button serves both states: it starts a conference when none is active and ends
            // the running one otherwise.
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
            // The Tag of the clicked SVGButton must be a ConferenceNotifierItem.
            var item = (ConferenceNotifierItem)((UserControls.SVGButton)sender).Tag;
            HandleButtonClick(item, NotificationResponseInfo.ResonseActions.HoldConference);
        }

        /// <summary>
        /// The response carries the request's own ConferenceControlItem, so the handler knows which
        /// conference the action applies to. Info of another type is ignored.
        /// </summary>
        private void HandleButtonClick(ConferenceNotifierItem item, NotificationResponseInfo.ResonseActions action)
        {
            var requestInfo = item.NotificationInfo as ConferenceNotificationRequestInfo;
            requestInfo?.ClickHandler.Invoke(new ConferenceNotificationResponseInfo
            {
                Action = action,
                ConferenceControlItem = requestInfo.ConferenceControlItem
            });
        } 
    }
}
