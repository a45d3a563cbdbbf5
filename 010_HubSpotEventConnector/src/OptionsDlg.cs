/*
 * Builds a fixed-size settings dialog in code, with one text box for the access token. The token
 * passes through the static PluginImpl.AccessToken. On Load, Utils.LoadValues fills that field for
 * the context and the dialog copies it into the box. On OK, the box is written back to the field
 * before Utils.SaveValues stores it for the same context.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace HubSpotEventConnector
{
	/// <summary>
	/// Settings of one context: the HubSpot private-app access token.
	/// </summary>
	public class OptionsDlg : Form
	{
		private readonly string _context;
		private readonly TextBox textBoxAccessToken = new TextBox { Location = new Point(160, 20), Size = new Size(420, 23) };

		public OptionsDlg(string context)
		{
			_context = context;

			Text = Language.GetString("Options_Title");
			ClientSize = new Size(600, 110);
			FormBorderStyle = FormBorderStyle.FixedDialog;

			var labelAccessToken = new Label { Text = Language.GetString("Options_AccessToken"), Location = new Point(16, 23), AutoSize = true };
			var buttonOk = new Button { Text = Language.GetString("Common_ButtonOK"), Location = new Point(400, 65), Size = new Size(88, 27) };
			var buttonCancel = new Button { Text = Language.GetString("Common_ButtonCancel"), Location = new Point(496, 65), Size = new Size(88, 27) };

			// The field is set before SaveValues, since SaveValues stores it from there.
			buttonOk.Click += (s, e) =>
			{
				PluginImpl.AccessToken = textBoxAccessToken.Text;
				Utils.SaveValues(_context);
				Close();
			};
			// Cancel only closes the dialog, so nothing is saved.
			buttonCancel.Click += (s, e) => Close();
			Load += (s, e) =>
			{
				Utils.LoadValues(_context);
				textBoxAccessToken.Text = PluginImpl.AccessToken;
			};

			Controls.AddRange(new Control[] { labelAccessToken, textBoxAccessToken, buttonOk, buttonCancel });
			// Enter triggers OK and Escape triggers Cancel.
			AcceptButton = buttonOk;
			CancelButton = buttonCancel;
		}
	}
}
