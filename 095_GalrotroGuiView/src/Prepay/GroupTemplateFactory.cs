/*
 * Sorts programs into the four custom groups as tool templates and announces the filled set.
 * CreateGroups skips programs whose UsesUssd is set unless allowUssdTools is true. It expands each
 * remaining program into zero or more templates according to its CreateIn flags and adds each
 * template to the shared GroupTemplates. It then raises GroupTemplatesCreated with that same
 * instance. The set and the key counter live as long as the factory, so a second call to
 * CreateGroups adds to the earlier results and continues the key numbering.
 */
using System;
using System.Collections.Generic;

using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;

namespace Galrotro.Gui.View.Prepay
{
    internal sealed class GroupTemplateFactory
    {
	    internal event Action<GroupTemplates> GroupTemplatesCreated;
        private readonly GroupTemplates groupTemplates;
        /// <summary>
        /// Incremented every time GeneratedKey is read, giving each template a distinct suffix
        /// across all programs and calls.
        /// </summary>
        private int toolKeyDiscriminator = 0;
        
		internal GroupTemplateFactory(string customViewGroupName1, string customViewGroupName2, string customViewGroupName3, string customViewGroupName4)
        {
            groupTemplates = new GroupTemplates(customViewGroupName1, customViewGroupName2, customViewGroupName3, customViewGroupName4);
        }

	    internal void CreateGroups(IEnumerable<IProgram> programs, Action<IProgram> executor, bool allowUssdTools)
        {
            // A null sequence returns without raising GroupTemplatesCreated; an empty one still
            // raises it.
            if (programs == null)
                return;

            foreach (IProgram program in programs)
            {
				if (!program.UsesUssd || allowUssdTools)
				{
	                foreach (CustomViewToolTemplate template in CreateTemplates(program, executor))
	                {
	                    groupTemplates.Add(template);
	                }
                }
            }

            InvokeGroupsCreated();
        }

        /// <summary>
        /// Each set CreateIn flag yields one template, so a program can land in several groups and
        /// in both views. The flags map in pairs: flags numbered 2 to 5 go to CustomGroup1 to
        /// CustomGroup4, with the LegacyToolbar1 flag giving a RibbonTab template and the
        /// CustomView flag giving a CustomView template.
        /// </summary>
        private IEnumerable<CustomViewToolTemplate> CreateTemplates(IProgram program, Action<IProgram> executor)
        {
            L0Destination createIn = program.CreateIn;

            if ((createIn & L0Destination.LegacyToolbar1CustomGroup2) != 0)
            {
                yield return new CustomViewToolTemplate(program, GeneratedKey, executor, DestinationViewType.RibbonTab, DestinationGroupType.CustomGroup1);
            }

            if ((createIn & L0Destination.CustomViewCustomGroup2) != 0)
            {
                yield return new CustomViewToolTemplate(program, GeneratedKey, executor, DestinationViewType.CustomView, DestinationGroupType.CustomGroup1);
            }

            if ((createIn & L0Destination.LegacyToolbar1CustomGroup3) != 0)
            {
                yield return new CustomViewToolTemplate(program, GeneratedKey, executor, DestinationViewType.RibbonTab, DestinationGroupType.CustomGroup2);
            }

            if ((createIn & L0Destination.CustomViewCustomGroup3) != 0)
            {
                yield return new CustomViewToolTemplate(program, GeneratedKey, executor, DestinationViewType.CustomView, DestinationGroupType.CustomGroup2);
            }

            if ((createIn & L0Destination.LegacyToolbar1CustomGroup4) != 0)
            {
                yield return new CustomViewToolTemplate(program, GeneratedKey, executor, DestinationViewType.RibbonTab, DestinationGroupType.CustomGroup3);
            }

            if ((createIn & L0Destination.CustomViewCustomGroup4) != 0)
            {
                yield return new CustomViewToolTemplate(program, GeneratedKey, executor, DestinationViewType.CustomView, DestinationGroupType.CustomGroup3);
            }

            if ((createIn & L0Destination.LegacyToolbar1CustomGroup5) != 0)
            {
                yield return new CustomViewToolTemplate(program, GeneratedKey, executor, DestinationViewType.RibbonTab, DestinationGroupType.CustomGroup4);
            }

            if ((createIn & L0Destination.CustomViewCustomGroup5) != 0)
            {
                yield return new CustomViewToolTemplate(program, GeneratedKey, executor, DestinationViewType.CustomView, DestinationGroupType.CustomGroup4);
            }
        }

        private string GeneratedKey
        {
            get
            {
                // Reading this property changes state: the first three reads give
                // CustomRibbonTab.Default0, Default1 and Default2. Because CreateTemplates is an
                // iterator, keys are drawn only as its templates are enumerated.
                return string.Format("CustomRibbonTab.Default{0}", toolKeyDiscriminator++);
            }
        }

        private void InvokeGroupsCreated()
        {
            if (GroupTemplatesCreated != null)
            {
                GroupTemplatesCreated(groupTemplates);
            }
        }
    }
}
