using System.ComponentModel;

namespace SilentUrlEventConnector
{
    partial class OptionsDlg : System.Windows.Forms.Form
    {
        private IContainer components;
        private System.Windows.Forms.Button buttonOk;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label labelCallCleared;
        private System.Windows.Forms.Label labelCallEstablished;
        private System.Windows.Forms.Label labelOutgoingCall;
        private System.Windows.Forms.Label labelIncomingCall;
        private System.Windows.Forms.TextBox textBoxCleared;
        private System.Windows.Forms.TextBox textBoxEstablished;
        private System.Windows.Forms.TextBox textBoxOutgoing;
        private System.Windows.Forms.TextBox textBoxIncoming;
        private System.Windows.Forms.TextBox textBoxMissed;
        private System.Windows.Forms.Label labelCallMissed;
        private System.Windows.Forms.TextBox textBoxOnlyExternCalls;
        private System.Windows.Forms.CheckBox checkBoxMissed;
        private System.Windows.Forms.CheckBox checkBoxCleared;
        private System.Windows.Forms.CheckBox checkBoxEstablished;
        private System.Windows.Forms.CheckBox checkBoxOutgoing;
        private System.Windows.Forms.CheckBox checkBoxIncoming;
        private System.Windows.Forms.ComboBox comboBoxNummernformat;
        private System.Windows.Forms.Label labelNumberformat;
        private System.Windows.Forms.Label labelSampleNumber;
        private System.Windows.Forms.Label labelCallerName;
        private System.Windows.Forms.Label labelPlaceholder;
        private System.Windows.Forms.Label labelCallerNumber;
        private System.Windows.Forms.Label labelCallId;
        private System.Windows.Forms.Label labelDuration;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Label labelSample;
        private System.Windows.Forms.Button buttonCallerName;
        private System.Windows.Forms.Button buttonCallId;
        private System.Windows.Forms.Button buttonCallerNumber;
        private System.Windows.Forms.Button buttonDuration;
        private System.Windows.Forms.Label labelNumber;
        private System.Windows.Forms.Label labelAreacode;
        private System.Windows.Forms.Label labelCountrycode;
        private System.Windows.Forms.Label labelClearedDurationMinimum;
        private System.Windows.Forms.TextBox textBoxClearedDurationMinimum;
        private System.Windows.Forms.Button buttonCalleeNumber;
        private System.Windows.Forms.Button buttonCalleeName;
        private System.Windows.Forms.Label labelCalleeNumber;
        private System.Windows.Forms.Label labelCalleeName;
        private System.Windows.Forms.Button buttonDirection;
        private System.Windows.Forms.Label labelDirection;
        private System.Windows.Forms.Button buttonCallGuid;
        private System.Windows.Forms.Label labelCallGuid;
        private System.Windows.Forms.GroupBox groupCurrentUser;
        private System.Windows.Forms.Label lblCurrentUserName;
        private System.Windows.Forms.Label lblCurrentUserNumber;
        private System.Windows.Forms.TextBox txtCurrentUserName;
        private System.Windows.Forms.TextBox txtCurrentUserNumber;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.buttonOk = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.buttonCallGuid = new System.Windows.Forms.Button();
            this.labelCallGuid = new System.Windows.Forms.Label();
            this.buttonCalleeNumber = new System.Windows.Forms.Button();
            this.buttonCalleeName = new System.Windows.Forms.Button();
            this.labelCalleeNumber = new System.Windows.Forms.Label();
            this.labelCalleeName = new System.Windows.Forms.Label();
            this.buttonDirection = new System.Windows.Forms.Button();
            this.labelDirection = new System.Windows.Forms.Label();
            this.labelClearedDurationMinimum = new System.Windows.Forms.Label();
            this.textBoxClearedDurationMinimum = new System.Windows.Forms.TextBox();
            this.buttonDuration = new System.Windows.Forms.Button();
            this.buttonCallId = new System.Windows.Forms.Button();
            this.buttonCallerNumber = new System.Windows.Forms.Button();
            this.buttonCallerName = new System.Windows.Forms.Button();
            this.labelCallerNumber = new System.Windows.Forms.Label();
            this.labelCallId = new System.Windows.Forms.Label();
            this.labelDuration = new System.Windows.Forms.Label();
            this.labelCallerName = new System.Windows.Forms.Label();
            this.labelPlaceholder = new System.Windows.Forms.Label();
            this.checkBoxMissed = new System.Windows.Forms.CheckBox();
            this.checkBoxCleared = new System.Windows.Forms.CheckBox();
            this.checkBoxEstablished = new System.Windows.Forms.CheckBox();
            this.checkBoxOutgoing = new System.Windows.Forms.CheckBox();
            this.checkBoxIncoming = new System.Windows.Forms.CheckBox();
            this.textBoxOnlyExternCalls = new System.Windows.Forms.TextBox();
            this.textBoxMissed = new System.Windows.Forms.TextBox();
            this.labelCallMissed = new System.Windows.Forms.Label();
            this.textBoxCleared = new System.Windows.Forms.TextBox();
            this.textBoxEstablished = new System.Windows.Forms.TextBox();
            this.textBoxOutgoing = new System.Windows.Forms.TextBox();
            this.textBoxIncoming = new System.Windows.Forms.TextBox();
            this.labelCallCleared = new System.Windows.Forms.Label();
            this.labelCallEstablished = new System.Windows.Forms.Label();
            this.labelOutgoingCall = new System.Windows.Forms.Label();
            this.labelIncomingCall = new System.Windows.Forms.Label();
            this.labelSampleNumber = new System.Windows.Forms.Label();
            this.comboBoxNummernformat = new System.Windows.Forms.ComboBox();
            this.labelNumberformat = new System.Windows.Forms.Label();
            this.label18 = new System.Windows.Forms.Label();
            this.label19 = new System.Windows.Forms.Label();
            this.label20 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.labelNumber = new System.Windows.Forms.Label();
            this.labelAreacode = new System.Windows.Forms.Label();
            this.labelCountrycode = new System.Windows.Forms.Label();
            this.labelSample = new System.Windows.Forms.Label();
            this.groupCurrentUser = new System.Windows.Forms.GroupBox();
            this.txtCurrentUserName = new System.Windows.Forms.TextBox();
            this.txtCurrentUserNumber = new System.Windows.Forms.TextBox();
            this.lblCurrentUserName = new System.Windows.Forms.Label();
            this.lblCurrentUserNumber = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupCurrentUser.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonOk
            // 
            this.buttonOk.Location = new System.Drawing.Point(293, 713);
            this.buttonOk.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(88, 27);
            this.buttonOk.TabIndex = 0;
            this.buttonOk.Text = "OK";
            this.buttonOk.UseVisualStyleBackColor = true;
            this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new System.Drawing.Point(406, 713);
            this.buttonCancel.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(88, 27);
            this.buttonCancel.TabIndex = 1;
            this.buttonCancel.Text = "Abbrechen";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.buttonCallGuid);
            this.groupBox1.Controls.Add(this.labelCallGuid);
            this.groupBox1.Controls.Add(this.buttonCalleeNumber);
            this.groupBox1.Controls.Add(this.buttonCalleeName);
            this.groupBox1.Controls.Add(this.labelCalleeNumber);
            this.groupBox1.Controls.Add(this.labelCalleeName);
            this.groupBox1.Controls.Add(this.buttonDirection);
            this.groupBox1.Controls.Add(this.labelDirection);
            this.groupBox1.Controls.Add(this.labelClearedDurationMinimum);
            this.groupBox1.Controls.Add(this.textBoxClearedDurationMinimum);
            this.groupBox1.Controls.Add(this.buttonDuration);
            this.groupBox1.Controls.Add(this.buttonCallId);
            this.groupBox1.Controls.Add(this.buttonCallerNumber);
            this.groupBox1.Controls.Add(this.buttonCallerName);
            this.groupBox1.Controls.Add(this.labelCallerNumber);
            this.groupBox1.Controls.Add(this.labelCallId);
            this.groupBox1.Controls.Add(this.labelDuration);
            this.groupBox1.Controls.Add(this.labelCallerName);
            this.groupBox1.Controls.Add(this.labelPlaceholder);
            this.groupBox1.Controls.Add(this.checkBoxMissed);
            this.groupBox1.Controls.Add(this.checkBoxCleared);
            this.groupBox1.Controls.Add(this.checkBoxEstablished);
            this.groupBox1.Controls.Add(this.checkBoxOutgoing);
            this.groupBox1.Controls.Add(this.checkBoxIncoming);
            this.groupBox1.Controls.Add(this.textBoxOnlyExternCalls);
            this.groupBox1.Controls.Add(this.textBoxMissed);
            this.groupBox1.Controls.Add(this.labelCallMissed);
            this.groupBox1.Controls.Add(this.textBoxCleared);
            this.groupBox1.Controls.Add(this.textBoxEstablished);
            this.groupBox1.Controls.Add(this.textBoxOutgoing);
            this.groupBox1.Controls.Add(this.textBoxIncoming);
            this.groupBox1.Controls.Add(this.labelCallCleared);
            this.groupBox1.Controls.Add(this.labelCallEstablished);
            this.groupBox1.Controls.Add(this.labelOutgoingCall);
            this.groupBox1.Controls.Add(this.labelIncomingCall);
            this.groupBox1.Location = new System.Drawing.Point(29, 13);
            this.groupBox1.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.groupBox1.Size = new System.Drawing.Size(736, 496);
            this.groupBox1.TabIndex = 2;
            this.groupBox1.TabStop = false;
            // 
            // buttonCallGuid
            // 
            this.buttonCallGuid.Location = new System.Drawing.Point(517, 410);
            this.buttonCallGuid.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.buttonCallGuid.Name = "buttonCallGuid";
            this.buttonCallGuid.Size = new System.Drawing.Size(167, 24);
            this.buttonCallGuid.TabIndex = 46;
            this.buttonCallGuid.Text = "%CALL_GUID%";
            this.buttonCallGuid.UseVisualStyleBackColor = true;
            this.buttonCallGuid.Click += new System.EventHandler(this.buttonCallGuid_Click);
            // 
            // labelCallGuid
            // 
            this.labelCallGuid.AutoSize = true;
            this.labelCallGuid.Location = new System.Drawing.Point(159, 412);
            this.labelCallGuid.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelCallGuid.Name = "labelCallGuid";
            this.labelCallGuid.Size = new System.Drawing.Size(256, 15);
            this.labelCallGuid.TabIndex = 45;
            this.labelCallGuid.Text = "_Eindeutige UUID des Gesprächs (Zeichenfolge)";
            // 
            // buttonCalleeNumber
            // 
            this.buttonCalleeNumber.Location = new System.Drawing.Point(517, 356);
            this.buttonCalleeNumber.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.buttonCalleeNumber.Name = "buttonCalleeNumber";
            this.buttonCalleeNumber.Size = new System.Drawing.Size(167, 24);
            this.buttonCalleeNumber.TabIndex = 43;
            this.buttonCalleeNumber.Text = "%CALLEE_NUMBER%";
            this.buttonCalleeNumber.UseVisualStyleBackColor = true;
            this.buttonCalleeNumber.Click += new System.EventHandler(this.buttonCalleeNumber_Click);
            // 
            // buttonCalleeName
            // 
            this.buttonCalleeName.Location = new System.Drawing.Point(517, 330);
            this.buttonCalleeName.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.buttonCalleeName.Name = "buttonCalleeName";
            this.buttonCalleeName.Size = new System.Drawing.Size(167, 24);
            this.buttonCalleeName.TabIndex = 42;
            this.buttonCalleeName.Text = "%CALLEE_NAME%";
            this.buttonCalleeName.UseVisualStyleBackColor = true;
            this.buttonCalleeName.Click += new System.EventHandler(this.buttonCalleeName_Click);
            // 
            // labelCalleeNumber
            // 
            this.labelCalleeNumber.AutoSize = true;
            this.labelCalleeNumber.Location = new System.Drawing.Point(159, 360);
            this.labelCalleeNumber.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelCalleeNumber.Name = "labelCalleeNumber";
            this.labelCalleeNumber.Size = new System.Drawing.Size(236, 15);
            this.labelCalleeNumber.TabIndex = 41;
            this.labelCalleeNumber.Text = "_Nummer des Angerufenen (Zeichenfolge):";
            // 
            // labelCalleeName
            // 
            this.labelCalleeName.AutoSize = true;
            this.labelCalleeName.Location = new System.Drawing.Point(159, 334);
            this.labelCalleeName.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelCalleeName.Name = "labelCalleeName";
            this.labelCalleeName.Size = new System.Drawing.Size(220, 15);
            this.labelCalleeName.TabIndex = 40;
            this.labelCalleeName.Text = "_Name des Angerufenen (Zeichenfolge):";
            // 
            // buttonDirection
            // 
            this.buttonDirection.Location = new System.Drawing.Point(517, 465);
            this.buttonDirection.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.buttonDirection.Name = "buttonDirection";
            this.buttonDirection.Size = new System.Drawing.Size(167, 24);
            this.buttonDirection.TabIndex = 39;
            this.buttonDirection.Text = "%DIRECTION%";
            this.buttonDirection.UseVisualStyleBackColor = true;
            this.buttonDirection.Click += new System.EventHandler(this.buttonDirection_Click);
            // 
            // labelDirection
            // 
            this.labelDirection.AutoSize = true;
            this.labelDirection.Location = new System.Drawing.Point(159, 470);
            this.labelDirection.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelDirection.Name = "labelDirection";
            this.labelDirection.Size = new System.Drawing.Size(114, 15);
            this.labelDirection.TabIndex = 38;
            this.labelDirection.Text = "_Gesprächsrichtung:";
            // 
            // labelClearedDurationMinimum
            // 
            this.labelClearedDurationMinimum.AutoSize = true;
            this.labelClearedDurationMinimum.Location = new System.Drawing.Point(211, 217);
            this.labelClearedDurationMinimum.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelClearedDurationMinimum.Name = "labelClearedDurationMinimum";
            this.labelClearedDurationMinimum.Size = new System.Drawing.Size(204, 15);
            this.labelClearedDurationMinimum.TabIndex = 37;
            this.labelClearedDurationMinimum.Text = "_Sekunden minimale Gesprächsdauer";
            // 
            // textBoxClearedDurationMinimum
            // 
            this.textBoxClearedDurationMinimum.Location = new System.Drawing.Point(162, 213);
            this.textBoxClearedDurationMinimum.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.textBoxClearedDurationMinimum.Name = "textBoxClearedDurationMinimum";
            this.textBoxClearedDurationMinimum.Size = new System.Drawing.Size(41, 23);
            this.textBoxClearedDurationMinimum.TabIndex = 36;
            this.textBoxClearedDurationMinimum.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxClearedDurationMinimum_KeyPress);
            // 
            // buttonDuration
            // 
            this.buttonDuration.Location = new System.Drawing.Point(517, 438);
            this.buttonDuration.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.buttonDuration.Name = "buttonDuration";
            this.buttonDuration.Size = new System.Drawing.Size(167, 24);
            this.buttonDuration.TabIndex = 35;
            this.buttonDuration.Text = "%DURATION%";
            this.buttonDuration.UseVisualStyleBackColor = true;
            this.buttonDuration.Click += new System.EventHandler(this.buttonDuration_Click);
            // 
            // buttonCallId
            // 
            this.buttonCallId.Location = new System.Drawing.Point(517, 383);
            this.buttonCallId.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.buttonCallId.Name = "buttonCallId";
            this.buttonCallId.Size = new System.Drawing.Size(167, 24);
            this.buttonCallId.TabIndex = 33;
            this.buttonCallId.Text = "%CALL_ID%";
            this.buttonCallId.UseVisualStyleBackColor = true;
            this.buttonCallId.Click += new System.EventHandler(this.buttonCallId_Click);
            // 
            // buttonCallerNumber
            // 
            this.buttonCallerNumber.Location = new System.Drawing.Point(517, 304);
            this.buttonCallerNumber.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.buttonCallerNumber.Name = "buttonCallerNumber";
            this.buttonCallerNumber.Size = new System.Drawing.Size(167, 24);
            this.buttonCallerNumber.TabIndex = 32;
            this.buttonCallerNumber.Text = "%CALLER_NUMBER%";
            this.buttonCallerNumber.UseVisualStyleBackColor = true;
            this.buttonCallerNumber.Click += new System.EventHandler(this.buttonCallerNumber_Click);
            // 
            // buttonCallerName
            // 
            this.buttonCallerName.Location = new System.Drawing.Point(517, 278);
            this.buttonCallerName.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.buttonCallerName.Name = "buttonCallerName";
            this.buttonCallerName.Size = new System.Drawing.Size(167, 24);
            this.buttonCallerName.TabIndex = 31;
            this.buttonCallerName.Text = "%CALLER_NAME%";
            this.buttonCallerName.UseVisualStyleBackColor = true;
            this.buttonCallerName.Click += new System.EventHandler(this.buttonCallerName_Click);
            // 
            // labelCallerNumber
            // 
            this.labelCallerNumber.AutoSize = true;
            this.labelCallerNumber.Location = new System.Drawing.Point(159, 308);
            this.labelCallerNumber.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelCallerNumber.Name = "labelCallerNumber";
            this.labelCallerNumber.Size = new System.Drawing.Size(212, 15);
            this.labelCallerNumber.TabIndex = 26;
            this.labelCallerNumber.Text = "_Nummer des Anrufers (Zeichenfolge):";
            // 
            // labelCallId
            // 
            this.labelCallId.AutoSize = true;
            this.labelCallId.Location = new System.Drawing.Point(159, 388);
            this.labelCallId.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelCallId.Name = "labelCallId";
            this.labelCallId.Size = new System.Drawing.Size(326, 15);
            this.labelCallId.TabIndex = 25;
            this.labelCallId.Text = "_Fortlaufende Gesprächs-ID seit Programmstart (numerisch):";
            // 
            // labelDuration
            // 
            this.labelDuration.AutoSize = true;
            this.labelDuration.Location = new System.Drawing.Point(159, 443);
            this.labelDuration.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelDuration.Name = "labelDuration";
            this.labelDuration.Size = new System.Drawing.Size(259, 15);
            this.labelDuration.TabIndex = 23;
            this.labelDuration.Text = "_Dauer des Gesprächs in Sekunden (numerisch):";
            // 
            // labelCallerName
            // 
            this.labelCallerName.AutoSize = true;
            this.labelCallerName.Location = new System.Drawing.Point(159, 282);
            this.labelCallerName.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelCallerName.Name = "labelCallerName";
            this.labelCallerName.Size = new System.Drawing.Size(196, 15);
            this.labelCallerName.TabIndex = 21;
            this.labelCallerName.Text = "_Name des Anrufers (Zeichenfolge):";
            // 
            // labelPlaceholder
            // 
            this.labelPlaceholder.AutoSize = true;
            this.labelPlaceholder.Location = new System.Drawing.Point(159, 257);
            this.labelPlaceholder.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelPlaceholder.Name = "labelPlaceholder";
            this.labelPlaceholder.Size = new System.Drawing.Size(70, 15);
            this.labelPlaceholder.TabIndex = 20;
            this.labelPlaceholder.Text = "_Platzhalter:";
            // 
            // checkBoxMissed
            // 
            this.checkBoxMissed.AutoSize = true;
            this.checkBoxMissed.Location = new System.Drawing.Point(646, 163);
            this.checkBoxMissed.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.checkBoxMissed.Name = "checkBoxMissed";
            this.checkBoxMissed.Size = new System.Drawing.Size(15, 14);
            this.checkBoxMissed.TabIndex = 16;
            this.checkBoxMissed.UseVisualStyleBackColor = true;
            // 
            // checkBoxCleared
            // 
            this.checkBoxCleared.AutoSize = true;
            this.checkBoxCleared.Location = new System.Drawing.Point(646, 191);
            this.checkBoxCleared.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.checkBoxCleared.Name = "checkBoxCleared";
            this.checkBoxCleared.Size = new System.Drawing.Size(15, 14);
            this.checkBoxCleared.TabIndex = 15;
            this.checkBoxCleared.UseVisualStyleBackColor = true;
            // 
            // checkBoxEstablished
            // 
            this.checkBoxEstablished.AutoSize = true;
            this.checkBoxEstablished.Location = new System.Drawing.Point(646, 132);
            this.checkBoxEstablished.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.checkBoxEstablished.Name = "checkBoxEstablished";
            this.checkBoxEstablished.Size = new System.Drawing.Size(15, 14);
            this.checkBoxEstablished.TabIndex = 14;
            this.checkBoxEstablished.UseVisualStyleBackColor = true;
            // 
            // checkBoxOutgoing
            // 
            this.checkBoxOutgoing.AutoSize = true;
            this.checkBoxOutgoing.Location = new System.Drawing.Point(646, 102);
            this.checkBoxOutgoing.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.checkBoxOutgoing.Name = "checkBoxOutgoing";
            this.checkBoxOutgoing.Size = new System.Drawing.Size(15, 14);
            this.checkBoxOutgoing.TabIndex = 13;
            this.checkBoxOutgoing.UseVisualStyleBackColor = true;
            // 
            // checkBoxIncoming
            // 
            this.checkBoxIncoming.AutoSize = true;
            this.checkBoxIncoming.Location = new System.Drawing.Point(646, 70);
            this.checkBoxIncoming.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.checkBoxIncoming.Name = "checkBoxIncoming";
            this.checkBoxIncoming.Size = new System.Drawing.Size(15, 14);
            this.checkBoxIncoming.TabIndex = 12;
            this.checkBoxIncoming.UseVisualStyleBackColor = true;
            // 
            // textBoxOnlyExternCalls
            // 
            this.textBoxOnlyExternCalls.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBoxOnlyExternCalls.Location = new System.Drawing.Point(621, 20);
            this.textBoxOnlyExternCalls.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.textBoxOnlyExternCalls.Multiline = true;
            this.textBoxOnlyExternCalls.Name = "textBoxOnlyExternCalls";
            this.textBoxOnlyExternCalls.ReadOnly = true;
            this.textBoxOnlyExternCalls.Size = new System.Drawing.Size(77, 43);
            this.textBoxOnlyExternCalls.TabIndex = 11;
            this.textBoxOnlyExternCalls.Tag = "";
            this.textBoxOnlyExternCalls.Text = "_Nur externe Gespräche";
            // 
            // textBoxMissed
            // 
            this.textBoxMissed.Location = new System.Drawing.Point(162, 156);
            this.textBoxMissed.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.textBoxMissed.Name = "textBoxMissed";
            this.textBoxMissed.Size = new System.Drawing.Size(462, 23);
            this.textBoxMissed.TabIndex = 9;
            this.textBoxMissed.Enter += new System.EventHandler(this.textBoxMissed_Enter);
            // 
            // labelCallMissed
            // 
            this.labelCallMissed.AutoSize = true;
            this.labelCallMissed.Location = new System.Drawing.Point(14, 159);
            this.labelCallMissed.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelCallMissed.Name = "labelCallMissed";
            this.labelCallMissed.Size = new System.Drawing.Size(98, 15);
            this.labelCallMissed.TabIndex = 8;
            this.labelCallMissed.Text = "_Verpasster Anruf";
            // 
            // textBoxCleared
            // 
            this.textBoxCleared.Location = new System.Drawing.Point(162, 185);
            this.textBoxCleared.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.textBoxCleared.Name = "textBoxCleared";
            this.textBoxCleared.Size = new System.Drawing.Size(462, 23);
            this.textBoxCleared.TabIndex = 7;
            this.textBoxCleared.Enter += new System.EventHandler(this.textBoxCleared_Enter);
            // 
            // textBoxEstablished
            // 
            this.textBoxEstablished.Location = new System.Drawing.Point(162, 125);
            this.textBoxEstablished.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.textBoxEstablished.Name = "textBoxEstablished";
            this.textBoxEstablished.Size = new System.Drawing.Size(462, 23);
            this.textBoxEstablished.TabIndex = 6;
            this.textBoxEstablished.Enter += new System.EventHandler(this.textBoxEstablished_Enter);
            // 
            // textBoxOutgoing
            // 
            this.textBoxOutgoing.Location = new System.Drawing.Point(162, 95);
            this.textBoxOutgoing.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.textBoxOutgoing.Name = "textBoxOutgoing";
            this.textBoxOutgoing.Size = new System.Drawing.Size(462, 23);
            this.textBoxOutgoing.TabIndex = 5;
            this.textBoxOutgoing.Enter += new System.EventHandler(this.textBoxOutgoing_Enter);
            // 
            // textBoxIncoming
            // 
            this.textBoxIncoming.Location = new System.Drawing.Point(162, 63);
            this.textBoxIncoming.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.textBoxIncoming.Name = "textBoxIncoming";
            this.textBoxIncoming.Size = new System.Drawing.Size(462, 23);
            this.textBoxIncoming.TabIndex = 4;
            this.textBoxIncoming.Enter += new System.EventHandler(this.textBoxIncoming_Enter);
            // 
            // labelCallCleared
            // 
            this.labelCallCleared.AutoSize = true;
            this.labelCallCleared.Location = new System.Drawing.Point(14, 188);
            this.labelCallCleared.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelCallCleared.Name = "labelCallCleared";
            this.labelCallCleared.Size = new System.Drawing.Size(107, 15);
            this.labelCallCleared.TabIndex = 3;
            this.labelCallCleared.Text = "_Gespräch beendet";
            // 
            // labelCallEstablished
            // 
            this.labelCallEstablished.AutoSize = true;
            this.labelCallEstablished.Location = new System.Drawing.Point(14, 128);
            this.labelCallEstablished.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelCallEstablished.Name = "labelCallEstablished";
            this.labelCallEstablished.Size = new System.Drawing.Size(121, 15);
            this.labelCallEstablished.TabIndex = 2;
            this.labelCallEstablished.Text = "_Gespräch verbunden";
            // 
            // labelOutgoingCall
            // 
            this.labelOutgoingCall.AutoSize = true;
            this.labelOutgoingCall.Location = new System.Drawing.Point(14, 98);
            this.labelOutgoingCall.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelOutgoingCall.Name = "labelOutgoingCall";
            this.labelOutgoingCall.Size = new System.Drawing.Size(115, 15);
            this.labelOutgoingCall.TabIndex = 1;
            this.labelOutgoingCall.Text = "_Ausgehender Anruf";
            // 
            // labelIncomingCall
            // 
            this.labelIncomingCall.AutoSize = true;
            this.labelIncomingCall.Location = new System.Drawing.Point(14, 67);
            this.labelIncomingCall.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelIncomingCall.Name = "labelIncomingCall";
            this.labelIncomingCall.Size = new System.Drawing.Size(111, 15);
            this.labelIncomingCall.TabIndex = 0;
            this.labelIncomingCall.Text = "_Eingehender Anruf";
            // 
            // labelSampleNumber
            // 
            this.labelSampleNumber.AutoSize = true;
            this.labelSampleNumber.Location = new System.Drawing.Point(401, 25);
            this.labelSampleNumber.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelSampleNumber.Name = "labelSampleNumber";
            this.labelSampleNumber.Size = new System.Drawing.Size(93, 15);
            this.labelSampleNumber.TabIndex = 19;
            this.labelSampleNumber.Text = "Beispielnummer";
            // 
            // comboBoxNummernformat
            // 
            this.comboBoxNummernformat.FormattingEnabled = true;
            this.comboBoxNummernformat.Location = new System.Drawing.Point(162, 22);
            this.comboBoxNummernformat.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.comboBoxNummernformat.Name = "comboBoxNummernformat";
            this.comboBoxNummernformat.Size = new System.Drawing.Size(159, 23);
            this.comboBoxNummernformat.TabIndex = 18;
            this.comboBoxNummernformat.TextChanged += new System.EventHandler(this.comboBoxNummernformat_TextChanged);
            // 
            // labelNumberformat
            // 
            this.labelNumberformat.AutoSize = true;
            this.labelNumberformat.Location = new System.Drawing.Point(14, 25);
            this.labelNumberformat.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelNumberformat.Name = "labelNumberformat";
            this.labelNumberformat.Size = new System.Drawing.Size(103, 15);
            this.labelNumberformat.TabIndex = 17;
            this.labelNumberformat.Text = "_Nummernformat";
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.Location = new System.Drawing.Point(162, 57);
            this.label18.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(26, 15);
            this.label18.TabIndex = 31;
            this.label18.Text = "C =";
            // 
            // label19
            // 
            this.label19.AutoSize = true;
            this.label19.Location = new System.Drawing.Point(162, 74);
            this.label19.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(26, 15);
            this.label19.TabIndex = 32;
            this.label19.Text = "A =";
            // 
            // label20
            // 
            this.label20.AutoSize = true;
            this.label20.Location = new System.Drawing.Point(162, 91);
            this.label20.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label20.Name = "label20";
            this.label20.Size = new System.Drawing.Size(27, 15);
            this.label20.TabIndex = 33;
            this.label20.Text = "N =";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.labelNumber);
            this.groupBox2.Controls.Add(this.labelAreacode);
            this.groupBox2.Controls.Add(this.labelCountrycode);
            this.groupBox2.Controls.Add(this.labelSample);
            this.groupBox2.Controls.Add(this.label20);
            this.groupBox2.Controls.Add(this.comboBoxNummernformat);
            this.groupBox2.Controls.Add(this.label19);
            this.groupBox2.Controls.Add(this.labelNumberformat);
            this.groupBox2.Controls.Add(this.label18);
            this.groupBox2.Controls.Add(this.labelSampleNumber);
            this.groupBox2.Location = new System.Drawing.Point(29, 511);
            this.groupBox2.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Padding = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.groupBox2.Size = new System.Drawing.Size(736, 120);
            this.groupBox2.TabIndex = 3;
            this.groupBox2.TabStop = false;
            // 
            // labelNumber
            // 
            this.labelNumber.AutoSize = true;
            this.labelNumber.Location = new System.Drawing.Point(189, 91);
            this.labelNumber.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelNumber.Name = "labelNumber";
            this.labelNumber.Size = new System.Drawing.Size(60, 15);
            this.labelNumber.TabIndex = 40;
            this.labelNumber.Text = "_Nummer";
            // 
            // labelAreacode
            // 
            this.labelAreacode.AutoSize = true;
            this.labelAreacode.Location = new System.Drawing.Point(189, 74);
            this.labelAreacode.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelAreacode.Name = "labelAreacode";
            this.labelAreacode.Size = new System.Drawing.Size(115, 15);
            this.labelAreacode.TabIndex = 39;
            this.labelAreacode.Text = "_Areacode (Vorwahl)";
            // 
            // labelCountrycode
            // 
            this.labelCountrycode.AutoSize = true;
            this.labelCountrycode.Location = new System.Drawing.Point(189, 57);
            this.labelCountrycode.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelCountrycode.Name = "labelCountrycode";
            this.labelCountrycode.Size = new System.Drawing.Size(175, 15);
            this.labelCountrycode.TabIndex = 38;
            this.labelCountrycode.Text = "_Countrycode (Länderkennung)";
            // 
            // labelSample
            // 
            this.labelSample.AutoSize = true;
            this.labelSample.Location = new System.Drawing.Point(342, 25);
            this.labelSample.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelSample.Name = "labelSample";
            this.labelSample.Size = new System.Drawing.Size(55, 15);
            this.labelSample.TabIndex = 34;
            this.labelSample.Text = "_Beispiel:";
            // 
            // groupCurrentUser
            // 
            this.groupCurrentUser.Controls.Add(this.txtCurrentUserName);
            this.groupCurrentUser.Controls.Add(this.txtCurrentUserNumber);
            this.groupCurrentUser.Controls.Add(this.lblCurrentUserName);
            this.groupCurrentUser.Controls.Add(this.lblCurrentUserNumber);
            this.groupCurrentUser.Location = new System.Drawing.Point(29, 637);
            this.groupCurrentUser.Name = "groupCurrentUser";
            this.groupCurrentUser.Size = new System.Drawing.Size(736, 63);
            this.groupCurrentUser.TabIndex = 4;
            this.groupCurrentUser.TabStop = false;
            this.groupCurrentUser.Text = "_Eigener Anschluss";
            // 
            // txtCurrentUserName
            // 
            this.txtCurrentUserName.Location = new System.Drawing.Point(424, 26);
            this.txtCurrentUserName.Name = "txtCurrentUserName";
            this.txtCurrentUserName.Size = new System.Drawing.Size(162, 23);
            this.txtCurrentUserName.TabIndex = 3;
            // 
            // txtCurrentUserNumber
            // 
            this.txtCurrentUserNumber.Location = new System.Drawing.Point(139, 26);
            this.txtCurrentUserNumber.Name = "txtCurrentUserNumber";
            this.txtCurrentUserNumber.Size = new System.Drawing.Size(162, 23);
            this.txtCurrentUserNumber.TabIndex = 2;
            // 
            // lblCurrentUserName
            // 
            this.lblCurrentUserName.AutoSize = true;
            this.lblCurrentUserName.Location = new System.Drawing.Point(320, 29);
            this.lblCurrentUserName.Name = "lblCurrentUserName";
            this.lblCurrentUserName.Size = new System.Drawing.Size(44, 15);
            this.lblCurrentUserName.TabIndex = 1;
            this.lblCurrentUserName.Text = "_Name";
            // 
            // lblCurrentUserNumber
            // 
            this.lblCurrentUserNumber.AutoSize = true;
            this.lblCurrentUserNumber.Location = new System.Drawing.Point(15, 29);
            this.lblCurrentUserNumber.Name = "lblCurrentUserNumber";
            this.lblCurrentUserNumber.Size = new System.Drawing.Size(60, 15);
            this.lblCurrentUserNumber.TabIndex = 0;
            this.lblCurrentUserNumber.Text = "_Nummer";
            // 
            // OptionsDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(786, 751);
            this.Controls.Add(this.groupCurrentUser);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOk);
            this.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OptionsDlg";
            this.ShowInTaskbar = false;
            this.Text = "Einstellungen";
            this.Load += new System.EventHandler(this.OptionsDlg_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupCurrentUser.ResumeLayout(false);
            this.groupCurrentUser.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
