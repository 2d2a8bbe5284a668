/*
 * Holds the graphics, font and target rectangle that derived fit tests measure strings against.
 */
using System.Drawing;

namespace Galrotro.View.Shared
{
    internal class FitTestBase
    {
        protected Graphics Graphics;
        protected Font Font;
        protected Rectangle Rectangle;

        public FitTestBase(Graphics graphics, Font font, Rectangle rectangle)
        {
            Graphics = graphics;
            Font = font;
            Rectangle = rectangle;
        }
    }
}
