/*
 * Builds the Devices ribbon tab, with "D" as its key tip and its caption and help context taken
 * from the same resource string. It creates the device and software groups on the shared toolbar
 * and registers them in that order.
 */
using System.Collections.Generic;
using Galrotro.Contracts.View;
using Galrotro.Resources;
using Galrotro.View.Shared;

namespace Galrotro.View.Device
{
    internal sealed class DevicesRibbonTab : Galrotro.View.Shared.Tab
    {
        #region fields

        private const string MyKey = "DevicesRibbonTab";
        
        private const string MyKeyTip = "D";

        #endregion fields

        #region properties
        internal DeviceRibbonGroup DeviceRibbonGroup { get; private set; }
        internal SoftwareRibbonGroup SoftwareRibbonGroup { get; private set; }

        #endregion

        internal DevicesRibbonTab(IToolbar toolbar)
            : base(MyKey, toolbar)
        {
            HelpContextName = Strings.StrDeviceTabName;
            Caption = Strings.StrDeviceTabName;
            KeyTip = MyKeyTip;

            DeviceRibbonGroup = new DeviceRibbonGroup(toolbar);
            SoftwareRibbonGroup = new SoftwareRibbonGroup(toolbar);

            // The list order sets the order in which the groups are added: device first, then
            // software.
            AddGroups(new List<Galrotro.Contracts.Common.IGroup>
                {
                    DeviceRibbonGroup, 
                    SoftwareRibbonGroup
                });
        }
    }
}
