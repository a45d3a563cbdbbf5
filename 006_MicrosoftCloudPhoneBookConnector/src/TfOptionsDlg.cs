/*
 * Options dialog for the client id and username held in PluginImpl's static fields. On load it
 * fills the text boxes through Utils.LoadValues; OK writes the boxes back and saves them through
 * Utils.SaveValues, while Cancel saves nothing. Test connection copies the boxes into the static
 * fields without saving, forces a reconnect, reports the result and shows the signed-in account in
 * the username box. Logout asks the plugin to remove its cached account.
 */
using System;
using PluginBase;

namespace MicrosoftCloudPhoneBookConnector
{
	public partial class TfOptionsDlg : System.Windows.Forms.Form
	{

		private string _context;
		private PluginImpl _plugin;

		public TfOptionsDlg(string context, PluginImpl plugin)
		{
			InitializeComponent();

			_context = context;
			_plugin = plugin;

			// Captions come from localized resources and replace the designer texts.
			Text = Language.GetString("Options_Title");
			settingsAuthorizationlabel.Text = Language.GetString("Options_SettingsGroupLabel");
			labelClientId.Text = Language.GetString("Options_ClientId");
			labelEmail.Text = Language.GetString("Options_Email");
			labelOptional.Text = "(" + Language.GetString("Commom_Optional") + ")";
			buttonTestConnection.Text = Language.GetString("Options_Button_TestConnection");
			buttonLogout.Text = Language.GetString("Options_Button_Logout");
			buttonOk.Text = Language.GetString("Common_ButtonOK");
			buttonCancel.Text = Language.GetString("Common_ButtonCancel");
		}

		private void SaveValues()
		{
			PluginImpl.ClientId = textBoxClientId.Text;
			PluginImpl.Username = textBoxUsername.Text;

			Utils.SaveValues(_context);
		}

		private void LoadValues()
		{
			Utils.LoadValues(_context);

			textBoxClientId.Text = PluginImpl.ClientId;
			textBoxUsername.Text = PluginImpl.Username;

		}

		private void buttonOk_Click(object sender, EventArgs e)
		{
			SaveValues();
			DialogResult = System.Windows.Forms.DialogResult.OK;
			Close();
		}

		private void buttonCancel_Click(object sender, EventArgs e)
		{
			DialogResult = System.Windows.Forms.DialogResult.Cancel;
			Close();
		}

		private void TfOptionsDlg_Load(object sender, EventArgs e)
		{
			LoadValues();
		}

		/// <summary>
		/// An empty result, which means no client id, counts as a failure just as a
		/// ConnectionFailedException does; other exceptions are not caught here.
		/// </summary>
		private async void buttonTestConnection_Click(object sender, EventArgs e)
		{
			bool success = true;
			try
			{
				if (_plugin != null)
				{
					// These static fields keep the new values even if the dialog is then
					// cancelled, although nothing is saved.
					PluginImpl.ClientId = textBoxClientId.Text;
					PluginImpl.Username = textBoxUsername.Text;
					var signedInUser = await _plugin.ConnectAsync(forceReconnect: true);
					if (!string.IsNullOrWhiteSpace(signedInUser))
					{
						textBoxUsername.Text = signedInUser;
					}
					else
					{
						success = false;
					}
				}
			}
			catch (ConnectionFailedException)
			{
				success = false;
			}

			if (success)
			{
				System.Windows.Forms.MessageBox.Show(Language.GetString("Options_SuccessConnecting_Text"),
					Language.GetString("Options_SuccessConnecting_Title"),
					System.Windows.Forms.MessageBoxButtons.OK,
					System.Windows.Forms.MessageBoxIcon.Information);
			}
			else
			{
				System.Windows.Forms.MessageBox.Show(Language.GetString("Options_ErrorConnecting_Text"), 
					Language.GetString("Options_ErrorConnecting_Title"),
					System.Windows.Forms.MessageBoxButtons.OK, 
					System.Windows.Forms.MessageBoxIcon.Error);
			}
		}

		private async void buttonLogout_Click(object sender, EventArgs e)
		{
			await _plugin.LogoutAsync();
		}
	}
}
