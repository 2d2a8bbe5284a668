/*
 * Drives a three-step dialog for replacing a code, leaving every check to listeners of its events.
 * Once the old-code entry reaches the stored code's length, it is sent through
 * OnConfirmOldLockingCode, and the reply through ProcessOldLockingCodeConfirmed either unlocks the
 * new-code box or resets all boxes. Edits to the new code raise OnValidateNewLockingCode, whose
 * reply enables the confirm box. OK validates again and, if valid, raises OnConfirmNewLockingCode;
 * the reply through ProcessNewLockingCodeConfirmed either closes with OK and the new code or
 * clears the new and confirm boxes. Key presses in all three boxes are filtered through
 * OnValidateKeyCode.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Galrotro.CommonDialogs;
using Galrotro.Resources;

namespace Galrotro.Gui.View.Options.Locking
{
    internal sealed partial class frmChangeLockingCode : DialogFormBase, IChangeLockingCodeView
    {
        /// <summary>
        /// Starts as the current code and serves as the reference for the length checks; it is
        /// replaced by the confirmed new code on OK and emptied on Cancel.
        /// </summary>
        public string LockingCode { get; set; }

        public event Action<string, string> OnConfirmOldLockingCode;
        public event Action<RequestWithResponsePin<LockingCodeValidationRequest, bool>> OnValidateNewLockingCode;
        public event Action<string, string> OnConfirmNewLockingCode;
        public event Action<RequestWithResponsePin<char, bool>> OnValidateKeyCode;

        public frmChangeLockingCode(string lockingCode)
        {
            InitializeComponent();
            
            // When DesignMode is true the constructor stops after building the controls, so
            // captions, sizing and handlers are left unset.
            if (DesignMode)
            {
                return;
            }

            ConfigureButtons(new List<Button> { btnCancel, btnOK });
            SetSize();

            LockingCode = lockingCode;

            Text = Strings.ChangeLockingCaption;
            btnOK.Text = Strings.ButtonOK;
            btnCancel.Text = Strings.ButtonCancel;
            lblPleaseSelect.Text = Strings.ChangeLockingNote;
            lblOldCode.Text = Strings.ChangeLockingOldCode;
            lblNewCode.Text = Strings.ChangeLockingNewCode;
            lblConfirm.Text = Strings.ChangeLockingConfirm;
            chkDisplayCode.Text = Strings.DisplayCode;
            // The new and confirm boxes stay disabled until the old code is confirmed and the new
            // code is judged valid.
            txtNewCode.Enabled = false;
            txtConfirmCode.Enabled = false;

            txtLockingCode.TextChanged += OnLockingCodeChanged;
            txtLockingCode.KeyPress += OnLockingCodeKeyPress;
            txtNewCode.KeyPress += OnLockingCodeKeyPress;
            // GotFocus reruns the new-code check, so focusing this box after the old code is
            // confirmed sets the confirm box's enabled state right away.
            txtNewCode.GotFocus += OnNewCodeChanged;
            txtConfirmCode.KeyPress += OnLockingCodeKeyPress;
            txtConfirmCode.TextChanged += OnConfirmCodeChanged;
            txtNewCode.TextChanged += OnNewCodeChanged;
            chkDisplayCode.CheckedChanged += OnDisplayCodeCheckedChanged;
            btnOK.Click += OnOKClicked;
            btnCancel.Click += OnCancelClicked;
        }

        public void ProcessOldLockingCodeConfirmed(LockingCodeConfirmationInfo info)
        {
            if (info.IsLockingCodeConfirmed)
            {
                txtNewCode.Enabled = true;
                txtNewCode.Focus();
                return;
            }

            // A wrong old code wipes all three entries and locks the later boxes again, so the
            // user restarts from the first step.
            txtLockingCode.Text = string.Empty;
            txtLockingCode.Focus();

            txtNewCode.Text = string.Empty;
            txtConfirmCode.Text = string.Empty;

            txtNewCode.Enabled = false;
            txtConfirmCode.Enabled = false;
        }

        public void ProcessNewLockingCodeConfirmed(LockingCodeConfirmationInfo info)
        {
            if (!info.IsLockingCodeConfirmed)
            {
                txtConfirmCode.Text = string.Empty;
                txtNewCode.Text = string.Empty;
                txtNewCode.Focus();

                return;
            }

            DialogResult = DialogResult.OK;
            // The stored code is taken from the reply, not from the text box.
            LockingCode = info.LockingCode;
            Hide();
        }

        /// <summary>
        /// Receives the reply to the check run on OK: an invalid new code returns focus to its box,
        /// and a valid one passes the new and confirm texts on for comparison.
        /// </summary>
        private void ProcessLockingCodeValidated(bool isValid)
        {
            if (!isValid)
            {
                txtNewCode.Focus();
                return;
            }

            OnConfirmNewLockingCode(txtNewCode.Text, txtConfirmCode.Text);
        }

        private void SetSize()
        {
            // Labels get fixed widths: the heading spans from its left edge to ButtonDistance
            // short of the right edge, and the others also leave room for a text box, so
            // lblOldCode at X 24 gets 394 - 24 - 179 - ButtonDistance. Every text box is
            // right-aligned with Cancel, and all three share the 179 width used here.
            foreach (Control control in Controls)
            {
                if (control is Label)
                {
                    control.AutoSize = false;

                    if (control == lblPleaseSelect)
                    {
                        control.Width = ClientSize.Width - control.Location.X - ButtonDistance;
                    }
                    else
                    {
                        control.Width = ClientSize.Width - control.Location.X - ButtonDistance - txtConfirmCode.Width;
                    }
                }

                if (control is TextBox)
                {
                    control.Left = btnCancel.Right - control.Width;
                }
            }
        }

        protected override void OnShown(EventArgs e)
        {
            txtLockingCode.Focus();
            base.OnShown(e);
        }

        private void OnDisplayCodeCheckedChanged(object sender, EventArgs e)
        {
            txtNewCode.UseSystemPasswordChar = !chkDisplayCode.Checked;
            txtConfirmCode.UseSystemPasswordChar = !chkDisplayCode.Checked;
            txtLockingCode.UseSystemPasswordChar = !chkDisplayCode.Checked;
        }

        private void OnOKClicked(object sender, EventArgs e)
        {
            using (new Galrotro.LogEngine.Tracer())
            {
                try
                {
                    // If the old-code entry does not match the stored length, OK repeats the
                    // old-code confirmation instead of moving on; the new-code check here passes
                    // true, where typing passes false.
                    if(txtLockingCode.Text.Length != LockingCode.Length)
                    {
                        OnConfirmOldLockingCode(LockingCode, txtLockingCode.Text);
                        return;
                    }

                    LockingCodeValidationRequest validationData = new LockingCodeValidationRequest(txtNewCode.Text, true);

                    RequestWithResponsePin<LockingCodeValidationRequest, bool> request = new RequestWithResponsePin<LockingCodeValidationRequest, bool>(validationData,
                                                                                                                                                        ProcessLockingCodeValidated);
                    OnValidateNewLockingCode(request);
                }
                catch(Exception exception)
                {
                    DisplayMessages.ReportError(exception);
                }
            }
        }

        private void OnCancelClicked(object sender, EventArgs e)
        {
            using (new Galrotro.LogEngine.Tracer())
            {
                try
                {
                    DialogResult = DialogResult.Abort;
                    LockingCode = string.Empty;
                    Hide();
                }
                catch (Exception exception)
                {
                    DisplayMessages.ReportError(exception);
                }
            }
        }

        private void OnLockingCodeChanged(object sender, EventArgs e)
        {
            txtLockingCode.Text = txtLockingCode.Text.Trim();

            // With a stored code of 4 characters, typing the third leaves the later boxes
            // disabled, while the fourth or any further one sends the entry for confirmation.
            if (txtLockingCode.Text.Length >= LockingCode.Length)
            {
                OnConfirmOldLockingCode(LockingCode, txtLockingCode.Text);
                return;
            }

            txtNewCode.Enabled = false;
            txtConfirmCode.Enabled = false;
        }

        private void OnNewCodeChanged(object sender, EventArgs e)
        {
            txtNewCode.Text = txtNewCode.Text.Trim();

            LockingCodeValidationRequest validationData = new LockingCodeValidationRequest(txtNewCode.Text, false);

            RequestWithResponsePin<LockingCodeValidationRequest, bool> request = new RequestWithResponsePin<LockingCodeValidationRequest, bool>(validationData,
                                                                                                                                                isValid => txtConfirmCode.Enabled = isValid);

            OnValidateNewLockingCode(request);
        }

        private void OnConfirmCodeChanged(object sender, EventArgs e)
        {
            txtConfirmCode.Text = txtConfirmCode.Text.Trim();
        }

        private void OnLockingCodeKeyPress(object sender, KeyPressEventArgs e)
        {
            // The reply must come before this handler returns, since e.Handled is read then; a
            // false reply suppresses the key.
            OnValidateKeyCode(new RequestWithResponsePin<char, bool>(e.KeyChar, isKeyCodeValid => e.Handled = !isKeyCodeValid));
        }
    }
}
