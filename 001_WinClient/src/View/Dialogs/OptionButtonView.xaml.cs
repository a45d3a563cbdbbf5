/*
 * Shows a modal dialog with two labelled choice buttons and an optional Cancel button. Either
 * choice records which button was pressed in OptionButtonResult and sets DialogResult to true,
 * while Cancel sets it to false. Callers therefore check DialogResult before reading
 * OptionButtonResult. Button captions and the IsOption1 and Option1Text values are bindable
 * properties set from the constructor.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace WinClient.View.Dialogs
{
    /// <summary>
    /// Interaction logic for OptionButtonView.xaml
    /// </summary>
    /// <remarks>DataContext is this view-model.</remarks>
    public partial class OptionButtonView : Window, INotifyPropertyChanged
    {
        #region Fields
        private bool _isOption1;
        private string _option1Text;
        private string _optionButton1Text;
        private string _optionButton2Text;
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

        public string OptionButton1Text
        {
            get { return _optionButton1Text; }
            set
            {
                _optionButton1Text = value;
                OnPropertyChanged("OptionButton1Text");
            }
        }

        public string OptionButton2Text
        {
            get { return _optionButton2Text; }
            set
            {
                _optionButton2Text = value;
                OnPropertyChanged("OptionButton2Text");
            }
        }

        /// <summary>
        /// Defaults to OptionButton1, the first enum member, so after Cancel or a closed window it
        /// still reads OptionButton1 and means nothing unless DialogResult is true.
        /// </summary>
        public OptionButtonResultType OptionButtonResult { get; set; }

        public enum OptionButtonResultType
        {
            OptionButton1,
            OptionButton2
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Backing fields are assigned before InitializeComponent so the button captions bind to
        /// the given texts on first load, without extra notifications.
        /// </summary>
        public OptionButtonView(string header, string text, bool cancelButtonVisible = false, string optionButtonText1 = "", string optionButtonText2 = "", string option1Text = "", bool isOption1 = false)
        {
            DataContext = this;
            _isOption1 = isOption1;
            _option1Text = option1Text;
            _optionButton1Text = optionButtonText1;
            _optionButton2Text = optionButtonText2;
            InitializeComponent();

            TextBlockHeader.Text = header;
            TextBlockText.Text = text;

            // Hidden keeps the layout space, so the two option buttons do not move when Cancel is
            // not shown.
            ButtonCancel.Visibility = cancelButtonVisible ? Visibility.Visible : Visibility.Hidden;
        }

        #endregion

        #region UI EventHandlers

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void OptionButton1_Click(object sender, RoutedEventArgs e)
        {
            // The result is stored before DialogResult is set, so it is already in place when
            // ShowDialog returns to the caller.
            OptionButtonResult = OptionButtonResultType.OptionButton1;
            this.DialogResult = true;
            this.Close();
        }

        private void OptionButton2_Click(object sender, RoutedEventArgs e)
        {
            // Setting true here tells the caller a real choice was made, as opposed to Cancel,
            // which sets false.
            OptionButtonResult = OptionButtonResultType.OptionButton2;
            this.DialogResult = true;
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
