/*
 * Turns the four group templates into view groups for the custom view and announces them.
 * CreateCustomViewGroups visits CustomGroup1 to CustomGroup4 in a fixed order. For each group it
 * keeps only the templates flagged for the custom view, builds one tool per template and registers
 * that tool with the button instance manager under its program name. It adds the group only if it
 * got at least one tool. UssdToolCreated fires for each qualifying tool while the groups are being
 * built, before CustomViewGroupsCreated fires once with the finished list.
 */
using System;
using System.Collections.Generic;

using Galrotro.Gui.Interfaces.View;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;

using Galrotro.View.Commands;

namespace Galrotro.Gui.View.Prepay
{
    internal sealed class CustomViewGroupsBuilder
    {
        /// <summary>
        /// When false, every group is created with an empty name instead of its caption.
        /// </summary>
        private readonly bool createGroupWithNames;
        private readonly IOpCoButtonInstancesManager opCoButtonInstancesManager;
        private readonly IManagedToolTipLogicModel managedToolTip;
        
	    internal CustomViewGroupsBuilder(bool showGroupNamesOnView, IOpCoButtonInstancesManager opCoButtonInstancesManager, IManagedToolTipLogicModel managedToolTip)
        {
            this.createGroupWithNames = showGroupNamesOnView;
            this.opCoButtonInstancesManager = opCoButtonInstancesManager;
            this.managedToolTip = managedToolTip;
        }

	    internal event Action<List<ICustomViewGroup>> CustomViewGroupsCreated;
        internal void CreateCustomViewGroups(GroupTemplates groups)
        {
            List<ICustomViewGroup> customViewGroups = new List<ICustomViewGroup>();
            // The indexer throws for a missing key; GroupTemplates fills all four keys in its
            // constructor, so these lookups succeed for instances built that way.
            CustomViewGroupTemplate group1 = groups[DestinationGroupType.CustomGroup1];
            CustomViewGroupTemplate group2 = groups[DestinationGroupType.CustomGroup2];
            CustomViewGroupTemplate group3 = groups[DestinationGroupType.CustomGroup3];
            CustomViewGroupTemplate group4 = groups[DestinationGroupType.CustomGroup4];

            CreateCustomGroup(group1, customViewGroups);
            CreateCustomGroup(group2, customViewGroups);
            CreateCustomGroup(group3, customViewGroups);
            CreateCustomGroup(group4, customViewGroups);

            InvokeCustomViewGoupsCreated(customViewGroups);
        }

        private void CreateCustomGroup(CustomViewGroupTemplate group, List<ICustomViewGroup> customViewGroups)
        {
            // DestinationView is tested as a bit flag, so a template whose value includes
            // CustomView among other bits still passes, while templates carrying only RibbonTab
            // are left out.
            Predicate<CustomViewToolTemplate> forCustomView = template => (template.DestinationView & DestinationViewType.CustomView) != 0;
            List<CustomViewToolTemplate> templatesForCustomView = group.ToolTemplates.FindAll(forCustomView);

            // A group with no matching templates adds nothing, so the resulting list holds between
            // zero and four groups, and a group's position in it need not match its group number.
            if (templatesForCustomView.Count > 0)
            {
                List<IToolBase> tools = new List<IToolBase>();

                foreach (CustomViewToolTemplate template in templatesForCustomView)
                {
                    CustomViewTool customViewTool = CreateCustomViewTool(template);
                    tools.Add(customViewTool);
                    opCoButtonInstancesManager.Add(template.Program.ProgramName, new CustomViewToolAdapter(customViewTool));
                }

                string groupName = createGroupWithNames ? group.Caption : string.Empty;
                CustomViewGroup customViewGroup = new CustomViewGroup(groupName, tools);
                
                customViewGroups.Add(customViewGroup);
            }
        }

        private CustomViewTool CreateCustomViewTool(CustomViewToolTemplate template)
        {
            CustomViewTool customViewTool = new CustomViewTool(template, managedToolTip);

            if (template.UsesUssd)
            {
                InvokeUssdToolCreated(customViewTool);
            }

            return customViewTool;
        }

        private void InvokeCustomViewGoupsCreated(List<ICustomViewGroup> customViewGroups)
        {
            if (CustomViewGroupsCreated != null)
            {
                CustomViewGroupsCreated(customViewGroups);
            }
        }

        internal event Action<CustomViewTool> UssdToolCreated;
        private void InvokeUssdToolCreated(CustomViewTool tool)
        {
            if (UssdToolCreated != null)
            {
                UssdToolCreated(tool);
            }
        }
    }
}
