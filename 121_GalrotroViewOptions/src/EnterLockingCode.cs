/*
 * A modal dialog that asks for a numeric locking code and compares it with the code passed to its
 * constructor. The text box accepts only digits and control keys, trims itself on every change,
 * and a checkbox switches its masking on and off. OK accepts the entry only when it has 4 to 8
 * characters and equals the stored code, then sets DialogResult to OK and hides the form. Cancel
 * sets Abort, clears the stored code and hides the form. Focus moves to the text box on the first
 * paint.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Collections.Generic;
using Galrotro.LogEngine;
using Galrotro.CommonDialogs;
using Galrotro.Resources;

namespace Galrotro.View.Options
{
    public class EnterLockingCode : DialogFormBase
    {
        #region DESIGNER CODE

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.Label lblPleaseConfirm;
        private System.Windows.Forms.Label lblConfirmCode;
        private System.Windows.Forms.TextBox txtConfirmCode;
        private System.Windows.Forms.CheckBox chkDisplayCode;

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

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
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
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            //
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnCancel.Location = new System.Drawing.Point(291, 120);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "???";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // lblPleaseConfirm
            // 
            this.lblPleaseConfirm.BackColor = System.Drawing.Color.Transparent;
            this.lblPleaseConfirm.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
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
            this.txtConfirmCode.TextChanged += new System.EventHandler(this.textConfirmCode_TextChanged);
            this.txtConfirmCode.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textConfirmCode_KeyPress);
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

        #endregion DESIGNER CODE

        /// <summary>
        /// Starts as the expected code. After a successful OK it holds the matching entry, and
        /// after Cancel it is empty, so callers reading LockingCode can see the outcome.
        /// </summary>
        private string lockingCode;

        public string LockingCode
        {
            get
            { 
                return lockingCode; 
            }

            set
            { 
                lockingCode = value; 
            }

        }

        /// <summary>
        /// Chains to the main constructor with a fixed default code, so there is always a value to
        /// compare against.
        /// </summary>
        public EnterLockingCode() : this( "123456")
        {
        }

        /// <summary>
        /// Cleared on the first paint, so focus is requested once and not on every repaint.
        /// </summary>
        bool onlyOnce = true;

        public EnterLockingCode(string lockingCode)
        {
            InitializeComponent();

            //Common code begin
            List<Button> buttons = new List<Button>();
            buttons.Add(this.btnCancel);
            buttons.Add(this.btnOK);
            ConfigureButtons(buttons);
            //Common code end

            SetSize();
            // Right-aligns the text box with the Cancel button. SetSize above uses only the text
            // box width, so it can run before this move.
            this.txtConfirmCode.Left = this.btnCancel.Right - this.txtConfirmCode.Width;
            this.lockingCode = lockingCode;

            this.Text = Strings.EnterLockingHeader;

            this.chkDisplayCode.Text = Strings.DisplayCode;
            this.btnOK.Text = Strings.ButtonOK;
            this.btnCancel.Text = Strings.ButtonCancel;
            this.lblPleaseConfirm.Text = Strings.LockSettingsEnter;
            this.lblConfirmCode.Text = Strings.EnterLockingText;

            this.chkDisplayCode.CheckedChanged += new System.EventHandler(this.chkDisplayCode_CheckedChanged);
        }

        private void chkDisplayCode_CheckedChanged(object sender, System.EventArgs e)
        {
            this.txtConfirmCode.UseSystemPasswordChar = ! this.chkDisplayCode.Checked;
        }
        
        private void SetSize()
        {
            // Leaves a ButtonDistance margin on each side. With a ButtonDistance of 10 and a
            // client width of 394, this label gets 374 and the code label gets 374 - 140 = 234.
            this.lblPleaseConfirm.Width = this.ClientSize.Width - 2 * this.ButtonDistance;
            this.lblConfirmCode.Width = this.ClientSize.Width - 2 * this.ButtonDistance - this.txtConfirmCode.Width;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Focus is requested here rather than in the constructor because the form has to be
            // shown before a control can take focus.
            if (onlyOnce)
            {
                this.txtConfirmCode.Focus();
                onlyOnce = false;
            }
        }

        private bool IsTextOK(TextBox tb)
        {
            // For example, "1234" (4 characters) and "12345678" (8) pass, while "123" fails.
            // MaxLength 8 already caps typed input at the upper bound.
            if (((tb.Text.Length >= 4) & (tb.Text.Length <= 8)))
            {
                return true;
            }

            return false;
        }

        private void textConfirmCode_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Control characters such as Backspace pass through so editing still works. Any other
            // non-digit plays a beep and is swallowed.
            if (!(Char.IsDigit(e.KeyChar)) && !(Char.IsControl(e.KeyChar)))
            {
                System.Media.SystemSounds.Beep.Play();
                e.Handled = true;
            }
        }

        private void textConfirmCode_TextChanged(object sender, EventArgs e)
        {
            // Assigning Text here raises TextChanged again. The second pass finds nothing left to
            // trim, which ends the loop.
            this.txtConfirmCode.Text = this.txtConfirmCode.Text.Trim();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            using (Tracer tracer = new Tracer())
            {
                try
                {
                    // Abort rather than Cancel is returned, so callers must test for Abort.
                    DialogResult = DialogResult.Abort;
                    this.lockingCode = string.Empty;
                    this.Hide();
                }
                catch (Exception exception)
                {
                    DisplayMessages.ReportError(exception);
                }
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            using (Tracer tracer = new Tracer())
            {
                try
                {

                    // Both failure branches show the same message and return before Hide, so the
                    // dialog stays open for another try.
                    if (IsTextOK(this.txtConfirmCode))
                    {
                        if (this.lockingCode == this.txtConfirmCode.Text)
                        {
                            DialogResult = DialogResult.OK;
                        }
                        else
                        {
                            DisplayMessages.DisplayErrorMessage(Strings.LockingCodeInvalid);
                            this.txtConfirmCode.Focus();
                            return;
                        }
                    }
                    else
                    {
                        DisplayMessages.DisplayErrorMessage(Strings.LockingCodeInvalid);
                        this.txtConfirmCode.Focus();
                        return;
                    }

                    // At this point the entry equals the stored code, so this only writes the same
                    // value back.
                    lockingCode = this.txtConfirmCode.Text;

                    this.Hide();

                }
                catch (Exception exception)
                {
                    DisplayMessages.ReportError(exception);
                }
            }
        }
    }
}
