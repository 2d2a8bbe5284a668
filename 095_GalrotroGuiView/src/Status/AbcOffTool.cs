/*
 * Creates the large ribbon state button that turns the Abc setting off, with a localized caption
 * and an image but no tooltip, and stores the option set on the base tool.
 */
namespace Galrotro.Gui.View.Status
{
    using System.Drawing;
    using Galrotro.Gui.Interfaces.View;
    using Galrotro.Resources;
    using Galrotro.View.Shared;

    internal class AbcOffTool : StateTool
    {
        private const string KEY = "StatusRibbonTab.Abc.Off";

        public AbcOffTool(IToolbar toolbar, IOptionSet optionSet)
            : base(KEY, toolbar)
        {
            this.OptionSetInternal = optionSet;

            this.Decoration.Caption = Resources.StringsResolverProxy.GetString(Strings.AbcOffToolName);
            this.Decoration.Image = Images.ABC_Off_32x32;

            ToolSize = Infragistics.Win.UltraWinToolbars.RibbonToolSize.Large;
        }
    }
}
