/*
 * Shows how long the connection has been up as three labelled columns, for hours, minutes and
 * seconds, divided by vertical lines. Update splits the connection time into total hours, minutes
 * and seconds, and invalidates only when one of them changed. OnPaint draws the columns only when
 * the element is visible and intersects the clip area. The seconds column may widen to fit its
 * unit label.
 */
namespace Galrotro.Gui.View.Status
{
    using System.Drawing;
    using System.Windows.Forms;

    using Galrotro.Gui.Interfaces.Common;
    using Galrotro.Gui.Interfaces.Model;
    using Galrotro.Gui.Interfaces.View;
    using Galrotro.Resources;
    using Galrotro.View.Shared;

    internal class TimeConnectedUIElement : UnitAndValueUIElement
    {
        public const int DefaultHeight = 38;
        public const int DefaultWidth = 38;

        /// <summary>
        /// A fixed height of 19 that does not follow the GUI scale factor, unlike the column size.
        /// </summary>
        private readonly int separationLineHeight;
        /// <summary>
        /// The column size is DefaultWidth by DefaultHeight scaled by the GUI scale factor and
        /// truncated to whole units.
        /// </summary>
        private readonly Size timeValuesLayoutRectangleSize;
        
        private int hours;
        private int minutes;
        private int seconds;
        /// <summary>
        /// Holds the hours unit text as StringLayout reported it after the last paint. It is null
        /// until the first paint, and SizeOfHoursString measures it.
        /// </summary>
        private string modifiedHoursString;

        internal SizeF SizeOfHoursString
        {
            get
            {
                return this.Graphics.MeasureString(this.modifiedHoursString, this.unitFont);
            }
        }

        internal override void Update(IMainConnection connection)
        {
            base.Update(connection);

            var update = false;

            var connectionTime = connection.ConnectionTime;
            var days = connectionTime.Days;
            // Days are folded into hours, so hours can exceed 23. Example: 1 day 3 hours gives 27.
            var newHours = (days * 24) + connectionTime.Hours;
            if (newHours != this.hours)
            {
                this.hours = newHours;
                update = true;
            }

            var newMinutes = connectionTime.Minutes;
            if (newMinutes != this.minutes)
            {
                this.minutes = newMinutes;
                update = true;
            }

            var newSeconds = connectionTime.Seconds;
            if (newSeconds != this.seconds)
            {
                this.seconds = newSeconds;
                update = true;
            }

            if (update)
            {
                this.Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (!VisibleResolved)
            {
                return;
            }

            if (!e.ClipRectangle.IntersectsWith(ClientRectangle))
            {
                return;
            }

            this.InternalPaint(e);
        }

        private void InternalPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            var g = e.Graphics;
            var layout = new StringLayout(e.Graphics);

            // Paint hours
            var left = Left + this.TextOffset.Width;
            var hoursRectangle = new Rectangle(left, Top, this.timeValuesLayoutRectangleSize.Width, this.timeValuesLayoutRectangleSize.Height);
            layout.DrawString(this.hours.ToString(), this.valueFont, ForeColor, hoursRectangle, ContentAlignment.TopCenter);
            layout.DrawString(Strings.ThroughputHours, this.unitFont, ForeColor, hoursRectangle, ContentAlignment.BottomCenter);
            // Stored for SizeOfHoursString, which has no access to the layout.
            this.modifiedHoursString = layout.ModifiedText;

            // Paint minutes
            left = hoursRectangle.Right;
            Rectangle minutesRectangle = new Rectangle(left, Top, hoursRectangle.Width, hoursRectangle.Height);
            // The line is drawn on the left edge of the minutes column, which is the right edge of
            // the hours column.
            DrawSeparationLine(g, left);
            layout.DrawString(this.minutes.ToString(), this.valueFont, ForeColor, minutesRectangle, ContentAlignment.TopCenter);
            layout.DrawString(Strings.ThroughputMins, this.unitFont, ForeColor, minutesRectangle, ContentAlignment.BottomCenter);

            // Paint seconds
            var strSeconds = Strings.ThroughputSecs;
            left = minutesRectangle.Right;
            var widthAvailable = Right - left;
            var widthSeconds = (int)g.MeasureString(strSeconds, this.unitFont).Width;
            var widthMinimum = minutesRectangle.Width;
            // The seconds width is at least the column width. Above that, it is the measured unit
            // width capped by the space left before the element's right edge. Example: column 38,
            // unit 50 and space 45 gives 45; column 38 and unit 20 gives 38 even if less space
            // remains.
            var widthFinal = widthSeconds < widthMinimum ? widthMinimum : widthSeconds < widthAvailable ? widthSeconds : widthAvailable;
            // The initializer's Width replaces the copied column width.
            var secondsRectangle = new Rectangle(left, Top, minutesRectangle.Width, minutesRectangle.Height) { Width = widthFinal };

            DrawSeparationLine(g, left);
            
            layout.DrawString(this.seconds.ToString(), this.valueFont, ForeColor, secondsRectangle, ContentAlignment.TopCenter);
            layout.DrawString(strSeconds, this.unitFont, ForeColor, secondsRectangle, ContentAlignment.BottomCenter);
        }

        private void DrawSeparationLine(Graphics g, float x)
        {
            using (var pen = new Pen(ForeColor))
            {
                g.DrawLine(pen, x, Top, x, Top + this.separationLineHeight);
            }
        }

        internal TimeConnectedUIElement(UIElement parentElement, IDisplayResolution displayResolutionProvider, IManagedToolTipLogicModel managedToolTip)
            : base(parentElement, managedToolTip, Images.Time_connected_active, Images.Time_connected_inactive)
        {
            this.separationLineHeight = 19;
            // Example: a scale of 1.5 by 1.25 gives 57 by 47, since 47.5 is truncated.
            this.timeValuesLayoutRectangleSize = new Size((int)(DefaultWidth * displayResolutionProvider.GuiScaleFactor.Width), (int)(DefaultHeight * displayResolutionProvider.GuiScaleFactor.Height));
            this.TooltipText = Strings.TooltipTimeConnectedSymbol;
        }
    }
}
