/*
 * Per-device WLAN profile lists, keyed by device GUID and split into preferred and other.
 * GetProfiles takes two caller-supplied lists, while SetProfiles takes enumerables. Each profile
 * carries a name, an SSID and an auto-VPN flag.
 */
using System;
using System.Collections.Generic;

namespace Galrotro.Base.Contracts
{
    public interface IL0UserSettingsForWlan
    {
        void AddDevice(Guid uniqueId, string name);
        void GetProfiles(Guid uniqueId, IList<IL0UserWlanProfile> preferred, IList<IL0UserWlanProfile> other);
        void SetProfiles(Guid uniqueId, IEnumerable<IL0UserWlanProfile> preferred, IEnumerable<IL0UserWlanProfile> other);
    }

    public interface IL0UserWlanProfile
    {
        string Name { get; }
        string Ssid { get; }
        bool AutoVpn { get; }
    }
}
