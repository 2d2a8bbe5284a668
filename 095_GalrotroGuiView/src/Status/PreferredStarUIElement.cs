/*
 * Shows a star while the main connection is marked preferred and hides itself otherwise. Update
 * only swaps the image. OnImageChanged turns that change into visibility and size, taking the
 * image's own size. The 40 by 40 size set in the constructor holds until an image arrives.
 */
namespace Galrotro.Gui.View.Status
{
    using System.Drawing;
    using System.Windows.Forms;
    using Galrotro.Gui.Interfaces.Common;
    using Galrotro.Gui.Interfaces.Model;
    using Galrotro.Resources;
    using Galrotro.View.Shared;

    internal class PreferredStarUIElement : LabelledImage
    {
        private static readonly System.Drawing.Image PreferredAirPortStar = Images.Preferred_AirPort_star;

        internal void Update(IMainConnection connection)
        {
            this.Image = connection.IsPreferred ?
                PreferredAirPortStar : null;
        }

        protected override void OnImageChanged(Image newValue)
        {
            base.OnImageChanged(newValue);

            // Clearing the image, as Update does for a connection that is not preferred, hides the
            // element.
            if (this.Image is null)
            {
                Visible = false;
            }
            else
            {
                Visible = true;
                this.Size = this.Image.Size;
            }
        }

        internal PreferredStarUIElement(UIElement parentElement, IManagedToolTipLogicModel managedToolTip)
            : base(parentElement, managedToolTip)
        {
            TooltipText = StringsResolverProxy.GetString(Strings.TooltipPreferredWLANSymbol);
            
            this.ImageLayout = ImageLayout.Center;
            this.Size = new System.Drawing.Size(40, 40);
        }
    }
}
