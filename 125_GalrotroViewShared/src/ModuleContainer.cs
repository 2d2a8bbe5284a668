using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Galrotro.Resources;

namespace Galrotro.View.Shared
{
    /// <summary>
    /// The container for a module. It also paints a border around the outside of the module.
    /// </summary>
    public class ModuleContainer : Panel
    {
        public ModuleContainer()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Draws corner images first, then tiles the edge images between them, all inset by one
        /// pixel on the right and bottom.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);

            var g = e.Graphics;

            Image borderBottom = QuickstartImages.Module_boarder_bottom;
            Image borderRight = QuickstartImages.Module_boarder_right;

            Size borderTopLeftSize = QuickstartImages.Module_boarder_top_left.Size;
            Size borderTopRightSize = QuickstartImages.Module_boarder_top_right.Size;
            Size borderRightSize = borderRight.Size;
            Size borderBottomRightSize = QuickstartImages.Module_boarder_bottom_right.Size;
            Size borderBottomSize = borderBottom.Size;
            Size borderBottomLeftSize = QuickstartImages.Module_boarder_bottom_left.Size;

            //Work out the locations to draw the image so it fits around this container correctly...
            //-1 required as 0,0 is denoted by width,height -1 as well (i.e. if width = 200, full width = 199)
            int rightCornerX = Width - borderTopRightSize.Width - 1;
            // The left edge of the bottom-right corner,
            // worked out from Width.
            int bottomRightCornerX = Width - borderBottomRightSize.Width - 1;

            // Example: Height 220 and a 10 pixel high bottom-right corner give downY 209.
            int downY = Height - borderBottomRightSize.Height - 1;
            int upY = Height - borderBottomLeftSize.Height - 1;

            //Draw the corner images first...
            g.DrawImage(QuickstartImages.Module_boarder_top_left, 0, 0);
            g.DrawImage(QuickstartImages.Module_boarder_top_right, rightCornerX, 0);
            g.DrawImage(QuickstartImages.Module_boarder_bottom_right, bottomRightCornerX, downY);
            g.DrawImage(QuickstartImages.Module_boarder_bottom_left, 0, upY);

            //This area is length of container width minus both corners (no overlapping should occur)...
            int regionOneWidth = rightCornerX - borderTopLeftSize.Width;
            DrawBorderTopBottom(g, QuickstartImages.Module_boarder_top, borderTopLeftSize.Width, 0, regionOneWidth);

            //Right segment is the container height minus both top corner heights (just 1 corner height on right, bottom excluded)
            int regionTwoHeight = Height - borderTopRightSize.Height - borderBottomRightSize.Height - 1;

            DrawBorderLeftRight(g, borderRight, Width - borderRightSize.Width - 1, borderTopRightSize.Height, regionTwoHeight);

            //Bottom region is as region one, now..
            int regionThreeHeight = borderBottomSize.Height;
            int regionThreeWidth = bottomRightCornerX - borderBottomLeftSize.Width;
            DrawBorderTopBottom(g, borderBottom, borderBottomLeftSize.Width, Height - regionThreeHeight - 1, regionThreeWidth);

            //Left region "ending off"...
            int regionFourHeight = Height - borderTopLeftSize.Height - borderBottomLeftSize.Height - 1;
            DrawBorderLeftRight(g, QuickstartImages.Module_boarder_left, 0, borderTopLeftSize.Height, regionFourHeight);
        }

        /// <summary>
        /// Tiles the image left to right, clipping the last tile; the loop body always runs once,
        /// so a width of zero or less still draws a single tile.
        /// </summary>
        private void DrawBorderTopBottom(Graphics g, Image borderImage, int x, int y, int width)
        {
            int height = borderImage.Height;
            int fullSetSize = borderImage.Width;

            do
            {
                // Example: a 20 wide image over width 50 draws 20, 20, then 10.
                int dWidth = System.Math.Min(fullSetSize, width);
                g.DrawImage(borderImage, x, y, dWidth, height);
                width -= dWidth;
                x += dWidth;
            }
            while (width > 0);
        }

        /// <summary>
        /// Vertical version of DrawBorderTopBottom, with the same clipping and at least one tile
        /// drawn.
        /// </summary>
        private void DrawBorderLeftRight(Graphics g, Image borderImage, int x, int y, int height)
        {
            int fullSetSize = borderImage.Height;
            int width = borderImage.Width;

            do
            {
                int dHeight = System.Math.Min(fullSetSize, height);
                g.DrawImage(borderImage, x, y, width, dHeight);
                height -= dHeight;
                y += dHeight;
            }
            while (height > 0);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();

            this.BackColor = Color.White;

            this.Padding = new Padding(10, 12, 14, 19);
            this.Size = new Size(485, 220);

            this.ResumeLayout(false);
        }

        #endregion
    }
}
