/*
 * Read-only view of one connection service. It covers the service and bearer types, network,
 * signal strength, current and last State, duration in seconds, and uplink and downlink speeds.
 * LastEventType is its only settable member.
 */
using Galrotro.Base.Contracts;
using Galrotro.Data;

namespace Galrotro.Contracts.Common
{
    public interface IService
    {
        EventType LastEventType { get; set; }

        event MisaliaAction UpdateView;

        event MisaliaAction StateChanged;

        bool IsEnabled { get; }

        ServiceType ServiceType { get; }

        string Network { get; }

        RankModuleType BearerType { get; }

        State LastState { get; }

        SignalStrength Strength { get; }

        State State { get; }

        long ConnectionDurationInSeconds { get; }

        long DownlinkSpeed { get; }

        long UplinkSpeed { get; }
    }
}
