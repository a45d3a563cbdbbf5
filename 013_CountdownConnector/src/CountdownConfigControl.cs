/*
 * A WinForms control that edits one countdown through an enable check box, a whole-minute interval
 * and a message text. The Config property converts between these inputs and a CountdownConfig, and
 * the check box handler enables the inputs only while the countdown is marked active.
 */
using PluginBase;
using System.ComponentModel;

namespace CountdownConnector
{
    /// <summary>
    /// Control that allows the user to configure a single countdown
    /// </summary>
    partial class CountdownConfigControl : System.Windows.Forms.UserControl
    {
        #region Properties

        [Category("Data"),
        Description("Test text displayed in the Groupbox header")]
        public string GroupBoxLabel
        {
            get { return this.groupBox.Text; }
            set { this.groupBox.Text = value; }
        }

        /// <summary>
        /// Each read builds a new config, and its constructor assigns a fresh Guid, so a caller
        /// that needs the stored Guid must keep it separately. Minutes are turned into seconds, so
        /// 10 becomes 600.
        /// </summary>
        internal CountdownConfig? Config { 
            get
            {
                return new CountdownConfig()
                {
                    Text = this.textBoxMessage.Text,
                    CountdownSeconds = decimal.ToUInt32(this.numericUpDownMinutes.Value) * 60,
                    Enabled = this.checkBoxEnabled.Checked
                };
            }
            // Seconds are rounded down to whole minutes, so 330 shows as 5. The designer sets a
            // maximum of 120, and NumericUpDown rejects values above it.
            set
            {
                this.textBoxMessage.Text = value.Text;
                this.numericUpDownMinutes.Value = (decimal)(System.Math.Floor((double)value.CountdownSeconds / 60));
                this.checkBoxEnabled.Checked = value.Enabled;
            }        
        }

        #endregion

        public CountdownConfigControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Enables check if all controls should be enabled or disabled.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void checkBoxEnabled_CheckedChanged(object sender, System.EventArgs e)
        {
            // Setting Checked in the Config setter fires this handler when the value changes,
            // which keeps the inputs' enabled state in step with a loaded config.
            this.textBoxMessage.Enabled = this.checkBoxEnabled.Checked;
            this.numericUpDownMinutes.Enabled = this.checkBoxEnabled.Checked;
        }
    }
}
