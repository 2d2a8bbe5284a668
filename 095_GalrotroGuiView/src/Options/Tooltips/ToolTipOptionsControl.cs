/*
 * Maps two check boxes to and from a flags value. The getter starts from None and ORs in one flag
 * per checked box, and the setter tests each flag bit on its own. The control grows and shrinks to
 * fit the boxes, which are stacked 23 pixels apart.
 */
using System.Windows.Forms;
using Galrotro.Base.Contracts;

namespace Galrotro.Gui.View.Options.Tooltips
{
    /// <summary>
    /// Content of the tooltip options page: one check box for each place where tooltips can be
    /// shown; together they give the L0ToolTipLocation flags (both: All, neither: None).
    /// </summary>
    internal sealed class ToolTipOptionsControl : UserControl
    {
        private readonly CheckBox checkRibbon;
        private readonly CheckBox checkViews;

        internal ToolTipOptionsControl()
        {
            // GrowAndShrink lets the control's size follow the check boxes both ways.
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            checkRibbon = new CheckBox { Text = "Show tooltips on the ribbon", AutoSize = true, Location = new System.Drawing.Point(3, 3) };
            checkViews = new CheckBox { Text = "Show tooltips in the views", AutoSize = true, Location = new System.Drawing.Point(3, 26) };
            Controls.Add(checkRibbon);
            Controls.Add(checkViews);
        }

        internal L0ToolTipLocation ToolTipLocation
        {
            get
            {
                // Example: only the views box checked gives None | Views = Views, and both boxes
                // checked give Ribbon | Views.
                var location = L0ToolTipLocation.None;
                if (checkRibbon.Checked)
                {
                    location |= L0ToolTipLocation.Ribbon;
                }
                if (checkViews.Checked)
                {
                    location |= L0ToolTipLocation.Views;
                }
                return location;
            }
            set
            {
                // Each box looks only at its own bit, so any bit other than Ribbon and Views is
                // ignored and is lost when the value is read back. Example: setting Ribbon checks
                // the ribbon box and clears the views box.
                checkRibbon.Checked = (value & L0ToolTipLocation.Ribbon) != 0;
                checkViews.Checked = (value & L0ToolTipLocation.Views) != 0;
            }
        }
    }
}
