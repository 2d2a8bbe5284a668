/*
 * Lets a holder read or set its Infragistics ribbon tool size.
 */
using Infragistics.Win.UltraWinToolbars;

namespace Galrotro.View.Shared
{
    public interface IHasOptimizedToolSize
    {
        RibbonToolSize ToolSize { get; set; }
    }
}
