/*
 * Builds the connection types ribbon group with five state tools, one each for LAN, WWAN, web
 * sessions, Wi-Fi and dial-up. Each tool is exposed as a property so other code can reach it.
 * Unlike the ABC group, it has no option set or dialog box launcher.
 */
namespace Galrotro.Gui.View.Status
{
    using System.Collections.Generic;
    using Galrotro.Gui.Interfaces.Common;
    using Galrotro.Gui.Interfaces.View;
    using Galrotro.Resources;
    using Galrotro.View.Shared;

    internal class ConnectionTypesRibbonGroup : Group
    {
        const string KEY = "StatusRibbonTab.ConnectionTypes";

        public ManageLanTool ManageLanTool { get; private set; }

        public ManageWwanTool ManageWwanTool { get; private set; }

        public ManageWebSessionsTool ManageWebSessionsTool { get; private set; }

        public ManageWiFiTool ManageWiFiTool { get; private set; }

        public ManageDialUpTool ManageDialUpTool { get; private set; }

        public ConnectionTypesRibbonGroup(IToolbar toolbar) : base(KEY)
        {
            // The caption takes the Strings value directly, not through StringsResolverProxy as
            // the ABC group does.
            this.Caption = Strings.ConnectionStatusGroupName;
            this.ManageLanTool = new ManageLanTool(toolbar);
            this.ManageWwanTool = new ManageWwanTool(toolbar);
            this.ManageWebSessionsTool = new ManageWebSessionsTool(toolbar);
            this.ManageWiFiTool = new ManageWiFiTool(toolbar);
            this.ManageDialUpTool = new ManageDialUpTool(toolbar);

            // All five tools, in the same order as they are built above.
            this.AllTools = new List<ITool>
                            {
                                this.ManageLanTool,
                                this.ManageWwanTool,
                                this.ManageWebSessionsTool,
                                this.ManageWiFiTool,
                                this.ManageDialUpTool
                            };
        }
    }
}
