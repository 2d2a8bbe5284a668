namespace Galrotro.View.Status
{
    using Galrotro.Contracts.View;
    using Galrotro.Resources;
    using Shared;

    /// <summary>
    /// Tool for activating the ABC Assistant.
    /// </summary>
    internal class WizardTool : ToolbarButton
    {
        /// <summary>
        /// The KEY value
        /// </summary>
        private const string KEY = "StatusRibbonTab.Abc.Wizard";

        /// <summary>
        /// Initializes a new instance of the <see cref="WizardTool" /> class.
        /// </summary>
        /// <param name="toolbar">The toolbar.</param>
        public WizardTool(IToolbar toolbar)
            : base(KEY, toolbar)
        {
            // Texts are resolved once, at construction. Only the image comes straight from
            // resources.
            Decoration.Caption = StringsResolverProxy.GetString(Strings.AbcAssistantToolName);
            Decoration.Image = Images.ABC_SetupAssistant_32x32;
            Decoration.TooltipTitle = StringsResolverProxy.GetString(Strings.AbcAssistantTooltipTitle);
            Decoration.Tooltip = StringsResolverProxy.GetString(Strings.AbcAssistantTooltip);
        }
    }
}
