/*
 * Modal settings form for editing the access token of one context. On load it pulls the stored
 * values into the text box. OK writes the text into PluginImpl.AccessToken and the registry, and
 * Cancel closes without saving.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;
using PluginBase;
using static HubSpotPhoneBookConnector.Properties.Resources;

namespace HubSpotPhoneBookConnector
{
    public class TfOptionsDlg : System.Windows.Forms.Form
    {
        string _context = string.Empty;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonOk;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.TextBox textBoxAccessToken;
        private System.Windows.Forms.Label labelAccessToken;

        public TfOptionsDlg(string context)
        {
            // The controls are created here, so the localized texts below must be set after this
            // call. They replace the German designer defaults.
            InitializeComponent();
            _context = context;

            this.Text = HubSpotPhoneBookConnector.Language.GetString("Options_Title");

            labelAccessToken.Text = HubSpotPhoneBookConnector.Language.GetString("Options_AccessToken");

            buttonOk.Text = HubSpotPhoneBookConnector.Language.GetString("Common_ButtonOK");
            buttonCancel.Text = HubSpotPhoneBookConnector.Language.GetString("Common_ButtonCancel");
        }

        private void SaveValues()
        {
            // The static token is updated before the registry write, so the next request uses it
            // even if the registry key can't be opened.
            PluginImpl.AccessToken = textBoxAccessToken.Text;
            Utils.SaveValues(_context);
        }

        private void LoadValues()
        {
            // Utils.LoadValues falls back to the root values when this context has no token, so
            // the box may show the shared token.
            Utils.LoadValues(_context);
            textBoxAccessToken.Text = PluginImpl.AccessToken;
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            SaveValues();
            Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void TfOptionsDlg_Load(object sender, EventArgs e)
        {
            LoadValues();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOk = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.textBoxAccessToken = new System.Windows.Forms.TextBox();
            this.labelAccessToken = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new System.Drawing.Point(358, 109);
            this.buttonCancel.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(88, 27);
            this.buttonCancel.TabIndex = 8;
            this.buttonCancel.Text = "Abbrechen";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // buttonOk
            // 
            this.buttonOk.Location = new System.Drawing.Point(254, 109);
            this.buttonOk.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(88, 27);
            this.buttonOk.TabIndex = 7;
            this.buttonOk.Text = "OK";
            this.buttonOk.UseVisualStyleBackColor = true;
            this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.textBoxAccessToken);
            this.groupBox1.Controls.Add(this.labelAccessToken);
            this.groupBox1.Location = new System.Drawing.Point(14, 14);
            this.groupBox1.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.groupBox1.Size = new System.Drawing.Size(705, 78);
            this.groupBox1.TabIndex = 9;
            this.groupBox1.TabStop = false;
            // 
            // textBoxAccessToken
            // 
            this.textBoxAccessToken.Location = new System.Drawing.Point(195, 32);
            this.textBoxAccessToken.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.textBoxAccessToken.Name = "textBoxAccessToken";
            this.textBoxAccessToken.Size = new System.Drawing.Size(472, 23);
            this.textBoxAccessToken.TabIndex = 4;
            // 
            // labelAccessToken
            // 
            this.labelAccessToken.AutoSize = true;
            this.labelAccessToken.Location = new System.Drawing.Point(28, 35);
            this.labelAccessToken.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelAccessToken.Name = "labelAccessToken";
            this.labelAccessToken.Size = new System.Drawing.Size(83, 15);
            this.labelAccessToken.TabIndex = 2;
            this.labelAccessToken.Text = "_Zugriffstoken";
            // 
            // TfOptionsDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(733, 154);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.groupBox1);
            this.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.Name = "TfOptionsDlg";
            this.Text = "HubSpot-Konnektor Einstellungen";
            this.Load += new System.EventHandler(this.TfOptionsDlg_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
