/*
 * Fit test that adds a line-count cap to the width and height check of its base.
 */
using System.Drawing;

namespace Galrotro.View.Shared
{
    internal sealed class LimitLinesFitTest : HeightAndWidthFitTest, ILineLimit
    {
        /// <summary>
        /// Starts at 0, so set it before calling CanFit.
        /// </summary>
        public int LineLimit { get; set; }

        public LimitLinesFitTest( Graphics graphics, Font font, Rectangle rectangle) : base (graphics, font, rectangle )
        {
        }

        public override bool CanFit( string s )
        {
            if (!base.CanFit(s))
            {
                return false;
            }
            using ( StringFormat format = new StringFormat( StringFormatFlags.NoClip ) )
            {
                int charactersFitted;
                int linesFitted;
                Graphics.MeasureString( s, Font, Rectangle.Size, format, out charactersFitted, out linesFitted );
                // E.g. with LineLimit 2, text that wraps to three lines fails even when its height
                // fits.
                return linesFitted <= LineLimit;
            }
        }
    }
}
