/*
 * Shows a connection's elapsed time in three columns (total hours, minutes and seconds), each with
 * the value at the top and a unit label at the bottom, separated by vertical lines. Update copies
 * the time parts into fields and invalidates only when one of them changed. Painting then draws
 * from those fields. The hours and minutes columns use a fixed box scaled by the GUI scale factor.
 * The seconds column is sized from its unit text and the width left over. The hours unit text as
 * laid out is kept for SizeOfHoursString.
 */
using System.Drawing;
using System.Windows.Forms;
using Galrotro.Contracts.Model;
using Galrotro.Contracts.View;
using Galrotro.Resources;
using Galrotro.View.Shared;

namespace Galrotro.View.Status
{
    internal class TimeConnectedUIElement : UnitAndValueUIElement
    {
        /// <summary>
        /// The new modifier hides the base constants. Code that reads them through the base type
        /// still gets the base values.
        /// </summary>
        public new const int DefaultHeight = 38;
        public new const int DefaultWidth = 38;
        private readonly int separationLineHeight;
        /// <summary>
        /// The box is 38 by 38 scaled per axis. For example, a scale of 1.5 gives 57 by 57.
        /// </summary>
        private readonly Size timeValuesLayoutRectangleSize;

        private int hours;
        private int minutes;
        private int seconds;
        private string modifiedHoursString;

        public SizeF SizeOfHoursString
        {
            // This measures the hours unit text recorded during the latest paint.
            get { return Graphics.MeasureString(modifiedHoursString, unitFont); }
        }

        public TimeConnectedUIElement(UIElement parentElement, IDisplayResolution displayResolutionProvider)
            : base(parentElement, Images.Time_connected_active, Images.Time_connected_inactive)
        {
            separationLineHeight = 19;
            timeValuesLayoutRectangleSize =
                new Size((int)(38 * displayResolutionProvider.GuiScaleFactor.Width),
                         (int)(38 * displayResolutionProvider.GuiScaleFactor.Height));

            TooltipText = Strings.TooltipTimeConnectedSymbol;
        }

        public override void Update(IMainConnection connection)
        {
            base.Update(connection);

            bool initiateInvalidation = false;

            int value;
            // Days are folded into hours, so 1 day and 2 hours shows 26 rather than wrapping at
            // 24.
            int connectionTotalHours = connection.ConnectionTime.Days * 24 + connection.ConnectionTime.Hours;

            if (connectionTotalHours != hours)
            {
                hours = connectionTotalHours;
                initiateInvalidation = true;
            }

            value = connection.ConnectionTime.Minutes;

            if (value != minutes)
            {
                minutes = value;
                initiateInvalidation = true;
            }

            value = connection.ConnectionTime.Seconds;

            if (value != seconds)
            {
                seconds = value;
                initiateInvalidation = true;
            }

            // A single Invalidate covers any combination of changed fields, and no change means no
            // repaint.
            if (initiateInvalidation)
            {
                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (!VisibleResolved)
            {
                return;
            }

            // Painting is skipped when the clip region does not touch this element.
            if (!e.ClipRectangle.IntersectsWith(ClientRectangle))
            {
                return;
            }

            InternalPaint(e);
        }

        private void InternalPaint(PaintEventArgs e)
        {
// ReSharper disable InconsistentNaming
            const ContentAlignment value_alignment = ContentAlignment.TopCenter;
            const ContentAlignment unit_alignment = ContentAlignment.BottomCenter;
// ReSharper restore InconsistentNaming

            base.OnPaint(e);

            Graphics graphics = e.Graphics;
            var layout = new StringLayout(e.Graphics);
            int left = Left + TextOffset.Width;

            var rect = new Rectangle(left, Top,
                                     timeValuesLayoutRectangleSize.Width,
                                     timeValuesLayoutRectangleSize.Height);

            layout.DrawString(hours.ToString(), valueFont, ForeColor, rect,
                              value_alignment);
            layout.DrawString(Strings.ThroughputHours, unitFont, ForeColor, rect,
                              unit_alignment);

            // ModifiedText is read right after the hours unit is drawn, so it holds that string's
            // layout result.
            modifiedHoursString = layout.ModifiedText;

            // Each column starts at the previous box's right edge, and the separator line is drawn
            // on that edge.
            left = rect.Right;
            rect.Location = new Point(left, Top);

            DrawSeparationLine(graphics, left);

            layout.DrawString(minutes.ToString(), valueFont, ForeColor, rect,
                              value_alignment);
            layout.DrawString(Strings.ThroughputMins, unitFont, ForeColor, rect,
                              unit_alignment);

            string str = Strings.ThroughputSecs;
            left = rect.Right;

            int remainingWidth = Right - left;

            int secsStringWidth = (int) graphics.MeasureString(str, unitFont).Width;
            int lastTwoChars = rect.Width;

            // The seconds box is at least the standard column width, widens to fit the unit text,
            // and is capped at the space left. With a column of 38: text 30 gives 38, text 50 with
            // 60 left gives 50, and text 50 with 45 left gives 45.
            int width = secsStringWidth < lastTwoChars ? lastTwoChars : secsStringWidth < remainingWidth ? secsStringWidth : remainingWidth;

            rect.Location = new Point(left, Top);
            rect.Width = width;

            DrawSeparationLine(graphics, left);

            layout.DrawString(seconds.ToString(), valueFont, ForeColor, rect,
                              value_alignment);
            layout.DrawString(str, unitFont, ForeColor, rect,
                              unit_alignment);
        }

        private void DrawSeparationLine(Graphics g, float x)
        {
            using (var pen = new Pen(ForeColor))
            {
                // The separator runs from Top down a fixed 19 px and is not scaled like the
                // columns.
                g.DrawLine(pen, x, Top, x, Top + separationLineHeight);
            }
        }
    }
}
