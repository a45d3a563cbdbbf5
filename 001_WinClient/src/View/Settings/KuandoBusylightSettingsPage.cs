using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Services.Logging;
using WinClient.Model.Events;
using static WinClient.Tools.SettingTypes;
using WinClient.ViewModel;
using WinClient.ViewModel.Settings;

namespace WinClient.View.Settings;

public class KuandoBusylightSettingsPage : ResourceDictionary, IComponentConnector, IStyleConnector
{
	private KuandoBusylightSettingsViewModel _viewModel;
	private ApplicationBaseX _applicationBase;
	private bool _contentLoaded;
	private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

	public KuandoBusylightSettingsPage()
	{
		_applicationBase = ApplicationBaseX.Instance();
		InitializeComponent();
	}

	private void baseGrid_Loaded(object sender, RoutedEventArgs e)
	{
		_viewModel = ((sender as Grid)?.DataContext as SettingsViewModel).KuandoBusylightSettings;
	}

	private void baseGrid_Unloaded(object sender, RoutedEventArgs e)
	{
		_applicationBase.BusyLightController.UpdateState();
		_viewModel.Dispose();
	}

	private void btnBack_Click(object sender, AppButtonClickedEventArgs e)
	{
		_viewModel._baseViewModel.AktuelleAnsicht = SettingPageType.AppsAndDevices;
	}

	private void playRingtone_Click(object sender, RoutedEventArgs e)
	{
		_applicationBase.BusyLightController.PlayRingtone = (sender as CheckBox).IsChecked.GetValueOrDefault();
	}

	[DebuggerNonUserCode]
	[GeneratedCode("PresentationBuildTasks", "8.0.3.0")]
	public void InitializeComponent()
	{
		if (!_contentLoaded)
		{
			_contentLoaded = true;
			Uri resourceLocator = new Uri("/TeamSIP2go;component/view/settings/kuandobusylightsettingspage.xaml", UriKind.Relative);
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

	[GeneratedCode("PresentationBuildTasks", "8.0.3.0")]
	[DebuggerNonUserCode]
	[EditorBrowsable(EditorBrowsableState.Never)]
	void IStyleConnector.Connect(int connectionId, object target)
	{
		switch (connectionId)
		{
		case 1:
			((Grid)target).Loaded += baseGrid_Loaded;
			((Grid)target).Unloaded += baseGrid_Unloaded;
			break;
		case 2:
			((CheckBox)target).Click += playRingtone_Click;
			break;
		}
	}
}
