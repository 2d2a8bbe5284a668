/*
 * Builds the networks ribbon group with buttons for searching mobile and WiFi networks, both
 * created on the shared toolbar, exposed as properties and listed in AllTools with mobile first;
 * the group caption comes straight from the resources, while the tools resolve theirs through
 * StringsResolverProxy.
 */
using System.Collections.Generic;

using Galrotro.Gui.Interfaces.View;
using Galrotro.Resources;
using Galrotro.View.Shared;

namespace Galrotro.View.Connection
{
    internal class NetworksRibbonGroup : Group
    {
        private const string KEY = "PrioritiesRibbonTab.Networks";

        public SearchMobileNetworksTool SearchMobileNetworksTool { get; private set; }

        public SearchWiFiNetworksTool SearchWiFiNetworksTool { get; private set; }

        public NetworksRibbonGroup(IToolbar toolbar) : base(KEY)
        {
            Caption = Strings.MobileConnectionSelect;

            SearchMobileNetworksTool = new SearchMobileNetworksTool(toolbar);
            SearchWiFiNetworksTool = new SearchWiFiNetworksTool(toolbar);    
            
            AllTools = new List<Gui.Interfaces.Common.ITool>() { SearchMobileNetworksTool, SearchWiFiNetworksTool };
        }
    }
}
