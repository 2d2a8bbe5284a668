namespace Galrotro.Gui.View.Options.Locking
{
    partial class SetLockingCode
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
            this.lblPleaseConfirm = new System.Windows.Forms.Label();
            this.lblConfirmCode = new System.Windows.Forms.Label();
            this.lblLockingCode = new System.Windows.Forms.Label();
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.chkDisplayCode = new System.Windows.Forms.CheckBox();
            this.txtLockingCode = new System.Windows.Forms.TextBox();
            this.txtConfirmCode = new System.Windows.Forms.TextBox();
            this.tableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnOK.Location = new System.Drawing.Point(197, 152);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "???";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnCancel.Location = new System.Drawing.Point(291, 152);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "???";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // lblPleaseConfirm
            // 
            this.lblPleaseConfirm.AutoSize = true;
            this.lblPleaseConfirm.BackColor = System.Drawing.Color.Transparent;
            this.tableLayoutPanel.SetColumnSpan(this.lblPleaseConfirm, 2);
            this.lblPleaseConfirm.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPleaseConfirm.Location = new System.Drawing.Point(3, 0);
            this.lblPleaseConfirm.Margin = new System.Windows.Forms.Padding(3, 0, 3, 10);
            this.lblPleaseConfirm.MaximumSize = new System.Drawing.Size(340, 0);
            this.lblPleaseConfirm.Name = "lblPleaseConfirm";
            this.lblPleaseConfirm.Size = new System.Drawing.Size(28, 13);
            this.lblPleaseConfirm.TabIndex = 2;
            this.lblPleaseConfirm.Text = "???";
            // 
            // lblConfirmCode
            // 
            this.lblConfirmCode.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblConfirmCode.BackColor = System.Drawing.Color.Transparent;
            this.lblConfirmCode.Location = new System.Drawing.Point(3, 64);
            this.lblConfirmCode.Margin = new System.Windows.Forms.Padding(3, 3, 3, 10);
            this.lblConfirmCode.Name = "lblConfirmCode";
            this.lblConfirmCode.Size = new System.Drawing.Size(25, 13);
            this.lblConfirmCode.TabIndex = 4;
            this.lblConfirmCode.Text = "???";
            // 
            // lblLockingCode
            // 
            this.lblLockingCode.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblLockingCode.BackColor = System.Drawing.Color.Transparent;
            this.lblLockingCode.Location = new System.Drawing.Point(3, 30);
            this.lblLockingCode.Margin = new System.Windows.Forms.Padding(3, 3, 3, 10);
            this.lblLockingCode.Name = "lblLockingCode";
            this.lblLockingCode.Size = new System.Drawing.Size(25, 13);
            this.lblLockingCode.TabIndex = 3;
            this.lblLockingCode.Text = "???";
            // 
            // tableLayoutPanel
            // 
            this.tableLayoutPanel.AutoSize = true;
            this.tableLayoutPanel.BackColor = System.Drawing.Color.Transparent;
            this.tableLayoutPanel.ColumnCount = 2;
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel.Controls.Add(this.lblPleaseConfirm, 0, 0);
            this.tableLayoutPanel.Controls.Add(this.chkDisplayCode, 1, 3);
            this.tableLayoutPanel.Controls.Add(this.txtLockingCode, 1, 1);
            this.tableLayoutPanel.Controls.Add(this.lblLockingCode, 0, 1);
            this.tableLayoutPanel.Controls.Add(this.lblConfirmCode, 0, 2);
            this.tableLayoutPanel.Controls.Add(this.txtConfirmCode, 1, 2);
            this.tableLayoutPanel.Location = new System.Drawing.Point(24, 24);
            this.tableLayoutPanel.MaximumSize = new System.Drawing.Size(349, 0);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.RowCount = 4;
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.Size = new System.Drawing.Size(349, 114);
            this.tableLayoutPanel.TabIndex = 11;
            // 
            // chkDisplayCode
            // 
            this.chkDisplayCode.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.chkDisplayCode.AutoSize = true;
            this.chkDisplayCode.BackColor = System.Drawing.Color.Transparent;
            this.chkDisplayCode.Location = new System.Drawing.Point(302, 94);
            this.chkDisplayCode.Name = "chkDisplayCode";
            this.chkDisplayCode.Size = new System.Drawing.Size(44, 17);
            this.chkDisplayCode.TabIndex = 10;
            this.chkDisplayCode.Text = "???";
            this.chkDisplayCode.UseVisualStyleBackColor = true;
            this.chkDisplayCode.CheckedChanged += new System.EventHandler(this.chkDisplayCode_CheckedChanged);
            // 
            // txtLockingCode
            // 
            this.txtLockingCode.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.txtLockingCode.Location = new System.Drawing.Point(206, 26);
            this.txtLockingCode.Margin = new System.Windows.Forms.Padding(3, 3, 3, 10);
            this.txtLockingCode.MaxLength = 8;
            this.txtLockingCode.Name = "txtLockingCode";
            this.txtLockingCode.Size = new System.Drawing.Size(140, 21);
            this.txtLockingCode.TabIndex = 0;
            this.txtLockingCode.UseSystemPasswordChar = true;
            this.txtLockingCode.TextChanged += new System.EventHandler(this.textBox_TextChanged);
            this.txtLockingCode.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBox_KeyPress);
            // 
            // txtConfirmCode
            // 
            this.txtConfirmCode.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.txtConfirmCode.Enabled = false;
            this.txtConfirmCode.Location = new System.Drawing.Point(206, 60);
            this.txtConfirmCode.Margin = new System.Windows.Forms.Padding(3, 3, 3, 10);
            this.txtConfirmCode.MaxLength = 8;
            this.txtConfirmCode.Name = "txtConfirmCode";
            this.txtConfirmCode.Size = new System.Drawing.Size(140, 21);
            this.txtConfirmCode.TabIndex = 0;
            this.txtConfirmCode.UseSystemPasswordChar = true;
            this.txtConfirmCode.TextChanged += new System.EventHandler(this.textBox_TextChanged);
            this.txtConfirmCode.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBox_KeyPress);
            // 
            // SetLockingCode
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(394, 194);
            this.Controls.Add(this.tableLayoutPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Location = new System.Drawing.Point(0, 0);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SetLockingCode";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Controls.SetChildIndex(this.btnOK, 0);
            this.Controls.SetChildIndex(this.btnCancel, 0);
            this.Controls.SetChildIndex(this.tableLayoutPanel, 0);
            this.tableLayoutPanel.ResumeLayout(false);
            this.tableLayoutPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.Label lblPleaseConfirm;
        private System.Windows.Forms.Label lblConfirmCode;
        private System.Windows.Forms.Label lblLockingCode;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
        private System.Windows.Forms.CheckBox chkDisplayCode;
        private System.Windows.Forms.TextBox txtLockingCode;
        private System.Windows.Forms.TextBox txtConfirmCode;



    }
}
