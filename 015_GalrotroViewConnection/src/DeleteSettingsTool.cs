/*
 * Defines the delete settings ribbon button, registered on the toolbar under its key, with its
 * caption, 32x32 image and tooltip taken from the resources; its enabled state is not set here.
 */
using System.Drawing;

using Galrotro.Gui.Interfaces.View;
using Galrotro.Resources;
using Galrotro.View.Shared;

namespace Galrotro.View.Connection
{
    internal class DeleteSettingsTool : ToolbarButton
    {
        private const string KEY = "PrioritiesRibbonTab.Connections.Delete";

        public DeleteSettingsTool(IToolbar toolbar) : base(KEY, toolbar)
        {
            Decoration.Caption        = Strings.DeleteSettingsTool;
            Decoration.Image          = Images.Delete_Settings_32x32;

            Decoration.TooltipTitle   = Strings.DeleteSettingsTooltipTitle;
            Decoration.Tooltip        = Strings.DeleteSettingsTooltip;
        }
    }
}
