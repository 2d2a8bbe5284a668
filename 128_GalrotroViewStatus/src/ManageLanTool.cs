using Galrotro.Contracts.View;
using Galrotro.Resources;
using Galrotro.View.Shared;

namespace Galrotro.View.Status
{
    /// <summary>
    /// This tool is drop menu and can be used for giving/removing opportunity for manage "Lan" connections
    /// </summary>
    internal class ManageLanTool : StateTool
    {
        /// <summary>
        /// The key of the tool.
        /// </summary>
        private const string KEY = "StatusRibbonTab.ConnectionTypes.Lan";

        /// <summary>
        /// Initializes a new instance of the <see cref="ManageLanTool"/> class.
        /// </summary>
        /// <param name="toolbar">The toolbar.</param>
        public ManageLanTool(IToolbar toolbar)
            : base(KEY, toolbar)
        {
            // The LAN caption and tooltips are resolved once when the tool is built and are not
            // looked up again.
            Decoration.Caption = StringsResolverProxy.GetString(Strings.AbcLanToolName);
            // No tool size is set here, so the size comes from the base class.
            Decoration.Image = Images.LAN_32x32;
            Decoration.TooltipTitle = StringsResolverProxy.GetString(Strings.AbcLanTooltipTitle);
            Decoration.Tooltip = StringsResolverProxy.GetString(Strings.AbcLanTooltip);
        }
    }
}
