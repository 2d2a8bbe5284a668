/*
 * Builds the device ribbon group with a resource caption and creates the delete-device tool, which
 * is exposed as a property and listed as the group's only tool in AllTools.
 */
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.View;
using Galrotro.Resources;
using Galrotro.View.Shared;
using System.Collections.Generic;

namespace Galrotro.Gui.View.Device
{
    internal sealed class DeviceRibbonGroup : Group
    {
        private const string MyKey = "DevicesRibbonTab.Device";

        internal DeleteDeviceTool DeleteDeviceTool { get; private set; }

        internal DeviceRibbonGroup(IToolbar toolbar) : base(MyKey)
        {
            Caption = Strings.StrDeviceGroup;
            DeleteDeviceTool = new DeleteDeviceTool(toolbar);

            AllTools = new List<ITool>
			{
				DeleteDeviceTool
			};
        }
    }
}
