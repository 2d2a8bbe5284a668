using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;

namespace Galrotro.View.AbcHelp
{
    sealed partial class Welcome
    {
        private System.Windows.Forms.Label labelIntro;

        #region Component Designer generated code

        private void InitializeComponent()
        {
            labelIntro = new System.Windows.Forms.Label();
            this.panelContainer.SuspendLayout();
            this.SuspendLayout();
            //
            // panelContainer
            //
            this.panelContainer.Controls.Add(this.labelIntro);
            //
            // labelIntro
            //
            labelIntro.Location = new System.Drawing.Point(3, 22);
            labelIntro.Size = new System.Drawing.Size(35, 13);
            labelIntro.TabIndex = 0;
            labelIntro.Text = Galrotro.Resources.StringsResolverProxy.GetString(Galrotro.Resources.Strings.ABCHelpIntroduction);
            labelIntro.Dock = System.Windows.Forms.DockStyle.Fill;
            labelIntro.TextAlign = System.Drawing.ContentAlignment.TopLeft;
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

        #endregion
    }
}
