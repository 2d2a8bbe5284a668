/*
 * A double-buffered user control that paints everything itself. It reports a left mouse click, or
 * Return pressed while the control has focus, as a single LeftMouseButtonClick event through the
 * overridable InvokeLeftMouseButtonClick.
 */
using System;
using System.Windows.Forms;

namespace Galrotro.View.Shared
{
    public class OptimizedUserControl : UserControl
    {
        protected OptimizedUserControl()
        {
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw |
                          ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
        }

        public event EventHandler LeftMouseButtonClick;

        protected override void OnMouseClick(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                InvokeLeftMouseButtonClick(EventArgs.Empty);
            }
            base.OnMouseClick(e);
        }

        /// <summary>
        /// Overrides can suppress the event by not calling this base method, as ListItem does while
        /// a UIElement holds the mouse.
        /// </summary>
        protected virtual void InvokeLeftMouseButtonClick(EventArgs e)
        {
            if (LeftMouseButtonClick != null)
            {
                LeftMouseButtonClick(this, e);
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            if (!Focused)
            {
                return;
            }

            if (e.KeyCode == Keys.Return)
            {
                InvokeLeftMouseButtonClick(EventArgs.Empty);
            }
        }
    }
}
