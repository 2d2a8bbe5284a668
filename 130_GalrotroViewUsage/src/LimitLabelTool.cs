namespace Galrotro.View.Usage
{
    using Galrotro.View.Shared;
    using Galrotro.Gui.Interfaces.View;
    using Galrotro.Resources;
    using Infragistics.Win.UltraWinToolbars;

    /// <summary>
    /// LimitLabelTool acts as the Label for the LimitTool and UnitsTool in the Limit Group tools
    /// </summary>
    public sealed class  LimitLabelTool : Galrotro.View.Shared.LabelTool 
    {
        /// <summary>
        /// This key is combined with the toolbar prefix, like the other limit tools.
        /// </summary>
        private const string KEY = "UsageRibbonTab.Limits.LimitLabel";

        public LimitLabelTool(IToolbar toolbar, string prefix)
            : base(prefix + KEY, toolbar)
         {
            // It shares its tooltip texts with LimitTool, so the label and the combo box explain
            // the same setting.
            Decoration.Caption = Strings.StrLimit;
            Decoration.Image = Images.ImgLimit16;
            Decoration.TooltipTitle = Strings.UsageLimitTooltipTitle;
            Decoration.Tooltip = Strings.UsageLimitTooltip;
            // Normal size lets the label sit in a row beside the limit and units tools.
            ToolSize = RibbonToolSize.Normal;
        }
    }
}
