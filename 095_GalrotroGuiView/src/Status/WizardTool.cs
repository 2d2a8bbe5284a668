/*
 * Defines the ABC setup assistant toolbar button under a fixed key. Its caption, tooltip title and
 * tooltip are resolved through the string resolver proxy, and it uses a fixed image.
 */
namespace Galrotro.Gui.View.Status
{
    using System.Windows.Forms;

    using Galrotro.Data;
    using Galrotro.Gui.Interfaces.View;
    using Galrotro.Resources;
    using Galrotro.View.Commands;
    using Galrotro.View.Shared;

    internal class WizardTool : ToolbarButton
    {
        private const string KEY = "StatusRibbonTab.Abc.Wizard";

        public WizardTool(IToolbar toolbar) : base(KEY, toolbar)
        {
            Decoration.Caption = StringsResolverProxy.GetString(Strings.AbcAssistantToolName);
            Decoration.Image = Images.ABC_SetupAssistant_32x32;
            Decoration.TooltipTitle = StringsResolverProxy.GetString(Strings.AbcAssistantTooltipTitle);
            Decoration.Tooltip = StringsResolverProxy.GetString(Strings.AbcAssistantTooltip);
        }
    }
}
