/*
 * Supplies the mobile connection images: a small and a large image for each of the four brief
 * connection states. Each state has its own image in both tables. The tables are static and shared
 * by all instances.
 */
namespace Galrotro.Gui.View.Status
{
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing;
    using Galrotro.Gui.Interfaces.Common;
    using Galrotro.Resources;

    internal sealed class MobileConnectionImages : MobileWlanConnectionImagesBase, IImageProvider
    {
        private static readonly Dictionary<BriefConnectionState, Image> smallImages
            = new Dictionary<BriefConnectionState, Image> {
               { BriefConnectionState.Connected, Images.Mobile_Connected_With_Data_40x54 },
               { BriefConnectionState.ConnectedWithoutData, Images.Mobile_Connected_No_Data_ani_40x54 },
               { BriefConnectionState.NotConnected, Images.Mobile_Not_Connected_40x54 },
               { BriefConnectionState.Disabled, Images.Mobile_Disabled_40x54 }
            };

        private static readonly Dictionary<BriefConnectionState, Image> largeImages
            = new Dictionary<BriefConnectionState, Image> {
               { BriefConnectionState.Connected, Images.Mobile_Connected_With_Data_60x81 },
               { BriefConnectionState.ConnectedWithoutData, Images.Mobile_Connected_No_Data_ani_60x81 },
               { BriefConnectionState.NotConnected, Images.Mobile_Not_Connected_60x81 },
               { BriefConnectionState.Disabled, Images.Mobile_Disabled_60x81 }
            };

        /// <summary>
        /// The properties point at the static tables themselves, so every instance hands out the
        /// same dictionaries.
        /// </summary>
        public MobileConnectionImages()
        {
            this.LargeImage = largeImages;
            this.SmallImage = smallImages;
        }

        public IDictionary<BriefConnectionState, Image> LargeImage { get; private set; }

        public IDictionary<BriefConnectionState, Image> SmallImage { get; private set; }
    }
}
