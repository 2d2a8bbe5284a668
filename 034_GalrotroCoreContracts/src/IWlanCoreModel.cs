/*
 * WLAN profile model that holds preferred and other profiles, both as raw profiles and as
 * DataHolder edit wrappers, along with AutoVpn and preferred flags. It also looks up system
 * profiles by name or connection, refreshes, resumes, verifies data and waits for a profile to be
 * deleted. Changed reports L2WlanManagerChange values.
 */
using System;
using System.Collections.Generic;

namespace Galrotro.Core.Contracts
{
    [CLSCompliant(false)]
    public interface IWlanCoreModel
    {
        event Action<L2WlanManagerChange> Changed;

        bool IsAutoVpn { get; set; }

        bool IsPreferred { get; set; }

        List<DataHolder> Preferred { get; }

        List<DataHolder> Other { get; }

        List<IWlanConnectionProfile> PreferredConnectionProfiles { get; }

        List<IWlanConnectionProfile> OtherConnectionProfiles { get; }

        L2WlanProfileCheckResult GetSystemProfile(string profileName, out IL2WlanSystemProfile systemProfile);

        L2WlanProfileCheckResult GetSystemProfile(IL2WlanConnection wlanConnection, out IL2WlanSystemProfile systemProfile);

        bool Resume();

        void UpdateConnectionProfiles();

        void VerifyData(string ssid, bool preferred, bool autoVpn);

        void WaitForProfileDeletion(string profileName);
    }
}
