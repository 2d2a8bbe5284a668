namespace Galrotro.Gui.View.Options.Locking
{
    partial class frmChangeLockingCode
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
            this.txtNewCode = new System.Windows.Forms.TextBox();
            this.txtLockingCode = new System.Windows.Forms.TextBox();
            this.lblNewCode = new System.Windows.Forms.Label();
            this.lblOldCode = new System.Windows.Forms.Label();
            this.lblPleaseSelect = new System.Windows.Forms.Label();
            this.txtConfirmCode = new System.Windows.Forms.TextBox();
            this.lblConfirm = new System.Windows.Forms.Label();
            this.chkDisplayCode = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnOK.Location = new System.Drawing.Point(195, 191);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(82, 23);
            this.btnOK.TabIndex = 7;
            this.btnOK.Text = "???";
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnCancel.Location = new System.Drawing.Point(289, 191);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(82, 23);
            this.btnCancel.TabIndex = 8;
            this.btnCancel.Text = "???";
            // 
            // txtNewCode
            // 
            this.txtNewCode.Location = new System.Drawing.Point(231, 84);
            this.txtNewCode.MaxLength = 8;
            this.txtNewCode.Name = "txtNewCode";
            this.txtNewCode.Size = new System.Drawing.Size(179, 21);
            this.txtNewCode.TabIndex = 4;
            this.txtNewCode.UseSystemPasswordChar = true;
            // 
            // txtLockingCode
            // 
            this.txtLockingCode.Location = new System.Drawing.Point(231, 51);
            this.txtLockingCode.MaxLength = 8;
            this.txtLockingCode.Name = "txtLockingCode";
            this.txtLockingCode.Size = new System.Drawing.Size(179, 24);
            this.txtLockingCode.TabIndex = 2;
            this.txtLockingCode.UseSystemPasswordChar = true;
            // 
            // lblNewCode
            // 
            this.lblNewCode.BackColor = System.Drawing.Color.Transparent;
            this.lblNewCode.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblNewCode.Location = new System.Drawing.Point(24, 92);
            this.lblNewCode.Name = "lblNewCode";
            this.lblNewCode.Size = new System.Drawing.Size(25, 13);
            this.lblNewCode.TabIndex = 3;
            this.lblNewCode.Text = "???";
            // 
            // lblOldCode
            // 
            this.lblOldCode.BackColor = System.Drawing.Color.Transparent;
            this.lblOldCode.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblOldCode.Location = new System.Drawing.Point(24, 59);
            this.lblOldCode.Name = "lblOldCode";
            this.lblOldCode.Size = new System.Drawing.Size(25, 13);
            this.lblOldCode.TabIndex = 1;
            this.lblOldCode.Text = "???";
            // 
            // lblPleaseSelect
            // 
            this.lblPleaseSelect.BackColor = System.Drawing.Color.Transparent;
            this.lblPleaseSelect.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold);
            this.lblPleaseSelect.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblPleaseSelect.Location = new System.Drawing.Point(24, 24);
            this.lblPleaseSelect.Name = "lblPleaseSelect";
            this.lblPleaseSelect.Size = new System.Drawing.Size(28, 13);
            this.lblPleaseSelect.TabIndex = 0;
            this.lblPleaseSelect.Text = "???";
            // 
            // txtConfirmCode
            // 
            this.txtConfirmCode.Location = new System.Drawing.Point(231, 117);
            this.txtConfirmCode.MaxLength = 8;
            this.txtConfirmCode.Name = "txtConfirmCode";
            this.txtConfirmCode.Size = new System.Drawing.Size(179, 24);
            this.txtConfirmCode.TabIndex = 6;
            this.txtConfirmCode.UseSystemPasswordChar = true;
            // 
            // lblConfirm
            // 
            this.lblConfirm.BackColor = System.Drawing.Color.Transparent;
            this.lblConfirm.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblConfirm.Location = new System.Drawing.Point(24, 125);
            this.lblConfirm.Name = "lblConfirm";
            this.lblConfirm.Size = new System.Drawing.Size(25, 13);
            this.lblConfirm.TabIndex = 5;
            this.lblConfirm.Text = "???";
            // 
            // chkDisplayCode
            // 
            this.chkDisplayCode.BackColor = System.Drawing.Color.Transparent;
            this.chkDisplayCode.AutoSize = true;
            this.chkDisplayCode.Location = new System.Drawing.Point(231, 159);
            this.chkDisplayCode.Name = "chkDisplayCode";
            this.chkDisplayCode.Size = new System.Drawing.Size(44, 17);
            this.chkDisplayCode.TabIndex = 9;
            this.chkDisplayCode.Text = "???";
            this.chkDisplayCode.UseVisualStyleBackColor = true;
            // 
            // frmChangeLockingCode
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(394, 244);
            this.Controls.Add(this.chkDisplayCode);
            this.Controls.Add(this.txtConfirmCode);
            this.Controls.Add(this.lblConfirm);
            this.Controls.Add(this.txtNewCode);
            this.Controls.Add(this.txtLockingCode);
            this.Controls.Add(this.lblNewCode);
            this.Controls.Add(this.lblOldCode);
            this.Controls.Add(this.lblPleaseSelect);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Font = new System.Drawing.Font("Verdana", 8.25F);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmChangeLockingCode";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "???";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.TextBox txtNewCode;
        private System.Windows.Forms.TextBox txtLockingCode;
        private System.Windows.Forms.Label lblNewCode;
        private System.Windows.Forms.Label lblOldCode;
        private System.Windows.Forms.Label lblPleaseSelect;
        private System.Windows.Forms.TextBox txtConfirmCode;
        private System.Windows.Forms.Label lblConfirm;
        private System.Windows.Forms.CheckBox chkDisplayCode;
    }
}
