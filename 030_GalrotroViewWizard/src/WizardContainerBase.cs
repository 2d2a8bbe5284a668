/*
 * A white user control with a bold title label above a content panel anchored on all four sides,
 * so the panel resizes with the control; it also carries links to neighbouring wizard pages.
 */
using System.ComponentModel;
using System.Windows.Forms;
using Galrotro.Contracts.View;
using Galrotro.View.Shared;

namespace Galrotro.View.Wizard
{
    public class WizardContainerBase : UserControl
    {
        protected AntiAliasedLabel labelTitle;
        protected Panel panelContainer;

        public WizardContainerBase()
        {
            InitializeComponent();
        }

        #region Control Methods

        /// <summary>
        /// Listed under Appearance in the designer; it reads and writes the label's text directly.
        /// </summary>
        [Browsable(true)]
        [RefreshProperties(RefreshProperties.Repaint)]
        [Category("Appearance")]
        public string Title
        {
            get { return labelTitle.Text; }
            set { labelTitle.Text = value; }
        }

        public IWizardView PreviousScreen { get; set; }

        public IWizardView NextScreen { get; set; }

        #endregion

        #region Component Designer generated code

        private void InitializeComponent()
        {
            panelContainer = new System.Windows.Forms.Panel();
            labelTitle = new AntiAliasedLabel();
            SuspendLayout();
            // 
            // panelContainer
            // 
            panelContainer.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            panelContainer.Location = new System.Drawing.Point(23, 58);
            panelContainer.Name = "panelContainer";
            panelContainer.Size = new System.Drawing.Size(489, 320);
            panelContainer.TabIndex = 2;
            // 
            // labelTitle
            // 
            labelTitle.AutoSize = true;
            labelTitle.Font = new System.Drawing.Font("Galrotro Rg", 16F, System.Drawing.FontStyle.Bold);
            labelTitle.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(68)))), ((int)(((byte)(68)))), ((int)(((byte)(68)))));
            labelTitle.Location = new System.Drawing.Point(18, 10);
            labelTitle.MaximumSize = new System.Drawing.Size(489, 50);
            labelTitle.Name = "labelTitle";
            labelTitle.Size = new System.Drawing.Size(102, 25);
            labelTitle.TabIndex = 0;
            labelTitle.Text = "labelTitle";
            // 
            // WizardContainerBase
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            BackColor = System.Drawing.Color.White;
            Controls.Add(panelContainer);
            Controls.Add(labelTitle);
            Name = "WizardContainerBase";
            Size = new System.Drawing.Size(525, 393);
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion Component Designer generated code
    }
}
