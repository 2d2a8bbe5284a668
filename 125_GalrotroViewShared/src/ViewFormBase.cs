using System;
using System.Drawing;
using System.Windows.Forms;
using Galrotro.Contracts.Common;

namespace Galrotro.View.Shared
{
    /// <summary>
    /// View form base abstract class.
    /// </summary>
    public abstract class ViewFormBase : PrimaryFormBase
    {
        private DragDropInformation dragDropInformation;

        /// <summary>
        /// Occurs when form is minimized via keyboard.
        /// </summary>
        public event EventHandler MinimizeView;
        /// <summary>
        /// Occurs when the form is closed via keyboard.
        /// </summary>
        public event EventHandler CloseView;

        /// <summary>
        /// Gets the control box with the minimize, close and help buttons.
        /// </summary>
        public ControlBox UserControlBox { get; private set; }

        /// <summary>
        /// Initializes a new instance of the<see cref="ViewFormBase"/> class.
        /// </summary>
        protected ViewFormBase()
        {
            this.InitializeForm();
        }

        /// <summary>
        /// Overriden since we are handling the drag and drop ourselves.
        /// This is done to enable the use of dragging with the space key.
        /// </summary>
        /// <param name="e">Event argument.</param>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            this.BeginDrag();
        }

        /// <summary>
        /// Overriden since we are handling the drag and drop ourselves.
        /// This is done to enable the use of dragging with the space key.
        /// </summary>
        /// <param name="e">Event argument.</param>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            this.EndDrag();
        }

        /// <summary>
        /// Overriden since we are handling the drag and drop ourselves.
        /// This is done to enable the use of dragging with the space key.
        /// </summary>
        /// <param name="e">Event argument.</param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            this.DoDrag();
        }

        /// <summary>
        /// Called when a begin drag operation should occure.
        /// </summary>
        protected virtual void BeginDrag()
        {
            // A fresh DragDropInformation marks a drag as active; DoDrag and EndDrag do nothing
            // while it is null.
            this.dragDropInformation = new DragDropInformation();
            this.Cursor = Cursors.SizeAll;
        }

        /// <summary>
        /// Called when a drag operation should occur.
        /// </summary>
        protected virtual void DoDrag()
        {
            if (this.dragDropInformation == null)
            {
                return;
            }

            // The form moves by the distance the DragDropInformation reports on each mouse move;
            // equal locations are skipped so an unchanged position never reassigns Location.
            var newLocation = Point.Subtract(this.Location, this.dragDropInformation.Distance);

            if (this.Location == newLocation)
            {
                return;
            }

            this.Location = newLocation;
        }

        /// <summary>
        /// Called when the end drag operation should occur.
        /// </summary>
        protected virtual void EndDrag()
        {
            if (this.dragDropInformation == null)
            {
                return;
            }

            // The final offset is applied before clearing the drag state, so the release position
            // is not lost; a mouse up without a prior mouse down returns early.
            this.Location = Point.Subtract(this.Location, this.dragDropInformation.Distance);
            this.dragDropInformation = null;
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Called when the minimize button is clicked.
        /// </summary>
        protected virtual void OnMinimizeView()
        {
            // The window is minimised before subscribers are told, so handlers see the minimised
            // state.
            this.WindowState = FormWindowState.Minimized;

            if (this.MinimizeView != null)
            {
                this.MinimizeView(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Called when the close dropdown item is clicked.
        /// </summary>
        protected virtual void OnCloseView()
        {
            // Closing itself is left to subscribers; with none attached the form stays open.
            if (this.CloseView != null)
            {
                this.CloseView(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The standard windows method to receive system messages.
        /// </summary>
        /// <param name="m">A message received from the system.</param>
        protected override void WndProc(ref Message m)
        {
            const int Maximize = 0xF030;
            const int Close = 0xF060;
            const int Restore = 0xF120;
            const int WM_SYSCOMMAND = 0x0112;

            if (m.Msg == WM_SYSCOMMAND)
            {
                // Replace maximize attempts by a restore.
                if (m.WParam == (IntPtr)Maximize)
                {
                    // Maximize is rewritten to Restore first, so the border check below also
                    // applies to maximize attempts.
                    m.WParam = (IntPtr)Restore;
                }

                // Intercept all default close attempts and replace by a close view call.
                if (m.WParam == (IntPtr)Close)
                {
                    // Zeroing the command stops the default handler from closing the window,
                    // leaving closing to CloseView subscribers.
                    m.WParam = IntPtr.Zero;
                    this.OnCloseView();
                }

                // Make sure no border is shown when the form is restored.
                if (m.WParam == (IntPtr)Restore && this.FormBorderStyle != FormBorderStyle.None)
                {
                    this.FormBorderStyle = FormBorderStyle.None;
                }
            }

            // Every message, including rewritten system commands, still reaches the default
            // handler.
            base.WndProc(ref m);
        }

        private void InitializeForm()
        {
            // Layout is suspended while the control box is created and added, and resumed once at
            // the end.
            this.SuspendLayout();

            this.UserControlBox = new ControlBox();
            this.UserControlBox.Minimize += delegate
            {
                this.OnMinimizeView();
            };

            this.UserControlBox.Close += delegate
            {
                this.OnCloseView();
            };

            this.UserControlBox.Help += delegate
            {
                // A non-cancelled argument is passed so the help request is raised as the standard
                // help button event.
                this.OnHelpButtonClicked(new System.ComponentModel.CancelEventArgs(false));
            };


            this.FormBorderStyle = FormBorderStyle.None;
            this.Controls.Add(this.UserControlBox);

            this.ResumeLayout();
        }
    }
}
