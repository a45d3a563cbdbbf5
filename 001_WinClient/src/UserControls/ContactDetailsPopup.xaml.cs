/*
 * Shows the details of one contact through a ContactDetailsPopupViewModel and handles the popup's
 * buttons: subscribe, show devices, re-key a device, and dial a number. SetData fills the view
 * model first and then fetches the contact's roster entry. While the control is in the visual tree
 * it listens for MyPEPStateChanged and then asks the view model to re-announce PresenceMessage.
 * Closing hides the popup, resets the device section and raises CloseButtonClick.
 */
using QUAROZO.Domain.Models.Messaging;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Models.Others.Exceptions;
using QUAROZO.Domain.Services.Logging;
using WinClient.Model;
using System;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WinClient.ViewModel;
using Button = System.Windows.Controls.Button;
using Grid = System.Windows.Controls.Grid;

namespace WinClient.UserControls
{
	/// <summary>
	/// Interaction logic for ContactDetailsPopup.xaml
	/// </summary>
	public partial class ContactDetailsPopup : UserControl
	{
		/// <summary>
		/// One logger is shared by all instances and named after this class.
		/// </summary>
		private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod()!.DeclaringType!);

		public event EventHandler CloseButtonClick;
		public ContactDetailsPopupViewModel ViewModel { get; set; }

		private readonly ApplicationBase _applicationBaseUI;
		private readonly ApplicationBaseX _applicationBase;

		public ContactDetailsPopup()
		{
			// Both the App's UI application object and the ApplicationBaseX singleton are captured
			// once; the view model gets the UI one.
			_applicationBaseUI = ((App)Application.Current).ApplicationBase;
			_applicationBase = ApplicationBaseX.Instance();

			ViewModel = new ContactDetailsPopupViewModel(_applicationBaseUI);
			InitializeComponent();
		}

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			// Subscribing on Loaded and removing the handler on Unloaded keeps the app-wide event
			// from holding this control after it leaves the tree.
			_applicationBase.EVENTS.MyPEPStateChanged += OnMyPEPStateChanged;
		}

		private void UserControl_Unloaded(object sender, RoutedEventArgs e)
		{
			_applicationBase.EVENTS.MyPEPStateChanged -= OnMyPEPStateChanged;
		}

		/// <summary>
		/// Loads informations regarding the selected contact.
		/// </summary>
		/// <param name="contact">
		/// Incoming client informations.
		/// </param>
		public async Task SetData(Kontakt contact)
		{
			// The contact is set first, so its details show even when the roster lookup below
			// fails.
			await ViewModel.SetContactAsync(contact);

			if (contact.Jid != null)
			{
				// An ArgumentNullException is logged and a NotConnectedException is ignored; in
				// both cases RosterItem keeps its previous value.
				try
				{
                    // If the interface returns a null Task, the coalesce turns it into a completed
                    // null result instead of awaiting null.
                    ViewModel.RosterItem = await (_applicationBase.XMPPInterface.GetRosterItemAsync(contact.Jid) ?? Task.FromResult<RosterItem>(null));
				}
				catch (ArgumentNullException e)
				{
					log.Warn(e.Message);
				}
				catch (NotConnectedException) { }
			}
		}

		private void OnMyPEPStateChanged(object sender, EventArgs e)
		{
			// Raising the change for PresenceMessage makes bindings re-read it after the presence
			// state changes.
			ViewModel.OnPropertyChanged(propertyName: nameof(ViewModel.PresenceMessage));
		}

		/// <summary>
		/// This function is used to close the popup window.
		/// </summary>
		private void btnClosePopup_MouseDown(object sender, MouseButtonEventArgs e)
		{
			// Resets the device section to its collapsed state with the show button visible, so
			// the next open starts the same way.
			Visibility = Visibility.Collapsed;
			btnShowDevices.Visibility = Visibility.Visible;
			deviceView.Visibility = Visibility.Collapsed;
			CloseButtonClick?.Invoke(this, new EventArgs());
		}

		private async void btnSubscribe_Click(object sender, RoutedEventArgs e)
		{
			var btn = (Button)sender;
			if (btn != null)
			{
				// The contact comes from the button's Tag; a missing contact or JID does nothing.
				var contact = (Kontakt)btn.Tag;
				if (contact != null && contact.Jid != null)
				{
					await _applicationBase.RosterManager.SubscribeAsync(contact.Jid, string.Empty);
				}
			}
		}

		private async void btnShowDevices_Click(object sender, RoutedEventArgs e)
        {
            // The device info is loaded before the section is revealed.
            await ViewModel.LoadDeviceInfoAsync();

            btnShowDevices.Visibility = Visibility.Collapsed;
            deviceView.Visibility = Visibility.Visible;
        }

		private async void btnReKeyDevice_Click(object sender, RoutedEventArgs e)
		{
			// The device to re-key is carried in the button's Tag; with no device, nothing
			// happens.
			var id = (ChatDevice)((Button)sender).Tag;

			if (id is null)
			{
				return;
			}

			try
			{
				// The same null-Task guard and exception handling are used as in SetData.
				await ((_applicationBase.XMPPInterface.ReKeyDeviceAsync(ViewModel.Contact?.Jid, id.Id)) ?? Task.CompletedTask);
			}
			catch (ArgumentNullException ex)
			{
				log.Warn(ex.Message);
			}
			catch (NotConnectedException) { }
		}

		private async void number_MouseDown(object sender, MouseButtonEventArgs e)
		{
			// The number to dial is read from the clicked Grid's Tag; blank or whitespace values
			// are skipped.
			string destination = (string)((Grid)sender).Tag;

			if (!string.IsNullOrWhiteSpace(destination))
			{
				// Dial out
				await _applicationBaseUI.CallService.MakeCallAsync(destination, string.Empty, null);
			}
		}
	}

}
