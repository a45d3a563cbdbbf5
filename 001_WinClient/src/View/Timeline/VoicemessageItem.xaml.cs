/*
 * Resource-dictionary code-behind that marks a voice message as read on the server when the media
 * player starts playing it.
 */
using QUAROZO.Domain.Models.Messaging;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Services.Rest;
using QUAROZO.Domain.Utilities;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using WinClient.UserControls;

namespace WinClient.View.Timeline
{
    /// <summary>
    /// Interaction logic for VoicemessageItem.xaml
    /// </summary>
    public partial class VoicemessageItem : ResourceDictionary
    {
        public VoicemessageItem()
        {
            InitializeComponent();
        }

        private async void OnPlayMedia(object sender, AllInOneMediaPlayerEventArgs e)
        {
            // A null Tag converts to 0. A non-numeric Tag throws, and in this async void handler
            // nothing catches it.
            long id = Convert.ToInt64(e.Tag);
            // The ?? awaits a completed task when the service returns null instead of a task.
            await (RESTWebservice.Instance().SetVoicemessageReadAsync(id, true, ApplicationBaseX.Instance().ApplicationShutdowncancellationToken, false) ?? Task.CompletedTask);
        }
    }
}
