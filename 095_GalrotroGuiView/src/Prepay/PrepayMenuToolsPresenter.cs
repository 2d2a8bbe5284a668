/*
 * Sets up the prepay entries in the application menu, jump list and context menu once, at
 * construction.
 */
using Galrotro.Gui.Interfaces.View;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Resources;

namespace Galrotro.Gui.View.Prepay
{
    internal sealed class PrepayMenuToolsPresenter
    {
        private readonly IMenuTool applicationMenuTool;
        private readonly IMenuItemTool contextMenuTool;
        private readonly IMenuItemTool jumpListTool;
        private readonly IPrepayModel prepayModel;

        public PrepayMenuToolsPresenter(IPrepayModel prepayModel, IMenuTool applicationMenuTool, IMenuItemTool jumpListTool, IMenuItemTool contextMenuTool)
        {
            this.applicationMenuTool = applicationMenuTool;
            this.jumpListTool = jumpListTool;
            this.contextMenuTool = contextMenuTool;
            this.prepayModel = prepayModel;

            // All three entries share one visibility, shown only when the model reports prepay
            // present and the function enabled; nothing here updates it later.
            applicationMenuTool.Visible =
                jumpListTool.Visible =
                contextMenuTool.Visible = this.prepayModel.HasPrepay && this.prepayModel.IsFunctionEnabled;
            
            // CustomViewName is used as a resource key, and the resolved text becomes the caption
            // of all three entries.
            string caption = StringsResolverProxy.GetString(this.prepayModel.CustomViewName);
            applicationMenuTool.Decoration.Caption =
                jumpListTool.Text =
                contextMenuTool.Text = caption;
        }        
    }
}
