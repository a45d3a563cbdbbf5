/*
 * Picks a connector icon from application resources: names containing "private phonebook" in any
 * letter case get the favorites image, and all others get the data-source image.
 */
using System;
using System.Windows.Media.Imaging;

namespace WinClient.UITools
{
    public class ImageHelper
    {
        public static BitmapImage GetConnectorIcon(string name)
        {
            name = name.ToLower();
            if (name.IndexOf("private phonebook") != -1)
            {
                return new BitmapImage(new Uri("pack://application:,,,/Resources/favorites40x40.png"));
            }
            else
                return new BitmapImage(new Uri("pack://application:,,,/Resources/datasource40x40.png"));
        }
    }
}
