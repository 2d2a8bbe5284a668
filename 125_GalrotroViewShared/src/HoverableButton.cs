/*
 * Text-only button control that raises LeftMouseButtonClick on a left click or the Return key and
 * paints its Text centered in the client area.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Galrotro.Resources;

namespace Galrotro.View.Shared
{
    public class HoverableButton : UserControl
    {
        #region Constructor

        public HoverableButton()
        {
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        public override Size GetPreferredSize(Size proposedSize)
        {
            // Ignores proposedSize and adds 10 px of width to the measured text size, e.g. 60x15
            // text gives 70x15.
            Size result;
            using (Graphics g = CreateGraphics())
            {
                var textSize = TextRenderer.MeasureText(g, Text, Font);
                result = new Size(textSize.Width+10, textSize.Height);
            }

            return result;
        }

        #region Overridden methods

        protected override void OnMouseClick(MouseEventArgs e)
        {

            // Base is not called, so only LeftMouseButtonClick reports the click; other mouse
            // buttons do nothing.
            if (e.Button == MouseButtons.Left)
            {
                InvokeLeftMouseButtonClick();
            }
        }

        protected virtual void InvokeLeftMouseButtonClick()
        {
            Action handler = LeftMouseButtonClick;

            if (handler != null)
            {
                handler();
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyData == Keys.Return)
            {
                InvokeLeftMouseButtonClick();
                // Marked handled before base runs, so KeyDown subscribers see Return as already
                // handled.
                e.Handled = true;
            }
            base.OnKeyDown(e);
        }

        protected virtual void DrawText(Graphics g)
        {
            StringLayout layout =  new StringLayout(g);
            layout.DrawString(Text, Font, ForeColor, ClientRectangle, ContentAlignment.MiddleCenter, false);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            DrawText(e.Graphics);
        }
        #endregion

        #region Events
        
        public event Action LeftMouseButtonClick;

        #endregion
    }
}
