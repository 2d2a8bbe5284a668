/*
 * A modal dialog in which the user types a numeric locking code twice. Key presses are filtered to
 * digits, the confirmation box is enabled only while the first box holds text, and a check box
 * switches both boxes between masked and plain display. OK accepts matching entries of 4 to 8
 * characters, stores them in LockingCode and hides the form; Cancel clears LockingCode and sets
 * the result to Abort.
 */
namespace Galrotro.View.Options
{
	#region Using Directives
	using System;
	using System.Collections.Generic;
	using System.Media;
	using System.Windows.Forms;

	using Galrotro.CommonDialogs;
    using Galrotro.LogEngine;
	using Resources = Galrotro.Resources.Strings;
	#endregion

	public class SetLockingCode : DialogFormBase
	{
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Label lblPleaseConfirm;
		private System.Windows.Forms.Label lblConfirmCode;
		private System.Windows.Forms.TextBox txtConfirmCode;
		private System.Windows.Forms.CheckBox chkDisplayCode;
		private System.Windows.Forms.TextBox txtLockingCode;
		private System.Windows.Forms.Label lblLockingCode;

		/// <summary>
		/// Holds the accepted code after OK, or an empty string after Cancel; a failed validation
		/// leaves it unchanged.
		/// </summary>
		public string LockingCode { get; set; }
		
		#region Constructor,Dispose
		public SetLockingCode()
		{
			InitializeComponent();
			List<Button> buttons = new List<Button>();
			buttons.Add(this.btnCancel);
			buttons.Add(this.btnOK);
			base.ConfigureButtons(buttons);
			SetSize();
			// Right-aligns the confirmation box with the Cancel button's right edge as positioned
			// at this point.
			txtConfirmCode.Left = this.btnCancel.Right - this.txtConfirmCode.Width;
			this.Text = Resources.LockSettingsHeader;
			this.chkDisplayCode.Text = Resources.DisplayCode;
			this.btnOK.Text = Resources.ButtonOK;
			this.btnCancel.Text = Resources.ButtonCancel;
			this.lblPleaseConfirm.Text = Resources.LockSettingsSetCode;
			this.lblConfirmCode.Text = Resources.LockSettingsConfirmCode;
			this.lblLockingCode.Text = Resources.EnterLockingText;
			chkDisplayCode.CheckedChanged+=new EventHandler(chkDisplayCode_CheckedChanged);
		}

        private void chkDisplayCode_CheckedChanged(object sender, EventArgs e)
        {
            // Checked means show the digits, so masking is the inverse of the check state.
            this.txtLockingCode.UseSystemPasswordChar = !this.chkDisplayCode.Checked;
            this.txtConfirmCode.UseSystemPasswordChar = !this.chkDisplayCode.Checked;
        }

		private void SetSize()
		{
			// Labels span the client width less a ButtonDistance margin per side; the two beside
			// text boxes also give up the box width, e.g. 394 - 2*d - 140.
			this.lblPleaseConfirm.Width = (this.ClientSize.Width - 2 * this.ButtonDistance);
			this.lblConfirmCode.Width = (this.ClientSize.Width - 2 * this.ButtonDistance - this.txtConfirmCode.Width);
			this.lblLockingCode.Width = (this.ClientSize.Width - 2 * this.ButtonDistance - this.txtConfirmCode.Width);
		}
		
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		protected override void OnShown(EventArgs e)
		{
			this.txtLockingCode.Focus();
		}

		private bool IsTextOK(TextBox tb)
		{
			// Inclusive range: "123" fails, while "1234" and "12345678" pass.
			return (tb.Text.Length >= 4 & tb.Text.Length <= 8);
		}
		
		private void textBox_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Control characters pass so Backspace still works; any other non-digit is swallowed
			// with a beep.
			if (!char.IsDigit(e.KeyChar) && !char.IsControl(e.KeyChar))
			{
				SystemSounds.Beep.Play();
				e.Handled = true;
				return;
			}
	
			if(sender == txtConfirmCode)
				return;
			txtConfirmCode.Enabled =!(string.IsNullOrEmpty(this.txtLockingCode.Text));
		}
		
		private void textBox_TextChanged(object sender, EventArgs e)
		{
			TextBox t = sender as TextBox;
			if(t == null)
				return;
			// Clearing the locking box disables the confirmation box again.
			t.Text = t.Text.Trim();
			if(t == txtLockingCode)
				txtConfirmCode.Enabled = !(string.IsNullOrEmpty(this.txtLockingCode.Text));
		}

		void btnCancel_Click(object sender, EventArgs e)
		{
            using (Tracer tracer = new Tracer())
            {
                try
                {
                    this.DialogResult = DialogResult.Abort;
                    LockingCode = string.Empty;
                    this.Hide();
                }
                catch (Exception exc)
                {
                    DisplayMessages.ReportError(exc);
                }
            }
		}

        void btnOK_Click(object sender, EventArgs e)
        {
            using (Tracer tracer = new Tracer())
            {
                try
                {
                    bool okLockingText = this.IsTextOK(this.txtLockingCode);
                    bool okConfirmText = this.IsTextOK(this.txtConfirmCode);
                    bool match = (this.txtLockingCode.Text == this.txtConfirmCode.Text);
                    // Example: "4821" in both boxes passes; "4821" against "48210" fails the
                    // match, shows the error and returns with the dialog still open.
                    if (okLockingText & okConfirmText & match)
                    {
                        this.DialogResult = DialogResult.OK;
                    }
                    else
                    {
                        DisplayMessages.DisplayErrorMessage(Resources.LockingConfirmInvalid);
                        txtConfirmCode.Focus();
                        return;
                    }
                    LockingCode = this.txtLockingCode.Text;
                    this.Hide();
                }
                catch (Exception exc)
                {
                    DisplayMessages.ReportError(exc);
                }
            }
        }
        #region Code generated by IDE
        /// <summary>
        /// Each "???" text set here is replaced with a resource string in the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblPleaseConfirm = new System.Windows.Forms.Label();
            this.lblConfirmCode = new System.Windows.Forms.Label();
            this.txtConfirmCode = new System.Windows.Forms.TextBox();
            this.chkDisplayCode = new System.Windows.Forms.CheckBox();
            this.txtLockingCode = new System.Windows.Forms.TextBox();
            this.lblLockingCode = new System.Windows.Forms.Label();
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
            this.lblConfirmCode.Location = new System.Drawing.Point(24, 95);
            this.lblConfirmCode.Name = "lblConfirmCode";
            this.lblConfirmCode.Size = new System.Drawing.Size(25, 13);
            this.lblConfirmCode.TabIndex = 4;
            this.lblConfirmCode.Text = "???";
            // 
            // txtConfirmCode
            // 
            this.txtConfirmCode.Enabled = false;
            this.txtConfirmCode.Location = new System.Drawing.Point(231, 87);
            this.txtConfirmCode.MaxLength = 8;
            this.txtConfirmCode.Name = "txtConfirmCode";
            this.txtConfirmCode.Size = new System.Drawing.Size(140, 21);
            this.txtConfirmCode.TabIndex = 0;
            this.txtConfirmCode.UseSystemPasswordChar = true;
            this.txtConfirmCode.TextChanged += new System.EventHandler(this.textBox_TextChanged);
            this.txtConfirmCode.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBox_KeyPress);
            // 
            // chkDisplayCode
            // 
            this.chkDisplayCode.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.chkDisplayCode.AutoSize = true;
            this.chkDisplayCode.BackColor = System.Drawing.Color.Transparent;
            this.chkDisplayCode.Location = new System.Drawing.Point(231, 120);
            this.chkDisplayCode.Name = "chkDisplayCode";
            this.chkDisplayCode.Size = new System.Drawing.Size(44, 17);
            this.chkDisplayCode.TabIndex = 10;
            this.chkDisplayCode.Text = "???";
            this.chkDisplayCode.UseVisualStyleBackColor = true;
            this.chkDisplayCode.CheckedChanged += new System.EventHandler(this.chkDisplayCode_CheckedChanged);
            // 
            // txtLockingCode
            // 
            this.txtLockingCode.Location = new System.Drawing.Point(231, 51);
            this.txtLockingCode.MaxLength = 8;
            this.txtLockingCode.Name = "txtLockingCode";
            this.txtLockingCode.Size = new System.Drawing.Size(140, 21);
            this.txtLockingCode.TabIndex = 0;
            this.txtLockingCode.UseSystemPasswordChar = true;
            this.txtLockingCode.TextChanged += new System.EventHandler(this.textBox_TextChanged);
            this.txtLockingCode.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBox_KeyPress);
            // 
            // lblLockingCode
            // 
            this.lblLockingCode.BackColor = System.Drawing.Color.Transparent;
            this.lblLockingCode.Location = new System.Drawing.Point(24, 59);
            this.lblLockingCode.Name = "lblLockingCode";
            this.lblLockingCode.Size = new System.Drawing.Size(25, 13);
            this.lblLockingCode.TabIndex = 3;
            this.lblLockingCode.Text = "???";
            // 
            // SetLockingCode
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(394, 194);
            this.Controls.Add(this.txtLockingCode);
            this.Controls.Add(this.lblLockingCode);
            this.Controls.Add(this.chkDisplayCode);
            this.Controls.Add(this.txtConfirmCode);
            this.Controls.Add(this.lblConfirmCode);
            this.Controls.Add(this.lblPleaseConfirm);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SetLockingCode";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Controls.SetChildIndex(this.lblPleaseConfirm, 0);
            this.Controls.SetChildIndex(this.lblConfirmCode, 0);
            this.Controls.SetChildIndex(this.txtConfirmCode, 0);
            this.Controls.SetChildIndex(this.btnOK, 0);
            this.Controls.SetChildIndex(this.btnCancel, 0);
            this.Controls.SetChildIndex(this.chkDisplayCode, 0);
            this.Controls.SetChildIndex(this.lblLockingCode, 0);
            this.Controls.SetChildIndex(this.txtLockingCode, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
