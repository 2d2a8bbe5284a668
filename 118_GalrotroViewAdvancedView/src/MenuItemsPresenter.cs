/*
 * Filters a copied list of menu tools down to the ones that should be shown and passes that
 * filtered set to the dialog view once, when the presenter is built. Each tool is judged by its
 * caption. The custom help and activation entries depend on configured file names or on the model.
 * The view menu has its usage tab hidden, as a side effect, when the profile's usage view is the
 * dashboard.
 */
using System.Collections.Generic;
using Galrotro.Contracts.Common;
using Galrotro.Contracts.Model;
using Galrotro.Contracts.View;
using Galrotro.Resources;
using Galrotro.Data;
using Galrotro.DataAccessor;

namespace Galrotro.View.AdvancedView
{
    internal sealed class MenuItemsPresenter
    {
        private readonly IAbcModel abcModel;
        private readonly List<IMenuTool> menuItems;

        public IEnumerable<IMenuTool> VisibleMenuItems
        {
            get
            {
                // The filter runs again on every read, so each access repeats the caption checks
                // and the hiding of the usage tab.
                return menuItems.FindAll(ShouldDisplayMenuItem);
            }
        }

        public MenuItemsPresenter(IDialogView view, IEnumerable<IMenuTool> menuItems, IAbcModel abcModel)
        {
            this.abcModel = abcModel;
            this.menuItems = new List<IMenuTool>(menuItems);

            view.GenerateApplicationMenu(VisibleMenuItems);
        }

        private bool ShouldDisplayMenuItem(IMenuTool menuTool)
        {
            if (menuTool.Decoration.Caption == Strings.CustomHelp)
            {
                return !string.IsNullOrEmpty(GuiElements.CustomHelpSupportFileName);
            }

            if (menuTool.Decoration.Caption == Strings.SimActivationCaption)
            {
                return !string.IsNullOrEmpty(GuiElements.SimActivationFileName);
            }

            // The view menu itself stays visible. This branch only hides one of its children, then
            // falls through to the checks below.
            if (menuTool.Decoration.Caption == Strings.StrMenuView)
            {
                bool showUsageView = (OpcoSettings.Profile.UsageView.View != ViewType.Dashboard);

                if(!showUsageView)
                {
                    HideUsageViewTool(menuTool);
                }
            }
            if (menuTool.Decoration.Caption == StringsResolverProxy.GetString(Galrotro.Resources.Strings.AbcActivation))
            {
                return abcModel.HasAbc;
            }

            return true;
        }

        private void HideUsageViewTool(IMenuTool menuTool)
        {
            IPopupMenu popupMenu = menuTool as IPopupMenu;

            if (popupMenu != null)
            {
                foreach (ITool tool in popupMenu.MenuItems)
                {
                    if (tool.Decoration.Caption == Strings.StrUsageTabName)
                    {
                        tool.Visible = false;
                        // Only the first child with the usage tab caption is hidden.
                        break;
                    }
                }
            }
        }
    }
}
