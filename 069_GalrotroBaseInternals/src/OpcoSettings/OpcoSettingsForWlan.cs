/*
 * Exposes WLAN settings from the data accessor profile: the feature flag, display name, two
 * auto-VPN flags and the preferred WLAN list. Every property and method reads the profile on each
 * call, so nothing is cached here. GetDefinedProfileContent builds on GetDefinedNetworks to find a
 * network by SSID and return the text of its profile file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Galrotro.Base.Contracts;
using Galrotro.DataAccessor;

using Galrotro.Platform;

namespace Galrotro.Base.Internals.OpcoSettings
{
    internal class OpcoSettingsForWlan: IL0OpcoSettingsForWlan
    {
        public bool IsAllowed
        {
            get
            {
                return DataAccessor.OpcoSettings.Profile.Features.WLAN;
            }
        }

        public string DisplayName
        {
            get
            {
                return DataAccessor.OpcoSettings.Profile.DisplayNames.WLAN;
            }
        }

        public bool AutoVpnForPreferredWlan
        {
            get
            {
                return Galrotro.DataAccessor.OpcoSettings.Profile.AlwaysBestConnected.AutoVpn.PreferredWlan;
            }
        }

        public bool AutoVpnForOtherWlan
        {
            get
            {
                return Galrotro.DataAccessor.OpcoSettings.Profile.AlwaysBestConnected.AutoVpn.OtherWlan;
            }
        }

        /// <summary>
        /// Clears networks before filling it, so the caller's list ends up holding only the
        /// profile's preferred WLANs, in profile order.
        /// </summary>
        public void GetDefinedNetworks(IList<IL0OpcoWlanDefinedNetwork> networks)
        {
            if (networks == null)
            {
                throw new ArgumentNullException("networks");
            }

            networks.Clear();

            var definedNetworks = DataAccessor.OpcoSettings.Profile.AlwaysBestConnected.PrefWlans.PreferredWlanList;

            foreach (PreferredWlan definedNetwork in definedNetworks)
            {
                networks.Add(definedNetwork);
            }
        }

        /// <summary>
        /// The first network whose SSID equals networkSsid by ordinal, case-sensitive comparison
        /// decides the result. It gives null if that entry names no file or the
        /// market-segment-specific file is missing, and otherwise the whole file text. Later
        /// entries with the same SSID are never examined, and no match also gives null.
        /// </summary>
        public string GetDefinedProfileContent(string networkSsid)
        {
            if (networkSsid == null)
            {
                throw new ArgumentNullException("networkSsid");
            }

            var networks = new List<IL0OpcoWlanDefinedNetwork>();

            GetDefinedNetworks(networks);

            foreach (IL0OpcoWlanDefinedNetwork definedNetwork in networks)
            {
                if (definedNetwork.Ssid != networkSsid)
                {
                    continue;
                }

                if (string.IsNullOrEmpty(definedNetwork.FileName))
                {
                    return null;
                }

                var profileLocation = MarketSegments.MarketSegmentSpecificFile(definedNetwork.FileName);

                if (File.Exists(profileLocation))
                {
                    return File.ReadAllText(profileLocation);
                }

                return null;
            }

            return null;
        }
    }
}
