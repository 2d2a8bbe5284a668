/*
 * Looks up display text by key in the Strings resource table, for callers such as
 * CaptionDecorator.
 */
using System.Diagnostics;
using Galrotro.Base.Contracts;
using Galrotro.LogEngine;
using Galrotro.Resources;

namespace Galrotro.View.Decorator
{
    public class ResourceResolver : IStringResolver
    {
        public string ResolveString(string resource)
        {
            string value = Strings.ResourceManager.GetString(resource);
            // A missing key is logged and then returned as null rather than thrown.
            if (value == null)
            {
                LoggerProvider.GetKnownLogger(KnownLoggerType.Presentation).Log(TraceLevel.Error, "ResourceResolver: " + resource);
            }
            return value;
        }
    }
}
