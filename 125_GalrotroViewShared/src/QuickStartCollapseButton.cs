using System.Drawing;

namespace Galrotro.View.Shared
{
    /// <summary>
    /// The collapse button of the Quick Start window's modules, with hover arrows.
    /// </summary>
    public class QuickStartCollapseButton : CollapseButton
    {
        protected override Image GetImage(bool isCollapsed, bool isHovered)
        {
            if (isCollapsed)
            {
                return isHovered ? Galrotro.Resources.QuickstartImages.arrow_collapsed_hover : Galrotro.Resources.QuickstartImages.arrow_collapsed;
            }
            return isHovered ? Galrotro.Resources.QuickstartImages.arrow_expanded_hover : Galrotro.Resources.QuickstartImages.arrow_expanded;
        }
    }
}
