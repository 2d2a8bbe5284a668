/*
 * Final ABC help wizard page, which shows only a congratulations text below the title. It neither
 * reads nor writes the shared options, so its item hook and SetItemData are empty.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Galrotro.Gui.View.AbcHelp
{
    using Core.Contracts;
    using Interfaces.Common;
    using Interfaces.View;
    using Interfaces.Model;
    using Resources;
    using Galrotro.View.Shared;

    internal sealed class Congratulations : AbcHelpBase, IWizardView, IUserControl
    {
        Label labelCongratulations;

        internal Congratulations()
        {
            InitializeComponent();
            Title = Strings.Congratulation;
            // The label text is resolved through StringsResolverProxy after InitializeComponent
            // has created the label.
            labelCongratulations.Text = StringsResolverProxy.GetString(Strings.CongratulationsText);
        }

        private void InitializeComponent()
        {
            this.labelCongratulations = new System.Windows.Forms.Label();
            this.panelContainer.SuspendLayout();
            this.SuspendLayout();
            this.panelContainer.Controls.Add(this.labelCongratulations);
            this.labelCongratulations.AutoSize = true;
            this.labelCongratulations.Dock = System.Windows.Forms.DockStyle.Top;
            this.labelCongratulations.Location = new System.Drawing.Point(0, 0);
            this.labelCongratulations.Name = "labelCongratulations";
            this.labelCongratulations.Size = new System.Drawing.Size(35, 13);
            this.labelCongratulations.TabIndex = 0;
            this.labelCongratulations.Text = "label1";
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Name = "Congratulations";
            this.panelContainer.ResumeLayout(false);
            this.panelContainer.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        protected override void OnMagicItemChanged()
        {
        }

        #region IWizardView Members
        public void SetItemData()
        {
        }
        #endregion
    }
}
