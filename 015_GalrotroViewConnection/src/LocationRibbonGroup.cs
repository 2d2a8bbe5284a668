/*
 * Builds the location ribbon group: a Home tool and an Abroad tool, created on the shared toolbar,
 * exposed for a presenter and listed in AllTools in that order.
 */
using System.Collections.Generic;

using Galrotro.Gui.Interfaces.View;
using Galrotro.Resources;
using Galrotro.View.Shared;

namespace Galrotro.View.Connection
{
    internal class LocationRibbonGroup : Group
    {
        private const string KEY = "PrioritiesRibbonTab.Location";
        private const string KEY_OPTIONSET = "PrioritiesRibbonTab.Location.OptionSet";

        public HomeTool HomeTool { get; private set; }

        public AbroadTool AbroadTool { get; private set; }

        public LocationRibbonGroup(IToolbar toolbar)
            : base(KEY)
        {
            // Both tools receive this single option set rather than one each, which links them as
            // one group of state options.
            IOptionSet optionSet = new StateOption(KEY_OPTIONSET, toolbar, false);

            Caption = Strings.PrioritiesRibbonGroupList;

            HomeTool   = new HomeTool(toolbar, optionSet);
            AbroadTool = new AbroadTool(toolbar, optionSet);

            AllTools = new List<Gui.Interfaces.Common.ITool>() 
            { 
                HomeTool,
                AbroadTool
            };
        }
    }
}
