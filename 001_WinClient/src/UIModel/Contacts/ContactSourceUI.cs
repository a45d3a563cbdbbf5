/*
 * Extends a contact source with an Icon property for WPF binding. The icon is built from the
 * plugin's icon bytes or, when the plugin has none, from a built-in image chosen by the source
 * name. A new image is decoded on every read, and any error yields null.
 */
using QUAROZO.Domain.Models.Contacts;
using QUAROZO.Domain.Services.Plugins;
using System.IO;
using System.Windows.Media.Imaging;
using WinClient.UITools;

namespace WinClient.UIModel.Contacts
{
    public class ContactSourceUI : ContactSource
    {
        public ContactSourceUI()
            : base()
        {
        }

        public ContactSourceUI(ContactSource contactSource)
            : base(contactSource)
        {
        }

        public BitmapImage Icon
        {
            get
            {
                try
                {
                    byte[] bytes = PhonebookConnectorManager.GetIcon(this.PluginId);

                    if (bytes != null)
                    {
                        using (var stream = new MemoryStream(bytes))
                        {
                            var icon = new BitmapImage();
                            icon.BeginInit();
                            // OnLoad reads the whole stream during EndInit, so the image stays
                            // valid after the using block disposes the stream.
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
