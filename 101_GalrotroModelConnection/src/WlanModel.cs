/*
 * The WLAN connection manager and the user interface communicate through this model. It keeps a
 * view-friendly cache of preferred and other WLAN profiles, rebuilds it when the manager reports
 * profile changes, and drives the connect, edit, delete and password-check dialogs. Nothing
 * WLAN-specific works until ServiceManager receives a service manager that supplies an
 * IWlanService, because that setter calls InitWlan, which resolves the core objects, builds the
 * cache and subscribes OnChange. Change handling, updates and deletions share updLock so cache
 * rebuilds, profile saves and deletions do not interleave. Connect requests either go straight to
 * ConnectTo through the UI synchronization provider or are handed to WlanManagerChangeListener,
 * which connects once a saved profile appears.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Galrotro.Base.Contracts;
using Galrotro.Common;
using Galrotro.Contracts.Adapter;
using Galrotro.Contracts.Common;
using Galrotro.Contracts.Model;
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.LogEngine;
using Galrotro.Resources;
using IConnectionProfile = Galrotro.Contracts.Common.IConnectionProfile;

namespace Galrotro.Model.Connection
{
    /// <summary>
    /// This model is responsible for reading and changing the state of a profile.
    /// We use it for communication between wlan connection manager and user interface.
    /// It listens for changes and updates the change listeners.
    /// </summary>
    internal class WlanModel : IWlanModel, IWLanAdapter
    {
        #region fields

        private readonly IL2WlanManager wlanManager;
        private readonly ICoreInstanceProvider coreInstanceProvider;
        private readonly IUiSynchronizationProvider synchProvider;
        private readonly IMessageDistributor messageDistributor;
        /// <summary>
        /// Serializes OnChange, UpdateData and DeleteProfile against each other;
        /// GetWlanConnectionProfiles reads the cached lists without taking it.
        /// </summary>
        private readonly object updLock = new object();
        private readonly IL2CoreGuiSeparation coreGuiSeparation;

        private readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Platform);

        /// <summary>
        /// Resolved in InitWlan; Changed, IsPreferred and the list building all depend on it, so
        /// they need ServiceManager to have been set first.
        /// </summary>
        private IWlanCoreModel coreWlanModel = null;
        private IL2GlobalWifi globalWiFi;
        private IL2CoreLogic lowerCoreLogic;
        private IL2WlanSystemProfileHandling systemProfileHandling;
        private IL2WlanAvailableNetworkHandling wlanAvailableNetworkHandling;


        /// <summary>
        /// Both caches stay null until UpdateWlanConnectionProfiles creates them, so
        /// GetWlanConnectionProfiles needs InitWlan to have run.
        /// </summary>
        private List<IConnectionProfile> preferredWlanConnectionProfiles = null;
        private List<IConnectionProfile> otherWlanConnectionProfiles = null;
        private IServiceManager serviceManager;
        private IWlanService wlanService;
        private IProgressbarAdapter progressbarAdapter;
        private IUserDialogsModel userDialogsModel;

        #endregion fields

        #region events

        public event MisaliaAction ViewEmptyProfileRequest;
        public event Action<IWlanProfileViewData> ViewProfileRequest;

        #endregion events

        #region ctor

        /// <summary>
        /// Only the services needed for any bearer are resolved here; the WLAN-specific objects are
        /// fetched later in InitWlan, once a WLAN service is known to exist.
        /// </summary>
        private WlanModel(
            ICoreInstanceProvider coreInstanceProvider,
            IProgressbarAdapter progressbarAdapter,
            IUserDialogsModel userDialogsModel)
        {
            this.coreInstanceProvider = coreInstanceProvider;

            synchProvider = this.coreInstanceProvider.GetInstanceOf<IUiSynchronizationProvider>();
            wlanManager = this.coreInstanceProvider.GetInstanceOf<IL2WlanManager>();
            messageDistributor = this.coreInstanceProvider.GetInstanceOf<IMessageDistributor>();
            coreGuiSeparation = this.coreInstanceProvider.GetInstanceOf<IL2CoreGuiSeparation>();
            this.progressbarAdapter = progressbarAdapter;
            this.userDialogsModel = userDialogsModel;
        }

        /// <summary>
        /// Initialization runs in order: the core objects are resolved first, the cache is built
        /// from them, and only then is OnChange subscribed, so a change cannot arrive before the
        /// lists exist.
        /// </summary>
        private void InitWlan()
        {
            globalWiFi = coreInstanceProvider.GetInstanceOf<IL2GlobalWifi>();
            coreWlanModel = coreInstanceProvider.GetInstanceOf<IWlanCoreModel>();
            lowerCoreLogic = coreInstanceProvider.GetInstanceOf<IL2CoreLogic>();
            systemProfileHandling = wlanManager.SystemProfileHandling;
            wlanAvailableNetworkHandling = coreInstanceProvider.GetInstanceOf<IL2WlanAvailableNetworkHandling>();

            UpdateWlanConnectionProfiles();

            wlanManager.Changed += OnChange;
        }

        /// <summary>
        /// Progress bars for other service types are ignored. For WLAN, a fresh WlanProgressContext
        /// is installed as observer before the bar is shown, so completion reports come back to
        /// this model for that connection.
        /// </summary>
        private void wlanService_ShowProgressbar(
            ProgressbarType progressbarType,
            ServiceType st,
            string connection)
        {
            if (st != ServiceType.Wlan)
                return;

            progressbarAdapter.ProgressObserver = new WlanProgressContext(this, connection, serviceManager);
            progressbarAdapter.ShowProgressbar(progressbarType, st, connection);
        }

        public IServiceManager ServiceManager
        {
            set
            {
                serviceManager = value;
                // The cast yields null when the WLAN slot holds no IWlanService, and in that case
                // the model is left uninitialized.
                wlanService = serviceManager[RankModuleType.Wlan] as IWlanService;

                if (wlanService != null)
                {
                    wlanService.ShowProgressbar += wlanService_ShowProgressbar;
                    InitWlan();
                }                
            }
        }

        public IL2WlanSystemProfileHandling SystemProfileHandling
        {
            get { return systemProfileHandling; }
        }

        /// <summary>
        /// The network list dialog returns the chosen connection, or null when the user leaves
        /// without choosing. A chosen connection that is not connected is connected, and a
        /// connected one is disconnected. ConnectWlan and the progress handlers call back into this
        /// method, so the dialog reappears until the user makes a final choice or cancels.
        /// </summary>
        public void ViewAvailableNetworks()
        {
            IL2WlanConnection wlanConnection = userDialogsModel.ViewAvailableWlans(
                wlanAvailableNetworkHandling, globalWiFi.IsAllowed());

            if (wlanConnection == null)
                return;

            if (wlanConnection.Status != ConnectionStatus.Connected)
            {
                ConnectWlan(serviceManager, wlanConnection);
            }
            else
            {
                DisconnectWlan();
            }
        }

        /// <summary>
        /// Build a view friendly ConnectionProfile list
        /// </summary>
        private void BuildList()
        {
            // The core lists and both view caches are cleared first, so a rebuild never keeps
            // stale entries. Example: with 2 preferred and 1 other core profile, the caches end up
            // with exactly 2 and 1 entries.
            coreWlanModel.Preferred.Clear();
            coreWlanModel.Other.Clear();
            preferredWlanConnectionProfiles.Clear();
            otherWlanConnectionProfiles.Clear();

            IL2WlanConnection connection = wlanManager.CurrentWlanConnection;

            foreach (IWlanConnectionProfile item in coreWlanModel.PreferredConnectionProfiles)
            {
                coreWlanModel.Preferred.Add(new DataHolder(item));
                var profile = new WlanProfile(RankModuleType.Wlan)
                {
                    Name = item.Name,
                    AutoVPN = item.AutoVpn
                };

                // A preferred profile is marked selected only when the current connection has a
                // profile with the same name. Other profiles are never marked.
                profile.Selected = connection != null && connection.Profile != null
                                                      && connection.Profile.Name == profile.Name;
                preferredWlanConnectionProfiles.Add(profile);
            }


            foreach (IWlanConnectionProfile item in coreWlanModel.OtherConnectionProfiles)
            {
                coreWlanModel.Other.Add(new DataHolder(item));
                // Non-preferred profiles get the WlanScan bearer rather than Wlan, which keeps
                // them apart from preferred ones in the view.
                var profile = new WlanProfile(RankModuleType.WlanScan)
                {
                    Name = item.Name,
                    AutoVPN = item.AutoVpn
                };

                otherWlanConnectionProfiles.Add(profile);
            }
        }

        /// <summary>
        /// When the core model cannot resume, the user gets the CN_NONE message; callers do not see
        /// the failure.
        /// </summary>
        private void Resume()
        {
            var success = coreWlanModel.Resume();
            if (!success)
            {
                messageDistributor.DistributeDisplayMessage(MessageID.CN_NONE);
            }
        }

        /// <summary>
        /// The count is compared first against the total of both caches. After that, each non-null
        /// manager profile must find a name match in the cache its Preferred flag selects. Example:
        /// caches of 3 preferred and 2 other with 5 manager profiles whose names all match means no
        /// change; 6 profiles, or one preferred name missing from the preferred cache, means
        /// change.
        /// </summary>
        private bool ProfilesHaveChanged(
            IEnumerable<IWlanConnectionProfile> list,
            int count)
        {
            if (count != preferredWlanConnectionProfiles.Count + otherWlanConnectionProfiles.Count)
                return true;

            foreach (IWlanConnectionProfile profile in list)
            {
                if (profile == null) 
                    continue;

                bool found = false;

                if (profile.Preferred)
                {
                    foreach (IConnectionProfile configuredProfile in preferredWlanConnectionProfiles)
                    {
                        if (configuredProfile.Name == profile.Name)
                        {
                            found = true;
                            break;
                        }
                    }

                    if (!found) 
                        return true;
                }
                else
                {
                    foreach (IConnectionProfile configuredProfile in otherWlanConnectionProfiles)
                    {
                        if (configuredProfile.Name != profile.Name) 
                            continue;

                        found = true;
                        break;
                    }

                    if (!found)
                        return true;
                }
            }

            return false;
        }

        private void OnChange(L2WlanManagerChange change)
        {
            // Only the Profiles and SystemProfiles flags matter here; a change carrying neither is
            // ignored without logging.
            if ((change & (L2WlanManagerChange.Profiles | L2WlanManagerChange.SystemProfiles)) != 0)
            {
                logger.Log(System.Diagnostics.TraceLevel.Info, "WLanModel.OnChange({0})", change);
                try
                {
                    lock (updLock)
                    {
                        // The manager fills this list with all its profiles, preferred or not;
                        // ProfilesHaveChanged sorts them by their Preferred flag.
                        var preferred = new List<IWlanConnectionProfile>();
                        wlanManager.GetConnectionProfiles(preferred);

                        if (ProfilesHaveChanged(preferred, preferred.Count))
                        {
                            UpdateWlanConnectionProfiles();

                            // ListChanged is raised inside the lock, so a subscriber that calls
                            // back into a locking method on another thread waits until the handler
                            // returns.
                            if (ListChanged != null)
                            {
                                ListChanged();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Only the exception message is logged, and the cache keeps whatever state it
                    // had reached.
                    logger.Log(System.Diagnostics.TraceLevel.Error, "WLanModel.OnChange: " + ex.Message);
                }
            }
        }

        internal bool SaveWlanSystemProfile(IL2WlanSystemProfile systemProfile, bool autoVpn)
        {
            return wlanManager.SaveWlanSystemProfile(systemProfile, autoVpn);
        }

        internal IL2WlanConnection GetConnection(string connectionName)
        {
            return wlanManager.GetConnection(connectionName);
        }

        /// <summary>
        /// The connect runs later on the UI synchronization context, not on the caller's thread.
        /// The lambda captures the name and builds a new progress context for that run.
        /// </summary>
        internal void PostConnectWlanToServiceManager(string wlanConnectionName)
        {
            synchProvider.Post(state => wlanService.ConnectTo(wlanConnectionName, new WlanProgressContext(this, wlanConnectionName, serviceManager)));      
        }

        /// <summary>
        /// autoCancel selects the result check after a finished attempt; otherwise the network list
        /// is shown again.
        /// </summary>
        internal void WlanConnectProgressCompleted(bool autoCancel, IProgressObserver progressContext)
        {
            if (autoCancel)
            {
                CheckResultForProgressCompleted(progressContext);
            }
            else
            {
                ViewAvailableNetworks();
            }
        }

        /// <summary>
        /// core events:
        /// </summary>
        public event Action<L2WlanManagerChange> Changed
        {
            // Subscriptions go straight to the core model, so adding a handler before InitWlan
            // fails because coreWlanModel is still null.
            add { coreWlanModel.Changed += value; }
            remove { coreWlanModel.Changed -= value; }
        }

        public string HelpFileUrl
        {
            get { return coreGuiSeparation.EnvironmentDataGetInstanceLanguagesHelpfileMobileConnect; }
        }

        /// <summary>
        /// Event listener for a wlan list update.
        /// </summary>        
        public event MisaliaAction ListChanged;

        public bool IsPreferred
        {
            get { return coreWlanModel.IsPreferred; }
            set { coreWlanModel.IsPreferred = value; }
        }
    
        /// <summary>
        /// The profile is saved only when updateProfile is set, and a failed or throwing save
        /// returns false without touching the core data. After a successful or skipped save, the
        /// core model verifies the SSID with the preferred and auto-VPN flags. Existing items are
        /// also resumed, and a failed resume only shows a message while still returning true.
        /// </summary>
        public bool UpdateData(IL2WlanSystemProfile systemProfile, bool preferred, bool autoVpn, bool newItem, bool updateProfile)
        {
            var result = true;

            lock (updLock)
            {
                if (updateProfile)
                {
                    try
                    {
                        result = wlanManager.SaveWlanSystemProfile(systemProfile, autoVpn);
                    }
                    catch (Exception ex)
                    {
                        logger.Log(System.Diagnostics.TraceLevel.Error, ex);
                        result = false;
                    }
                }

                if (result)
                {
                    coreWlanModel.VerifyData(systemProfile.Ssid, preferred, autoVpn);
                    if (!newItem)
                    {
                        Resume();
                    }
                }

            }

            return result;
        }

        /// <summary>
        /// New list instances replace the old ones, so a list handed out earlier by reference is
        /// not changed by this rebuild.
        /// </summary>
        public void UpdateWlanConnectionProfiles()
        {
            preferredWlanConnectionProfiles = new List<IConnectionProfile>();
            otherWlanConnectionProfiles = new List<IConnectionProfile>();

            coreWlanModel.UpdateConnectionProfiles();

            BuildList();
        }

        /// <summary>
        /// The caller's lists are cleared and refilled with the same profile objects, not copies;
        /// null arguments throw ArgumentNullException.
        /// </summary>
        public void GetWlanConnectionProfiles(
            IList<IConnectionProfile> preferred,
            IList<IConnectionProfile> other)
        {
            if (preferred == null)
            {
                throw new ArgumentNullException("preferred");
            }

            if (other == null)
            {
                throw new ArgumentNullException("other");
            }

            preferred.Clear();
            other.Clear();

            foreach (IConnectionProfile item in preferredWlanConnectionProfiles)
            {
                preferred.Add(item);
            }

            foreach (IConnectionProfile item in otherWlanConnectionProfiles)
            {
                other.Add(item);
            }
        }

        /// <summary>
        /// When the manager refuses the deletion, an error message formatted with "1" is shown and
        /// false is returned. Otherwise the code waits for the core model to see the deletion and
        /// resumes. It then removes the first profile with that name from the preferred cache, or
        /// else from the other cache, raises ListChanged even if no name matched, and returns true.
        /// </summary>
        public bool DeleteProfile(string profileName)
        {
            lock (updLock)
            {
                var result = wlanManager.DeleteWlanSystemProfile(profileName);
                if (!result)
                {
                    string message = string.Format(StringsResolverProxy.GetString(Strings.WLanSystemError),"1");
                    userDialogsModel.DisplayMessage(message);
                    return result;
                }

                coreWlanModel.WaitForProfileDeletion(profileName);
                Resume();

                bool found = false;

                if (preferredWlanConnectionProfiles != null && preferredWlanConnectionProfiles.Count > 0)
                {
                    foreach (IConnectionProfile profile in preferredWlanConnectionProfiles)
                    {
                        if (profile.Name != profileName) 
                            continue;

                        // Breaking right after Remove stops the enumeration, which would otherwise
                        // throw once the list had changed under it.
                        preferredWlanConnectionProfiles.Remove(profile);
                        found = true;
                        break;
                    }
                }

                if (!found && otherWlanConnectionProfiles != null && otherWlanConnectionProfiles.Count > 0)
                {
                    foreach (IConnectionProfile profile in otherWlanConnectionProfiles)
                    {
                        if (profile.Name != profileName) continue;

                        otherWlanConnectionProfiles.Remove(profile);
                        break;
                    }
                }

                if (ListChanged != null)
                {
                    ListChanged();
                }

                return true;
            }
        }

        private  bool IsAbcActive
        {
            get { return lowerCoreLogic.IsAbcFullMode; }
        }

        private bool HasCorporateAnchorPoint
        {
            get { return coreGuiSeparation.MisaliaSettingsProfileAbcHasCorporateAnchorPoint; }
        }

        /// <summary>
        /// True when any one of the supported VPN client options is enabled in the settings
        /// profile.
        /// </summary>
        private bool IsVpnConfigured
        {
            get
            {
                return MisaliaSettings.Profile.VPN.UseMsVPN ||
                       MisaliaSettings.Profile.VPN.UseOtherVPN ||
                       MisaliaSettings.Profile.VPN.UseCheckpointVPN ||
                       MisaliaSettings.Profile.VPN.UseCiscoVPN ||
                       MisaliaSettings.Profile.VPN.UseFortinetVPN ||
                       MisaliaSettings.Profile.VPN.UseCiscoAnyConnectVPN ||
                       MisaliaSettings.Profile.VPN.UseF5NetworksVPN;
            }
        }

        /// <summary>
        /// The start-VPN option is shown only when a VPN is configured, the lower core logic is in
        /// full mode, and no corporate anchor point is set.
        /// </summary>
        public bool IsStartVpnVisible
        {
            get { return IsVpnConfigured && IsAbcActive && !HasCorporateAnchorPoint; }
        }

        /// <summary>
        /// A null or empty name opens an empty profile editor; any other name is treated as an SSID
        /// and edited.
        /// </summary>
        public void ViewProfile(string profileName)
        {
            if (string.IsNullOrEmpty(profileName))
            {
                CreateEmptyProfile();
            }
            else
            {
                EditProfile(profileName);
            }
        }

        private void CreateEmptyProfile()
        {
            var handler = ViewEmptyProfileRequest;

            // With no subscriber, the request is dropped.
            if (handler == null) return;

            handler();
        }

        /// <summary>
        /// An unknown profile shows an error message formatted with "0", and a hotspot profile
        /// opens the utility WLAN view. Every other check result opens the editor without forcing
        /// the preferred flag.
        /// </summary>
        private void EditProfile(string ssid)
        {
            IL2WlanSystemProfile systemProfile;
            L2WlanProfileCheckResult check = coreWlanModel.GetSystemProfile(ssid, out systemProfile);

            if (check == L2WlanProfileCheckResult.Unknown)
            {
                string message = string.Format(StringsResolverProxy.GetString(Strings.WLanSystemError),"0");
                userDialogsModel.DisplayMessage(message);
                return;
            }

            if (check == L2WlanProfileCheckResult.HotspotCheck)
            {              
                coreGuiSeparation.UtilitiesShowWlan();
                return;
            }

            var wlanProfile = new WlanSystemProfile(systemProfile);
            ViewProfile(wlanProfile, false);
        }

        private void ViewProfile(WlanSystemProfile profile, bool setPreferred)
        {            
            // IsPreferred is set before the handler check, so forcing it takes effect on the core
            // model even when nobody handles the request.
            if (setPreferred)
            {
                IsPreferred = true;
            }

            var handler = ViewProfileRequest;

            if (handler == null) return;

            // The view data takes IsPreferred and auto-VPN from the core model, not from the
            // profile, so it reflects what the core model currently holds.
            var data = new WlanProfileViewData(
                profile.Ssid,
                IsPreferred,
                profile.ConnectionType,
                profile.ConnectionMode,
                profile.AuthenticationType,
                profile.EncryptionType,
                profile.CharacterType,
                profile.NetworkKeyOrPassPhrase,
                coreWlanModel.IsAutoVpn);

            handler(data);
        }

        /// <summary>
        /// The profile check picks the path. OK posts the connect straight away. A hotspot profile
        /// shows a message and returns to the list. An empty password opens the editor with
        /// preferred forced and then the list. Missing data asks for an SSID, and a wrong password
        /// asks for a new one; cancelling either returns to the list. Every remaining case saves
        /// the profile and lets WlanManagerChangeListener connect once the manager reports it.
        /// </summary>
        private void ConnectWlan(
            IServiceManager serviceManager,
            IL2WlanConnection connection)
        {
            IL2WlanSystemProfile systemProfile;
            L2WlanProfileCheckResult checkResult = coreWlanModel.GetSystemProfile(connection, out systemProfile);
            if (checkResult == L2WlanProfileCheckResult.OK)
            {
                PostConnectWlanToServiceManager(connection.Name);
                return;
            }

            if (checkResult == L2WlanProfileCheckResult.HotspotCheck)
            {
                userDialogsModel.DisplayMessage(Strings.NetworkNotSupported);
                ViewAvailableNetworks();
                return;
            }

            var wlanSystemProfile = new WlanSystemProfile(systemProfile);
            if (checkResult == L2WlanProfileCheckResult.PasswordEmpty)
            {
                ViewProfile(wlanSystemProfile, true);
                ViewAvailableNetworks();
                return;
            }

            if (checkResult == L2WlanProfileCheckResult.PasswordErrorMissingData)
            {
                string ssid;
                bool saveClicked = EnterWiFiSsid(out ssid);
                if (!saveClicked)
                {
                    ViewAvailableNetworks();
                    return;
                }
                else
                {
                    wlanSystemProfile.Ssid = ssid;
                }
            }

            if (checkResult == L2WlanProfileCheckResult.PasswordIncorrect)
            {
                bool userClickedSave = EnterWiFiPassword(wlanSystemProfile);
                if (!userClickedSave)
                {
                    ViewAvailableNetworks();
                    return;
                }
            }

            new WlanManagerChangeListener(this, serviceManager, wlanSystemProfile).SaveProfileAndListenForUpdates();
        }

        private bool EnterWiFiSsid(out string ssid)
        {
            var result = DialogResult.OK;
            ssid = string.Empty;

            return result == DialogResult.OK;
        }

        /// <summary>
        /// The dialog validates each entry through VerifyEnterPassword, which writes the typed key
        /// into the profile. Only an OK result counts as saved.
        /// </summary>
        private bool EnterWiFiPassword(WlanSystemProfile profile)
        {
            var result = userDialogsModel.EnterWifiPassword(profile.Ssid,
                                                            passwordVerificationData => VerifyEnterPassword(profile,
                                                                                                            passwordVerificationData));
            return result == DialogResult.OK;
        }

        private void DisconnectWlan()
        {
            wlanService.Disconnect();
        }

        /// <summary>
        /// Each entered key is stored in the profile before it is checked, so the profile keeps the
        /// last entry. The formal check fills the validity flag and error text the dialog shows.
        /// </summary>
        private void VerifyEnterPassword(WlanSystemProfile profile,
                                         IPasswordVerificationData passwordVerificationData)
        {
            profile.NetworkKeyOrPassPhrase = passwordVerificationData.Password;
            string message;
            passwordVerificationData.IsValid = CheckPasswordFormally(profile, out message);
            passwordVerificationData.ErrorInformation = message;
        }

        /// <summary>
        /// On Windows XP only an explanatory message is shown; other systems let the user choose
        /// between checking settings and returning to the list.
        /// </summary>
        private void CheckResultForProgressCompleted(IProgressObserver progressContext)
        {
            if (OsVersionHandler.OsVersion == OsType.WinXP)
            {
                DisplayMessageForWinXp();
            }
            else
            {
                DecideNextStep(progressContext);
            }
        }

        private void DecideNextStep(IProgressObserver progressContext)
        {
            // A true result means the check-settings button was chosen; the profile of the current
            // network is then opened, and otherwise the network list reappears.
            bool checkNotOpen = userDialogsModel.DisplayErrorMessage(
                StringsResolverProxy.GetString(Strings.WiFiConnectionTimeoutError), 
                Strings.CheckSettings, Strings.ButtonCancel);

            if (checkNotOpen)
            {
                ViewProfile(wlanService.Network);
            }
            else
            {
                ViewAvailableNetworks();
            }
        }

        private void DisplayMessageForWinXp()
        {
            userDialogsModel.DisplayMessage(StringsResolverProxy.GetString(Strings.WiFiConnectionOpenErrorUsingWinXP));          
        }

        /// <summary>
        /// Each check result maps to a resource message; the numbers are filled into the format
        /// strings as the allowed lengths for that case. An empty message together with true means
        /// success. Results not listed fall to the default and also count as success.
        /// </summary>
        public bool CheckPasswordFormally(WlanSystemProfile systemProfile, out string message)
        {
            L2WlanPasswordCheckResult passwordCheckResult = CheckPasswordFormat(systemProfile);

            switch (passwordCheckResult)
            {
                case L2WlanPasswordCheckResult.OK:
                    message = string.Empty;  //shorthand for success
                    return true;

                case L2WlanPasswordCheckResult.Empty:
                    message = Strings.NetworkKeyEmpty;
                    return false;

                case L2WlanPasswordCheckResult.WepStandardLength:
                    message = string.Format(Strings.NetworkKeyLenghtOption, "5", "13");
                    return false;

                case L2WlanPasswordCheckResult.WepHexLength:
                    message = string.Format(Strings.NetworkKeyLenghtOption, "10", "26");
                    return false;

                case L2WlanPasswordCheckResult.WepWrongCharacterType:
                    message = Strings.NetworkKeyWrongByNoneOrWep;
                    return false;

                case L2WlanPasswordCheckResult.WPAShortLength:
                    message = string.Format(Strings.NetworkKeyLenghtInteval, "8", "63");
                    return false;

                case L2WlanPasswordCheckResult.WPALongLength:
                    message = string.Format(Strings.NetworkKeyLenght , "64");
                    return false;

                case L2WlanPasswordCheckResult.WPAWrongCharacterType:
                    message = Strings.NetworkKeyWrongByTkipOrAes;
                    return false;

                case L2WlanPasswordCheckResult.WPAWrongCombination:
                    message = Strings.NetworkKeyWrongCombination;
                    return false;

                case L2WlanPasswordCheckResult.IEEE8021XPasswordMustBeEmpty:
                    message = Strings.NetworkKeyMustNotBeEmpty;
                    return false;

                default:
                    message = string.Empty;  //shorthand for success
                    return true;
            }
        }

        /// <summary>
        /// A null profile throws ArgumentNullException. The character type goes by reference
        /// because the handler may adjust it, and the adjusted value is written back into the
        /// profile.
        /// </summary>
        private L2WlanPasswordCheckResult CheckPasswordFormat(WlanSystemProfile systemProfile)
        {
            if (systemProfile == null)
            {
                throw new ArgumentNullException("systemProfile");
            }

            L2WlanSystemProfileCharacterType characterType = systemProfile.CharacterType;

            L2WlanPasswordCheckResult result = systemProfileHandling.CheckPasswordFormat(
                systemProfile.AuthenticationType,
                systemProfile.EncryptionType,
                ref characterType ,
                systemProfile.NetworkKeyOrPassPhrase);

            systemProfile.CharacterType = characterType;

            return result;
        }

        #endregion ctor


    }
}
