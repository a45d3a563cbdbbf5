/*
 * Builds the options form in code. When the form is constructed, it reads the stored speed dial
 * count into the spinner. Only the OK button writes the count back.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;

namespace FenviVex
{
    /// <summary>
    /// Options: how many speed dial buttons the ribbon shows. OK stores the count as a DWORD under
    /// TfDefines.APP_REGISTRY_PATH, where TfRibbon.OnGetVisibleSpeedDial reads it.
    /// </summary>
    public class TfOptionsDlg : Form
    {
        private readonly NumericUpDown numericSpeedDialCount = new NumericUpDown();

        public TfOptionsDlg()
        {
            var label = new Label { Text = "Anzahl Kurzwahlen:", AutoSize = true, Left = 12, Top = 16 };
            numericSpeedDialCount.SetBounds(150, 12, 60, 20);
            numericSpeedDialCount.Minimum = 0;
            // The upper limit matches the number of speed dial buttons the ribbon XML holds.
            numericSpeedDialCount.Maximum = TfDefines.DEFAULT_SPEEDDIAL_COUNT;
            // A missing value falls back to DEFAULT_SPEEDDIAL_COUNT, and a larger stored count is
            // capped, so a stored 15 shows as 10.
            numericSpeedDialCount.Value = Math.Min(TfDefines.DEFAULT_SPEEDDIAL_COUNT,
                Convert.ToInt32(TfUtils.GetRegistryValue(Registry.CurrentUser, TfDefines.APP_REGISTRY_PATH, TfDefines.REGISTRY_KEY_SPEEDDIAL_COUNT) ?? TfDefines.DEFAULT_SPEEDDIAL_COUNT));
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Left = 54, Top = 48 };
            var cancel = new Button { Text = "Abbrechen", DialogResult = DialogResult.Cancel, Left = 135, Top = 48 };
            // The value is written in the click handler. Cancel and closing the window write
            // nothing.
            ok.Click += (s, e) => TfUtils.SetRegistryValue(TfDefines.APP_REGISTRY_PATH, TfDefines.REGISTRY_KEY_SPEEDDIAL_COUNT, (int)numericSpeedDialCount.Value);

            Text = Globals.TfAddIn.Config.GetValue("productName") + " Optionen";
            ClientSize = new System.Drawing.Size(230, 84);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            // Enter triggers OK, including its save, and Escape triggers Abbrechen.
            AcceptButton = ok;
            CancelButton = cancel;
            Controls.AddRange(new Control[] { label, numericSpeedDialCount, ok, cancel });
        }
    }
}
