namespace Galrotro.View.Status
{
    using System.Drawing;

    using Galrotro.Contracts.Model;
    using Galrotro.Contracts.View;
    using Galrotro.View.Shared;

    /// <summary>
    /// Represent a <see cref="UIElement"/> that will show to the user the Data Throughput-related information
    /// </summary>
    internal sealed class DataThroughputControl : UIElement
    {
        /// <summary>
        /// Width of the control
        /// </summary>
        private const int PanelWidth = 230;

        /// <summary>
        /// Height of the control (will be adjusted for resolution)
        /// </summary>
        private const int PanelHeight = 94;

        /// <summary>
        /// Top position of the control
        /// </summary>
        private const int TopPosition = 0;

        /// <summary>
        /// The starting X offset of the strings
        /// </summary>
        private const int StringsStartingX = 23;

        /// <summary>
        /// The position of the time icon over the screen
        /// </summary>
        private const int TimeX = -5;

        /// <summary>
        /// Provides the current display resolution in use
        /// </summary>
        private readonly IDisplayResolution displayResolutionProvider;

        /// <summary>
        /// The UI element that represents the time control (on the left)
        /// </summary>
        private readonly TimeConnectedUIElement timeConnectedElement;

        /// <summary>
        /// The UI element that represents the usage information (in the middle)
        /// </summary>
        private readonly UsageUIElement usageElement;

        /// <summary>
        /// The Element that represents the UPLink (upload) control
        /// </summary>
        private readonly UplinkUIElement uplinkElement;

        /// <summary>
        /// The Element that represents the DOWNLink (download) control
        /// </summary>
        private readonly DownlinkUIElement downlinkElement;

        /// <summary>
        /// Stores the adjusted layout rectangle height
        /// </summary>
        private readonly int adjustedTopLayoutRectangleHeight;

        /// <summary>
        /// The X where all the elements on the left side start
        /// </summary>
        private float leftElementsX;

        /// <summary>
        /// The volume image top position
        /// </summary>
        private int volumeImageTopPosition;

        /// <summary>
        /// The Y position of the download arrow
        /// </summary>
        private int downloadArrowY;

        /// <summary>
        /// The X coordinate of the uplink and downlink elements
        /// </summary>
        private int upDownlinkRateX;

        #region Constructors and Destructor

        /// <summary>
        /// Initializes a new instance of the DataThroughputControl class. 
        /// </summary>
        /// <param name="parentElement">
        /// The owner/parent UI element of this one.
        /// </param>
        /// <param name="displayResolutionProvider">
        /// The object that will provide the display resolution to use.
        /// </param>
        public DataThroughputControl(UIElement parentElement, IDisplayResolution displayResolutionProvider)
            : base(parentElement)
        {
            this.displayResolutionProvider = displayResolutionProvider;
            this.displayResolutionProvider = displayResolutionProvider;
            // The height scale is truncated to an int before multiplying, so a scale of 1.5 gives
            // 94 * 1 = 94 and a scale of 2.0 gives 188. The width is never scaled.
            this.Size = new Size(PanelWidth, PanelHeight * (int)this.displayResolutionProvider.GuiScaleFactor.Height);
            this.uplinkElement = new UplinkUIElement(this);
            this.downlinkElement = new DownlinkUIElement(this);
            this.timeConnectedElement = new TimeConnectedUIElement(this, this.displayResolutionProvider);
            this.timeConnectedElement.TextOffset = new Size(28, 0);
            this.usageElement = new UsageUIElement(this);

            // This is the shared text layout height for every child element. For example, 38 *
            // 1.25 = 47.5 truncates to 47.
            this.adjustedTopLayoutRectangleHeight = (int)(38f * this.displayResolutionProvider.GuiScaleFactor.Height);
        }
        #endregion

        /// <summary>
        /// Gets the downloadArrowY
        /// </summary>
        public int DownloadArrowY
        {
            get { return this.downloadArrowY; }
        }

        /// <summary>
        /// Sets the connection state
        /// </summary>
        /// <param name="mainConnection">The new connection model</param>
        public void SetConnectionState(IMainConnection mainConnection)
        {
            // A null model leaves every child showing its previous values and skips the usage
            // re-layout.
            if (mainConnection == null)
            {
                return;
            }

            this.timeConnectedElement.Update(mainConnection);
            this.uplinkElement.Update(mainConnection);
            this.downlinkElement.Update(mainConnection);

            this.usageElement.Update(mainConnection);
            // The text layout height must be set before LayoutUsage, because the usage text offset
            // is computed against it.
            this.usageElement.TextLayoutHeight = this.adjustedTopLayoutRectangleHeight;
            this.LayoutUsage();
        }

        /// <summary>
        /// Takes care of layouting the elements when the layout is changed
        /// </summary>
        /// <param name="e">Event args</param>
        protected override void OnLocationChanged(System.EventArgs e)
        {
            base.OnLocationChanged(e);

            // This is kept as a float so the scaled offset is not rounded early. For example, a
            // width scale of 1.5 puts it at Left - 7.5.
            this.leftElementsX = Left + TimeX * this.displayResolutionProvider.GuiScaleFactor.Width;

            // This anchors the usage image so its bottom edge sits on the panel's bottom edge.
            this.volumeImageTopPosition = Bottom - this.usageElement.Image.Height;

            // This is the column where the rate elements start. The time and usage widths are
            // measured up to this column, so it must be set before the layout calls below.
            this.upDownlinkRateX = (int)(Left + 148f * this.displayResolutionProvider.GuiScaleFactor.Width);

            // This bottom-aligns the download element, while the upload element stays at Top.
            this.downloadArrowY = Bottom - this.downlinkElement.Image.Height;

            // These depend on upDownlinkRateX and leftElementsX computed above, so they must run
            // after those assignments.
            this.LayoutUpAndDownlink();
            this.LayoutTime();

            // Layout the usage element centered inside the instructions
            float imageCenteringOffset = this.leftElementsX + (this.timeConnectedElement.Image.Width - this.usageElement.Image.Width) / 2;
            // The usage element spans from its centered start to the rate column, so it never
            // overlaps the up/down elements.
            float imageCenteringWidth = this.upDownlinkRateX - imageCenteringOffset;

            this.usageElement.Location = new Point((int)imageCenteringOffset, this.volumeImageTopPosition);
            this.usageElement.Size = new Size((int)imageCenteringWidth, this.usageElement.Image.Height);
        }
        #region Methods

        /// <summary>
        ///  Takes care of positioning up and downlinks elements
        /// </summary>
        private void LayoutUpAndDownlink()
        {
            const int upDownlinkHorizontalOffset = 11;
            // The text gap and the largest string are scaled, but the image width is not. For
            // example, an image width of 20, a string size of 40 and a scale of 1.25 give 20 +
            // (int)(51 * 1.25) = 20 + 63 = 83.
            int newWidth = this.uplinkElement.Image.Width
                + (int)((upDownlinkHorizontalOffset + this.uplinkElement.LargestStringSize) * this.displayResolutionProvider.GuiScaleFactor.Width);
            this.uplinkElement.Location = new Point(this.upDownlinkRateX, this.Top);
            this.downlinkElement.Location = new Point(this.upDownlinkRateX, this.DownloadArrowY);

            // Both rate elements share the same layout height, so their text rows match.
            this.downlinkElement.TextLayoutHeight = this.uplinkElement.TextLayoutHeight = this.adjustedTopLayoutRectangleHeight;
            // Both elements get the same size so the two rate columns line up, whichever string is
            // longer.
            this.uplinkElement.Size = this.downlinkElement.Size = new Size(newWidth, this.uplinkElement.Image.Height);
            this.uplinkElement.TextOffset = new Size(upDownlinkHorizontalOffset, 0);

            int imageHeight = (int)(this.displayResolutionProvider.GuiScaleFactor.Height * this.downlinkElement.Height);
            // The vertical offset pushes the download text toward the bottom of its element. The
            // upload text keeps a zero vertical offset at the top.
            this.downlinkElement.TextOffset = new Size(upDownlinkHorizontalOffset, imageHeight - this.adjustedTopLayoutRectangleHeight);
        }

        /// <summary>
        /// Layouts the time element
        /// </summary>
        private void LayoutTime()
        {
            float time_starting_x = this.leftElementsX;
            this.timeConnectedElement.Location = new Point((int)time_starting_x, this.Top);
            this.timeConnectedElement.Size = new Size((int)(this.upDownlinkRateX - time_starting_x), (int)(38f * this.displayResolutionProvider.GuiScaleFactor.Height));
        }

        /// <summary>
        /// Positions our strings!
        /// </summary>
        private void LayoutUsage()
        {
            // This uses the current hours string size, so it must run after
            // timeConnectedElement.Update.
            SizeF stringSize = this.timeConnectedElement.SizeOfHoursString;

            float stringWidth = stringSize.Width;
            float stringLeft = this.Left + StringsStartingX;
            // This centers the string inside a 38-unit scaled box. For example, at scale 1 a
            // string 30 wide moves right by (38 - 30) / 2 = 4.
            stringLeft += (38f * this.displayResolutionProvider.GuiScaleFactor.Width - stringWidth) / 2;

            // Compensate centering
            stringLeft -= this.usageElement.Left;

            int usageTextY;

            // On any scaled display the usage text is raised by 5 pixels. At scale 1 no adjustment
            // is applied.
            if (this.displayResolutionProvider.GuiScaleFactor.Height != 1)
            {
                usageTextY = (int)(this.displayResolutionProvider.GuiScaleFactor.Height * this.usageElement.Height) - 5;
            }
            else
            {
                usageTextY = (int)(this.displayResolutionProvider.GuiScaleFactor.Height * this.usageElement.Height);
            }

            this.usageElement.TextOffset = new Size((int)stringLeft, usageTextY - this.adjustedTopLayoutRectangleHeight);
        }
        #endregion
    }
}
