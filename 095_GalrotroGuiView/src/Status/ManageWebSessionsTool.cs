/*
 * State tool for web sessions in the connection types group, with localized caption, tooltips and
 * a web sessions image; like the other connection tools, it sets no option set and no size,
 * leaving base defaults.
 */
namespace Galrotro.Gui.View.Status
{
    using Galrotro.Gui.Interfaces.View;
    using Galrotro.Resources;
    using Galrotro.View.Shared;

    internal class ManageWebSessionsTool : StateTool
    {
        const string KEY = "StatusRibbonTab.ConnectionTypes.WebSessions";

        public ManageWebSessionsTool(IToolbar toolbar) : 
            base(KEY, toolbar)
        {
            this.Decoration.Caption = StringsResolverProxy.GetString(Strings.WebSessionsRibbonTool);
            this.Decoration.Image = Images.WebSessions_32x32;
            this.Decoration.TooltipTitle = StringsResolverProxy.GetString(Strings.AbcWebSessionsTooltipTitle);
            this.Decoration.Tooltip = StringsResolverProxy.GetString(Strings.AbcWebSessionsTooltip);
        }
    }
}
