/*
 * Wraps an Infragistics UltraToolTipManager behind IManagedToolTip so views can attach tooltips to
 * WinForms controls, clear them, and switch them all on or off together. The constructor sets the
 * Office2007 display style once, and every caption set through SetToolTip is shown with the error
 * image.
 */
using System.Windows.Forms;

using Infragistics.Win;
using Infragistics.Win.UltraWinToolTip;

using Galrotro.Contracts.View;

namespace Galrotro.View.ManagedToolTip
{
    public class ManagedInfragisticsToolTip : IManagedToolTip
    {
        private readonly UltraToolTipManager tooltip;

        public ManagedInfragisticsToolTip()
        {
            tooltip = new UltraToolTipManager();

            tooltip.DisplayStyle = ToolTipDisplayStyle.Office2007;
        }


        #region IManagedToolTip Members

        public void SetToolTip(Control control, string caption)
        {
            UltraToolTipInfo ultraToolTipInfo = new UltraToolTipInfo(caption, ToolTipImage.Error, null, DefaultableBoolean.True);

            tooltip.SetUltraToolTip(control, ultraToolTipInfo);
        }

        public void RemoveToolTip(Control control)
        {
            tooltip.ResetUltraToolTip(control);
        }

        public bool Active
        {
            get
            {
                // Active maps onto the manager's Enabled flag, so turning it off hides the tooltip
                // of every control registered here.
                return tooltip.Enabled;
            }
            set
            {
                tooltip.Enabled = value;
            }
        }
        #endregion
    }
}
