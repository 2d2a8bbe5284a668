/*
 * Collects a locking code typed twice, but leaves every check to listeners: it raises events
 * carrying RequestWithResponsePin objects whose callbacks apply the answers to the form. Each key
 * press asks OnValidateKeyCode whether to keep the character, and each edit of the first box asks
 * OnValidateLockingCode whether to enable the confirm box. OK sends the same validation with a
 * true flag; a positive reply raises OnConfirmLockingCode, whose answer returns through
 * ProcessLockingCodeConfirmed. Cancel returns Abort with an empty LockingCode.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Galrotro.CommonDialogs;
using Galrotro.Gui.Interfaces;
using Galrotro.LogEngine;

namespace Galrotro.Gui.View.Options.Locking
{
    public partial class SetLockingCode : DialogFormBase, ISetLockingCodeView
    {
        /// <summary>
        /// The constructor replaces this value with the measured gap before PerformFormLayout reads
        /// it.
        /// </summary>
        private int distanceToBottom = 75;
        /// <summary>
        /// PerformFormLayout grows the form by however much the configured buttons exceed this
        /// height.
        /// </summary>
        private const int OriginalButtonHeight = 23;

        #region events and properties
        public event Action<RequestWithResponsePin<char, bool>> OnValidateKeyCode;
        public event Action<RequestWithResponsePin<LockingCodeValidationRequest, bool>> OnValidateLockingCode;
        public event Action<string, string> OnConfirmLockingCode;
        public string LockingCode { get; set; }
        #endregion

        #region constructors

        public SetLockingCode()
        {
            InitializeComponent();

            // Measured right after InitializeComponent, before ConfigureButtons can change button
            // sizes.
            distanceToBottom = Bottom - tableLayoutPanel.Bottom;
            List<Button> buttons = new List<Button> { btnCancel, btnOK };
            ConfigureButtons(buttons);
            SetSize();

            // Lines up the confirm box's right edge with the Cancel button's right edge.
            txtConfirmCode.Left = btnCancel.Right - txtConfirmCode.Width;

            Text = Resources.Strings.LockSettingsHeader;
            chkDisplayCode.Text = Resources.Strings.DisplayCode;
            btnOK.Text = Resources.Strings.ButtonOK;
            btnCancel.Text = Resources.Strings.ButtonCancel;
            lblPleaseConfirm.Text = Resources.Strings.LockSettingsSetCode;
            lblConfirmCode.Text = Resources.Strings.LockSettingsConfirmCode;
            lblLockingCode.Text = Resources.Strings.EnterLockingText;

            chkDisplayCode.CheckedChanged += chkDisplayCode_CheckedChanged;
        }

        #endregion

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Runs at load so the height uses the buttons' final size.
            PerformFormLayout();
        }

        public void ProcessLockingCodeValidated(bool isValid)
        {
            if (!isValid)
            {
                this.txtLockingCode.Focus();
                return;
            }

            // Both texts go to the listener, which is expected to answer through
            // ProcessLockingCodeConfirmed.
            OnConfirmLockingCode(txtLockingCode.Text, txtConfirmCode.Text);
        }

        public void ProcessLockingCodeConfirmed(LockingCodeConfirmationInfo info)
        {
            if (!info.IsLockingCodeConfirmed)
            {
                this.txtConfirmCode.Focus();
                return;
            }

            DialogResult = DialogResult.OK;
            // The stored code comes from the confirmation reply, not from the text boxes.
            this.LockingCode = info.LockingCode;
            Hide();
        }

        protected override void OnShown(EventArgs e)
        {
            this.txtLockingCode.Focus();
        }

        private void SetSize()
        {
            // Each label gets the client width minus a ButtonDistance margin on both sides; the
            // two side labels also give up the text box width.
            this.lblPleaseConfirm.Width = this.ClientSize.Width - 2 * this.ButtonDistance;
            this.lblConfirmCode.Width = this.ClientSize.Width - 2 * this.ButtonDistance - this.txtConfirmCode.Width;
            this.lblLockingCode.Width = this.ClientSize.Width - 2 * this.ButtonDistance - this.txtConfirmCode.Width;
        }

        private void chkDisplayCode_CheckedChanged(object sender, EventArgs e)
        {
            this.txtLockingCode.UseSystemPasswordChar = !this.chkDisplayCode.Checked;
            this.txtConfirmCode.UseSystemPasswordChar = !this.chkDisplayCode.Checked;
        }

        private void textBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            var request = new RequestWithResponsePin<char, bool>(e.KeyChar, isKeyCodeValid =>
            {
                // Setting Handled to true drops the rejected character from the box.
                e.Handled = !isKeyCodeValid;
            });
            OnValidateKeyCode(request);
        }

        private void textBox_TextChanged(object sender, EventArgs e)
        {
            var textBox = sender as TextBox;
            if (textBox == null)
                return;
            // Trimming here means the validation below always sees the code without surrounding
            // whitespace.
            textBox.Text = textBox.Text.Trim();

            // Only the first box is checked live; the confirm box stays disabled until that check
            // succeeds.
            if (textBox == txtLockingCode)
            {
                // The false flag marks this as a live check, unlike the true flag sent by the OK
                // button.
                OnValidateLockingCode(new RequestWithResponsePin<LockingCodeValidationRequest, bool>(new LockingCodeValidationRequest(txtLockingCode.Text, false), isValid =>
                {
                    txtConfirmCode.Enabled = isValid;
                }));
            }
        }

        private void btnCancel_Click(Object sender, EventArgs e)
        {
            using (Tracer tracer = new Tracer())
            {
                try
                {
                    // Cancel reports Abort rather than Cancel, together with an empty code.
                    DialogResult = DialogResult.Abort;
                    this.LockingCode = String.Empty;
                    this.Hide();
                }
                catch (Exception ex)
                {
                    DisplayMessages.ReportError(ex);
                }
            }
        }

        private void btnOK_Click(Object sender, EventArgs e)
        {
            using (Tracer tracer = new Tracer())
            {
                try
                {
                    // ProcessLockingCodeValidated receives the result and continues to the
                    // confirmation step.
                    var info = new RequestWithResponsePin<LockingCodeValidationRequest, bool>(
                        new LockingCodeValidationRequest(txtLockingCode.Text, true),
                        ProcessLockingCodeValidated);
                    OnValidateLockingCode(info);
                }
                catch (Exception ex)
                {
                    DisplayMessages.ReportError(ex);
                }
            }
        }

        private void PerformFormLayout()
        {
            int buttonHeight = btnOK.Height;
            int heightDiff = buttonHeight - OriginalButtonHeight;

            // For example, a panel bottom of 138, a distanceToBottom of 56 and 27-pixel buttons
            // give 138 + 56 + (27 - 23) = 198.
            Height = tableLayoutPanel.Bottom + distanceToBottom + heightDiff;
        }
    }
}
