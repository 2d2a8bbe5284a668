/*
 * Shows detected conflicts as a checked list and keeps the checks in step with the conflict
 * options chosen elsewhere. SetDetectedConflicts fills the list, and each item's first check comes
 * from its Deactivated flag. UpdateDetectedApplications then locks or forces the checks.
 * FillConflicts reads each item back, with its check, into the view data in list order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Galrotro.Core.Contracts;
using Galrotro.Gui.Interfaces.Common;
using Control = System.Windows.Forms.Control;

namespace Galrotro.Gui.View.Options.Conflicts
{
    public class DetectedApplicationsControl : UserControl
    {
        private IContainer components;
        private CheckedListBox lbApplications;

        public DetectedApplicationsControl()
        {
            InitializeComponent();
        }
        
        /// <summary>
        /// With management off, the list is disabled and all checks are cleared. With auto-resolve
        /// on, the list is disabled and every item is checked. Only management on without
        /// auto-resolve leaves the list editable, and the user's checks are kept.
        /// </summary>
        public void UpdateDetectedApplications(bool manageConflicts, bool autoResolve)
        {
            if (!manageConflicts)
            {
                lbApplications.Enabled = false;
                lbApplications.ClearSelected();
                CheckAllApplications(false);
            }
            else
            {
                lbApplications.Enabled = !autoResolve;

                if (autoResolve)
                    CheckAllApplications(true);
            }
        }

        public void SetDetectedConflicts(IEnumerable<IL2Conflict> conflicts)
        {
            lbApplications.Items.Clear();
            // Items are shown by their Name property, but the item itself stays the stored object,
            // so FillConflicts can hand that same object back.
            lbApplications.DisplayMember = "Name";

            foreach (var conflict in conflicts)
                lbApplications.Items.Add(conflict, conflict.Deactivated);
        }

        public void FillConflicts(ISoftwareConflictsViewData viewData)
        {
            for (var i = 0; i < lbApplications.Items.Count; i++)
            {
                var conflict = lbApplications.Items[i] as IL2Conflict;
                // Item i counts as checked only if its index is among the checked indices; an
                // empty list adds nothing to the view data.
                var checkedConflict = lbApplications.CheckedIndices.Contains(i);
                viewData.AddConflict(conflict, checkedConflict);
            }
        }

        private void CheckAllApplications(bool checkedState)
        {
            var itemsCount = lbApplications.Items.Count;
            for(var i = 0; i < itemsCount; i++)
                lbApplications.SetItemChecked(i, checkedState);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            lbApplications = new CheckedListBox();
            SuspendLayout();

            lbApplications.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            lbApplications.CheckOnClick = true;
            lbApplications.FormattingEnabled = true;
            lbApplications.Location = new Point(0, 0);
            lbApplications.Name = "lbApplications";
            lbApplications.Size = new Size(380, 199);
            lbApplications.TabIndex = 6;

            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            AutoSize = true;
            Controls.Add(lbApplications);
            Name = "DetectedApplicationsControl";
            Size = new Size(383, 202);
            ResumeLayout(false);
        }
    }
}
