using Galrotro.Contracts.View;
using Galrotro.Resources;
using Galrotro.View.Shared;

namespace Galrotro.View.Status
{
    /// <summary>
    /// This tool is drop menu and can be used for giving/removing opportunity for manage "Web Sessions" connections
    /// </summary>
    internal class ManageWebSessionsTool : StateTool
    {
        /// <summary>
        /// The key of the tool.
        /// </summary>
        private const string KEY = "StatusRibbonTab.ConnectionTypes.WebSessions";

        /// <summary>
        /// Initializes a new instance of the <see cref="ManageWebSessionsTool"/> class.
        /// </summary>
        /// <param name="toolbar">The toolbar.</param>
        public ManageWebSessionsTool(IToolbar toolbar)
            : base(KEY, toolbar)
        {
            // The caption uses the shared WebSessionsRibbonTool string, while the tooltips use the
            // strings of the Abc group.
            Decoration.Caption = StringsResolverProxy.GetString(Strings.WebSessionsRibbonTool);
            // Images.WebSessions_32x32 is set as the image, and the tool size is left to the base
            // class default.
            Decoration.Image = Images.WebSessions_32x32;
            Decoration.TooltipTitle = StringsResolverProxy.GetString(Strings.AbcWebSessionsTooltipTitle);
            Decoration.Tooltip = StringsResolverProxy.GetString(Strings.AbcWebSessionsTooltip);
        }
    }
}
