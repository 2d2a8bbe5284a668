/*
 * Configuration section handler that wraps the section element in ContextHandlerSubclass and
 * delegates to it, so resources are chosen by phase and condition.
 */
namespace QUALALIA.InstanceProvider.Impl
{
    using System.Configuration;
    using System.Xml;
    using Spring.Context;
    using Spring.Context.Support;
    using Spring.Util;

    public class SpringContextHandler: IConfigurationSectionHandler
    {
        public object Create(object parent, object configContext, XmlNode section)
        {
            // The as cast yields null when the section is not an element.
            var contextHandler = new ContextHandlerSubclass(section as XmlElement);
            
            return contextHandler.Create(parent, configContext, section);
        }
    }
}
