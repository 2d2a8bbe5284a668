using Galrotro.Data;

namespace Galrotro.DeviceAccess.Contracts
{
    /// <summary>
    /// Everything known about the current mobile network: carrier, roaming, signal strength and
    /// cell location, each group stamped with its own change ticks.
    /// </summary>
    public interface IL1MobileNetworkInfo : IL1MobileNetworkInfoAboutCarrier, IL1MobileNetworkInfoAboutRoaming,
        IL1MobileNetworkInfoAboutSignalStrength, IL1MobileNetworkInfoAboutLocation
    {
        /// <summary>
        /// Which switching the network offers while roaming; read only when Roaming is true.
        /// </summary>
        NetworkSwitchingType SwitchingInRoaming { get; }
    }
}
