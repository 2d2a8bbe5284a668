/*
 * Introductory wizard page that only shows a localized introduction text, docked to fill the
 * container panel. It reads and writes no item data, so both wizard hooks are left empty.
 */
using System.Text;
using Galrotro.Gui.Interfaces.View;
using Galrotro.Resources;

namespace Galrotro.Gui.View.AbcHelp
{
    internal sealed class Welcome : AbcHelpBase, IWizardView, IUserControl
    {
        private System.Windows.Forms.Label labelIntro;

        internal Welcome()
        {
            this.InitializeComponent();
            Title = StringsResolverProxy.GetString(Strings.Welcome);
        }

        protected override void OnMagicItemChanged()
        {
            // No item that changes if this view is shown
        }

        public void SetItemData()
        {
            // No data that should be set by this view
        }

        private void InitializeComponent()
        {
            this.labelIntro = new System.Windows.Forms.Label();
            this.panelContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelIntro
            // 
            this.panelContainer.Controls.Add(this.labelIntro);
            this.labelIntro.Location = new System.Drawing.Point(3, 22);
            this.labelIntro.Size = new System.Drawing.Size(35, 13);
            this.labelIntro.TabIndex = 0;
            this.labelIntro.Text = StringsResolverProxy.GetString(Strings.ABCHelpIntroduction);
            this.labelIntro.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelIntro.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            // 
            // Welcome
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "Welcome";
            this.panelContainer.ResumeLayout(false);
            this.panelContainer.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
