/*
 * Read model of one connection service: type, network, bearer, signal, current and previous state,
 * duration and speeds. UpdateView and StateChanged notify listeners, and LastEventType is the only
 * settable member.
 */
using Galrotro.Data;

namespace Galrotro.Gui.Interfaces.Common
{
    public interface IService
    {
        EventType LastEventType { get; set; }
        event System.Action UpdateView;
        event System.Action StateChanged;
        bool IsEnabled { get; }
        ServiceType ServiceType { get; }
        string Network { get; }
        string NetworkName { get; }
        RankModuleType BearerType { get; }
        string BearerTypeDisplayName { get; }
        State LastState { get; }
        SignalStrength Strength { get; }
        State State { get; }
        bool IsActiveState { get; }
        long ConnectionDurationInSeconds { get; }
        long DownlinkSpeed { get; }
        long UplinkSpeed { get; }
    }
}
