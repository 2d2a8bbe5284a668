/*
 * A modal prompt for a Wi-Fi network key. On OK, the typed key is written into the caller's
 * verifyArguments object and PasswordShouldBeVerified is raised synchronously. The Result that the
 * handlers leave on that same object decides whether the dialog closes with OK or shows a warning
 * and stays open. OK is enabled only while the key box is not empty, the check box switches
 * masking on and off, and Cancel closes without verification.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Galrotro.CommonDialogs;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Resources;

namespace Galrotro.View.SecondaryWindows
{
    /// <summary>
    /// Asks for the network key of a Wi-Fi network. OK hands the key out to be verified through
    /// PasswordShouldBeVerified and closes with OK only when it is valid; otherwise the error is
    /// shown and the dialog stays open.
    /// </summary>
    internal sealed class EnterWlanPassword : DialogFormBase
    {
        /// <summary>
        /// The same instance is reused for every OK click: each click overwrites Password and then
        /// reads Result again, so handlers must set Result on this object.
        /// </summary>
        private readonly IVerifyWlanPasswordArguments verifyArguments;
        private readonly Label lblSsid;
        private readonly Label lblNetworkKey;
        private readonly TextBox txtNetworkKey;
        private readonly CheckBox checkShowKey;

        internal event Action<IVerifyWlanPasswordArguments> PasswordShouldBeVerified;

        internal EnterWlanPassword(string ssid, string applicationName, int maxPasswordLength, IVerifyWlanPasswordArguments verifyArguments)
        {
            this.verifyArguments = verifyArguments;

            lblSsid = new Label { AutoSize = true, Location = new Point(24, 24), MaximumSize = new Size(330, 0), Text = Strings.SSID + ": " + ssid };
            lblNetworkKey = new Label { AutoSize = true, Location = new Point(24, 56), Text = Strings.NetworkKey };
            // MaxLength limits typed and pasted input to maxPasswordLength characters. The key is
            // masked at first.
            txtNetworkKey = new TextBox { Location = new Point(24, 76), MaxLength = maxPasswordLength, Size = new Size(330, 21), TabIndex = 0, UseSystemPasswordChar = true };
            // One character is enough to enable OK, and clearing the box disables it again.
            txtNetworkKey.TextChanged += (sender, e) => btnOK.Enabled = txtNetworkKey.Text.Length > 0;
            checkShowKey = new CheckBox { AutoSize = true, Location = new Point(24, 104), TabIndex = 1, Text = Strings.DisplayPassword };
            checkShowKey.CheckedChanged += (sender, e) => txtNetworkKey.UseSystemPasswordChar = !checkShowKey.Checked;

            btnOK.Text = Strings.ButtonOK;
            // OK starts disabled because the box is empty and TextChanged has not fired yet.
            btnOK.Enabled = false;
            // OK has no DialogResult of its own, so a click does not close the form; OnOkClick
            // decides that.
            btnOK.Click += OnOkClick;
            btnCancel.Text = Strings.ButtonCancel;
            btnCancel.DialogResult = DialogResult.Cancel;

            ClientSize = new Size(378, 170);
            // The buttons are right-aligned at y 134: Cancel sits 24 pixels from the right edge,
            // and OK sits 6 pixels to its left.
            btnCancel.Location = new Point(ClientSize.Width - 24 - btnCancel.Width, 134);
            btnOK.Location = new Point(btnCancel.Left - 6 - btnOK.Width, 134);
            Controls.Add(lblSsid);
            Controls.Add(lblNetworkKey);
            Controls.Add(txtNetworkKey);
            Controls.Add(checkShowKey);

            AcceptButton = btnOK;
            CancelButton = btnCancel;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = applicationName;
        }

        private void OnOkClick(object sender, EventArgs e)
        {
            verifyArguments.Password = txtNetworkKey.Text;
            // Copying the delegate to a local before the null check means a handler removed
            // between the check and the call cannot cause a null invocation.
            var eventHandler = PasswordShouldBeVerified;
            if (eventHandler != null)
            {
                eventHandler(verifyArguments);
            }

            var result = verifyArguments.Result;
            if (result.PasswordIsValid)
            {
                // Setting DialogResult on a modal form closes it with that result.
                DialogResult = DialogResult.OK;
                return;
            }
            // The dialog stays open with the typed text kept, and focus returns to the key box so
            // the key can be corrected.
            DisplayMessages.DisplayWarningMessage(result.ErrorInformation);
            txtNetworkKey.Focus();
        }
    }
}
