using System.Drawing;
using System.Windows.Forms;
using Galrotro.View.Shared;

namespace Galrotro.Windows.Gdi
{
    /// <summary>
    /// A text fits when each of its lines, unwrapped, is no wider than the rectangle.
    /// </summary>
    internal sealed class WidthFitTest : FitTestBase, IStringFitTest
    {
        public WidthFitTest(Graphics graphics, Font font, Rectangle rectangle)
            : base(graphics, font, rectangle)
        {
        }

        public bool CanFit(string s)
        {
            return TextRenderer.MeasureText(Graphics, s, Font).Width <= Rectangle.Width;
        }
    }
}
