using System.Drawing;
using System.Windows.Forms;

namespace Galrotro.View.Shared
{
    internal class HeightAndWidthFitTest : FitTestBase, IStringFitTest
    {
        public HeightAndWidthFitTest(Graphics graphics, Font font, Rectangle rectangle)
            : base(graphics, font, rectangle)
        {
        }
        #region IStringFitTest Members

        /// <summary>
        /// Word-wrapped text fits when its height within the box width does not exceed the box
        /// height and its measured width does not exceed the box width.
        /// </summary>
        public virtual bool CanFit( string s )
        {
            var textSize = TextRenderer.MeasureText( Graphics, s, Font, Rectangle.Size, TextFormatFlags.WordBreak );
            return textSize.Height <= Rectangle.Height && textSize.Width <= Rectangle.Width;
        }

        #endregion
    }
}
