/*
 * Builds the connections ribbon group from the add and delete settings tools, creating both on the
 * shared toolbar and exposing them as properties so a presenter can drive their states; AllTools
 * lists them add first, then delete.
 */
using System.Collections.Generic;

using Galrotro.Gui.Interfaces.View;
using Galrotro.Resources;
using Galrotro.View.Shared;

namespace Galrotro.View.Connection
{
    internal class ConnectionsRibbonGroup : Group
    {
        private const string KEY = "PrioritiesRibbonTab.Connections";

        public AddSettingsTool AddSettingsTool { get; private set; }

        public DeleteSettingsTool DeleteSettingsTool { get; private set; }

        public ConnectionsRibbonGroup(IToolbar toolbar) : base(KEY)
        {
            Caption = Strings.PrioritiesRibbonGroupConnections;

            AddSettingsTool    = new AddSettingsTool(toolbar);
            DeleteSettingsTool = new DeleteSettingsTool(toolbar);

            AllTools = new List<Gui.Interfaces.Common.ITool>()
            { 
                AddSettingsTool, 
                DeleteSettingsTool, 
            };
        }
    }
}
