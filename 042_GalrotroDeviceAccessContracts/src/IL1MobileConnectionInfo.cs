/*
 * Connection state and data counters for a mobile link, each paired with its own change ticks
 * value.
 */
using System;
using Galrotro.Base.Contracts;

namespace Galrotro.DeviceAccess.Contracts
{
    public enum L1ConnectionState
    {
        Unknown,
        Connected,
        Disconnected,
        Connecting,
        Disconnecting,

        // Names the core uses
        NoConnection = Disconnected,
        /// <summary>
        /// PdpContextIsActivated equals Connected (1), and NoConnection equals Disconnected (2), so
        /// the aliases compare equal to those states.
        /// </summary>
        PdpContextIsActivated = Connected,
    }

    public interface IL1MobileConnectionInfoAboutData
    {
        Int64 DataDownload { get; }
        Int64 DataUpload { get; }
        Int64 DataChangeTicks { get; }
    }

    public interface IL1MobileConnectionInfoAboutState
    {
        L1ConnectionState State { get; }
        Int64 StateChangeTicks { get; }
    }
}
