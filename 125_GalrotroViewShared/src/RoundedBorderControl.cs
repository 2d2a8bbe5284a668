/*
 * Draws an anti-aliased rounded border around the client area, inset by DisplayMargin and shaped
 * by Radius, on top of whatever the base and derived classes paint. DrawingRectangle is the shared
 * geometry: both the border and ListItem's background fill use it. The path comes from
 * RoundedRectangleFactory with the current radius, and each appearance setter stores its value and
 * repaints at once.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

namespace Galrotro.View.Shared
{
    public class RoundedBorderControl : OptimizedUserControl
    {
        /// <summary>
        /// Field defaults; ListItem sets the radius to 10 during its setup.
        /// </summary>
        private int radius = 4;
        private Color borderColor = Appearance.BorderColorDark;
        private int displayMargin = 1;

        protected RoundedBorderControl()
        {
            BackColor = Appearance.ControlBackColor;
        }

        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.Repaint)]
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Appearance")]
        public int Radius
        {
            get { return radius; }
            set { OnRadiusChanged(value); }
        }

        [System.ComponentModel.Category("Appearance")]
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.Repaint)]
        public Color BorderColor
        {
            get { return borderColor; }
            set { OnBorderColorChanged(value); }
        }

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Appearance")]
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.Repaint)]
        public int DisplayMargin
        {
            get { return displayMargin; }
            set { OnDisplayMarginChanged(value); }
        }
        [System.ComponentModel.Browsable(false)]
        protected Rectangle DrawingRectangle 
        {
            get 
            {
                // Derived classes can override RawDrawingRectangle to change the starting area.
                Rectangle rect = RawDrawingRectangle;

                // remove display margin from size (on both sides in each dimension)
                int doubleMargin = displayMargin * 2;
                // X and Y are set to the margin rather than added to the raw origin. Example: a
                // 100×30 client area with margin 1 gives (1, 1, 98, 28).
                rect.X = displayMargin;
                rect.Y = displayMargin;
                // A dimension smaller than twice the margin keeps its full size instead of going
                // negative: a width of 1 with margin 1 stays 1.
                if (rect.Width >= doubleMargin)
                {
                    rect.Width -= doubleMargin;
                }
                if (rect.Height >= doubleMargin)
                {
                    rect.Height -= doubleMargin;
                }

                return rect;
            }
        }

        protected virtual Rectangle RawDrawingRectangle 
        {
            get
            {
                return ClientRectangle;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Base painting, including the background fill, runs first, so the border ends up on
            // top.
            base.OnPaint(e);

            SuspendLayout();

            // enable smooth edges
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

            // perfom drawing operations
            DrawRoundedRectangle(e.Graphics);

            ResumeLayout();
        }

        private void DrawRoundedRectangle(Graphics g)
        {
            using (Pen pen = new Pen(borderColor))
            {
                // A new path is built on every paint and disposed after drawing.
                GraphicsPath path = CreateRoundedRectangle(DrawingRectangle);

                g.DrawPath(pen, path);

                path.Dispose();
            }
        }

        protected GraphicsPath CreateRoundedRectangle(Rectangle rectangle)
        {
            RoundedRectangleFactory factory = new RoundedRectangleFactory();
            return factory.CreateRoundedRectangle(rectangle, radius);
        }
        
        /// <summary>
        /// The value is not range-checked; it goes unchanged to the factory at the next paint.
        /// </summary>
        private void OnRadiusChanged(int r)
        {
            radius = r;

            // redraw
            Refresh();
        }

        private void OnBorderColorChanged(Color c)
        {
            borderColor = c;

            // redraw
            Refresh();
        }

        private void OnDisplayMarginChanged(int margin)
        {
            displayMargin = margin;

            // redraw
            Refresh();
        }

    }
}
