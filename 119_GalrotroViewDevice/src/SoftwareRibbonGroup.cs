/*
 * Defines the "Software" group of the devices ribbon tab. It is captioned from resources, and its
 * only tool is the IMSI switch tool bound to the given toolbar.
 */
using System.Collections.Generic;
using Galrotro.Contracts.View;
using Galrotro.Resources;
using Galrotro.View.Shared;

namespace Galrotro.View.Device
{
    internal sealed class SoftwareRibbonGroup : Group
    {

        #region fields

        private const string MyKey = "DevicesRibbonTab.Software";

        #endregion fields


        #region properties

        internal ImsiSwitchTool ImsiSwitchTool { get; private set; }

        #endregion

        internal SoftwareRibbonGroup(IToolbar toolbar) :
            base(MyKey)
        {
            Caption = Strings.StrSoftwareGroup;
            ImsiSwitchTool = new ImsiSwitchTool(toolbar);

            // AllTools holds just the IMSI switch tool, so it is the group's only entry.
            AllTools = new List<Galrotro.Contracts.Common.ITool>
                {
                    ImsiSwitchTool
                };
        }
    }
}
