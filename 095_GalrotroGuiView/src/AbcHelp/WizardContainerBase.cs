/*
 * Shared layout for the ABC help wizard pages: a bold title label above a panel that subclasses
 * fill with their own controls. It also holds links to the previous and next pages.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Galrotro.Gui.Interfaces.View;

namespace Galrotro.Gui.View.AbcHelp
{
    using Core.Contracts;
    using Interfaces.Common;
    using Interfaces.Model;
    using Galrotro.View.Shared;

    internal class WizardContainerBase : UserControl
    {
        protected AntiAliasedLabel labelTitle;
        /// <summary>
        /// Subclasses add their content here. The panel is anchored on all four sides, so it
        /// resizes with the page.
        /// </summary>
        protected Panel panelContainer;

        internal WizardContainerBase()
        {
            InitializeComponent();
        }
        [RefreshProperties(RefreshProperties.Repaint)]
        [Browsable(true)]
        [Category("Appearance")]
        internal string Title
        {
            get { return labelTitle.Text; }
            set { labelTitle.Text = value; }
        }

        public IWizardView PreviousScreen { get; set; }

        public IWizardView NextScreen { get; set; }

        private void InitializeComponent()
        {
            this.panelContainer = new System.Windows.Forms.Panel();
            this.labelTitle = new AntiAliasedLabel();
            this.SuspendLayout();
            this.panelContainer.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.panelContainer.Location = new System.Drawing.Point(23, 58);
            this.panelContainer.Name = "panelContainer";
            this.panelContainer.Size = new System.Drawing.Size(489, 320);
            this.panelContainer.TabIndex = 2;
            this.labelTitle.AutoSize = true;
            this.labelTitle.Font = new System.Drawing.Font("Galrotro Rg", 16F, System.Drawing.FontStyle.Bold);
            this.labelTitle.ForeColor = System.Drawing.Color.FromArgb(68, 68, 68);
            this.labelTitle.Location = new System.Drawing.Point(18, 10);
            this.labelTitle.MaximumSize = new System.Drawing.Size(489, 50);
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Size = new System.Drawing.Size(102, 25);
            this.labelTitle.TabIndex = 0;
            this.labelTitle.Text = "labelTitle";
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.panelContainer);
            this.Controls.Add(this.labelTitle);
            this.Name = "WizardContainerBase";
            this.Size = new System.Drawing.Size(525, 393);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
