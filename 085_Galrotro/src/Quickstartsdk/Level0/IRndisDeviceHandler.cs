/*
 * Declares the DeviceOperation values and the IRndisDeviceHandler contract. The contract covers
 * reading device data, running a DeviceOperation, listing and selecting profiles, polling new
 * events, exchanging USSD messages and fetching a security token. Token can only be set, not read
 * back.
 */
using System.Collections.Generic;
using CommonObjects.Level0;

namespace Quickstartsdk.Level0
{
    internal enum DeviceOperation
    {
        Connect, Disconnect, 
        Reboot, ResetDataCounters, RestoreFactorySettings
    }

    internal interface IRndisDeviceHandler
    {
        string Token { set; }
        QuickStartDeviceData GetQuickStartDeviceInfo();

        bool ExecuteDeviceOperation(DeviceOperation operation);

        List<QsProfile> QueryProfiles();

        bool SelectProfile(string apn, global::Galrotro.Jalnetia.Contracts.IJalnetiaProfile jalnetiaProfile);

        List<QsNewsEvent> QueryNewEvent();

        bool SendUssd(string ussdCommand);

        void ReleaseUssdSession();

        string GetUssdResponse();

        string GetSecurityToken();

        void WaitingForResultExecutingOperation(DeviceOperation op);
    }
}
