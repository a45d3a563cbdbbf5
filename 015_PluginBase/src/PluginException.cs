/*
 * Exception type for plugin errors, offering the three standard Exception constructor forms.
 */
using System;


namespace PluginBase
{
    public class PluginException : Exception
    {
        public PluginException() { }

        public PluginException(string message) : base(message) { }

        public PluginException(string message, Exception inner) : base(message, inner) { }
    }

}
