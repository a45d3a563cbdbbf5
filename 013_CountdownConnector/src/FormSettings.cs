/*
 * Builds a tabbed dialog with one CountdownConfigControl per countdown and, once the dialog has
 * closed, reads the edited settings back from those controls through Configs. The tab count is
 * padded to at least three, so a user with fewer stored countdowns still gets blank tabs for new
 * ones. The _controls list is filled in tab order, so entry i of Configs belongs to tab i.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace CountdownConnector
{
    /// <summary>
    /// Options form: one tab with a <see cref="CountdownConfigControl"/> per countdown, at least
    /// three so that new countdowns can be set up.
    /// </summary>
    class FormSettings : Form
    {
        private readonly List<CountdownConfigControl> _controls = new List<CountdownConfigControl>();

        public FormSettings(List<CountdownConfig> configs)
        {
            var tabControl = new TabControl { Dock = DockStyle.Fill };
            // Runs over the larger of three and the stored count: with one stored countdown it
            // makes three tabs, and with five it makes five.
            for (int i = 0; i < Math.Max(3, configs.Count); i++)
            {
                var control = new CountdownConfigControl { Dock = DockStyle.Fill, GroupBoxLabel = $"Countdown {i + 1}" };
                // Padding tabs have no stored entry, so their control is left without an assigned
                // Config instead of indexing past the end of configs.
                if (i < configs.Count)
                {
                    control.Config = configs[i];
                }
                var page = new TabPage($"Countdown {i + 1}");
                page.Controls.Add(control);
                tabControl.TabPages.Add(page);
                _controls.Add(control);
            }

            var panel = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 35 };
            var buttonCancel = new Button { Text = "Abbrechen", DialogResult = DialogResult.Cancel };
            var buttonOk = new Button { Text = "OK", DialogResult = DialogResult.OK };
            panel.Controls.Add(buttonCancel);
            panel.Controls.Add(buttonOk);
            // The Fill tab control is added before the Bottom panel, so the panel takes its strip
            // first and the tabs fill the rest.
            Controls.Add(tabControl);
            Controls.Add(panel);
            // Enter and Escape act as OK and Cancel, and the buttons' DialogResult values close
            // the modal dialog with that result.
            AcceptButton = buttonOk;
            CancelButton = buttonCancel;
            Text = "Einstellungen";
            ClientSize = new System.Drawing.Size(730, 370);
            ShowInTaskbar = false;
        }

        internal List<CountdownConfig> Configs
        {
            // Yields one entry per tab, padding tabs included, so the count is at least three even
            // if fewer were passed in.
            get { return _controls.Select(control => control.Config!).ToList(); }
        }
    }
}
