/*
 * Sets a toolbar tool's shared caption to text fixed at construction. The text can first be looked
 * up as a key in the string table, then passed through StringsResolverProxy as a term. All of that
 * resolution happens once, in the constructor, and Decorate only writes the stored text.
 */
using System;
using System.Diagnostics;
using Infragistics.Win.UltraWinToolbars;
using Galrotro.Contracts.Common;
using Galrotro.LogEngine;
using Galrotro.Resources;

namespace Galrotro.View.Decorator
{
    public sealed class CaptionDecorator : ResourceResolver, IToolDecorator
    {
        private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Presentation);

        private readonly string caption;

        public CaptionDecorator(string caption)
            : this(caption, false)
        {
        }

        /// <summary>
        /// This form always resolves the caption as a resource key; only the term step is optional.
        /// </summary>
        public CaptionDecorator(string caption, bool resolveTerm)
            : this(caption, true, resolveTerm)
        {
        }

        public CaptionDecorator(string caption, bool resolveResource, bool resolveTerm)
        {
            // A failure in either lookup is logged and swallowed, so the decorator is still built.
            // If the key lookup throws, caption stays null. If the term step throws, caption keeps
            // the text the key lookup returned.
            try
            {
                this.caption = resolveResource ? ResolveString(caption) : caption;
                if (resolveTerm)
                {
                    this.caption = StringsResolverProxy.GetString(this.caption);
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex, "Error while resolving string");
            }
        }

        public void Decorate(ITool tool)
        {
            ToolBase t = tool as ToolBase;

            if (t == null)
            {
                return;
            }

            t.SharedProps.Caption = caption;
        }
    }
}
