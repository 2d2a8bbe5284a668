/*
 * Holds the image that image decorators apply, taken either as an image object or by name from the
 * Images resource table.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using Galrotro.LogEngine;
using Galrotro.Resources;

namespace Galrotro.View.Decorator
{
    public abstract class ImageDecoratorBase
    {
        public Image Image { get; protected set; }

        protected ImageDecoratorBase(Image image)
        {
            if (image == null)
            {
                throw new ArgumentNullException("image");
            }

            Image = image;
        }

        protected ImageDecoratorBase(string image)
        {
            if (string.IsNullOrEmpty(image))
            {
                throw new ArgumentNullException("image");
            }

            // A name with no matching resource is only logged, so Image can be null here even
            // though the other constructor rejects a null image.
            Image = (Image)Images.ResourceManager.GetObject(image);
            if (Image == null)
            {
                LoggerProvider.GetKnownLogger(KnownLoggerType.Presentation).Log(TraceLevel.Error, "ImageDecoratorBase: {0}", image);   
            }
        }
    }
}
