/*
 * Base for the uplink and downlink speed elements. Each update checks the connection state, lets
 * the subclass split its speed text into Rate and Unit, and repaints only when something changed.
 * Painting puts the rate at the top right and the unit at the bottom right of the area past the
 * text offset. At construction the element measures the widest text it may have to show.
 */
namespace Galrotro.Gui.View.Status
{
    using System;
    using System.Diagnostics;
    using System.Drawing;
    using System.Windows.Forms;
    using Galrotro.Gui.Interfaces.Common;
    using Galrotro.Gui.Interfaces.Model;
    using Galrotro.Resources;
    using Galrotro.View.Shared;

    internal abstract class UpDownLinkUIElement : UnitAndValueUIElement
    {
        private const string LargestValue = "999,9";
        private string rate;
        private string unit;

        protected abstract void ExtractRate(IMainConnection connection);

        internal int LargestStringSize { get; private set; }

        protected string Rate
        {
            get
            {
                return this.rate;
            }

            set
            {
                // An equal value leaves the updated flag alone, so an unchanged speed causes no
                // repaint.
                if (this.rate == value)
                {
                    return;
                }

                this.updated = true;

                rate = value;
            }
        }

        protected string Unit
        {
            get
            {
                return this.unit;
            }

            set
            {
                if (this.unit == value)
                {
                    return;
                }

                this.updated = true;

                unit = value;
            }
        }

        internal int TextLayoutHeight { get; set; }

        internal override void Update(IMainConnection connection)
        {
            base.Update(connection);
            this.ExtractRate(connection);

            // The flag may be set by the base update or by the Rate and Unit setters, and it is
            // cleared only after the invalidate.
            if (!this.updated)
            {
                return;
            }

            this.Invalidate();
            this.updated = false;
        }

        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            if (!this.VisibleResolved)
            {
                return;
            }

            if (!e.ClipRectangle.IntersectsWith(this.ClientRectangle))
            {
                return;
            }

            base.OnPaint(e);

            StringLayout stringLayout = new StringLayout(e.Graphics);

            stringLayout.UseRightToLeft = false;

            // Example: at Left 10, Top 5, size 80 by 40 and text offset 20 by 4, the text area is
            // at (30, 9) and measures 60 by 36.
            Rectangle rateAndUnitarea = new Rectangle(this.Left + this.TextOffset.Width, this.Top + this.TextOffset.Height, this.Width - this.TextOffset.Width, this.Height - this.TextOffset.Height);
            stringLayout.DrawString(this.Rate, this.valueFont, this.ForeColor, rateAndUnitarea, ContentAlignment.TopRight);
            stringLayout.DrawString(this.Unit, this.unitFont, this.ForeColor, rateAndUnitarea, ContentAlignment.BottomRight);
        }

        private void MeasureLargestStringSize()
        {
            try
            {
                // Zero means not yet measured; once a measure has succeeded, later calls return at
                // once.
                if (this.LargestStringSize != default(int))
                {
                    return;
                }

                SizeF myMaxSizeF = this.Graphics.MeasureString(LargestValue, this.valueFont);

                // Widths are cut to whole pixels: a value width of 34.6 and a widest unit of 28.2
                // give 34, then 35 after the border pixel.
                if (myMaxSizeF.Width > LargestStringSize)
                {
                    LargestStringSize = (int)myMaxSizeF.Width;
                }

                string[] unitStrings = { Strings.LabelUnitBps, Strings.LabelUnitKbps, Strings.LabelUnitMbps, Strings.LabelUnitGbps };
                foreach (string s in unitStrings)
                {
                    myMaxSizeF = this.Graphics.MeasureString(s, this.unitFont);
                    if (myMaxSizeF.Width > LargestStringSize)
                    {
                        LargestStringSize = (int)myMaxSizeF.Width;
                    }
                }

                LargestStringSize += 1; // add 1 pixel for the border
            }
            catch (Exception exp)
            {
                // A measuring error is logged and the size stays at whatever was reached, so
                // construction still completes.
                UserInterfaceLog.GetLogger().Log(TraceLevel.Error, exp);
            }
        }

        protected UpDownLinkUIElement(UIElement parentElement, IManagedToolTipLogicModel managedToolTip, Image connectedImage, Image disconnectedImage)
            : base(parentElement, managedToolTip, connectedImage, disconnectedImage)
        {
            // Runs after the base constructor has set the fonts it measures with.
            MeasureLargestStringSize();
        }
    }
}
