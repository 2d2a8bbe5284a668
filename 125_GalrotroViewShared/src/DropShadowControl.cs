/*
 * Control that paints a drop shadow along its right and bottom edges from tiled and corner images,
 * then optionally fills the remaining area with FillColor. ShadowSize and ShadowMargin set the
 * geometry, and each setter repaints only when the value actually changes.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Galrotro.View.Shared
{
    public class DropShadowControl : OptimizedUserControl
    {
        private int shadowSize = 5;
        private int shadowMargin = 2;

        /// <summary>
        /// Static, so every instance draws the same images.
        /// </summary>
        private static Image shadowDownRight = Galrotro.Resources.Images.ShadowDownRight;
        private static Image shadowDownLeft = Galrotro.Resources.Images.ShadowDownLeft;
        private static Image shadowDown = Galrotro.Resources.Images.ShadowDown;
        private static Image shadowRight = Galrotro.Resources.Images.ShadowRight;
        private static Image shadowTopRight = Galrotro.Resources.Images.ShadowTopRight;

        private Color fillColor;

        public Color FillColor
        {
            get { return fillColor; }
            set
            {
                if (fillColor == value)
                    return;

                fillColor = value;
                Invalidate();
            }
        }

        public int ShadowSize
        {
            get { return shadowSize; }
            set
            {
                if (shadowSize == value)
                    return;

                shadowSize = value;
                Invalidate();
            }
        }
        
        public int ShadowMargin
        {
            get { return shadowMargin; }
            set
            {
                if (shadowMargin == value)
                    return;

                shadowMargin = value;
                Invalidate();
            }
        }

        /// <summary>
        /// E.g. a 100x50 control with the default size 5 and margin 2 leaves 93x43.
        /// </summary>
        public Size InnerSize
        {
            get { return new Size(Width - (shadowSize + shadowMargin), Height - (shadowSize + shadowMargin)); }
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
            PaintShadow(e.Graphics);
        }

        private void PaintShadow(Graphics g)
        {
            // w holds the height and h the width, and every rectangle below uses them that way.
            int w = Height;
            int h = Width;

            TextureBrush brush1 = new TextureBrush(shadowRight, WrapMode.Tile);
            TextureBrush brush2 = new TextureBrush(shadowDown, WrapMode.Tile);
            // Translating each brush starts its tiles at the strip's own edge instead of at the
            // control origin.
            brush2.TranslateTransform(0, w - shadowSize);
            brush1.TranslateTransform(h - shadowSize, 0);

            // For the 100x50 example: bottom strip (7,45,88,5), right strip (95,7,5,38), and
            // corners at (95,2), (95,45) and (2,45); the strips end where the corner images begin.
            Rectangle x = new Rectangle(shadowSize + shadowMargin, w - shadowSize, h - (shadowSize * 2 + shadowMargin), shadowSize);
            Rectangle y = new Rectangle(h - shadowSize, shadowSize + shadowMargin, shadowSize, w - (shadowSize * 2 + shadowMargin));
            g.FillRectangle(brush2, x);
            g.FillRectangle(brush1, y);
            g.DrawImage(shadowTopRight, new Rectangle(h - shadowSize, shadowMargin, shadowSize, shadowSize));
            g.DrawImage(shadowDownRight, new Rectangle(h - shadowSize, w - shadowSize, shadowSize, shadowSize));
            g.DrawImage(shadowDownLeft, new Rectangle(shadowMargin, w - shadowSize, shadowSize, shadowSize));


            // Color.Empty means no fill; the fill covers only InnerSize, so it stays clear of the
            // shadow strips.
            if (fillColor != Color.Empty)
            {
                Rectangle innerRectangle = new Rectangle(new Point(0, 0), InnerSize);
                using (SolidBrush brush = new SolidBrush(fillColor))
                {
                    g.FillRectangle(brush, innerRectangle);    
                }
            }

            brush2.Dispose();
            brush1.Dispose();
        }
    }
}
