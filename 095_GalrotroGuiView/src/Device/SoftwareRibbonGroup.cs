/*
 * Builds the software ribbon group with a resource caption and creates the IMSI switch tool, which
 * is exposed as a property and listed as the group's only tool.
 */
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.View;
using Galrotro.Resources;
using Galrotro.View.Shared;
using System.Collections.Generic;

namespace Galrotro.Gui.View.Device
{
    internal sealed class SoftwareRibbonGroup : Group
    {
        private const string MyKey = "DevicesRibbonTab.Software";

        internal ImsiSwitchTool ImsiSwitchTool { get; private set; }

        internal SoftwareRibbonGroup(IToolbar toolbar) : base(MyKey)
        {
            Caption = Strings.StrSoftwareGroup;
            ImsiSwitchTool = new ImsiSwitchTool(toolbar);

            AllTools = new List<ITool>
			{
				ImsiSwitchTool
			};
        }
    }
}
