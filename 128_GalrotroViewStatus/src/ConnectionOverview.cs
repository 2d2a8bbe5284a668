namespace Galrotro.View.Status
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using Galrotro.Contracts.Model;
    using Galrotro.Contracts.View;
    using Galrotro.Data;
    using Galrotro.Resources;
    using Galrotro.View.Shared;

    /// <summary>
    /// Displays the overview of the connection
    /// </summary>
    internal sealed class ConnectionOverview : UIElement
    {
        /// <summary>
        /// Default height
        /// </summary>
        private const int DEFAULT_HEIGHT = 58;

        /// <summary>
        /// Signal state image offset at X axis
        /// </summary>
        private const int SIGNAL_STRENGTH_OFFSET = 294;

        /// <summary>
        /// Image to display when the connection state is in connected or connecting state
        /// </summary>
        private static Image imgGreenCircle;

        /// <summary>
        /// Image to display when the connection state is in disconnected or or disconnecting state
        /// </summary>
        private static Image imgGreyCircle;

        /// <summary>
        /// Signal strength width
        /// </summary>
        private const int SIGNAL_STRENGTH_DEFAULT_WIDTH = 46;

        /// <summary>
        /// Default X offset of the connection state image on the overview to the right of the control
        /// </summary>
        private const int CONNECTION_STATE_IMAGE_OFFSET = 56;

        /// <summary>
        /// Display resolution provider instance.
        /// </summary>
        private readonly IDisplayResolution displayResolutionProvider;

        /// <summary>
        /// the special state link control that gets updated.
        /// </summary>
        private readonly SpecialConnectionStateLink linkSpecialState;

        /// <summary>
        /// Represents the signal strength of the mobile connection.
        /// </summary>
        private readonly LabelledImage signalStrength;

        /// <summary>
        /// Occurs when one of the link on the control is clicked/pressed
        /// </summary>
        public event EventHandler<GenericEventArgs<SpecialState>> LinkClicked;

        /// <summary>
        /// Gets or sets the current connection state of the provided connection displayed on this overview
        /// </summary>
        private Image ConnectionState { get; set; }

        /// <summary>
        /// Gets or sets the connection name.
        /// </summary>
        private string ConnectionName { get; set; }

        /// <summary>
        /// The connection type
        /// </summary>
        private string ConnectionType { get; set; }

        /// <summary>
        /// Gets or sets of the connection state text of this overview
        /// </summary>
        private string ConnectionStateText { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectionOverview" /> class
        /// </summary>
        /// <param name="parent">parent</param>
        /// <param name="displayResolutionProvider">An instance of display resolution provider.</param>
        public ConnectionOverview(Control parent, IDisplayResolution displayResolutionProvider) : base(parent)
        {
            // Rejected before any layout code can read the scale factor.
            if (displayResolutionProvider == null)
            {
                throw new ArgumentNullException("displayResolutionProvider");
            }

            this.displayResolutionProvider = displayResolutionProvider;

            // setup initial control sizes as defined in the design
            this.Size = new Size(0, DEFAULT_HEIGHT);

            // setup sub controls
            this.linkSpecialState = new SpecialConnectionStateLink(parent);
            this.linkSpecialState.Font = Appearance.Fonts.WithStyle(Appearance.Fonts.Normal, FontStyle.Underline);
            this.linkSpecialState.ForeColor = Appearance.ForeColor;
            this.linkSpecialState.TextAlign = ContentAlignment.TopLeft;
            this.linkSpecialState.SetStrategy(new StatusViewWlanUpdateStrategy());
            this.linkSpecialState.SetStrategy(new StatusViewDialUpUpdateStrategy());
            // The link is a child of the parent control, not of this element, so its clicks are
            // forwarded through LinkClicked.
            this.linkSpecialState.Click += (sender, e) => this.OnLinkClicked();

            // Sub controls sit on the parent. All positions in this class use Left, Top and Right,
            // i.e. coordinates in the parent control.
            this.signalStrength = new LabelledImage(parent);

            // setup sizes of the sub controls
            this.CalculateLinkSizeAndLocation();
        }

        /// <summary>
        /// Updates this overview from a given connection
        /// </summary>
        /// <param name="connection">connection</param>
        /// <param name="imageProvider">image provider </param>
        public void UpdateFromConnection(IMainConnection connection, IImageProvider imageProvider)
        {
            bool isSharedMode = connection.ServiceMode == ServiceType.SharedCable;

            // No signal image is set for ItzIEmei. LayoutSignalStrength then skips it and leaves
            // its previous location.
            bool isIemei = connection.ServiceMode == ServiceType.ItzIEmei;

            this.signalStrength.Image = isIemei ? null : imageProvider.GetSignalStrengthImage(connection.ConnectionStrength);
            this.signalStrength.TooltipText = connection.SignalStrengthDescription;
            this.ConnectionType = connection.ServiceTypeName;
            // Shared mode clears the name, so OnPaint draws only the type, centred over the full
            // height.
            this.ConnectionName = isSharedMode ? string.Empty : connection.ConnectionName;
            
            if (connection.IsConnected)
            {
                // Cached in a static field and shared by every instance. It is loaded on first use
                // only.
                if (imgGreenCircle == null)
                {
                    imgGreenCircle = Images.Connected_green_circle;
                }

                this.ConnectionState = imgGreenCircle;
                this.ConnectionStateText = Strings.ConnectLabel;
            }
            else
            {
                if (imgGreyCircle == null)
                {
                    imgGreyCircle = Images.Not_connected_grey_circle;
                }

                this.ConnectionState = imgGreyCircle;
                this.ConnectionStateText = Strings.DisconnectLabel;
            }

            // The link is updated before layout, so its Visible state is current when OnPaint
            // decides whether to draw the name.
            this.linkSpecialState.UpdateFromConnection(connection);

            this.LayoutSignalStrength();
        }

        /// <summary>
        /// This event handler is called when the size of the control changes
        /// </summary>
        /// <param name="e">args</param>
        protected override void OnResize(EventArgs e)
        {
            // Link size depends on Right, so it is recomputed on every resize.
            this.CalculateLinkSizeAndLocation();
        }

        /// <summary>
        /// Called when this control needs to be painted
        /// </summary>
        /// <param name="e">event parameters</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            // do not proceed if this overview does not have a connection
            if (this.ConnectionState == null)
            {
                // ConnectionState stays null until the first UpdateFromConnection call, so nothing
                // is drawn before then.
                return;
            }

            Graphics g = e.Graphics;
            StringLayout layout = new StringLayout(g);
            
            // area of the connection state text
            Rectangle connectionDurationArea = new Rectangle(this.ConnectionStateTextX, this.Top, this.ConnectionStateTextWidth + 1, this.Height);

            // draw connection status
            if (string.IsNullOrEmpty(this.ConnectionName))
            {
                this.DrawConnectionNameOnly(layout, Appearance.ForeColor);
            }
            else
            {
                this.DrawConnectionNameAndType(layout, Appearance.ForeColor);
            }

            // Right-to-left is turned off so the state text stays right-aligned against the state
            // image.
            layout.UseRightToLeft = false;
            layout.DrawString(this.ConnectionStateText, Appearance.Fonts.Normal, Appearance.ForeColor, connectionDurationArea, ContentAlignment.MiddleRight, true);

            int x = this.ConnectionStateImageX;
            // Centres the image vertically. For example, height 58 and a 16 px image give y = Top
            // + 21.
            int y = this.Top + ((this.Height - this.ConnectionState.Height) / 2);
            ImageUtil.DrawImage(g, this.ConnectionState, x, y);
        }

        /// <summary>
        /// Layout the signal strength to its rightful place.
        /// </summary>
        private void LayoutSignalStrength()
        {
            if (this.signalStrength.Image != null)
            {
                // The image is centred on a point 219 scaled px left of Right. For example, Right
                // 400, scale 1 and a 24 px image give X = 181 - 12 = 169.
                int x = this.Right - (int)(219f * this.displayResolutionProvider.GuiScaleFactor.Width);
                int y = this.Top + ((this.Height - this.signalStrength.Image.Height) / 2);
                this.signalStrength.Location = new Point(x - (this.signalStrength.Image.Size.Width / 2), y);
                this.signalStrength.Size = this.signalStrength.Image.Size;
            }
        }

        /// <summary>
        /// Raises the LinkClicked event
        /// </summary>
        private void OnLinkClicked()
        {
            if (this.LinkClicked != null)
            {
                // Passes the link's SpecialState at the moment of the click, not its state at
                // subscription.
                this.LinkClicked(this, new GenericEventArgs<SpecialState>(this.linkSpecialState.SpecialState));
            }
        }

        /// <summary>
        /// Calculates the link size and location
        /// </summary>
        private void CalculateLinkSizeAndLocation()
        {
            //// this happens when we get painted before the link special state object has been assigned
            if (this.linkSpecialState == null)
            {
                return;
            }

            // The link fills the lower half of the overview, under the connection type.
            this.linkSpecialState.Location = new Point(this.Left, this.Top + (this.Height / 2));
            // ConnectionSpecificationWidth already includes the scale factor, so it is used as it
            // is. At scale 1 with Right 500 and Left 97 the width is 258 - 97 = 161.
            this.linkSpecialState.Size = new Size((int)this.ConnectionSpecificationWidth, this.Height / 2);
        }

        #region Layout controls
        /// <summary>
        /// Default signal strength icon X
        /// </summary>
        private int SignalStrengthX
        {
            // At scale 1 this is Right - 294 + 52 = Right - 242. The 52 is not scaled.
            get { return (int)(this.Right - (SIGNAL_STRENGTH_OFFSET * this.displayResolutionProvider.GuiScaleFactor.Width) + 52f); }
        }

        /// <summary>
        /// Actual X value of the connection label
        /// </summary>
        private float ConnectionSpecificationWidth
        {
            get { return this.SignalStrengthX - this.Left; }
        }

        /// <summary>
        /// Actual X value of the connection state text as it may be taken by an overview that does not display the signal strength
        /// </summary>
        private int ConnectionStateTextX
        {
            // The state text starts a fixed 46 px right of the signal strength X, which is not
            // scaled.
            get { return this.SignalStrengthX + SIGNAL_STRENGTH_DEFAULT_WIDTH; }
        }

        /// <summary>
        /// The actual width of the connection state text as it might be taken by a widget that does not render the signal strength
        /// </summary>
        private int ConnectionStateTextWidth
        {
            get { return this.ConnectionStateImageX - this.ConnectionStateTextX; }
        }

        /// <summary>
        /// Actual X value of the connection state image
        /// </summary>
        private int ConnectionStateImageX
        {
            // The image offset is not scaled, so the image always sits 56 px from Right.
            get { return this.Right - CONNECTION_STATE_IMAGE_OFFSET; }
        }

        /// <summary>
        /// Draws the connection type and connection name
        /// </summary>
        /// <param name="layout">contains the layout logic of the overview control</param>
        /// <param name="foreColor">fore color to use</param>
        private void DrawConnectionNameAndType(StringLayout layout, Color foreColor)
        {
            // The top half, bottom-aligned, so the type sits directly above the link or name drawn
            // in the lower half.
            Rectangle connectionTypeArea = new Rectangle(this.Left, this.Top, (int)this.ConnectionSpecificationWidth, this.Height / 2);
            layout.DrawString(this.ConnectionType, Appearance.Fonts.NormalBold, foreColor, connectionTypeArea, ContentAlignment.BottomLeft, true);

            //// if link is visible, then we do not draw this text because the link would overlap this text
            if (!this.linkSpecialState.Visible)
            {
                layout.DrawString(this.ConnectionName, Appearance.Fonts.Normal, foreColor, new Rectangle(this.linkSpecialState.Location, this.linkSpecialState.Size), ContentAlignment.TopLeft);
            }
        }

        /// <summary>
        /// Draws the connection name only
        /// </summary>
        /// <param name="layout">drawing instance</param>
        /// <param name="foreColor">fore color to draw with</param>
        private void DrawConnectionNameOnly(StringLayout layout, Color foreColor)
        {
            // The full height, middle-aligned, because no second line is drawn.
            Rectangle connectionTypeArea = new Rectangle(this.Left, this.Top, (int)this.ConnectionSpecificationWidth, this.Height);
            layout.DrawString(this.ConnectionType, Appearance.Fonts.NormalBold, foreColor, connectionTypeArea, ContentAlignment.MiddleLeft, true);
        }
        #endregion
   }
}
