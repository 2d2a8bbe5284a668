// Namespace Declarations
using System.Collections.Generic;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.View;
using Galrotro.View.Shared;
using Galrotro.Resources;

namespace Galrotro.View.Usage
{
    /// <summary>
    /// DataRibbonGroup contains the tools displayed in the Data
    /// group in the Usage ribbon tab.
    /// </summary>
    internal sealed class DataRibbonGroup : Group
    {
        /// <summary>
        /// Group key, used as given, without any toolbar prefix.
        /// </summary>
        private const string KEY = "UsageRibbonTab.Data";

        /// <summary>
        /// Gets the ResetTool associated with this group.
        /// </summary>
        public ResetTool ResetTool { get; private set; }

        /// <summary>
        /// DataRibbonGroup constructor.
        /// </summary>
        public DataRibbonGroup(IToolbar toolbar)
            :base(KEY)
        {
            // UI Text
            Caption = Strings.StrDataGroup;          

            // This tool's key is not prefixed here, because the constructor receives only the
            // toolbar.
            ResetTool = new ResetTool(toolbar);

            // AllTools lists every tool the group owns, and here that is only the reset tool.
            AllTools = new List<ITool>{ResetTool};         
        }
    }
}
