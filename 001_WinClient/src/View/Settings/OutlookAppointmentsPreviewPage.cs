using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using QUAROZO.Domain.Services.Logging;
using WinClient.Model.Events;
using static WinClient.Tools.SettingTypes;
using WinClient.ViewModel;
using WinClient.ViewModel.Settings;

namespace WinClient.View.Settings;

public class OutlookAppointmentsPreviewPage : ResourceDictionary, IComponentConnector, IStyleConnector
{
	private OutlookAppointmentsPreviewViewModel _viewModel;
	private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
	private bool _contentLoaded;

	public OutlookAppointmentsPreviewPage()
	{
		InitializeComponent();
	}

	private void baseGrid_Loaded(object sender, RoutedEventArgs e)
	{
		_viewModel = ((sender as Grid)?.DataContext as SettingsViewModel).OutlookAppointmentsPreview;
		_viewModel.Initialize();
	}

	private void baseGrid_Unloaded(object sender, RoutedEventArgs e)
	{
		_viewModel.Dispose();
	}

	private void btnBack_Click(object sender, AppButtonClickedEventArgs e)
	{
		_viewModel._baseViewModel.AktuelleAnsicht = SettingPageType.AppsAndDevices;
	}

	[DebuggerNonUserCode]
	[GeneratedCode("PresentationBuildTasks", "8.0.3.0")]
	public void InitializeComponent()
	{
		if (!_contentLoaded)
		{
			_contentLoaded = true;
			Uri resourceLocator = new Uri("/TeamSIP2go;component/view/settings/outlookappointmentspreviewpage.xaml", UriKind.Relative);
			Application.LoadComponent(this, resourceLocator);
		}
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	[DebuggerNonUserCode]
	[GeneratedCode("PresentationBuildTasks", "8.0.3.0")]
	void IComponentConnector.Connect(int connectionId, object target)
	{
		_contentLoaded = true;
	}

	[GeneratedCode("PresentationBuildTasks", "8.0.3.0")]
	[EditorBrowsable(EditorBrowsableState.Never)]
	[DebuggerNonUserCode]
	void IStyleConnector.Connect(int connectionId, object target)
	{
		if (connectionId == 1)
		{
			((Grid)target).Loaded += baseGrid_Loaded;
			((Grid)target).Unloaded += baseGrid_Unloaded;
		}
	}
}
