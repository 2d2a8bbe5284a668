/*
 * Builds a closed GraphicsPath tracing a rectangle with all four corners rounded to the given
 * radius. It alternates a quarter arc and a straight edge, going clockwise in screen coordinates
 * from the left end of the top-left corner.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Galrotro.View.Shared
{
    public class RoundedRectangleFactory
    {
        public GraphicsPath CreateRoundedRectangle(Rectangle rectangle, int radius)
        {
            GraphicsPath outline = new GraphicsPath();
            var left = rectangle.Left;
            var top = rectangle.Top;
            var width = rectangle.Width;
            var height = rectangle.Height;
            // Each arc's bounding square is the corner circle's diameter. For example, radius 5
            // gives d = 10, so each arc fits in a 10x10 square in its corner.
            var d = radius << 1;

            // top edge
            outline.AddArc(left, top, d, d, 180, 90);
            // Edges run between arc endpoints, so each straight side is shorter by the radius at
            // both ends.
            outline.AddLine(left + radius, top, left + width - radius, top);

            // right edge
            outline.AddArc(left + width - d, top, d, d, 270, 90);
            outline.AddLine(left + width, top + radius, left + width, top + height - radius);

            // bottom edge
            outline.AddArc(left + width - d, top + height - d, d, d, 0, 90);
            outline.AddLine(left + width - radius, top + height, left + radius, top + height);

            // left edge
            outline.AddArc(left, top + height - d, d, d, 90, 90);
            outline.AddLine(left, top + height - radius, left, top + radius);

            // Joins the end of the left edge back to the start of the first arc.
            outline.CloseFigure();
            return outline;
        }
    }
}
