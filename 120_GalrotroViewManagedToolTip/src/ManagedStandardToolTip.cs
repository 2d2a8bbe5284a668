/*
 * Implements IManagedToolTip on one standard WinForms ToolTip component per instance, which is
 * shared by every control passed in.
 */
using System.Windows.Forms;
using Galrotro.Contracts.View;

namespace Galrotro.View.ManagedToolTip
{
    public class ManagedStandardToolTip : IManagedToolTip
    {
        private readonly ToolTip toolTip;

        public ManagedStandardToolTip()
        {
            toolTip = new ToolTip();
        }

        #region IManagedToolTip Members

        public bool Active
        {
            get
            {
                return toolTip.Active;
            }
            set
            {
                toolTip.Active = value;
            }
        }

        public void SetToolTip(Control control, string caption)
        {
            toolTip.SetToolTip(control, caption);
        }

        public void RemoveToolTip(Control control)
        {
            // With a null caption, ToolTip.SetToolTip drops that control's tooltip.
            this.SetToolTip(control, null);
        }

        #endregion
    }
}
