/*
 * The service-wide entry point for all processes, where requests from the processes arrive as
 * events. Most events start with an int, as ProcessStarted and ProcessStopped do. That int fits
 * the processId that GetCommunicator takes to reach the matching per-process reply channel. The
 * two Save methods return bool for success.
 */
using System;
using System.Collections.Generic;

namespace Galrotro.Base.Contracts
{
    // mixed calls
    public interface IL0ServiceToProcessMainCommunicator
    {
        event Action<int, string, string> ProcessStarted;
        event Action<int> ProcessStopped;
        event Action<int, IL0UnblockingPinInfo> UnblockingPinRequested;
        event Action<int, IL0NetworkAdapterConfigData> SettingIpSettingsRequested;
        event Action StartingWlanServiceRequested;
        event Action<int> StartingConflictManagerRequested;
        event Action<bool> StoppingConflictManagerRequested;
        event Action<int, IEnumerable<short>> ConflictsToBeDeactivated;
        event Action<int, IEnumerable<short>> ConflictsToBeIgnored;
        event Action<int> ConflictsToBeTracked;
        event Action<int, IEnumerable<IL0RoutingTableCommand>> ChangingRoutingTableRequested;
        event Action<int, Guid, bool> SettingIpSixSettingRequested;
        event Action<Guid> MovingRndisBindingPathAfterRequested;
        event Action ConfiguringWlanApiSecurityRequested;

        IL0ServiceToProcessCommunicator GetCommunicator(int processId);
        /// <summary>
        /// Device information stored here has the same type that LoadCurrentDeviceInformation hands
        /// back on the process side.
        /// </summary>
        bool SaveCurrentDeviceInformation(IL0CurrentDeviceInformation deviceInformation);
        bool SaveSpecificConflictInformation(IL0ConflictingApplicationBlock conflictInformation);
    }
}
