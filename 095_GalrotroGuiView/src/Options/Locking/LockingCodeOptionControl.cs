/*
 * Lets the user confirm, create and change a locking code. The stored code is kept in a private
 * field, while a masked text box takes typed input and passes each key through the key-code
 * validation. ProcessCodeConfirmationRequest reports its outcome through a CancelEventArgs: with a
 * stored code it confirms the typed or dialog-entered code, and without one it opens a dialog to
 * set a new code. Every accepted new code goes through UpdateLockingCode, which marks the change
 * and raises SaveLockingCode.
 */
using System;
using System.Windows.Forms;

namespace Galrotro.Gui.View.Options.Locking
{
    public partial class LockingCodeOptionControl : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Both validators are created once in the constructor and shared by the text box and the
        /// dialogs this control opens.
        /// </summary>
        private readonly ILockingCodeValidation lockingCodeValidation;
        private readonly IKeyCodeValidation keyCodeValidation;
        /// <summary>
        /// Stored code, kept apart from the text box contents; null or empty means no code is set.
        /// </summary>
        private string lockingCode;

        public LockingCodeOptionControl()
        {
            InitializeComponent();
            // In design mode the constructor stops after layout, so the validators and event
            // handlers stay unset.
            if (DesignMode)
            {
                return;
            }

            SetStringResources();
            // Goes through the property setter, which also clears the text box and disables the
            // change button.
            LockingCode = string.Empty;

            keyCodeValidation = new KeyCodeValidation();
            lockingCodeValidation = new LockingCodeValidation();
            
            btnChangeCode.UseVisualStyleBackColor = true;
            btnChangeCode.Click += OnChangeCodeClick;
            
            txtLockingCode.TextChanged += OnLockingCodeChanged;
            txtLockingCode.KeyPress += OnLockingCodeKeyPress;
        }

        public bool IsLockingCodeSet
        {
            get { return !string.IsNullOrEmpty(lockingCode); }
        }

        public bool LockingCodeChanged { get; private set; }

        public string LockingCode
        {
            get
            {
                return lockingCode;
            }

            set
            {
                txtLockingCode.Clear();
                lockingCode = value;
                // The change button is usable only while a code is stored.
                btnChangeCode.Enabled = !string.IsNullOrEmpty(lockingCode);
            }
        }

        public event Action<string> SaveLockingCode;

        private void OnChangeCodeClick(object sender, EventArgs e)
        {
            ChangeLockingCode();
        }

        private void OnLockingCodeChanged(object sender, EventArgs e)
        {
            // Strips surrounding whitespace, e.g. a pasted " 1234 " becomes "1234".
            txtLockingCode.Text = txtLockingCode.Text.Trim();
        }

        private void OnLockingCodeKeyPress(object sender, KeyPressEventArgs e)
        {
            // The response callback marks the key press handled when the validator answers false,
            // so the text box drops that character.
            var validationRequest = new RequestWithResponsePin<char, bool>(e.KeyChar, (isKeyCodeValid) => { e.Handled = !isKeyCodeValid; });
            keyCodeValidation.ProcessValidateKeyCode(validationRequest);
        }

        private void ChangeLockingCode()
        {
            if (string.IsNullOrEmpty(lockingCode))
                return;

            using (var frmLockingCodeChange = new frmChangeLockingCode(lockingCode))
            {
                // One confirmation object checks the old code entered in the dialog, the other
                // handles the new code, and each reports back to the dialog through its own
                // handler.
                ILockingCodeConfirmation confirmOldLockingCode = new LockingCodeConfirmation();
                ILockingCodeConfirmation confirmNewLockingCode = new LockingCodeConfirmation();
                frmLockingCodeChange.OnConfirmOldLockingCode += confirmOldLockingCode.ProcessConfirmLockingCode;
                confirmOldLockingCode.OnLockingCodeConfirmed += frmLockingCodeChange.ProcessOldLockingCodeConfirmed;

                frmLockingCodeChange.OnValidateNewLockingCode += lockingCodeValidation.ProcessValidateLockingCode;
                frmLockingCodeChange.OnConfirmNewLockingCode += confirmNewLockingCode.ProcessValidateNewLockingCode;
                confirmNewLockingCode.OnLockingCodeConfirmed += frmLockingCodeChange.ProcessNewLockingCodeConfirmed;

                frmLockingCodeChange.OnValidateKeyCode += keyCodeValidation.ProcessValidateKeyCode;
                
                // Only an OK result replaces the stored code; the using block disposes the dialog
                // either way.
                if (frmLockingCodeChange.ShowDialog() == DialogResult.OK)
                    UpdateLockingCode(frmLockingCodeChange.LockingCode);
            }
        }

        public void ConfirmLockingCode(System.ComponentModel.CancelEventArgs e)
        {
            // Cancel starts false and becomes true only when the dialog is not accepted or the
            // confirmation reports the code as unconfirmed.
            e.Cancel = false;
            var newLockingCode = txtLockingCode.Text;
            ILockingCodeConfirmation confirmLocking = new LockingCodeConfirmation();

            // With an empty text box the code is asked for in a modal dialog; otherwise the typed
            // text is checked directly.
            if (string.IsNullOrEmpty(newLockingCode))
            {
                var lockingCodeForm = new EnterLockingCode(lockingCode);
                lockingCodeForm.OnConfirmLockingCode += confirmLocking.ProcessConfirmLockingCode;
                confirmLocking.OnLockingCodeConfirmed += lockingCodeForm.ProcessLockingCodeConfirmed;
                lockingCodeForm.OnValidateKeyCode += keyCodeValidation.ProcessValidateKeyCode;

                var result = lockingCodeForm.ShowDialog(this);
                e.Cancel = result != DialogResult.OK;

                // The dialog's code is copied into the text box even when the dialog was
                // cancelled.
                txtLockingCode.Text = lockingCodeForm.LockingCode;
            }
            else
            {
                confirmLocking.OnLockingCodeConfirmed += info =>
                {
                    if (!info.IsLockingCodeConfirmed)
                    {
                        e.Cancel = true;
                        txtLockingCode.Focus();
                    }
                };
                // Passes the stored code and the typed text; the handler above cancels and
                // refocuses the text box if they are reported unconfirmed.
                confirmLocking.ProcessConfirmLockingCode(lockingCode, newLockingCode);
            }
        }

        public void RequestNewLockingCode(System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = false;

            // With no stored code, typed text is discarded and the dialog creates the code.
            if (!string.IsNullOrEmpty(txtLockingCode.Text))
                txtLockingCode.Clear();

            var setLockingCode = new SetLockingCode();
            ILockingCodeConfirmation confirmLocking = new LockingCodeConfirmation();

            setLockingCode.OnValidateLockingCode += lockingCodeValidation.ProcessValidateLockingCode;
            setLockingCode.OnConfirmLockingCode += confirmLocking.ProcessConfirmLockingCode;
            setLockingCode.OnValidateKeyCode += keyCodeValidation.ProcessValidateKeyCode;
            confirmLocking.OnLockingCodeConfirmed += setLockingCode.ProcessLockingCodeConfirmed;

            var result = setLockingCode.ShowDialog(this);
            // Any result other than OK, such as closing the dialog, cancels the request.
            e.Cancel = result != DialogResult.OK;

            if (result == DialogResult.OK)
                UpdateLockingCode(setLockingCode.LockingCode);
        }

        public void ProcessCodeConfirmationRequest(System.ComponentModel.CancelEventArgs e)
        {
            if (IsLockingCodeSet)
            {
                ConfirmLockingCode(e);
            }
            else
            {
                RequestNewLockingCode(e);
            }
        }

        private void UpdateLockingCode(string newLockingCode)
        {
            // The setter clears the text box, so the text is written back afterwards;
            // SaveLockingCode then hands the new code to any subscriber.
            LockingCodeChanged = true;
            LockingCode = newLockingCode;
            txtLockingCode.Text = LockingCode;

            if (SaveLockingCode != null)
            {
                SaveLockingCode(LockingCode);
            }
        }
        
        /// <summary>
        /// Set the lock code
        /// </summary>
        /// <param name="lockCode">Lock code</param>
        public void PresetLockingCode(string lockCode)
        {
            // Same order as UpdateLockingCode, but without setting LockingCodeChanged or raising
            // SaveLockingCode.
            LockingCode = lockCode;
            txtLockingCode.Text = lockCode;
        }

        private void SetStringResources()
        {
            this.btnChangeCode.Text = Galrotro.Resources.Strings.LockSettingsChangeCode;
        }
    }
}
