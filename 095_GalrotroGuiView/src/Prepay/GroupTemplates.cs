/*
 * Keeps one group template per custom group, keyed by DestinationGroupType, with all four created
 * up front from the captions passed in.
 */
using System.Collections.Generic;

namespace Galrotro.Gui.View.Prepay
{

    internal sealed class GroupTemplates
    {
        private readonly Dictionary<DestinationGroupType, CustomViewGroupTemplate> groups;

        internal CustomViewGroupTemplate this[DestinationGroupType destinationGroup]
        {
            // Throws KeyNotFoundException for any value other than the four keys added in the
            // constructor.
            get { return groups[destinationGroup]; }
        }

        internal GroupTemplates(string customViewGroupName1, string customViewGroupName2, string customViewGroupName3, string customViewGroupName4)
        {
            groups = new Dictionary<DestinationGroupType, CustomViewGroupTemplate>(4);

            groups.Add(DestinationGroupType.CustomGroup1, new CustomViewGroupTemplate(customViewGroupName1, DestinationGroupType.CustomGroup1));
            groups.Add(DestinationGroupType.CustomGroup2, new CustomViewGroupTemplate(customViewGroupName2, DestinationGroupType.CustomGroup2));
            groups.Add(DestinationGroupType.CustomGroup3, new CustomViewGroupTemplate(customViewGroupName3, DestinationGroupType.CustomGroup3));
            groups.Add(DestinationGroupType.CustomGroup4, new CustomViewGroupTemplate(customViewGroupName4, DestinationGroupType.CustomGroup4));
        }

        internal void Add(CustomViewToolTemplate template)
        {
            // Routes a tool template by its own DestinationGroup, so a template with an
            // unregistered group value throws here rather than being dropped.
            CustomViewGroupTemplate group = groups[template.DestinationGroup];
            group.AddTemplate(template);
        }
    }
}
