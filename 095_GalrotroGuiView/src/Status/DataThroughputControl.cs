/*
 * Lays out four child elements inside a fixed 230-pixel-wide panel: time connected, usage, uplink
 * and downlink. Positions are worked out from the panel's own Left, Top and Bottom whenever its
 * location changes, and design-pixel constants are scaled by the GUI scale factor.
 * SetConnectionState gives the connection to each element and then places the usage text. That
 * text position subtracts usageElement.Left, which OnLocationChanged sets, so the result depends
 * on a location change having happened first.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;

using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Gui.Interfaces.View;
using Galrotro.View.Shared;


namespace Galrotro.Gui.View.Status
{
    internal sealed class DataThroughputControl : UIElement
    {
        #region --- Constants and Variables ---

        private const int PanelWidth = 230;
        private const int PanelHeight = 94;

        private const int TopPosition = 0;
        
        private const int StringsStartingX = 23;
        
        /// <summary>
        /// A negative offset: the time and usage column starts 5 design pixels left of the panel's
        /// left edge, scaled by the width factor.
        /// </summary>
        private const int TimeX = -5;

        #endregion

        #region --- Member Initialization ---

        private readonly IDisplayResolution displayResolutionProvider;
        
        private readonly TimeConnectedUIElement timeConnectedElement;
        private readonly UsageUIElement usageElement;
        private readonly UplinkUIElement uplinkElement;
        private readonly DownlinkUIElement downlinkElement;

        /// <summary>
        /// The scaled height of one text row (38 design pixels), used as TextLayoutHeight by every
        /// element and subtracted when the lower text offsets are worked out.
        /// </summary>
        private readonly int adjustedTopLayoutRectangleHeight;

        private float leftElementsX;
        private int volumeImageTopPosition;
        private int upDownlinkRateX;

        private int downloadArrowY;
        /// <summary>
        /// Set only in OnLocationChanged, so it reads 0 until the first location change.
        /// </summary>
        internal int DownloadArrowY
        {
            get { return downloadArrowY; }
        }
            
        #endregion
        /// <summary>
        /// A null connection is ignored. Usage text height is reset on each call, and the usage
        /// layout is redone because it depends on the hours string the time element has just
        /// measured.
        /// </summary>
        internal void SetConnectionState(IMainConnection mainConnection)
        {
            if (mainConnection == null) return;

            timeConnectedElement.Update(mainConnection);

            uplinkElement.Update(mainConnection);
            downlinkElement.Update(mainConnection);

            usageElement.Update(mainConnection);
            usageElement.TextLayoutHeight = adjustedTopLayoutRectangleHeight;
            LayoutUsage();
               
        }
        #region --- New Event Handling ---

        /// <summary>
        /// Example with Left 100 and a factor of 1.0: the time column starts at 95 and the
        /// up/downlink column at 248. downloadArrowY must be set before LayoutUpAndDownlink, which
        /// reads it. The usage image is centred under the time image, and the width difference is
        /// halved with integer division, then the image stretches to the up/downlink column.
        /// </summary>
        protected override void OnLocationChanged(EventArgs e)
        {
            base.OnLocationChanged(e);
            leftElementsX = Left + TimeX * displayResolutionProvider.GuiScaleFactor.Width;
            volumeImageTopPosition = Bottom - usageElement.Image.Height;

            upDownlinkRateX = (int)(Left + 148f * displayResolutionProvider.GuiScaleFactor.Width);
            downloadArrowY = Bottom - downlinkElement.Image.Height;

            LayoutUpAndDownlink();
            LayoutTime();

            float x = leftElementsX +
                      (timeConnectedElement.Image.Width -
                      usageElement.Image.Width)/
                      2;

            float width = upDownlinkRateX - x;

            usageElement.Location = new Point((int) x, volumeImageTopPosition);
            usageElement.Size = new Size((int) width, usageElement.Image.Height);
        }

        #endregion

        #region --- Layout Methods ---

        private void LayoutUpAndDownlink()
        {
            const int number = 11;
            // The width covers the arrow image plus an 11-pixel gap and the longest rate string,
            // with both of the latter scaled. The same width is given to both arrows.
            int width = uplinkElement.Image.Width + (int)((number + uplinkElement.LargestStringSize) * displayResolutionProvider.GuiScaleFactor.Width);

            //Set location of both in regards to eachother
            uplinkElement.Location = new Point(upDownlinkRateX, Top);
            // The downlink element is placed so that its image bottom lines up with the panel's
            // Bottom, while the uplink sits at Top.
            downlinkElement.Location = new Point(upDownlinkRateX, DownloadArrowY);

            //Set height of rectangles
            downlinkElement.TextLayoutHeight = uplinkElement.TextLayoutHeight = adjustedTopLayoutRectangleHeight;

            //Set the sizes of both rectangles.
            uplinkElement.Size = downlinkElement.Size = new Size(width, uplinkElement.Image.Height);

            //Set the offset of the textbox.
            uplinkElement.TextOffset = new Size(number, 0);
            // Pushes the downlink text down by the scaled element height minus one text row. For
            // example, a height of 40 with a factor of 1 gives an offset of 2.
            int downloadOffsetHeight = (int)(displayResolutionProvider.GuiScaleFactor.Height * downlinkElement.Height);
            downlinkElement.TextOffset = new Size(number, downloadOffsetHeight - adjustedTopLayoutRectangleHeight);
        }

        private void LayoutTime()
        {
            float leftmostpoint = leftElementsX;

            timeConnectedElement.Location = new Point((int) leftmostpoint, Top);
            // Spans from the time column start to the up/downlink column and is 38 scaled pixels
            // tall.
            timeConnectedElement.Size = new Size((int) (upDownlinkRateX - leftmostpoint), (int) (38*displayResolutionProvider.GuiScaleFactor.Height));            
        }

        /// <summary>
        /// Centres the hours string within a 38-pixel box that starts 23 pixels from the panel's
        /// left edge, then makes the result relative to the usage element. For example, Left 100,
        /// factor 1, a string width of 20 and usage Left 95 give 100+23+9-95 = 37. At any factor
        /// other than 1, the text is lifted by 5 more pixels.
        /// </summary>
        private void LayoutUsage()
        {
            SizeF textHoursSize = timeConnectedElement.SizeOfHoursString;

            float leftmostpoint = Left + StringsStartingX;
            leftmostpoint += (38*displayResolutionProvider.GuiScaleFactor.Width - textHoursSize.Width) / 2;
            leftmostpoint -= usageElement.Left;
            int downloadOffsetHeight =
                displayResolutionProvider.GuiScaleFactor.Height != 1
                   ? (int)(displayResolutionProvider.GuiScaleFactor.Height * usageElement.Height) - 5
                   : (int)(displayResolutionProvider.GuiScaleFactor.Height * usageElement.Height);

            usageElement.TextOffset = new Size((int)leftmostpoint, downloadOffsetHeight - adjustedTopLayoutRectangleHeight);
        }

        #endregion

        #region --- Instantiation ---
        internal DataThroughputControl(
            UIElement parentElement, IDisplayResolution displayResolutionProvider, 
            IManagedToolTipLogicModel managedToolTip)
            : base(parentElement, managedToolTip)
        {
            this.displayResolutionProvider = displayResolutionProvider;
            this.displayResolutionProvider = displayResolutionProvider;
            // The height factor is cut to a whole number before multiplying, so 1.5 gives 94 and
            // 2.0 gives 188.
            Size = new Size(PanelWidth, PanelHeight*(int)this.displayResolutionProvider.GuiScaleFactor.Height);

            uplinkElement = new UplinkUIElement(this, this.managedToolTip);
            downlinkElement = new DownlinkUIElement(this, this.managedToolTip);
            
            timeConnectedElement = new TimeConnectedUIElement(this, this.displayResolutionProvider, this.managedToolTip);
            // This text offset is not scaled.
            timeConnectedElement.TextOffset = new Size(28, 0);

            usageElement = new UsageUIElement(this, this.managedToolTip);
            
            // At a factor of 1.5 this gives 57.
            adjustedTopLayoutRectangleHeight = (int) (38*this.displayResolutionProvider.GuiScaleFactor.Height);
        }
        #endregion
    }
}
