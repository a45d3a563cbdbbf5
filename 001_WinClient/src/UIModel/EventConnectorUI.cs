/*
 * Adds to an event connector an Icon property that decodes the plugin manager's icon bytes for its
 * PluginId. It falls back to a generic resource picked by Name and returns null if anything
 * throws. The bitmap is rebuilt on every get.
 */
using QUAROZO.Domain.Models.Plugins;
using QUAROZO.Domain.Services.Plugins;
using System.IO;
using System.Windows.Media.Imaging;
using WinClient.UITools;

namespace WinClient.UIModel
{
    public class EventConnectorUI : EventConnector
    {
        public EventConnectorUI()
            : base()
        { }

        public EventConnectorUI(EventConnector connector)
            : base(connector)
        { }

        public BitmapImage Icon
        {
            get
            {
                try
                {
                    byte[] bytes = EventConnectorManager.GetIcon(this.PluginId);

                    if (bytes != null)
                    {
                        using (var stream = new MemoryStream(bytes))
                        {
                            var icon = new BitmapImage();
                            icon.BeginInit();
                            // OnLoad decodes fully inside EndInit; without it the bitmap would
                            // later try to read a stream that is already disposed.
                            icon.CacheOption = BitmapCacheOption.OnLoad;
                            icon.StreamSource = stream;
                            icon.EndInit();
                            return icon;
                        }
                    }
                    else
                        return ImageHelper.GetConnectorIcon(this.Name);
                }
                catch { }

                return null;
            }
        }
    }
}
