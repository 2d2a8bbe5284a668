/*
 * Two small wrappers give option models the same tool tip operations over an Infragistics
 * UltraToolTipManager and a Windows Forms ToolTip: set a caption on a control, remove it, and
 * switch all tips on or off. Each wrapper creates its own underlying tip component in its
 * constructor.
 */
using Infragistics.Win.UltraWinToolTip;
using System.Windows.Forms;

namespace Galrotro.Gui.Model.Options
{
    internal class ManagedInfragisticsToolTip
    {
        /// <summary>Hierarchy: 
        /// ManagedToolTipLogicModel --> ManagedInfragisticsToolTip ---(*)--> UltraToolTipManager
        /// (*) Created in constructor
        /// </summary>
        private readonly UltraToolTipManager toolTip;

        internal void SetToolTip(Control control, string caption)
        {
            // The caption becomes the tip text, with the default image, no title and the tip
            // enabled.
            UltraToolTipInfo infraToolTipInfo = new UltraToolTipInfo(caption, Infragistics.Win.ToolTipImage.Default, null, Infragistics.Win.DefaultableBoolean.True);

            toolTip.SetUltraToolTip(control, infraToolTipInfo);
        }

        internal void RemoveToolTip(Control control)
        {
            toolTip.ResetUltraToolTip(control);
        }

        internal bool Active
        {
            set
            {
                // Turning this off silences the tips for every control registered with this
                // manager.
                toolTip.Enabled = value;
            }
        }

        internal ManagedInfragisticsToolTip()
        {
            toolTip = new UltraToolTipManager();
            toolTip.DisplayStyle = Infragistics.Win.ToolTipDisplayStyle.Office2007;
        }
    }

    internal class ManagedStandardToolTip
    {
        /// <summary>Hierarchy: 
        /// ManagedStandardToolTip ---(*)--> ToolTip
        /// (*) Created in constructor
        /// </summary>
        private readonly ToolTip toolTip;

        internal void SetToolTip(Control control, string caption)
        {
            toolTip.SetToolTip(control, caption);
        }

        internal void RemoveToolTip(Control control)
        {
            // Setting a null caption removes the standard tip from the control.
            SetToolTip(control, null);
        }

        internal bool Active
        {
            set
            {
                toolTip.Active = value;
            }
        }

        internal ManagedStandardToolTip()
        {
            toolTip = new ToolTip();
        }
    }
}
