/*
 * Code-behind for the call history list entries; a click on an entry is passed to the page shown
 * in the hosting window.
 */
using System.Windows.Markup;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using QUAROZO.Domain.Models.CallHistory;
using QUAROZO.Domain.Services.Logging;

using WinClient.Model;
using WinClient.View;

namespace WinClient.Dictionaries
{
	public partial class VerlaufResources
	{
		public VerlaufResources()
		{
			this.InitializeComponent();
		}

        private void verlaufListEntry_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only clicks whose sender is a Grid are handled; any other sender is ignored.
            if (sender is not Grid grid) return;
            // The Grid's Tag carries the VerlaufItem. The casts that follow require the window to
            // be a MainWindow whose CurrentPage is a VerlaufPage; otherwise they throw
            // InvalidCastException.
            VerlaufItem? item = (VerlaufItem?)grid.Tag;

            ((VerlaufPage)((MainWindow)Window.GetWindow(grid)).CurrentPage).VerlaufItemClicked(item);
        }
	}
}
