/*
 * Draws a round badge that shows a name's initials or free text on a colored background. Autotext
 * supplies both the initials and the key under which the contact repository caches the badge
 * color, so markers with the same Autotext get the same color. When no BackgroundColor is given,
 * the first load takes that cached color. If none exists, it takes a color from the skin and
 * stores it. The label shows whichever of Autotext or a non-blank Text was set last.
 * ContactEditEventArgs carries a contact with an arbitrary user object.
 */
using QUAROZO.Domain.Models.Contacts;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Utilities;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using QUAROZO.Domain.Services.Contacts;

namespace WinClient.UserControls
{
    public partial class ContactMarkerSimple : UserControl
    {
        private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public static readonly DependencyProperty ContactProperty =
            DependencyProperty.Register("Contact", typeof(ContactNextGeneration), typeof(ContactMarkerSimple), new PropertyMetadata(null, ContactPropertyChanged));
        public static readonly DependencyProperty AutotextProperty =
            DependencyProperty.Register("Autotext", typeof(string), typeof(ContactMarkerSimple), new PropertyMetadata(string.Empty, AutotextPropertyChanged));
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(ContactMarkerSimple), new PropertyMetadata(string.Empty, TextPropertyChanged));
        public static readonly DependencyProperty BackgroundColorProperty =
            DependencyProperty.Register("BackgroundColor", typeof(Brush), typeof(ContactMarkerSimple), new PropertyMetadata(null, BackgroundColorPropertyChanged));
        public static readonly DependencyProperty ForegroundColorProperty =
            DependencyProperty.Register("ForegroundColor", typeof(Brush), typeof(ContactMarkerSimple), new PropertyMetadata(new SolidColorBrush(System.Windows.Media.Colors.White), ForegroundColorPropertyChanged));

        static Random _random = new Random();
        /// <summary>
        /// Filled only in the constructor, with the skin's marker color as its single entry.
        /// </summary>
        List<String> _colors = new List<string>();

        public ContactMarkerSimple()
        {
            // The skin has to be reachable through App.Current when the control is created, since
            // it is read before InitializeComponent.
            WinClient.Model.Skin skin = App.Current.ApplicationBase.SKIN;
            _colors.Add(skin.Contacts.MarkerColor);
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // A BackgroundColor set before loading skips the cache lookup, and no color is stored
            // for this Autotext.
            if(BackgroundColor == null)
            {
                // An empty Autotext is still used as a key, so all markers without one share one
                // cached color.
                string initializesColor = ContactRepository.Instance().GetInitialsColor(this.Autotext);
                if (!String.IsNullOrWhiteSpace(initializesColor))
                {
                    BackgroundColor = new SolidColorBrush((System.Windows.Media.Color)ColorConverter.ConvertFromString(initializesColor));
                }
                else
                {
                    string color = this.GetRandomColor();
                    BackgroundColor = new SolidColorBrush((System.Windows.Media.Color)ColorConverter.ConvertFromString(color));
                    // Storing the color makes later markers with the same Autotext take the first
                    // branch and reuse it.
                    ContactRepository.Instance().AddInitialsColor(this.Autotext, color);
                }
            }
        }
        public string GetRandomColor()
        {
            // With the single skin color, Count - 1 is 0 and Random.Next(0, 0) returns 0, so that
            // color is the result.
            return _colors[_random.Next(0, _colors.Count - 1)];
        }

        public ContactNextGeneration Contact
        {
            get { return (ContactNextGeneration)GetValue(ContactProperty); }
            set
            {
                SetValue(ContactProperty, value);
            }
        }
        private static void ContactPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {}
        public string Autotext
        {
            get { return (string)GetValue(AutotextProperty); }
            set
            {
                SetValue(AutotextProperty, value);
            }
        }
        private static void AutotextPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Setting Autotext replaces any earlier label text with the derived initials; a later
            // non-blank Text overwrites them again.
            if(e.NewValue != null)
            {
                ContactMarkerSimple c = (ContactMarkerSimple)sender;
                c.Label.Text = Utils.CreateInitials((string)e.NewValue);
            }
        }
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set
            {
                SetValue(TextProperty, value);
            }
        }
        private static void TextPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Blank or null Text leaves the current label unchanged, so clearing Text does not
            // remove initials or earlier text.
            if (!System.String.IsNullOrWhiteSpace((string)e.NewValue))
            {
                ContactMarkerSimple c = (ContactMarkerSimple)sender;
                c.Label.Text = (string)e.NewValue;
            }
        }

        public Brush BackgroundColor
        {
            get { return (Brush)GetValue(BackgroundColorProperty); }
            set
            {
                SetValue(BackgroundColorProperty, value);
            }
        }

        private static void BackgroundColorPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ContactMarkerSimple c = (ContactMarkerSimple)sender;
            // The same brush is used for outline and fill; assigning null clears both.
            c.Marker.Stroke = (Brush)e.NewValue;
            c.Marker.Fill = (Brush)e.NewValue;
        }

        public Brush ForegroundColor
        {
            get { return (Brush)GetValue(ForegroundColorProperty); }
            set
            {
                SetValue(ForegroundColorProperty, value);
            }
        }

        private static void ForegroundColorPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ContactMarkerSimple c = (ContactMarkerSimple)sender;
            c.Label.Foreground = (Brush)e.NewValue;
        }

        public double Size
        {
            get { return this.Marker.Width; }
            set
            {
                this.Width = value;
                this.Height = value;
                // Font size is 40% of the side length; Size 50 gives a 50 by 50 marker with font
                // size 20. The getter reads Marker.Width, which only this setter changes here.
                this.Label.FontSize = 40 * (value / 100);
                this.Marker.Width = value;
                this.Marker.Height = value;
            }
        }
        public bool Disabled { set; get; }
    }

    #region EventArgs
    /// <summary>
    /// Event data that pairs a contact with an optional caller-defined object; both start as null.
    /// </summary>
    public class ContactEditEventArgs : EventArgs
    {
        public ContactEditEventArgs()
        { }
        public ContactNextGeneration Contact { set; get; }
        public Object UserData { set; get; }
    }
    #endregion
}
