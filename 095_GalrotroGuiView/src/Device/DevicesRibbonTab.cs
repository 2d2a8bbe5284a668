/*
 * Builds the devices ribbon tab, using one resource string for both its caption and its help
 * context, plus a one-letter key tip. It then creates the device and software groups on the shared
 * toolbar and registers them with the base in that order.
 */
using Galrotro.Gui.Interfaces;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.View;
using Galrotro.Resources;
using Galrotro.View.Shared;
using System.Collections.Generic;

namespace Galrotro.Gui.View.Device
{
    internal sealed class DevicesRibbonTab : Tab
    {
        private const string MyKey = "DevicesRibbonTab";
        private const string MyKeyTip = "D";

        internal DeviceRibbonGroup DeviceRibbonGroup { get; private set; }
        internal SoftwareRibbonGroup SoftwareRibbonGroup { get; private set; }

        internal DevicesRibbonTab(IToolbar toolbar) : base(MyKey, toolbar)
        {
            HelpContextName = Strings.StrDeviceTabName;
            Caption = Strings.StrDeviceTabName;
            KeyTip = MyKeyTip;

            DeviceRibbonGroup = new DeviceRibbonGroup(toolbar);
            SoftwareRibbonGroup = new SoftwareRibbonGroup(toolbar);

            AddGroups(new List<IGroup>
			{
				DeviceRibbonGroup,
                SoftwareRibbonGroup
			});

        }
    }
}
