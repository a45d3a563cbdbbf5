using System;
using System.Drawing;
using System.Windows.Forms;

namespace FenviVex
{
    public class TfAboutDlg : System.Windows.Forms.Form
    {
        System.ComponentModel.IContainer components = null;
        Label labelVersion;
        Label labelVersionNumber;
        Label label2;
        public Label labelCompany;

        public TfAboutDlg()
        {
            InitializeComponent();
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
            this.labelVersion = new System.Windows.Forms.Label();
            this.labelVersionNumber = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.labelCompany = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // labelVersion
            // 
            this.labelVersion.AutoSize = true;
            this.labelVersion.Location = new System.Drawing.Point(23, 32);
            this.labelVersion.Name = "labelVersion";
            this.labelVersion.Size = new System.Drawing.Size(45, 13);
            this.labelVersion.TabIndex = 0;
            this.labelVersion.Text = "Version:";
            // 
            // labelVersionNumber
            // 
            this.labelVersionNumber.Location = new System.Drawing.Point(80, 32);
            this.labelVersionNumber.Name = "labelVersionNumber";
            this.labelVersionNumber.Size = new System.Drawing.Size(161, 15);
            this.labelVersionNumber.TabIndex = 1;
            this.labelVersionNumber.Text = "5.0.0";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(23, 68);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(94, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Copyright (C) 2023";
            // 
            // labelCompany
            // 
            this.labelCompany.AutoSize = true;
            this.labelCompany.Location = new System.Drawing.Point(122, 68);
            this.labelCompany.Name = "labelCompany";
            this.labelCompany.Size = new System.Drawing.Size(95, 13);
            this.labelCompany.TabIndex = 3;
            this.labelCompany.Text = "_QuaroLin GmbH";
            // 
            // TfAboutDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(317, 119);
            this.Controls.Add(this.labelCompany);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.labelVersionNumber);
            this.Controls.Add(this.labelVersion);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TfAboutDlg";
            this.ShowInTaskbar = false;
            this.Text = "_FenviVex Outlook-Addin";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
