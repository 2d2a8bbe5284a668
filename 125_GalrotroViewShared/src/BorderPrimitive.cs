using System.Drawing;
using System.Drawing.Drawing2D;

namespace Galrotro.View.Shared
{
	public sealed class BorderPrimitive
	{
        /// <summary>
        /// Upper bound for Radius. The setter stores any larger value as this one, so 12 becomes 9.
        /// </summary>
        private const int MAX_RADIUS = 9;

        /// <summary>
        /// Specify if the border has round edges and which ones
        /// </summary>
		public RoundEdgeLocation RoundEdges {get; set;}

        /// <summary>
        /// Border color
        /// </summary>
		public Color BorderColor {get;set;}

        /// <summary>
        /// Radius of the round border area
        /// </summary>

        int radius = 6;
		public int Radius
		{
			get { return radius; }
			// Only the upper end is clamped. Smaller values are stored as given.
			set { if (value > MAX_RADIUS) radius = MAX_RADIUS; else radius = value; }
		}


        /// <summary>
        /// Constructor initialising the primitive colour to a base border colour and the 
        /// round edges of the primitive
        /// </summary>
        public BorderPrimitive()
        {
			// base border color...
            BorderColor    = Color.FromArgb(52, 52, 52);
            RoundEdges     = RoundEdgeLocation.All;
		}

        /// <summary>
        /// path for border
        /// </summary>
        /// <param name="rcBorder">rectangle dimension</param>
        /// <returns>graphic path</returns>
        public GraphicsPath CreateBorderPath(Rectangle rcBorder)
        {
            return CreateBorderPath(rcBorder, this.RoundEdges);
        }

        /// <summary>
        /// CreateBorderPath
        /// </summary>
        /// <param name="rcBorder">rect</param>
        /// <param name="roundEdges">edges</param>
        /// <returns>path</returns>
        public GraphicsPath CreateBorderPath(Rectangle rcBorder, RoundEdgeLocation roundEdges)
        {
            // A corner gets the radius only when its flag is set in roundEdges. An unset corner
            // gets 0, which collapses its curve to a point and leaves a square corner.
            GraphicsPath temp = RoundRectangle((RectangleF)rcBorder,
                                                (roundEdges & RoundEdgeLocation.TopLeft    ) == 0 ? 0 : radius,
                                                (roundEdges & RoundEdgeLocation.TopRight   ) == 0 ? 0 : radius,
                                                (roundEdges & RoundEdgeLocation.BottomRight) == 0 ? 0 : radius,
                                                (roundEdges & RoundEdgeLocation.BottomLeft ) == 0 ? 0 : radius);

            return temp;
        }

        /// <summary>
        /// Render the border rectangle
        /// </summary>
        /// <param name="borderRectangle">the border rectangle to draw</param>
        /// <param name="g">graphic object</param>
		public void Render(Rectangle borderRectangle, Graphics g)
        {
		    GraphicsPath borderPath = CreateBorderPath(borderRectangle);

            using(Pen p = new Pen(BorderColor))
            {
                g.DrawPath(p, borderPath);
            }
        }

        /// <summary>
        /// path for round rect
        /// </summary>
        /// <param name="r">rectangle</param>
        /// <param name="r1">top left</param>
        /// <param name="r2">top right</param>
        /// <param name="r3">buttom right</param>
        /// <param name="r4">buttom left</param>
        /// <returns>graphics path</returns>
        public GraphicsPath RoundRectangle(RectangleF r, float r1, float r2, float r3, float r4)
        {
            float x = r.X;
            float y = r.Y;
            float w = r.Width;
            float h = r.Height;

            GraphicsPath path = new GraphicsPath();

            // The outline runs clockwise from the top-left corner. Each corner is a Bezier whose
            // control points sit on the true rectangle corner, and the corner's value is how far
            // from that corner the curve starts and ends.
            path.AddBezier(x, y + r1, x, y, x + r1, y, x + r1, y);
            path.AddLine(x + r1, y, x + w - r2, y);

            path.AddBezier(x + w - r2, y, x + w, y, x + w, y + r2, x + w, y + r2);
            path.AddLine(x + w, y + r2, x + w, y + h - r3);

            path.AddBezier(x + w, y + h - r3, x + w, y + h, x + w - r3, y + h, x + w - r3, y + h);
            path.AddLine(x + w - r3, y + h, x + r4, y + h);

            path.AddBezier(x + r4, y + h, x, y + h, x, y + h - r4, x, y + h - r4);
            // The left edge ends where the first curve began, at (x, y + r1), so the outline
            // returns to its starting point.
            path.AddLine(x, y + h - r4, x, y + r1);

            return path;
        }
    }
}
