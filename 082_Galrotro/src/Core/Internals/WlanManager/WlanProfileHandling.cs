/*
 * Keeps the in-memory WLAN connection profiles for the current interface in step with the system
 * profile list, the parent's opco-defined networks and the per-user settings.
 * WlanConnectionProfileUpdate rebuilds allWlanConnectionProfiles in system order. It then reorders
 * the preferred flags so that preferred profiles form a contiguous prefix, mirrored in
 * preferredWlanConnectionProfiles, with the rest in otherWlanConnectionProfiles.
 * UpdateProfileOptions relies on that prefix layout: it applies a change at once when the profile
 * sits at the boundary, and otherwise records a wish and returns the desired order. Wishes are
 * consumed and cleared by the next update, and both methods write the two lists back to user
 * settings through the parent when they differ.
 */
using System;
using System.Collections.Generic;

using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;

using Diagnostics = System.Diagnostics;

namespace Galrotro.Core.Internals.WlanManager
{
    /// <summary>
    /// All state is held in lists created once in the constructor; every field is readonly, so
    /// methods refill these lists with Clear instead of replacing them.
    /// </summary>
    internal class WlanProfileHandling
    {
        /// <summary>
        /// Source of the WLAN API provider, the opco and user settings, and the system profile XML
        /// parser used during updates.
        /// </summary>
        private readonly WlanManager parent;

        /// <summary>
        /// Current profiles in system order; after WlanConnectionProfileUpdate every preferred
        /// profile precedes every non-preferred one, and UpdateProfileOptions indexes this list on
        /// that assumption.
        /// </summary>
        private readonly List<WlanConnectionProfile> allWlanConnectionProfiles;
        /// <summary>
        /// Preferred prefix of allWlanConnectionProfiles in the same order, so an index below its
        /// Count points to the same profile in both lists.
        /// </summary>
        private readonly List<WlanConnectionProfile> preferredWlanConnectionProfiles;
        /// <summary>
        /// Non-preferred rest of allWlanConnectionProfiles in the same order; its index 0 is the
        /// profile at allWlanConnectionProfiles[preferred count].
        /// </summary>
        private readonly List<WlanConnectionProfile> otherWlanConnectionProfiles;

        /// <summary>
        /// Scratch list filled from the WLAN API on each update; its Count decides whether any
        /// system profile is present.
        /// </summary>
        private readonly List<IWin32WlanProfileInfo> wifiProfileList;
        /// <summary>
        /// Scratch list of opco-defined networks, matched to profiles by SSID only.
        /// </summary>
        private readonly List<IL0OpcoWlanDefinedNetwork> definedNetworks;
        /// <summary>
        /// User-stored profiles read during the update; they are matched by name and SSID and
        /// compared with the rebuilt lists to decide whether settings must be written back.
        /// </summary>
        private readonly List<IL0UserWlanProfile> preferredUserProfiles;
        private readonly List<IL0UserWlanProfile> otherUserProfiles;
        /// <summary>
        /// Per-profile results of the first pass of WlanConnectionProfileUpdate, parallel by index
        /// to allWlanConnectionProfiles; null in autoVpnOptions means no stored or wished value, so
        /// an opco default is used.
        /// </summary>
        private readonly List<bool> preferredOptions;
        private readonly List<bool> lockedOptions;
        private readonly List<bool?> autoVpnOptions;

        /// <summary>
        /// Requests from UpdateProfileOptions that were not applied at once; the next
        /// WlanConnectionProfileUpdate applies them by name and SSID and then clears both lists.
        /// </summary>
        private readonly List<WlanProfileWish> preferredOptionWishes;
        private readonly List<WlanProfileWish> autoVpnOptionWishes;

        /// <summary>
        /// Logs and invalidates each profile, then empties allWlanConnectionProfiles.
        /// </summary>
        internal void CleanInternalInformation()
        {
            foreach (WlanConnectionProfile profile in allWlanConnectionProfiles)
            {
                WlanManager.LogMessage(Diagnostics.TraceLevel.Info, "connection profile (name={0}) is removed from {1}.", profile.Name, "WLAN core");
                profile.InvalidateObject();
            }

            allWlanConnectionProfiles.Clear();
        }

        /// <summary>
        /// Linear search by name only; returns the first match, or null when no profile has that
        /// name.
        /// </summary>
        internal WlanConnectionProfile GetConnectionProfile(string profileName)
        {
            foreach (WlanConnectionProfile profile in allWlanConnectionProfiles)
            {
                if (profileName == profile.Name)
                {
                    return profile;
                }
            }

            return null;
        }

        /// <summary>
        /// Both caller lists are cleared first and then refilled with the same profile objects in
        /// partition order.
        /// </summary>
        internal void GetConnectionProfiles(IList<IL2WlanConnectionProfile> preferredConnectionProfiles, IList<IL2WlanConnectionProfile> otherConnectionProfiles)
        {
            preferredConnectionProfiles.Clear();
            otherConnectionProfiles.Clear();

            foreach (WlanConnectionProfile profile in preferredWlanConnectionProfiles)
            {
                preferredConnectionProfiles.Add(profile);
            }

            foreach (WlanConnectionProfile profile in otherWlanConnectionProfiles)
            {
                otherConnectionProfiles.Add(profile);
            }
        }

        /// <summary>
        /// Starts from the defaults so an unknown name yields them unchanged; for the first profile
        /// with that name, changeability is the inverse of Locked.
        /// </summary>
        internal void GetProfileOptions(string profileName,
            out bool preferenceCanBeChanged, out bool preferred,
            out bool autoVpnIsConfigured)
        {
            GetDefaultProfileOptions(out preferenceCanBeChanged, out preferred, out autoVpnIsConfigured);

            foreach (WlanConnectionProfile profile in allWlanConnectionProfiles)
            {
                if (profile.Name == profileName)
                {
                    preferenceCanBeChanged = !profile.Locked;
                    preferred = profile.Preferred;
                    autoVpnIsConfigured = profile.AutoVpn;
                    break;
                }
            }
        }

        /// <summary>
        /// Defaults for a profile not yet known: changeable and preferred, as
        /// UpdateWlanConnectionProfile makes a profile with neither a defined network nor a stored
        /// entry preferred, with auto-VPN from the opco setting for preferred networks.
        /// </summary>
        internal void GetDefaultProfileOptions(out bool preferenceCanBeChanged, out bool preferred,
            out bool autoVpnIsConfigured)
        {
            preferenceCanBeChanged = true;
            preferred = true;
            autoVpnIsConfigured = parent.opcoSettingsForWlan.AutoVpnForPreferredWlan;
        }

        /// <summary>
        /// Auto-VPN is set directly on a found profile. Preferred can be flipped directly only for
        /// the last preferred or first non-preferred profile, because that moves the partition
        /// boundary without reordering allWlanConnectionProfiles. Any other flip is recorded as a
        /// wish, and profileNames receives the full order with the profile moved to the boundary.
        /// For an unknown name both options become wishes. Returns WlanConnectionProfileListChange
        /// only when the boundary moved.
        /// </summary>
        internal L2WlanManagerChange UpdateProfileOptions(Guid uniqueId, string profileName, string networkSsid,
            bool preferred, bool autoVpnIsConfigured, IList<string> profileNames)
        {
            L2WlanManagerChange rVal = 0;

            // Stays empty unless a preferred wish with a reorder is produced.
            profileNames.Clear();

            // Both flags stay true if no profile matches profileName, so both options are then
            // stored as wishes for the next update.
            bool bothOptionsAreAccepted = true;
            bool onlyAutoVpnIsAccepted = bothOptionsAreAccepted;

            bool needUpdateInPreferenceResource = false;

            int allProfilesCount = allWlanConnectionProfiles.Count;

            // Only the first profile with a matching name is handled; every path inside the loop
            // ends in break.
            for (int allProfilesIndex = 0; allProfilesIndex < allProfilesCount; ++allProfilesIndex)
            {
                WlanConnectionProfile profile = allWlanConnectionProfiles[allProfilesIndex];
                if (profile.Name != profileName)
                {
                    continue;
                }

                // Auto-VPN is applied to any found profile, locked or not, and that alone is
                // enough to persist settings.
                if (profile.AutoVpn != autoVpnIsConfigured)
                {
                    string valueToBeLogged = profile.ToString();
                    profile.AutoVpn = autoVpnIsConfigured;
                    string loggedValue = profile.ToString();
                    WlanManager.LogMessage(Diagnostics.TraceLevel.Info, ConnectionProfileIsUpdated, profileName, valueToBeLogged, loggedValue);

                    needUpdateInPreferenceResource = true;
                }

                // A found profile needs no auto-VPN wish; a preferred wish is enabled again
                // further down only when the change cannot be applied in place.
                onlyAutoVpnIsAccepted = false;
                bothOptionsAreAccepted = false;

                if (profile.Preferred == preferred)
                {
                    break;
                }

                // A locked profile keeps its preferred value and no wish is recorded.
                if (profile.Locked)
                {
                    WlanManager.LogMessage(Diagnostics.TraceLevel.Warning, "connection profile (name={0}) is locked and cannot change preferred option from {1} to {2}",
                        profileName, profile.Preferred.ToString(), preferred.ToString());
                    break;
                }

                // These indexes are valid in allWlanConnectionProfiles because preferred profiles
                // form its prefix.
                int preferredProfilesCount = preferredWlanConnectionProfiles.Count;
                int preferredProfilesLastIndex = preferredProfilesCount - 1;

                // Example: with [A,B,C | D,E], un-preferring C (index 2, last preferred) moves it
                // to the front of the other list, giving [A,B | C,D,E] with the same overall
                // order.
                if (profile.Preferred && allProfilesIndex == preferredProfilesLastIndex)
                {
                    string valueToBeLogged = profile.ToString();
                    profile.Preferred = false;
                    string loggedValue = profile.ToString();
                    WlanManager.LogMessage(Diagnostics.TraceLevel.Info, ConnectionProfileIsUpdated, profileName, valueToBeLogged, loggedValue);

                    preferredWlanConnectionProfiles.RemoveAt(allProfilesIndex);
                    otherWlanConnectionProfiles.Insert(0, profile);

                    needUpdateInPreferenceResource = true;

                    rVal |= L2WlanManagerChange.WlanConnectionProfileListChange;
                    break;
                }

                // Example: with [A,B,C | D,E], preferring D (index 3, equal to the preferred
                // count) moves it from the front of the other list to the end of the preferred
                // list.
                if (!profile.Preferred && allProfilesIndex == preferredProfilesCount)
                {
                    string valueToBeLogged = profile.ToString();
                    profile.Preferred = true;
                    string loggedValue = profile.ToString();
                    WlanManager.LogMessage(Diagnostics.TraceLevel.Info, ConnectionProfileIsUpdated, profileName, valueToBeLogged, loggedValue);

                    otherWlanConnectionProfiles.RemoveAt(0);
                    preferredWlanConnectionProfiles.Add(profile);

                    needUpdateInPreferenceResource = true;

                    rVal |= L2WlanManagerChange.WlanConnectionProfileListChange;
                    break;
                }

                // Any other position would need reordering, so the preferred change becomes a wish
                // and profileNames gets the new order.
                bothOptionsAreAccepted = true;

                // Un-preferring: the profile goes after the remaining preferred ones, at the front
                // of the non-preferred block. Example: [A,B,C | D,E] with A gives B,C,A,D,E.
                if (profile.Preferred)
                {
                    for (int index = 0; index < allProfilesIndex; ++index)
                    {
                        profileNames.Add(preferredWlanConnectionProfiles[index].Name);
                    }

                    for (int index = allProfilesIndex + 1; index <= preferredProfilesLastIndex; ++index)
                    {
                        profileNames.Add(preferredWlanConnectionProfiles[index].Name);
                    }

                    profileNames.Add(profileName);

                    foreach (WlanConnectionProfile otherProfile in otherWlanConnectionProfiles)
                    {
                        profileNames.Add(otherProfile.Name);
                    }
                }
                else
                {
                    // Preferring: the profile goes after all preferred ones and before the rest.
                    // Example: [A,B,C | D,E,F] with E gives A,B,C,E,D,F; the two index ranges
                    // below skip E in allWlanConnectionProfiles.
                    foreach (WlanConnectionProfile preferredProfile in preferredWlanConnectionProfiles)
                    {
                        profileNames.Add(preferredProfile.Name);
                    }

                    profileNames.Add(profileName);

                    for (int index = preferredProfilesCount; index < allProfilesIndex; ++index)
                    {
                        profileNames.Add(allWlanConnectionProfiles[index].Name);
                    }

                    for (int index = allProfilesIndex + 1; index < allProfilesCount; ++index)
                    {
                        profileNames.Add(allWlanConnectionProfiles[index].Name);
                    }
                }
                break;
            }

            // Persists both lists when auto-VPN or the boundary changed, so user settings match
            // memory before the next update reads them.
            if (needUpdateInPreferenceResource)
            {
                parent.userSettingsForWlan.SetProfiles(uniqueId, preferredWlanConnectionProfiles, otherWlanConnectionProfiles);
            }

            if (bothOptionsAreAccepted)
            {
                // The wish is keyed on name and SSID; WlanConnectionProfileUpdate matches on both,
                // so a wish for a different SSID is not applied and is cleared.
                WlanProfileWish wish = new WlanProfileWish(profileName, networkSsid, preferred);
                preferredOptionWishes.Add(wish);
                WlanManager.LogMessage(Diagnostics.TraceLevel.Info, "preferred wish {0} is added", wish.ToString());
            }

            if (onlyAutoVpnIsAccepted)
            {
                WlanProfileWish wish = new WlanProfileWish(profileName, networkSsid, autoVpnIsConfigured);
                autoVpnOptionWishes.Add(wish);
                WlanManager.LogMessage(Diagnostics.TraceLevel.Info, "auto-VPN wish {0} is added", wish.ToString());
            }

            return rVal;
        }

        /// <summary>
        /// First it reconciles allWlanConnectionProfiles with the system profiles, reusing objects
        /// matched by name and SSID. Then a first pass works out preferred, locked and auto-VPN per
        /// profile from defined networks, user settings and wishes. A second pass forces preferred
        /// profiles into a prefix and rebuilds the two partition lists. Returns list and mode
        /// change flags, and clears pending wishes before every return.
        /// </summary>
        internal L2WlanManagerChange WlanConnectionProfileUpdate(WlanInterfaceInfo currentWlanInterface)
        {
            // The partition and option lists are rebuilt from scratch below; clearing them first
            // also leaves them empty for the comparison in the no-profile branch.
            preferredWlanConnectionProfiles.Clear();
            otherWlanConnectionProfiles.Clear();

            preferredOptions.Clear();
            lockedOptions.Clear();
            autoVpnOptions.Clear();

            wifiProfileList.Clear();

            bool wifiProfileListIsNotEmpty = false;
            // Without an interface nothing is fetched, so the list stays empty and the branch
            // below removes every profile.
            if (currentWlanInterface.Exists)
            {
                if (parent.wlanApiProvider.Loaded)
                {
                    // The returned flag is kept apart from the list Count; in the empty branch
                    // settings are written back only when this call returned true.
                    wifiProfileListIsNotEmpty = parent.wlanApiProvider.CliWlanGetProfileList(currentWlanInterface.UniqueId, wifiProfileList);
                }

                parent.userSettingsForWlan.GetProfiles(currentWlanInterface.UniqueId, preferredUserProfiles, otherUserProfiles);
            }

            // No usable system profiles: in-memory profiles are dropped, wishes are discarded, and
            // a list change is reported only if something was removed.
            if (wifiProfileList.Count < 1)
            {
                bool needUpdateInPreferenceResource = false;

                if (wifiProfileListIsNotEmpty)
                {
                    // Both partition lists are empty here, so this persists empty lists whenever
                    // user settings still hold any profile.
                    needUpdateInPreferenceResource = !AreEqual(preferredUserProfiles, preferredWlanConnectionProfiles)
                        || !AreEqual(otherUserProfiles, otherWlanConnectionProfiles);

                    if (needUpdateInPreferenceResource)
                    {
                        parent.userSettingsForWlan.SetProfiles(currentWlanInterface.UniqueId, preferredWlanConnectionProfiles, otherWlanConnectionProfiles);
                    }
                }

                ClearPreferredAndAutoVpnOptionWishes();
                // Returns 0 when there was nothing to remove.
                if (allWlanConnectionProfiles.Count < 1)
                {
                    return 0;
                }

                foreach (WlanConnectionProfile profile in allWlanConnectionProfiles)
                {
                    WlanManager.LogMessage(Diagnostics.TraceLevel.Info, "connection profile (name={0}) is removed", profile.Name);
                    profile.InvalidateObject();
                }
                allWlanConnectionProfiles.Clear();

                return L2WlanManagerChange.WlanConnectionProfileListChange;
            }

            // Defined networks are loaded only when at least one system profile exists to match
            // against.
            parent.opcoSettingsForWlan.GetDefinedNetworks(definedNetworks);

            L2WlanManagerChange rVal = 0;

            {
                // The first allProfilesCount entries are old profiles not yet matched, and each
                // matched or new profile is appended at the end. When the loop ends the list holds
                // the leftovers followed by the profiles in system order, and the leftovers are
                // removed below.
                int allProfilesCount = allWlanConnectionProfiles.Count;
                foreach (IWin32WlanProfileInfo win32Profile in wifiProfileList)
                {
                    string profileName = win32Profile.ProfileName;
                    if (string.IsNullOrEmpty(profileName))
                    {
                        continue;
                    }

                    string ssid = string.Empty;
                    L2WlanConnectionProfileMode profileMode = L2WlanConnectionProfileMode.Manual;
                    // Without the API loaded ssid stays empty, so every system profile is skipped.
                    if (parent.wlanApiProvider.Loaded)
                    {
                        string profileXml = null;
                        // profileXml is only parsed when the call reports success.
                        bool bOK = parent.wlanApiProvider.CliWlanGetProfile(currentWlanInterface.UniqueId, profileName, out profileXml);
                        if (bOK)
                        {
                            parent.systemProfileHandling.ExtractSsidAndConnectionProfileModeFromXml(profileXml, out ssid, out profileMode);
                        }
                    }

                    // A profile whose XML could not be read or has no SSID is left out, so a
                    // matching old profile stays among the leftovers and is removed.
                    if (string.IsNullOrEmpty(ssid))
                    {
                        WlanManager.LogMessage(Diagnostics.TraceLevel.Warning, "system profile (name={0}) has empty content or empty SSID", profileName);
                        continue;
                    }

                    WlanConnectionProfile currentProfile = null;
                    // Passing over any old entry before the match means order or content changed.
                    // Example: old [A,B,C], system [B,A,C]: B passes A (flag) and moves to the end
                    // giving [A,C,B]; then A and C match at index 0, ending as [B,A,C].
                    for (int index = 0; index < allProfilesCount; ++index)
                    {
                        WlanConnectionProfile profile = allWlanConnectionProfiles[index];
                        if (profileName != profile.Name || ssid != profile.Ssid)
                        {
                            rVal |= L2WlanManagerChange.WlanConnectionProfileListChange;
                            continue;
                        }

                        currentProfile = profile;
                        allWlanConnectionProfiles.RemoveAt(index);
                        --allProfilesCount;
                        break;
                    }

                    // New profiles start non-preferred, unlocked and without auto-VPN; the passes
                    // below set their real options.
                    if (currentProfile == null)
                    {
                        rVal |= L2WlanManagerChange.WlanConnectionProfileListChange;

                        currentProfile = CreateDefaultWlanConnectionProfile(profileName, ssid, profileMode);

                        WlanManager.LogMessage(Diagnostics.TraceLevel.Info, "connection profile (name={0};group={1}) is added",
                            profileName, win32Profile.IsGroupPolicyProfile.ToString());
                    }

                    // The system XML decides the mode; a change is reported with its own flag.
                    L2WlanConnectionProfileMode oldProfileMode = currentProfile.ProfileMode;
                    if (oldProfileMode != profileMode)
                    {
                        currentProfile.ProfileMode = profileMode;
                        rVal |= L2WlanManagerChange.WlanConnectionProfileModeChange;

                        WlanManager.LogMessage(Diagnostics.TraceLevel.Info, "connection profile (name={0}) mode is changed ({1}->{2})",
                            profileName, oldProfileMode.ToString(), profileMode.ToString());
                    }

                    allWlanConnectionProfiles.Add(currentProfile);
                }

                // Removes the unmatched old profiles, which now sit at the front, invalidating
                // each.
                for (; allProfilesCount > 0; --allProfilesCount)
                {
                    rVal |= L2WlanManagerChange.WlanConnectionProfileListChange;
                    WlanManager.LogMessage(Diagnostics.TraceLevel.Info, "connection profile (name={0}) is removed",
                        allWlanConnectionProfiles[0].Name);

                    allWlanConnectionProfiles[0].InvalidateObject();
                    allWlanConnectionProfiles.RemoveAt(0);
                }
            }

            // First pass: collects each profile's intended options without setting them on the
            // profile, though UpdateWlanConnectionProfile may replace the object.
            int allProfileCount = allWlanConnectionProfiles.Count;

            int latestPreferredProfileIndex = -1;
            bool lookingForLatestPreferred = false;

            for (int allProfileIndex = 0; allProfileIndex < allProfileCount; ++allProfileIndex)
            {
                WlanConnectionProfile profile = allWlanConnectionProfiles[allProfileIndex];
                string profileName = profile.Name;
                string ssid = profile.Ssid;

                // Only the first defined network with the same SSID counts; the profile name is
                // not considered.
                IL0OpcoWlanDefinedNetwork definedNetwork = null;
                foreach (IL0OpcoWlanDefinedNetwork checkedDefinedNetwork in definedNetworks)
                {
                    if (checkedDefinedNetwork.Ssid == ssid)
                    {
                        definedNetwork = checkedDefinedNetwork;
                        break;
                    }
                }

                bool newPreferredExists = false;
                bool newPreferred = false;
                bool? newAutoVpn = null;

                // A stored entry in the preferred list wins over one in the other list; both need
                // name and SSID to match.
                foreach (IL0UserWlanProfile userProfile in preferredUserProfiles)
                {
                    if (userProfile.Name == profileName && userProfile.Ssid == ssid)
                    {
                        newPreferredExists = true;
                        newPreferred = true;
                        newAutoVpn = userProfile.AutoVpn;
                        break;
                    }
                }

                if (!newPreferredExists)
                {
                    foreach (IL0UserWlanProfile userProfile in otherUserProfiles)
                    {
                        if (userProfile.Name == profileName && userProfile.Ssid == ssid)
                        {
                            newPreferredExists = true;
                            newPreferred = false;
                            newAutoVpn = userProfile.AutoVpn;
                            break;
                        }
                    }
                }

                // A pending preferred wish overrides the stored preferred value; an auto-VPN wish
                // overrides only the auto-VPN value.
                foreach (WlanProfileWish wish in preferredOptionWishes)
                {
                    if (wish.Name == profileName && wish.Ssid == ssid)
                    {
                        WlanManager.LogMessage(Diagnostics.TraceLevel.Info, "preferred wish {0} is examined", wish.ToString());
                        newPreferredExists = true;
                        newPreferred = wish.Value;
                        break;
                    }
                }

                foreach (WlanProfileWish wish in autoVpnOptionWishes)
                {
                    if (wish.Name == profileName && wish.Ssid == ssid)
                    {
                        WlanManager.LogMessage(Diagnostics.TraceLevel.Info, "auto-VPN wish {0} is examined", wish.ToString());
                        newAutoVpn = wish.Value;
                        break;
                    }
                }

                bool newLocked;
                // The returned object may be a new instance when the WISPr authentication data
                // changed, so it is written back at the same index.
                profile = UpdateWlanConnectionProfile(profile, definedNetwork, newPreferredExists, ref newPreferred, out newLocked);
                allWlanConnectionProfiles[allProfileIndex] = profile;

                preferredOptions.Add(newPreferred);
                lockedOptions.Add(newLocked);
                autoVpnOptions.Add(newAutoVpn);

                // Leaves latestPreferredProfileIndex at the last profile whose preferred value
                // came out true, or -1 if none did.
                if (newPreferred &&
                    (newLocked || !lookingForLatestPreferred))
                {
                    latestPreferredProfileIndex = allProfileIndex;
                    lookingForLatestPreferred = false;
                }
            }

            // Second pass: every profile up to latestPreferredProfileIndex becomes preferred and
            // every later one non-preferred. Example: preferred values [T,F,T,F] give latest index
            // 2 and corrected values [T,T,T,F].
            for (int allProfileIndex = 0; allProfileIndex < allProfileCount; ++allProfileIndex)
            {
                bool preferred = preferredOptions[allProfileIndex];
                bool locked = lockedOptions[allProfileIndex];
                bool? autoVpn = autoVpnOptions[allProfileIndex];

                bool corrected;
                bool defaultAutoVpn;
                if (allProfileIndex <= latestPreferredProfileIndex)
                {
                    corrected = true;
                    defaultAutoVpn = parent.opcoSettingsForWlan.AutoVpnForPreferredWlan;
                }
                else
                {
                    corrected = false;
                    defaultAutoVpn = parent.opcoSettingsForWlan.AutoVpnForOtherWlan;
                }

                // A profile whose preferred value had to be forced is marked unlocked, so
                // UpdateProfileOptions may later change it.
                if (preferred != corrected)
                {
                    preferred = corrected;
                    locked = false;
                }

                // Without a stored or wished value, auto-VPN defaults by block: the opco setting
                // for preferred or for other networks.
                if (!autoVpn.HasValue)
                {
                    autoVpn = defaultAutoVpn;
                }

                WlanConnectionProfile profile = allWlanConnectionProfiles[allProfileIndex];
                string oldProfileValueToBeLogged = profile.ToString();
                bool profileIsChanged = false;

                // Only a preferred change counts as a list change; lock and auto-VPN changes are
                // logged but not flagged.
                if (profile.Preferred != preferred)
                {
                    profile.Preferred = preferred;
                    profileIsChanged = true;

                    rVal |= L2WlanManagerChange.WlanConnectionProfileListChange;
                }

                if (profile.Locked != locked)
                {
                    profile.Locked = locked;
                    profileIsChanged = true;
                }

                if (profile.AutoVpn != autoVpn.Value)
                {
                    profile.AutoVpn = autoVpn.Value;
                    profileIsChanged = true;
                }

                // Adding in index order keeps both partition lists in the same order as
                // allWlanConnectionProfiles.
                if (preferred)
                {
                    preferredWlanConnectionProfiles.Add(profile);
                }
                else
                {
                    otherWlanConnectionProfiles.Add(profile);
                }

                if (profileIsChanged)
                {
                    string newProfileValueToBeLogged = profile.ToString();
                    WlanManager.LogMessage(Diagnostics.TraceLevel.Info, ConnectionProfileIsUpdated, profile.Name, oldProfileValueToBeLogged, newProfileValueToBeLogged);
                }
            }

            // Compared by order, name, SSID and auto-VPN, with membership in each list standing
            // for preferred; locked is not compared.
            bool needUpdate = !AreEqual(preferredUserProfiles, preferredWlanConnectionProfiles)
                || !AreEqual(otherUserProfiles, otherWlanConnectionProfiles);

            if (needUpdate)
            {
                parent.userSettingsForWlan.SetProfiles(currentWlanInterface.UniqueId, preferredWlanConnectionProfiles, otherWlanConnectionProfiles);
            }

            // Wishes apply to one update only.
            ClearPreferredAndAutoVpnOptionWishes();

            return rVal;
        }

        /// <summary>
        /// Equal only with the same count and pairwise equal elements in the same order; each
        /// connection profile is compared through its user-profile view.
        /// </summary>
        private bool AreEqual(List<IL0UserWlanProfile> left, List<WlanConnectionProfile> right)
        {
            int lCount = left.Count;
            int rCount = right.Count;
            if (lCount != rCount)
            {
                return false;
            }

            for (int index = 0; index < lCount; ++index)
            {
                if (!AreEqual(left[index], right[index]))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Compares auto-VPN, then name and SSID, where null and empty count as equal.
        /// </summary>
        private bool AreEqual(IL0UserWlanProfile left, IL0UserWlanProfile right)
        {
            if (left.AutoVpn != right.AutoVpn)
            {
                return false;
            }

            if (!AreEqual(left.Name, right.Name))
            {
                return false;
            }

            return AreEqual(left.Ssid, right.Ssid);
        }

        /// <summary>
        /// These false options are provisional; the second pass of WlanConnectionProfileUpdate sets
        /// the final preferred, locked and auto-VPN values.
        /// </summary>
        private WlanConnectionProfile CreateDefaultWlanConnectionProfile(string profileName, string networkSsid, L2WlanConnectionProfileMode profileMode)
        {
            const bool localPreferred = false;
            const bool locked = false;
            const bool autoVpnIsConfigured = false;

            WlanConnectionProfile profile = new WlanConnectionProfile(profileName, networkSsid, localPreferred, locked, autoVpnIsConfigured, profileMode);

            WlanManager.LogMessage(Diagnostics.TraceLevel.Info, "created default profile = {0}", profile.ToString());
            return profile;
        }

        private const string ConnectionProfileIsUpdated = "connection profile (name={0}) is being updated: {1} -> {2}";
        
        /// <summary>
        /// With no defined network and no user entry or wish, the profile becomes preferred; a
        /// locked network, or a defined network with no user entry or wish, imposes the network's
        /// preferred value; otherwise the caller's value stands. Returns current, or a copy of it
        /// when the WISPr data differs.
        /// </summary>
        private WlanConnectionProfile UpdateWlanConnectionProfile(WlanConnectionProfile current, IL0OpcoWlanDefinedNetwork definedNetwork, bool userProfileOrWishExists, ref bool preferred, out bool locked)
        {
            bool definedNetworkExists = (definedNetwork != null);

            locked = false;
            if (definedNetworkExists)
            {
                locked = definedNetwork.Locked;
            }

            if (!definedNetworkExists && !userProfileOrWishExists)
            {
                preferred = true;
            }
            else
            {
                // definedNetwork is non-null here: locked implies it exists, and the outer test
                // rules out both being absent.
                if (locked || !userProfileOrWishExists)
                {
                    preferred = definedNetwork.Preferred;
                }
            }

            IL0OpcoWlanWispr oldAuthenticationInfo = null;
            IL0OpcoWlanWispr newAuthenticationInfo = null;

            WisprWlanConnectionProfile wisprCurrent = current as WisprWlanConnectionProfile;
            if (wisprCurrent != null)
            {
                oldAuthenticationInfo = wisprCurrent.AuthenticationInfo;
            }

            if (definedNetworkExists)
            {
                newAuthenticationInfo = definedNetwork.Authentication as IL0OpcoWlanWispr;
            }

            // When the WISPr data is unchanged the same object is returned and not invalidated.
            bool reUse = AreEqual(oldAuthenticationInfo, newAuthenticationInfo);
            if (reUse)
            {
                return current;
            }

            WlanConnectionProfile rVal;
            // A defined network without WISPr authentication turns a WISPr profile back into a
            // plain copy.
            if (newAuthenticationInfo == null)
            {
                rVal = new WlanConnectionProfile(current);
            }
            else
            {
                rVal = new WisprWlanConnectionProfile(current, newAuthenticationInfo);
            }

            // The old object is invalidated after copying, and the caller must store the returned
            // one in its place.
            current.InvalidateObject();

            WlanManager.LogMessage(Diagnostics.TraceLevel.Info, ConnectionProfileIsUpdated, current.Name, current.ToString(), rVal.ToString());

            return rVal;
        }

        /// <summary>
        /// Null on both sides is equal and one null is not; with logins equal, two absent server
        /// certificates count as equal, otherwise fingerprint and public key must both match.
        /// </summary>
        private bool AreEqual(IL0OpcoWlanWispr left, IL0OpcoWlanWispr right)
        {
            bool l = (left == null);
            bool r = (right == null);

            if (l != r)
            {
                return false;
            }

            if (l)
            {
                return true;
            }

            if (!AreEqual(left.Login, right.Login))
            {
                return false;
            }

            l = (left.ServerCertificate == null);
            r = (right.ServerCertificate == null);

            if (l != r)
            {
                return false;
            }

            if (l)
            {
                return true;
            }

            return AreEqual(left.ServerCertificate.Fingerprint, right.ServerCertificate.Fingerprint) &&
                AreEqual(left.ServerCertificate.PublicKey, right.ServerCertificate.PublicKey);
        }

        /// <summary>
        /// Null and empty are the same value; non-empty strings are compared with ordinal equality.
        /// </summary>
        private bool AreEqual(string left, string right)
        {
            bool l = string.IsNullOrEmpty(left);
            bool r = string.IsNullOrEmpty(right);

            if (l != r)
            {
                return false;
            }

            if (l)
            {
                return true;
            }

            return (left == right);
        }

        /// <summary>
        /// Logs each wish before dropping it, so discarded requests appear in the trace.
        /// </summary>
        private void ClearPreferredAndAutoVpnOptionWishes()
        {
            foreach (WlanProfileWish wish in preferredOptionWishes)
            {
                WlanManager.LogMessage(Diagnostics.TraceLevel.Info, "preferred wish {0} is removed", wish.ToString());
            }
            preferredOptionWishes.Clear();

            foreach (WlanProfileWish wish in autoVpnOptionWishes)
            {
                WlanManager.LogMessage(Diagnostics.TraceLevel.Info, "auto-VPN wish {0} is removed", wish.ToString());
            }
            autoVpnOptionWishes.Clear();
        }

        /// <summary>
        /// Every list is created here once; all other methods only clear and refill them.
        /// </summary>
        internal WlanProfileHandling(WlanManager parent)
        {
            this.parent = parent;
            allWlanConnectionProfiles = new List<WlanConnectionProfile>();
            preferredWlanConnectionProfiles = new List<WlanConnectionProfile>();
            otherWlanConnectionProfiles = new List<WlanConnectionProfile>();
            wifiProfileList = new List<IWin32WlanProfileInfo>();
            definedNetworks = new List<IL0OpcoWlanDefinedNetwork>();
            preferredUserProfiles = new List<IL0UserWlanProfile>();
            otherUserProfiles = new List<IL0UserWlanProfile>();
            preferredOptions = new List<bool>();
            lockedOptions = new List<bool>();
            autoVpnOptions = new List<bool?>();
            preferredOptionWishes = new List<WlanProfileWish>();
            autoVpnOptionWishes = new List<WlanProfileWish>();
        }
    }
}
