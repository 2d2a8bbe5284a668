/*
 * Supplies WLAN status images in two sizes, keyed by BriefConnectionState, and inherits the
 * signal-strength image lookup from MobileWlanConnectionImagesBase. Two static dictionaries with
 * four entries each are built once, when the type is initialized. The constructor points the
 * instance's SmallImage and LargeImage properties at them, so every instance hands out the same
 * two dictionary objects. A caller picks the dictionary for the size it needs and indexes it by
 * the current state.
 */
using System.Collections.Generic;
using System.Drawing;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Resources;
using Galrotro.View.Shared;

namespace Galrotro.Gui.View.Status
{
    /// <summary>
    /// Meets IImageProvider by pairing the inherited GetSignalStrengthImage with the two
    /// state-image dictionaries; it keeps no other state of its own.
    /// </summary>
    internal sealed class AirportConnectionImages : MobileWlanConnectionImagesBase, IImageProvider
    {
        /// <summary>
        /// Static field initializers have already run before any instance constructor, so both
        /// dictionaries are fully populated when assigned here. No copy is made: the properties
        /// refer to the shared static objects.
        /// </summary>
        public AirportConnectionImages()
        {
            SmallImage = smallImages;
            LargeImage = largeImages;
        }

        #region IImageProvider Members

        /// <summary>
        /// Typed as IDictionary with a private setter, so callers can read and index it. Because it
        /// is the shared static dictionary, an entry changed through one instance is seen through
        /// every instance.
        /// </summary>
        public IDictionary<BriefConnectionState, Image> LargeImage { get; private set; }

        /// <summary>
        /// Has the same four keys as LargeImage. Indexing with a state outside ConnectedWithData,
        /// ConnectedNoData, NotConnected and WlanDisabled throws KeyNotFoundException, while
        /// TryGetValue returns false.
        /// </summary>
        public IDictionary<BriefConnectionState, Image> SmallImage { get; private set; }

        #endregion

        /// <summary>
        /// Holds the resources whose names end in 40x54, one per state. These go through a
        /// collection initializer, so a repeated key here would throw ArgumentException and make
        /// type initialization fail.
        /// </summary>
        private static readonly Dictionary<BriefConnectionState, Image> smallImages = new Dictionary<BriefConnectionState, Image>
                                                                                          {
                                                                                              {
                                                                                                  BriefConnectionState
                                                                                                  .ConnectedWithData,
                                                                                                  Images
                                                                                                  .WLAN_Connected_With_Data_40x54
                                                                                              },
                                                                                              {
                                                                                                  BriefConnectionState
                                                                                                  .ConnectedNoData,
                                                                                                  Images
                                                                                                  .WLAN_Connected_No_Data_40x54
                                                                                              },
                                                                                              {
                                                                                                  BriefConnectionState
                                                                                                  .NotConnected,
                                                                                                  Images
                                                                                                  .WLAN_Not_Connected_40x54
                                                                                              },
                                                                                              {
                                                                                                  BriefConnectionState
                                                                                                  .WlanDisabled,
                                                                                                  Images
                                                                                                  .WLAN_Disabled_40x54
                                                                                              }
                                                                                          };

        /// <summary>
        /// Keep these keys in step with smallImages: a state added to only one of the dictionaries
        /// resolves for that size and fails lookup for the other.
        /// </summary>
        private static readonly Dictionary<BriefConnectionState, Image> largeImages = new Dictionary<BriefConnectionState, Image>
                                                                                          {
                                                                                              {
                                                                                                  BriefConnectionState
                                                                                                  .ConnectedWithData,
                                                                                                  Images
                                                                                                  .WLAN_Connected_With_Data_60x81
                                                                                              },
                                                                                              {
                                                                                                  BriefConnectionState
                                                                                                  .ConnectedNoData,
                                                                                                  Images
                                                                                                  .WLAN_Connected_No_Data_60x81
                                                                                              },
                                                                                              {
                                                                                                  BriefConnectionState
                                                                                                  .NotConnected,
                                                                                                  Images
                                                                                                  .WLAN_Not_Connected_60x81
                                                                                              },
                                                                                              {
                                                                                                  BriefConnectionState
                                                                                                  .WlanDisabled,
                                                                                                  Images
                                                                                                  .
                                                                                                  WLAN_Disabled_60x81
                                                                                              }
                                                                                          };
    }
}
