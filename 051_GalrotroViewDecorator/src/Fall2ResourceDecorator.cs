/*
 * Gives a tool an image and a caption, preferring the values from a resource provider and falling
 * back to two decorators passed in at construction. The image and the caption fall back
 * independently, so a provider that has only a caption still gets the fallback image.
 */
using System;
using Galrotro.Contracts.Common;


namespace Galrotro.View.Decorator
{
    public class Fall2ResourceDecorator : IToolDecorator
    {
        protected readonly IToolResourceProvider resourceProvider;

        protected readonly IToolDecorator imageDecorator;

        protected readonly IToolDecorator captionDecorator;

        /// <summary>
        /// All three arguments are required, and checking them here lets Decorate use them without
        /// null checks.
        /// </summary>
        public Fall2ResourceDecorator(IToolResourceProvider resourceProvider, IToolDecorator imageDecorator, IToolDecorator captionDecorator)
        {
            if (resourceProvider == null)
            {
                throw new ArgumentNullException("resourceProvider");
            }
            if (imageDecorator == null)
            {
                throw new ArgumentNullException("imageDecorator");
            }
            if (captionDecorator == null)
            {
                throw new ArgumentNullException("captionDecorator");
            }

            this.resourceProvider = resourceProvider;
            this.imageDecorator = imageDecorator;
            this.captionDecorator = captionDecorator;
        }

        public void Decorate(ITool tool)
        {
            if (resourceProvider.Image != null)
            {
                new SmallImageDecorator(resourceProvider.Image).Decorate(tool);
            }
            else
            {
                imageDecorator.Decorate(tool);
            }

            // An empty caption counts as missing, so a provider caption of "" falls back to the
            // fallback decorator rather than blanking the tool.
            if (!string.IsNullOrEmpty(resourceProvider.Caption))
            {
                new CaptionDecorator(resourceProvider.Caption, false, false).Decorate(tool);
            }
            else
            {
                captionDecorator.Decorate(tool);
            }
        }
    }
}
