using Galrotro.Contracts.View;
using Galrotro.Resources;
using Galrotro.View.Shared;

namespace Galrotro.View.Status
{
    /// <summary>
    /// This tool is drop menu and can be used for giving/removing opportunity for manage "Dial-Up" connections
    /// </summary>
    internal class ManageDialUpTool : StateTool
    {
        /// <summary>
        /// The key of the tool.
        /// </summary>
        private const string KEY = "StatusRibbonTab.ConnectionTypes.DialUp";

        /// <summary>
        /// Initializes a new instance of the <see cref="ManageDialUpTool"/> class.
        /// </summary>
        /// <param name="toolbar">The toolbar.</param>
        public ManageDialUpTool(IToolbar toolbar)
            : base(KEY, toolbar)
        {
            // The caption uses the shared DialUpRibbonTool string, while the tooltips use the
            // strings of the Abc group.
            Decoration.Caption = StringsResolverProxy.GetString(Strings.DialUpRibbonTool);
            // Images.Dial_Up_32x32 is set as the image, and the tool size is left as the base
            // class sets it.
            Decoration.Image = Images.Dial_Up_32x32;
            Decoration.TooltipTitle = StringsResolverProxy.GetString(Strings.AbcDialUpTooltipTitle);
            Decoration.Tooltip = StringsResolverProxy.GetString(Strings.AbcDialUpTooltip);
        }
    }
}
