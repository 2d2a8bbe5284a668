/*
 * A modal list of conflicting programs in which each tick starts from the conflict's Deactivated
 * flag. After the dialog closes, the caller reads DeactivatedConflictIndexList to learn which
 * positions are ticked. The button that closed the dialog is reported through DialogResult: OK,
 * Cancel, or Abort from Back. Help, from either the button or the form's help request, raises
 * HelpShouldBeDisplayed and passes this form.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Galrotro.CommonDialogs;
using Galrotro.Core.Contracts;
using Galrotro.Resources;

namespace Galrotro.View.SecondaryWindows
{
    /// <summary>
    /// Lists the unresolved conflicting programs; the ticked ones are to be deactivated. OK
    /// resolves them, Cancel postpones the decision, and Back (offered on the first detection only)
    /// returns Abort so the caller can ask for the management option again.
    /// </summary>
    internal sealed class ManageConflicts : DialogFormBase
    {
        private readonly Label lblInfo;
        private readonly CheckedListBox checkedListBoxConflicts;
        private readonly Button btnBack;
        private readonly Button btnHelp;

        internal event Action<Form> HelpShouldBeDisplayed;

        /// <summary>
        /// The positions of the ticked programs in the conflicts given.
        /// </summary>
        internal ICollection<int> DeactivatedConflictIndexList
        {
            get
            {
                // A new list is built on every read, so the result shows the ticks at the time of
                // reading and does not change when the list box changes later.
                var indexList = new List<int>();
                // Indices follow list order, which is the order in which unresolvedConflicts was
                // enumerated. For example, ticking the first and third of three programs gives [0,
                // 2].
                foreach (int index in checkedListBoxConflicts.CheckedIndices)
                {
                    indexList.Add(index);
                }
                return indexList;
            }
        }

        internal ManageConflicts(string applicationName, IEnumerable<IL2Conflict> unresolvedConflicts, bool firstConflictDetection)
        {
            lblInfo = new Label { AutoSize = true, Location = new Point(24, 24), MaximumSize = new Size(420, 0), Text = Strings.ManageConflictsLbl0 };
            // With CheckOnClick, a single click toggles an item's tick instead of first selecting
            // the item.
            checkedListBoxConflicts = new CheckedListBox { CheckOnClick = true, Location = new Point(24, 64), Size = new Size(420, 124), TabIndex = 0 };
            foreach (IL2Conflict conflict in unresolvedConflicts)
            {
                // The conflict's name becomes the item text, and the second argument presets
                // whether it is ticked.
                checkedListBoxConflicts.Items.Add(conflict.Name, conflict.Deactivated);
            }

            btnHelp = new Button { Size = new Size(75, 23), Text = Strings.StringHelp, UseVisualStyleBackColor = true };
            btnHelp.Click += (sender, e) => OnHelpRequested();
            // HelpRequested is raised when F1 is pressed, so the keyboard and the Help button
            // reach the same handler.
            HelpRequested += (sender, e) => OnHelpRequested();
            // DialogResult.Abort makes a click on Back close the modal form. The button is hidden
            // unless this is the first detection.
            btnBack = new Button { DialogResult = DialogResult.Abort, Size = new Size(75, 23), Text = Strings.ButtonBack, UseVisualStyleBackColor = true, Visible = firstConflictDetection };

            btnOK.Text = Strings.ButtonOK;
            btnOK.DialogResult = DialogResult.OK;
            btnCancel.Text = Strings.ButtonCancel;
            btnCancel.DialogResult = DialogResult.Cancel;

            ClientSize = new Size(468, 236);
            // The buttons are laid out from right to left at y 200, each 6 pixels left of the
            // previous one. Help is at 468 − 24 − 75 = 369. Back keeps its place even when hidden,
            // which leaves a gap to the left of OK.
            btnHelp.Location = new Point(ClientSize.Width - 24 - btnHelp.Width, 200);
            btnCancel.Location = new Point(btnHelp.Left - 6 - btnCancel.Width, 200);
            btnOK.Location = new Point(btnCancel.Left - 6 - btnOK.Width, 200);
            btnBack.Location = new Point(btnOK.Left - 6 - btnBack.Width, 200);
            Controls.Add(lblInfo);
            Controls.Add(checkedListBoxConflicts);
            Controls.Add(btnBack);
            Controls.Add(btnHelp);

            AcceptButton = btnOK;
            CancelButton = btnCancel;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = applicationName + @" " + Strings.ManageConflictsTitle;
        }

        private void OnHelpRequested()
        {
            // Copying the delegate to a local before the null check has the same purpose as in the
            // other dialogs.
            var eventHandler = HelpShouldBeDisplayed;
            if (eventHandler != null)
            {
                eventHandler(this);
            }
        }
    }
}
