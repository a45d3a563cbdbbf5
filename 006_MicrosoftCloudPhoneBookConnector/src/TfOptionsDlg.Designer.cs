namespace MicrosoftCloudPhoneBookConnector
{
	partial class TfOptionsDlg
	{
		private System.ComponentModel.IContainer components = null;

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
			this.labelOptional = new System.Windows.Forms.Label();
			this.textBoxUsername = new System.Windows.Forms.TextBox();
			this.labelEmail = new System.Windows.Forms.Label();
			this.buttonTestConnection = new System.Windows.Forms.Button();
			this.textBoxClientId = new System.Windows.Forms.TextBox();
			this.labelClientId = new System.Windows.Forms.Label();
			this.settingsAuthorizationlabel = new System.Windows.Forms.Label();
			this.buttonLogout = new System.Windows.Forms.Button();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonCancel
			// 
			this.buttonCancel.Location = new System.Drawing.Point(353, 316);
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
			this.buttonOk.Location = new System.Drawing.Point(249, 316);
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
			this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top
			| System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox1.Controls.Add(this.buttonLogout);
			this.groupBox1.Controls.Add(this.labelOptional);
			this.groupBox1.Controls.Add(this.textBoxUsername);
			this.groupBox1.Controls.Add(this.labelEmail);
			this.groupBox1.Controls.Add(this.buttonTestConnection);
			this.groupBox1.Controls.Add(this.textBoxClientId);
			this.groupBox1.Controls.Add(this.labelClientId);
			this.groupBox1.Controls.Add(this.settingsAuthorizationlabel);
			this.groupBox1.Location = new System.Drawing.Point(14, 14);
			this.groupBox1.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Padding = new System.Windows.Forms.Padding(4, 3, 4, 3);
			this.groupBox1.Size = new System.Drawing.Size(705, 287);
			this.groupBox1.TabIndex = 9;
			this.groupBox1.TabStop = false;
			// 
			// labelOptional
			// 
			this.labelOptional.AutoSize = true;
			this.labelOptional.Location = new System.Drawing.Point(16, 103);
			this.labelOptional.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.labelOptional.Name = "labelOptional";
			this.labelOptional.Size = new System.Drawing.Size(64, 15);
			this.labelOptional.TabIndex = 8;
			this.labelOptional.Text = "_(optional)";
			// 
			// textBoxUsername
			// 
			this.textBoxUsername.Location = new System.Drawing.Point(195, 86);
			this.textBoxUsername.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
			this.textBoxUsername.Name = "textBoxUsername";
			this.textBoxUsername.Size = new System.Drawing.Size(472, 23);
			this.textBoxUsername.TabIndex = 7;
			// 
			// labelEmail
			// 
			this.labelEmail.AutoSize = true;
			this.labelEmail.Location = new System.Drawing.Point(16, 86);
			this.labelEmail.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.labelEmail.Name = "labelEmail";
			this.labelEmail.Size = new System.Drawing.Size(90, 15);
			this.labelEmail.TabIndex = 6;
			this.labelEmail.Text = "_E-Mail Adresse";
			// 
			// buttonTestConnection
			// 
			this.buttonTestConnection.Location = new System.Drawing.Point(195, 134);
			this.buttonTestConnection.Name = "buttonTestConnection";
			this.buttonTestConnection.Size = new System.Drawing.Size(193, 23);
			this.buttonTestConnection.TabIndex = 5;
			this.buttonTestConnection.Text = "_Verbindung testen";
			this.buttonTestConnection.UseVisualStyleBackColor = true;
			this.buttonTestConnection.Click += new System.EventHandler(this.buttonTestConnection_Click);
			// 
			// textBoxClientId
			// 
			this.textBoxClientId.Location = new System.Drawing.Point(195, 57);
			this.textBoxClientId.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
			this.textBoxClientId.Name = "textBoxClientId";
			this.textBoxClientId.Size = new System.Drawing.Size(472, 23);
			this.textBoxClientId.TabIndex = 4;
			// 
			// labelClientId
			// 
			this.labelClientId.AutoSize = true;
			this.labelClientId.Location = new System.Drawing.Point(16, 57);
			this.labelClientId.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.labelClientId.Name = "labelClientId";
			this.labelClientId.Size = new System.Drawing.Size(59, 15);
			this.labelClientId.TabIndex = 2;
			this.labelClientId.Text = "_Client-ID";
			// 
			// settingsAuthorizationlabel
			// 
			this.settingsAuthorizationlabel.AutoSize = true;
			this.settingsAuthorizationlabel.Location = new System.Drawing.Point(12, 18);
			this.settingsAuthorizationlabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.settingsAuthorizationlabel.Name = "settingsAuthorizationlabel";
			this.settingsAuthorizationlabel.Size = new System.Drawing.Size(91, 15);
			this.settingsAuthorizationlabel.TabIndex = 1;
			this.settingsAuthorizationlabel.Text = "_Authorisierung";
			// 
			// buttonLogout
			// 
			this.buttonLogout.Location = new System.Drawing.Point(474, 134);
			this.buttonLogout.Name = "buttonLogout";
			this.buttonLogout.Size = new System.Drawing.Size(193, 23);
			this.buttonLogout.TabIndex = 9;
			this.buttonLogout.Text = "_Abmelden";
			this.buttonLogout.UseVisualStyleBackColor = true;
			this.buttonLogout.Click += new System.EventHandler(this.buttonLogout_Click);
			// 
			// TfOptionsDlg
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(733, 360);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOk);
			this.Controls.Add(this.groupBox1);
			this.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
			this.Name = "TfOptionsDlg";
			this.Text = "ODBC-Konnektor Einstellungen";
			this.Load += new System.EventHandler(this.TfOptionsDlg_Load);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);
		}

		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonOk;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.TextBox textBoxClientId;
		private System.Windows.Forms.Label labelClientId;
		private System.Windows.Forms.Label settingsAuthorizationlabel;
		private System.Windows.Forms.Button buttonTestConnection;
		private System.Windows.Forms.TextBox textBoxUsername;
		private System.Windows.Forms.Label labelEmail;
		private System.Windows.Forms.Label labelOptional;
		private System.Windows.Forms.Button buttonLogout;
	}
}
