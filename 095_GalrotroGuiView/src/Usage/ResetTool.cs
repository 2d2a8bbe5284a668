/*
 * Reset button for the usage ribbon, set up once with its caption, image and tooltip from the
 * shared resources.
 */
using System.Windows.Forms;
using Galrotro.Gui.Interfaces.View;


using Galrotro.View.Shared;

namespace Galrotro.Gui.View.Usage
{
    internal sealed class ResetTool : ToolbarButton
    {
        /// <summary>
        /// The base constructor uses this key to identify the button on the toolbar.
        /// </summary>
        private const string MyKey = "UsageRibbonTab.Data.Reset";

        internal ResetTool(IToolbar toolbar)
            : base(MyKey, toolbar)
        {
            Decoration.Caption = Galrotro.Resources.Strings.StrReset;
            Decoration.Image = Galrotro.Resources.Images.ImgReset;
            Decoration.TooltipTitle = Galrotro.Resources.Strings.UsageResetTooltipTitle;
            Decoration.Tooltip = Galrotro.Resources.Strings.UsageResetTooltip;
        }
    }
}
