using System;
using System.Collections.Generic;

using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.View;
using Galrotro.View.Shared;

namespace Galrotro.Gui.View.Prepay
{
    /// <summary>
    /// Turns the four group templates into ribbon groups of prepay buttons and registers each
    /// created tool with the button instance manager under its program name; the ribbon
    /// counterpart of CustomViewGroupsBuilder.
    /// </summary>
    internal sealed class RibbonGroupsBuilder
    {
        private readonly Toolbar toolbar;
        private readonly IOpCoButtonInstancesManager opCoButtonInstancesManager;

        internal RibbonGroupsBuilder(Toolbar toolbar, IOpCoButtonInstancesManager opCoButtonInstancesManager)
        {
            this.toolbar = toolbar;
            this.opCoButtonInstancesManager = opCoButtonInstancesManager;
        }

        internal event Action<List<IGroup>> RibbonGroupsCreated;

        /// <summary>
        /// Raised once for each USSD tool, before its group is announced.
        /// </summary>
        internal event Action<PrepayButtonTool> UssdToolCreated;

        /// <summary>
        /// Groups are built in the fixed order 1 to 4; a group without ribbon tools is left out.
        /// </summary>
        internal void CreateRibbonGroups(GroupTemplates groups)
        {
            var ribbonGroups = new List<IGroup>();

            CreateRibbonGroup(groups[DestinationGroupType.CustomGroup1], ribbonGroups);
            CreateRibbonGroup(groups[DestinationGroupType.CustomGroup2], ribbonGroups);
            CreateRibbonGroup(groups[DestinationGroupType.CustomGroup3], ribbonGroups);
            CreateRibbonGroup(groups[DestinationGroupType.CustomGroup4], ribbonGroups);

            var handler = RibbonGroupsCreated;
            if (handler != null)
            {
                handler(ribbonGroups);
            }
        }

        private void CreateRibbonGroup(CustomViewGroupTemplate group, List<IGroup> ribbonGroups)
        {
            List<CustomViewToolTemplate> templates = group.ToolTemplates.FindAll(template => (template.DestinationView & DestinationViewType.RibbonTab) != 0);
            if (templates.Count == 0)
            {
                return;
            }

            var tools = new List<ITool>();
            foreach (CustomViewToolTemplate template in templates)
            {
                var tool = new PrepayButtonTool(template.Key, toolbar, template.Command);
                tool.Decoration.Caption = template.Caption;
                tool.Decoration.Image = template.Image;
                tool.Decoration.TooltipTitle = template.TooltipTitle;
                tool.Decoration.Tooltip = template.Tooltip;
                tools.Add(tool);
                opCoButtonInstancesManager.Add(template.Program.ProgramName, new GenericToolAdapter(tool));

                if (template.UsesUssd)
                {
                    var handler = UssdToolCreated;
                    if (handler != null)
                    {
                        handler(tool);
                    }
                }
            }

            ribbonGroups.Add(new PrepayRibbonGroup(group, tools));
        }

        /// <summary>
        /// A ribbon group holding the buttons of one template group, under the group's caption.
        /// </summary>
        private sealed class PrepayRibbonGroup : Group
        {
            internal PrepayRibbonGroup(CustomViewGroupTemplate group, IEnumerable<ITool> tools)
                : base("PrepayTab." + group.DestinationGroup)
            {
                Caption = group.Caption;
                AllTools = tools;
            }
        }
    }
}
