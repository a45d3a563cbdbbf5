using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using QUAROZO.Domain.Models.Messaging;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Models.Others.Exceptions;
using QUAROZO.Domain.Services.Logging;
using WinClient.ViewModel;
using WinClient.ViewModel.Settings;

namespace WinClient.View.Settings;

public class MessagingPage : ResourceDictionary, IComponentConnector, IStyleConnector
{
	private MessagingViewModel _viewModel;
	private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
	private bool _contentLoaded;

	public MessagingPage()
	{
		InitializeComponent();
	}

	private void textBoxIdleTime_TextChanged(object sender, TextChangedEventArgs e)
	{
		string text = (e.Source as TextBox).Text;
		if (!string.IsNullOrWhiteSpace(text))
		{
			SettingsViewModel settingsViewModel = (SettingsViewModel)((FrameworkElement)(sender as Control)).DataContext;
			try
			{
				settingsViewModel.Messaging.IdleAutoAwayTime = Convert.ToInt32(text);
			}
			catch (Exception)
			{
				settingsViewModel.Messaging.IdleAutoAwayTime = 0;
			}
		}
	}

	private void textBoxScreenlockAutoAwayMessage_TextChanged(object sender, TextChangedEventArgs e)
	{
		string text = (e.Source as TextBox).Text;
		if (!string.IsNullOrWhiteSpace(text))
		{
			((SettingsViewModel)((FrameworkElement)(sender as Control)).DataContext).Messaging.ScreenlockAutoAwayMessage = text;
		}
	}

	private void textBoxIdleAutoAwayMessage_TextChanged(object sender, TextChangedEventArgs e)
	{
		string text = (e.Source as TextBox).Text;
		if (!string.IsNullOrWhiteSpace(text))
		{
			((SettingsViewModel)((FrameworkElement)(sender as Control)).DataContext).Messaging.IdleAutoAwayMessage = text;
		}
	}

	private void textBoxStatusOnCloseMessage_TextChanged(object sender, TextChangedEventArgs e)
	{
		string text = (e.Source as TextBox).Text;
		if (!string.IsNullOrWhiteSpace(text))
		{
			((SettingsViewModel)((FrameworkElement)(sender as Control)).DataContext).Messaging.StatusOnCloseMessage = text;
		}
	}

	private void textBoxStatusOnStartMessage_TextChanged(object sender, TextChangedEventArgs e)
	{
		string text = (e.Source as TextBox).Text;
		if (!string.IsNullOrWhiteSpace(text))
		{
			((SettingsViewModel)((FrameworkElement)(sender as Control)).DataContext).Messaging.StatusOnStartMessage = text;
		}
	}

	private void deviceListEntry_MouseDown(object sender, MouseButtonEventArgs e)
	{
		Grid grid = (Grid)sender;
		if ((object)(ChatDevice)((FrameworkElement)grid).Tag == null)
		{
			return;
		}
		Grid grid2 = (Grid)((FrameworkElement)grid).FindName("details");
		if (((UIElement)grid2).Visibility == Visibility.Collapsed)
		{
			((UIElement)grid2).Visibility = Visibility.Visible;
		}
		else
		{
			((UIElement)grid2).Visibility = Visibility.Collapsed;
		}
	}

	private async void btnRescanAndRepairEncryption_Click(object sender, RoutedEventArgs e)
	{
		try
		{
			await (ApplicationBaseX.Instance().XMPPInterface.RescanAndRepairEncryptionAsync() ?? Task.CompletedTask);
		}
		catch (NotConnectedException)
		{
		}
	}

	private async void btnDeleteDevice_Click(object sender, RoutedEventArgs e)
	{
		Button button = (Button)sender;
		ChatDevice chatDevice = (ChatDevice)((FrameworkElement)button).Tag;
		if ((object)chatDevice == null)
		{
			return;
		}
		try
		{
			await (ApplicationBaseX.Instance().XMPPInterface.RemoveDeviceAsync(chatDevice.Id) ?? Task.CompletedTask);
		}
		catch (NotConnectedException)
		{
		}
		_viewModel?.RemoveDevice(chatDevice.Id);
	}

	private async void btnReKeyDevice_Click(object sender, RoutedEventArgs e)
	{
		Button obj = (Button)sender;
		ChatDevice chatDevice = (ChatDevice)((FrameworkElement)obj).Tag;
		if ((object)chatDevice == null)
		{
			return;
		}
		try
		{
			await (ApplicationBaseX.Instance().XMPPInterface.ReKeyDeviceAsync(ApplicationBaseX.Instance().MyJid, chatDevice.Id) ?? Task.CompletedTask);
		}
		catch (ArgumentNullException ex)
		{
			log.Warn(ex.Message);
		}
		catch (NotConnectedException)
		{
		}
	}

	private void baseGrid_Loaded(object sender, RoutedEventArgs e)
	{
		_viewModel = ((sender as Grid)?.DataContext as SettingsViewModel).Messaging;
	}

	[DebuggerNonUserCode]
	[GeneratedCode("PresentationBuildTasks", "8.0.3.0")]
	public void InitializeComponent()
	{
		if (!_contentLoaded)
		{
			_contentLoaded = true;
			Uri resourceLocator = new Uri("/TeamSIP2go;component/view/settings/messagingpage.xaml", UriKind.Relative);
			Application.LoadComponent(this, resourceLocator);
		}
	}

	[DebuggerNonUserCode]
	[GeneratedCode("PresentationBuildTasks", "8.0.3.0")]
	[EditorBrowsable(EditorBrowsableState.Never)]
	void IComponentConnector.Connect(int connectionId, object target)
	{
		_contentLoaded = true;
	}

	[GeneratedCode("PresentationBuildTasks", "8.0.3.0")]
	[EditorBrowsable(EditorBrowsableState.Never)]
	[DebuggerNonUserCode]
	void IStyleConnector.Connect(int connectionId, object target)
	{
		switch (connectionId)
		{
		case 1:
			((Grid)target).Loaded += baseGrid_Loaded;
			break;
		case 2:
			((TextBox)target).TextChanged += textBoxStatusOnCloseMessage_TextChanged;
			break;
		case 3:
			((TextBox)target).TextChanged += textBoxStatusOnStartMessage_TextChanged;
			break;
		case 4:
			((TextBox)target).TextChanged += textBoxIdleTime_TextChanged;
			break;
		case 5:
			((TextBox)target).TextChanged += textBoxIdleAutoAwayMessage_TextChanged;
			break;
		case 6:
			((TextBox)target).TextChanged += textBoxScreenlockAutoAwayMessage_TextChanged;
			break;
		case 7:
			((Button)target).Click += btnRescanAndRepairEncryption_Click;
			break;
		case 8:
			((Grid)target).MouseDown += deviceListEntry_MouseDown;
			break;
		case 9:
			((Button)target).Click += btnDeleteDevice_Click;
			break;
		case 10:
			((Button)target).Click += btnReKeyDevice_Click;
			break;
		}
	}
}
