/*
 * Options dialog that edits the plugin's settings. The settings live in static fields of
 * PluginImpl and are saved and loaded through Utils under the context string given to the
 * constructor. On Load, LoadValues fills the number-format list, reads the stored values into
 * those fields and copies them into the controls. OK copies the controls back into the fields and
 * saves them; Cancel only closes. Each of the five URL text boxes records itself as the insertion
 * target when it gains focus, so the placeholder buttons can splice a token into the last one
 * used.
 */
using Microsoft.Win32;
using System;
using System.Windows.Forms;

namespace SilentUrlEventConnector
{
    public partial class OptionsDlg : Form
    {
        /// <summary>
        /// Key passed to Utils.LoadValues and Utils.SaveValues to choose where the settings are
        /// read and written.
        /// </summary>
        private string _context;
        /// <summary>
        /// Last URL text box that received focus. It stays null until one of the five boxes is
        /// entered, and it keeps its value while a placeholder button has focus.
        /// </summary>
        private TextBox _currentTextBox;

        public OptionsDlg(string context)
        {
            // Controls must exist before their texts are set, so InitializeComponent runs first.
            // The texts it assigns are then replaced by Language lookups, with a colon added to
            // the placeholder-description labels.
            InitializeComponent();
            _context = context;
            Text = Language.GetString("Options_Title");
            labelCallerName.Text = Language.GetString("Options_LabelCallerName") + ":";
            labelCallerNumber.Text = Language.GetString("Options_LabelCallerNumber") + ":";
            labelCalleeName.Text = Language.GetString("Options_LabelCalleeName") + ":";
            labelCalleeNumber.Text = Language.GetString("Options_LabelCalleeNumber") + ":";
            labelCallId.Text = Language.GetString("Options_LabelCallId") + ":";
            labelCallGuid.Text = Language.GetString("Options_LabelCallGuid") + ":";
            labelDuration.Text = Language.GetString("Options_LabelDuration") + ":";
            labelDirection.Text = Language.GetString("Options_LabelDirection") + ":";
            labelPlaceholder.Text = Language.GetString("Options_LabelPlaceholder") + ":";
            labelIncomingCall.Text = Language.GetString("OptionsIncomingCall");
            labelOutgoingCall.Text = Language.GetString("OptionsOutgoingCall");            
            labelCallEstablished.Text = Language.GetString("Options_CallEstablished");
            labelCallCleared.Text = Language.GetString("Options_CallCleared");
            labelCallMissed.Text = Language.GetString("Options_CallMissed");
            labelNumberformat.Text = Language.GetString("Options_Numberformat");
            labelSample.Text = Language.GetString("Options_Sample") + ":";
            labelCountrycode.Text = Language.GetString("Options_Countrycode");
            labelAreacode.Text = Language.GetString("Options_Areacode");
            labelNumber.Text = Language.GetString("Options_Number");
            textBoxOnlyExternCalls.Text = Language.GetString("Options_OnlyExternalCalls");
            buttonOk.Text = Language.GetString("Common_ButtonOK");
            buttonCancel.Text = Language.GetString("Common_ButtonCancel");
            labelClearedDurationMinimum.Text = Language.GetString("Options_CallClearedDurationMinimum");
            groupCurrentUser.Text = Language.GetString("Options_CurrentUser");
            lblCurrentUserName.Text = Language.GetString("Options_UserName");
            lblCurrentUserNumber.Text = Language.GetString("Options_UserNumber");
        }

        private void SaveValues()
        {
            // Copies the controls into the PluginImpl fields first, because Utils.SaveValues
            // stores those fields, not the controls. In the reverse order the previous values
            // would be saved.
            UpdateFields(true);
            // save to registry
            Utils.SaveValues(_context);
        }

        private void LoadValues()
        {
            // fill combobox
            comboBoxNummernformat.Items.Add(Defines.REGISTRY_KEY_NUMBER_FORMAT_PLUS);
            comboBoxNummernformat.Items.Add(Defines.REGISTRY_KEY_NUMBER_FORMAT_E123);
            comboBoxNummernformat.Items.Add(Defines.REGISTRY_KEY_NUMBER_FORMAT_PLUS_ZERO);
            comboBoxNummernformat.Items.Add(Defines.REGISTRY_KEY_NUMBER_FORMAT_ZERO);
            comboBoxNummernformat.Items.Add(Defines.REGISTRY_KEY_NUMBER_FORMAT_ZERO_ZERO);
            comboBoxNummernformat.Items.Add(Defines.REGISTRY_KEY_NUMBER_FORMAT_PLUS_ZERO_BRACKET);

            // Captions of these four buttons come from the PluginImpl constants, so they match the
            // tokens their click handlers insert. The other four buttons keep the captions set in
            // InitializeComponent.
            buttonCallerName.Text = PluginImpl.CALLER_NAME;
            buttonCallerNumber.Text = PluginImpl.CALLER_NUMBER;
            buttonCallId.Text = PluginImpl.CALL_ID;
            buttonDuration.Text = PluginImpl.DURATION;

            // load from registry
            Utils.LoadValues(_context);

            // UI anpassen
            UpdateFields(false);
        }

        /// <summary>
        /// Copies the settings in one direction: true moves control values into the static
        /// PluginImpl fields, and false moves those fields into the controls. Both branches cover
        /// the same fourteen settings, so a new setting needs a line in each branch.
        /// </summary>
        private void UpdateFields(bool fromFieldToModel)
        {
            if (fromFieldToModel)
            {
                PluginImpl._numberFormat = comboBoxNummernformat.Text;
                PluginImpl._urlIncoming = textBoxIncoming.Text;
                PluginImpl._urlOutgoing = textBoxOutgoing.Text;
                PluginImpl._urlEstablished = textBoxEstablished.Text;
                PluginImpl._urlCleared = textBoxCleared.Text;
                PluginImpl._urlMissed = textBoxMissed.Text;
                PluginImpl._currentUserName = txtCurrentUserName.Text;
                PluginImpl._currentUserNumber = txtCurrentUserNumber.Text;
                PluginImpl._minimumDuration = textBoxClearedDurationMinimum.Text;
                PluginImpl._onlyExternIncoming = checkBoxIncoming.Checked;
                PluginImpl._onlyExternOutgoing = checkBoxOutgoing.Checked;
                PluginImpl._onlyExternEstablished = checkBoxEstablished.Checked;
                PluginImpl._onlyExternCleared = checkBoxCleared.Checked;
                PluginImpl._onlyExternMissed = checkBoxMissed.Checked;
            }
            else
            {
                // A null or empty stored format falls back to the default constant. When the
                // assigned text differs, TextChanged fires and refreshes the sample number.
                comboBoxNummernformat.Text = !string.IsNullOrEmpty(PluginImpl._numberFormat) ? PluginImpl._numberFormat : Defines.REGISTRY_KEY_NUMBER_FORMAT_DEFAULT;
                textBoxIncoming.Text = PluginImpl._urlIncoming;
                textBoxOutgoing.Text = PluginImpl._urlOutgoing;
                textBoxEstablished.Text = PluginImpl._urlEstablished;
                textBoxCleared.Text = PluginImpl._urlCleared;
                textBoxMissed.Text = PluginImpl._urlMissed;
                txtCurrentUserName.Text = PluginImpl._currentUserName;
                txtCurrentUserNumber.Text = PluginImpl._currentUserNumber;
                textBoxClearedDurationMinimum.Text = PluginImpl._minimumDuration;
                // Each boolean flag becomes an explicit Checked or Unchecked state; the
                // indeterminate state is never set here.
                checkBoxIncoming.CheckState = PluginImpl._onlyExternIncoming ? CheckState.Checked : CheckState.Unchecked;
                checkBoxOutgoing.CheckState = PluginImpl._onlyExternOutgoing ? CheckState.Checked : CheckState.Unchecked;
                checkBoxEstablished.CheckState= PluginImpl._onlyExternEstablished ? CheckState.Checked : CheckState.Unchecked;
                checkBoxCleared.CheckState = PluginImpl._onlyExternCleared ? CheckState.Checked : CheckState.Unchecked;
                checkBoxMissed.CheckState = PluginImpl._onlyExternMissed ? CheckState.Checked : CheckState.Unchecked;
            }
        }

        private void OptionsDlg_Load(object sender, EventArgs e)
        {
            // Optionen laden
            LoadValues();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // Closes without calling UpdateFields(true), so edits reach neither the PluginImpl
            // fields nor storage.
            Close();
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            // Optionen speichern
            SaveValues();
            // Close comes after saving, so the controls are still readable while their values are
            // copied.
            Close();
        }

        private void comboBoxNummernformat_TextChanged(object sender, EventArgs e)
        {
            // Nummer ersetzen
            string value = comboBoxNummernformat.Text;
            // Builds a preview by putting sample digits in place of the letters C, A and N in the
            // format. For example, "+C A N" becomes "+49 89 123456". Replace is case-sensitive and
            // changes every occurrence. The inserted digits contain no letters, so the later
            // replacements cannot alter the earlier ones.
            value = value.Replace("C", "49");
            value = value.Replace("A", "89");
            value = value.Replace("N", "123456");

            // Setzen
            labelSampleNumber.Text = value;
        }

        private void textBoxIncoming_Enter(object sender, EventArgs e)
        {
            // These five Enter handlers are the only ones wired up. Placeholder tokens can
            // therefore go only into the URL boxes, never into the user fields or the duration
            // box.
            _currentTextBox = (TextBox)sender;
        }

        private void textBoxOutgoing_Enter(object sender, EventArgs e)
        {
            _currentTextBox = (TextBox)sender;
        }

        private void textBoxEstablished_Enter(object sender, EventArgs e)
        {
            _currentTextBox = (TextBox)sender;
        }

        private void textBoxCleared_Enter(object sender, EventArgs e)
        {
            _currentTextBox = (TextBox)sender;
        }

        private void textBoxMissed_Enter(object sender, EventArgs e)
        {
            _currentTextBox = (TextBox)sender;
        }
  
        private void buttonCallerName_Click(object sender, EventArgs e)
        {
            // Each placeholder button inserts its PluginImpl token into the remembered URL box.
            InsertParameter(PluginImpl.CALLER_NAME);
        }

        private void buttonCallerNumber_Click(object sender, EventArgs e)
        {
            InsertParameter(PluginImpl.CALLER_NUMBER);
        }

        private void buttonCalleeName_Click(object sender, EventArgs e)
        {
            InsertParameter(PluginImpl.CALLEE_NAME);
        }

        private void buttonCalleeNumber_Click(object sender, EventArgs e)
        {
            InsertParameter(PluginImpl.CALLEE_NUMBER);
        }

        private void buttonDirection_Click(object sender, EventArgs e)
        {
            InsertParameter(PluginImpl.DIRECTION);
        }

        private void buttonCallId_Click(object sender, EventArgs e)
        {
            InsertParameter(PluginImpl.CALL_ID);
        }

        private void buttonCallGuid_Click(object sender, EventArgs e)
        {
            InsertParameter(PluginImpl.CALL_GUID);
        }

        private void buttonDuration_Click(object sender, EventArgs e)
        {
            InsertParameter(PluginImpl.DURATION);
        }

        /// <summary>
        /// Inserts the token at the caret of the remembered box. Any selected text is kept and
        /// shifted right, not replaced. The start position is read before Text is reassigned,
        /// because assigning Text resets the selection. For example, inserting a 13-character token
        /// at position 5 leaves the caret at 18.
        /// </summary>
        private void InsertParameter(string value)
        {
            // Does nothing until a URL box has been entered at least once.
            if (_currentTextBox == null)
            {
                return;
            }

            // Einfuege-Position
            int start = _currentTextBox.SelectionStart;

            // Einfuegen
            _currentTextBox.Text = _currentTextBox.Text.Insert(start, value);

            // Cursor ans Ende des eingefuegten Texts setzen
            _currentTextBox.SelectionStart = start + value.Length;
            // Gives focus back to the text box, since clicking the button took it away, so typing
            // continues at the new caret.
            _currentTextBox.Focus();
        }

        private void textBoxClearedDurationMinimum_KeyPress(object sender, KeyPressEventArgs e)
        {
            // this allows numbers and control-characters like "backspace", etc
            if (!(char.IsControl(e.KeyChar) || char.IsDigit(e.KeyChar)))
            {
                // Marking the event handled drops the character. Only digits and control keys such
                // as Backspace reach the minimum-duration box, whose text is stored as a string.
                e.Handled = true;
            }
        }
    }
}
