/*
 * Mutable snapshot of the network the device is on, in four groups: carrier, roaming, signal
 * strength and location. Each group has its own change-ticks value and is exposed through a
 * separate interface. The setters are internal, so this assembly updates the snapshot in place.
 * Copy gives out a separate object, so later updates to the original do not show in it. Connection
 * is an internal handle that belongs to no interface.
 */
using System.Text;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.Data;
using Galrotro.Jalnetia.Contracts;

namespace Galrotro.DeviceAccess.Jalnetia
{
    internal class MobileNetworkInfo : IL1MobileNetworkInfo, IL1MobileNetworkInfoAboutCarrier,
        IL1MobileNetworkInfoAboutRoaming, IL1MobileNetworkInfoAboutSignalStrength, IL1MobileNetworkInfoAboutLocation
    {
        public int CarrierId
        {
            get;
            internal set;
        }

        public string Name
        {
            get;
            internal set;
        }

        public ConnectionType RadioAccessTechnology
        {
            get;
            internal set;
        }

        public long CarrierChangeTicks
        {
            get;
            internal set;
        }

        public bool Roaming
        {
            get;
            internal set;
        }

        public NetworkSwitchingType SwitchingInRoaming
        {
            get;
            internal set;
        }

        public long RoamingChangeTicks
        {
            get;
            internal set;
        }

        public int SignalStrength
        {
            get;
            internal set;
        }

        public long SignalStrengthChangeTicks
        {
            get;
            internal set;
        }

        public string CellId
        {
            get;
            internal set;
        }

        public string Lac
        {
            get;
            internal set;
        }

        public string RncId
        {
            get;
            internal set;
        }

        public long LocationChangeTicks
        {
            get;
            internal set;
        }

        /// <summary>
        /// This handle is not reachable through the implemented interfaces, and ToString reports
        /// only whether it is set.
        /// </summary>
        internal IJalnetiaConnection Connection
        {
            get;
            set;
        }

        /// <summary>
        /// A copy of all values, so that an update does not change an object already handed out.
        /// </summary>
        internal MobileNetworkInfo Copy()
        {
            // MemberwiseClone is shallow: numbers and enums are duplicated, while the strings and
            // the Connection reference point at the same objects as the original.
            return (MobileNetworkInfo)MemberwiseClone();
        }

        public override string ToString()
        {
            // The 240 is an initial capacity only. Each format call ends with the next label,
            // whose value opens the following call. Null strings such as CellId, Lac or RncId are
            // written as empty.
            StringBuilder builder = new StringBuilder("[CarrierId=", 240);
            builder.AppendFormat(
                "{0};Name={1};RadioAccessTechnology={2};CarrierChangeTicks={3};Roaming=", CarrierId.ToString(), this.Name,
                RadioAccessTechnology.ToString(), this.CarrierChangeTicks.ToString());
            builder.AppendFormat("{0};SwitchingInRoaming={1};RoamingChangeTicks={2};SignalStrength=",
                this.Roaming.ToString(), this.SwitchingInRoaming.ToString(), this.RoamingChangeTicks.ToString());
            builder.AppendFormat("{0};SignalStrengthChangeTicks={1};CellId={2};Lac={3};RncId={4};LocationChangeTicks=", 
                this.SignalStrength.ToString(), this.SignalStrengthChangeTicks.ToString(), this.CellId, Lac, RncId);
            builder.AppendFormat("{0};Connection=", LocationChangeTicks.ToString());

            // Connection prints as NULL or NOT NULL, never its contents.
            if (this.Connection != null)
            {
                builder.Append("NOT ");
            }

            builder.Append("NULL]");

            return builder.ToString();
        }
    }
}
