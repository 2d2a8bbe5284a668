using System;
using System.Windows.Forms;

namespace Galrotro.View.Shared
{
    /// <summary>
    /// Control behavior base
    /// </summary>
    public abstract class ControlBehaviorBase
    {
        /// <summary>
        /// control
        /// </summary>
        public Control Control { get; protected set; }

        /// <summary>
        /// attach
        /// </summary>
        /// <param name="control">control</param>
        public abstract void Attach(Control control);

        /// <summary>
        /// detach
        /// </summary>
        public abstract void Detach();

        /// <summary>
        /// gets is it attached or not
        /// </summary>
        protected bool IsAttached
        {
            get
            {
                // Depends only on Control being non-null. Subclasses set it in Attach and clear it
                // in Detach.
                return (this.Control != null);
            }
        }

        /// <summary>
        /// invalidation
        /// </summary>
        protected virtual void Invalidate()
        {
            if (!IsAttached)
                return;

            // A disposed control can still be referenced until Detach runs. In that state the call
            // is skipped.
            if (Control.IsDisposed)
            {
                return;
            }

            Control.Invalidate();
        }

        /// <summary>
        /// control disposed
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">params</param>
        protected void ControlDisposed(object sender, EventArgs e)
        {
            // Has the EventHandler signature so it can be subscribed to Control.Disposed, which
            // detaches the behavior when its control is disposed.
            this.Detach();
        }
    }
}
