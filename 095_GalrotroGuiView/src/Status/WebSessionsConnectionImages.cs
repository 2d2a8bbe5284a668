/*
 * Supplies web-sessions connection images for each brief connection state in two sizes. Both maps
 * are static and shared by every instance. The constructor only points the two properties at them.
 */
namespace Galrotro.Gui.View.Status
{
    using System.Collections.Generic;
    using System.Drawing;

    using Galrotro.Data;
    using Galrotro.Gui.Interfaces.Common;
    using Galrotro.Resources;
    using Galrotro.View.Shared;

    internal sealed class WebSessionsConnectionImages : MobileWlanConnectionImagesBase, IImageProvider
    {
        /// <summary>
        /// The map keys cover four states, so a lookup with any other state finds no image.
        /// </summary>
        private static readonly Dictionary<BriefConnectionState, Image> smallImages = new Dictionary<BriefConnectionState, Image>
        {
            { BriefConnectionState.ConnectedWithData, Images.WebSessions_Not_Connected_40x54 },
            { BriefConnectionState.ConnectedNoData, Images.WebSessions_Connected_No_Data_ani_40x54 },
            { BriefConnectionState.Disconnected, Images.WebSessions_Not_Connected_40x54 },
            { BriefConnectionState.Disabled, Images.WebSessions_Disabled_40x54 }
        };

        private static readonly Dictionary<BriefConnectionState, Image> largeImages = new Dictionary<BriefConnectionState, Image>
        {
            { BriefConnectionState.ConnectedWithData, Images.WebSessions_Connected_With_Data_60x81 },
            { BriefConnectionState.ConnectedNoData, Images.WebSessions_Connected_No_Data_ani_60x81 },
            { BriefConnectionState.Disconnected, Images.WebSessions_Not_Connected_60x81 },
            { BriefConnectionState.Disabled, Images.WebSessions_Disabled_60x81 }
        };

        public WebSessionsConnectionImages()
        {
            this.SmallImage = smallImages;
            this.LargeImage = largeImages;
        }

        public IDictionary<BriefConnectionState, Image> LargeImage { get; private set; }

        public IDictionary<BriefConnectionState, Image> SmallImage { get; private set; }
    }
}
