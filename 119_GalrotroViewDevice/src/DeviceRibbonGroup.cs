/*
 * Defines the "Device" group of the devices ribbon tab, captioned from resources, whose only tool
 * is the delete-device tool bound to the given toolbar.
 */
using System.Collections.Generic;
using Galrotro.Contracts.View;
using Galrotro.Resources;
using Galrotro.View.Shared;

namespace Galrotro.View.Device
{
    internal sealed class DeviceRibbonGroup : Group
    {
        #region fields

        private const string MyKey = "DevicesRibbonTab.Device";

        #endregion fields

        #region properties

        internal DeleteDeviceTool DeleteDeviceTool { get; private set; }

        #endregion

        internal DeviceRibbonGroup(IToolbar toolbar)
            : base(MyKey)
        {
            Caption = Strings.StrDeviceGroup;
            DeleteDeviceTool = new DeleteDeviceTool(toolbar);

            // AllTools holds just the delete tool, so it is the group's only entry.
            AllTools = new List<Galrotro.Contracts.Common.ITool>
                {
                    DeleteDeviceTool
                };
        }
    }
}
