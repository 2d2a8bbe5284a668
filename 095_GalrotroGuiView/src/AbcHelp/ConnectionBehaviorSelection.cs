/*
 * Wizard page where the user picks a switching behaviour from the given items. When the options
 * object is assigned, its SwitchingBehaviour is selected in the list, and SetItemData copies the
 * list's selection back into the options.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Galrotro.Base.Contracts;
using Galrotro.Gui.Interfaces.View;

namespace Galrotro.Gui.View.AbcHelp
{
    using Resources;
    using Interfaces.Common;
    using Interfaces.Model;
    using Galrotro.View.Shared;

    internal sealed class ConnectionBehaviorSelection : AbcHelpBase, IWizardView, IUserControl
    {
        private AbcBehaviourSelectionList container;

        internal ConnectionBehaviorSelection(IEnumerable<AbcBehaviorListItem> items)
        {
            if (items == null)
            {
                throw new ArgumentNullException("items");
            }

            this.InitializeComponent();

            foreach (AbcBehaviorListItem item in items)
            {
                // Each item is added to the list control, whose OnControlAdded hooks the item's
                // Resize event.
                this.container.Controls.Add(item);
            }
        }

        private void InitializeComponent()
        {
            this.container = new AbcBehaviourSelectionList();
            panelContainer.SuspendLayout();
            this.SuspendLayout();
            panelContainer.Controls.Add(this.container);
            this.container.Dock = System.Windows.Forms.DockStyle.Fill;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Title = Strings.ABCHelpConnectionBehavior;
            panelContainer.ResumeLayout(false);
            panelContainer.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        protected override void OnMagicItemChanged()
        {
            container.Select(Options.SwitchingBehaviour);
        }

        #region IWizardView Members
        public void SetItemData()
        {
            // Item must be set first, because Options is null before that.
            Options.SwitchingBehaviour = container.SelectedItem;
        }
        #endregion
    }
}
