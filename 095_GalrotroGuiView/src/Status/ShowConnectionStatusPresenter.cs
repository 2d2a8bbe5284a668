/*
 * Keeps the visibility, option state and enabled state of five connection-type ribbon tools in
 * step with the rank modules and main connections that the models report. The constructor stores a
 * fixed map from module type to tool. Through InitializeTools it subscribes to the connections
 * model's module-list and connections events and to the status model's connection-list event, then
 * runs UpdateTools once. UpdateTools rebuilds the modules map and refreshes every tool.
 * LinkConnections rebuilds the connections map and hooks each kept connection to
 * ConnectionHasChanged, which refreshes that one tool including its enabled state. Every refresh
 * ends by showing the group only when at least one tool is visible.
 */
namespace Galrotro.Gui.View.Status
{
    using System.Collections.Generic;

    using Galrotro.Base.Contracts;
    using Galrotro.Core.Contracts;
    using Galrotro.Data;
    using Galrotro.Gui.Interfaces.Common;
    using Galrotro.Gui.Interfaces.Model;
    using Galrotro.Gui.Interfaces.View;
    using Galrotro.Resources;
    using Galrotro.View.Shared;

    internal sealed class ShowConnectionStatusPresenter
    {
        private readonly IConnectionsModel managedConnectionsModel;
        private readonly IStatusModel statusModel;
        private readonly ILockingModel lockingModel;
        /// <summary>
        /// Fixed at construction to the five tools passed in. Every refresh loop walks this map, so
        /// its keys decide which module types have a tool.
        /// </summary>
        private readonly IDictionary<RankModuleType, IStateTool> manageTools;
        /// <summary>
        /// Rebuilt by LinkConnections. It holds at most one connection per key, with WLAN and dial
        /// services folded under the Wlan key.
        /// </summary>
        private readonly IDictionary<RankModuleType, IMainConnection> connections;
        /// <summary>
        /// Rebuilt by UpdateTools from CurrentStateRankModules. SetToolVisibility, SetToolOption
        /// and EnableTool all read it.
        /// </summary>
        private readonly IDictionary<RankModuleType, IL0RankModule> modules;
        private readonly IGroup manageStatusGroup;
        /// <summary>
        /// Set the first time MakeModulesAvailable finds a non-empty connections map. After that,
        /// the method returns at once.
        /// </summary>
        private bool initializeModules;

        internal ShowConnectionStatusPresenter(
            IL2CoreGuiSeparation coreGuiSeparation,
            IConnectionsModel managedConnectionsModel,
            IStatusModel statusModel,
            ILockingModel lockingModel,
            IGroup group,
            IStateTool manageLanTool,
            IStateTool manageWwanTool,
            IStateTool manageWebSessionsTool,
            IStateTool manageWlanTool,
            IStateTool manageDialUpTool
            )
        {
            this.statusModel = statusModel;
            this.managedConnectionsModel = managedConnectionsModel;
            this.lockingModel = lockingModel;

            this.connections = new Dictionary<RankModuleType, IMainConnection>(5);
            this.modules = new Dictionary<RankModuleType, IL0RankModule>(5);

            this.manageTools = new Dictionary<RankModuleType, IStateTool>
                               {
                                   {RankModuleType.Lan, manageLanTool},
                                   {RankModuleType.Wwan, manageWwanTool},
                                   {RankModuleType.WebSessions, manageWebSessionsTool},
                                   {RankModuleType.Wlan, manageWlanTool},
                                   {RankModuleType.DialUp, manageDialUpTool}
                               };

            this.manageStatusGroup = group;

            // Runs last, so the tools map and group are assigned before any handler attached here
            // can fire.
            this.InitializeTools();
        }

        private void InitializeTools()
        {
            this.AddEventHandler();
            // LinkConnections runs only on this event, so the connections map stays empty until
            // the status model first raises it.
            this.statusModel.ConnectionsListChanged += () => this.LinkConnections();
            this.UpdateTools();
        }

        private void LinkConnections()
        {
            // Detaching from every previously linked connection before clearing means connections
            // dropped from the list no longer call ConnectionHasChanged.
            foreach (var connection in this.connections)
            {
                connection.Value.MainConnectionChanged -= this.ConnectionHasChanged;
            }

            this.connections.Clear();

            var all = this.statusModel.AllServices;
            // A null list leaves the connections map empty and skips MakeModulesAvailable.
            if (all == null)
            {
                return;
            }

            foreach (var managedConnection in all)
            {
                var bearerType = managedConnection.BearerType;

                // WLAN and dial connections share the WLAN key. Only the first service mapping to
                // a type is kept.
                if (
                    (bearerType & RankModuleType.Wlan) == RankModuleType.Wlan ||
                    (bearerType & RankModuleType.Dial) == RankModuleType.Dial)
                {
                    bearerType = RankModuleType.Wlan;
                }

                // Example: a WLAN service listed before a dial service both map to Wlan, so only
                // the WLAN service is stored and hooked.
                if (this.connections.ContainsKey(bearerType))
                {
                    continue;
                }

                this.connections.Add(bearerType, managedConnection);

                managedConnection.MainConnectionChanged += this.ConnectionHasChanged;
            }

            this.MakeModulesAvailable();
        }

        private void MakeModulesAvailable()
        {
            // Proceeds only on the first call that finds at least one linked connection.
            if (this.initializeModules || this.connections == null || this.connections.Count < 1)
            {
                return;
            }

            // Removing before adding leaves each model handler attached once rather than twice.
            this.RemoveEventHandler();

            this.initializeModules = true;

            this.AddEventHandler();
        }

        private void ConnectionHasChanged(IMainConnection connection)
        {
            var bearerType = connection.BearerType;
            // A WLAN-direct service is routed to the Wlan tool whatever bearer type it reports.
            if (connection.ServiceMode == ServiceType.WLanDirect)
            {
                bearerType = RankModuleType.Wlan;
            }

            IStateTool tool;
            // Bearer types with no tool in the map are ignored.
            if (!this.manageTools.TryGetValue(bearerType, out tool))
            {
                return;
            }

            // A tool that SetToolVisibility has just hidden gets no option or enabled-state
            // update.
            if (!this.SetToolVisibility(bearerType, tool))
            {
                return;
            }

            this.SetToolOption(bearerType, tool);
            this.EnableTool(connection, bearerType, tool);
            this.AvoidSingleSelection();
        }

        private void ManagedConnectionsModelModulesUpdated()
        {
            this.UpdateTools();
        }

        private void UpdateTools()
        {
            // A null module list leaves the previous modules map and all tool states untouched.
            if (this.managedConnectionsModel.CurrentStateRankModules == null)
            {
                return;
            }

            // The map is rebuilt from scratch. Dictionary.Add throws if the model lists two
            // modules of the same type.
            this.modules.Clear();

            foreach (var module in this.managedConnectionsModel.CurrentStateRankModules)
            {
                this.modules.Add(module.ModuleType, module);
            }

            // Unlike ConnectionHasChanged, this pass refreshes visibility and options but never
            // the tools' Enabled state.
            foreach (var item in this.manageTools)
            {
                var tool = item.Value;
                var bearerType = item.Key;

                if (this.SetToolVisibility(bearerType, tool))
                {
                    this.SetToolOption(bearerType, tool);
                }
            }

            this.AvoidSingleSelection();
        }

        private void AvoidSingleSelection()
        {
            var count = 0;
            // Counting stops once two visible tools are found, because the result only depends on
            // whether the count is above zero.
            foreach (var pair in this.manageTools)
            {
                if (pair.Value.Visible)
                {
                    count++;
                }

                if (count > 1)
                {
                    break;
                }
            }

            // With no visible tool, for example when no module of any of the five tool types
            // exists, the whole group is hidden.
            this.manageStatusGroup.Visible = count > 0;
        }

        private void SetToolOption(RankModuleType bearerType, IStateTool tool)
        {
            IL0RankModule module;
            // No option is set for a type that has no current module.
            if (!this.modules.TryGetValue(bearerType, out module))
            {
                return;
            }

            // Each of the five tool types gets an option carrying its type and the module's
            // Enabled flag. Any other type gets none.
            switch (bearerType)
            {
                case RankModuleType.Lan:
                case RankModuleType.Wlan:
                case RankModuleType.Wwan:
                case RankModuleType.WebSessions:
                case RankModuleType.DialUp:
                    tool.SetOption(new Option<RankModuleType>(bearerType, module.Enabled));
                    break;
            }
        }

        private void EnableTool(IMainConnection connection, RankModuleType bearerType, IStateTool tool)
        {
            // The LAN tool's enabled state is never changed here.
            if (bearerType == RankModuleType.Lan)
            {
                return;
            }

            // Callers reach this only after SetToolVisibility returned true, which requires a
            // module of this type, so the indexer finds one.
            var module = this.modules[bearerType];
            var isUiLocked = this.lockingModel.LockView("Status");
            // Enabled only when the Status view is unlocked, the connection does not prohibit it,
            // and the connection is not in connected transition or its module is disabled.
            // Example: unlocked, allowed, in transition with the module enabled gives false.
            var visibility = !isUiLocked && !connection.IsEnableToolProhibited && (!connection.IsInConnectedTransition || !module.Enabled);

            // The tool is written only when its state actually changes.
            if (tool.Enabled == visibility)
            {
                return;
            }

            tool.Enabled = visibility;
        }

        private bool SetToolVisibility(RankModuleType bearerType, IStateTool tool)
        {
            IL0RankModule module;
            // A tool is visible only if a module of its type exists and either that module is
            // Always visible or a linked connection of the same type is in connected transition.
            // The result is written to the tool and returned to callers.
            var visible = this.modules.TryGetValue(bearerType, out module);

            if (visible)
            {
                visible = module.Visible == L0ModuleVisibility.Always;
                if (!visible)
                {
                    IMainConnection connection;
                    visible = this.connections.TryGetValue(bearerType, out connection) && connection.IsInConnectedTransition;
                }
            }

            tool.Visible = visible;
            return visible;
        }

        private void RemoveEventHandler()
        {
            this.managedConnectionsModel.ModuleListChanged -= this.ManagedConnectionsModelModulesUpdated;
            this.managedConnectionsModel.ConnectionsChanged -= this.ManagedConnectionsModelModulesUpdated;
        }

        /// <summary>
        /// Calling this twice without RemoveEventHandler would attach each handler twice.
        /// MakeModulesAvailable pairs the two calls, and InitializeTools calls it only once.
        /// </summary>
        private void AddEventHandler()
        {
            this.managedConnectionsModel.ModuleListChanged += this.ManagedConnectionsModelModulesUpdated;
            this.managedConnectionsModel.ConnectionsChanged += this.ManagedConnectionsModelModulesUpdated;
        }
    }
}
