using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using Microsoft.Win32;
using QUAROZO.Domain.Models.Messaging;
using QUAROZO.Domain.Models.Others;
using WinClient.ViewModel;
using WinClient.ViewModel.Settings;

namespace WinClient.View.Settings;

public class NotificationPage : ResourceDictionary, IComponentConnector, IStyleConnector
{
	private NotificationViewModel _viewModel;
	private bool _contentLoaded;

	public NotificationPage()
	{
		InitializeComponent();
	}

	private void btnChangeNotificationSound_Click(object sender, RoutedEventArgs e)
	{
		string writeable = ApplicationBaseX.Instance().Settings.GetStringValue(typeof(QUAROZO.Domain.Services.Settings.SettingNotifySoundFile)) ?? string.Empty;
		string fileName = Path.GetFileName(writeable);
		string directoryName = Path.GetDirectoryName(writeable);
		OpenFileDialog openFileDialog = new OpenFileDialog
		{
			Multiselect = false,
			Filter = "WAV Files|*.wav",
			FileName = fileName,
			InitialDirectory = directoryName
		};
		bool? flag = openFileDialog.ShowDialog();
		if (flag.GetValueOrDefault() && flag == true)
		{
			((SettingsViewModel)((FrameworkElement)(sender as Control)).DataContext).Notification.NotificationSoundFile = openFileDialog.FileName;
		}
	}

	private void textBlockNotifySoundFileName_MouseDown(object sender, MouseButtonEventArgs e)
	{
		QUAROZO.Utilities.AudioTools.PlayWavAsync(ApplicationBaseX.Instance().Settings.GetStringValue(typeof(QUAROZO.Domain.Services.Settings.SettingNotifySoundFile)));
	}

	private void baseGrid_Loaded(object sender, RoutedEventArgs e)
	{
		_viewModel = ((sender as Grid)?.DataContext as SettingsViewModel).Notification;
	}

	private async void btnStateReSubscribeAll_Click(object sender, RoutedEventArgs e)
	{
		HashSet<Jid> hashSet = new HashSet<Jid>();
		foreach (Kontakt kontakt in ApplicationBaseX.Instance().KontaktVerlaufHandler.Kontakte)
		{
			if ((object)kontakt.Jid != null && kontakt.Jid.IsValid())
			{
				hashSet.Add(kontakt.Jid);
			}
		}
		await (ApplicationBaseX.Instance().RosterManager.SubscribeAsync(hashSet) ?? Task.CompletedTask);
	}

	[DebuggerNonUserCode]
	[GeneratedCode("PresentationBuildTasks", "8.0.3.0")]
	public void InitializeComponent()
	{
		if (!_contentLoaded)
		{
			_contentLoaded = true;
			Uri resourceLocator = new Uri("/TeamSIP2go;component/view/settings/notificationpage.xaml", UriKind.Relative);
			Application.LoadComponent(this, resourceLocator);
		}
	}

	[GeneratedCode("PresentationBuildTasks", "8.0.3.0")]
	[EditorBrowsable(EditorBrowsableState.Never)]
	[DebuggerNonUserCode]
	void IComponentConnector.Connect(int connectionId, object target)
	{
		_contentLoaded = true;
	}

	[GeneratedCode("PresentationBuildTasks", "8.0.3.0")]
	[DebuggerNonUserCode]
	[EditorBrowsable(EditorBrowsableState.Never)]
	void IStyleConnector.Connect(int connectionId, object target)
	{
		switch (connectionId)
		{
		case 1:
			((Grid)target).Loaded += baseGrid_Loaded;
			break;
		case 2:
			((TextBlock)target).MouseDown += textBlockNotifySoundFileName_MouseDown;
			break;
		case 3:
			((Button)target).Click += btnChangeNotificationSound_Click;
			break;
		case 4:
			((Button)target).Click += btnStateReSubscribeAll_Click;
			break;
		}
	}
}
