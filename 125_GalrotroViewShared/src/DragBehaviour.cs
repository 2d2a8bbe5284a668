/*
 * Lets the user move a control by dragging it with the mouse. A press starts a drag and shows the
 * move cursor. Each mouse move during a drag shifts the control's Location by the Distance of the
 * current DragDropInformation. A release applies one last shift, ends the drag and restores the
 * cursor. Child controls can be wired to the same handlers, so pressing on them moves the attached
 * control, not the child.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace Galrotro.View.Shared
{
    public class DragBehaviour : ControlBehaviorBase
    {

        /// <summary>
        /// Non-null only between a mouse press and release; DoDrag and EndDrag do nothing while it
        /// is null.
        /// </summary>
        private DragDropInformation dragDropInformation;

        /// <summary>
        /// Kept as passed and enumerated again by DetachChildControls, so detaching unhooks
        /// whatever it yields at that time.
        /// </summary>
        private IEnumerable<Control> childControls;

        public override void Attach(Control c)
        {
            Control = c;
            Control.Disposed += ControlDisposed;

            c.MouseDown += BeginDrag;
            c.MouseUp += EndDrag;
            c.MouseMove += DoDrag;
        }

        public override void Detach()
        {
            // Children are unhooked before Control is cleared.
            DetachChildControls();

            Control.Disposed -= ControlDisposed;

            Control.MouseDown -= BeginDrag;
            Control.MouseUp -= EndDrag;
            Control.MouseMove -= DoDrag;

            Control = null;
        }

        public void AttachChildControls(IEnumerable<Control> controls)
        {
            childControls = controls;

            foreach (var childControl in childControls)
            {
                childControl.MouseDown += BeginDrag;
                childControl.MouseUp += EndDrag;
                childControl.MouseMove += DoDrag;
            }
        }

        protected virtual void BeginDrag(object sender, MouseEventArgs e)
        {
            dragDropInformation = new DragDropInformation();
            // Any mouse button starts a drag; the button in e is not checked.
            Control.Cursor = Cursors.SizeAll;
        }

        protected virtual void DoDrag(object sender, MouseEventArgs e)
        {
            if (dragDropInformation == null)
            {
                return;
            }

            if (Control.IsDisposed)
            {
                return;
            }

            var location = System.Drawing.Point.Subtract(Control.Location, dragDropInformation.Distance);
            // Skips the assignment when the shift leaves the position unchanged.
            if (Control.Location == location)
            {
                return;
            }

            Control.Location = location;
        }

        protected virtual void EndDrag(object sender, MouseEventArgs e)
        {   
            if (dragDropInformation == null)
            {
                return;
            }

            if (Control.IsDisposed)
            {
                return;
            }

            Control.Location = System.Drawing.Point.Subtract(Control.Location, dragDropInformation.Distance);
            dragDropInformation = null;
            Control.Cursor = Cursors.Default;
        }

        private void DetachChildControls()
        {
            if (childControls == null)
            {
                return;
            }

            foreach (var childControl in childControls)
            {
                childControl.MouseDown -= BeginDrag;
                childControl.MouseUp -= EndDrag;
                childControl.MouseMove -= DoDrag;
            }
        }
    }
}
