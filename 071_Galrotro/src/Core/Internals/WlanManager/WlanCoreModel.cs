/*
 * Keeps an in-memory view of the WLAN networks known to an IL2WlanManager. The networks are split
 * into preferred and other DataHolder lists, and the connection profiles into preferred and other
 * profile lists. VerifyData and the deletion helpers move or drop holders by name. Resume sends
 * the combined name list to the manager and reapplies each holder's data once the list is
 * accepted. The two GetSystemProfile overloads classify a profile as usable or not. Looking a
 * profile up by name also sets IsPreferred and IsAutoVpn, which callers read afterwards. Change
 * notifications come straight from the manager.
 */
using System;
using System.Collections.Generic;
using Galrotro.Core.Contracts;

namespace Galrotro.Core.Internals.WlanManager
{
    internal class WlanCoreModel : IWlanCoreModel
    {
        private readonly IL2WlanManager wlanConnectionManager;
        private readonly List<IWlanConnectionProfile> profileList;

        #region properties

        #region IWlanLayer

        /// <summary>
        /// Subscriptions are passed through to the manager, so the manager invokes the handlers and
        /// the model raises nothing itself.
        /// </summary>
        public event Action<L2WlanManagerChange> Changed
        {
            add { wlanConnectionManager.Changed += value; }
            remove { wlanConnectionManager.Changed -= value; }
        }

        public List<DataHolder> Preferred { get; private set; }

        public List<DataHolder> Other { get; private set; }

        public List<IWlanConnectionProfile> PreferredConnectionProfiles { get; private set; }

        public List<IWlanConnectionProfile> OtherConnectionProfiles { get; private set; }
        
        #endregion

        private bool AutoVpnForPreferredWlan
        {
            get
            {
                return DataAccessor.OpcoSettings.Profile.AlwaysBestConnected.AutoVpn.PreferredWlan;
            }
        }

        /// <summary>
        /// GetData sets this for the last profile looked up by name.
        /// </summary>
        public bool IsPreferred { get; set; }

        public bool IsAutoVpn { get; set; }

        #endregion

        #region IWlanCoreModel
        
        /// <summary>
        /// Applies autoVpn to the first holder named ssid in each list. It then moves that holder
        /// into the list matching preferred if it sits in the other list. If the holder is already
        /// in the target list, nothing moves and its Preferred flag is not rewritten. Names are
        /// compared case-sensitively.
        /// </summary>
        public void VerifyData(string ssid, bool preferred, bool autoVpn)
        {
            foreach (DataHolder dh in Preferred)
            {
                if (dh.Name == ssid)
                {
                    dh.AutoVpn = autoVpn;
                    dh.SetData();
                    break;
                }
            }

            foreach (DataHolder dh in Other)
            {
                if (dh.Name == ssid)
                {
                    dh.AutoVpn = autoVpn;
                    dh.SetData();
                    break;
                }
            }

            List<DataHolder> fromList;
            List<DataHolder> toList;

            if (preferred)
            {
                fromList = Other; //move to pref
                toList = Preferred;
            }
            else
            {
                fromList = Preferred; //move to other
                toList = Other;
            }

            // For example, with ssid in Other and preferred true, the holder's Preferred becomes
            // true, SetData runs, and it is appended to Preferred. The loop breaks right after
            // Remove because continuing a foreach over a modified List throws.
            foreach (DataHolder dh in fromList)
            {
                if (dh.Name == ssid)
                {
                    dh.Preferred = preferred;
                    dh.SetData();
                    fromList.Remove(dh);
                    toList.Add(dh);
                    break;
                }
            }
        }

        /// <summary>
        /// used by WaitForProfileDeletion()
        /// </summary>
        private void CheckListChangedDeleted(string ssid)
        {
            // Removes only the first match and looks in Preferred before Other. Returning right
            // after Remove keeps the foreach from continuing over the changed list.
            foreach (DataHolder dh in Preferred)
            {
                if (dh.Name == ssid)
                {
                    Preferred.Remove(dh);
                    return;
                }
            }

            foreach (DataHolder dh in Other)
            {
                if (dh.Name == ssid)
                {
                    Other.Remove(dh);
                    return;
                }
            }
        }

        /// <summary>
        /// Blocks the caller, polling ConnectionProfileExists with no pause until it reports false.
        /// Only then does it remove the name from the local lists.
        /// </summary>
        public void WaitForProfileDeletion(string profileName)
        {
            do { }//wait until the profile no longer exists
            while (wlanConnectionManager.ConnectionProfileExists(profileName));
            CheckListChangedDeleted(profileName);
        }

        /// <summary>
        /// Checks run in order and the first failure wins. An existing profile returns HasProfile
        /// with a null systemProfile. On UnsupportedProfile the caller gets the raw default
        /// profile. Every later result carries a WlanSystemProfile built from it, with Ssid set to
        /// the connection's Name. An empty Name that passes validation therefore yields
        /// EmptySsidInProfile. Only WPA2Personal reaches Success.
        /// </summary>
        public L2WlanProfileCheckResult GetSystemProfile(IL2WlanConnection wlanConnection, out IL2WlanSystemProfile systemProfile)
        {
            systemProfile = null;

            if (wlanConnection.HasProfile)
            {
                return L2WlanProfileCheckResult.HasProfile;
            }

            systemProfile = wlanConnection.GetDefaultProfile();
            if (!wlanConnectionManager.IsSupportedProfile(systemProfile))
            {
                return L2WlanProfileCheckResult.UnsupportedProfile;
            }

            WlanSystemProfile wlProf = new WlanSystemProfile(systemProfile);
            wlProf.Ssid = wlanConnection.Name;
            systemProfile = wlProf;

            if (!wlanConnectionManager.SystemProfileHandling.IsValidProfile(systemProfile))
            {
                return L2WlanProfileCheckResult.InvalidProfile;
            }
            if (String.IsNullOrEmpty(systemProfile.Ssid))
            {
                return L2WlanProfileCheckResult.EmptySsidInProfile;
            }

            if (systemProfile.EncryptionType != L2WlanEncryptionType.WPA2Personal)
            {
                return L2WlanProfileCheckResult.UnsupportedEncryption;
            }

            return L2WlanProfileCheckResult.Success;
        }

        public bool Resume()
        {
            // With both lists empty it returns true without contacting the manager.
            if (Preferred.Count < 1 && Other.Count < 1)
            {   
                return true;
            }

            List<string> allSsidList = new List<string>(Preferred.Count + Preferred.Count);
            foreach (DataHolder dh in Preferred)
            {
                allSsidList.Add(dh.Name);
            }
            foreach (DataHolder dh in Other)
            {
                allSsidList.Add(dh.Name);
            }

            // Names are passed preferred ones first. Each holder's SetData runs only when the
            // manager accepts the list, and the manager's result is returned either way.
            bool rs = wlanConnectionManager.SetWlanSystemProfileList(allSsidList);
            if (rs)
            {
                foreach (DataHolder dh in Preferred)
                {
                    dh.SetData();
                }
                foreach (DataHolder dh in Other)
                {
                    dh.SetData();
                }
            }

            return rs;
        }
        
        /// <summary>
        /// called by GetSystemProfile(string, out IL2WlanSystemProfile)
        /// </summary>
        private bool GetData(string profileName, out IL2WlanSystemProfile profile)
        {
            bool rs = wlanConnectionManager.LoadWlanSystemProfile(profileName, out profile);
            
            IsPreferred = false;
            IsAutoVpn = AutoVpnForPreferredWlan;

            foreach (DataHolder dh in Preferred)
            {
                if (dh.Name == profileName)
                {
                    IsPreferred = true;
                    IsAutoVpn = dh.AutoVpn;
                    break;
                }
            }

            return rs;
        }

        public L2WlanProfileCheckResult GetSystemProfile(string profileName, out IL2WlanSystemProfile systemProfile)
        {
            systemProfile = null;
            bool success = GetData(profileName, out systemProfile);

            // Unsupported means the manager could not load the named profile; UnsupportedProfile
            // means it loaded but the manager rejects it.
            if (!success)
            {
                return L2WlanProfileCheckResult.Unsupported;
            }
            if (!wlanConnectionManager.IsSupportedProfile(systemProfile))
            {
                return L2WlanProfileCheckResult.UnsupportedProfile;
            }

            return L2WlanProfileCheckResult.Success;
        }
        #endregion

        #region IWlanCoreModel

        /// <summary>
        /// The manager fills the reused profileList, then both lists are rebuilt from it, skipping
        /// null entries and splitting the rest by their Preferred flag.
        /// </summary>
        public void UpdateConnectionProfiles()
        {
            wlanConnectionManager.GetConnectionProfiles(profileList);

            PreferredConnectionProfiles.Clear();
            OtherConnectionProfiles.Clear();
            foreach (IWlanConnectionProfile profile in profileList)
            {
                if (profile == null)
                {
                    continue;
                }

                if (profile.Preferred)
                {
                    PreferredConnectionProfiles.Add(profile);
                }
                else
                {
                    OtherConnectionProfiles.Add(profile);
                }
            }
        }
        #endregion
   
        public WlanCoreModel(IL2WlanManager wlanConnectionsManager)
        {
            if (wlanConnectionsManager == null)
            {
                throw new ArgumentNullException("wlanConnectionsManager");
            }

            this.wlanConnectionManager = wlanConnectionsManager;
            this.Preferred = new List<DataHolder>();
            this.Other = new List<DataHolder>();
            PreferredConnectionProfiles = new List<IWlanConnectionProfile>();
            OtherConnectionProfiles = new List<IWlanConnectionProfile>();
            profileList = new List<IWlanConnectionProfile>();

            // Until the first lookup by name, IsPreferred is true and IsAutoVpn takes the
            // preferred-WLAN setting.
            IsPreferred = true;
            IsAutoVpn = AutoVpnForPreferredWlan;
        }
    }
}
