/*
 * Builds a Spring application context whose resource URIs come from the section element's own
 * children instead of the list the base handler parses. A recursive walk reads esDefine elements,
 * which set the current phase and condition. It keeps resource elements whose esCondition matches
 * and descends into esPhase elements whose name matches the current phase. A filter matches when
 * either side is blank or both are equal.
 */
namespace QUALALIA.InstanceProvider.Impl
{
    using System;
    using System.Collections;
    using System.Xml;
    using Spring.Context;
    using Spring.Context.Support;
    using Spring.Util;

    /// <summary>
    /// Context handler that selects resources by phase and condition.
    /// </summary>
    internal class ContextHandlerSubclass : ContextHandler
    {
        /// <summary>
        /// Kept so that InstantiateContext, whose parameters carry no XML, can walk the section
        /// again.
        /// </summary>
        private readonly XmlElement contextElement;

        /// <summary>
        /// Initializes a new instance of the ContextHandlerSubclass class.
        /// </summary>
        /// <param name="contextElement">The context element.</param>
        public ContextHandlerSubclass(XmlElement contextElement)
        {
            this.contextElement = contextElement;
        }

        protected override IApplicationContext InstantiateContext(IApplicationContext parentContext, object configContext, string contextName, Type contextType, bool caseSensitive, string[] resources)
        {
            // The resources array passed in is discarded. The walk starts with no phase and no
            // condition, so until an esDefine sets them, every esPhase and every conditioned
            // resource matches.
            string[] esResources = ContextHandlerSubclass.GetResources(contextElement, null, null);
            return base.InstantiateContext(parentContext, configContext, contextName, contextType, caseSensitive, esResources);
        }

        /// <summary>
        /// Returns URIs in document order, with a matching phase's resources inserted where that
        /// phase sits. phase and condition are passed by value, so an esDefine inside a phase
        /// affects only the elements after it within that phase.
        /// </summary>
        private static string[] GetResources(XmlNode contextElement, string phase, string condition)
        {
            ArrayList list = new ArrayList(contextElement.ChildNodes.Count);

            foreach (XmlNode node2 in contextElement.ChildNodes)
            {
                XmlElement element = node2 as XmlElement;
                if (element != null)
                {
                    //
                    // Determine the Define Rule
                    //
                    if (element.LocalName == ContextSchemaElements.DefineElement)
                    {
                        if (element.HasAttribute(ContextSchemaElements.DefineConditionAttribute))
                        {
                            // An empty attribute sets the value to empty, which FilterMatch treats
                            // as matching everything.
                            condition = element.GetAttribute(ContextSchemaElements.DefineConditionAttribute);
                        }
                        if (element.HasAttribute(ContextSchemaElements.DefinePhaseAttribute))
                        {
                            phase = element.GetAttribute(ContextSchemaElements.DefinePhaseAttribute);
                        }
                    }

                    //
                    // Determine the Resources referenced
                    //
                    if (element.LocalName == ContextSchemaElements.ResourceElement)
                    {
                        string uri = element.GetAttribute(ContextSchemaElements.URIAttribute);

                        // A resource without a non-blank uri is skipped, whatever its condition.
                        if (StringUtils.HasText(uri))
                        {
                            if (!element.HasAttribute(ContextSchemaElements.ResourceConditionAttribute) ||
                                FilterMatch(element.GetAttribute(ContextSchemaElements.ResourceConditionAttribute), condition))
                            {
                                // add to list
                                list.Add(uri);
                            }
                        }
                    }

                    //
                    // Recursive Walk of esPhase child elements.
                    //
                    if (element.LocalName == ContextSchemaElements.PhaseElement)
                    {
                        // Example: after esDefine phase="test", both esPhase name="test" and an
                        // esPhase with no name are walked, while esPhase name="prod" is skipped
                        // with everything inside it.
                        if (FilterMatch(element.GetAttribute(ContextSchemaElements.PhaseNameAttribute), phase))
                        {
                            string[] resources = GetResources(element, phase, condition);
                            list.AddRange(resources);
                        }
                    }
                }
            }

            // Return the resources
            return (string[])list.ToArray(typeof(string));
        }

        // if no filter or filter is empty, or if element filter value equals the filter, it is a match.
        private static bool FilterMatch(string elementFilter, string configFilter)
        {
            // The comparison is ordinal and case-sensitive, and a whitespace-only value counts as
            // blank because HasText rejects it.
            return !StringUtils.HasText(elementFilter) || !StringUtils.HasText(configFilter) || elementFilter == configFilter;
        }
    }
}
