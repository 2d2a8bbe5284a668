using System.Diagnostics.CodeAnalysis;
using System.Drawing;

namespace Galrotro.View.PreferredConnection
{
    /// <summary>
    /// This is the public interface for the standard view images.
    /// </summary>
    public interface IStandardViewImages
    {
        /// <summary>
        /// Retrieves the connection type image.
        /// </summary>
        Image ConnectionType { [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Type")] get; }

        /// <summary>
        /// Retrieves the signal strength image.
        /// </summary>
        Image SignalStrength { get; }
    }

    /// <summary>
    /// Defines a pair of images for the big standard view standart.
    /// </summary>
    sealed class StandardViewImages : IStandardViewImages
    {
        /// <summary>
        /// Immutable pair of images for one connection state; either image may be null if the
        /// caller passes null.
        /// </summary>
        public StandardViewImages(Image connectionType, Image signalStrength)
        {
            ConnectionType = connectionType;
            SignalStrength = signalStrength;
        }


        public Image ConnectionType { get; private set; }

        public Image SignalStrength { get; private set; }
    }
}
