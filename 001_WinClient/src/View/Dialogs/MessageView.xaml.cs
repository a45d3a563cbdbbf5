/*
 * Shows a modal message with a header, a text and an optional Cancel button; callers read
 * DialogResult after ShowDialog to learn the choice. Submit sets true and Cancel sets false, so
 * closing the window by other means leaves it null. IsOption1 and Option1Text are bindable values
 * set from the constructor and raise change notifications.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace WinClient.View.Dialogs
{
    public partial class MessageView : Window, INotifyPropertyChanged
    {
        #region Fields
        private bool _isOption1;
        private string _option1Text;
        #endregion

        #region Properties

        public bool IsOption1
        {
            get { return _isOption1; }
            set
            {
                _isOption1 = value;
                OnPropertyChanged("IsOption1");
            }
        }

        public string Option1Text
        {
            get { return _option1Text; }
            set
            {
                _option1Text = value;
                OnPropertyChanged("Option1Text");
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// The fields are set before InitializeComponent so the first binding pass already sees the
        /// given option values.
        /// </summary>
        public MessageView(string header, string text, bool cancelButtonVisible = false, string option1Text = "", bool isOption1 = false)
        {
            DataContext = this;
            _isOption1 = isOption1;
            _option1Text = option1Text;
            InitializeComponent();

            TextBlockHeader.Text = header;
            TextBlockText.Text = text;

            // Hidden, not Collapsed, keeps the Cancel button's layout space, so the other controls
            // stay in place either way.
            ButtonCancel.Visibility = cancelButtonVisible ? Visibility.Visible : Visibility.Hidden;
        }

        #endregion

        #region UI EventHandlers

        private void ButtonSubmit_Click(object sender, RoutedEventArgs e)
        {
            // Setting true is how a caller such as AskForClosingWindow tells Submit apart from
            // Cancel.
            this.DialogResult = true;
            this.Close();
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
