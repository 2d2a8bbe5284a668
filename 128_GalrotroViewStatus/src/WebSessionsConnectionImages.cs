using System.Collections.Generic;
using System.Drawing;
using Galrotro.Contracts.Common;
using Galrotro.Data;
using Galrotro.Resources;

namespace Galrotro.View.Status
{
    /// <summary>
    /// Contains the Web Session Images sizes
    /// </summary>
    internal sealed class WebSessionsConnectionImages : MobileWlanConnectionImagesBase, IImageProvider
    {
        /// <summary>
        /// Initializes a new instance of the WebSessionsConnectionImages class.
        /// </summary>
        public WebSessionsConnectionImages()
        {
            // Every instance points at the same static dictionaries, so a change made through one
            // instance is seen by all of them.
            this.SmallImage = WebSessionsConnectionImages.smallImages;
            this.LargeImage = WebSessionsConnectionImages.largeImages;
        }

        /// <summary>
        /// Gets the image based on the connection state in the large format (60x81)
        /// </summary>
        public IDictionary<BriefConnectionState, System.Drawing.Image> LargeImage
        {
            // The keys are BriefConnectionState values. Looking up a state that is absent from the
            // map with the indexer throws KeyNotFoundException.
            get;
            private set;
        }

        /// <summary>
        /// Gets the image based on the connection state in the small format (40x54)
        /// </summary>
        public IDictionary<BriefConnectionState, System.Drawing.Image> SmallImage
        {
            // The keys match the large map's four states, so either size can be chosen for the
            // same state.
            get;
            private set;
        }

        /// <summary>
        /// A dictionary of all small web session images
        /// </summary>
        private static readonly Dictionary<BriefConnectionState, Image> smallImages = new Dictionary<BriefConnectionState, Image>()
        {
            {BriefConnectionState.NoData, Images.WebSessions_Not_Connected_40x54},
            {BriefConnectionState.Transferring, Images.WebSessions_Connected_No_Data_ani_40x54},
            {BriefConnectionState.NotConnected, Images.WebSessions_Not_Connected_40x54},
            {BriefConnectionState.Disabled, Images.WebSessions_Disabled_40x54},
        };

        /// <summary>
        /// A dictionary of all large web session images
        /// </summary>
        private static readonly Dictionary<BriefConnectionState, Image> largeImages = new Dictionary<BriefConnectionState, Image>()
        {
            {BriefConnectionState.NoData, Images.WebSessions_Connected_With_Data_60x81},
            {BriefConnectionState.Transferring, Images.WebSessions_Connected_No_Data_ani_60x81},
            {BriefConnectionState.NotConnected, Images.WebSessions_Not_Connected_60x81},
            {BriefConnectionState.Disabled, Images.WebSessions_Disabled_60x81},
        };
    }
}
