/*
 * Creates the large ribbon state button that turns the Abc setting on, with caption, image and
 * tooltip from resources. It also overrides cloning. Clone builds a copy through a key-only
 * constructor and fills it through InitializeFrom. Every copy is then marked first in its group,
 * so the group separator stays with this tool.
 */
namespace Galrotro.Gui.View.Status
{
    using System.Drawing;
    using Infragistics.Win.UltraWinToolbars;
    using Galrotro.Gui.Interfaces.View;
    using Galrotro.Resources;
    using Galrotro.View.Shared;

    internal class AbcOnTool : StateTool
    {
        private const string KEY = "StatusRibbonTab.Abc.On";

        public AbcOnTool(IToolbar toolbar, IOptionSet optionSet)
            : base(KEY, toolbar)
        {
            this.OptionSetInternal = optionSet;

            this.Decoration.Caption = Resources.StringsResolverProxy.GetString(Strings.AbcOnToolName);
            this.Decoration.Image = Images.ABC_On_32x32;
            this.Decoration.TooltipTitle = Resources.StringsResolverProxy.GetString(Strings.AbcOnTooltipTitle);
            this.Decoration.Tooltip = Resources.StringsResolverProxy.GetString(Strings.AbcOnTooltip);

            ToolSize = Infragistics.Win.UltraWinToolbars.RibbonToolSize.Large;
        }

        #region ToolBase implementation

        /// <summary>
        /// Key-only constructor used by Clone; the copy's settings come from InitializeFrom, not
        /// from the public constructor.
        /// </summary>
        private AbcOnTool(string key)
            : base(key)
        {
        }

        protected override ToolBase Clone(bool cloneNewInstance)
        {
            var newTool = new AbcOnTool(this.Key);

            newTool.InitializeFrom(this, cloneNewInstance);

            return newTool;
        }

        /// <summary>
        /// The main separator belongs to the ON tool, so we need to set it to the first one if we shift
        /// positions. The other tools are selected / not selected.
        /// </summary>
        protected override void InitializeFrom(ToolBase sourceTool, bool cloneNewInstance)
        {
            base.InitializeFrom(sourceTool, cloneNewInstance);

            // A copy with no instance properties has nothing to mark, so the separator flag is
            // left unset.
            if (this.InstanceProps is null)
            {
                return;
            }

            this.InstanceProps.IsFirstInGroup = true;
        }

        #endregion
    }
}
