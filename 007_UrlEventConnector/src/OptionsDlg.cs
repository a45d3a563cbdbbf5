/*
 * Edits the plug-in's settings in a modal form whose controls mirror the static fields of
 * PluginImpl. Each time the form loads, it has Utils reload those fields from the registry profile
 * named by the context and copies them into the controls. The OK button's Click copies the
 * controls back into the fields and has Utils write them to the same profile. Cancel saves
 * nothing, but the fields stay as they were reloaded on opening. The five URL boxes and flags use
 * one fixed event order (incoming, outgoing, established, cleared, missed), and the constructor,
 * LoadValues and SaveValues all rely on it.
 */
using System;
using System.Windows.Forms;

namespace UrlEventConnector
{
    /// <summary>
    /// The plug-in's settings: one URL per call event with its "only external calls" flag, the
    /// number format, the minimum duration of cleared calls and whether the URL opens in the browser.
    /// </summary>
    public class OptionsDlg : Form
    {
        /// <summary>
        /// Registry profile name handed to Utils on load and save; an empty value selects the base
        /// path.
        /// </summary>
        private readonly string _context;
        /// <summary>
        /// The combo box is editable: it offers the six predefined formats, but any text typed into
        /// it is saved as the format too.
        /// </summary>
        private readonly ComboBox _numberFormat = new ComboBox { Width = 150 };
        /// <summary>
        /// Index i holds the URL for event i in the shared order; the size 5 must match the events
        /// array in the constructor and the five fields read and written below.
        /// </summary>
        private readonly TextBox[] _urls = new TextBox[5];
        private readonly CheckBox[] _onlyExtern = new CheckBox[5];
        /// <summary>
        /// Kept as text; OnClearedCall parses it on each cleared call and ignores it when it is not
        /// a number.
        /// </summary>
        private readonly TextBox _minimumDuration = new TextBox { Width = 60 };
        private readonly CheckBox _openBrowser = new CheckBox { AutoSize = true };

        public OptionsDlg(string context)
        {
            _context = context;
            Text = Language.GetString("Options_Title");
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;

            // The table has three columns: event label, URL box and only-external check box. Row 0
            // lists the placeholders, rows 1 to 5 hold the events, rows 6 to 8 hold the duration,
            // number format and browser option, and row 9 holds the buttons.
            var table = new TableLayoutPanel { ColumnCount = 3, AutoSize = true, Padding = new Padding(10) };
            string[] events = { "OptionsIncomingCall", "OptionsOutgoingCall", "Options_CallEstablished", "Options_CallCleared", "Options_CallMissed" };
            table.Controls.Add(new Label { AutoSize = true, Text = Language.GetString("Options_LabelPlaceholder") + ": " + string.Join(" ", PluginImpl.CALLER_NAME, PluginImpl.CALLER_NUMBER, PluginImpl.CALLEE_NAME, PluginImpl.CALLEE_NUMBER, PluginImpl.DIRECTION, PluginImpl.CALL_ID, PluginImpl.CALL_GUID, PluginImpl.DURATION) }, 0, 0);
            // The placeholder line spans all three columns, so its width is shared across the
            // columns instead of widening column 0 alone.
            table.SetColumnSpan(table.GetControlFromPosition(0, 0), 3);
            for (int i = 0; i < events.Length; i++)
            {
                _urls[i] = new TextBox { Width = 450 };
                _onlyExtern[i] = new CheckBox { AutoSize = true, Text = Language.GetString("Options_OnlyExternalCalls") };
                // Row i + 1 because row 0 holds the placeholder list.
                table.Controls.Add(new Label { AutoSize = true, Text = Language.GetString(events[i]) }, 0, i + 1);
                table.Controls.Add(_urls[i], 1, i + 1);
                table.Controls.Add(_onlyExtern[i], 2, i + 1);
            }
            _numberFormat.Items.AddRange(new object[] { Defines.REGISTRY_KEY_NUMBER_FORMAT_PLUS, Defines.REGISTRY_KEY_NUMBER_FORMAT_E123, Defines.REGISTRY_KEY_NUMBER_FORMAT_PLUS_ZERO, Defines.REGISTRY_KEY_NUMBER_FORMAT_ZERO, Defines.REGISTRY_KEY_NUMBER_FORMAT_ZERO_ZERO, Defines.REGISTRY_KEY_NUMBER_FORMAT_PLUS_ZERO_BRACKET });
            table.Controls.Add(new Label { AutoSize = true, Text = Language.GetString("Options_CallClearedDurationMinimum") }, 0, 6);
            table.Controls.Add(_minimumDuration, 1, 6);
            table.Controls.Add(new Label { AutoSize = true, Text = Language.GetString("Options_Numberformat") }, 0, 7);
            table.Controls.Add(_numberFormat, 1, 7);
            _openBrowser.Text = Language.GetString("Options_OpenBrowser");
            table.Controls.Add(_openBrowser, 1, 8);

            var buttonOk = new Button { Text = Language.GetString("Common_ButtonOK"), DialogResult = DialogResult.OK };
            var buttonCancel = new Button { Text = Language.GetString("Common_ButtonCancel"), DialogResult = DialogResult.Cancel };
            // Saving runs in the Click handler, before the OK DialogResult closes the form; Cancel
            // has no handler, so nothing is written.
            buttonOk.Click += (s, e) => SaveValues();
            var buttons = new FlowLayoutPanel { AutoSize = true };
            buttons.Controls.AddRange(new Control[] { buttonOk, buttonCancel });
            table.Controls.Add(buttons, 2, 9);
            AcceptButton = buttonOk;
            CancelButton = buttonCancel;
            Controls.Add(table);

            // Only digits and control keys go into the duration, as in the Silent URL dialog.
            _minimumDuration.KeyPress += (s, e) => e.Handled = !(char.IsControl(e.KeyChar) || char.IsDigit(e.KeyChar));
            // Values are loaded when the form is shown, not in the constructor, so each opening
            // reads the registry anew.
            Load += (s, e) => LoadValues();
        }

        private void LoadValues()
        {
            // Reloads PluginImpl's static fields from the registry first, so the controls show the
            // stored profile and any unsaved in-memory value is replaced.
            Utils.LoadValues(_context);
            // An empty stored format shows the default one, so saving without touching the box
            // writes the default instead of an empty value.
            _numberFormat.Text = !string.IsNullOrEmpty(PluginImpl._numberFormat) ? PluginImpl._numberFormat : Defines.REGISTRY_KEY_NUMBER_FORMAT_DEFAULT;
            // Both arrays follow the event order of _urls and _onlyExtern; reordering one without
            // the others would put URLs and flags under the wrong event.
            string[] urls = { PluginImpl._urlIncoming, PluginImpl._urlOutgoing, PluginImpl._urlEstablished, PluginImpl._urlCleared, PluginImpl._urlMissed };
            bool[] onlyExtern = { PluginImpl._onlyExternIncoming, PluginImpl._onlyExternOutgoing, PluginImpl._onlyExternEstablished, PluginImpl._onlyExternCleared, PluginImpl._onlyExternMissed };
            for (int i = 0; i < urls.Length; i++)
            {
                _urls[i].Text = urls[i];
                _onlyExtern[i].Checked = onlyExtern[i];
            }
            _minimumDuration.Text = PluginImpl._minimumDuration;
            _openBrowser.Checked = PluginImpl._openBrowser;
        }

        private void SaveValues()
        {
            // The static fields change at once, so calls arriving after OK use the new URLs even
            // if the registry write below fails quietly.
            PluginImpl._numberFormat = _numberFormat.Text;
            PluginImpl._urlIncoming = _urls[0].Text;
            PluginImpl._urlOutgoing = _urls[1].Text;
            PluginImpl._urlEstablished = _urls[2].Text;
            PluginImpl._urlCleared = _urls[3].Text;
            PluginImpl._urlMissed = _urls[4].Text;
            PluginImpl._onlyExternIncoming = _onlyExtern[0].Checked;
            PluginImpl._onlyExternOutgoing = _onlyExtern[1].Checked;
            PluginImpl._onlyExternEstablished = _onlyExtern[2].Checked;
            PluginImpl._onlyExternCleared = _onlyExtern[3].Checked;
            PluginImpl._onlyExternMissed = _onlyExtern[4].Checked;
            PluginImpl._minimumDuration = _minimumDuration.Text;
            PluginImpl._openBrowser = _openBrowser.Checked;
            // Writes to the profile given to the constructor, the same one LoadValues read.
            Utils.SaveValues(_context);
        }
    }
}
