namespace WinClient.View
{
    /// <summary>
    /// Interaction logic for EmptyPage.xaml
    /// </summary>
    public partial class EmptyPage
    {
        /// <summary>
        /// Blank placeholder control with no logic of its own beyond loading its XAML.
        /// </summary>
        public EmptyPage()
        {
            InitializeComponent();
        }
    }
}
