/*
 * Runs a modal dialog that asks for an existing PIN, in either an enter mode or a toggle mode
 * chosen by IEnterOrTogglePinArguments. The constructor builds the layout, then applies the
 * arguments: remaining attempts, the state and visibility of the save checkbox, and a hint label
 * that appears only in toggle mode. Digit-only input of 4 to 8 characters enables OK. OK copies
 * the text into EnteredPin and hides the form with DialogResult.OK. Cancel empties EnteredPin and
 * hides with Abort. F1 and the Help button both raise HelpShouldBeDisplayed.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using Galrotro.CommonDialogs;
using Galrotro.Core.Contracts;

namespace Galrotro.View.SecondaryWindows
{
    using Resources = Galrotro.Resources.Strings;

    internal class EnterOrTogglePin : DialogFormBase
    {
        private Action<Form> helpShouldBeDisplayed;
        private System.ComponentModel.IContainer components;
        private Button btnHelp;
        private Label lblEnter;
        private TextBox txtPIN;
        private CheckBox checkBoxSave;
        private Label lblHint;
        private CheckBox checkShowCode;
        private RemainingAttempsControl remainingAttempts;

        internal event Action<Form> HelpShouldBeDisplayed
        {
            add
            {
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

        private bool SavingPinIsAllowed
        {
            get
            {
                return checkBoxSave.Enabled;
            }
            set
            {
                // Disallowing saving also unchecks the box, and allowing it again keeps the box
                // unchecked. For example, Checked true with value false gives unchecked and
                // disabled, and a later value of true gives unchecked and enabled.
                checkBoxSave.Checked = value && checkBoxSave.Checked;
                checkBoxSave.Enabled = value;
            }
        }

        internal bool PinShouldBeSaved
        {
            get
            {
                // Callers read this after the dialog hides to learn whether the user chose to save
                // the PIN.
                return checkBoxSave.Checked; 
            }
            set
            {
                checkBoxSave.Checked = value;
            }
        }

        private bool SavingPinIsVisible
        {
            get { return checkBoxSave.Visible; }
            set { checkBoxSave.Visible = value; }
        }

        /// <summary>
        /// Set only by the OK and Cancel handlers, so it stays null until one of them runs.
        /// </summary>
        internal string EnteredPin { get; private set; }

        internal void AbortDialog()
        {
            if (IsDisposed)
            {
                // The IsDisposed guard lets a late abort log and return without touching a
                // disposed form.
                logger.Log(System.Diagnostics.TraceLevel.Info, "EnterOrTogglePin: Already disposed, exit");
                return;
            }
            DialogResult = DialogResult.Abort;
            Close();
        }

        private void SetSize()
        {
            // Keeps the three text controls inside the client area with a margin of twice the OK
            // button height.
            lblHint.Width = ClientSize.Width - 2 * btnOK.Height;
            lblEnter.Width = ClientSize.Width - 2 * btnOK.Height;
            checkBoxSave.Width = ClientSize.Width - 2 * btnOK.Height;
        }

        private void SetBtnLocation()
        {
            // Places the buttons right to left from the edge. With Help 82 by 23 and client width
            // 394, margin is 24, Help.Left is 394 - 24 - 82 = 288, and Cancel sits 12 pixels to
            // its left.
            int margin = btnHelp.Size.Height + 1;
            btnHelp.Left = ClientSize.Width - margin - btnHelp.Size.Width;
            btnCancel.Left = btnHelp.Left - margin / 2 - btnCancel.Width;
            btnOK.Left = btnCancel.Left - margin / 2 - btnOK.Width;
        }

        private void OnEnterPINHelpRequested(object sender, HelpEventArgs hlpevent)
        {
            ShowHelp();
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Activate brings the dialog forward so the focus set next lands in the PIN box.
            Activate();
            txtPIN.Focus();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (SavingPinIsAllowed)
            {
                // This refills the box with a PIN stored by an earlier OK on this instance; a null
                // EnteredPin leaves the box empty.
                txtPIN.Text = EnteredPin;
            }
        }

        private void OnButtonOkClick(object sender, EventArgs e)
        {
            try
            {
                // The finally block restores the default cursor whether the try block succeeds or
                // throws.
                Cursor.Current = Cursors.WaitCursor;
                EnteredPin = txtPIN.Text;
                DialogResult = DialogResult.OK;
                Hide();
            }
            catch (Exception)
            {
                TopMost = false;
                DisplayMessages.DisplayWarningMessage(Resources.InPinError);
                TopMost = true;
                txtPIN.Text = String.Empty;
                btnOK.Enabled = false;
                txtPIN.Focus();
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }
        
        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            DialogResult = DialogResult.Abort;
            // Emptying EnteredPin keeps a PIN from an earlier OK from being returned after a
            // cancel.
            EnteredPin = String.Empty;
            Hide();
        }

        private void btnHelp_Click(object sender, EventArgs e)
        {
            ShowHelp();
        }

        private void ShowHelp()
        {
            // The handler is copied to a local so a removal between the null check and the call
            // cannot leave it null.
            var handler = helpShouldBeDisplayed;
            if (handler != null)
                handler(this);
        }

        private bool IsTextOK()
        {
            int lenght = txtPIN.Text.Length;

            // Accepts 4 to 8 characters, which matches MaxLength 8 on the box.
            return ((lenght > 3) && (lenght < 9));
        }

        private void txtPIN_TextChanged(object sender, EventArgs e)
        {
            // The trim removes whitespace that a paste can bring in past the KeyPress filter.
            txtPIN.Text = txtPIN.Text.Trim();

            btnOK.Enabled = IsTextOK();
        }

        private void txtPIN_KeyPress(object sender, KeyPressEventArgs e)
        {
            char c = e.KeyChar;
            if ((!Char.IsDigit(c)) && (!Char.IsControl(c)))
            {
                System.Media.SystemSounds.Beep.Play();
                e.Handled = true;
            }
        }

        internal EnterOrTogglePin(IEnterOrTogglePinArguments arguments)
        {
            InitializeComponent();

            SetSize();
            SetBtnLocation();
            TopMost = true;

            checkShowCode.Text = Resources.DisplayCode;
            btnOK.Text = Resources.ButtonOK;
            btnCancel.Text = Resources.ButtonCancel;
            btnHelp.Text = Resources.StringHelp;
            btnOK.Enabled = false;
            txtPIN.Text = String.Empty;
            HelpRequested += OnEnterPINHelpRequested;

            lblHint.Text = Resources.StringReqPinHint;
            lblHint.Visible = false;
            // The hint is aligned with the left edge of the prompt label, and keeps its own
            // vertical position.
            lblHint.Location = new System.Drawing.Point(lblEnter.Location.X, lblHint.Location.Y);

            Text = Resources.EnterPIN;
            lblEnter.Text = Resources.EnterPINText;
            checkBoxSave.Text = Resources.EnterPINText2;

            // With null arguments the dialog keeps its designer defaults: the attempts control and
            // the hint stay hidden.
            if (arguments == null)
                return;

            remainingAttempts.SetUpForAttempts(true, arguments.RemainingPinAttempts);
            // The saved state is set before SavingPinIsAllowed, so a disallowed save clears it.
            checkBoxSave.Checked = arguments.PinIsSaved;
            SavingPinIsAllowed = arguments.SavingPinIsAllowed;
            SavingPinIsVisible = !arguments.PinShouldBeToggled;
            // The handler is attached before Visible is set, so showing the hint in toggle mode
            // runs the layout shift. In enter mode Visible stays false and nothing moves.
            lblHint.VisibleChanged += OnLblHintOnVisibleChanged;
            lblHint.Visible = arguments.PinShouldBeToggled;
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
            this.btnHelp = new System.Windows.Forms.Button();
            this.lblEnter = new System.Windows.Forms.Label();
            this.txtPIN = new System.Windows.Forms.TextBox();
            this.checkBoxSave = new System.Windows.Forms.CheckBox();
            this.lblHint = new System.Windows.Forms.Label();
            this.checkShowCode = new System.Windows.Forms.CheckBox();
            this.remainingAttempts = new Galrotro.View.SecondaryWindows.RemainingAttempsControl();
            this.SuspendLayout();

            this.btnOK.FlatStyle = FlatStyle.System;
            this.btnOK.Location = new System.Drawing.Point(105, 127);
            this.btnOK.Text = "???";
            this.btnOK.Click += new System.EventHandler(this.OnButtonOkClick);

            this.btnCancel.FlatStyle = FlatStyle.System;
            this.btnCancel.Location = new System.Drawing.Point(199, 127);
            this.btnCancel.Text = "???";
            this.btnCancel.Click +=new System.EventHandler(this.btnCancel_Click);

            this.btnHelp.FlatStyle = FlatStyle.System;
            this.btnHelp.Location = new System.Drawing.Point(292, 127);
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.Size = new System.Drawing.Size(82, 23);
            this.btnHelp.TabIndex = 2;
            this.btnHelp.Text = "???";
            this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
            // 
            // lblEnter
            // 
            this.lblEnter.BackColor = System.Drawing.Color.Transparent;
            this.lblEnter.Location = new System.Drawing.Point(23, 23);
            this.lblEnter.Name = "lblEnter";
            this.lblEnter.Size = new System.Drawing.Size(25, 13);
            this.lblEnter.TabIndex = 3;
            this.lblEnter.Text = "???";
            // 
            // txtPIN
            // 
            this.txtPIN.Location = new System.Drawing.Point(23, 50);
            this.txtPIN.MaxLength = 8;
            this.txtPIN.Name = "txtPIN";
            this.txtPIN.PasswordChar = '?';
            this.txtPIN.Size = new System.Drawing.Size(100, 21);
            this.txtPIN.TabIndex = 4;
            this.txtPIN.UseSystemPasswordChar = true;
            this.txtPIN.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtPIN_KeyPress);
            this.txtPIN.TextChanged += new System.EventHandler(this.txtPIN_TextChanged);
            // 
            // checkShowCode
            // 
            this.checkShowCode.AutoSize = true;
            this.checkShowCode.Location = new System.Drawing.Point(24, 77);
            this.checkShowCode.Name = "checkShowCode";
            this.checkShowCode.TabIndex = 9;
            this.checkShowCode.CheckedChanged += new System.EventHandler(this.checkShowCode_CheckedChanged);
            this.checkShowCode.BackColor = System.Drawing.Color.Transparent;
            // 
            // checkBoxSave
            // 
            this.checkBoxSave.AutoSize = true;
            this.checkBoxSave.BackColor = System.Drawing.Color.Transparent;
            this.checkBoxSave.Location = new System.Drawing.Point(24, 95);
            this.checkBoxSave.Name = "checkBoxSave";
            this.checkBoxSave.Size = new System.Drawing.Size(44, 17);
            this.checkBoxSave.TabIndex = 5;
            this.checkBoxSave.Text = "???";
            this.checkBoxSave.UseVisualStyleBackColor = false;
            // 
            // remainingAttempts
            // 
            this.remainingAttempts.BackColor = System.Drawing.Color.Transparent;
            this.remainingAttempts.Location = new System.Drawing.Point(23, 23);
            this.remainingAttempts.Visible = false;
            this.remainingAttempts.TabIndex = 6;
            // 
            // lblHint
            // 
            this.lblHint.BackColor = System.Drawing.Color.Transparent;
            this.lblHint.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblHint.Location = new System.Drawing.Point(120, 100);
            this.lblHint.Name = "lblHint";
            this.lblHint.Size = new System.Drawing.Size(254, 32);
            this.lblHint.TabIndex = 6;
            this.lblHint.Text = "???";
            // 
            // frmEnterPIN
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(394, 167);
            this.Controls.Add(this.remainingAttempts);
            this.Controls.Add(this.lblHint);
            this.Controls.Add(this.txtPIN);
            this.Controls.Add(this.lblEnter);
            this.Controls.Add(this.checkBoxSave);
            this.Controls.Add(this.checkShowCode);
            this.Controls.Add(this.btnHelp);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmEnterPIN";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.TopMost = true;
            this.Controls.SetChildIndex(this.btnHelp, 0);
            this.Controls.SetChildIndex(this.checkBoxSave, 0);
            this.Controls.SetChildIndex(this.btnCancel, 0);
            this.Controls.SetChildIndex(this.lblEnter, 0);
            this.Controls.SetChildIndex(this.btnOK, 0);
            this.Controls.SetChildIndex(this.txtPIN, 0);
            this.Controls.SetChildIndex(this.lblHint, 0);
            this.Controls.SetChildIndex(this.remainingAttempts, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        private void checkShowCode_CheckedChanged(object sender, EventArgs e)
        {
            // UseSystemPasswordChar takes precedence over PasswordChar, so showing the code clears
            // both.
            if (checkShowCode.Checked)
            {
                txtPIN.PasswordChar = '\0';
                txtPIN.UseSystemPasswordChar = false;
            }
            else
            {
                txtPIN.UseSystemPasswordChar = true;
                txtPIN.PasswordChar = '?';
            }
        }

        private void OnLblHintOnVisibleChanged(object sender, EventArgs e)
        {
            // The hint's preferred height becomes the shift. With a height of 13, the buttons move
            // from Top 127 to 140 and the form grows by 13 pixels.
            var preferredSize = lblHint.GetPreferredSize(System.Drawing.Size.Empty);
            var offset = preferredSize.Height;
            btnCancel.Top += offset;
            btnOK.Top += offset;
            btnHelp.Top += offset;
            Height += offset;
        }
    }
}
