/*
 * Draws one usage as a rounded tile showing a progress bar, the usage title, the current-usage
 * text and the limit text. The bar carries the usage's progress position, limit fraction and
 * exceeded state. The constructor builds the controls through the virtual InitializeComponent,
 * then scales the default bounds and measures the label shifts, and finally loads the usage
 * through UpdateContent. Painting reads the scaled defaults and the usage to place the two texts
 * along the bar, mirroring the positions for right-to-left cultures.
 */
using System;
using System.Drawing;

using System.Globalization;
using System.Resources;
using System.Windows.Forms;

using Galrotro.Gui.Interfaces.Common;
using Galrotro.View.Shared;
using Appearance = Galrotro.View.Shared.Appearance;


namespace Galrotro.View.Usage
{
    internal class UsageControl : RoundedBorderControl
    {
        private UsageProgressBar progressBar;

        internal IUsage Usage { get; private set; }

        private Boolean selected;

        /// <summary>
        /// Setting it invalidates the control so the background repaints in the selected or normal
        /// colour.
        /// </summary>
        internal Boolean Selected { get { return this.selected; } set { this.OnSelectedChanged(value); } }
  
        /// <summary>
        /// Base layout values in unscaled pixels; UpdateDefaultBounds multiplies them by the scale
        /// factor once, during construction.
        /// </summary>
        protected Int32 DefaultLeft = 70;
        protected Int32 DefaultTop = 50;
        protected Int32 DefaultHeight = 70;
        protected Int32 DefaultWidth = 450;

        /// <summary>
        /// Replaced during construction by the measured widths of the current-usage and
        /// current-limit strings.
        /// </summary>
        protected int DefaultUsageShiftingValue = 40;
        protected int DefaultLimitShiftingValue = 40;

        private SizeF guiScaleFactor;
        
        internal Font AppearanceFont { get { return Appearance.Fonts.Small; } }

        public UsageControl(IUsage usage, SizeF guiScaleFactor)
        {
            this.Usage = usage;
            this.guiScaleFactor = guiScaleFactor;
            // InitializeComponent runs before UpdateDefaultBounds, so the progress bar is sized
            // and placed from the unscaled defaults.
            UsingInitializeComponent();
            UpdateDefaultBounds();
            this.progressBar.Maximum = usage.ScaleMaximum;

            

            UpdateContent(usage);
        }

        #region InitializeComponent
        protected virtual void InitializeComponent()
        {
            this.progressBar = new UsageProgressBar();
            this.SuspendLayout();
            // all colors for progressbar to theme
            this.progressBar.BackColor = Appearance.BorderColorLight;
            this.progressBar.BackColor2 = System.Drawing.Color.White;
            this.progressBar.BorderColor = Appearance.BorderColorDark;
            this.progressBar.Value = 0;
            this.progressBar.Size = new System.Drawing.Size( DefaultWidth, 20);
            this.progressBar.Location = new Point(DefaultLeft, DefaultTop + 25);

           
            this.progressBar.MouseClick += (sender, e) =>
            {
                this.OnMouseClick(e);
            };

            this.progressBar.RightToLeft = System.Globalization.CultureInfo.CurrentCulture.TextInfo.IsRightToLeft == false ? RightToLeft.No : RightToLeft.Yes;

            // Properties

            // wirkt sich auf die anzuzeigenden Teile aus 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;

            this.Radius = 10;

            // Größe
            this.Size = new System.Drawing.Size( 605, 150);

            // Procedures
            this.Controls.AddRange(new Control[] { this.progressBar });
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        #region UsingInitializeComponent
        private void UsingInitializeComponent()
        {
            this.InitializeComponent();
        }
        #endregion

        #region UpdateDefaultBounds
        private void UpdateDefaultBounds()
        {
            // Example: a factor of 1.5 by 1.25 turns left 70 into 105, width 450 into 675, top 50
            // into 62 and height 70 into 87, with fractions truncated.
            this.DefaultLeft = (Int32)(this.DefaultLeft * this.guiScaleFactor.Width);
            this.DefaultTop = (Int32)(this.DefaultTop * this.guiScaleFactor.Height);
            this.DefaultWidth = (Int32)(this.DefaultWidth * this.guiScaleFactor.Width);
            this.DefaultHeight = (Int32)(this.DefaultHeight * this.guiScaleFactor.Height);

            // richtige Position korrigieren um label Width
            using (Graphics graphics = CreateGraphics())
            {
                // Adding 0.5 before the cast rounds the measured width to the nearest pixel.
                this.DefaultUsageShiftingValue = (Int32)(graphics.MeasureString(Galrotro.Resources.Strings.CurrentUsage, this.AppearanceFont).Width + 0.5);
                this.DefaultLimitShiftingValue = (Int32)(graphics.MeasureString(Galrotro.Resources.Strings.CurrentLimit, this.AppearanceFont).Width + 0.5);
            }
        }
        #endregion

        public void UpdateContent(IUsage usage)
        {
            this.Usage = usage;
            this.progressBar.Value = usage.ActualProgressPosition;
            this.progressBar.LimitFraction = usage.LimitFraction;
            this.progressBar.Exceeded = usage.LimitExceeded;
            this.Refresh();
        }

        private void OnSelectedChanged(Boolean s)
        {
            this.selected = s;
            this.Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            this.ActOnPaint(e.Graphics);
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);

            // Fills the whole rounded drawing area, which is why Selected only needs to
            // invalidate.
            Color color = this.selected == true ? Appearance.SelectedColor : Appearance.ControlBackColor;
            using (SolidBrush brush = new SolidBrush(color))
                e.Graphics.FillPath(brush, this.CreateRoundedRectangle(this.DrawingRectangle));
        }

        protected virtual void ActOnPaint(Graphics graphics)
        {
            StringLayout sl = new StringLayout(graphics);
            sl.UseRightToLeft = System.Globalization.CultureInfo.CurrentCulture.TextInfo.IsRightToLeft;

            this.PaintHeader(sl);

            this.PaintUsageProperies(graphics, sl);
            this.PaintLimitProperies(graphics, sl);
        }

        protected virtual void PaintHeader(StringLayout sl)
        {
            // The title uses the larger Normal font at a fixed 6 by 4 offset that is not scaled.
            Rectangle rect = new Rectangle(base.ClientRectangle.X + 6, base.ClientRectangle.Y + 4, base.ClientRectangle.Width, base.ClientRectangle.Height);
            sl.DrawString(this.Usage.Title, Appearance.Fonts.Normal, Appearance.ForeColor, rect, ContentAlignment.TopLeft);
        }

        protected virtual void PaintUsageProperies(Graphics graphics, StringLayout sl)
        {
            String usageString = this.Usage.ActualUsageString;
            Int32 w = (Int32)(graphics.MeasureString(usageString, this.AppearanceFont).Width + 0.5);
            // Left-to-right starts the text one label shift before the bar's left edge;
            // right-to-left starts it one shift before the right edge.
            Int32 x = sl.UseRightToLeft == false ? this.DefaultLeft - this.DefaultUsageShiftingValue : this.DefaultWidth + this.DefaultLeft - this.DefaultUsageShiftingValue;
            Color color = this.Usage.LimitExceeded == true ? Appearance.UsageLimitSignalColor : Appearance.ForeColor;
            // A reached or exceeded limit moves the text to the opposite end of the bar.
            // Otherwise, once out of the initial state, it moves by the limit fraction of the bar
            // width. Example: left 70, shift 40, width 450 and fraction 0.5 give 30 + 225 = 255.
            if (this.Usage.LimitReached == true || this.Usage.LimitExceeded == true)
                x = sl.UseRightToLeft == true ? this.DefaultLeft - this.DefaultUsageShiftingValue : this.DefaultWidth + this.DefaultLeft - this.DefaultUsageShiftingValue;
            else if (this.Usage.Initialstate == false)
            {
                Int32 supplyFraction = this.SupplyFraction();
                x += sl.UseRightToLeft == true ? -supplyFraction : supplyFraction;
            }
            Rectangle rect = this.DetermineRectangle(x, w);
            sl.DrawString(usageString, this.AppearanceFont, color, rect, ContentAlignment.TopLeft);
        }

        protected virtual void PaintLimitProperies(Graphics graphics, StringLayout sl)
        {
            String limitString = this.Usage.UnitLimitString;
            Int32 w = (Int32)(graphics.MeasureString(limitString, this.AppearanceFont).Width + 0.5);
            // The limit text starts at the bar's far end and, when the limit is exceeded, moves
            // back by the unfilled share. Example: left 70, width 450, shift 40 and fraction 0.8
            // give 480 - 90 = 390.
            Int32 x = sl.UseRightToLeft == false ? this.DefaultWidth + this.DefaultLeft - this.DefaultLimitShiftingValue : this.DefaultLeft - this.DefaultLimitShiftingValue;
            if (this.Usage.LimitExceeded == true)
            {
                Int32 supplyFraction = this.SupplyFraction(true);
                x += sl.UseRightToLeft == true ? supplyFraction : -supplyFraction;
            }
            Rectangle rect = this.DetermineRectangle(x, w, false);
            sl.DrawString(limitString, this.AppearanceFont, Appearance.ForeColor, rect, ContentAlignment.BottomLeft);
        }


        protected virtual Rectangle DetermineRectangle(Int32 position, Int32 width, Boolean top = true)
        {

            // The measured text width is multiplied by the horizontal scale factor. The rectangle
            // spans the scaled default top and height.
            Int32 w = (Int32)(width * guiScaleFactor.Width);
            return new System.Drawing.Rectangle(position, this.DefaultTop, w, this.DefaultHeight);
        }

        private Int32 SupplyFraction(Boolean reverted = false)
        {
            // Example: with width 450 and fraction 0.8 it returns 360, or 90 with reverted set.
            return (Int32)(this.DefaultWidth * (reverted ? 1.0 - this.Usage.LimitFraction : this.Usage.LimitFraction));  
        }
    }
}
