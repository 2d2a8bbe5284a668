/*
 * Picks the connection-type image for mobile broadband connections from their connected and data
 * state, and pairs it with the shared signal-strength image from the base class.
 */
using Galrotro.Contracts.Model;
using Galrotro.Resources;
using D = Galrotro.Resources.Images;

namespace Galrotro.View.PreferredConnection
{
    sealed class WWANImagesFactory : SignalStrengthImagesFactory, IImagesFactory
    {
        // ReSharper disable InconsistentNaming
        static readonly System.Drawing.Image MobileNotConnected = D.MobileNotConnected;
        /// <summary>
        /// Static readonly, so each resource image is fetched once and shared by every instance.
        /// </summary>
        static readonly System.Drawing.Image Mobile_Connected_No_Data_ani_70x83 = D.Mobile_Connected_No_Data_ani_70x83;
        static readonly System.Drawing.Image Mobile_Connected_With_Data_70x83 = D.Mobile_Connected_With_Data_70x83;

        /// <summary>
        /// Example: a disconnected connection gets MobileNotConnected whatever HasData says;
        /// connected without data gets the animated no-data image; connected with data gets the
        /// with-data image. A strength outside 0 to 5 gives the level 0 image.
        /// </summary>
        public IStandardViewImages CreateImages(IMainConnection mainConnection)
        {
            var connectionTypeImage = MobileNotConnected;
            if (mainConnection.IsConnected)
            {
                connectionTypeImage = Mobile_Connected_No_Data_ani_70x83;
                if (mainConnection.HasData)
                {
                    connectionTypeImage = Mobile_Connected_With_Data_70x83;
                }
            }

            var signalStrengthImage = this[mainConnection.ConnectionStrength];

            return new StandardViewImages(connectionTypeImage, signalStrengthImage);
        }
    }
}
