/*
 * The service-side handle on one connected process, identified by ProcessId. Its NotifyAbout
 * methods carry the same names as the events on IL0ProcessToServiceCommunicator.
 * IL0ServiceToProcessMainCommunicator.GetCommunicator returns a handle for a given process id.
 */
using System.Collections.Generic;

namespace Galrotro.Base.Contracts
{
    // calls on WlanPcSetupService side originating from WlanPcSetup side
    public interface IL0ServiceToProcessCommunicator
    {
        int ProcessId { get; }

        bool ActivateCommunication();
        void DeactivateCommunication();
        void NotifyAboutConflictManagerStarted();
        void NotifyAboutConflictManagerStopped(IEnumerable<string> processStartFileNames);
        void NotifyAboutActiveConflicts(IEnumerable<short> deactivated, IEnumerable<short> ignored, IEnumerable<short> found);
        void NotifyAboutDeviceInformationChanged();
        void NotifyAboutUnblockingPinFinished(bool isSuccessful);
        void NotifyAboutChangingRoutingTableFinished(bool isSuccessful, string failureInformation);
        void NotifyAboutSettingIpSixSettingFinished();
    }
}
