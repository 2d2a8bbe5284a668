/*
 * Shows a small status icon with a tooltip, picked from a connection's extended information: a
 * home-zone indicator, a padlock for airport encryption, or nothing. Update sets the image and
 * tooltip text. When the image changes, the OnImageChanged override hides the element for no
 * image, or shows it sized to the image.
 */
using System.Drawing;

using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Resources;
using Galrotro.View.Shared;

namespace Galrotro.Gui.View.Status
{
    internal sealed class ExtendedConnectionInformationUIElement : LabelledImage
    {
        /// <summary>
        /// Both icons are loaded once and shared by every instance, so each Update assigns the same
        /// image objects.
        /// </summary>
        private static readonly Image HomeZoneIndicator = Images.HomeZone_indicator;
        private static readonly Image AirportEncryptionPadlock = Images.Airport_encryption_padlock;

        internal void Update(IMainConnection connection)
        {
            switch (connection.ExtendedInformation)
            {

                case ExtendedInformation.Homezone:
                    Image = HomeZoneIndicator;
                    TooltipText = StringsResolverProxy.GetString(Strings.TooltipHomezoneSymbol);
                    break;

                case ExtendedInformation.AirportEncryption:
                    Image = AirportEncryptionPadlock;
                    TooltipText = StringsResolverProxy.GetString(Strings.TooltipSecureWLANSymbol);
                    break;

                // FullWlan gets no symbol, the same as any unlisted value, so the element ends up
                // hidden.
                case ExtendedInformation.FullWlan:
                    Image = null;
                    TooltipText = null;
                    break;

                default:
                    Image = null;
                    TooltipText = null;
                    break;
            }
        }

        protected override void OnImageChanged(Image newValue)
        {
            // The base handling runs first, then visibility and size are adjusted.
            base.OnImageChanged(newValue);
            if (Image == null)
            {
                Visible = false;
                return;
            }

            Visible = true;
            // The element takes the icon's own pixel size, so switching icons also resizes it.
            Size = Image.Size;
        }

        internal ExtendedConnectionInformationUIElement(
                UIElement parentElement,
                IManagedToolTipLogicModel managedToolTip)
            : base(parentElement, managedToolTip)
        {

        }
    }
}
