using System.Drawing;

namespace Galrotro.View.Shared
{
    /// <summary>
    /// The collapse button of the status tiles.
    /// </summary>
    public class StandardCollapseButton : CollapseButton
    {
        protected override Image GetImage(bool isCollapsed, bool isHovered)
        {
            return isCollapsed ? Galrotro.Resources.Images.arrow_collapsed : Galrotro.Resources.Images.arrow_expanded;
        }
    }
}
