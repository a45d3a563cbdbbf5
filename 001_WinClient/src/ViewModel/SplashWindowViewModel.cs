/*
 * Holds the splash window's image, either as an image source or as an SVG string, with a
 * visibility flag derived from each. The flags are computed getters, so each setter also raises
 * the flag's notification; otherwise bindings would keep the old visibility. ImageVisible is true
 * for any non-null image, and SVGImageVisible only for a non-whitespace string.
 */
using System.ComponentModel;
using System.Drawing;

namespace WinClient.ViewModel
{
    class SplashWindowViewModel : INotifyPropertyChanged
    {
        private System.Windows.Media.ImageSource _image = null;
        private string _svgImage = null;

        public bool ImageVisible { get => _image != null; }
        public System.Windows.Media.ImageSource Image
        {
            get => _image;
            set
            {
                _image = value;
                OnPropertyChanged("Image");
                OnPropertyChanged("ImageVisible");
            }
        }

        public bool SVGImageVisible { get => !string.IsNullOrWhiteSpace(_svgImage); }
        public string SVGImage
        {
            get => _svgImage;
            set
            {
                _svgImage = value;
                OnPropertyChanged("SVGImage");
                OnPropertyChanged("SVGImage");
                OnPropertyChanged("SVGImageVisible");
            }
        }

        ////// INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
