/*
 * Shows a branding strip: a logo at the left, a partner logo at the right, and a middle column
 * with a SIM image, the OpCoName text and either the own number or a help link. Assigning Branding
 * copies its texts and images into these controls and picks the number or the link. ShowSimDetails
 * shows or hides the whole middle column. Clicking the link raises ShowOwnNumberHelp.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Gui.Interfaces.View;
using Galrotro.Resources;
using Galrotro.View.Shared;
using Appearance = Galrotro.View.Shared.Appearance;

namespace Galrotro.View.Branding
{
    internal sealed partial class BrandingView : UserControl, IBrandingView
    {
        /// <summary>
        /// Last value given to ShowSimDetails; OnBrandingChanged reads it to set visibility inside
        /// the middle column.
        /// </summary>
        private bool showSimDetails;
        private IBranding branding;

        public IBranding Branding { get { return branding; } set { OnBrandingChanged(value); } }

        public event EventHandler ShowOwnNumberHelp;

        public bool ShowSimDetails 
        { 
            get { return showSimDetails; } 
            set { OnShowSimDetailsChanged(value); } 
        }

        public UserControl UserControl { get { return this; } }

        public BrandingView()
        {
            InitializeComponent();

            // Init appearance
            labelOwnNumber.Font = Appearance.Fonts.Normal;
            labelOwnNumber.ForeColor = Appearance.ForeColor;

            linkLabelOwnNumberHelp.Font = Appearance.Fonts.Small;
            linkLabelOwnNumberHelp.ForeColor = Appearance.ForeColor;
            linkLabelOwnNumberHelp.ActiveLinkColor = Appearance.ForeColor;
            linkLabelOwnNumberHelp.DisabledLinkColor = Appearance.ForeColor;
            linkLabelOwnNumberHelp.LinkColor = Appearance.ForeColor;
            linkLabelOwnNumberHelp.VisitedLinkColor = Appearance.ForeColor;
            linkLabelOwnNumberHelp.Text = Strings.OwnNumberTitle;

            labelOpCoName.Font = Appearance.Fonts.Normal;
            labelOpCoName.ForeColor = Appearance.ForeColor;
            // Mono draws no text in a label lower than its font's line, and the font standing in for the
            // product's is higher than the designed 14 pixels: the labels take their own one-line height.
            labelOwnNumber.MaximumSize = labelOpCoName.MaximumSize = Size.Empty;

            // Set before any Branding is assigned, so the first OnBrandingChanged treats details
            // as shown.
            ShowSimDetails = true;
            // The layout panel fills the whole control and would keep these mouse events to
            // itself, so they are raised again as this control's own events.
            tableLayoutPanel.MouseDown += (sender, e) => OnMouseDown(e);
            tableLayoutPanel.MouseUp += (sender, e) => OnMouseUp(e);
            tableLayoutPanel.MouseMove += (sender, e) => OnMouseMove(e);
        }

        /// <summary>
        /// Does nothing; the setup happens in the constructor and the Branding setter.
        /// </summary>
        public void Init()
        {}

        private void OnBrandingChanged(IBranding value)
        {
            branding = value;

            // Example: with HasOwnNumber true and details shown, the link hides and the number
            // label shows OwnNumber. With no branding or no own number, the number hides and the
            // link shows only while details are shown.
            if (branding != null && branding.HasOwnNumber)
            {
                linkLabelOwnNumberHelp.Visible = false;
                labelOwnNumber.Visible = showSimDetails;
                labelOwnNumber.Text = branding.OwnNumber;
            }
            else
            {
                linkLabelOwnNumberHelp.Visible = showSimDetails;
                labelOwnNumber.Visible = false;
            }

            // A null branding leaves the previous name and images in place; a non-null
            // DualBrandingLogo wins over GalrotroLogo.
            if (branding != null)
            {
                labelOpCoName.Text = branding.OpCoName;
                pictureBoxLogo.Image = branding.DualBrandingLogo ?? branding.GalrotroLogo;
                pictureBoxPartnerLogo.Image = branding.PartnerLogo;
                pictureBoxSim.Image = branding.SimLogo;
                pictureBoxSim.Visible = showSimDetails;
            }
            
            Refresh();
        }

        /// <summary>
        /// Only the middle panel changes at once; the per-control flags that OnBrandingChanged sets
        /// are recomputed on the next Branding assignment.
        /// </summary>
        private void OnShowSimDetailsChanged(bool newValue)
        {
            showSimDetails = newValue;
            tableLayoutPanelOwnNumber.Visible = newValue;
        }

        void OnShowOwnNumberHelp(object sender, EventArgs e)
        {
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot cause a NullReferenceException.
            EventHandler handler = ShowOwnNumberHelp;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
