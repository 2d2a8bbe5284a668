/*
 * Adapts a WinForms menu item to IToolAdapter, mapping SetVisible to its Visible property and
 * SetCaption to its Text, so menu entries can be driven like other tool adapters.
 */
using System.Windows.Forms;

using Galrotro.Gui.Interfaces.View;

namespace Galrotro.View.Shared
{
    public class ToolStripMenuItemToolAdapter : IToolAdapter
    {
        private readonly ToolStripMenuItem menuItem;

        public ToolStripMenuItemToolAdapter(ToolStripMenuItem menuItem)
        {
            this.menuItem = menuItem;
        }

        public void SetVisible(bool visible)
        {
            menuItem.Visible = visible;
        }

        public void SetCaption(string caption)
        {
            menuItem.Text = caption;
        }
    }
}
