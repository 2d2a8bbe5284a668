using System.Collections.Generic;
using System.Drawing;
using Galrotro.Contracts.Common;
using Galrotro.Data;

namespace Galrotro.View.Status
{
    /// <summary>
    /// The interface for the class responsible to provide connection type related images to the status bar
    /// </summary>
    public interface IImageProvider
    {
        /// <summary>
        /// Returns an image based on the given signal strength
        /// </summary>
        /// <param name="signalStrength">The signal strength value</param>
        /// <returns>An image corresponding to the given signal strength</returns>
        System.Drawing.Image GetSignalStrengthImage(SignalStrength signalStrength);

        /// <summary>
        /// Gets the image based on the connection state in the large format (60x81)
        /// </summary>
        IDictionary<BriefConnectionState, Image> LargeImage
        {
            // Implementers return a map keyed by connection state. Callers using the indexer get
            // KeyNotFoundException for any state not in the map.
            get;
        }

        /// <summary>
        /// Gets the image based on the connection state in the small format (40x54)
        /// </summary>
        IDictionary<BriefConnectionState, Image> SmallImage
        {
            // This map should hold the same states as LargeImage, so a caller can switch sizes
            // without checking keys again.
            get;
        }
    }
}
