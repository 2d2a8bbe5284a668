/*
 * The process-side end of a link to the service: commands go out as methods and replies come back
 * as events. UnblockPin, ChangeRoutingTable and SetIpSixSetting each pair by name with a Finished
 * event. Conflicts are identified by short ids, and ActiveConflictsChanged has the same shape as
 * the deactivated, ignored and found lists of
 * IL0ServiceToProcessCommunicator.NotifyAboutActiveConflicts.
 */
using System;
using System.Collections.Generic;

namespace Galrotro.Base.Contracts
{
    // calls on WlanPcSetup side originating from WlanPcSetupService side
    public interface IL0ProcessToServiceCommunicator
    {
        event Action ConflictManagerStarted;
        event Action<IEnumerable<string>> ConflictManagerStopped;
        event Action<bool> UnblockingPinFinished;
        event Action<bool> ChangingRoutingTableFinished;
        event Action DeviceInformationChanged;
        event Action<IEnumerable<short>, IEnumerable<short>, IEnumerable<short>> ActiveConflictsChanged;
        event Action SettingIpSixSettingFinished;

        void DeactivateAllConflicts();
        void IgnoreAllConflicts();
        void NotifyAboutAllConflicts();
        /// <summary>
        /// Takes two id lists, one of conflicts to deactivate and one of conflicts to ignore.
        /// </summary>
        void ManageConflicts(IEnumerable<short> deactivated, IEnumerable<short> ignored);
        void StartConflictManagerInDeactivateMode();
        void StartConflictManagerInIgnoreMode();
        void StartConflictManagerInNotifyMode();
        void StopConflictManager(bool withReactivation);
        void UnblockPin(string imei, string puk, string newPin);
        void ChangeRoutingTable(IEnumerable<IL0RoutingTableCommand> commands);
        void SetIpSettings(IL0NetworkAdapterConfigData configData);
        void SetIpSixSetting(Guid instanceId, bool enable);
        void MoveRndisBindingPathAfter(Guid instanceId);
        /// <summary>
        /// Returns success as a bool and delivers the information through the out parameter.
        /// </summary>
        bool LoadCurrentDeviceInformation(out IL0CurrentDeviceInformation deviceInformation);
        /// <summary>
        /// Takes a caller-supplied list rather than returning one, and the bool reports success.
        /// </summary>
        bool LoadSpecificConflictInformation(IList<IL0ConflictingApplicationInfo> conflictInformation);
        void StartWlanService();
    }
}
