/*
 * Runs a modal prompt that checks a typed code against the code passed to the constructor, without
 * doing the comparison itself. Each key press is sent out through OnValidateKeyCode and dropped if
 * the reply says no. OK sends the stored and typed codes through OnConfirmLockingCode, and the
 * listener answers by calling ProcessLockingCodeConfirmed, which either closes the form with OK or
 * clears the box for another try. Cancel closes with Abort and empties LockingCode.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Galrotro.CommonDialogs;
using Galrotro.Resources;

namespace Galrotro.Gui.View.Options.Locking
{
    public sealed partial class EnterLockingCode : DialogFormBase, IEnterLockingCodeView
    {
        /// <summary>
        /// Holds the expected code until a confirmation succeeds, then the typed code; it is
        /// emptied on Cancel.
        /// </summary>
        private string lockingCode;

        public string LockingCode
        {
            get { return lockingCode; }
            set { lockingCode = value; }
        }

        public event Action<RequestWithResponsePin<char, bool>> OnValidateKeyCode;
        public event Action<string, string> OnConfirmLockingCode;

        public EnterLockingCode(string lockingCode)
        {
            InitializeComponent();
            ConfigureButtons(new List<Button> { btnCancel, btnOK });
            SetSize();

            // Right-aligns the text box with the Cancel button's right edge, using the button
            // position left after ConfigureButtons and SetSize.
            txtConfirmCode.Left = btnCancel.Right - txtConfirmCode.Width;
            this.lockingCode = lockingCode;

            Text = Strings.EnterLockingHeader;
            chkDisplayCode.Text = Strings.DisplayCode;
            btnOK.Text = Strings.ButtonOK;
            btnCancel.Text = Strings.ButtonCancel;
            lblPleaseConfirm.Text = Strings.LockSettingsEnter;
            lblConfirmCode.Text = Strings.EnterLockingText;

            btnOK.Click += OnOkClicked;
            btnCancel.Click += OnCancelClicked;
            txtConfirmCode.TextChanged += OnConfirmCodeChanged;
            txtConfirmCode.KeyPress += OnConfirmCodeKeyPress;
            chkDisplayCode.CheckedChanged += OnDisplayCodeChecked;
        }

        public void ProcessLockingCodeConfirmed(LockingCodeConfirmationInfo info)
        {
            if (!info.IsLockingCodeConfirmed)
            {
                txtConfirmCode.Text = string.Empty;
                txtConfirmCode.Focus();

                return;
            }

            DialogResult = DialogResult.OK;
            // On success the stored value becomes the typed text, so LockingCode afterwards reads
            // what the user entered.
            lockingCode = txtConfirmCode.Text;
            Hide();
        }

        protected override void OnShown(EventArgs e)
        {
            txtConfirmCode.Focus();
        }


        private void SetSize()
        {
            // Both labels keep a ButtonDistance margin on each side, and the second also leaves
            // room for the 140-pixel text box beside it, so a 394-pixel client width gives it 254
            // - 2 * ButtonDistance.
            lblPleaseConfirm.Width = ClientSize.Width - 2 * ButtonDistance;
            lblConfirmCode.Width = ClientSize.Width - 2 * ButtonDistance - txtConfirmCode.Width;
        }

        private void OnDisplayCodeChecked(object sender, EventArgs e)
        {
            txtConfirmCode.UseSystemPasswordChar = !chkDisplayCode.Checked;
        }

        private void OnConfirmCodeKeyPress(object sender, KeyPressEventArgs e)
        {
            // KeyPress reads e.Handled only after this handler returns, so the reply must be given
            // synchronously; a false reply sets Handled and the character is not inserted.
            OnValidateKeyCode(new RequestWithResponsePin<char, bool>(e.KeyChar, isKeyCodeValid => e.Handled = !isKeyCodeValid));
        }

        private void OnConfirmCodeChanged(object sender, EventArgs e)
        {
            txtConfirmCode.Text = txtConfirmCode.Text.Trim();
        }

        private void OnCancelClicked(object sender, EventArgs e)
        {
            using (new Galrotro.LogEngine.Tracer())
            {
                try
                {
                    DialogResult = DialogResult.Abort;
                    lockingCode = string.Empty;
                    Hide();
                }
                catch (Exception exception)
                {
                    DisplayMessages.ReportError(exception);
                }
            }
        }

        private void OnOkClicked(object sender, EventArgs e)
        {
            using (new Galrotro.LogEngine.Tracer())
            {
                try
                {
                    OnConfirmLockingCode(lockingCode, txtConfirmCode.Text);
                }
                catch (Exception exception)
                {
                    DisplayMessages.ReportError(exception);
                }
            }
        }
    }
}
