/*
 * Picks the connection-type image for WLAN connections from three inputs: whether
 * ExtendedInformation marks a device padlock, whether the connection is connected, and whether it
 * has data. Each padlock choice has its own set of three images. The signal-strength image comes
 * from the shared base-class indexer.
 */
using Galrotro.Contracts.Common;
using Galrotro.Contracts.Model;
using Galrotro.Resources;
using D = Galrotro.Resources.Images;

namespace Galrotro.View.PreferredConnection
{
    sealed class WlanImagesFactory : SignalStrengthImagesFactory, IImagesFactory
    {
        // ReSharper disable InconsistentNaming
        static readonly System.Drawing.Image AirportNotConnectedLocked = D.AirportNotConnectedLocked;
        /// <summary>
        /// These images are static readonly, so each resource is fetched once and shared by all
        /// instances of this factory.
        /// </summary>
        static readonly System.Drawing.Image AirPortLockNoData70X83 = D.AirPort_lock_NO_Data_70x83;
        static readonly System.Drawing.Image AirPortLockConnectedWithData70X83 = D.AirPort_lock_Connected_With_Data_70x83;
        static readonly System.Drawing.Image AirPortConnectedNoData70X83 = D.AirPort_Connected_NO_Data_70x83;
        static readonly System.Drawing.Image AirportConnectedWithData70X83 = D.Airport_Connected_With_Data_70x83;
        static readonly System.Drawing.Image AirportNotConnected = D.AirportNotConnected;

        /// <summary>
        /// mainConnection must not be null. The padlock test is made before the connection state,
        /// so a locked device always gets one of the lock images.
        /// </summary>
        public IStandardViewImages CreateImages(IMainConnection mainConnection)
        {
            var connectionTypeImage = AirportNotConnected;
            // Only an exact DevicePadLock value selects the lock images. Example: padlock,
            // connected and with data gives AirPortLockConnectedWithData70X83; padlock while
            // disconnected gives AirportNotConnectedLocked.
            if (mainConnection.ExtendedInformation == ExtendedInformation.DevicePadLock)
            {
                connectionTypeImage = AirportNotConnectedLocked;
                if (mainConnection.IsConnected)
                {
                    connectionTypeImage = AirPortLockNoData70X83;
                    if (mainConnection.HasData)
                    {
                        connectionTypeImage = AirPortLockConnectedWithData70X83;
                    }
                }
            }
            else
            {
                // Without the padlock, a disconnected connection gets AirportNotConnected,
                // connected without data gets the no-data image, and connected with data gets the
                // with-data image.
                connectionTypeImage = AirportNotConnected;
                if (mainConnection.IsConnected)
                {
                    connectionTypeImage = AirPortConnectedNoData70X83;
                    if (mainConnection.HasData)
                    {
                        connectionTypeImage = AirportConnectedWithData70X83;
                    }
                }
            }

            // A strength outside 0 to 5 falls back to the level 0 image in the base indexer.
            var signalStrengthImage = this[mainConnection.ConnectionStrength];

            return new StandardViewImages(connectionTypeImage, signalStrengthImage);
        }
    }
}
