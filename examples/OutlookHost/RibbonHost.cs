using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Microsoft.Office.Core;

namespace OutlookHost
{
    /// <summary>
    /// Does Office's part for one ribbon: reads the add-in's ribbon XML, hands itself to the onLoad
    /// callback, and calls the callbacks the XML names for a control, by reflection, as Office does.
    /// Invalidate asks every getLabel/getText again, as Office does when it redraws.
    /// </summary>
    public class RibbonHost : IRibbonUI
    {
        private class Control : IRibbonControl
        {
            public string Id { get; set; }
            public string Tag { get; set; }
        }

        private readonly object _ribbon;
        private readonly XDocument _xml;

        public RibbonHost(IRibbonExtensibility ribbon, string ribbonId)
        {
            _ribbon = ribbon;
            _xml = XDocument.Parse(ribbon.GetCustomUI(ribbonId));
            Invoke(_xml.Root.Attribute("onLoad")?.Value, this);
        }

        /// <summary>The controls of the XML, each with an id.</summary>
        public IEnumerable<XElement> Controls => _xml.Descendants().Where(e => e.Attribute("id") != null);

        public void Invalidate()
        {
            lock (this)
            {
                foreach (var e in Controls.ToList())
                {
                    Call(e, "getLabel");
                    Call(e, "getText");
                }
            }
        }

        /// <summary>
        /// Calls the callback named by the attribute of the control with this id; a control not in
        /// the XML is looked for in the content of the dynamic menus. Null when there is none.
        /// </summary>
        public object Call(string id, string attribute, params object[] extra)
        {
            lock (this)
            {
                var control = Controls.FirstOrDefault(e => (string)e.Attribute("id") == id)
                    ?? Controls.Where(e => e.Name.LocalName == "dynamicMenu")
                        .Select(e => Call(e, "getContent") as string).Where(c => !string.IsNullOrEmpty(c))
                        .SelectMany(c => XElement.Parse(c).DescendantsAndSelf())
                        .FirstOrDefault(e => (string)e.Attribute("id") == id);
                if (control == null) throw new ArgumentException("No control " + id);
                return Call(control, attribute, extra);
            }
        }

        private object Call(XElement control, string attribute, params object[] extra)
        {
            var name = control.Attribute(attribute)?.Value;
            if (name == null) return null;
            var args = new object[] { new Control { Id = (string)control.Attribute("id"), Tag = (string)control.Attribute("tag") } };
            return Invoke(name, args.Concat(extra).ToArray());
        }

        private object Invoke(string callback, params object[] args)
        {
            try
            {
                return callback == null ? null : _ribbon.GetType().GetMethod(callback).Invoke(_ribbon, args);
            }
            catch (TargetInvocationException ex)
            {
                Console.WriteLine(callback + " failed: " + ex.InnerException.Message);
                return null;
            }
        }
    }
}
