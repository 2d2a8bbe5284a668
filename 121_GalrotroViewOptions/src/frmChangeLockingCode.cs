/*
 * Dialog for replacing a numeric locking code, where each step unlocks the next. The new-code box
 * is enabled only after the typed old code equals LockingCode. The confirm box is enabled only
 * while the new code has 4 to 8 characters. OK checks length and equality, stores the confirmed
 * code in LockingCode and hides the form. Cancel sets Abort and empties LockingCode. All three
 * boxes accept only digits and control characters.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Media;
using System.Windows.Forms;
using Galrotro.CommonDialogs;
using Galrotro.Resources;
using Galrotro.LogEngine;

namespace Galrotro.View.Options {
    internal class frmChangeLockingCode : DialogFormBase {
        private IContainer components;
        private TextBox txtNewCode;
        private TextBox txtLockingCode;
        private Label lblNewCode;
        private Label lblOldCode;
        private Label lblPleaseSelect;
        private TextBox txtConfirmCode;
        private Label lblConfirm;
        private CheckBox chkDisplayCode;

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        private void InitializeComponent() {
            this.txtNewCode = new TextBox();
            this.txtLockingCode = new TextBox();
            this.lblNewCode = new Label();
            this.lblOldCode = new Label();
            this.lblPleaseSelect = new Label();
            this.txtConfirmCode = new TextBox();
            this.lblConfirm = new Label();
            this.chkDisplayCode = new CheckBox();
            this.SuspendLayout();
            //
            // btnOK
            //
            this.btnOK.FlatStyle = FlatStyle.System;
            this.btnOK.Location = new Point(195, 191);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(82, 23);
            this.btnOK.TabIndex = 7;
            this.btnOK.Text = "???";
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            //
            // btnCancel
            //
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.FlatStyle = FlatStyle.System;
            this.btnCancel.Location = new Point(289, 191);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(82, 23);
            this.btnCancel.TabIndex = 8;
            this.btnCancel.Text = "???";
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            //
            // txtNewCode
            //
            this.txtNewCode.Location = new Point(231, 84);
            this.txtNewCode.MaxLength = 8;
            this.txtNewCode.Name = "txtNewCode";
            this.txtNewCode.Size = new Size(140, 21);
            this.txtNewCode.TabIndex = 4;
            this.txtNewCode.UseSystemPasswordChar = true;
            this.txtNewCode.TextChanged += new EventHandler(this.txtNewCode_TextChanged);
            this.txtNewCode.KeyPress += new KeyPressEventHandler(this.txtNewCode_KeyPress);
            //
            // txtLockingCode
            //
            this.txtLockingCode.Location = new Point(231, 51);
            this.txtLockingCode.MaxLength = 8;
            this.txtLockingCode.Name = "txtLockingCode";
            this.txtLockingCode.Size = new Size(140, 21);
            this.txtLockingCode.TabIndex = 2;
            this.txtLockingCode.UseSystemPasswordChar = true;
            this.txtLockingCode.TextChanged += new EventHandler(this.txtLockingCode_TextChanged);
            this.txtLockingCode.KeyPress += new KeyPressEventHandler(this.txtLockingCode_KeyPress);
            //
            // lblNewCode
            //
            this.lblNewCode.BackColor = Color.Transparent;
            this.lblNewCode.ImeMode = ImeMode.NoControl;
            this.lblNewCode.Location = new Point(24, 92);
            this.lblNewCode.Name = "lblNewCode";
            this.lblNewCode.Size = new Size(25, 13);
            this.lblNewCode.TabIndex = 3;
            this.lblNewCode.Text = "???";
            //
            // lblOldCode
            //
            this.lblOldCode.BackColor = Color.Transparent;
            this.lblOldCode.ImeMode = ImeMode.NoControl;
            this.lblOldCode.Location = new Point(24, 59);
            this.lblOldCode.Name = "lblOldCode";
            this.lblOldCode.Size = new Size(25, 13);
            this.lblOldCode.TabIndex = 1;
            this.lblOldCode.Text = "???";
            //
            // lblPleaseSelect
            //
            this.lblPleaseSelect.BackColor = Color.Transparent;
            this.lblPleaseSelect.Font = new Font("Verdana", 8.25F, FontStyle.Bold);
            this.lblPleaseSelect.ImeMode = ImeMode.NoControl;
            this.lblPleaseSelect.Location = new Point(24, 24);
            this.lblPleaseSelect.Name = "lblPleaseSelect";
            this.lblPleaseSelect.Size = new Size(28, 13);
            this.lblPleaseSelect.TabIndex = 0;
            this.lblPleaseSelect.Text = "???";
            //
            // txtConfirmCode
            //
            this.txtConfirmCode.Location = new Point(231, 117);
            this.txtConfirmCode.MaxLength = 8;
            this.txtConfirmCode.Name = "txtConfirmCode";
            this.txtConfirmCode.Size = new Size(140, 21);
            this.txtConfirmCode.TabIndex = 6;
            this.txtConfirmCode.UseSystemPasswordChar = true;
            this.txtConfirmCode.TextChanged += new EventHandler(this.txtConfirmCode_TextChanged);
            this.txtConfirmCode.KeyPress += new KeyPressEventHandler(this.txtConfirmCode_KeyPress);
            //
            // lblConfirm
            //
            this.lblConfirm.BackColor = Color.Transparent;
            this.lblConfirm.ImeMode = ImeMode.NoControl;
            this.lblConfirm.Location = new Point(24, 125);
            this.lblConfirm.Name = "lblConfirm";
            this.lblConfirm.Size = new Size(25, 13);
            this.lblConfirm.TabIndex = 5;
            this.lblConfirm.Text = "???";
            //
            // chkDisplayCode
            //
            this.chkDisplayCode.BackColor = Color.Transparent;
            this.chkDisplayCode.AutoSize = true;
            this.chkDisplayCode.Location = new Point(231, 159);
            this.chkDisplayCode.Name = "chkDisplayCode";
            this.chkDisplayCode.Size = new Size(44, 17);
            this.chkDisplayCode.TabIndex = 9;
            this.chkDisplayCode.Text = "???";
            this.chkDisplayCode.UseVisualStyleBackColor = true;
            //
            // frmChangeLockingCode
            //
            this.AutoScaleDimensions = new SizeF(7F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(394, 244);
            this.Controls.Add(this.chkDisplayCode);
            this.Controls.Add(this.txtConfirmCode);
            this.Controls.Add(this.lblConfirm);
            this.Controls.Add(this.txtNewCode);
            this.Controls.Add(this.txtLockingCode);
            this.Controls.Add(this.lblNewCode);
            this.Controls.Add(this.lblOldCode);
            this.Controls.Add(this.lblPleaseSelect);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Font = new Font("Verdana", 8.25F);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmChangeLockingCode";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "???";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        /// <summary>
        /// Chains to the main constructor with "1" as the code the user must type first.
        /// </summary>
        public frmChangeLockingCode()
            :
            this("1") {
        }

        /// <summary>
        /// Lets OnPaint set the starting focus once, so later repaints do not pull focus back to
        /// the old-code box.
        /// </summary>
        private bool onlyOnce = true;
        public frmChangeLockingCode(string lockingCode) {
            // This call is required by the Windows Form Designer.
            InitializeComponent();
            // In design mode the remaining setup is skipped, so the designer's "???" texts stay.
            if (this.DesignMode) return;

            List<Button> lButtons = new List<Button>();
            lButtons.Add(this.btnCancel);
            lButtons.Add(this.btnOK);
            ConfigureButtons(lButtons);

            // Must run after InitializeComponent, because it reads the positions and widths that
            // the designer code sets.
            SetSize();

            LockingCode = lockingCode;

            this.Text = Strings.ChangeLockingCaption;
            this.btnOK.Text = Strings.ButtonOK;
            this.btnCancel.Text = Strings.ButtonCancel;
            this.lblPleaseSelect.Text = Strings.ChangeLockingNote;
            this.lblOldCode.Text = Strings.ChangeLockingOldCode;
            this.lblNewCode.Text = Strings.ChangeLockingNewCode;
            this.lblConfirm.Text = Strings.ChangeLockingConfirm;
            this.chkDisplayCode.Text = Strings.DisplayCode;

            // These boxes unlock in order through the TextChanged handlers below.
            this.txtNewCode.Enabled = false;
            this.txtConfirmCode.Enabled = false;

            chkDisplayCode.CheckedChanged += new EventHandler(chkDisplayCode_CheckedChanged);
        }
        private void chkDisplayCode_CheckedChanged(object sender, EventArgs e) {
            // Unchecking restores password characters, and all three boxes switch together.
            txtNewCode.UseSystemPasswordChar = !chkDisplayCode.Checked;
            txtConfirmCode.UseSystemPasswordChar = !chkDisplayCode.Checked;
            txtLockingCode.UseSystemPasswordChar = !chkDisplayCode.Checked;
        }
        public string LockingCode { get; set; }

        private void SetSize() {
            foreach (Control ctrl in this.Controls) {
                //we do not want to autosize these labelsm because paint performance would be bad
                if (ctrl is Label) {
                    ctrl.AutoSize = false;
                    if (ctrl == lblPleaseSelect) {
                        // The heading label runs from its X to ButtonDistance before the right
                        // edge. With the designer layout that width is 394 - 24 - ButtonDistance.
                        ctrl.Width = this.ClientSize.Width - ctrl.Location.X - ButtonDistance;
                    } else {
                        // The other labels also give up the text box width, for example 394 - 24 -
                        // ButtonDistance - 140, so they stop before the boxes.
                        ctrl.Width = this.ClientSize.Width - ctrl.Location.X - ButtonDistance - txtConfirmCode.Width;
                    }
                }
                if (ctrl is TextBox) {
                    // Right-aligns each box with the Cancel button. With the designer layout Right
                    // is 289 + 82 = 371, so a 140-wide box gets Left 231.
                    ctrl.Left = btnCancel.Right - ctrl.Width;
                }
            }
        }

        protected override void OnPaint(PaintEventArgs e) {
            if (onlyOnce) {
                txtLockingCode.Focus();
                onlyOnce = false;
            }
        }

        #region event handlers
        private void btnOK_Click(object sender, EventArgs e) {
            using (Tracer tracer = new Tracer()) {
                try {
                    // The new code's length is checked first, then the confirm length and
                    // equality. Each failure shows a message and returns before LockingCode is
                    // changed.
                    if (IsTextOK(txtNewCode)) {
                        if (IsTextOK(txtConfirmCode) && txtNewCode.Text == txtConfirmCode.Text) {
                            this.DialogResult = DialogResult.OK;
                        } else {
                            DisplayMessages.DisplayErrorMessage(Strings.LockingConfirmInvalid);
                            // Only the confirmation is cleared, and focus goes back to the new
                            // code so both can be re-checked.
                            txtConfirmCode.Text = string.Empty;
                            txtNewCode.Focus();
                            return;
                        }
                    } else {
                        DisplayMessages.DisplayErrorMessage(Strings.LockingCodeInvalid);
                        txtNewCode.Focus();
                        return;
                    }
                    // This is reached only after both checks pass and DialogResult has been set to
                    // OK.
                    LockingCode = txtConfirmCode.Text;
                    this.Hide();
                } catch (Exception ex) {
                    DisplayMessages.ReportError(ex);
                }
            }
        }
        private void btnCancel_Click(object sender, EventArgs e) {
            using (Tracer tracer = new Tracer()) {
                try {
                    // Abort is used here, not the Cancel result that was assigned to the button in
                    // the designer. The emptied LockingCode tells the caller that nothing was
                    // chosen.
                    this.DialogResult = DialogResult.Abort;
                    LockingCode = string.Empty;
                    this.Hide();
                } catch (Exception ex) {
                    DisplayMessages.ReportError(ex);
                }
            }
        }
        private bool IsTextOK(TextBox tb) {
            // The bounds are inclusive, and the single & evaluates both sides. "123" fails, while
            // "1234" and "12345678" pass. MaxLength 8 already caps typed input.
            if (tb.Text.Length >= 4 & tb.Text.Length <= 8)
                return true;
            else
                return false;
        }
        private void txtLockingCode_TextChanged(object sender, EventArgs e) {
            // Spaces are removed before any comparison.
            txtLockingCode.Text = txtLockingCode.Text.Trim();
            // The comparison waits until enough characters are typed. With a stored "1234", "12"
            // only keeps the next box disabled, and "1235" shows an error and clears.
            if (txtLockingCode.Text.Length >= LockingCode.Length) {
                if (txtLockingCode.Text == LockingCode) {
                    this.txtNewCode.Enabled = true;
                    this.txtNewCode.Focus();
                } else {
                    DisplayMessages.DisplayErrorMessage(Strings.LockingCodeInvalid);
                    // Clearing the text changes it again, which re-enters this handler through the
                    // shorter-length branch.
                    txtLockingCode.Text = string.Empty;
                    txtLockingCode.Focus();
                    this.txtNewCode.Enabled = false;
                }
            } else {
                this.txtNewCode.Enabled = false;
            }
        }
        private void txtLockingCode_KeyPress(object sender, KeyPressEventArgs e) {
            // Backspace and other control characters pass through, and any other non-digit key
            // beeps and is suppressed.
            if (!(char.IsDigit(e.KeyChar) || char.IsControl(e.KeyChar))) {
                SystemSounds.Beep.Play();
                e.Handled = true;
            }
        }
        private void txtNewCode_TextChanged(object sender, EventArgs e) {
            txtNewCode.Text = txtNewCode.Text.Trim();
            // The confirm box follows the new code's validity on every edit. Shortening the new
            // code below 4 characters disables the confirm box again.
            if (IsTextOK(txtNewCode))
                this.txtConfirmCode.Enabled = true;
            else
                this.txtConfirmCode.Enabled = false;
        }
        private void txtNewCode_KeyPress(object sender, KeyPressEventArgs e) {
            // Same digit filter as the old-code box.
            if (!(char.IsDigit(e.KeyChar) || char.IsControl(e.KeyChar))) {
                SystemSounds.Beep.Play();
                e.Handled = true;
            }
        }

        private void txtConfirmCode_TextChanged(object sender, EventArgs e) {
            txtConfirmCode.Text = txtConfirmCode.Text.Trim();
        }

        private void txtConfirmCode_KeyPress(object sender, KeyPressEventArgs e) {
            // Same digit filter for the confirmation.
            if (!(char.IsDigit(e.KeyChar) || char.IsControl(e.KeyChar))) {
                SystemSounds.Beep.Play();
                e.Handled = true;
            }
        }
        #endregion event handlers
    }
}
