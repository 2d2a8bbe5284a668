namespace Galrotro.View.Connection
{
    partial class NetworkMobileConnectionProfileTabPage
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.checkShowCode = new System.Windows.Forms.CheckBox();
            this.groupBoxAPN = new System.Windows.Forms.GroupBox();
            this.panelApn = new System.Windows.Forms.TableLayoutPanel();
            this.textBoxAPN = new System.Windows.Forms.TextBox();
            this.lblApnString = new System.Windows.Forms.Label();
            this.chkBoxUseAuthent = new System.Windows.Forms.CheckBox();
            this.lblApnAuth = new System.Windows.Forms.Label();
            this.panelAuthentication = new System.Windows.Forms.TableLayoutPanel();
            this.textBoxPassword = new System.Windows.Forms.TextBox();
            this.lblApnUser = new System.Windows.Forms.Label();
            this.lblApnPwd = new System.Windows.Forms.Label();
            this.textBoxUsername = new System.Windows.Forms.TextBox();
            this.chkBoxReqAuthentDetails = new System.Windows.Forms.CheckBox();
            this.groupBoxAPN.SuspendLayout();
            this.panelApn.SuspendLayout();
            this.panelAuthentication.SuspendLayout();
            this.SuspendLayout();
            // 
            // checkShowCode
            // 
            this.checkShowCode.AutoSize = true;
            this.checkShowCode.BackColor = System.Drawing.Color.Transparent;
            this.panelAuthentication.SetColumnSpan(this.checkShowCode, 2);
            this.checkShowCode.Location = new System.Drawing.Point(3, 55);
            this.checkShowCode.Name = "checkShowCode";
            this.checkShowCode.Size = new System.Drawing.Size(15, 14);
            this.checkShowCode.TabIndex = 8;
            this.checkShowCode.UseVisualStyleBackColor = false;
            this.checkShowCode.CheckedChanged += OnCheckShowCode;
            // 
            // groupBoxAPN
            // 
            this.groupBoxAPN.AutoSize = true;
            this.groupBoxAPN.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.groupBoxAPN.Controls.Add(this.panelApn);
            this.groupBoxAPN.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupBoxAPN.Location = new System.Drawing.Point(0, 0);
            this.groupBoxAPN.MinimumSize = new System.Drawing.Size(374, 0);
            this.groupBoxAPN.Name = "groupBoxAPN";
            this.groupBoxAPN.Size = new System.Drawing.Size(374, 185);
            this.groupBoxAPN.TabIndex = 8;
            this.groupBoxAPN.TabStop = false;
            this.groupBoxAPN.Text = "groupBoxAPN";
            // 
            // panelApn
            // 
            this.panelApn.AutoSize = true;
            this.panelApn.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.panelApn.ColumnCount = 2;
            this.panelApn.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 200F));
            this.panelApn.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 300F));
            this.panelApn.Controls.Add(this.textBoxAPN, 1, 0);
            this.panelApn.Controls.Add(this.lblApnString, 0, 0);
            this.panelApn.Controls.Add(this.chkBoxUseAuthent, 1, 1);
            this.panelApn.Controls.Add(this.lblApnAuth, 0, 1);
            this.panelApn.Controls.Add(this.panelAuthentication, 1, 2);
            this.panelApn.Location = new System.Drawing.Point(6, 19);
            this.panelApn.Name = "panelApn";
            this.panelApn.RowCount = 3;
            this.panelApn.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.panelApn.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.panelApn.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.panelApn.Size = new System.Drawing.Size(500, 147);
            this.panelApn.TabIndex = 6;
            // 
            // textBoxAPN
            // 
            this.textBoxAPN.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.textBoxAPN.Location = new System.Drawing.Point(203, 3);
            this.textBoxAPN.Name = "textBoxAPN";
            this.textBoxAPN.Size = new System.Drawing.Size(228, 20);
            this.textBoxAPN.TabIndex = 0;
            // 
            // lblApnString
            // 
            this.lblApnString.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.lblApnString.AutoSize = true;
            this.lblApnString.BackColor = System.Drawing.Color.Transparent;
            this.lblApnString.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblApnString.Location = new System.Drawing.Point(122, 6);
            this.lblApnString.Name = "lblApnString";
            this.lblApnString.Size = new System.Drawing.Size(75, 13);
            this.lblApnString.TabIndex = 1;
            this.lblApnString.Text = "lblApnString";
            this.lblApnString.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // chkBoxUseAuthent
            // 
            this.chkBoxUseAuthent.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.chkBoxUseAuthent.AutoSize = true;
            this.chkBoxUseAuthent.Location = new System.Drawing.Point(203, 29);
            this.chkBoxUseAuthent.Name = "chkBoxUseAuthent";
            this.chkBoxUseAuthent.Size = new System.Drawing.Size(118, 17);
            this.chkBoxUseAuthent.TabIndex = 3;
            this.chkBoxUseAuthent.Text = "chkBoxUseAuthent";
            this.chkBoxUseAuthent.UseVisualStyleBackColor = true;
            // 
            // lblApnAuth
            // 
            this.lblApnAuth.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.lblApnAuth.AutoSize = true;
            this.lblApnAuth.BackColor = System.Drawing.Color.Transparent;
            this.lblApnAuth.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblApnAuth.Location = new System.Drawing.Point(129, 31);
            this.lblApnAuth.Name = "lblApnAuth";
            this.lblApnAuth.Size = new System.Drawing.Size(68, 13);
            this.lblApnAuth.TabIndex = 2;
            this.lblApnAuth.Text = "lblApnAuth";
            this.lblApnAuth.TextAlign = System.Drawing.ContentAlignment.BottomRight;
            // 
            // panelAuthentication
            // 
            this.panelAuthentication.AutoSize = true;
            this.panelAuthentication.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.panelAuthentication.ColumnCount = 2;
            this.panelAuthentication.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.panelAuthentication.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 200F));
            this.panelAuthentication.Controls.Add(this.textBoxPassword, 1, 1);
            this.panelAuthentication.Controls.Add(this.lblApnUser, 0, 0);
            this.panelAuthentication.Controls.Add(this.lblApnPwd, 0, 1);
            this.panelAuthentication.Controls.Add(this.textBoxUsername, 1, 0);
            this.panelAuthentication.Controls.Add(this.checkShowCode, 0, 2);
            this.panelAuthentication.Controls.Add(this.chkBoxReqAuthentDetails, 0, 3);
            this.panelAuthentication.Location = new System.Drawing.Point(203, 52);
            this.panelAuthentication.Name = "panelAuthentication";
            this.panelAuthentication.RowCount = 3;
            this.panelAuthentication.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.panelAuthentication.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.panelAuthentication.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.panelAuthentication.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.panelAuthentication.Size = new System.Drawing.Size(294, 92);
            this.panelAuthentication.TabIndex = 5;
            // 
            // textBoxPassword
            // 
            this.textBoxPassword.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.textBoxPassword.Location = new System.Drawing.Point(103, 29);
            this.textBoxPassword.Name = "textBoxPassword";
            this.textBoxPassword.PasswordChar = '?';
            this.textBoxPassword.Size = new System.Drawing.Size(184, 20);
            this.textBoxPassword.TabIndex = 7;
            this.textBoxPassword.UseSystemPasswordChar = true;
            // 
            // lblApnUser
            // 
            this.lblApnUser.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.lblApnUser.AutoSize = true;
            this.lblApnUser.BackColor = System.Drawing.Color.Transparent;
            this.lblApnUser.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblApnUser.Location = new System.Drawing.Point(39, 6);
            this.lblApnUser.MaximumSize = new System.Drawing.Size(172, 13);
            this.lblApnUser.Name = "lblApnUser";
            this.lblApnUser.Size = new System.Drawing.Size(58, 13);
            this.lblApnUser.TabIndex = 4;
            this.lblApnUser.Text = "lblApnUser";
            this.lblApnUser.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblApnPwd
            // 
            this.lblApnPwd.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.lblApnPwd.AutoSize = true;
            this.lblApnPwd.BackColor = System.Drawing.Color.Transparent;
            this.lblApnPwd.Location = new System.Drawing.Point(40, 32);
            this.lblApnPwd.MaximumSize = new System.Drawing.Size(172, 13);
            this.lblApnPwd.Name = "lblApnPwd";
            this.lblApnPwd.Size = new System.Drawing.Size(57, 13);
            this.lblApnPwd.TabIndex = 6;
            this.lblApnPwd.Text = "lblApnPwd";
            this.lblApnPwd.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // textBoxUsername
            // 
            this.textBoxUsername.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.textBoxUsername.Location = new System.Drawing.Point(103, 3);
            this.textBoxUsername.Name = "textBoxUsername";
            this.textBoxUsername.Size = new System.Drawing.Size(184, 20);
            this.textBoxUsername.TabIndex = 5;
            // 
            // chkBoxReqAuthentDetails
            // 
            this.chkBoxReqAuthentDetails.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.chkBoxReqAuthentDetails.AutoSize = true;
            this.panelAuthentication.SetColumnSpan(this.chkBoxReqAuthentDetails, 2);
            this.chkBoxReqAuthentDetails.Location = new System.Drawing.Point(3, 75);
            this.chkBoxReqAuthentDetails.Name = "chkBoxReqAuthentDetails";
            this.chkBoxReqAuthentDetails.Size = new System.Drawing.Size(151, 14);
            this.chkBoxReqAuthentDetails.TabIndex = 8;
            this.chkBoxReqAuthentDetails.Text = "chkBoxReqAuthentDetails";
            this.chkBoxReqAuthentDetails.UseVisualStyleBackColor = true;
            // 
            // NetworkMobileConnectionProfileTabPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.groupBoxAPN);
            this.Name = "NetworkMobileConnectionProfileTabPage";
            this.Size = new System.Drawing.Size(0, 440);
            this.groupBoxAPN.ResumeLayout(false);
            this.groupBoxAPN.PerformLayout();
            this.panelApn.ResumeLayout(false);
            this.panelApn.PerformLayout();
            this.panelAuthentication.ResumeLayout(false);
            this.panelAuthentication.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        private System.Windows.Forms.GroupBox groupBoxAPN;
        private System.Windows.Forms.TableLayoutPanel panelApn;
        private System.Windows.Forms.TextBox textBoxAPN;
        private System.Windows.Forms.Label lblApnString;
        private System.Windows.Forms.CheckBox chkBoxUseAuthent;
        private System.Windows.Forms.Label lblApnAuth;
        private System.Windows.Forms.TableLayoutPanel panelAuthentication;
        private System.Windows.Forms.TextBox textBoxPassword;
        private System.Windows.Forms.Label lblApnUser;
        private System.Windows.Forms.Label lblApnPwd;
        private System.Windows.Forms.TextBox textBoxUsername;
        private System.Windows.Forms.CheckBox chkBoxReqAuthentDetails;
        private System.Windows.Forms.CheckBox checkShowCode;
        private Galrotro.Core.Contracts.IGuiVisible connectionSettingsApnAuthenticationVisible;
    }
}
