/*
 * Applies its image as the small appearance image of a toolbar tool. Building it from an image or
 * from a resource name is inherited from the base class, and a tool that is not a ToolBase is
 * ignored.
 */
using System.Drawing;
using Infragistics.Win.UltraWinToolbars;
using Galrotro.Contracts.Common;

namespace Galrotro.View.Decorator
{
    public sealed class SmallImageDecorator : ImageDecoratorBase, IToolDecorator
    {
        public SmallImageDecorator(Image image) : base(image)
        {
        }

        public SmallImageDecorator(string image) : base(image)
        {
        }

        public void Decorate(ITool tool)
        {
            ToolBase t = tool as ToolBase;

            if (t == null)
            {
                return;
            }

            t.SharedProps.AppearancesSmall.Appearance.Image = Image;
        }
    }
}
