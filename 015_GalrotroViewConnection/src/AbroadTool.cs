/*
 * A ribbon state tool for the abroad location: it registers under its key on the given toolbar and
 * takes its caption, roaming image and tooltip from the resources.
 */
namespace Galrotro.View.Connection
{
    using Galrotro.Gui.Interfaces.View;
    using Galrotro.Resources;
    using Galrotro.View.Shared;

    internal class AbroadTool : StateTool
    {
        private const string KEY = "PrioritiesRibbonTab.Location.Abroad";

        public AbroadTool(IToolbar toolbar, IOptionSet optionSet) : base(KEY, toolbar)
        {
            // The option set is kept for the tool's state handling.
            this.OptionSetInternal = optionSet;
            Decoration.Caption = Strings.StrAbroad;
            Decoration.Image = Images.Roaming_32x32;
            Decoration.TooltipTitle = Strings.RoamingToolTooltipTitle;
            Decoration.Tooltip = Strings.RoamingToolTooltip;
        }
    }
}
