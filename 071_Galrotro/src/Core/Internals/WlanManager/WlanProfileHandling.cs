/*
 * Keeps a list of WlanConnectionProfile objects that mirrors the Windows WLAN profiles of the
 * current interface. WlanConnectionProfileUpdate reads the system profile list through the
 * parent's WLAN API provider and reconciles it with the cached objects. Matches are reused, new
 * names are built from stored settings, and vanished ones are invalidated, with the result
 * returned as change flags. The SetAutoVpn/SetPreferred family writes auto-VPN and preferred both
 * to the stored settings for the current interface and to the in-memory profile, then asks the
 * parent for an asynchronous update. Name lookups are linear and case-sensitive.
 */
namespace Galrotro.Core.Internals.WlanManager
{
    using System;
    using System.Collections.Generic;
    using System.Net.NetworkInformation;
    using System.Xml;
    using System.Diagnostics;

    using Galrotro.Core.Contracts;
    using Galrotro.Core.Interfaces;
    using Galrotro.Base.Contracts;
    using Galrotro.Base.Factory;
    using Galrotro.Base.Win32;
    using Galrotro.DataAccessor;
    using Galrotro.Platform;

    using PlatformKeys = Galrotro.Platform.CellLib.ConfigurationKeys.ProfilesLocal.ProfilesLocalWLANs;
    using Galrotro.LogEngine;
    using Galrotro.Base.Conversion;

    /// <summary>
    /// This class represents a WLAN profiles handling component.
    /// This component represents the Microsoft's Windows Wlan profiles handling.
    /// Therefore this object is mainly based on the WLAN API and on WlanCore
    /// WLAN in this case means Wi-Fi Fidelity resp. IEEE 802.11x.
    /// </summary>
    internal class WlanProfileHandling
    {
        #region Member-Variables

        private readonly WlanManager parent;
        /// <summary>
        /// After an update this list holds exactly one object per system profile that could be
        /// created, in the order of the system list.
        /// </summary>
        private readonly List<WlanConnectionProfile> wlanConnectionProfiles;
        /// <summary>
        /// Scratch buffer filled by the WLAN API on each update; it is cleared at the start of
        /// every update rather than reallocated.
        /// </summary>
        private readonly List<IWin32WlanProfileInfo> wifiProfileList;

        #endregion Member-Variables

        #region Internal-Operations

        /// <summary>
        /// Each cached profile is invalidated before the list is emptied, so objects still held
        /// elsewhere are marked as no longer valid.
        /// </summary>
        internal void CleanInternalInformation()
        {
            foreach (WlanConnectionProfile item in this.wlanConnectionProfiles)
            {
                WlanManager.LogMessage(TraceLevel.Info, "WLAN connection profile (name={0}) is removed from {1}.", item.Name, "WLAN core");
                item.InvalidateObject();
            }

            this.wlanConnectionProfiles.Clear();
        }

        /// <summary>
        /// Uses string ==, an ordinal and case-sensitive comparison, and stops at the first match.
        /// </summary>
        internal bool ProfileExists(string profileName)
        {
            foreach (WlanConnectionProfile profile in this.wlanConnectionProfiles)
            {
                if (profileName == profile.Name)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the first profile with exactly that name, or null when there is none.
        /// </summary>
        internal WlanConnectionProfile GetConnectionProfile(string profileName)
        {
            foreach (WlanConnectionProfile profile in this.wlanConnectionProfiles)
            {
                if (profileName == profile.Name)
                {
                    return profile;
                }
            }

            return null;
        }

        /// <summary>
        /// The target list is cleared and refilled with references, so the caller holds a snapshot
        /// that later updates do not change.
        /// </summary>
        internal void GetConnectionProfiles(IList<IWlanConnectionProfile> connectionProfiles)
        {
            connectionProfiles.Clear();

            foreach (WlanConnectionProfile connectionProfile in this.wlanConnectionProfiles)
            {
                connectionProfiles.Add(connectionProfile);
            }
        }

        internal L2WlanManagerChange WlanConnectionProfileUpdate(WlanInterfaceInfo currentWlanInterface)
        {
            this.wifiProfileList.Clear();

            // If the interface does not exist or the API is not loaded, the system list stays
            // empty and the branch below drops every cached profile.
            if (currentWlanInterface.Exists && this.parent.wlanApiProvider.Loaded)
            {
                this.parent.wlanApiProvider.CliWlanGetProfileList(currentWlanInterface.UniqueId, this.wifiProfileList);
            }

            // With no system profiles, an already empty cache reports None. Otherwise every cached
            // object is invalidated and WlanConnectionsChanged is reported.
            if (this.wifiProfileList.Count < 1)
            {
                if (this.wlanConnectionProfiles.Count < 1)
                {
                    return L2WlanManagerChange.None;
                }

                foreach (WlanConnectionProfile connectionProfile in this.wlanConnectionProfiles)
                {
                    WlanManager.LogMessage(TraceLevel.Info, "connection profile (name={0}) is removed", connectionProfile.Name);
                    connectionProfile.InvalidateObject();
                }

                this.wlanConnectionProfiles.Clear();

                return L2WlanManagerChange.WlanConnectionsChanged;
            }
            else
            {
                L2WlanManagerChange changes = L2WlanManagerChange.None;

                // j counts cached entries not yet matched, and they stay at the front of the list,
                // because a match is removed from the front part and each processed entry is
                // appended at the end. For example, with cache [A,B,C] and system [B,D], B is
                // moved to give [A,C,B] and D is created to give [A,C,B,D]. The final loop then
                // removes A and C, leaving [B,D].
                int j = this.wlanConnectionProfiles.Count;
                foreach (IWin32WlanProfileInfo wlanProfileInfo in this.wifiProfileList)
                {
                    string profileName = wlanProfileInfo.ProfileName;
                    WlanConnectionProfile wlanConnectionProfile = null;
                    int k = 0;
                    while (k < j)
                    {
                        WlanConnectionProfile profile = this.wlanConnectionProfiles[k];
                        if (profileName != profile.Name)
                        {
                            k++;
                            // Every cached entry skipped during the search sets
                            // WlanConnectionsChanged. A cache of [A,B] against a system list of
                            // [B,A] is therefore reported as changed, even though only the order
                            // differs.
                            changes |= L2WlanManagerChange.WlanConnectionsChanged;
                        }
                        else
                        {
                            wlanConnectionProfile = profile;
                            this.wlanConnectionProfiles.RemoveAt(k);
                            j--;
                            break;
                        }
                    }

                    string profileXml = null;
                    bool isValid = false;

                    // The profile XML is fetched for every name; a failed or skipped fetch leaves
                    // the mode at None.
                    if (this.parent.wlanApiProvider.Loaded)
                    {
                        isValid = this.parent.wlanApiProvider.CliWlanGetProfile(
                            currentWlanInterface.UniqueId,
                            profileName,
                            out profileXml);
                    }

                    L2WlanConnectionProfileMode mode = L2WlanConnectionProfileMode.None;

                    if (isValid)
                    {
                        // The mode is read from the profile XML by the parent's system profile
                        // handling.
                        mode = this.parent.systemProfileHandling.ExtractWlanConnectionProfileModeFromXml(profileXml);
                    }
                    else
                    {
                        WlanManager.LogMessage(TraceLevel.Warning, "system profile (name={0}) could not be loaded", profileName);
                    }

                    if (wlanConnectionProfile == null)
                    {
                        changes |= L2WlanManagerChange.WlanConnectionsChanged;
                        wlanConnectionProfile = this.CreateWlanConnectionProfile(
                            profileName,
                            currentWlanInterface.Value,
                            mode);

                        if (wlanConnectionProfile == null)
                        {
                            continue;
                        }

                        WlanManager.LogMessage(TraceLevel.Info, "connection profile (name={0};group={1}) is added", profileName, wlanProfileInfo.IsGroupPolicyProfile);
                    }

                    L2WlanConnectionProfileMode oldMode = wlanConnectionProfile.ProfileMode;

                    // Applies to reused and newly created objects alike; a mode difference updates
                    // the object and sets WlanProfileModeChanged.
                    if (oldMode != mode)
                    {
                        wlanConnectionProfile.SetProfileMode(mode);
                        changes |= L2WlanManagerChange.WlanProfileModeChanged;
                        WlanManager.LogMessage(
                            TraceLevel.Info,
                            "connection profile (name={0}) mode is changed ({1}->{2})",
                            profileName,
                            oldMode,
                            mode);
                    }
                    // Processed entries are appended behind the j unmatched cached entries still
                    // at the front.
                    wlanConnectionProfiles.Add(wlanConnectionProfile);
                }

                // The j entries left at the front have no system counterpart; each is invalidated
                // and removed, and WlanConnectionsChanged is set.
                while (j > 0)
                {
                    changes |= L2WlanManagerChange.WlanConnectionsChanged;
                    WlanManager.LogMessage(TraceLevel.Info, "connection profile (name={0}) is removed", this.wlanConnectionProfiles[0].Name);
                    wlanConnectionProfiles[0].InvalidateObject();
                    wlanConnectionProfiles.RemoveAt(0);
                    j--;
                }
                return changes;
            }
        }

        internal void SetAutoVpn(WlanConnectionProfile profile, Boolean autoVpn)
        {
            // Mode 1 keeps the profile's current preferred value and changes only auto-VPN.
            SetAutoVpnAndPreferred(profile, autoVpn, false, 1);
        }

        internal void SetPreferred(WlanConnectionProfile profile, Boolean preferred)
        {
            // Mode 2 keeps the profile's current auto-VPN value and changes only preferred.
            SetAutoVpnAndPreferred(profile, false, preferred, 2);
        }

        internal void SetAutoVpnAndPreferred(
            WlanConnectionProfile profile,
            Boolean autoVpn,
            Boolean preferred)
        {
            SetAutoVpnAndPreferred(profile, autoVpn, preferred, 0);
        }
        /// <summary>
        /// Writes only the stored auto-VPN setting; no cached object is touched and no update is
        /// requested.
        /// </summary>
        internal void AddWlanUserProfile(Guid uniqueId, string profileName, bool autoVpn)
        {
            OpcoSettings.SetWlanProfileAutoVpn(uniqueId, profileName, autoVpn);
        }
        #endregion Internal-Operations

        #region Private-Operations

        /*
         * 0 for setAutoVPNAndPreferred
         * 1 for SetAutoVpn(WlanConnectionProfile profile, Boolean autoVpn)
         * 2 for SetPreferred(WlanConnectionProfile profile, Boolean preferred)
         */
        private void SetAutoVpnAndPreferred(
            WlanConnectionProfile profile,
            Boolean autoVpn,
            Boolean preferred,
            int paramStatus)
        {
            // A null profile is logged and nothing is written.
            if (profile == null)
            {
                WlanManager.LogMessage(TraceLevel.Warning, "SetAutoVpnAndPreferred: wrong WLAN profile");
                return;
            }

            try
            {
                L2WlanManagerChange change = L2WlanManagerChange.None;
                // Settings are addressed by the current interface's unique id together with the
                // profile's name.
                Guid uniqueId = this.parent.deviceHandling.CurrentWlanInterface.UniqueId;
                string profileName = profile.Name;

                // 0 for setAutoVPNAndPreferred
                // 1 for SetAutoVpn(WlanConnectionProfile profile, Boolean autoVpn)
                // 2 for SetPreferred(WlanConnectionProfile profile, Boolean preferred)
                if (paramStatus == 1)
                {
                    // The autoVpn argument passed by SetAutoVpn is used, while preferred is taken
                    // from the profile as it stands.
                    preferred = profile.Preferred;
                    change |= L2WlanManagerChange.WlanProfileAutoVpnChanged;
                }
                else if (paramStatus == 2)
                {
                    // For mode 2 the change stays None, so AsyncUpdate is requested with no flags
                    // set.
                    autoVpn = profile.AutoVpn;
                }
                else
                {
                    // Mode 0, and any value other than 1 or 2, sets both values from the arguments
                    // and flags an auto-VPN change.
                    change |= L2WlanManagerChange.WlanProfileAutoVpnChanged;
                }

                #region Changing/Setting data
                WlanDevice device =
                    MisaliaSettings.Profile.WLANs[uniqueId];
                WlanProfile connectionProfile =
                    device[profileName];

                // Only Yes or No is written here, so a stored Locked value is overwritten by
                // whichever of the two matches preferred.
                L0NoYesLocked preferredNew = preferred ? L0NoYesLocked.Yes : L0NoYesLocked.No;

                // When no stored entry exists for the name, a new one is added to the device's
                // profile list.
                if (connectionProfile == null)
                {
                    device.ProfileList.Add(
                        new WlanProfile(
                            profileName,
                            autoVpn,
                            preferredNew));
                }
                else
                {
                    connectionProfile.AutoVPN = autoVpn;
                    connectionProfile.Preferred = preferredNew;
                }
                #endregion Changing/Setting data

                #region Changing WlanConnectionProfile
                // The in-memory profile is updated only after the stored settings have been
                // changed.
                profile.SetAutoVpn(autoVpn);
                profile.SetPreferred(preferred);
                #endregion Changing WlanConnectionProfile

                WlanManager.LogMessage(TraceLevel.Info, "WLAN connection profile (name={0}) is being updated (autoVpn={1}, preferred={2})", profileName, autoVpn, preferred);

                // The update itself runs asynchronously in the parent, driven by the change flags
                // computed above.
                this.parent.AsyncUpdate(change);
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown; any settings already changed before the
                // failure stay changed.
                WlanManager.LogException(ex);
            }
        }

        private WlanConnectionProfile CreateWlanConnectionProfile(
            string name,
            WlanInterface @interface,
            L2WlanConnectionProfileMode profileMode)
        {
            // These defaults are used if reading the stored settings throws, so a profile is still
            // created with vpn, preferred and friendly false and no WISPr data.
            bool vpn = false;
            bool preferred = false;
            bool friendly = false;
            WISPrData wispr = null;

            try
            {
                WlanProfile wlanProfile = OpcoSettings.GetWlanProfile(@interface.UniqueId, name);

                vpn = wlanProfile.AutoVPN;

                // Yes sets preferred, and Locked sets both preferred and friendly; any other value
                // leaves both false.
                switch (wlanProfile.Preferred)
                {
                    case L0NoYesLocked.Yes:
                        preferred = true;
                        break;
                    case L0NoYesLocked.Locked:
                        preferred = true;
                        friendly = true;
                        break;
                }

                // The 'as' cast gives null unless the stored authentication is WISPrData, which
                // selects the plain profile type below.
                wispr = wlanProfile.ReadAuthentication() as WISPrData;
            }
            catch (Exception ex)
            {
                WlanManager.LogException(ex);
            }

            WlanManager.LogMessage(TraceLevel.Info, "WCP: created (name={0};vpn={1};preferred={2};mode={3})", name, vpn, preferred, profileMode);

            return (wispr == null) ? new WlanConnectionProfile(this, name, vpn, preferred, friendly, profileMode) : new WisprWlanConnectionProfile(this, name, vpn, preferred, friendly, profileMode, wispr);
        }

        #endregion Private-Operations

        #region Ctors

        /// <summary>
        /// Both lists start empty and are filled only by the update method.
        /// </summary>
        internal WlanProfileHandling(WlanManager parent)
        {
            this.parent = parent;
            this.wlanConnectionProfiles = new List<WlanConnectionProfile>();
            this.wifiProfileList = new List<IWin32WlanProfileInfo>();
        }

        #endregion Ctors
    }
}
