/*
 * Lays out an options page as a header docked on top, with a top-docked, auto-sizing panel under
 * it that holds option groups. Callers add groups through either AddGroup overload, and each group
 * is docked to the top of that panel. The page therefore grows with its content and scrolls once
 * it no longer fits.
 */
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace Galrotro.Gui.View.Options
{
    public class OptionPage : UserControl
    {

        #region Designer
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;
        private OptionPageHeader optionPageHeader;
        private Panel panelGroups;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionPage));
            this.panelGroups = new System.Windows.Forms.Panel();
            this.optionPageHeader = new Galrotro.Gui.View.Options.OptionPageHeader();
            this.SuspendLayout();
            // 
            // panelGroups
            // 
            this.panelGroups.AutoSize = true;
            this.panelGroups.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.panelGroups.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelGroups.Location = new System.Drawing.Point(0, 52);
            this.panelGroups.Margin = new System.Windows.Forms.Padding(0);
            this.panelGroups.Name = "panelGroups";
            this.panelGroups.Size = new System.Drawing.Size(371, 0);
            this.panelGroups.TabIndex = 1;
            // 
            // optionPageHeader
            // 
            this.optionPageHeader.Dock = System.Windows.Forms.DockStyle.Top;
            this.optionPageHeader.Image = ((System.Drawing.Image)(resources.GetObject("optionPageHeader.Image")));
            this.optionPageHeader.Location = new System.Drawing.Point(0, 0);
            this.optionPageHeader.Name = "optionPageHeader";
            this.optionPageHeader.Size = new System.Drawing.Size(371, 52);
            this.optionPageHeader.TabIndex = 0;
            // 
            // OptionPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.AutoSize = true;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.Controls.Add(this.panelGroups);
            this.Controls.Add(this.optionPageHeader);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "OptionPage";
            this.Size = new System.Drawing.Size(371, 154);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
        #endregion


        [Category("Appearance")]
        [Browsable(true)]
        public OptionPageHeader Header
        {
            get { return this.optionPageHeader; }
        }

        /// <summary>
        /// Exposes the group panel directly, so controls added here do not get the top docking that
        /// AddGroup applies.
        /// </summary>
        [Browsable(true)]
        public Panel ContentPanel
        {
            get { return panelGroups; }
        }

        /// <summary>
        /// Create a new OptionPage
        /// </summary>
        public OptionPage()
        {
            InitializeComponent();
        }
        public void AddGroup(OptionGroup group)
        {
            group.Dock = DockStyle.Top;
            panelGroups.Controls.Add(group);
        }

        /// <summary>
        /// Creates a group captioned with the given text, places it through the other overload and
        /// returns it so the caller can fill it.
        /// </summary>
        public OptionGroup AddGroup(string caption)
        {

            var grp = new OptionGroup();
            grp.Text = caption;
            AddGroup(grp);
            return grp;

        }
    }
}
