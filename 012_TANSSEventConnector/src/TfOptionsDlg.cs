/*
 * A settings form that edits the static setting fields on PluginImpl. On Load it fills the number
 * format list, loads the stored values through Utils and then copies them into the controls. OK
 * copies the controls back into those fields and has Utils save them, while Cancel only closes the
 * form. Every change to the number format text redraws a sample number made with fixed example
 * values.
 */
namespace TANSSEventConnector;

using Microsoft.Win32;

/// <summary>
/// Dialog for options setting.
/// </summary>
public class TfOptionsDlg : System.Windows.Forms.Form
{
    /// <summary>
    /// The host context, passed to Utils on every load and save.
    /// </summary>
    string _context;

    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.TextBox textBoxMitarbeiterID;
    private System.Windows.Forms.Label labelId;
    private System.Windows.Forms.Button buttonCancel;
    private System.Windows.Forms.Button buttonOk;
    private System.Windows.Forms.TextBox textBoxTanssUrl;
    private System.Windows.Forms.Label labelTANSSUrl;
    private System.Windows.Forms.GroupBox groupBox2;
    private System.Windows.Forms.Label labelSample;
    private System.Windows.Forms.ComboBox comboBoxNummernformat;
    private System.Windows.Forms.Label labelNumberformat;
    private System.Windows.Forms.Label labelSampleNumber;
    private System.Windows.Forms.GroupBox groupBox1;
    private System.Windows.Forms.Label labelNumber;
    private System.Windows.Forms.Label labelAreacode;
    private System.Windows.Forms.Label labelCountrycode;
    private System.Windows.Forms.Label label20;
    private System.Windows.Forms.Label label19;
    private System.Windows.Forms.Label label18;
    private System.Windows.Forms.Label labelTlsVersion;
    private System.Windows.Forms.ComboBox comboBoxTlsVersion;

    /// <summary>
    /// Initializes new, designered instance of the <see cref="TfOptionsDlg"/> class.
    /// </summary>
    /// <param name="context"></param>
    public TfOptionsDlg(string context)
    {
        // Must run first, because it creates the controls whose texts are set below.
        this.InitializeComponent();

        _context = context;

        this.Text = Language.GetString("Options_Title");
        this.labelNumberformat.Text = Language.GetString("Options_Numberformat");
        this.labelSample.Text = Language.GetString("Options_Sample") + ":";
        this.labelCountrycode.Text = Language.GetString("Options_Countrycode");
        this.labelAreacode.Text = Language.GetString("Options_Areacode");
        this.labelNumber.Text = Language.GetString("Options_Number");
        this.labelTANSSUrl.Text = Language.GetString("Options_TanssUrl");
        this.labelTlsVersion.Text = Language.GetString("Options_TlsVersion");
        this.labelId.Text = Language.GetString("Options_Id");
        this.buttonOk.Text = Language.GetString("Common_ButtonOK");
        this.buttonCancel.Text = Language.GetString("Common_ButtonCancel");
    }
    
    private void SaveValues()
    {
        this.UpdateFields(true);

        Utils.SaveValues(_context);
    }

    /// <summary>
    /// Runs from the Load event, so the list is filled each time the form loads.
    /// </summary>
    private void LoadValues()
    {
        // fill combobox items
        this.comboBoxNummernformat.Items.Add(Defines.REGISTRY_KEY_NUMBER_FORMAT_PLUS);
        this.comboBoxNummernformat.Items.Add(Defines.REGISTRY_KEY_NUMBER_FORMAT_E123);
        this.comboBoxNummernformat.Items.Add(Defines.REGISTRY_KEY_NUMBER_FORMAT_PLUS_ZERO);
        this.comboBoxNummernformat.Items.Add(Defines.REGISTRY_KEY_NUMBER_FORMAT_ZERO);
        this.comboBoxNummernformat.Items.Add(Defines.REGISTRY_KEY_NUMBER_FORMAT_ZERO_ZERO);
        this.comboBoxNummernformat.Items.Add(Defines.REGISTRY_KEY_NUMBER_FORMAT_PLUS_ZERO_BRACKET);

        // The stored values must be loaded before UpdateFields(false) reads them into the
        // controls.
        Utils.LoadValues(_context); // load model
        this.UpdateFields(false); // update GUI (after model was loaded)
    }

    /// <summary>
    /// true copies the controls into the PluginImpl fields, and false copies those fields into the
    /// controls.
    /// </summary>
    private void UpdateFields(bool fromFieldToModel)
    {
        if (fromFieldToModel)
        {
            PluginImpl._mitarbeiterID = this.textBoxMitarbeiterID.Text;
            PluginImpl._tanssUrl = this.textBoxTanssUrl.Text;
            // Uses Text rather than the selected item, so a template the user typed in is stored
            // too.
            PluginImpl._numberFormat = this.comboBoxNummernformat.Text;

            // Index 0, or -1 when nothing is selected, saves "TLS 1.0". These strings must match
            // the cases in PluginImpl.ConnectTANSS.
            var tlsVersion = "TLS 1.0";
            switch(this.comboBoxTlsVersion.SelectedIndex)
            {
                case 1:
                    tlsVersion = "TLS 1.1";
                    break;
                case 2:
                    tlsVersion = "TLS 1.2";
                    break;
            }

            PluginImpl._tlsVersion = tlsVersion;
        }
        else
        {
            // An empty stored format is shown as the default "+CAN". Setting Text raises
            // TextChanged, which also refreshes the sample number.
            this.comboBoxNummernformat.Text = !string.IsNullOrEmpty(PluginImpl._numberFormat) ? PluginImpl._numberFormat : Defines.REGISTRY_KEY_NUMBER_FORMAT_DEFAULT;
            this.textBoxMitarbeiterID.Text = PluginImpl._mitarbeiterID;
            this.textBoxTanssUrl.Text = PluginImpl._tanssUrl;

            // A stored value that is empty or not recognised selects index 0.
            switch (PluginImpl._tlsVersion)
            {
                case "TLS 1.1":
                    this.comboBoxTlsVersion.SelectedIndex = 1;
                    break;
                case "TLS 1.2":
                    this.comboBoxTlsVersion.SelectedIndex = 2;
                    break;
                default:
                    this.comboBoxTlsVersion.SelectedIndex = 0;
                    break;
            }
        }
    }
    
    /// <summary>
    /// Saves first and then closes, so the new values are in place before the form goes away.
    /// </summary>
    private void buttonOk_Click(object sender, EventArgs e)
    {
        SaveValues();
        this.Close();
    }

    private void buttonCancel_Click(object sender, EventArgs e)
    {
        this.Close();
    }

    private void TfOptionsDlg_Load(object sender, EventArgs e)
    {
        LoadValues();
    }

    /// <summary>
    /// Builds the preview from Germany's code 49, area code 89 and local number 123456. The samples
    /// contain no letters, so no later Replace call can match text put in by an earlier one. For
    /// example, "00C0AN" gives "0049089123456".
    /// </summary>
    private void comboBoxNummernformat_TextChanged(object sender, EventArgs e)
    {
        string number = this.comboBoxNummernformat.Text;

        number = number.Replace("C", "49");
        number = number.Replace("A", "89");
        number = number.Replace("N", "123456");

        this.labelSampleNumber.Text = number;
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
            this.textBoxMitarbeiterID = new System.Windows.Forms.TextBox();
            this.labelId = new System.Windows.Forms.Label();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOk = new System.Windows.Forms.Button();
            this.textBoxTanssUrl = new System.Windows.Forms.TextBox();
            this.labelTANSSUrl = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.labelNumber = new System.Windows.Forms.Label();
            this.labelAreacode = new System.Windows.Forms.Label();
            this.labelCountrycode = new System.Windows.Forms.Label();
            this.label20 = new System.Windows.Forms.Label();
            this.label19 = new System.Windows.Forms.Label();
            this.label18 = new System.Windows.Forms.Label();
            this.labelSample = new System.Windows.Forms.Label();
            this.comboBoxNummernformat = new System.Windows.Forms.ComboBox();
            this.labelNumberformat = new System.Windows.Forms.Label();
            this.labelSampleNumber = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.labelTlsVersion = new System.Windows.Forms.Label();
            this.comboBoxTlsVersion = new System.Windows.Forms.ComboBox();
            this.groupBox2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // textBoxMitarbeiterID
            // 
            this.textBoxMitarbeiterID.Location = new System.Drawing.Point(123, 86);
            this.textBoxMitarbeiterID.Name = "textBoxMitarbeiterID";
            this.textBoxMitarbeiterID.Size = new System.Drawing.Size(93, 20);
            this.textBoxMitarbeiterID.TabIndex = 6;
            // 
            // labelId
            // 
            this.labelId.AutoSize = true;
            this.labelId.Location = new System.Drawing.Point(19, 86);
            this.labelId.Name = "labelId";
            this.labelId.Size = new System.Drawing.Size(76, 13);
            this.labelId.TabIndex = 5;
            this.labelId.Text = "_Mitarbeiter-ID";
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new System.Drawing.Point(237, 253);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 8;
            this.buttonCancel.Text = "Abbrechen";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // buttonOk
            // 
            this.buttonOk.Location = new System.Drawing.Point(147, 253);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(75, 23);
            this.buttonOk.TabIndex = 7;
            this.buttonOk.Text = "OK";
            this.buttonOk.UseVisualStyleBackColor = true;
            this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
            // 
            // textBoxTanssUrl
            // 
            this.textBoxTanssUrl.Location = new System.Drawing.Point(123, 23);
            this.textBoxTanssUrl.Name = "textBoxTanssUrl";
            this.textBoxTanssUrl.Size = new System.Drawing.Size(301, 20);
            this.textBoxTanssUrl.TabIndex = 10;
            // 
            // labelTANSSUrl
            // 
            this.labelTANSSUrl.AutoSize = true;
            this.labelTANSSUrl.Location = new System.Drawing.Point(19, 23);
            this.labelTANSSUrl.Name = "labelTANSSUrl";
            this.labelTANSSUrl.Size = new System.Drawing.Size(65, 13);
            this.labelTANSSUrl.TabIndex = 9;
            this.labelTANSSUrl.Text = "_TANSS-Url";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.labelNumber);
            this.groupBox2.Controls.Add(this.labelAreacode);
            this.groupBox2.Controls.Add(this.labelCountrycode);
            this.groupBox2.Controls.Add(this.label20);
            this.groupBox2.Controls.Add(this.label19);
            this.groupBox2.Controls.Add(this.label18);
            this.groupBox2.Controls.Add(this.labelSample);
            this.groupBox2.Controls.Add(this.comboBoxNummernformat);
            this.groupBox2.Controls.Add(this.labelNumberformat);
            this.groupBox2.Controls.Add(this.labelSampleNumber);
            this.groupBox2.Location = new System.Drawing.Point(12, 137);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(442, 104);
            this.groupBox2.TabIndex = 11;
            this.groupBox2.TabStop = false;
            // 
            // labelNumber
            // 
            this.labelNumber.AutoSize = true;
            this.labelNumber.Location = new System.Drawing.Point(158, 79);
            this.labelNumber.Name = "labelNumber";
            this.labelNumber.Size = new System.Drawing.Size(52, 13);
            this.labelNumber.TabIndex = 43;
            this.labelNumber.Text = "_Nummer";
            // 
            // labelAreacode
            // 
            this.labelAreacode.AutoSize = true;
            this.labelAreacode.Location = new System.Drawing.Point(158, 64);
            this.labelAreacode.Name = "labelAreacode";
            this.labelAreacode.Size = new System.Drawing.Size(106, 13);
            this.labelAreacode.TabIndex = 42;
            this.labelAreacode.Text = "_Areacode (Vorwahl)";
            // 
            // labelCountrycode
            // 
            this.labelCountrycode.AutoSize = true;
            this.labelCountrycode.Location = new System.Drawing.Point(158, 49);
            this.labelCountrycode.Name = "labelCountrycode";
            this.labelCountrycode.Size = new System.Drawing.Size(157, 13);
            this.labelCountrycode.TabIndex = 41;
            this.labelCountrycode.Text = "_Countrycode (Länderkennung)";
            // 
            // label20
            // 
            this.label20.AutoSize = true;
            this.label20.Location = new System.Drawing.Point(138, 79);
            this.label20.Name = "label20";
            this.label20.Size = new System.Drawing.Size(24, 13);
            this.label20.TabIndex = 40;
            this.label20.Text = "N =";
            // 
            // label19
            // 
            this.label19.AutoSize = true;
            this.label19.Location = new System.Drawing.Point(138, 64);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(23, 13);
            this.label19.TabIndex = 39;
            this.label19.Text = "A =";
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.Location = new System.Drawing.Point(138, 49);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(23, 13);
            this.label18.TabIndex = 38;
            this.label18.Text = "C =";
            // 
            // labelSample
            // 
            this.labelSample.AutoSize = true;
            this.labelSample.Location = new System.Drawing.Point(293, 22);
            this.labelSample.Name = "labelSample";
            this.labelSample.Size = new System.Drawing.Size(52, 13);
            this.labelSample.TabIndex = 34;
            this.labelSample.Text = "_Beispiel:";
            // 
            // comboBoxNummernformat
            // 
            this.comboBoxNummernformat.FormattingEnabled = true;
            this.comboBoxNummernformat.Location = new System.Drawing.Point(139, 19);
            this.comboBoxNummernformat.Name = "comboBoxNummernformat";
            this.comboBoxNummernformat.Size = new System.Drawing.Size(137, 21);
            this.comboBoxNummernformat.TabIndex = 18;
            this.comboBoxNummernformat.TextChanged += new System.EventHandler(this.comboBoxNummernformat_TextChanged);
            // 
            // labelNumberformat
            // 
            this.labelNumberformat.AutoSize = true;
            this.labelNumberformat.Location = new System.Drawing.Point(12, 22);
            this.labelNumberformat.Name = "labelNumberformat";
            this.labelNumberformat.Size = new System.Drawing.Size(87, 13);
            this.labelNumberformat.TabIndex = 17;
            this.labelNumberformat.Text = "_Nummernformat";
            // 
            // labelSampleNumber
            // 
            this.labelSampleNumber.AutoSize = true;
            this.labelSampleNumber.Location = new System.Drawing.Point(344, 22);
            this.labelSampleNumber.Name = "labelSampleNumber";
            this.labelSampleNumber.Size = new System.Drawing.Size(80, 13);
            this.labelSampleNumber.TabIndex = 19;
            this.labelSampleNumber.Text = "Beispielnummer";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.comboBoxTlsVersion);
            this.groupBox1.Controls.Add(this.labelTlsVersion);
            this.groupBox1.Controls.Add(this.textBoxMitarbeiterID);
            this.groupBox1.Controls.Add(this.textBoxTanssUrl);
            this.groupBox1.Controls.Add(this.labelId);
            this.groupBox1.Controls.Add(this.labelTANSSUrl);
            this.groupBox1.Location = new System.Drawing.Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(442, 119);
            this.groupBox1.TabIndex = 12;
            this.groupBox1.TabStop = false;
            // 
            // labelTlsVersion
            // 
            this.labelTlsVersion.AutoSize = true;
            this.labelTlsVersion.Location = new System.Drawing.Point(19, 57);
            this.labelTlsVersion.Name = "labelTlsVersion";
            this.labelTlsVersion.Size = new System.Drawing.Size(71, 13);
            this.labelTlsVersion.TabIndex = 11;
            this.labelTlsVersion.Text = "_TLS-Version";
            // 
            // comboBoxTlsVersion
            // 
            this.comboBoxTlsVersion.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxTlsVersion.FormattingEnabled = true;
            this.comboBoxTlsVersion.Items.AddRange(new object[] {
            "TLS 1.0",
            "TLS 1.1",
            "TLS 1.2"});
            this.comboBoxTlsVersion.Location = new System.Drawing.Point(123, 54);
            this.comboBoxTlsVersion.Name = "comboBoxTlsVersion";
            this.comboBoxTlsVersion.Size = new System.Drawing.Size(93, 21);
            this.comboBoxTlsVersion.TabIndex = 44;
            // 
            // TfOptionsDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(469, 293);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TfOptionsDlg";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "_Einstellungen";
            this.Load += new System.EventHandler(this.TfOptionsDlg_Load);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

    }
    #endregion
}
