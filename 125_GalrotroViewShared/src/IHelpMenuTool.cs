/*
 * Exposes a readable and settable active Infragistics ribbon tab.
 */
using Infragistics.Win.UltraWinToolbars;

namespace Galrotro.View.Shared
{
    public interface IHelpMenuTool
    {
        RibbonTab ActiveTab { get; set; }
    }
}
