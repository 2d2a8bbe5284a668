/*
 * Picks the large WLAN image from the connection's lock state, whether it is connected and whether
 * it has data. It pairs that image with a signal-strength image taken from the base class indexer.
 */
using Galrotro.Resources;
using Galrotro.View.Shared.Tray;

namespace Galrotro.View.PreferredConnection
{
	internal sealed class WLANImagesFactory : SignalStrengthImagesFactory
	{
		public IStandardViewImages CreateImages(Contracts.Model.IMainConnection mainConnection)
		{
            System.Drawing.Image wlan;
            // The locked branch mirrors the unlocked one; for example, locked, connected and with
            // data gives the locked connected-with-data image, and when not connected HasData is
            // never checked.
            if (mainConnection.ExtendedInformation == Contracts.Common.ExtendedInformation.NotConnectedLocked)
            {
                wlan = Images.AirportNotConnectedLocked;
                if (mainConnection.IsConnected)
                {
                    wlan = Images.AirPort_lock_NO_Data_70x83;
                    if (mainConnection.HasData)
                        wlan = Images.AirPort_lock_Connected_With_Data_70x83;
                }
            }
            else
            {
                wlan = Images.AirportNotConnected;
                if (mainConnection.IsConnected)
                {
                    wlan = Images.AirPort_Connected_NO_Data_70x83;
                    if (mainConnection.HasData)
                        wlan = Images.Airport_Connected_With_Data_70x83;
                }
            }
            // The signal image comes from the inherited indexer, keyed by ConnectionStrength.
            return new StandardViewImages(wlan, this[mainConnection.ConnectionStrength]);
		}
	}
}
