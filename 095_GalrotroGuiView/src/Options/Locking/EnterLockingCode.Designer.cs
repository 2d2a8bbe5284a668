namespace Galrotro.Gui.View.Options.Locking
{
    partial class EnterLockingCode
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
            this.lblPleaseConfirm = new System.Windows.Forms.Label();
            this.lblConfirmCode = new System.Windows.Forms.Label();
            this.txtConfirmCode = new System.Windows.Forms.TextBox();
            this.chkDisplayCode = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnOK.Location = new System.Drawing.Point(197, 120);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "???";
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnCancel.Location = new System.Drawing.Point(291, 120);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "???";
            // 
            // lblPleaseConfirm
            // 
            this.lblPleaseConfirm.BackColor = System.Drawing.Color.Transparent;
            this.lblPleaseConfirm.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPleaseConfirm.Location = new System.Drawing.Point(24, 24);
            this.lblPleaseConfirm.Name = "lblPleaseConfirm";
            this.lblPleaseConfirm.Size = new System.Drawing.Size(28, 13);
            this.lblPleaseConfirm.TabIndex = 2;
            this.lblPleaseConfirm.Text = "???";
            // 
            // lblConfirmCode
            // 
            this.lblConfirmCode.BackColor = System.Drawing.Color.Transparent;
            this.lblConfirmCode.Location = new System.Drawing.Point(24, 59);
            this.lblConfirmCode.Name = "lblConfirmCode";
            this.lblConfirmCode.Size = new System.Drawing.Size(25, 13);
            this.lblConfirmCode.TabIndex = 3;
            this.lblConfirmCode.Text = "???";
            // 
            // txtConfirmCode
            // 
            this.txtConfirmCode.Location = new System.Drawing.Point(231, 51);
            this.txtConfirmCode.MaxLength = 8;
            this.txtConfirmCode.Name = "txtConfirmCode";
            this.txtConfirmCode.Size = new System.Drawing.Size(140, 21);
            this.txtConfirmCode.TabIndex = 0;
            this.txtConfirmCode.UseSystemPasswordChar = true;
            // 
            // chkDisplayCode
            // 
            this.chkDisplayCode.AutoSize = true;
            this.chkDisplayCode.BackColor = System.Drawing.Color.Transparent;
            this.chkDisplayCode.Location = new System.Drawing.Point(231, 88);
            this.chkDisplayCode.Name = "chkDisplayCode";
            this.chkDisplayCode.Size = new System.Drawing.Size(44, 17);
            this.chkDisplayCode.TabIndex = 10;
            this.chkDisplayCode.Text = "???";
            this.chkDisplayCode.UseVisualStyleBackColor = true;
            // 
            // EnterLockingCode
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(394, 162);
            this.Controls.Add(this.chkDisplayCode);
            this.Controls.Add(this.txtConfirmCode);
            this.Controls.Add(this.lblConfirmCode);
            this.Controls.Add(this.lblPleaseConfirm);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EnterLockingCode";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Controls.SetChildIndex(this.lblPleaseConfirm, 0);
            this.Controls.SetChildIndex(this.lblConfirmCode, 0);
            this.Controls.SetChildIndex(this.txtConfirmCode, 0);
            this.Controls.SetChildIndex(this.btnOK, 0);
            this.Controls.SetChildIndex(this.btnCancel, 0);
            this.Controls.SetChildIndex(this.chkDisplayCode, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label lblPleaseConfirm;
        private System.Windows.Forms.Label lblConfirmCode;
        private System.Windows.Forms.TextBox txtConfirmCode;
        private System.Windows.Forms.CheckBox chkDisplayCode;
    }
}
