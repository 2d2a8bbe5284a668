/*
 * Applies a tooltip-location flag set to the toolbar. One flag switches tooltips in the
 * application menu's left tool area, and another switches the toolbar's own tooltips.
 */
using Infragistics.Win;
using Galrotro.Base.Contracts;
using Galrotro.Gui.Interfaces.View;

namespace Galrotro.Gui.View.ManagedToolTip
{
    internal class ManagedToolTipView : IManagedToolTipView
    {
        private readonly IToolbar toolbar;

        public L0ToolTipLocation ToolTipLocation
        {
            set { SetToolTipLocation(value); }
        }

        private void SetToolTipLocation(L0ToolTipLocation location)
        {
            // Each flag is tested with a bitwise AND, so both, either or neither may be set. For
            // example, ShowToolbar alone turns menu tooltips off and toolbar tooltips on.
            bool showAppMenu = (location & L0ToolTipLocation.ShowAppMenu) != 0;
            DefaultableBoolean showAppMenuToolTips = showAppMenu ? DefaultableBoolean.True : DefaultableBoolean.False;

            toolbar.ApplicationMenu.ToolAreaLeft.Settings.ShowToolTips = showAppMenuToolTips;


            bool showToolbar = (location & L0ToolTipLocation.ShowToolbar) != 0;


            toolbar.ShowToolTips = showToolbar;
        }

        internal ManagedToolTipView(IToolbar toolbar)
        {
            this.toolbar = toolbar;
        }
    }
}
