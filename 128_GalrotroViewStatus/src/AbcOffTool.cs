using Infragistics.Win.UltraWinToolbars;

using Galrotro.Contracts.View;
using Galrotro.Resources;
using Galrotro.View.Shared;

namespace Galrotro.View.Status
{
    /// <summary>
    /// Represents the Off tool in the ABC dropdown
    /// </summary>
    internal class AbcOffTool : StateTool
    {
        /// <summary>
        /// Must differ from the Auto tool's key, because each tool is registered on the toolbar
        /// under its key.
        /// </summary>
        private const string KEY = "StatusRibbonTab.Abc.Off";

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="toolbar">Target toolbar</param>
        /// <param name="optionSet">OptionSet to use for the associated buttons</param>
        public AbcOffTool(IToolbar toolbar, IOptionSet optionSet)
            : base(KEY, toolbar)
        {
            this.OptionSetInternal = optionSet;

            this.Decoration.Caption = StringsResolverProxy.GetString(Strings.AbcOffToolName);
            this.Decoration.Image = Images.ABC_Off_32x32;
            // Large size shows the 32x32 image set just above.
            ToolSize = RibbonToolSize.Large;
        }
    }
}
