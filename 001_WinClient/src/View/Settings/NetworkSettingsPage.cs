using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using QUAROZO.Domain.Services.Logging;
using WinClient.ViewModel;
using WinClient.ViewModel.Settings;

namespace WinClient.View.Settings;

public class NetworkSettingsPage : ResourceDictionary, IComponentConnector, IStyleConnector
{
	private NetworkSettingsViewModel _viewModel;
	private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
	private bool _contentLoaded;

	public NetworkSettingsPage()
	{
		InitializeComponent();
	}

	private void baseGrid_Loaded(object sender, RoutedEventArgs e)
	{
		_viewModel = ((sender as Grid)?.DataContext as SettingsViewModel).Network;
	}

	private void textBoxStunServer_TextChanged(object sender, TextChangedEventArgs e)
	{
		string text = (e.Source as TextBox).Text;
		if (!string.IsNullOrWhiteSpace(text))
		{
			((SettingsViewModel)((FrameworkElement)(sender as Control)).DataContext).Network.StunServer = text;
		}
	}

	private void textBoxSipPort_TextChanged(object sender, TextChangedEventArgs e)
	{
		string text = (e.Source as TextBox).Text;
		if (!string.IsNullOrWhiteSpace(text))
		{
			SettingsViewModel settingsViewModel = (SettingsViewModel)((FrameworkElement)(sender as Control)).DataContext;
			try
			{
				settingsViewModel.Network.SipPort = Convert.ToInt32(text);
			}
			catch (Exception)
			{
				settingsViewModel.Network.SipPort = 0;
			}
		}
	}

	private void textBoxRtpPortFrom_TextChanged(object sender, TextChangedEventArgs e)
	{
		string text = (e.Source as TextBox).Text;
		if (!string.IsNullOrWhiteSpace(text))
		{
			SettingsViewModel settingsViewModel = (SettingsViewModel)((FrameworkElement)(sender as Control)).DataContext;
			try
			{
				settingsViewModel.Network.RtpPortFrom = Convert.ToInt32(text);
			}
			catch (Exception)
			{
				settingsViewModel.Network.RtpPortFrom = 0;
			}
		}
	}

	private void textBoxRtpPortTo_TextChanged(object sender, TextChangedEventArgs e)
	{
		string text = (e.Source as TextBox).Text;
		if (!string.IsNullOrWhiteSpace(text))
		{
			SettingsViewModel settingsViewModel = (SettingsViewModel)((FrameworkElement)(sender as Control)).DataContext;
			try
			{
				settingsViewModel.Network.RtpPortTo = Convert.ToInt32(text);
			}
			catch (Exception)
			{
				settingsViewModel.Network.RtpPortTo = 0;
			}
		}
	}

	private void textBoxListenerPort_TextChanged(object sender, TextChangedEventArgs e)
	{
		string text = (e.Source as TextBox).Text;
		if (!string.IsNullOrWhiteSpace(text))
		{
			SettingsViewModel settingsViewModel = (SettingsViewModel)((FrameworkElement)(sender as Control)).DataContext;
			try
			{
				settingsViewModel.Network.ListenerPort = Convert.ToInt32(text);
			}
			catch (Exception)
			{
				settingsViewModel.Network.ListenerPort = 0;
			}
		}
	}

	private void textBoxSipProxyAddress_TextChanged(object sender, TextChangedEventArgs e)
	{
		string text = (e.Source as TextBox).Text;
		if (!string.IsNullOrWhiteSpace(text))
		{
			((SettingsViewModel)((FrameworkElement)(sender as Control)).DataContext).Network.SipProxyAddress = text;
		}
	}

	private void textBoxSipProxyPort_TextChanged(object sender, TextChangedEventArgs e)
	{
		string text = (e.Source as TextBox).Text;
		if (!string.IsNullOrWhiteSpace(text))
		{
			SettingsViewModel settingsViewModel = (SettingsViewModel)((FrameworkElement)(sender as Control)).DataContext;
			try
			{
				settingsViewModel.Network.SipProxyPort = Convert.ToInt32(text);
			}
			catch (Exception)
			{
				settingsViewModel.Network.SipProxyPort = 0;
			}
		}
	}

	[DebuggerNonUserCode]
	[GeneratedCode("PresentationBuildTasks", "8.0.3.0")]
	public void InitializeComponent()
	{
		if (!_contentLoaded)
		{
			_contentLoaded = true;
			Uri resourceLocator = new Uri("/TeamSIP2go;component/view/settings/networksettingspage.xaml", UriKind.Relative);
			Application.LoadComponent(this, resourceLocator);
		}
	}

	[GeneratedCode("PresentationBuildTasks", "8.0.3.0")]
	[DebuggerNonUserCode]
	[EditorBrowsable(EditorBrowsableState.Never)]
	void IComponentConnector.Connect(int connectionId, object target)
	{
		_contentLoaded = true;
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	[DebuggerNonUserCode]
	[GeneratedCode("PresentationBuildTasks", "8.0.3.0")]
	void IStyleConnector.Connect(int connectionId, object target)
	{
		switch (connectionId)
		{
		case 1:
			((Grid)target).Loaded += baseGrid_Loaded;
			break;
		case 2:
			((TextBox)target).TextChanged += textBoxStunServer_TextChanged;
			break;
		case 3:
			((TextBox)target).TextChanged += textBoxSipPort_TextChanged;
			break;
		case 4:
			((TextBox)target).TextChanged += textBoxRtpPortFrom_TextChanged;
			break;
		case 5:
			((TextBox)target).TextChanged += textBoxRtpPortTo_TextChanged;
			break;
		case 6:
			((TextBox)target).TextChanged += textBoxListenerPort_TextChanged;
			break;
		case 7:
			((TextBox)target).TextChanged += textBoxSipProxyAddress_TextChanged;
			break;
		case 8:
			((TextBox)target).TextChanged += textBoxSipProxyPort_TextChanged;
			break;
		}
	}
}
