using System;
using System.Drawing;
using System.Windows.Forms;

namespace CountdownConnector
{
    /// <summary>
    /// Topmost reminder shown once a countdown of an established call has elapsed. The text of the
    /// countdown gets the call duration in minutes for {0}.
    /// </summary>
    class FormPopup : Form
    {
        private readonly Label _labelText = new Label();

        internal CountdownConfig? Config { get; set; }

        internal CallInfo? Call { get; set; }

        /// <summary>
        /// Number of countdowns already elapsed for the call; each one moves the popup up by its
        /// height so that the reminders of one call do not cover each other.
        /// </summary>
        internal int NumberOfActiveWindows { get; set; }

        public FormPopup()
        {
            var buttonOk = new Button { Text = "OK", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
            buttonOk.Click += (sender, e) => Close();
            _labelText.Dock = DockStyle.Fill;
            _labelText.TextAlign = ContentAlignment.MiddleCenter;
            Controls.Add(_labelText);
            Controls.Add(buttonOk);
            ClientSize = new Size(320, 110);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            StartPosition = FormStartPosition.Manual;
            MaximizeBox = false;
            MinimizeBox = false;
        }

        protected override void OnLoad(EventArgs e)
        {
            Text = Defines.WhitelabelProductName;
            var minutes = Call == null ? 0 : (int)(DateTime.Now - Call.EstablishedTime).TotalMinutes;
            _labelText.Text = string.Format(Config?.Text ?? string.Empty, minutes);
            var area = Screen.PrimaryScreen.WorkingArea;
            Location = new Point(area.Right - Width, area.Bottom - Height * Math.Max(1, NumberOfActiveWindows));
            base.OnLoad(e);
        }
    }
}
