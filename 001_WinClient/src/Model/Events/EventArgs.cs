/*
 * Event argument types: a button click with no data, a text click carrying the clicked text, and a
 * number-pad press carrying its value as a string.
 */
using System;

namespace WinClient.Model.Events
{
    public class AppButtonClickedEventArgs : EventArgs
    {

    }

    public class AppTextClickedEventArgs : EventArgs
    {
        public AppTextClickedEventArgs(string text)
        {
            Text = text;
        }

        public string Text { get; set; }
    }

    public class NumPadButtonClickedEventArgs : EventArgs
    {
        public string Value { get; set; }

        public NumPadButtonClickedEventArgs(string value)
        {
            Value = value;
        }
    }
}
