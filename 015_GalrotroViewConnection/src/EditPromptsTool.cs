/*
 * Defines the edit prompts ribbon button, registered on the toolbar under its key, with its
 * caption, 32x32 image and tooltip taken from the resources.
 */
using System.Drawing;

using Galrotro.Gui.Interfaces.View;
using Galrotro.Resources;
using Galrotro.View.Shared;

namespace Galrotro.View.Connection
{
    internal class EditPromptsTool : ToolbarButton
    {
        private const string KEY = "PrioritiesRibbonTab.Prompts.Edit";

        public EditPromptsTool(IToolbar toolbar) : base(KEY, toolbar)
        {
            Decoration.Caption = Strings.EditPromptsTool;
            Decoration.Image = Images.Edit_Prompts_32x32;

            Decoration.TooltipTitle = Strings.EditPromptsTooltipTitle;
            Decoration.Tooltip = Strings.EditPromptsTooltip;
        }
    }
}
