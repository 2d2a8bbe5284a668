/*
 * Stops right-click menus on a control by swapping in empty ones, and puts the saved menus back on
 * Detach.
 */
using System.Windows.Forms;

namespace Galrotro.View.Shared
{
    public sealed class NoContextMenuBehavior : ControlBehaviorBase
    {
        private ContextMenu savedContextMenu;
        private ContextMenuStrip savedContextMenuStrip;

        public override void Attach(Control c)
        {
            this.Control = c;
            // A second Attach before Detach would save the empty menus in place of the originals.
            this.savedContextMenu = c.ContextMenu;
            this.savedContextMenuStrip = c.ContextMenuStrip;

            c.ContextMenu = new ContextMenu();
            c.ContextMenuStrip = new ContextMenuStrip();
        }

        public override void Detach()
        {
            this.Control.ContextMenu = this.savedContextMenu;
            this.Control.ContextMenuStrip = this.savedContextMenuStrip;
        }
    }
}
