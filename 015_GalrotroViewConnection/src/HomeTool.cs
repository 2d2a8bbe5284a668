/*
 * Defines the Home ribbon button as a state tool joined to the option set passed in, so that it
 * shares one set with the other location tool; its caption, image and tooltip come from the
 * resources.
 */
using System.Drawing;

using Galrotro.Gui.Interfaces.View;
using Galrotro.Resources;
using Galrotro.View.Shared;

namespace Galrotro.View.Connection
{
    internal class HomeTool : StateTool
    {
        private const string KEY = "PrioritiesRibbonTab.Location.Home";

        public HomeTool(IToolbar toolbar, IOptionSet optionSet)
            : base(KEY, toolbar)
        {
            OptionSetInternal = optionSet;

            Decoration.Caption = Strings.StrHome;
            Decoration.Image   = Images.Home_32x32;

            Decoration.TooltipTitle = Strings.HomeTooltipTitle;
            Decoration.Tooltip      = Strings.HomeTooltip;
        }
    }
}
