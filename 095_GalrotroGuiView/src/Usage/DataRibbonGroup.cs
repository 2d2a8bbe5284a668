/*
 * Defines the Data group of the usage ribbon, which holds only a ResetTool built on the given
 * toolbar and captioned with the data group string.
 */
namespace Galrotro.Gui.View.Usage
{
    using System.Collections.Generic;

    using Galrotro.Gui.Interfaces.Common;
    using Galrotro.Gui.Interfaces.View;
    using Galrotro.Resources;
    using Galrotro.View.Shared;

    internal sealed class DataRibbonGroup : Group
    {
        private const string MyKey = Keys.UsageRibbonTabData;

        internal DataRibbonGroup(IToolbar toolbar)
            : base(MyKey)
        {
            Caption = Strings.StrDataGroup;
            ResetTool = new ResetTool(toolbar);

            // AllTools lists the group's tools, and here it holds only the reset tool exposed by
            // the ResetTool property.
            AllTools =
            new List<ITool>
                {
                    ResetTool, 
                };
        }

        internal ResetTool ResetTool { get; private set; }
    }
}
