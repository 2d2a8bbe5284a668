#region Using directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.Gui.Interfaces.Adapter;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
using static Galrotro.Platform.OPCO;
using IConnectionProfile = Galrotro.Gui.Interfaces.Common.IConnectionProfile;
using Galrotro.DataAccessor;
using Galrotro.LogEngine;
using Galrotro.Resources;

#endregion

namespace Galrotro.Model.Connection
{
    internal sealed class Model : IConnectionsModel, IConnectionsAdapter, IConnectionPriorisationModel
    {
        #region members
        /// <summary>
        /// The Proxy running state value "NotRunning"
        /// </summary>
        private const int NotRunning = 0;
        /// <summary>
        /// The Proxy running state value "Running"
        /// </summary>
        private const int Running = 1;

        /// <summary>
        /// Occurs when locking is changed
        /// </summary>
        public event Action GetLocking;

        /// <summary>
        /// Occurs when selected roaming situation is changed.
        /// </summary>
        public event Action SelectedRoamingSituationChanged;

        private readonly Logger logger;

        private IEnumerable<IL0RankModule> rankModules4Home;

        private IEnumerable<IL0RankModule> rankModules4Roaming;

        private readonly ConnectionProfileContainer profileLists;
        private readonly Dictionary<Guid, IConnectionProfile> profiles = new Dictionary<Guid, IConnectionProfile>();

        private readonly IConnectionUi connectionUi;

        private IWlanLogicModel wlanModel;

        private readonly List<IConnectionProfile> preferredWlanProfiles = new List<IConnectionProfile>();

        private readonly List<IConnectionProfile> otherWlanProfiles = new List<IConnectionProfile>();

        private readonly List<IConnectionProfile> dialupProfiles = new List<IConnectionProfile>();

        private bool roaming;

        private MobileConnectionProfile selectedProfile;

        private IDialUpModel dialupModel;

        private IServiceManager serviceManager;
        private RoamingSituation selectedRoamingSituation;
        private readonly IL2CoreLogic coreLogic;

        private readonly ICoreInstanceProvider coreInstanceProvider;
        private readonly IUiSynchronizationProvider threadSynchronizer;

        private int runningState = NotRunning;
        private bool viewAvailableToolEnabled;

        /// <summary>
        /// Fires if enabling of "View Available Networks" is changed.
        /// </summary>
        public event Action<bool> OnViewAvailableToolEnable;

        private bool changed;

        #endregion

        #region Properties
        /// <summary>
        /// Occurs when roaming setting is changed.
        /// </summary>
        public event Action RoamingChanged;

        /// <summary>
        /// Gets the active Roaming Situation
        /// </summary>
        /// <value>The active Roaming Situation</value>
        public RoamingSituation ActiveRoamingSituation { get { return roaming ? RoamingSituation.Abroad : RoamingSituation.Home; } }

        /// <summary>
        /// Sets the service manager
        /// </summary>
        /// <value>The service manager</value>
        public IServiceManager ServiceManager
        {
            private get
            {
                return serviceManager;
            }
            set
            {
                serviceManager = value;
                if (serviceManager != null)
                {
                    serviceManager.RoamingChanged += serviceManager_RoamingChanged;
                    serviceManager.ServiceStateChanged += serviceManager_ServiceStateChanged;
                    serviceManager.OnSetViewAvailableMobileToolEnabled += () => SetViewAvailableToolEnabled(!IsServiceActive(ServiceType.Mobile));
                    // The modules are read as soon as there are services: the Status tab's
                    // connection-type tools show their state from the start.
                    InitFromData();
                }
            }
        }

        /// <summary>
        /// Sets if view available mobile tool is enabled.
        /// </summary>
        /// <value>True if view available mobile tool is enabled, otherwise false.</value>
        public void SetViewAvailableToolEnabled(bool enable)
        {
            var action = OnViewAvailableToolEnable;
            // Nothing is done without a subscriber, or when the state is unchanged. Because of
            // this, calling it in the constructor before any handler exists leaves the value at
            // false.
            if (action != null && viewAvailableToolEnabled != enable)
            {
                // While priorisation is locked, a request to enable is turned into false. The
                // stored state therefore never shows enabled while locked.
                if (PriorisationLocked)
                {
                    if (enable)
                    {
                        enable = false;
                        logger.Log(TraceLevel.Verbose, "ToolViewAvailableMobile: TabPage locked");
                    }
                }

                viewAvailableToolEnabled = enable;
                action(enable);
            }
        }

        /// <summary>
        /// Sims the property changed.
        /// </summary>
        /// <param name="notUsed">The notUsed.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs "/> instance containing the event data.</param>
        private void Sims_PropertyChanged(object notUsed, PropertyChangedEventArgs e)
        {
            try
            {
                // Only IsCurrent changes of the SIM settings matter, since they decide which
                // mobile profiles apply.
                if (e == null || string.IsNullOrEmpty(e.PropertyName) || e.PropertyName != "IsCurrent")
                {
                    // only interested in IsCurrent changes.
                    return;
                }

                GetNewMobileProfiles();
            }
            catch (Exception exception)
            {
                logger.Log(TraceLevel.Error, exception);
            }
        }

        private void serviceManager_ServiceStateChanged(IService e)
        {
            var tmpServiceStateChanged = ServiceStateChanged;
            if (tmpServiceStateChanged != null)
            {
                // Post runs the handler asynchronously on the UI thread, so service state events
                // from other threads reach the interface on its own thread.
                threadSynchronizer.Post(callback => tmpServiceStateChanged(e));
            }
        }

        private void serviceManager_RoamingChanged(bool roaming)
        {
            // The model reacts only to a real change of roaming. SetRoaming reloads all profile
            // lists, so repeated equal notifications would be costly.
            if (roaming != this.roaming)
            {
                SetRoaming(roaming);
                OnConnectionsChanged(false);
            }
        }

        /// <summary>
        /// Gets the selected roaming situation.
        /// </summary>
        /// <value>The selected roaming situation.</value>
        public RoamingSituation SelectedRoamingSituation
        {
            get
            {
                return selectedRoamingSituation;
            }

            private set
            {
                if (selectedRoamingSituation == value)
                {
                    return;
                }

                selectedRoamingSituation = value;
                OnSelectedRoamingSituationChanged(EventArgs.Empty);
            }
        }

        private List<IConnectionProfile> GetPreferredWlanProfiles()
        {
            var preferredWlanModuleSetting = OpcoSettings.Profile.Misc.AdvancedWindowSettings.PrioritiesViewSettings[RankModuleType.Wlan];
            if (!preferredWlanModuleSetting.ShowProfiles)
            {
                return new List<IConnectionProfile>();
            }

            return new List<IConnectionProfile>(preferredWlanProfiles);
        }

        private List<IConnectionProfile> GetOtherWlanProfiles()
        {
            var otherWlanModuleSetting = OpcoSettings.Profile.Misc.AdvancedWindowSettings.PrioritiesViewSettings[RankModuleType.OtherWlan];
            if (!otherWlanModuleSetting.ShowProfiles)
            {
                return new List<IConnectionProfile>();
            }

            return new List<IConnectionProfile>(otherWlanProfiles);
        }

        private List<IConnectionProfile> GetDialupProfiles()
        {
            var dialupModuleSetting = OpcoSettings.Profile.Misc.AdvancedWindowSettings.PrioritiesViewSettings[RankModuleType.DialUp];
            if (!dialupModuleSetting.ShowProfiles)
            {
                return new List<IConnectionProfile>();
            }

            return new List<IConnectionProfile>(dialupProfiles);
        }

        private List<IConnectionProfile> GetalvoZoProfiles(RankModuleType bearer)
        {
            var moduleSetting = OpcoSettings.Profile.Misc.AdvancedWindowSettings.PrioritiesViewSettings[bearer];
            if (!moduleSetting.ShowProfiles)
            {
                return new List<IConnectionProfile>();
            }

            var profiles = connectionUi.GetProfileList(bearer);
            var mobileProfiles = new List<IConnectionProfile>();
            foreach (var profile in profiles)
            {
                var mcp = new MobileConnectionProfile(bearer, profile);
                mobileProfiles.Add(mcp);
            }

            logger.Log(TraceLevel.Info, "Connection.Model {0}, {1} Profiles found.", bearer, mobileProfiles.Count.ToString());
            return mobileProfiles;
        }

        private void CopyModules(IEnumerable<IL0RankModule> source, out IEnumerable<IL0RankModule> target)
        {
            var tmpSourceModules = new List<IL0RankModule>();
            foreach (var model in source)
            {
                tmpSourceModules.Add(model); 
            }

            target = tmpSourceModules;
        }

        private void SetConnectionsList(IEnumerable<IL0RankModule> connectionsList)
        {
            RankModules = connectionsList;
            var handler = ModuleListChanged;
            if (handler != null)
            {
                handler();
            }
        }

        private void GetNewProfilesForAllModules()
        {
            GetNewMobileProfiles();
            GetNewWlanProfiles();
            GetNewDialUpProfiles();
            DoProfileListChanged(Guid.Empty);
        }

        private void GetNewMobileProfiles()
        {
            // Interlocked.Exchange acts as a reentrancy guard: if a refresh is already running,
            // the call returns at once instead of queuing a second refresh. The flag is set and
            // tested in a single atomic step.
            if (Interlocked.Exchange(ref runningState, Running) != NotRunning)
            {
                return;
            }

            SendOrPostCallback proc = state =>
            {
                // The container key is removed before Add, so the same key is never added twice.
                // OnlineWeb is replaced only when web sessions exist; otherwise any earlier
                // OnlineWeb list is left as it was.
                profileLists.Remove(RankModuleType.OnlineGeneric);
                profileLists.Add(RankModuleType.OnlineGeneric, GetalvoZoProfiles(RankModuleType.OnlineGeneric));
                if (connectionUi.HasWebSessions)
                {
                    profileLists.Remove(RankModuleType.OnlineWeb);
                    profileLists.Add(RankModuleType.OnlineWeb, GetalvoZoProfiles(RankModuleType.OnlineWeb));
                }
            };

            // Send runs the refresh on the UI thread and waits for it to finish. Only after that
            // is runningState put back to NotRunning, so the guard covers the whole refresh.
            threadSynchronizer.Send(proc);
            // If the callback throws, this reset is never reached, so runningState stays Running
            // and every later mobile refresh is skipped.
            Interlocked.Exchange(ref runningState, NotRunning);
        }

        private void GetNewWlanProfiles()
        {
            // Both WLAN keys are removed before the lists are reloaded and added again. When no
            // adapter is set, the earlier lists are added back.
            profileLists.Remove(RankModuleType.Wlan);
            profileLists.Remove(RankModuleType.OtherWlan);
            SetWlanProfileList();
            profileLists.Add(RankModuleType.Wlan, GetPreferredWlanProfiles());
            profileLists.Add(RankModuleType.OtherWlan, GetOtherWlanProfiles());
        }

        private void GetNewDialUpProfiles()
        {
            profileLists.Remove(RankModuleType.DialUp);
            SetDialUpProfileList();
            profileLists.Add(RankModuleType.DialUp, GetDialupProfiles());
        }

        private void DoProfileListChanged(Guid id)
        {
            profiles.Clear();
            // The dictionary is rebuilt from every list each time, so it matches the container
            // exactly before ProfileListChanged is raised.
            foreach (IList<IConnectionProfile> list in profileLists.Values)
            {
                foreach (IConnectionProfile profile in list)
                {
                    // Profiles are keyed by Id, and when two lists hold the same Id the first one
                    // found wins. Null entries are skipped.
                    if (profile != null && !profiles.ContainsKey(profile.Id))
                    {
                        profiles.Add(profile.Id, profile);
                    }
                }
            }

            OnProfileListsChanged(id);
        }

        private void OnProfileListsChanged(Guid id)
        {
            var handler = ProfileListChanged;
            if (handler != null)
            {
                handler(id);
            }
        }

        private void Check4Changes(bool leaveSuspendMode)
        {
            // The changed flag is cleared before the change event is raised. A move made by a
            // handler during OnConnectionsChanged therefore sets it again and is not lost.
            if (changed)
            {
                logger.Log(TraceLevel.Verbose, "SaveChanges");
                changed = false;
                OnConnectionsChanged(leaveSuspendMode);
            }

            // Profile saving stops early when the container is empty. In that case the delete
            // queue is not processed either.
            if (ProfileLists.Count < 1)
            {
                return;
            }

            if (ProfileLists.ContainsKey(RankModuleType.OnlineGeneric))
            {
                SetIntoDataStore(ProfileLists[RankModuleType.OnlineGeneric]);
            }

            if (ProfileLists.ContainsKey(RankModuleType.OnlineWeb))
            {
                SetIntoDataStore(ProfileLists[RankModuleType.OnlineWeb]);
            }

            // Profiles queued by DeleteMobileProfile are removed from the store only here, after
            // the modified profiles have been written. The queue is then cleared so that no
            // profile is removed twice.
            foreach (MobileConnectionProfile toDelete in profileLists.ToDeleteList)
            {
                logger.Log(TraceLevel.Info, "Deleted Preference: " + toDelete.Name);
                connectionUi.RemoveProfile(toDelete.Profile);
            }

            profileLists.ToDeleteList.Clear();
        }

        private void SetIntoDataStore(IList<IConnectionProfile> list)
        {
            if (list == null)
            {
                return;
            }

            foreach (IConnectionProfile iConnection in list)
            {
                // The cast assumes the online lists hold only MobileConnectionProfile items. Any
                // other type throws InvalidCastException here.
                var connectionProfile = (MobileConnectionProfile)iConnection;
                if (connectionProfile.IsModified)
                {
                    // UpdateProxy runs before the profile is handed to connectionUi, so the stored
                    // profile carries the edited values.
                    connectionProfile.UpdateProxy();
                    logger.Log(TraceLevel.Info, "Modified Profile: " + connectionProfile.Profile.Name);
                    connectionUi.SetalvoZoProfile(connectionProfile.Profile);
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether Landing Page is visible after establishing Connection.
        /// </summary>
        /// <value><c>true</c> if Landing Page is visible; otherwise, <c>false</c>.</value>
        public bool HasLandingPage
        {
            get
            {
                return MisaliaSettings.Profile.Notification.ShowLandingPageAfterConnectVisible;
            }
        }

        private bool IsWlanServiceSelectable(IWlanService service)
        {
            return (service != null && (service.State == State.OutOfRange || !service.NoWlanNetworksExist));
        }

        /// <summary>
        /// Gets a value indicating whether global wi fi sku is activated
        /// </summary>
        /// <value>True if global wi fi sku is activated, otherwise false.</value>
        public bool GlobalWiFiSku
        {
            get
            {
                // The operator profile tells whether Global WiFi is offered.
                return OpcoSettings.Profile.Misc.GlobalWiFi;
            }
        }

        public bool IsFunctionEnabled
        {
            get
            {
                var tmpRibbonSetting = OpcoSettings.Profile.Misc.RibbonSettings[L0RibbonTabType.Priorities];
                // A missing ribbon setting for Priorities counts as visible.
                return tmpRibbonSetting == null || tmpRibbonSetting.Visible;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Check Lockings
        /// </summary>
        public void CheckLocking()
        {
            var action = GetLocking;
            if (action != null)
            {
                action();
            }
        }

        /// <summary>
        /// Initialize the model with data providing from external.
        /// </summary>
        public void InitFromData()
        {
            if (serviceManager == null)
            {
                return;
            }

            // A new provider is created on every call, so the unsubscribe before subscribing does
            // not affect earlier providers. Roaming is applied after the request so that
            // SetRoaming picks up the lists this provider delivered.
            var provider = new RankModuleProvider(serviceManager, coreLogic, coreInstanceProvider.GetInstanceOf<IL2CoreGuiSeparation>());
            provider.OnGetRankModules -= OnRankModulesProvided;
            provider.OnGetRankModules += OnRankModulesProvided;
            provider.ProcessGetRankModules();
            SetRoaming(ServiceManager.Roaming);
        }

        /// <summary>
        /// Executed when new rank modules are provided.
        /// </summary>
        /// <param name="result">The result.</param>
        private void OnRankModulesProvided(RankModuleProviderResult result)
        {
            // Each result fills only the list for its situation, home or roaming.
            if (result.IsForRoaming)
            {
                rankModules4Roaming = result.RankModules;
                return;
            }

            rankModules4Home = result.RankModules;
        }

        /// <summary>
        /// Event occurs when connection service state is changed.
        /// </summary>
        public event Action<IService> ServiceStateChanged;

        /// <summary>
        /// Flag indicating whether PriorisationLocked is yes or not
        /// </summary>
        /// <value>True if PriorisationLocked is set, otherwise false.</value>
        /// 
        public bool PriorisationLocked { get; set; }


        /// <summary>
        /// Updates the dial-up profiles.
        /// </summary>
        public void UpdateDialUpProfiles()
        {
            GetNewDialUpProfiles();
        }

        /// <summary>
        /// Accept dialup model to ge profiles from.
        /// </summary>
        /// <param name="model">The model.</param>
        public void TransferCurrentDialUpProfiles(IDialUpModel model)
        {
            dialupModel = model;
            GetNewDialUpProfiles();
        }

        /// <summary>
        /// Shows available networks for the given bearer type.
        /// </summary>
        /// <param name="bearer">The bearer type to show available networks for.</param>
        public void ViewAvailableNetworks(ServiceType bearer)
        {
            if (bearer == ServiceType.WLAN)
            {
                WlanLogic.ViewAvailableNetworks();
            }
            else
            {
                DeviceLogic.ViewAvailableMobile();
            }
        }

        /// <summary>
        /// Sets the device logic, which shows the available mobile networks (set by the objects configuration).
        /// </summary>
        public IDeviceLogicModel DeviceLogic { private get; set; }

        /// <summary>
        /// Sets the WLAN logic, which shows the available WLAN networks (set by the objects configuration).
        /// </summary>
        public IWlanLogicModel WlanLogic { private get; set; }

        /// <summary>
        /// Gets a value indicating whether at least one type of VPN is configured.
        /// </summary>
        /// <value><c>true</c> if at least one type of VPN is configured; otherwise, <c>false</c>.</value>
        public bool IsVpnConfigured
        {
            get
            {
                return (MisaliaSettings.Profile.VPN.UseMsVPN) ||
                       (MisaliaSettings.Profile.VPN.UseOtherVPN) ||
                       (MisaliaSettings.Profile.VPN.UseCheckpointVPN) ||
                       (MisaliaSettings.Profile.VPN.UseCiscoVPN) ||
                       (MisaliaSettings.Profile.VPN.UseFortinetVPN) ||
                       (MisaliaSettings.Profile.VPN.UseCiscoAnyConnectVPN) ||
                       (MisaliaSettings.Profile.VPN.UseF5NetworksVPN) ||
                       (MisaliaSettings.Profile.VPN.UseNcpVPN) ||
                       (MisaliaSettings.Profile.VPN.UseSonicWallAventailVPN);
            }
        }

        /// <summary>
        /// Gets a value indicating whether to select networks.
        /// </summary>
        /// <value><c>true</c> if to select network shows; otherwise, <c>false</c>.</value>
        public bool ShowSelectNetworks
        {
            get
            {
                return OpcoSettings.Profile.Misc.AdvancedWindowSettings.PrioritiesViewSettings.AllowSelectNetworks;
            }
        }

        /// <summary>
        /// Gets a value indicating whether to add profiles.
        /// </summary>
        /// <value><c>true</c> if to add profiles shows; otherwise, <c>false</c>.</value>
        public bool ShowAddProfiles
        {
            get
            {
                return OpcoSettings.Profile.Misc.AdvancedWindowSettings.PrioritiesViewSettings.AllowAddProfiles;
            }
        }

        /// <summary>
        /// Saves the changes
        /// </summary>
        public void SaveChanges(bool leaveSuspendMode)
        {
            var profiler = new Tracer();
            try
            {
                Check4Changes(leaveSuspendMode);
            }
            catch (Exception exception)
            {
                profiler.WriteErrorLine(exception);
            }
            finally
            {
                profiler.Dispose();
            }
        }

        /// <summary>
        /// Change the Ranking Modules to home or abroad
        /// </summary>
        /// <param name="roamingSituation">if set to <see langword="true">home</see> else <see langword="false">roaming</see></param>
        public void SwitchHomeAbroad(RoamingSituation roamingSituation)
        {
            if (SelectedRoamingSituation == roamingSituation)
            {
                return;
            }

            logger.Log(TraceLevel.Verbose, "SwitchHomeAbroad");
            if (roamingSituation == RoamingSituation.Home)
            {
                if (changed)
                {
                    // Before switching away, pending edits to the list on screen are re-indexed
                    // and copied into the other situation's store. The list being left while
                    // showing Home is rankModules4Roaming, and the reverse for Abroad. The copy
                    // makes the stored list independent of RankModules.
                    SetModuleIndizesNewSorted(RankModules);
                    CopyModules(RankModules, out rankModules4Roaming);
                }

                SetConnectionsList(rankModules4Home);
            }
            else
            {
                if (changed)
                {
                    SetModuleIndizesNewSorted(RankModules);
                    CopyModules(RankModules, out rankModules4Home);
                }

                SetConnectionsList(rankModules4Roaming);
            }

            // This is set after SetConnectionsList, so handlers of SelectedRoamingSituationChanged
            // already see the new RankModules. If the value is unchanged, the setter raises
            // nothing.
            SelectedRoamingSituation = roamingSituation;
        }

        /// <summary>
        /// Set the actual ranking module home or abroad
        /// </summary>
        public void ResetModuleList()
        {
            switch (SelectedRoamingSituation)
            {
                case RoamingSituation.Home:
                    SetConnectionsList(rankModules4Home);
                    break;
                case RoamingSituation.Abroad:
                    SetConnectionsList(rankModules4Roaming);
                    break;
            }
        }

        /// <summary>
        /// Update the current module list with the assigned module list
        /// </summary>
        /// <param name="modules">The ranking modules</param>
        /// <param name="roamingSituation">Home/Abroad</param>
        public void UpdateModuleList(IEnumerable<IL0RankModule> modules, RoamingSituation roamingSituation)
        {
            if (modules == null)
            {
                return;
            }

            // The flag is set before saving, so Check4Changes raises OnConnectionsChanged, which
            // re-indexes the modules and leaves suspend mode because SaveAndEstablish is true.
            changed = true;

            switch (roamingSituation)
            {
                case RoamingSituation.Home:
                    CopyModules(modules, out rankModules4Home);
                    SetConnectionsList(rankModules4Home);
                    break;
                case RoamingSituation.Abroad:
                    CopyModules(modules, out rankModules4Roaming);
                    SetConnectionsList(rankModules4Roaming);
                    break;
            }

            const bool SaveAndEstablish = true;
            SaveChanges(SaveAndEstablish);
        }

        /// <summary>
        /// Can a Wlan connection be selected
        /// </summary>
        /// <param name="service">The wlan service</param>
        /// <returns><c>true</c>if Wlan connection can be selected, otherwise <c>false</c></returns>
        public bool CanSelectWlan(IWlanService service)
        {
            if ((service == null) || PriorisationLocked)
            {
                return false;
            }

            // An active service can always be selected. An inactive one can be selected only when
            // it is out of range or sees at least one network.
            bool canSelectWlan = (this.IsServiceActive(service) || IsWlanServiceSelectable(service));
            return canSelectWlan;
        }

        /// <summary>
        /// Is service active
        /// </summary>
        /// <param name="service">the service</param>
        /// <returns><c>true</c>if service is active else <c>false</c></returns>
        public bool IsServiceActive(IService service)
        {
            if (service == null)
            {
                return false;
            }

            // A card that is activating, deactivating or waiting for a PIN counts as active, not
            // just a connected one.
            bool isActive = (service.State == State.Connected ||
                             service.State == State.DeactivatingDataCard ||
                             service.State == State.WaitForPin ||
                             service.State == State.ActivatingDataCard);
            return isActive;
        }

        /// <summary>
        /// Is service active
        /// </summary>
        /// <param name="mode">The connection mode</param>
        /// <returns><c>true</c>if service is active, otherwise <c>false</c></returns>
        public bool IsServiceActive(ServiceType mode)
        {
            // Only the first service of the given type is checked. serviceManager is not
            // null-checked here, unlike in IsServiceAvailable.
            foreach (var service in serviceManager.GetAllServices())
            {
                if (service.ServiceType == mode)
                {
                    return IsServiceActive(service);
                }
            }

            return false;
        }

        /// <summary>
        /// Indicates if any service with the given account type is available.
        /// </summary>
        /// <param name="mode">The account type.</param>
        /// <returns><c>true</c>if at least one service with the account type is available, otherwise <c>false</c>.</returns>
        public bool IsWlanServiceActive(string profileName)
        {
            foreach (var service in serviceManager.GetAllServices())
            {
                if (service is IWlanService && service.Network == profileName)
                {
                    return IsServiceActive(service);
                }
            }

            return false;
        }

        public bool IsServiceAvailable(ServiceType mode)
        {
            if (serviceManager == null)
            {
                return false;
            }

            foreach (var service in serviceManager.GetAllServices())
            {
                if (service.ServiceType == mode)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Gets the selectable networks bearer types.
        /// </summary>
        public RankModuleType SelectableBearerTypes
        {
            get
            {
                // The bearer types of all services are combined as flags. With no services, the
                // result is Unknown.
                RankModuleType rankModuleTypes = RankModuleType.Unknown;
                foreach (var service in serviceManager.GetAllServices())
                {
                    rankModuleTypes |= service.BearerType;
                }

                return rankModuleTypes;
            }
        }

        /// <summary>
        /// Event occurs when module list is changed.
        /// </summary>
        public event Action ModuleListChanged;

        /// <summary>
        /// Edits the given WLAN connection.
        /// </summary>
        /// <param name="ssid">The SSID of the connection to edit.</param>
        public void EditWlanConnection(string ssid)
        {
            if (this.EditWlanProfile != null)
            {
                this.EditWlanProfile(ssid);
            }
        }

        /// <summary>
        /// Creates a new mobile connection profile.
        /// </summary>
        /// <param name="bearerType">The internet type to add the connection for.</param>
        /// <returns>The new mobile connection profile.</returns>
        public IMobileConnectionProfile CreateMobileProfile(RankModuleType bearerType)
        {
            var mcp = connectionUi.CreateMobileProfile(bearerType);
            IMobileConnectionProfile profile = new MobileConnectionProfile(bearerType, mcp, true);
            profile.Name = GetDefaultalvoZoProfileName(bearerType, mcp.Name);
            return profile;
        }

        private string GetDefaultalvoZoProfileName(RankModuleType bearer, string namePrefix)
        {
            string profileName = namePrefix + " " + Strings.EditProfileCustomDefaultName;
            // The prefix is capped before the counter is appended. For example, a 300-character
            // name becomes its first 250 characters plus "...", 253 characters, and " 01" then
            // brings it to 256.
            if (profileName.Length > 253)
            {
                profileName = string.Format("{0}...", profileName.Substring(0, 250));
            }

            return GenerateProfileName(profileName, 1, bearer);
        }

        private string GenerateProfileName(string name, int counter, RankModuleType bearer)
        {
            // The counter is formatted with at least two digits: 1 gives "Name 01", 12 gives "Name
            // 12", and 100 gives "Name 100".
            string profileName = string.Format("{0} {1}", name, counter.ToString("00"));
            if (!ProfileExists(profileName, bearer))
            {
                return profileName;
            }

            // The method recurses until it finds a name not yet used in the bearer's list.
            // Recursion depth grows by one for each existing clash.
            return GenerateProfileName(name, ++counter, bearer);
        }

        private bool ProfileExists(string name, RankModuleType bearer)
        {
            if (!ProfileLists.ContainsKey(bearer))
            {
                return false;
            }

            foreach (var connectionProfile in ProfileLists[bearer])
            {
                if (connectionProfile.Name == name)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Adds a new WLAN connection.
        /// </summary>
        public void AddWlanConnection()
        {
            if (this.AddWlanProfiles != null)
            {
                this.AddWlanProfiles();
            }
        }

        /// <summary>
        /// Gets the Rank modules for current network status (home/abroad)
        /// </summary>
        /// <value>The rank modules.</value>
        public IEnumerable<IL0RankModule> CurrentStateRankModules
        {
            get
            {
                return roaming ? rankModules4Roaming : rankModules4Home;
            }
        }

        /// <summary>
        /// Gets the RankModules for the home situation.
        /// </summary>
        /// <value>The list.</value>
        public IEnumerable<IL0RankModule> RankModules4Home
        {
            get { return rankModules4Home; }
        }

        /// <summary>
        /// Gets the RankModules for the roaming situation.
        /// </summary>
        /// <value>The list.</value>
        public IEnumerable<IL0RankModule> RankModules4Roaming
        {
            get { return rankModules4Roaming; }
        }

        /// <summary>
        /// Gets the RankModules.
        /// </summary>
        public IEnumerable<IL0RankModule> RankModules { get; private set; }

        /// <summary>
        /// Gets the Container for all kind of profiles.
        /// </summary>
        public IConnectionProfileContainer ProfileLists
        {
            get { return profileLists; }
        }

        /// <summary>
        /// Event occurs when profile selection has changed, providing the selected profile id.
        /// </summary>
        public event Action<Guid> ProfileListChanged;

        /// <summary>
        /// Switches the manage status of the given module enabled to disabled and vice versa.
        /// </summary>
        /// <param name="bearer">The bearer type.</param>
        /// <param name="manage"><c>true</c> to manage the profile,  <c>false</c> otherwise.</param>
        public void SwitchManageStatus(RankModuleType bearer, bool manage)
        {
            // Wlan and OtherWlan are managed together. Switching Wlan also switches OtherWlan
            // first, and both then raise their own ConnectionsChanged.
            if (bearer == RankModuleType.Wlan)
            {
                SwitchManageStatus(RankModuleType.OtherWlan, manage);
            }

            // Only the first module of the bearer in the current roaming state's list changes. If
            // that list is null, this throws.
            foreach (var rankModule in CurrentStateRankModules)
            {
                if (rankModule.ModuleType == bearer)
                {
                    rankModule.Enabled = manage;
                    break;
                }
            }

            const bool LeaveSuspendMode = false;
            SetAbcCoreLogic(LeaveSuspendMode);
        }

        private void SetAbcCoreLogic(bool leaveSuspendMode)
        {
            if (coreLogic.HasAbc)
            {
                // ABC is updated only when suspend mode is left. Otherwise only the change event
                // and the status view update happen.
                if (leaveSuspendMode)
                {
                    coreLogic.AbcSuspendMode = false;
                    coreLogic.PerformAbcUpdate();
                }
            }

            FireConnectionChanged(leaveSuspendMode);
        }

        private void FireConnectionChanged(bool leaveSuspendMode)
        {
            var action = ConnectionsChanged;
            if (action != null)
            {
                action();
            }

            // serviceManager is used without a null check. This assumes ServiceManager was set
            // before any connection change is reported.
            serviceManager.UpdateStatusViewSetPreferredService();
        }

        /// <summary>
        /// Creates a custom mobile connection profile from the given profile.
        /// </summary>
        /// <param name="profile">The profile to create copy from.</param>
        /// <returns>The new profile.</returns>
        public IMobileConnectionProfile CreateCustomProfile(IMobileConnectionProfile profile)
        {
            if (!profile.IsCustom)
            {
                // A non-custom profile is never edited in place. A copy marked custom is returned
                // instead, with a generated unique name. A profile that is already custom is
                // returned unchanged.
                profile = new MobileConnectionProfile(profile.Bearer, ((MobileConnectionProfile)profile).Profile.Copy(), true);
                profile.Name = GetDefaultalvoZoProfileName(profile.Bearer, profile.Name);
            }

            return profile;
        }

        /// <summary>
        /// Saves the given profile.
        /// </summary>
        /// <param name="profile">The profile to save.</param>
        public void SaveProfile(IMobileConnectionProfile profile)
        {
            using (var profiler = new Tracer())
            {
                try
                {
                    // Unmodified profiles are ignored, so selection, saving and events happen only
                    // after an edit.
                    if (!profile.IsModified)
                    {
                        return;
                    }

                    var connectionProfile = (MobileConnectionProfile) profile;
                    if (connectionProfile.IsNew)
                    {
                        // A new profile is inserted before the profile that was last selected or
                        // saved. The first time this runs, selectedProfile is null.
                        profileLists.AddBefore(profile.Bearer, selectedProfile, profile);
                    }

                    selectedProfile = connectionProfile;
                    const bool LeaveSuspendMode = false;
                    Check4Changes(LeaveSuspendMode);
                    DoProfileListChanged(selectedProfile.Id);
                }
                catch (Exception exception)
                {
                    profiler.WriteErrorLine(exception);
                }
            }
        }

        /// <summary>
        /// Deletes the given profile.
        /// </summary>
        /// <param name="profile">The profile to delete.</param>
        public void DeleteProfile(IConnectionProfile profile)
        {
            if (profile == null)
            {
                return;
            }

            switch (profile.Bearer)
            {
                case RankModuleType.Wlan:
                case RankModuleType.OtherWlan:
                case RankModuleType.WLAN:
                    DeleteWlanProfile(profile);
                    break;

                case RankModuleType.OnlineGeneric:
                case RankModuleType.OnlineWeb:
                    DeleteMobileProfile(profile as IMobileConnectionProfile);
                    Check4Changes(false);
                    break;
            }
        }

        private void DeleteWlanProfile(IConnectionProfile profile)
        {
            if (profile == null)
            {
                return;
            }

            using (var profiler = new Tracer())
            {
                try
                {
                    wlanModel.DeleteProfile(profile.Name);
                    GetNewWlanProfiles();
                }
                catch (Exception exception)
                {
                    profiler.WriteErrorLine(exception);
                }
            }
        }

        private List<IConnectionProfile> CreateProfileList(RankModuleType bearer, List<IMobileCoreProfile> sourceProfiles)
        {
            try
            {
                logger.Log(TraceLevel.Verbose, "CreateProfileList");
                var resultList = new List<IConnectionProfile>();
                foreach (var profile in sourceProfiles)
                {
                    resultList.Add(new MobileConnectionProfile(bearer, profile));
                }

                return resultList;
            }
            catch (Exception exception)
            {
                logger.Log(TraceLevel.Error, exception);
                return null;
            }
        }

        /// <summary>
        /// Deletes the given mobile profile.
        /// </summary>
        /// <param name="profile">The profile to delete.</param>
        public void DeleteMobileProfile(IMobileConnectionProfile profile)
        {
            var connectionProfile = profile as MobileConnectionProfile;
            if (connectionProfile == null || connectionProfile.Profile == null)
            {
                return;
            }

            using (var profiler = new Tracer())
            {
                try
                {
                    // Removing and re-adding the bearer's list builds a fresh list without the
                    // deleted profile, sorted by connectionUi. When the bearer has no list,
                    // nothing is queued for deletion.
                    if (!profileLists.TryGetValue(connectionProfile.Bearer, out IList<IConnectionProfile> profiles))
                    {
                        return;
                    }

                    // The profile is queued here, and the store deletion happens later in
                    // Check4Changes. DeleteProfile calls that right after this method returns.
                    profileLists.ToDeleteList.Add(connectionProfile);
                    profileLists.Remove(connectionProfile.Bearer);
                    var sourceProfiles = new List<IMobileCoreProfile>();

                    foreach (var variable in profiles)
                    {
                        if (!variable.Id.Equals(connectionProfile.Id))
                        {
                            sourceProfiles.Add(((MobileConnectionProfile)variable).Profile);
                        }
                    }

                    connectionUi.SortProfiles(ref sourceProfiles);
                    // If CreateProfileList fails it returns null. That null becomes the bearer's
                    // list, and later readers such as SetIntoDataStore and DoProfileListChanged
                    // must handle it.
                    profileLists.Add(connectionProfile.Bearer, CreateProfileList(connectionProfile.Bearer, sourceProfiles));
                    DoProfileListChanged(Guid.Empty);
                }
                catch (Exception exception)
                {
                    profiler.WriteErrorLine(exception);
                }
            }
        }

        /// <summary>
        /// Sets the profile as current profile.
        /// </summary>
        /// <param name="profile">The profile.</param>
        public void SetCurrentProfile(IConnectionProfile profile)
        {
            switch (profile.Bearer)
            {
                case RankModuleType.OnlineGeneric:
                case RankModuleType.OnlineWeb:
                    SetCurrentProfileForMobile(profile);
                    break;

                case RankModuleType.DialUp:
                    SetCurrentProfileForDialUp(profile);
                    break;

                default:
                    // Only mobile and dial-up profiles can become current. Any other bearer
                    // throws.
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void SetCurrentProfileForMobile(IConnectionProfile profile)
        {
            // Store writes and the change event happen only when the container reports a change in
            // the current profile.
            var refreshProfiles = profileLists.SetAsCurrent(profile);
            if (refreshProfiles)
            {
                const bool LeaveSuspendMode = false;
                Check4Changes(LeaveSuspendMode);
                OnProfileListsChanged(profile.Id);
            }
        }

        private void SetCurrentProfileForDialUp(IConnectionProfile profile)
        {
            if (dialupModel == null)
            {
                return;
            }

            dialupModel.SetDefaultEntry(profile.Name);
            // Dial-up profiles are reloaded after the new default entry is set, so the list shows
            // the new default.
            profileLists.Remove(RankModuleType.DialUp);
            SetDialUpProfileList();
            profileLists.Add(RankModuleType.DialUp, GetDialupProfiles());
        }

        private void SetDialUpProfileList()
        {
            if (dialupModel == null)
            {
                return;
            }

            // The list is refilled in place, because GetDialupProfiles copies it when it is read.
            dialupProfiles.Clear();
            dialupProfiles.AddRange(dialupModel.GetDialUpProfiles());
        }

        private void SetWlanProfileList()
        {
            if (wlanModel == null)
            {
                return;
            }

            // The WLAN logic clears and fills the two lists passed to it.
            wlanModel.GetConnectionProfiles(preferredWlanProfiles, otherWlanProfiles);
        }

        /// <summary>
        /// Raises the selected roaming situation changed event.
        /// </summary>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnSelectedRoamingSituationChanged(EventArgs e)
        {
            var handler = SelectedRoamingSituationChanged;
            if (handler != null)
            {
                handler();
            }
        }

        /// <summary>
        /// Occurs when the connection configuration was changed.
        /// </summary>
        /// <param name="leaveSuspendMode">if set to <c>true</c>[leave suspend mode].</param>
        private void OnConnectionsChanged(bool leaveSuspendMode)
        {
            logger.Log(TraceLevel.Verbose, "OnConnectionsChanged");
            SetModuleIndizesNewSorted(RankModules);
            SetAbcCoreLogic(leaveSuspendMode);
        }

        /// <summary>
        /// Sets the module list indizes new sorted.
        /// </summary>
        /// <param name="list">The list.</param>
        private void SetModuleIndizesNewSorted(IEnumerable<IL0RankModule> list)
        {
            if (list == null)
            {
                return;
            }

            var moduleList = new List<int>();
            foreach (var module in list)
            {
                moduleList.Add(module.Index);
            }

            // The indices already held by the modules are kept, but they are handed out again in
            // ascending order along the current list order. For example, modules listed with
            // indices 3, 1, 2 end up as 1, 2, 3, so the visual order becomes the rank order and no
            // new index values appear.
            moduleList.Sort();
            {
                var i = 0;
                foreach (var module in list)
                {
                    // This relies on the second pass over list giving the same sequence and count
                    // as the first. A lazily built or changing enumerable would misalign the
                    // indices, or throw when i runs past the end.
                    module.Index = moduleList[i++];
                    logger.Log(TraceLevel.Info, "SetModuleIndizesNewSorted" + module);
                }
            }
        }

        private void SetRoaming(bool value)
        {
            roaming = value;
            logger.Log(TraceLevel.Info, string.Format("SetRoaming:{0}", roaming.ToString()));
            // When there are unsaved reorderings, the current list is normalised before the list
            // for the new roaming state replaces RankModules.
            if (changed)
            {
                SetModuleIndizesNewSorted(RankModules);
            }

            var list = roaming ? rankModules4Roaming : rankModules4Home;
            // This runs before SetConnectionsList so that ModuleListChanged handlers see the
            // matching situation. GetNewProfilesForAllModules then rebuilds every profile list,
            // and RoamingChanged fires last.
            SelectedRoamingSituation = roaming ? RoamingSituation.Abroad : RoamingSituation.Home;
            SetConnectionsList(list);
            GetNewProfilesForAllModules();
            var action = RoamingChanged;
            if (action != null)
            {
                action();
            }
        }

        /// <summary>
        /// Event edits the given WLAN connection.
        /// </summary>
        public event Action<string> EditWlanProfile;

        /// <summary>
        /// Event adds a new WLAN connection.
        /// </summary>
        public event MisaliaAction AddWlanProfiles;

        /// <summary>
        /// Occurs when relevant connection settings are changed.
        /// </summary>
        public event Action ConnectionsChanged;

        #region IWlanInformationProvider members

        /// <summary>
        /// Updates the wlan profile list.
        /// </summary>
        public void UpdateWlanList()
        {
            GetNewWlanProfiles();
        }

        /// <summary>
        /// Sets the wlan connector.
        /// </summary>
        /// <param name="model">The wlan connector model.</param>
        public void SetWlanConnector(IWlanLogicModel model)
        {
            wlanModel = model;
            // The Wi-Fi lists follow the WLAN logic's profiles (saved, deleted).
            model.ProfileListsShouldBeUpdated -= WlanProfileListsShouldBeUpdated;
            model.ProfileListsShouldBeUpdated += WlanProfileListsShouldBeUpdated;
        }

        private void WlanProfileListsShouldBeUpdated()
        {
            threadSynchronizer.Post(callback =>
            {
                GetNewWlanProfiles();
                DoProfileListChanged(Guid.Empty);
            });
        }

        #endregion

        private void ProcessGetRankModules(IGetRankModulesRequest request)
        {
            // The cast assumes RankModules holds an IList. The lists assigned in this class are
            // all List instances.
            request.Response((IList<IL0RankModule>)RankModules);
        }

        #endregion

        #region Constructors and Destructors
        /// <summary>
        /// Initialises a new instance of the <see cref="Model" /> class.
        /// </summary>
        /// <param name="coreInstanceProvider">The core instance provider.</param>
        /// <param name="rankModuleMoving">The rank module moving.</param>
        public Model(ICoreInstanceProvider coreInstanceProvider, IRankModuleMoving rankModuleMoving, IAbcModel abcModel)
        {
            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.ViewModelConnectionManager);
            RankModules = new List<IL0RankModule>();
            profileLists = new ConnectionProfileContainer();
            this.coreInstanceProvider = coreInstanceProvider;
            threadSynchronizer = this.coreInstanceProvider.GetInstanceOf<IUiSynchronizationProvider>();
            changed = false;
            selectedProfile = null;
            MisaliaSettings.Profile.Sims.PropertyChanged += Sims_PropertyChanged;
            dialupModel = null;
            viewAvailableToolEnabled = false;
            // Any module move marks the priorities as changed, and the next save or situation
            // switch then re-indexes and persists them.
            rankModuleMoving.Moved += delegate
            {
                changed = true;
            };

            rankModuleMoving.OnGetRankModules += ProcessGetRankModules;

            connectionUi = this.coreInstanceProvider.GetInstanceOf<IConnectionUi>();

            coreLogic = this.coreInstanceProvider.GetInstanceOf<IL2CoreLogic>();
            // The model loads rank modules when the ABC model asks for them. InitFromData does
            // nothing until ServiceManager has been set.
            abcModel.SetRankModules += InitFromData;
            SetViewAvailableToolEnabled(false);
        }
        #endregion
    }
}
