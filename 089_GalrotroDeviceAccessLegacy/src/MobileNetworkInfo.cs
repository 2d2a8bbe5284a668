/*
 * Holds a snapshot of mobile network data in four groups: carrier, signal strength, roaming and
 * location. Each group has its own change-ticks value, so one object serves all five interface
 * views. The getters are public and the setters internal, so only code in this assembly fills them
 * in. ToString writes every property as Name=value pairs, separated by semicolons, inside square
 * brackets.
 */
namespace Galrotro.DeviceAccess.Legacy
{
    using System.Text;
    
    using Galrotro.Common;
    using Galrotro.Data;
    using Contracts = Galrotro.DeviceAccess.Contracts;

    /// <summary>
    /// Stores information about the mobile network
    /// </summary>
    internal class MobileNetworkInfo :
                                       Contracts.IL1MobileNetworkInfo,
                                       Contracts.IL1MobileNetworkInfoAboutCarrier,
                                       Contracts.IL1MobileNetworkInfoAboutRoaming,
                                       Contracts.IL1MobileNetworkInfoAboutSignalStrength,
                                       Contracts.IL1MobileNetworkInfoAboutLocation
    {
        /// <summary>
        /// The information about the carrier
        /// </summary>
        public int CarrierId { get; internal set; }
        public string Name { get; internal set; }
        public ConnectionType RadioAccessTechnology { get; internal set; }
        public long CarrierChangeTicks { get; internal set; }

        /// <summary>
        /// The signal power
        /// </summary>
        public int SignalStrength { get; internal set; }
        public long SignalStrengthChangeTicks { get; internal set; }

        /// <summary>
        /// The information about roaming
        /// </summary>
        public bool Roaming { get; internal set; }
        public long RoamingChangeTicks { get; internal set; }

        /// <summary>
        /// The location
        /// </summary>
        public string CellId { get; internal set; }
        public string Lac { get; internal set; }
        public string RncId { get; internal set; }
        public long LocationChangeTicks { get; internal set; }

        /// <summary>
        /// Returns the string summary of the information
        /// </summary>
        /// <returns>The string summary</returns>
        public override string ToString()
        {
            StringBuilder buf = new StringBuilder("[CarrierId=");
            // Each format call ends with the next label, and the following call's {0} supplies
            // that label's value. For example, this call ends with "Roaming=" and the next one
            // starts with the Roaming value.
            buf.AppendFormat("{0};Name={1};RadioAccessTechnology={2};CarrierChangeTicks={3};Roaming=",
                CarrierId, Name, RadioAccessTechnology, CarrierChangeTicks);
            buf.AppendFormat("{0};RoamingChangeTicks={1};SignalStrength={2};SignalStrengthChangeTicks=",
                Roaming, RoamingChangeTicks, SignalStrength); 
            // This call closes both the SignalStrengthChangeTicks value left open above and the
            // bracket opened at the start.
            buf.AppendFormat("{0};CellId={1};Lac={2};RncId={3};LocationChangeTicks={4}]",
                SignalStrengthChangeTicks, CellId, Lac, RncId, LocationChangeTicks);
            return buf.ToString();
        }
    }
}
