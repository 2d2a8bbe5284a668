/*
 * Asks the user for an eight-digit PUK, masked by default and shown in clear while the check box
 * is ticked. Typing is limited to digits, the text is trimmed on every change, and OK is enabled
 * only at exactly eight characters. Pressing OK also checks that the text parses as an integer,
 * then sets DialogResult to OK and hides the form so the caller can read EnteredPuk. Cancel and
 * AbortDialog both end with DialogResult.Abort.
 */
using System;
using System.Windows.Forms;
using Galrotro.CommonDialogs;
using Galrotro.Core.Contracts;


namespace Galrotro.View.SecondaryWindows
{
    partial class EnterPuk
    {       
        /// <summary>
        /// Lets OnPaint focus the PUK box on the first paint only, so later repaints do not pull
        /// focus back.
        /// </summary>
        private bool onlyOnce = true;

        internal event Action<Form> HelpShouldBeDisplayed;
        
        internal string EnteredPuk
        {
            // Setting Text raises TextChanged, so a value set here is trimmed and re-checked like
            // typed input.
            set
            {
                this.txtPUK.Text = value;
            }
            get
            {
                return this.txtPUK.Text;
            }
        }
        
        internal EnterPuk(IEnterPukArguments arguments)
        {
            InitializeComponent();
            
            SetSize();
            this.Text = Resources.Strings.EnterPukTitle;
            this.lblInfo.Text = Resources.Strings.EnterPukText;
            // Only with arguments are the button texts set, OK disabled until valid, help wired up
            // and the attempts control set up.
            if (arguments != null)
            {
                this.checkShowCode.Text = Resources.Strings.DisplayCode;
                this.btnOK.Text = Resources.Strings.ButtonOK;
                this.btnCancel.Text = Resources.Strings.ButtonCancel;
                this.btnOK.Enabled = false;
                this.HelpRequested += new HelpEventHandler(frmEnterPUK_HelpRequested);
                try
                {
                    remainingAttempts.SetUpForAttempts(false,  arguments.RemainingPukAttempts);
                }
                catch
                {
                    remainingAttempts.SetUpForAttempts(false, 2);
                }
            }
        }

        internal void AbortDialog()
        {
            if (IsDisposed == true)
            {
                logger.Log(System.Diagnostics.TraceLevel.Info, "frmEnterPUK: Already disposed, exit");
                return;
            }

            this.DialogResult = DialogResult.Abort;
            this.Close();
        }

        private void SetSize()
        {
            // The label is kept narrower than the client area by twice the OK button's height.
            this.lblInfo.Width = this.ClientSize.Width - 2 * this.btnOK.Height;
        }

        private void frmEnterPUK_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            if (HelpShouldBeDisplayed != null)
            {
                HelpShouldBeDisplayed(this);
            }
        }

        private void txtPUK_TextChanged(object sender, EventArgs e)
        {
            // Assigning the trimmed text raises TextChanged again, but the second pass finds
            // nothing to trim.
            this.txtPUK.Text = this.txtPUK.Text.Trim();
            this.btnOK.Enabled = IsTextOK();
        }

        private void txtPUK_KeyPress(object sender, KeyPressEventArgs e)
        {
            char c = e.KeyChar;
            // Control characters such as Backspace pass through; any other non-digit is dropped
            // with a beep.
            if (!Char.IsDigit(c) && !Char.IsControl(c))
            {
                System.Media.SystemSounds.Beep.Play();
                e.Handled = true;
            }
        }

        /// <summary>
        /// This function checks whether the entered PUK has the required length
        /// </summary>
        /// <returns>bool</returns>
        private bool IsTextOK()
        {
            // Eight matches the text box's MaxLength, so OK turns on only once the box is full.
            btnOK.Enabled = (txtPUK.Text.Length == 8);
            btnOK.Focus();
            return btnOK.Enabled;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (onlyOnce)
            {
                this.txtPUK.Focus();                
                onlyOnce = false;
            }
        }
    
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoOptimization)]
        private void btnOK_Click(object sender, EventArgs e)
        {            
            try
            {
                // Only checks that the text parses as an Int32; eight digits always fit, so only
                // non-digit text reaches the catch.
                Convert.ToInt32(this.txtPUK.Text);
                DialogResult = DialogResult.OK;
                Hide();
            }
            catch(Exception)
            {
                // TopMost is turned off while the warning is shown, so the message box is not kept
                // behind this dialog.
                TopMost = false;
                DisplayMessages.DisplayWarningMessage(Resources.Strings.InPukError);
                TopMost = true;
                this.txtPUK.Text = string.Empty;
                btnOK.Enabled = false;
                txtPUK.Focus();
            }            
        }
    
        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Cancel reports Abort, the same result AbortDialog sets.
            DialogResult = DialogResult.Abort;
            Hide();
        }

        private void checkShowCode_CheckedChanged(object sender, EventArgs e)
        {
            if (checkShowCode.Checked)
            {
                // UseSystemPasswordChar overrides PasswordChar when true, so both must be cleared
                // for the code to show.
                txtPUK.PasswordChar = '\0';
                txtPUK.UseSystemPasswordChar = false;
            }
            else
            {
                txtPUK.UseSystemPasswordChar = true;
                txtPUK.PasswordChar = '?';
            }
        }
    }
    
}
