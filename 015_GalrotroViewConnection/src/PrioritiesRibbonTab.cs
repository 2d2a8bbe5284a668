/*
 * Assembles the priorities ribbon tab from four groups: location, networks, connections and
 * prompts. Each group is built on the same toolbar the tab receives, kept in a property so that
 * presenters can reach its tools, and added in that order through AddGroups.
 */
using System.Collections.Generic;

using Galrotro.Gui.Interfaces.View;
using Galrotro.Resources;
using Galrotro.View.Shared;

namespace Galrotro.View.Connection
{
    internal sealed class PrioritiesRibbonTab : Tab
    {
        private const string KEY = "PrioritiesRibbonTab";
        private const string KEYTIP = "P";
        
        public LocationRibbonGroup LocationRibbonGroup { get; private set; }

        public NetworksRibbonGroup NetworksRibbonGroup { get; private set; }

        public ConnectionsRibbonGroup ConnectionsRibbonGroup { get; private set; }

        public PromptsRibbonGroup PromptsRibbonGroup { get; private set; }

        public PrioritiesRibbonTab(IToolbar toolbar) : base(KEY, toolbar)
        {
            // The same resource string serves as both the help context name and the caption, so
            // renaming the tab changes both.
            HelpContextName = Strings.ConnectionPriorityTabName;
            Caption         = Strings.ConnectionPriorityTabName;
            KeyTip          = KEYTIP;

            LocationRibbonGroup    = new LocationRibbonGroup(toolbar);
            NetworksRibbonGroup    = new NetworksRibbonGroup(toolbar);
            ConnectionsRibbonGroup = new ConnectionsRibbonGroup(toolbar);
            PromptsRibbonGroup     = new PromptsRibbonGroup(toolbar);

            AddGroups(new List<Gui.Interfaces.Common.IGroup>()
            {
                LocationRibbonGroup,
                NetworksRibbonGroup,
                ConnectionsRibbonGroup,
                PromptsRibbonGroup,
            });
        }
    }
}
