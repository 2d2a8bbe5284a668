/*
 * Defines the toolbar's help button, registered under one fixed key and given a localized caption
 * and a 32-pixel help image.
 */
using Galrotro.Gui.Interfaces.View;
using Galrotro.Resources;
using Galrotro.View.Shared;

namespace Galrotro.View.AdvancedView
{
    public class ApplicationHelpTool : ToolbarButton
    {
        private const string KEY = "Application.Help";

        public ApplicationHelpTool(IToolbar toolbar) : base(KEY, toolbar)
        {
            Decoration.Caption = Strings.StringHelp;
            Decoration.Image = Images.Help_32x32;
        }
    }
}
