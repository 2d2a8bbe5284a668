/*
 * Paints the base control, then draws Text centred in TextLayoutRectangle, which subclasses
 * override to move or resize the text area.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Galrotro.View.Shared
{
    public class OptimizedTextControl : OptimizedUserControl
    {
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // draw text label
            if (!string.IsNullOrEmpty(this.Text))
            {
                var stringLayout = new StringLayout(e.Graphics);
                stringLayout.DrawString(this.Text, this.Font, this.ForeColor, this.TextLayoutRectangle, ContentAlignment.MiddleCenter);
            }
        }

        protected virtual Rectangle TextLayoutRectangle
        {
            // The default text area is the whole client area.
            get
            {
                // by default, vertically align in the center of the control
                return this.ClientRectangle;
            }
        }
    }
}
