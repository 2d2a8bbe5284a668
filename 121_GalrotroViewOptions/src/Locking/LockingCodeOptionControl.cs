/*
 * Manages a masked locking-code text box and a change button, and holds the current code. Key
 * presses pass through a key-code validator. Every dialog it opens (set, enter, change) is wired
 * to fresh confirmation objects plus the shared validators and then shown modally.
 * ProcessCodeConfirmationRequest is the entry point for callers that need the code confirmed: with
 * a code set, it checks the typed or entered code; otherwise, it makes the user create one.
 * Successful sets and changes go through UpdateLockingCode, which marks the control as changed and
 * raises SaveLockingCode with the new code.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Galrotro.CommonDialogs;
using Galrotro.Gui.Interfaces.View;
using Galrotro.Data;
using Galrotro.LogEngine;
using Galrotro.Resources;
using Galrotro.View.Shared;

namespace Galrotro.View.Options.Locking
{
    public partial class LockingCodeOptionControl : UserControl
    {
        /// <summary>
        /// Checks a new code's length; shared by the change dialog and the set dialog.
        /// </summary>
        private readonly ILockingCodeValidation lockingCodeValidation;

        /// <summary>
        /// Judges single characters; used by the text box's key filter and by every dialog this
        /// control opens.
        /// </summary>
        private readonly IKeyCodeValidation keyCodeValidation;
        /// <summary>
        /// Current code; null or empty means no code is set, which IsLockingCodeSet and the change
        /// button both rely on.
        /// </summary>
        private string lockingCode;

        public LockingCodeOptionControl()
        {
            InitializeComponent();

            // In the designer the constructor stops after building the layout, so the validators
            // stay null and no event handlers are attached.
            if(DesignMode)
            {
                return;
            }

            SetStringResources();

            // Goes through the setter so the text box is cleared and the change button disabled
            // from the start.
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

        /// <summary>
        /// Set only by UpdateLockingCode, so PresetLockingCode and direct assignments of
        /// LockingCode leave it false.
        /// </summary>
        public bool LockingCodeChanged { get; private set; }

        public string LockingCode
        {
            get { return lockingCode; }
            set
            {
                // Typed text is dropped whenever the code is replaced, and the change button is
                // enabled only while a code exists.
                txtLockingCode.Clear();
                lockingCode = value;
                btnChangeCode.Enabled = !string.IsNullOrEmpty(lockingCode);
            }
        }

        public event EventHandler<GenericEventArgs<string>> SaveLockingCode;

        private void OnChangeCodeClick(object sender, EventArgs e)
        {
            ChangeLockingCode();
        }

        private void OnLockingCodeChanged(object sender, EventArgs e)
        {
            // Removes leading and trailing whitespace after each edit, so spaces never become part
            // of a code.
            txtLockingCode.Text = txtLockingCode.Text.Trim();
        }

        private void OnLockingCodeKeyPress(object sender, KeyPressEventArgs e)
        {
            // The validator answers through the callback; a rejected character sets Handled, which
            // keeps that key out of the box.
            var request = new RequestWithResponsePin<char, bool>(e.KeyChar, isKeyCodeValid => e.Handled = !isKeyCodeValid);
            keyCodeValidation.ProcessValidateKeyCode(request);
        }

        private void ChangeLockingCode()
        {
            // Guards direct calls; the button is already disabled when no code is set.
            if(string.IsNullOrEmpty(lockingCode))
            {
                return;
            }

            using(var frm = new frmChangeLockingCode(lockingCode))
            {
                // Separate confirmation objects for the old and the new code, so each reports only
                // to its own dialog handler.
                ILockingCodeConfirmation confirmOldLockingCode = new LockingCodeConfirmation();
                ILockingCodeConfirmation confirmNewLockingCode = new LockingCodeConfirmation();

                //Old
                frm.OnConfirmOldLockingCode += confirmOldLockingCode.ProcessConfirmLockingCode;
                confirmOldLockingCode.OnLockingCodeConfirmed += frm.ProcessOldLockingCodeConfirmed;

                //New
                frm.OnValidateNewLockingCode += lockingCodeValidation.ProcessValidateLockingCode;
                frm.OnConfirmNewLockingCode += confirmNewLockingCode.ProcessValidateNewLockingCode;
                confirmNewLockingCode.OnLockingCodeConfirmed += frm.ProcessNewLockingCodeConfirmed;

                //General
                frm.OnValidateKeyCode += keyCodeValidation.ProcessValidateKeyCode;

                // Only OK stores the dialog's code; any other result leaves the current code
                // untouched.
                DialogResult result = frm.ShowDialog();

                if(result == DialogResult.OK)
                {
                    UpdateLockingCode(frm.LockingCode);
                }
            }
        }

        public void ConfirmLockingCode(CancelEventArgs e)
        {
            // Reset first because SelectLockedOptionsControl passes arguments that start out
            // cancelled.
            e.Cancel = false;
            string newLockingCode = txtLockingCode.Text;
            ILockingCodeConfirmation confirmLockingCode = new LockingCodeConfirmation();

            if(string.IsNullOrEmpty(newLockingCode))
            {
                // Nothing typed: the user enters the current code in a dialog, anything but OK
                // cancels, and whatever the dialog holds is copied into the box.
                var frm = new EnterLockingCode(lockingCode);
                frm.OnConfirmLockingCode += confirmLockingCode.ProcessConfirmLockingCode;
                confirmLockingCode.OnLockingCodeConfirmed += frm.ProcessLockingCodeConfirmed;
                frm.OnValidateKeyCode += keyCodeValidation.ProcessValidateKeyCode;
                DialogResult result = frm.ShowDialog(this);
                e.Cancel = (result != DialogResult.OK);
                txtLockingCode.Text = frm.LockingCode;
            }
            else
            {
                // A typed code is compared with the current one; only a result reporting no match
                // cancels and returns focus to the box for another try.
                confirmLockingCode.OnLockingCodeConfirmed += info =>
                {
                    if(info.IsLockingCodeConfirmed)
                    {
                        return;
                    }
                    e.Cancel = true;
                    txtLockingCode.Focus();
                };
                confirmLockingCode.ProcessConfirmLockingCode(lockingCode, newLockingCode);
            }
        }

        /// <summary>
        /// Used when no code is set. Any text in the box is discarded and the dialog creates the code.
        /// </summary>
        public void RequestNewLockingCode(CancelEventArgs e)
        {
            // e.Cancel ends up true unless the SetLockingCode dialog closes with OK.
            e.Cancel = false;
            if(!string.IsNullOrEmpty(txtLockingCode.Text))
            {
                txtLockingCode.Clear();
            }

            var frm = new SetLockingCode();
            ILockingCodeConfirmation confirmLockingCode = new LockingCodeConfirmation();

            frm.OnValidateLockingCode += lockingCodeValidation.ProcessValidateLockingCode;
            frm.OnConfirmLockingCode += confirmLockingCode.ProcessConfirmLockingCode;
            frm.OnValidateKeyCode += keyCodeValidation.ProcessValidateKeyCode;
            confirmLockingCode.OnLockingCodeConfirmed += frm.ProcessLockingCodeConfirmed;

            DialogResult result = frm.ShowDialog(this);
            e.Cancel = (result != DialogResult.OK);

            if(result == DialogResult.OK)
            {
                UpdateLockingCode(frm.LockingCode);
            }
        }

        public void ProcessCodeConfirmationRequest(CancelEventArgs e)
        {
            // Picks the path by whether a code exists yet.
            if(IsLockingCodeSet)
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
            // The flag is set before the setter runs; the setter clears the box, so the code is
            // written back afterwards, and then listeners receive it.
            LockingCodeChanged = true;
            LockingCode = newLockingCode;
            txtLockingCode.Text = LockingCode;

            EventHandler<GenericEventArgs<string>> handler = SaveLockingCode;
            if(handler != null)
            {
                handler(this, new GenericEventArgs<string>(LockingCode));
            }
        }

        /// <summary>
        /// Same display as UpdateLockingCode, but it neither sets LockingCodeChanged nor raises
        /// SaveLockingCode.
        /// </summary>
        public void PresetLockingCode(string lockCode)
        {
            LockingCode = lockCode;
            txtLockingCode.Text = lockCode;
        }

        private void SetStringResources()
        {
            btnChangeCode.Text = Strings.LockSettingsChangeCode;
        }
    }
}
