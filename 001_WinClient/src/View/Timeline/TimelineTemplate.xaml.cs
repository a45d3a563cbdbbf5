/*
 * Resource-dictionary code-behind whose only logic is paging: when a timeline is scrolled up to
 * its very top, it finds the enclosing TimelineChat and asks it to load the next chunk of
 * messages.
 */
using QUAROZO.Domain.Models.Messaging;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Services.Rest;
using QUAROZO.Utilities;
using System.Net.Mail;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using WinClient.Model;
using WinClient.UserControls;

namespace WinClient.View.Timeline
{
    /// <summary>
    /// Interaction logic for TimelineTemplate.xaml
    /// </summary>
    public partial class TimelineTemplate : ResourceDictionary
    {
        public TimelineTemplate()
        {
            InitializeComponent();
        }

        private void timelineView_ScrollChanged(object sender, System.Windows.Controls.ScrollChangedEventArgs e)
        {
            ScrollViewer scrollViewer = sender as ScrollViewer;
            // Comparing e.Source ignores ScrollChanged events that bubble up from nested scroll
            // viewers.
            if (scrollViewer != null && e.Source == scrollViewer)
            {
                // Offset 0 means the top. ScrollableHeight > 0 skips lists too short to scroll. A
                // negative VerticalChange means this event moved upward.
                if (scrollViewer.VerticalOffset == 0 && scrollViewer.ScrollableHeight > 0 && e.VerticalChange < 0) // 0 is the top
                {
                    TimelineChat timelineChat = WinClient.Tools.Utilities.FindParentOfType<TimelineChat>(scrollViewer);
                    if (timelineChat != null)
                    {
                        timelineChat.LoadNextChunkOfMessages(scrollViewer);
                    }
                }
            }
        }
    }
}
