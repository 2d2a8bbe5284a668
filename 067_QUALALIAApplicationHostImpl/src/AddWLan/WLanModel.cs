/*
 * Keeps one shared WLAN model that mirrors the core WLAN model's profiles into two display lists,
 * preferred and other, and offers save, delete and resume operations on them. The constructor
 * builds the lists and then subscribes OnChange to the WLAN manager. On relevant changes, OnChange
 * re-reads the manager's profiles and rebuilds the lists only when names or their preferred/other
 * placement differ. updLock serialises rebuilds in OnChange, updates, deletions and snapshots of
 * the lists, and changes to the lists are announced through ListChanged. Subscribers to Changed
 * are attached to the core WLAN model, not to the WLAN manager.
 */
using System;
using System.Collections.Generic;
using Galrotro.Base.Contracts;
using Galrotro.Contracts.Adapter;
using Galrotro.Contracts.Common;
using Galrotro.CommonDialogs;
using Galrotro.Contracts.Presenter;
using Galrotro.Core.Contracts;
using Galrotro.Core.CoreInstanceProvider;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.LogEngine;
using Galrotro.Model.Connection;
using Galrotro.Resources;
using IConnectionProfile = Galrotro.Contracts.Common.IConnectionProfile;

namespace QUALALIA.ApplicationHost.Impl.AddWLan
{
    internal class WLanModel : IWLanModel, IWLanAdapter
    {
        /// <summary>
        /// Guards creation of the single instance in GetWlanModel; it is static because no instance
        /// exists yet when it is needed.
        /// </summary>
        private static object singeltonLock = new object();
        /// <summary>
        /// Display lists filled by BuildList; UpdateWlanConnectionProfiles replaces them with new
        /// instances on every call.
        /// </summary>
        List<IConnectionProfile> preferredWlanConnectionProfiles;
        List<IConnectionProfile> otherWlanConnectionProfiles;
        readonly IWlanCoreModel coreWlanModel;

        readonly IL2CoreLogic lowerCoreLogic;
        readonly IL2WlanManager wlanManager;
        /// <summary>
        /// Keeps OnChange, UpdateData, GetWlanConnectionProfiles and DeleteProfile from
        /// interleaving their reads and changes of the two display lists.
        /// </summary>
        readonly object updLock = new object();
        static WLanModel wlanModel = null;
        private readonly Logger logger;

        private WLanModel()
        {
            var coreInstanceProvider = CoreInstanceProvider.Instance;
            coreWlanModel = coreInstanceProvider.GetInstanceOf<IWlanCoreModel>();
            lowerCoreLogic = coreInstanceProvider.GetInstanceOf<IL2CoreLogic>();
            wlanManager = coreInstanceProvider.GetInstanceOf<IL2WlanManager>();
            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.WLanModel);

            // The lists are built before subscribing, because OnChange reads their counts and
            // would fail on null lists if a change arrived first.
            UpdateWlanConnectionProfiles();
            wlanManager.Changed += OnChange;
        }

        /// <summary>
        /// Creates the instance on the first call; the lock makes concurrent first calls get the
        /// same object rather than two models each subscribed to the WLAN manager.
        /// </summary>
        public static WLanModel GetWlanModel()
        {
            lock (singeltonLock)
            {
                if (wlanModel == null)
                    wlanModel = new WLanModel();
                return wlanModel;
            }
        }

        /// <summary>
        /// Forwards subscriptions to the core WLAN model's Changed event, so handlers fire on that
        /// model's notifications rather than on the manager events that OnChange receives.
        /// </summary>
        public event Action<L2WlanManagerChange> Changed
        {
            add { coreWlanModel.Changed += value; }
            remove { coreWlanModel.Changed -= value; }
        }

        public bool SaveWlanSystemProfile(IL2WlanSystemProfile systemProfile, bool autoVpn)
        {
            return wlanManager.SaveWlanSystemProfile(systemProfile, autoVpn);
        }

        public IL2WlanConnection GetConnection(string connectionName)
        {
            return wlanManager.GetConnection(connectionName);
        }

        // build the wlan connection profile lists to display
        private void BuildList()
        {
            // Both the core model's Preferred/Other holder lists and the local lists are cleared
            // first, so repeated builds do not duplicate entries.
            coreWlanModel.Preferred.Clear();
            coreWlanModel.Other.Clear();
            preferredWlanConnectionProfiles.Clear();
            otherWlanConnectionProfiles.Clear();
            // Read once, so every preferred entry is compared against the same current connection.
            IL2WlanConnection connection = wlanManager.CurrentWlanConnection;

            foreach (IWlanConnectionProfile profile in coreWlanModel.PreferredConnectionProfiles)
            {
                coreWlanModel.Preferred.Add(new DataHolder(profile));
                var connectionProfile = new WLanProfile(RankModuleType.WlanAutoConnect)
                {
                    Name = profile.Name,
                    AutoVPN = profile.AutoVpn
                };

                // Only preferred entries get Selected, which is true when the current connection's
                // profile has the same name; a null connection or profile leaves every entry
                // unselected.
                connectionProfile.Selected = connection != null && connection.Profile != null &&
                                            connection.Profile.Name == connectionProfile.Name ? true : false;
                preferredWlanConnectionProfiles.Add(connectionProfile);
            }

            foreach (IWlanConnectionProfile profile in coreWlanModel.OtherConnectionProfiles)
            {
                coreWlanModel.Other.Add(new DataHolder(profile));
                // Other profiles are ranked as hidden auto-connect and are never marked as
                // selected.
                var connectionProfile = new WLanProfile(RankModuleType.WlanHiddenAutoConnect)
                {
                    Name = profile.Name,
                    AutoVPN = profile.AutoVpn
                };

                otherWlanConnectionProfiles.Add(connectionProfile);
            }
        }


        // sends the resume command and reports a failure
        private void Resume()
        {
            bool ok = coreWlanModel.Resume();
            if (!ok)
            {
                // The failure is shown to the user only; Resume returns nothing to its callers.
                var message = string.Format(EnvironmentData.GetInstance().Languages.ReadMessage(MessageID.ErrorAfterResume).Text, false);
                DisplayMessages.DisplayErrorMessage(message, false);
            }
        }

        // checks whether the core model profiles differ from the local profile lists
        private bool ProfilesHaveChanged(IEnumerable<IWlanConnectionProfile> list, int count)
        {
            // Any difference between the count passed in and the two local lists combined counts
            // as a change; OnChange passes list.Count, so null entries are counted here even
            // though the loop below skips them.
            if (count != preferredWlanConnectionProfiles.Count + otherWlanConnectionProfiles.Count)
                return true;

            foreach (var profile in list)
            {
                if (profile == null)
                    continue;

                bool found = false;
                // The profile's Preferred flag picks the list searched, so a profile that moved
                // between lists is reported even when the totals match. Example: local lists hold
                // A preferred and B other, and the manager returns A other and B preferred; the
                // counts are 2 and 2, but A is not found in the other list, so the result is true.
                if (profile.Preferred)
                {
                    foreach (var connectionProfile in preferredWlanConnectionProfiles)
                    {
                        if (connectionProfile.Name == profile.Name)
                        {
                            found = true;
                            break;
                        }
                    }
                    if (found)
                        continue;
                    return true;
                }

                foreach (var connectionProfile in otherWlanConnectionProfiles)
                {
                    if (connectionProfile.Name == profile.Name)
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                    return true;
            }

            // Reached only when the counts match and every non-null name was found in its list;
            // reordering, or a change of AutoVPN or of the current connection alone, is not
            // reported.
            return false;
        }

        void OnChange(L2WlanManagerChange change)
        {
            // Only connection-profile state changes and profile refreshes are handled; other
            // change flags are ignored without logging.
            if ((change & (L2WlanManagerChange.ConnectionProfileStateChange | L2WlanManagerChange.ProfilesRefreshed)) != 0)
            {
                logger.Log(System.Diagnostics.TraceLevel.Info, "WLanModel.OnChange({0})", change);
                try
                {
                    // Fetching, comparing and rebuilding happen under updLock, so they cannot
                    // interleave with UpdateData, DeleteProfile or GetWlanConnectionProfiles.
                    lock (updLock)
                    {
                        var list = new List<IWlanConnectionProfile>();
                        wlanManager.GetConnectionProfiles(list);
                        if (ProfilesHaveChanged(list, list.Count))
                        {
                            // ListChanged handlers run while updLock is still held; Monitor locks
                            // are reentrant, so a handler on this thread may call
                            // GetWlanConnectionProfiles, while other threads doing so wait until
                            // the handlers return.
                            UpdateWlanConnectionProfiles();
                            // update profile list
                            if (listChanged != null)
                                listChanged();
                        }
                    }
                }
                catch (Exception e)
                {
                    // Exceptions are logged and swallowed, so they do not propagate into the WLAN
                    // manager's event raising.
                    logger.Log(System.Diagnostics.TraceLevel.Error, "WLanModel.OnChange: " + e.Message);
                }
            }
        }

        private bool IsAbcActive
        {
            get { return lowerCoreLogic.IsAbcFullMode; }
        }

        private bool HasCorporateAnchorPoint
        {
            get { return Galrotro.DataAccessor.MisaliaSettings.Profile.ABC.HasCorporateAnchorPoint; }
        }

        private bool IsVpnConfigured
        {
            get
            {
                // True when any one of the seven VPN client flags in the profile settings is set.
                return MisaliaSettings.Profile.VPN.UseMsVPN
                    || MisaliaSettings.Profile.VPN.UseOtherVPN
                    || MisaliaSettings.Profile.VPN.UseCheckpointVPN
                    || MisaliaSettings.Profile.VPN.UseCiscoVPN
                    || MisaliaSettings.Profile.VPN.UseFortinetVPN
                    || MisaliaSettings.Profile.VPN.UseCiscoAnyConnectVPN
                    || MisaliaSettings.Profile.VPN.UseF5NetworksVPN;
            }
        }

        #region WLAN

        #region IWLanModel Members

        public bool IsStartVpnVisible
        {
            // Example: a Cisco VPN flag set, ABC full mode on and no corporate anchor point gives
            // true; with an anchor point the result is false.
            get { return IsVpnConfigured && IsAbcActive && !HasCorporateAnchorPoint; }
        }

        #endregion

        #region IWLanAdapter Members

        public bool IsSupportedProfile(IL2WlanSystemProfile profile)
        {
            return wlanManager.IsSupportedProfile(profile);
        }

        #endregion

        #region IWlanAdapter Members

        public string HelpFileUrl
        {
            get { return EnvironmentData.GetInstance().Languages.HelpfileMobileConnect; }
        }

        public event MisaliaAction ListChanged
        {
            // Lock-free add: reads the current delegate, builds the combined one and swaps it in
            // with CompareExchange; if another thread changed the field in between, the loop
            // retries with the value it found, so no concurrent subscription is lost.
            add
            {
                MisaliaAction initVal = listChanged;
                MisaliaAction expectedVal;
                MisaliaAction newVal;
                do
                {
                    expectedVal = initVal;
                    newVal = (MisaliaAction)Delegate.Combine(expectedVal, value);
                    initVal = System.Threading.Interlocked.CompareExchange(ref listChanged, newVal, expectedVal);
                } while ((object)initVal != (object)expectedVal);
            }
            // Same retry loop with Delegate.Remove; removing a handler that is not subscribed
            // leaves the invocation list as it was.
            remove
            {
                MisaliaAction initVal = listChanged;
                MisaliaAction expectedVal;
                MisaliaAction newVal;
                do
                {
                    expectedVal = initVal;
                    newVal = (MisaliaAction)Delegate.Remove(expectedVal, value);
                    initVal = System.Threading.Interlocked.CompareExchange(ref listChanged, newVal, expectedVal);
                } while ((object)initVal != (object)expectedVal);
            }
        }

        public bool IsPreferred
        {
            get { return coreWlanModel.IsPreferred; }
            // Writes straight through to the core model; nothing here rebuilds the lists or raises
            // ListChanged.
            set { coreWlanModel.IsPreferred = value; }
        }

        public bool IsAutoVpn
        {
            get { return coreWlanModel.IsAutoVpn; }
        }

        public L2WlanProfileCheckResult GetSystemProfile(string profileName, out IL2WlanSystemProfile systemProfile)
        {
            return coreWlanModel.GetSystemProfile(profileName, out systemProfile);
        }

        public L2WlanProfileCheckResult GetSystemProfile(IL2WlanConnection wlanConnection, out IL2WlanSystemProfile systemProfile)
        {
            return coreWlanModel.GetSystemProfile(wlanConnection, out systemProfile);
        }

        public bool UpdateData(IL2WlanSystemProfile systemProfile, bool preferred, bool autoVpn, bool newItem, bool updateProfile)
        {
            // Starts true so that, when updateProfile is false, the core data is verified without
            // any save.
            bool ok = true;
            lock (updLock)
            {
                if (updateProfile)
                {
                    try
                    {
                        // A save that returns false or throws leaves ok false, which skips both
                        // verification and resume.
                        ok = wlanManager.SaveWlanSystemProfile(systemProfile, autoVpn);
                    }
                    catch (Exception e)
                    {
                        logger.Log(System.Diagnostics.TraceLevel.Error, e);
                        ok = false;
                    }
                }
                if (ok)
                {
                    coreWlanModel.VerifyData(systemProfile.Ssid, preferred, autoVpn);
                    // Resume is sent only for existing items, not for a newly added profile.
                    if (!newItem)
                        Resume();
                }
            }
            return ok;
        }

        /// <summary>
        /// Takes no lock itself; OnChange calls it inside updLock. The core profiles are refreshed
        /// before BuildList reads them.
        /// </summary>
        public void UpdateWlanConnectionProfiles()
        {
            preferredWlanConnectionProfiles = new List<IConnectionProfile>();
            otherWlanConnectionProfiles = new List<IConnectionProfile>();
            coreWlanModel.UpdateConnectionProfiles();
            BuildList();
        }

        public void GetWlanConnectionProfiles(IList<IConnectionProfile> preferred, IList<IConnectionProfile> other)
        {
            if (preferred == null)
                throw new ArgumentNullException("preferred");

            if (other == null)
                throw new ArgumentNullException("other");

            // The caller's lists are cleared and refilled under updLock, giving a copy of the
            // current membership; the profile objects themselves are shared with this model.
            lock (updLock)
            {
                preferred.Clear();
                other.Clear();
                foreach (IConnectionProfile profile in preferredWlanConnectionProfiles)
                {
                    preferred.Add(profile);
                }

                foreach (IConnectionProfile profile in otherWlanConnectionProfiles)
                {
                    other.Add(profile);
                }
            }
        }

        public bool DeleteProfile(string profileName)
        {
            bool ok;
            lock (updLock)
            {
                // On failure the system error string with "1" appended is shown, and the lists and
                // core model are left unchanged; the early return releases the lock.
                ok = wlanManager.DeleteWlanSystemProfile(profileName);
                if (!ok)
                {
                    string message = StringsResolverProxy.GetString(Strings.WLanSystemError) + "1";
                    DisplayMessages.DisplayErrorMessage(message, false);
                    return ok;
                }

                // Waits until the core model has dropped the profile before resuming, then prunes
                // the local lists by hand rather than rebuilding them.
                coreWlanModel.WaitForProfileDeletion(profileName);
                Resume();

                // update profile list
                bool found = false;
                if (preferredWlanConnectionProfiles != null && preferredWlanConnectionProfiles.Count > 0)
                {
                    foreach (IConnectionProfile profile in preferredWlanConnectionProfiles)
                    {
                        if (profile.Name == profileName)
                        {
                            // The break follows the removal at once, so the enumerator is never
                            // advanced after the list changed and no InvalidOperationException
                            // arises.
                            preferredWlanConnectionProfiles.Remove(profile);
                            found = true;
                            break;
                        }
                    }
                }

                // The other list is searched only when no preferred entry matched; in either list,
                // only the first entry with the name is removed.
                if (!found && otherWlanConnectionProfiles != null && otherWlanConnectionProfiles.Count > 0)
                {
                    foreach (IConnectionProfile profile in otherWlanConnectionProfiles)
                    {
                        if (profile.Name == profileName)
                        {
                            otherWlanConnectionProfiles.Remove(profile);
                            break;
                        }
                    }
                }
                // ListChanged is raised even when no local entry had the name.
                if (listChanged != null)
                    listChanged();
            }

            // Reached only after a successful delete, so this returns true.
            return ok;
        }

        /// <summary>
        /// Backing delegate for ListChanged; it is null while nobody is subscribed and is written
        /// only through the CompareExchange loops.
        /// </summary>
        MisaliaAction listChanged = null;

        #endregion

        #endregion
    }
}
