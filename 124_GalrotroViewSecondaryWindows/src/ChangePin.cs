/*
 * Runs a modal dialog that collects the current PIN, a new PIN and a confirmation of it, with each
 * field only digits and 4 to 8 characters long. The three boxes unlock in a chain: a valid current
 * PIN enables the new-PIN box, a valid new PIN enables the confirmation box, and a valid
 * confirmation enables OK. OK parses all three as numbers and compares new against confirmation,
 * then hides the form with an OK result so the caller can read OldPin and NewPin. Cancel and
 * AbortDialog end it with an Abort result instead. The constructor takes the remaining attempt
 * count and shows an attempts indicator unless that count is 3.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

using Galrotro.Resources;
using Galrotro.CommonDialogs;
using Galrotro.Gui.Interfaces;

using System.Drawing;

namespace Galrotro.View.SecondaryWindows
{
    internal class ChangePin : DialogFormBase
    {
        #region Events

        /// <summary>
        /// Raised with this form as the argument when the user asks for help (for example by
        /// pressing F1); the form does not show help itself.
        /// </summary>
        internal event Action<Form> HelpShouldBeDisplayed;

        #endregion

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.Label labelModPIN;

        private System.Windows.Forms.Label labelCurrPIN;

        private System.Windows.Forms.Label labelNewPIN;

        private System.Windows.Forms.Label labelConfPIN;

        private System.Windows.Forms.TextBox textCurrPIN;

        private System.Windows.Forms.TextBox textNewPIN;

        private System.Windows.Forms.TextBox textConfPIN;

        private System.Windows.Forms.CheckBox checkShowCode;

        private RemainingAttempsControl remainingAttempts;

        /// <summary>
        /// These write-only setters only copy text into the matching label.
        /// </summary>
        private string lblModPIN { set { this.labelModPIN.Text = value; } }
        private string lblCurrPIN { set { this.labelCurrPIN.Text = value; } }
        private string lblNewPIN { set { this.labelNewPIN.Text = value; } }
        private string lblConfPIN { set { this.labelConfPIN.Text = value; } }

        /// <summary>
        /// Raw text of the PIN boxes, with no validation; the caller reads them once the dialog has
        /// returned OK.
        /// </summary>
        internal string OldPin { get { return this.textCurrPIN.Text; } set { this.textCurrPIN.Text = value; } }
        internal string NewPin { get { return this.textNewPIN.Text; } set { this.textNewPIN.Text = value; } }

        /// <summary>
        /// The true argument and the count are passed straight to the attempts control, which
        /// decides how to render them.
        /// </summary>
        private int AttemptsRemaining { set { this.remainingAttempts.SetUpForAttempts(true, value); } }
        /// <summary>
        /// Inverted on purpose: on a first trial the attempts indicator is hidden.
        /// </summary>
        private bool FirstTrial { set { this.remainingAttempts.Visible= !value; } }

        internal void AbortDialog()
        {
            // Returns early with a log entry instead of setting a result on a form that is already
            // disposed.
            if (this.IsDisposed)
            {
                logger.Log(System.Diagnostics.TraceLevel.Info, "frmToolsChangePIN: Already disposed, exit");
                return;
            }
            this.DialogResult = DialogResult.Abort;
            this.Close();
        }

        private void frmToolsChangePIN_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            // Copies the delegate to a local first, so an unsubscribe on another thread cannot
            // null it between the check and the call.
            var helpEvent = this.HelpShouldBeDisplayed;
            if (helpEvent != null)
            {
                helpEvent(this);
            }
        }

        private void textCurrPIN_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Marking the key as handled drops it; control characters such as Backspace still
            // pass, so editing works.
            char inChar = e.KeyChar;
            // accept digits - control characters
            if (!Char.IsDigit(inChar) && !Char.IsControl(inChar))
            {
                System.Media.SystemSounds.Beep.Play();
                e.Handled = true;
            }
        }

        private bool IsCurrTextOK()
        {
            int len = this.textCurrPIN.Text.Length;
            // Accepts lengths 4 to 8 inclusive, for example 4 gives true and 3 or 9 gives false;
            // MaxLength 8 already caps the top end.
            return ((len > 3) && (len < 9));
        }

        private void textCurrPIN_TextChanged(object sender, EventArgs e)
        {
            // Trimming strips spaces that the key filter cannot block, such as pasted text.
            // Disabling the next box does not clear it.
            this.textCurrPIN.Text = this.textCurrPIN.Text.Trim();
            this.textNewPIN.Enabled = IsCurrTextOK();
        }

        private void textNewPIN_KeyPress(object sender, KeyPressEventArgs e)
        {
            char inChar = e.KeyChar;
            // accept digits - control characters
            if (!Char.IsDigit(inChar) && !Char.IsControl(inChar))
            {
                System.Media.SystemSounds.Beep.Play();
                e.Handled = true;
            }
        }

        private bool IsNewTextOK()
        {
            int len = this.textNewPIN.Text.Length;
            return ((len > 3) && (len < 9));
        }

        private void textNewPIN_TextChanged(object sender, EventArgs e)
        {
            this.textNewPIN.Text = this.textNewPIN.Text.Trim();
            // Only the length is checked here; whether it matches the new PIN is decided in the OK
            // handler.
            this.textConfPIN.Enabled = IsNewTextOK();
        }

        private void textConfPIN_KeyPress(object sender, KeyPressEventArgs e)
        {
            char inChar = e.KeyChar;
            // accept digits - control characters
            if (!Char.IsDigit(inChar) && !Char.IsControl(inChar))
            {
                System.Media.SystemSounds.Beep.Play();
                e.Handled = true;
            }
        }

        private bool IsConfTextOK()
        {
            int len = this.textConfPIN.Text.Length;
            return ((len > 3) && (len < 9));
        }

        private void checkShowCode_CheckedChanged(object sender, EventArgs e)
        {
            // UseSystemPasswordChar overrides PasswordChar, so showing the code has to clear both.
            // Hiding it sets the system mask, and '?' is kept only as a fallback.
            if (this.checkShowCode.Checked)
            {
                this.textConfPIN.PasswordChar = '\0';
                this.textNewPIN.PasswordChar = '\0';
                this.textCurrPIN.PasswordChar = '\0';
                this.textConfPIN.UseSystemPasswordChar = false;
                this.textNewPIN.UseSystemPasswordChar = false;
                this.textCurrPIN.UseSystemPasswordChar = false;
            }
            else
            {
                this.textConfPIN.UseSystemPasswordChar = true;
                this.textNewPIN.UseSystemPasswordChar = true;
                this.textCurrPIN.UseSystemPasswordChar = true;
                this.textConfPIN.PasswordChar = '?';
                this.textNewPIN.PasswordChar = '?';
                this.textCurrPIN.PasswordChar = '?';
            }        
        }

        private void textConfPIN_TextChanged(object sender, EventArgs e)
        {
            this.textConfPIN.Text = this.textConfPIN.Text.Trim();
            // Only the confirmation length gates OK, so the other two boxes are checked again when
            // OK is clicked.
            this.btnOK.Enabled = IsConfTextOK();
        }

        /// <summary>
        /// Focus cannot move to a control before the form is on screen, so the first paint sets it
        /// on the current PIN box once.
        /// </summary>
        private bool onlyOnce = true;
        protected override void OnPaint(PaintEventArgs e)
        {
            if (onlyOnce)
            {
                this.textCurrPIN.Focus();
                this.onlyOnce = false;
            }
        }

        /// <summary>
        /// Turns off JIT optimization for this handler.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoOptimization)]
        private void btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                // The parsed values are discarded: a FormatException or OverflowException (for
                // example from empty or pasted non-digit text) sends control to the catch. Eight
                // digits, at most 99999999, always fits in an int.
                int _ = Convert.ToInt32(this.textCurrPIN.Text);
                _ = Convert.ToInt32(this.textNewPIN.Text);
                _ = Convert.ToInt32(this.textConfPIN.Text);

                // On a mismatch, only the new and confirmation boxes are cleared. The current PIN
                // is kept, so the user re-enters just those two.
                if (this.textConfPIN.Text != this.textNewPIN.Text)
                {
                    DisplayMessages.DisplayWarningMessage(Strings.InConfirmationError);
                    this.textNewPIN.Text = string.Empty;
                    this.textConfPIN.Text = string.Empty;
                    this.btnOK.Enabled = false;
                }
                else
                {
                    this.DialogResult = DialogResult.OK;
                    // The form is hidden rather than closed, which keeps the text boxes readable
                    // through OldPin and NewPin.
                    this.Hide();
                }
            }
            catch (Exception)
            {
                // Any parse failure clears all three boxes and disables OK until the chain of
                // valid entries is rebuilt.
                DisplayMessages.DisplayWarningMessage(Strings.InputError);
                this.textCurrPIN.Text = string.Empty;
                this.textNewPIN.Text = string.Empty;
                this.textConfPIN.Text = string.Empty;
                this.btnOK.Enabled = false;
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Cancel reports Abort, the same result AbortDialog gives, so the caller cannot tell
            // the two apart.
            this.DialogResult = DialogResult.Abort;
            this.Hide();
        }

        internal ChangePin(int remainingPinAttempts)
        {
            // Must run first, because every control used below is created inside
            // InitializeComponent.
            this.InitializeComponent();
            this.checkShowCode.Text = Galrotro.Resources.Strings.DisplayCode;
            this.btnOK.Text = Strings.ButtonOK;
            this.btnCancel.Text = Strings.ButtonCancel;
            //set up style:
            this.FirstTrial = true; // by default the display of attempts remaining is controlled from here..
            this.btnOK.Enabled = false;
            this.textCurrPIN.Enabled = true;
            // The new-PIN and confirmation boxes start disabled and unlock only through the
            // TextChanged chain.
            this.textNewPIN.Enabled = false;
            this.textConfPIN.Enabled = false;

            this.Text = Galrotro.Resources.Strings.ToolsChPINTitle;
            int attempts = remainingPinAttempts;
            // The indicator is hidden only at exactly 3: a count of 3 gives isFirstTrial true and
            // hides it, while 2 or 1 shows it.
            bool isFirstTrial = attempts == 3;
            this.Text = Galrotro.Resources.Strings.ToolsChPINTitle;
            this.lblModPIN = Galrotro.Resources.Strings.ChangePIN;
            this.lblCurrPIN = Galrotro.Resources.Strings.ChCurrPIN;
            this.lblNewPIN = Galrotro.Resources.Strings.ChNewPIN;
            this.lblConfPIN = Galrotro.Resources.Strings.ChConfPIN;
            this.FirstTrial = isFirstTrial;
            this.AttemptsRemaining = attempts;
            
            this.HelpRequested += frmToolsChangePIN_HelpRequested;
        }

        #region Visual/ControlBox Style setup stuff

        /// <summary>
        /// Clean any resources being used.
        /// </summary>
        /// <param name="disposing">If true, it releases all the managed and unmanaged resources; otherwise, only the unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // Releases the components container only on an explicit Dispose; the base class
            // handles the controls.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        { 
            this.labelModPIN = new System.Windows.Forms.Label();
            this.labelCurrPIN = new System.Windows.Forms.Label();
            this.labelNewPIN = new System.Windows.Forms.Label();
            this.labelConfPIN = new System.Windows.Forms.Label();
            this.textCurrPIN = new System.Windows.Forms.TextBox();
            this.textNewPIN = new System.Windows.Forms.TextBox();
            this.textConfPIN = new System.Windows.Forms.TextBox();
            this.checkShowCode = new System.Windows.Forms.CheckBox();
            this.remainingAttempts = new RemainingAttempsControl();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnOK.Location = new System.Drawing.Point(202, 165);
            this.btnOK.Text = Galrotro.Resources.Strings.StaticButtonOKText;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnCancel.Location = new System.Drawing.Point(295, 165);
            this.btnCancel.Text = Galrotro.Resources.Strings.StaticButtonCancelText;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // remainingAttempts
            // 
            this.remainingAttempts.BackColor = System.Drawing.Color.Transparent;
            this.remainingAttempts.Location = new System.Drawing.Point(23, 23);
            this.remainingAttempts.Visible = false;
            this.remainingAttempts.TabIndex = 6;

            // 
            // labelModPIN
            // 
            this.labelModPIN.AutoSize = true;
            this.labelModPIN.BackColor = System.Drawing.Color.Transparent;
            this.labelModPIN.Location = new System.Drawing.Point(23, 23);
            this.labelModPIN.Name = "labelModPIN";
            this.labelModPIN.Size = new System.Drawing.Size(25, 13);
            this.labelModPIN.TabIndex = 2;
            this.labelModPIN.Text = Strings.StaticLabelNameChangePIN;
            // 
            // labelCurrPIN
            // 
            this.labelCurrPIN.AutoSize = true;
            this.labelCurrPIN.BackColor = System.Drawing.Color.Transparent;
            this.labelCurrPIN.Location = new System.Drawing.Point(23, 50);
            this.labelCurrPIN.Name = "labelCurrPIN";
            this.labelCurrPIN.Size = new System.Drawing.Size(25, 13);
            this.labelCurrPIN.TabIndex = 3;
            this.labelCurrPIN.Text = Strings.StaticLabelCurrentPIN;
            // 
            // labelNewPIN
            // 
            this.labelNewPIN.AutoSize = true;
            this.labelNewPIN.BackColor = System.Drawing.Color.Transparent;
            this.labelNewPIN.Location = new System.Drawing.Point(23, 80);
            this.labelNewPIN.Name = "labelNewPIN";
            this.labelNewPIN.Size = new System.Drawing.Size(25, 13);
            this.labelNewPIN.TabIndex = 4;
            this.labelNewPIN.Text = Strings.StaticLabelNewPIN;
            // 
            // labelConfPIN
            // 
            this.labelConfPIN.AutoSize = true;
            this.labelConfPIN.BackColor = System.Drawing.Color.Transparent;
            this.labelConfPIN.Location = new System.Drawing.Point(23, 110);
            this.labelConfPIN.Name = "labelConfPIN";
            this.labelConfPIN.Size = new System.Drawing.Size(25, 13);
            this.labelConfPIN.TabIndex = 5;
            this.labelConfPIN.Text = Strings.StaticLabelConfirmPIN;
            // 
            // textCurrPIN
            // 
            this.textCurrPIN.Location = new System.Drawing.Point(277, 47);
            this.textCurrPIN.MaxLength = 8;
            this.textCurrPIN.Name = "textCurrPIN";
            this.textCurrPIN.PasswordChar = '?';
            this.textCurrPIN.Size = new System.Drawing.Size(100, 21);
            this.textCurrPIN.TabIndex = 6;
            this.textCurrPIN.UseSystemPasswordChar = true;
            this.textCurrPIN.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textCurrPIN_KeyPress);
            this.textCurrPIN.TextChanged += new System.EventHandler(this.textCurrPIN_TextChanged);
            // 
            // textNewPIN
            // 
            this.textNewPIN.Location = new System.Drawing.Point(277, 77);
            this.textNewPIN.MaxLength = 8;
            this.textNewPIN.Name = "textNewPIN";
            this.textNewPIN.PasswordChar = '?';
            this.textNewPIN.Size = new System.Drawing.Size(100, 21);
            this.textNewPIN.TabIndex = 7;
            this.textNewPIN.UseSystemPasswordChar = true;
            this.textNewPIN.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textNewPIN_KeyPress);
            this.textNewPIN.TextChanged += new System.EventHandler(this.textNewPIN_TextChanged);
            // 
            // textConfPIN
            // 
            this.textConfPIN.Location = new System.Drawing.Point(277, 107);
            this.textConfPIN.MaxLength = 8;
            this.textConfPIN.Name = "textConfPIN";
            this.textConfPIN.PasswordChar = '?';
            this.textConfPIN.Size = new System.Drawing.Size(100, 21);
            this.textConfPIN.TabIndex = 8;
            this.textConfPIN.UseSystemPasswordChar = true;
            this.textConfPIN.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textConfPIN_KeyPress);
            this.textConfPIN.TextChanged += new System.EventHandler(this.textConfPIN_TextChanged);
            // 
            // checkShowCode
            // 
            this.checkShowCode.AutoSize = true;
            this.checkShowCode.Location = new System.Drawing.Point(202, 137);
            this.checkShowCode.Name = "checkShowCode";
            this.checkShowCode.TabIndex = 9;
            this.checkShowCode.CheckedChanged += new System.EventHandler(this.checkShowCode_CheckedChanged);
            this.checkShowCode.BackColor = System.Drawing.Color.Transparent;
            // 
            // frmToolsChangePIN
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(394, 208);
            // add controls after the size has been set, so we are using a local, already-scaled size value
            this.Controls.Add(this.labelConfPIN);
            this.Controls.Add(this.labelNewPIN);
            this.Controls.Add(this.labelCurrPIN);
            this.Controls.Add(this.textConfPIN);
            this.Controls.Add(this.textNewPIN);
            this.Controls.Add(this.labelModPIN);
            this.Controls.Add(this.textCurrPIN);
            this.Controls.Add(this.remainingAttempts);
            this.Controls.Add(this.checkShowCode);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmToolsChangePIN";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Controls.SetChildIndex(this.textCurrPIN, 0);
            this.Controls.SetChildIndex(this.labelModPIN, 0);
            this.Controls.SetChildIndex(this.textNewPIN, 0);
            this.Controls.SetChildIndex(this.textConfPIN, 0);
            this.Controls.SetChildIndex(this.remainingAttempts, 0);
            this.Controls.SetChildIndex(this.labelCurrPIN, 0);
            this.Controls.SetChildIndex(this.btnOK, 0);
            this.Controls.SetChildIndex(this.labelNewPIN, 0);
            this.Controls.SetChildIndex(this.btnCancel, 0);
            this.Controls.SetChildIndex(this.labelConfPIN, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion Visual/ControlBox Style setup stuff
   }
}
