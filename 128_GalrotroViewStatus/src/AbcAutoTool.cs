using Infragistics.Win.UltraWinToolbars;

using Galrotro.Contracts.View;
using Galrotro.Resources;
using Galrotro.View.Shared;

namespace Galrotro.View.Status
{
    /// <summary>
    /// Represents the Automatic tool in the ABC dropdown
    /// </summary>
    internal class AbcAutoTool : StateTool
    {
        /// <summary>
        /// The key identifies this tool on the toolbar, so it must be unique and differ from the
        /// Off tool's key.
        /// </summary>
        private const string KEY = "StatusRibbonTab.Abc.Auto";

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="toolbar">Target toolbar</param>
        /// <param name="optionSet">OptionSet to use for the associated buttons</param>
        public AbcAutoTool(IToolbar toolbar, IOptionSet optionSet)
            : base(KEY, toolbar)
        {
            // Both Abc tools are built with an option set, which backs their state buttons.
            this.OptionSetInternal = optionSet;

            this.Decoration.Caption = StringsResolverProxy.GetString(Strings.AbcRadioButtonAuto);
            this.Decoration.TooltipTitle = StringsResolverProxy.GetString(Strings.AbcAutomaticTooltipTitle);
            this.Decoration.Tooltip = StringsResolverProxy.GetString(Strings.AbcAutomaticTooltip);
            // Drawn as a normal-size state button with tooltip but no image, unlike the large Off
            // tool.
            ToolbarDisplayStyle = StateButtonToolbarDisplayStyle.StateButton;
            ToolSize = RibbonToolSize.Normal;
        }
    }
}
