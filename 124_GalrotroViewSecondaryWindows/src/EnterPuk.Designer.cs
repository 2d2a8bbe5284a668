using System;
using System.Windows.Forms;
using System.Drawing;
using Galrotro.Core.Contracts;
using Galrotro.Resources;
using Galrotro.CommonDialogs;

namespace Galrotro.View.SecondaryWindows
{
    partial class EnterPuk : DialogFormBase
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
            this.lblInfo = new System.Windows.Forms.Label();
            this.txtPUK = new System.Windows.Forms.TextBox();
            this.checkShowCode = new System.Windows.Forms.CheckBox();
            this.remainingAttempts = new RemainingAttempsControl();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnOK.Location = new System.Drawing.Point(202, 127);
            this.btnOK.Text = "???";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnCancel.Location = new System.Drawing.Point(295, 127);
            this.btnCancel.Text = "???";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            //            
            // lblInfo
            //            
            this.lblInfo.AutoSize = true;
            this.lblInfo.BackColor = System.Drawing.Color.Transparent;
            this.lblInfo.Location = new System.Drawing.Point(23, 23);
            this.lblInfo.MaximumSize = new System.Drawing.Size(312, 0);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new System.Drawing.Size(25, 13);
            this.lblInfo.TabIndex = 3;
            this.lblInfo.Text = "???";
            // 
            // txtPUK
            // 
            this.txtPUK.Location = new System.Drawing.Point(23, 55);
            this.txtPUK.MaxLength = 8;
            this.txtPUK.Name = "txtPUK";
            this.txtPUK.PasswordChar = '?';
            this.txtPUK.Size = new System.Drawing.Size(100, 21);
            this.txtPUK.TabIndex = 4;
            this.txtPUK.UseSystemPasswordChar = true;
            this.txtPUK.TextChanged += new System.EventHandler(this.txtPUK_TextChanged);
            this.txtPUK.KeyPress += new KeyPressEventHandler(txtPUK_KeyPress);
            // 
            // checkShowCode
            // 
            this.checkShowCode.AutoSize = true;
            this.checkShowCode.BackColor = System.Drawing.Color.Transparent;
            this.checkShowCode.Location = new System.Drawing.Point(23, 90);
            this.checkShowCode.Name = "checkShowCode";
            this.checkShowCode.Size = new System.Drawing.Size(15, 14);
            this.checkShowCode.TabIndex = 9;
            this.checkShowCode.UseVisualStyleBackColor = false;
            this.checkShowCode.CheckedChanged += new System.EventHandler(this.checkShowCode_CheckedChanged);
            // 
            // remainingAttempts
            // 
            this.remainingAttempts.AutoSize = true;
            this.remainingAttempts.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.remainingAttempts.BackColor = System.Drawing.Color.Transparent;
            this.remainingAttempts.Location = new System.Drawing.Point(31, 23);
            this.remainingAttempts.Name = "remainingAttempts";
            this.remainingAttempts.Size = new System.Drawing.Size(312, 148);
            this.remainingAttempts.TabIndex = 3;
            this.remainingAttempts.Visible = false;
            // 
            // frmEnterPUK
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(394, 168);
            this.Controls.Add(this.lblInfo);
            this.Controls.Add(this.remainingAttempts);
            this.Controls.Add(this.txtPUK);
            this.Controls.Add(this.checkShowCode);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmEnterPUK";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.TopMost = true;
            this.Controls.SetChildIndex(this.checkShowCode, 0);
            this.Controls.SetChildIndex(this.txtPUK, 0);
            this.Controls.SetChildIndex(this.remainingAttempts, 0);
            this.Controls.SetChildIndex(this.lblInfo, 0);
            this.Controls.SetChildIndex(this.btnOK, 0);
            this.Controls.SetChildIndex(this.btnCancel, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label lblInfo;
        private System.Windows.Forms.TextBox txtPUK;
        private System.Windows.Forms.CheckBox checkShowCode;
        private RemainingAttempsControl remainingAttempts;
    }
}
