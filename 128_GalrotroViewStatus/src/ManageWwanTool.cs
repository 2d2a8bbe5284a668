using Galrotro.Contracts.View;
using Galrotro.Resources;
using Galrotro.View.Shared;

namespace Galrotro.View.Status
{
    /// <summary>
    /// This tool is drop menu and can be used for giving/removing opportunity for manage "Wwan" connections
    /// </summary>
    internal class ManageWwanTool : StateTool
    {
        /// <summary>
        /// The key of the tool.
        /// </summary>
        private const string KEY = "StatusRibbonTab.ConnectionTypes.Wwan";

        /// <summary>
        /// Initializes a new instance of the <see cref="ManageWwanTool"/> class.
        /// </summary>
        /// <param name="toolbar">The toolbar.</param>
        public ManageWwanTool(IToolbar toolbar)
            : base(KEY, toolbar)
        {
            // The Wwan tool takes its caption, tooltips and image from the Mobile resources in the
            // Abc group.
            Decoration.Caption = StringsResolverProxy.GetString(Strings.AbcMobileToolName);
            // No tool size is set here, so the size comes from the base class.
            Decoration.Image = Images.Mobile_32x32;
            Decoration.TooltipTitle = StringsResolverProxy.GetString(Strings.AbcMobileTooltipTitle);
            Decoration.Tooltip = StringsResolverProxy.GetString(Strings.AbcMobileTooltip);
        }
    }
}
