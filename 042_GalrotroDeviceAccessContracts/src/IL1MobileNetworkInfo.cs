/*
 * Mobile network details: descriptions of networks from an availability query, plus the current
 * carrier, roaming state, signal strength and cell location, each with its own change ticks.
 */
using System;
using Galrotro.Data;

namespace Galrotro.DeviceAccess.Contracts
{
    public enum L1NetworkStatus
    {
        Unknown,
        Current,
        Available,
        NotAllowed,
        Locked,

        // Names the core uses
        Forbidden = NotAllowed,
        /// <summary>
        /// Unavailable equals Unknown (0) and Forbidden equals NotAllowed (3). Enum.ToString on
        /// such a value may print either name, so compare values, not strings.
        /// </summary>
        Unavailable = Unknown,
    }

    /// <summary>
    /// Has the same first three fields as the carrier part below, with a Status in place of change
    /// ticks.
    /// </summary>
    public interface IL1MobileNetworkDescription
    {
        Int32 CarrierId { get; }
        String Name { get; }
        ConnectionType RadioAccessTechnology { get; }
        L1NetworkStatus Status { get; }
    }

    public interface IL1MobileNetworkInfoAboutCarrier
    {
        Int32 CarrierId { get; }
        String Name { get; }
        ConnectionType RadioAccessTechnology { get; }
        Int64 CarrierChangeTicks { get; }
    }

    public interface IL1MobileNetworkInfoAboutRoaming
    {
        Boolean Roaming { get; }
        Int64 RoamingChangeTicks { get; }
    }

    public interface IL1MobileNetworkInfoAboutSignalStrength
    {
        Int32 SignalStrength { get; }
        Int64 SignalStrengthChangeTicks { get; }
    }

    public interface IL1MobileNetworkInfoAboutLocation
    {
        String CellId { get; }
        String Lac { get; }
        String RncId { get; }
        Int64 LocationChangeTicks { get; }
    }
}
