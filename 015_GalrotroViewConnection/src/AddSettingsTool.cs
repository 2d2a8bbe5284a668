/*
 * A plain ribbon button for adding connection settings, registered under its key on the toolbar,
 * with caption, image and tooltip taken from the resources.
 */
namespace Galrotro.View.Connection
{
    using Galrotro.Gui.Interfaces.Command;
    using Galrotro.Gui.Interfaces.View;
    using Galrotro.Resources;
    using Galrotro.View.Shared;

    internal class AddSettingsTool : ToolbarButton
    {
        /// <summary>
        /// Any action for the button is attached through this key outside the class.
        /// </summary>
        private const string KEY = "PrioritiesRibbonTab.Connections.Add";

        public AddSettingsTool(IToolbar toolbar) : base(KEY, toolbar)
        {
            this.Decoration.Caption = Strings.AddSettingsTool;
            this.Decoration.Image = Images.Add_Settings_32x32;
            this.Decoration.TooltipTitle = Strings.AddSettingsTooltipTitle;
            this.Decoration.Tooltip = Strings.AddSettingsTooltip;
        }
    }
}
