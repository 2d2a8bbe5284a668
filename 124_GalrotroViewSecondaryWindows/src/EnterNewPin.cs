/*
 * Runs a modal dialog that collects a new numeric PIN twice and accepts it only when both entries
 * match. Each text box takes only digits and control keys, is trimmed on every change, and counts
 * as filled at 4 to 8 characters. A valid first entry enables the confirmation box, and a valid
 * confirmation enables OK. The OK handler checks that both entries parse as Int32 and match, then
 * hides the form with DialogResult.OK so the caller can read EnteredPin. Help requests are passed
 * on to HelpShouldBeDisplayed subscribers with the form as argument.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Galrotro.CommonDialogs;

namespace Galrotro.View.SecondaryWindows
{
    using Resources = Galrotro.Resources.Strings;

    internal class EnterNewPin : DialogFormBase
    {
        private Action<Form> helpShouldBeDisplayed;
        private System.ComponentModel.IContainer components;
        private Label lblEnterNewPIN;
        private Label lblEConfPIN;
        private Label lblNewPIN;
        private TextBox txtENewPIN;
        private TextBox txtEConfPIN;
        private CheckBox checkShowCode;

        internal event Action<Form> HelpShouldBeDisplayed
        {
            add
            {
                // The add and remove accessors retry the combine until Interlocked.CompareExchange
                // finds the delegate unchanged, so a subscription made on another thread at the
                // same moment is not lost.
                var handler = helpShouldBeDisplayed;
                Action<Form> wasHandler;
                do
                {
                    wasHandler = handler;
                    var combinedHandler = (Action<Form>)Delegate.Combine(wasHandler, value);
                    handler = Interlocked.CompareExchange(ref helpShouldBeDisplayed, combinedHandler, wasHandler);
                } while (handler != wasHandler);
            }
            remove
            {
                var handler = helpShouldBeDisplayed;
                Action<Form> wasHandler;
                do
                {
                    wasHandler = handler;
                    var removedHandler = (Action<Form>)Delegate.Remove(wasHandler, value);
                    handler = Interlocked.CompareExchange(ref helpShouldBeDisplayed, removedHandler, wasHandler);
                } while (handler != wasHandler);
            }
        }

        internal string EnteredPin
        {
            get { return txtENewPIN.Text; }
            set { txtENewPIN.Text = value; }
        }

        internal void AbortDialog()
        {
            // The IsDisposed check lets a late abort from the owner log and return without
            // touching a disposed form.
            if (IsDisposed)
            {
                logger.Log(System.Diagnostics.TraceLevel.Info, "frmToolsEnterNewPIN: Already disposed, exit");
                return;
            }
            DialogResult = DialogResult.Abort;
            Close();
        }

        private void frmToolsEnterNewPIN_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            // The handler is copied to a local so a removal between the null check and the call
            // cannot leave it null.
            var handler = helpShouldBeDisplayed;
            if (handler != null)
                handler(this);
        }

        private void txtENewPIN_KeyPress(object sender, KeyPressEventArgs e)
        {
            char c = e.KeyChar;
            // Pasted text does not pass through KeyPress, which is why the TextChanged handlers
            // still trim.
            if ((!Char.IsDigit(c)) && (!Char.IsControl(c)))
            {
                System.Media.SystemSounds.Beep.Play();
                e.Handled = true;    
            }
        }

        private bool IsENewTextOK()
        {
            int enewLength = txtENewPIN.Text.Length;
            // Accepts 4 to 8 characters: "123" gives false and "1234" gives true; MaxLength 8
            // already stops typing past the upper bound.
            return ((enewLength > 3) && (enewLength < 9));
        }

        private void txtENewPIN_TextChanged(object sender, EventArgs e)
        {
            txtENewPIN.Text = txtENewPIN.Text.Trim();
            // The confirmation box stays disabled until the first entry has a valid length.
            txtEConfPIN.Enabled = IsENewTextOK();
        }

        private void txtEConfPIN_KeyPress(object sender, KeyPressEventArgs e)
        {
            char c = e.KeyChar;
            if ((!Char.IsDigit(c)) && (!Char.IsControl(c)))
            {
                System.Media.SystemSounds.Beep.Play();
                e.Handled = true;    
            }
        }

        private bool IsEConfTextOK()
        {
            int econfLength = txtEConfPIN.Text.Length;
            return ((econfLength > 3) && (econfLength < 9));
        }

        private void txtEConfPIN_TextChanged(object sender, EventArgs e)
        {
            txtEConfPIN.Text = txtEConfPIN.Text.Trim();
            // OK follows only the confirmation length; equality with the first entry is checked in
            // btnOK_Click.
            btnOK.Enabled = IsEConfTextOK();
        }

        private bool onlyOnce = true;
        protected override void OnPaint(PaintEventArgs e)
        {
            // The flag gives focus to the first box only on the first paint, so later repaints
            // never pull focus back.
            if (onlyOnce)
            {
                txtENewPIN.Focus();
                onlyOnce = false;
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoOptimization)]
        private void btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                // The parsed values are discarded; a non-number or empty text throws and lands in
                // the catch. Eight digits at most, such as 99999999, stay well below
                // Int32.MaxValue.
                Convert.ToInt32(txtENewPIN.Text);
                Convert.ToInt32(txtEConfPIN.Text);
                if (txtEConfPIN.Text != txtENewPIN.Text)
                {
                    // TopMost is lowered while the warning is shown and is set again afterwards.
                    TopMost = false;
                    DisplayMessages.DisplayWarningMessage(Resources.InConfirmationError);
                    TopMost = true;
                    txtENewPIN.Text = String.Empty;
                    txtEConfPIN.Text = String.Empty;
                    btnOK.Enabled = false;
                    txtEConfPIN.Focus();
                }
                else
                {
                    DialogResult = DialogResult.OK;
                    Hide();
                }
            }
            catch (Exception)
            {
                TopMost = false;
                DisplayMessages.DisplayWarningMessage(Resources.InPinError);
                TopMost = true;
                txtENewPIN.Text = String.Empty;
                txtEConfPIN.Text = String.Empty;
                btnOK.Enabled = false;
                txtEConfPIN.Focus();
            }
        }


        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            // The result is Abort, not Cancel, so callers must test for Abort.
            DialogResult = DialogResult.Abort;
            Hide();
        }

        internal EnterNewPin()
        {
            InitializeComponent();

            Text = Resources.ToolsNewPinTitle;

            lblEnterNewPIN.Text = Resources.ChangePIN;
            lblNewPIN.Text = Resources.ChNewPIN;
            lblEConfPIN.Text = Resources.ChConfPIN;
            btnOK.Text = Resources.ButtonOK;
            btnCancel.Text = Resources.ButtonCancel;
            btnOK.Enabled = false;
            checkShowCode.Text = Resources.DisplayCode;
            // Cancel is disabled and hidden, and OK takes its place, so OK is the only visible
            // button.
            btnCancel.Enabled = false;
            btnCancel.Visible = false;
            btnOK.Location = btnCancel.Location;
            txtEConfPIN.Enabled = false;
            HelpRequested += frmToolsEnterNewPIN_HelpRequested;
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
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
            this.lblEnterNewPIN = new System.Windows.Forms.Label();
            this.lblEConfPIN = new System.Windows.Forms.Label();
            this.lblNewPIN = new System.Windows.Forms.Label();
            this.txtENewPIN = new System.Windows.Forms.TextBox();
            this.txtEConfPIN = new System.Windows.Forms.TextBox();
            this.checkShowCode = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();

            this.btnOK.FlatStyle = FlatStyle.System;
            this.btnOK.Location = new System.Drawing.Point(202, 127);
            this.btnOK.Text = "???";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            
            this.btnCancel.FlatStyle = FlatStyle.System;
            this.btnCancel.Location = new System.Drawing.Point(295, 127);
            this.btnCancel.Text = "???";
            this.btnCancel.Click +=new System.EventHandler(this.btnCancel_Click);
            // 
            // lblEnterNewPIN
            // 
            this.lblEnterNewPIN.AutoSize = true;
            this.lblEnterNewPIN.BackColor = System.Drawing.Color.Transparent;
            this.lblEnterNewPIN.Location = new System.Drawing.Point(23, 23);
            this.lblEnterNewPIN.Name = "lblEnterNewPIN";
            this.lblEnterNewPIN.Size = new System.Drawing.Size(25, 13);
            this.lblEnterNewPIN.TabIndex = 2;
            this.lblEnterNewPIN.Text = "???";
            // 
            // lblEConfPIN
            // 
            this.lblEConfPIN.AutoSize = true;
            this.lblEConfPIN.BackColor = System.Drawing.Color.Transparent;
            this.lblEConfPIN.Location = new System.Drawing.Point(23, 80);
            this.lblEConfPIN.Name = "lblEConfPIN";
            this.lblEConfPIN.Size = new System.Drawing.Size(25, 13);
            this.lblEConfPIN.TabIndex = 4;
            this.lblEConfPIN.Text = "???";
            // 
            // lblNewPIN
            // 
            this.lblNewPIN.AutoSize = true;
            this.lblNewPIN.BackColor = System.Drawing.Color.Transparent;
            this.lblNewPIN.Location = new System.Drawing.Point(23, 50);
            this.lblNewPIN.Name = "lblNewPIN";
            this.lblNewPIN.Size = new System.Drawing.Size(25, 13);
            this.lblNewPIN.TabIndex = 3;
            this.lblNewPIN.Text = "???";
            // 
            // txtENewPIN
            // 
            this.txtENewPIN.Location = new System.Drawing.Point(277, 47);
            this.txtENewPIN.MaxLength = 8;
            this.txtENewPIN.Name = "txtENewPIN";
            this.txtENewPIN.PasswordChar = '?';
            this.txtENewPIN.Size = new System.Drawing.Size(100, 21);
            this.txtENewPIN.TabIndex = 5;
            this.txtENewPIN.UseSystemPasswordChar = true;
            this.txtENewPIN.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtENewPIN_KeyPress);
            this.txtENewPIN.TextChanged += new System.EventHandler(this.txtENewPIN_TextChanged);
            // 
            // txtEConfPIN
            // 
            this.txtEConfPIN.Location = new System.Drawing.Point(277, 77);
            this.txtEConfPIN.MaxLength = 8;
            this.txtEConfPIN.Name = "txtEConfPIN";
            this.txtEConfPIN.PasswordChar = '?';
            this.txtEConfPIN.Size = new System.Drawing.Size(100, 21);
            this.txtEConfPIN.TabIndex = 6;
            this.txtEConfPIN.UseSystemPasswordChar = true;
            this.txtEConfPIN.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtEConfPIN_KeyPress);
            this.txtEConfPIN.TextChanged += new System.EventHandler(this.txtEConfPIN_TextChanged);
            // 
            // checkShowCode
            // 
            this.checkShowCode.AutoSize = true;
            this.checkShowCode.Location = new System.Drawing.Point(202, 107);
            this.checkShowCode.Name = "checkShowCode";
            this.checkShowCode.TabIndex = 9;
            this.checkShowCode.CheckedChanged += new System.EventHandler(this.checkShowCode_CheckedChanged);
            this.checkShowCode.BackColor = System.Drawing.Color.Transparent;
            // 
            // frmToolsEnterNewPIN
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(394, 168);
            this.Controls.Add(this.lblEConfPIN);
            this.Controls.Add(this.lblNewPIN);
            this.Controls.Add(this.txtEConfPIN);
            this.Controls.Add(this.txtENewPIN);
            this.Controls.Add(this.lblEnterNewPIN);
            this.Controls.Add(this.checkShowCode);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmToolsEnterNewPIN";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.TopMost = true;
            this.Controls.SetChildIndex(this.lblEnterNewPIN, 0);
            this.Controls.SetChildIndex(this.txtENewPIN, 0);
            this.Controls.SetChildIndex(this.txtEConfPIN, 0);
            this.Controls.SetChildIndex(this.lblNewPIN, 0);
            this.Controls.SetChildIndex(this.lblEConfPIN, 0);
            this.Controls.SetChildIndex(this.btnOK, 0);
            this.Controls.SetChildIndex(this.btnCancel, 0);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private void checkShowCode_CheckedChanged(object sender, EventArgs e)
        {
            // UseSystemPasswordChar takes precedence over PasswordChar, so showing the code clears
            // both, and hiding it sets both again.
            if (checkShowCode.Checked)
            {
                txtENewPIN.PasswordChar = '\0';
                txtEConfPIN.PasswordChar = '\0';
                txtENewPIN.UseSystemPasswordChar = false;
                txtEConfPIN.UseSystemPasswordChar = false;
            }
            else
            {
                txtENewPIN.UseSystemPasswordChar = true;
                txtEConfPIN.UseSystemPasswordChar = true;
                txtENewPIN.PasswordChar = '?';
                txtEConfPIN.PasswordChar = '?';
            }
        }

    }
}
