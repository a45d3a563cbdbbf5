/*
 * Shows a popup with a text box and, when the user confirms, reports the typed text together with
 * user data supplied by the caller. Each opening clears the box and gives it focus. OK or Enter
 * closes the popup and raises OkButtonClick, while Cancel or Escape only closes it.
 */
using QUAROZO.Language;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace WinClient.UserControls
{
    /// <summary>
    /// Holds the popup's Userdata and the text box content as they were at the moment of
    /// confirmation.
    /// </summary>
    public class TextFieldPopupOkButtonKlickEventArgs : System.EventArgs
    {
        public object UserData { get; set; }

        public string Text { get; set; }
    }

    public partial class TextFieldPopup : System.Windows.Controls.Primitives.Popup, INotifyPropertyChanged
    {
        private string _description;


        public TextFieldPopup()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Raises PropertyChanged so that bindings to Description pick up each new value.
        /// </summary>
        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
               OnPropertyChanged("Description");
            }
        }


        public string Text { get; set; }

        /// <summary>
        /// Passed back unchanged as UserData in the OK event.
        /// </summary>
        public object Userdata { get; set; }

        public Brush BackgroundColor { get { return popupFrame.Background; } set { popupFrame.Background = value; } }


        #region Event Handling

        public event TextFieldPopupOkButtonKlickEventHandler OkButtonClick;

        private void btnOk_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            HandleOk();
        }

        private void btnCancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.IsOpen = false;
        }

        /// <summary>
        /// PreviewKeyDown sees Enter and Escape before the text box handles them.
        /// </summary>
        private void textBox_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                HandleOk();
            }
            else if (e.Key == Key.Escape)
            {
                this.IsOpen = false;
            }
        }

        /// <summary>
        /// Closing first does not lose the text read below, because the box is cleared only when
        /// the popup opens, not when it closes.
        /// </summary>
        private void HandleOk()
        {
            this.IsOpen = false;
            if (OkButtonClick != null)
            {
                var eve = new TextFieldPopupOkButtonKlickEventArgs()
                {
                    UserData = this.Userdata,
                    Text = textBox.Text
                };
                OkButtonClick(this, eve);
            }
        }
        #endregion


        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Runs on every opening, so text from a previous use never shows and typing goes straight
        /// into the box.
        /// </summary>
        private void Popup_Opened(object sender, System.EventArgs e)
        {
            textBox.Text = string.Empty;
            textBox.Focus();
        }
    }
}
