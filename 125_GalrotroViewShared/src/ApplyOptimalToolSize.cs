/*
 * Copies a tool's optimized ribbon size onto an Infragistics ribbon tool instance, pinning both
 * its preferred and minimum size to that value.
 */
namespace Galrotro.View.Shared
{
    #region Using Directives

    using Infragistics.Win.UltraWinToolbars;

    #endregion

    internal sealed class ApplyOptimalToolSize
    {
        #region Public Methods

        public static void SetSizeForTool(ToolBase destination, IHasOptimizedToolSize hasOptimizedToolSize)
        {
            if (destination.InstanceProps == null)
            {
                return;
            }

            // Default leaves the tool's own sizing untouched.
            if (hasOptimizedToolSize.ToolSize != RibbonToolSize.Default)
            {
                destination.InstanceProps.PreferredSizeOnRibbon = destination.InstanceProps.MinimumSizeOnRibbon = hasOptimizedToolSize.ToolSize;                          
            }
        }
        #endregion
    }
}
