/*
 * Defines the reset button in the usage tab's data area, registered under a fixed key, with its
 * caption, image and tooltip taken from the shared resources.
 */
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.View;
using Galrotro.Resources;
using Galrotro.View.Shared;

namespace Galrotro.View.Usage
{
    internal sealed class ResetTool : ToolbarButton
    {
        private const string KEY = "UsageRibbonTab.Data.Reset";

        public ResetTool(IToolbar toolbar)
            : base(KEY, toolbar)
        {
            Decoration.Caption = Strings.StrReset;
            Decoration.Image = Images.ImgReset;
            Decoration.TooltipTitle = Strings.UsageResetTooltipTitle;
            Decoration.Tooltip = Strings.UsageResetTooltip;
        }
    }
}
