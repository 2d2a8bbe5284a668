/*
 * Keeps the status tab's manage-connection tools (LAN, WWAN, web session, Wi-Fi, dial-up) in step
 * with the rank modules and the live connections, deciding for each bearer type whether its tool
 * is shown, enabled and checked. Two dictionaries are rebuilt from the models: modules from
 * CurrentStateRankModules in UpdateTools, and connections from AllServices in LinkConnections.
 * Most decisions read both. Model events (ModuleListChanged, ConnectionsChanged,
 * ConnectionsListChanged and each connection's MainConnectionChanged) drive the updates. Both
 * places that call SwitchManageStatus first detach the handlers that call would trigger and
 * reattach them afterwards. On a global Wi-Fi-only configuration, a managed LAN or WWAN tool that
 * becomes visible turns on its feature flag and saves the profile settings.
 */
namespace Galrotro.View.Status
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Galrotro.Contracts.Common;
    using Galrotro.Contracts.Model;
    using Galrotro.Contracts.View;
    using Galrotro.Data;
    using Galrotro.DataAccessor;
    using Galrotro.LogEngine;

    /// <summary>
    /// The main presenter class to handle the connection menu in the status tab.
    /// </summary>
    internal sealed class ShowConnectionStatusPresenter
    {
        /// <summary>
        /// The model containing a list of all managed connections.
        /// </summary>
        private readonly IConnectionsModel managedConnectionsModel;

        /// <summary>
        /// The model containing a list of all connections
        /// </summary>
        private readonly IStatusModel statusModel;

        /// <summary>
        /// Read only in EnableTool, where a locked "Status" view disables every tool except LAN.
        /// </summary>
        private readonly ILockingModel lockingModel;

        /// <summary>
        /// Helper to identify managed connection for the corresponding bearer type.
        /// </summary>
        private readonly IDictionary<RankModuleType, IStateTool> manageTools;

        /// <summary>
        /// One connection per key, with Wi-Fi bearer variants folded into Wifi; Dictionary.Add
        /// throws if two services map to the same key.
        /// </summary>
        private readonly IDictionary<RankModuleType, IMainConnection> connections;

        /// <summary>
        /// Rebuilt from CurrentStateRankModules on every UpdateTools; a bearer type missing here
        /// makes SetToolVisibility hide its tool.
        /// </summary>
        private readonly IDictionary<RankModuleType, IRankModule> modules;
        /// <summary>
        /// Shown whenever at least one manage tool is visible, hidden when none is.
        /// </summary>
        private readonly IGroup manageStatusGroup;

        /// <summary>
        /// Set once, when connections first become non-empty; gates the one-time SupplyingModule
        /// pass and the Wi-Fi-only branch in UpdateTools.
        /// </summary>
        private bool initializeModules;
        /// <summary>
        /// AvoidSingleSelection compares this with newMode and re-enables the Wifi module only when
        /// the switching mode has changed since it was last seen.
        /// </summary>
        private SwitchingBehaviourMode currentMode;
        private SwitchingBehaviourMode newMode;

        /// <summary>
        /// True when either the WWAN or the LAN feature is off; recomputed in
        /// SetOpcoFeatureForGlobalWifiAndSave when a flag is turned on.
        /// </summary>
        private bool isGlobalWiFiSku;

        /// <summary>
        /// Returns whether the current configuration is a global Wifi-only sku configuration
        /// </summary>
        private bool IsGlobalWiFiOnlySku
        {
            get
            {
                // Example: with LAN and WWAN both off, turning LAN on sets the field to !WWAN,
                // which is true, so this stays true; turning WWAN on as well makes it false.
                return this.managedConnectionsModel.GlobalWiFiSku && this.isGlobalWiFiSku;
            }
        }

        /// <summary>
        ///  Initializes a new instance of the ShowConnectionStatusPresenter class.
        /// </summary>
        /// <param name="managedConnectionsModel">The model to access all managed connections.</param>
        /// <param name="statusModel">The model to access all connections.</param>
        /// <param name="lockingModel">The locking model.</param>
        /// <param name="group">The manage connections group in the status list container.</param>
        /// <param name="manageLanTool">The manage lan tool.</param>
        /// <param name="manageWwanTool">The manage wwan tool.</param>
        /// <param name="manageWebSessionsTool">The manage web session tool.</param>
        /// <param name="manageWlanTool">The manage wlan tool.</param>
        /// <param name="manageDialUpTool">The manage dial up tool.</param>
        public ShowConnectionStatusPresenter(IConnectionsModel managedConnectionsModel, IStatusModel statusModel, ILockingModel lockingModel, IGroup group, IStateTool manageLanTool, IStateTool manageWwanTool, IStateTool manageWebSessionsTool, IStateTool manageWlanTool, IStateTool manageDialUpTool)
        {
            this.statusModel = statusModel;
            this.managedConnectionsModel = managedConnectionsModel;
            this.lockingModel = lockingModel;

            // Both start empty and are filled only by LinkConnections and UpdateTools.
            connections = new Dictionary<RankModuleType, IMainConnection>();
            modules = new Dictionary<RankModuleType, IRankModule>();

            // This fixed set of keys decides which bearer types get handled; ConnectionHasChanged
            // and SupplyingModule ignore any other type.
            this.manageTools = new Dictionary<RankModuleType, IStateTool>()
                                       {
                                           { RankModuleType.Lan, manageLanTool },
                                           { RankModuleType.Wwan, manageWwanTool },
                                           { RankModuleType.WebSession, manageWebSessionsTool },
                                           { RankModuleType.Wifi, manageWlanTool },
                                           { RankModuleType.DialUp, manageDialUpTool }
                                       };

            // Example: WWAN on and LAN off gives true; both on gives false.
            isGlobalWiFiSku = !OpcoSettings.Profile.Features.WWAN || !OpcoSettings.Profile.Features.LAN;

            manageStatusGroup = group;
            // currentMode and newMode start equal, so AvoidSingleSelection does nothing until the
            // configured switching mode changes.
            currentMode = MisaliaSettings.Profile.SwitchingBehaviour.SwitchingMode;
            newMode = MisaliaSettings.Profile.SwitchingBehaviour.SwitchingMode;

            InitializeTools();
        }

        #region private

        /// <summary>
        /// Initialize all tools in the tab.
        /// </summary>
        private void InitializeTools()
        {
            // Subscribed before the first UpdateTools, so module changes raised from here on are
            // caught.
            this.AddEventHandler();

            // This lambda is never unsubscribed; each list change relinks every connection.
            this.statusModel.ConnectionsListChanged += (sender, e) => this.LinkConnections();
 
            // Connections are still empty at this point, so visibility rests on the modules alone.
            this.UpdateTools();
        }

        /// <summary>
        /// link existing connection to relevant modules
        /// </summary>
        private void LinkConnections()
        {
            // Detaching from the old objects before clearing stops replaced connections from still
            // calling ConnectionHasChanged.
            foreach (KeyValuePair<RankModuleType, IMainConnection> item in connections)
            {
                item.Value.MainConnectionChanged -= ConnectionHasChanged;
            }

            connections.Clear();
            // A null list leaves connections empty and skips MakeModulesAvailable.
            if (statusModel.AllServices == null)
            {
                return;
            }

            foreach (IMainConnection item in statusModel.AllServices)
            {
                RankModuleType type = item.BearerType;
                // Bit tests fold any bearer carrying the WiFiOnlyMbb or Wifi flag into the Wifi
                // key, so it matches the Wi-Fi tool.
                if ((type & RankModuleType.WiFiOnlyMbb) == RankModuleType.WiFiOnlyMbb ||
                    (type & RankModuleType.Wifi) == RankModuleType.Wifi)
                {
                    type = RankModuleType.Wifi;
                }
                connections.Add(type, item);
                item.MainConnectionChanged += ConnectionHasChanged;
            }
            MakeModulesAvailable();
        }

        private void MakeModulesAvailable()
        {
            // Returns early after the first successful run or while no connection is linked, so
            // the body runs at most once.
            if (initializeModules || connections == null || connections.Count < 1)
            {
                return;
            }

            // Detached so that SwitchManageStatus inside SupplyingModule does not re-enter
            // UpdateTools halfway through the pass.
            RemoveEventHandler();

            // Set before SupplyingModule because the SetToolVisibility calls it makes can reach
            // UpdateTools-related state that checks this flag.
            initializeModules = true;

            if (IsGlobalWiFiOnlySku && managedConnectionsModel.CurrentStateRankModules != null)
            {
                SupplyingModule();
            }

            AddEventHandler();
        }

        /// <summary>
        /// Supplies the forbidden modules
        /// </summary>
        private void SupplyingModule()
        {
            // Forces the Wi-Fi-only layout: for each module that has both a tool and a connection,
            // Wi-Fi is shown and switched to managed, and every other type is hidden.
            foreach (IRankModule rankModule in managedConnectionsModel.CurrentStateRankModules)
            {
                if (!manageTools.ContainsKey(rankModule.ModuleType))
                {
                    continue;
                }
                if (!connections.ContainsKey(rankModule.ModuleType))
                {
                    continue;
                }

                IStateTool stateTool = manageTools[rankModule.ModuleType];
                IMainConnection connection = connections[rankModule.ModuleType];

                // Detached while the manage status switches, so this presenter does not react to
                // its own change.
                connection.MainConnectionChanged -= this.ConnectionHasChanged;

                bool isVisible = rankModule.ModuleType == RankModuleType.Wifi;

                stateTool.Visible = isVisible;

                // SetToolVisibility recomputes the value from the module and connection, and it
                // may overwrite the value just assigned.
                SetToolVisibility(rankModule.ModuleType, stateTool);

                // Example: Wifi switches to true; a managed LAN or WWAN switches to false; web
                // session and dial-up are hidden but their status is left alone.
                if (isVisible || IsManagedConnection(rankModule.ModuleType))
                {
                    managedConnectionsModel.SwitchManageStatus(rankModule.ModuleType, isVisible);
                }
                connection.MainConnectionChanged += this.ConnectionHasChanged;
            }
        }

        /// <summary>
        /// Reacts to a single connection changing: it refreshes that bearer's tool visibility,
        /// option and enable state, then the container.
        /// </summary>
        private void ConnectionHasChanged(object sender, ConnectionEventArgs e)
        {
            RankModuleType bearerType = e.Connection.BearerType;

            // A WLAN service is mapped to the Wifi key whatever its bearer flags are.
            if (e.Connection.ServiceMode == ServiceType.Wlan)
            {
                bearerType = RankModuleType.Wifi;
            }
            if (!manageTools.ContainsKey(bearerType))
            {
                return;
            }

            var tool = manageTools[bearerType];

            // A hidden tool is not updated further; this also ensures modules holds the key that
            // EnableTool indexes.
            if (!SetToolVisibility(bearerType, tool))
            {
                return;
            }

            SetToolOption(bearerType, tool);
            EnableTool(e, bearerType, tool);
            AvoidSingleSelection();
        }

        /// <summary>
        /// Shared handler for ModuleListChanged and ConnectionsChanged.
        /// </summary>
        void ManagedConnectionsModelModulesUpdated(object sender, EventArgs e)
        {
            UpdateTools();
        }

        /// <summary>
        /// Update all tools visibility and enable state.
        /// </summary>
        private void UpdateTools()
        {
            // With no module list, nothing is touched, including modules and the current tool
            // states.
            if(managedConnectionsModel.CurrentStateRankModules == null)
            {
             return;   
            }

            modules.Clear();

            foreach (IRankModule module in managedConnectionsModel.CurrentStateRankModules)
            {
                // Dictionary.Add throws if the list holds two modules of the same type.
                modules.Add(module.ModuleType, module);
            }

            foreach (KeyValuePair<RankModuleType, IStateTool> toolRanking in manageTools)
            {
                IStateTool tool = toolRanking.Value;
                RankModuleType moduleToRank = toolRanking.Key;

                // The Wi-Fi-only branch runs only after SupplyingModule has had its chance, and
                // only for LAN and WWAN.
                if (IsGlobalWiFiOnlySku && initializeModules)
                {
                    if (moduleToRank == RankModuleType.Lan || moduleToRank == RankModuleType.Wwan)     
                    {
                        if (IsManagedConnection(moduleToRank) && modules.ContainsKey(moduleToRank))
                        {
                            // A visible managed tool turns its feature on, saves it, and switches
                            // the module to managed; a hidden one whose module is enabled is
                            // switched off.
                            if (tool.Visible)
                            {
                                SetOpcoFeatureForGlobalWifiAndSave(moduleToRank);

                                var ranking = modules[moduleToRank];
                                if (ranking != null)
                                {
                                    ManageModule(moduleToRank, true);
                                }
                            }
                            else
                            {
                                var ranking = modules[moduleToRank];
                                if (ranking != null && ranking.Enabled)
                                {
                                    ManageModule(moduleToRank, false);
                                }
                            }
                        }
                    }
                }

                // The option is only refreshed for tools that end up visible.
                if (SetToolVisibility(moduleToRank, tool))
                {
                    SetToolOption(moduleToRank, tool);
                }
            }
            AvoidSingleSelection();
        }

        /// <summary>
        /// Avoids the display of one table when it is selected.
        /// </summary>
        private void AvoidSingleSelection()
        {
            // Avoid single tools, hide container.
            int toolsVisible = 0;
            // Counting stops at two because only zero, one or several matter.
            foreach (var tools in manageTools)
            {
                if (tools.Value.Visible)
                {
                    toolsVisible += 1;
                }

                if (toolsVisible > 1)
                {
                    break;
                }
            }

            // Hide manage network container when no manage tool is visible.
            manageStatusGroup.Visible = toolsVisible > 0;

            // With exactly one tool left on a Wi-Fi-only configuration, a changed switching mode
            // re-enables a disabled Wifi module.
            if (IsGlobalWiFiOnlySku && toolsVisible == 1)
            {
                newMode = MisaliaSettings.Profile.SwitchingBehaviour.SwitchingMode;

                if (newMode != currentMode && modules.ContainsKey(RankModuleType.Wifi))
                {
                    currentMode = newMode;

                    var ranking = modules[RankModuleType.Wifi];
                    if (ranking != null && !ranking.Enabled)
                    {
                        ManageModule(RankModuleType.Wifi, true);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the tool option based on module information.
        /// </summary>
        /// <param name="bearerType">Type of the bearer.</param>
        /// <param name="tool">Tool to set option on.</param>
        private void SetToolOption(RankModuleType bearerType, IStateTool tool)
        {
            if (!modules.ContainsKey(bearerType))
            {
                return;
            }

            IRankModule rankModule = modules[bearerType];

            // Every handled type shows the module's Enabled state as the option; Unsupported, and
            // any type not listed, leaves the tool untouched.
            switch (bearerType)
            {
                case RankModuleType.Lan:
                case RankModuleType.Wifi:
                case RankModuleType.Wwan:
                case RankModuleType.WebSession:
                case RankModuleType.DialUp:
                    {
                        tool.SetOption(new Option<RankModuleType>(bearerType, rankModule.Enabled));
                        break;
                    }
                case RankModuleType.Unsupported:
                    // do nothing
                    break;
            }
        }

        /// <summary>
        /// Enabled or disabled the tool selection.
        /// </summary>
        /// <param name="e">The event argument raised by a change in the connection model.</param>
        /// <param name="bearerType">The bearer type to get the description of.</param>
        /// <param name="tool">Tool to set status.</param>
        private void EnableTool(ConnectionEventArgs e, RankModuleType bearerType, IStateTool tool)
        {
            // The LAN tool's enabled state is never changed here.
            if (bearerType == RankModuleType.Lan)
            {
                return;
            }

            // ConnectionHasChanged only calls this after SetToolVisibility returns true, and that
            // requires modules to contain the key.
            var rankModule = modules[bearerType];

            // The tool is disabled while the view is locked or the connection forbids it. It is
            // also disabled while the connection is in a connected transition, unless the module
            // is disabled.
            var locked = lockingModel.LockView("Status");

            // setup for disabling connect tool while module is in no manage state.
            bool enable = !locked && !e.Connection.IsEnableToolProhibited &&
                          (!e.Connection.IsInConnectedTransition || !rankModule.Enabled);

            // Skips the write when the state is already correct.
            if (tool.Enabled == enable)
            {
                return;
            }

            tool.Enabled = enable;
        }

        /// <summary>
        /// Sets the tool visibility based on module information.
        /// </summary>
        /// <param name="bearerType">Type of the bearer.</param>
        /// <param name="tool">Tool to set visibility on.</param>
        /// <returns>bool indicating tool visibility</returns>
        private bool SetToolVisibility(RankModuleType bearerType, IStateTool tool)
        {
            // A type with no module is never shown.
            bool visible = modules.ContainsKey(bearerType);

            // By default, a connection in a connected transition keeps the tool shown whatever the
            // module's visibility setting.
            bool connectionActive = connections.ContainsKey(bearerType) && connections[bearerType].IsInConnectedTransition;
            ModuleVisibility toolVisibility = ModuleVisibility.Always;

            bool isManagedConnection = IsManagedConnection(bearerType);

            if (visible)
            {
                var rankModule = modules[bearerType];

                // A managed LAN on a Wi-Fi-only configuration needs module visibility Connected or
                // an actually connected LAN; WWAN below uses IsActivated instead.
                if (bearerType == RankModuleType.Lan && IsGlobalWiFiOnlySku && isManagedConnection)
                {
                    connectionActive = connections.ContainsKey(bearerType) && connections[bearerType].IsConnected;
                    toolVisibility = ModuleVisibility.Connected;
                }

                if (bearerType == RankModuleType.Wwan && IsGlobalWiFiOnlySku && isManagedConnection)
                {
                    connectionActive = connections.ContainsKey(bearerType) && connections[bearerType].IsActivated;
                    toolVisibility = ModuleVisibility.Connected;
                }

                // Example: a Wifi module with visibility Always is shown; one with any other
                // setting is shown only while its connection is in transition.
                visible = rankModule.Visible == toolVisibility || connectionActive;
            }

            // On a Wi-Fi-only configuration, a visibility change for a managed LAN or WWAN is
            // carried into the feature flags and the manage status; Wi-Fi types are skipped.
            if (IsGlobalWiFiOnlySku && tool.Visible != visible)
            {
                switch (bearerType)
                {
                    case RankModuleType.Wifi:
                    case RankModuleType.WiFiOnlyMbb:
                        break;
                    default:
                        if (!isManagedConnection) break;
                        SetGlobalWiFiFeatures(bearerType, visible);
                        break;
                }
            }

            tool.Visible = visible;

            return visible;
        }

        /// <summary>
        /// Must be paired with AddEventHandler, or the next add would subscribe the handler a
        /// second time.
        /// </summary>
        private void RemoveEventHandler()
        {
            managedConnectionsModel.ModuleListChanged -= ManagedConnectionsModelModulesUpdated;
            managedConnectionsModel.ConnectionsChanged -= ManagedConnectionsModelModulesUpdated;
        }

        private void AddEventHandler()
        {
            managedConnectionsModel.ModuleListChanged += ManagedConnectionsModelModulesUpdated;
            managedConnectionsModel.ConnectionsChanged += ManagedConnectionsModelModulesUpdated;
        }

        private void SetGlobalWiFiFeatures(RankModuleType bearerType, bool visible)
        {
            if (!IsGlobalWiFiOnlySku || (bearerType != RankModuleType.Lan && bearerType != RankModuleType.Wwan) ||
                !IsManagedConnection(bearerType))
            {
                return;
            }

            // Only turning a module on writes feature flags; turning it off just switches the
            // manage status.
            if (visible)
            {
                SetOpcoFeatureForGlobalWifiAndSave(bearerType);
            }

            ManageModule(bearerType, visible);
        }

        /// <summary>
        /// Switches a module's manage status with the model-level and per-connection handlers
        /// detached, so the resulting events do not call back into this presenter.
        /// </summary>
        private void ManageModule(RankModuleType bearerType, bool visible)
        {
            RemoveEventHandler();

            IMainConnection connection = null;

            if (connections.ContainsKey(bearerType))
            {
                connection = connections[bearerType];
            }

            if (connection != null)
            {
                connection.MainConnectionChanged -= this.ConnectionHasChanged;
            }

            managedConnectionsModel.SwitchManageStatus(bearerType, visible);

            if (connection != null)
            {
                connection.MainConnectionChanged += this.ConnectionHasChanged;
            }
            
            AddEventHandler();
        }

        /// <summary>
        /// A bearer counts as managed when its feature flag is off; only LAN and WWAN can be
        /// managed.
        /// </summary>
        private bool IsManagedConnection(RankModuleType bearerType)
        {
            switch (bearerType)
            {
                case RankModuleType.Lan:
                    return !OpcoSettings.Profile.Features.LAN;
                case RankModuleType.Wwan:
                    return !OpcoSettings.Profile.Features.WWAN;
            }

            return false;
        }

        private void SetOpcoFeatureForGlobalWifiAndSave(RankModuleType bearerType)
        {
            if (!IsGlobalWiFiOnlySku)
            {
                return;
            }

            // Each flag is turned on and saved at most once, because the check for false makes
            // later calls do nothing.
            if (bearerType == RankModuleType.Lan && !OpcoSettings.Profile.Features.LAN)
            {
                OpcoSettings.Profile.Features.LAN = true;

                SaveOpcoSettings();

                // After LAN is on, the configuration stays Wi-Fi-only only while WWAN is still
                // off.
                isGlobalWiFiSku = !OpcoSettings.Profile.Features.WWAN;
            }

            if (bearerType == RankModuleType.Wwan && !OpcoSettings.Profile.Features.WWAN)
            {
                OpcoSettings.Profile.Features.WWAN = true;

                SaveOpcoSettings();

                isGlobalWiFiSku = !OpcoSettings.Profile.Features.LAN;
            }
        }

        /// <summary>
        /// Errors from saving are logged through the tracer rather than thrown, and the tracer is
        /// disposed either way.
        /// </summary>
        private void SaveOpcoSettings()
        {
            var tracer = new Tracer(ToString());

            try
            {
                OpcoSettings.Save(tracer);
            }
            catch (Exception ex)
            {
                tracer.WriteErrorLine(ex);
            }
            finally
            {
                tracer.Dispose();
            }
        }

        #endregion
    }
}
