/*
 * Draws a single vertical line on the left edge in the dark border colour, from three pixels below
 * the top to six pixels above the bottom.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Galrotro.View.Shared
{
	public class QuickStartChromeDivider : UserControl
	{
		// Methods
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			using (Pen pen = new Pen(Appearance.BorderColorDark))
			{
				e.Graphics.DrawLine(pen, 0, 3, 0, this.Height - 6);
			}
		}
	}
}
