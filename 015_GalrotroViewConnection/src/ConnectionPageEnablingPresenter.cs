/*
 * Keeps the enabled and visible states of the connection page's ribbon tools in step with the
 * connections model and presenter. The constructor shows or hides two groups from model flags,
 * gives each tool its starting state, and subscribes to four events; after that every change comes
 * through those handlers. The selected profile is the one piece of state the handlers share:
 * profile and module changes write it, and EnableDisableDeleteSettings reads it together with live
 * service state from the model to decide whether deleting is allowed.
 */
using System.Diagnostics;

using Galrotro.Data;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Gui.Interfaces.Presenter;
using Galrotro.LogEngine;

namespace Galrotro.View.Connection
{
    using Galrotro.Resources;

    /// <summary>
    /// This class controls whether the select WWAN profile tool should be enabled/disabled.
    /// </summary>
    internal sealed class ConnectionPageEnablingPresenter
    {
        private readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.LogTypeApp);
        private readonly IConnectionPresenter connectionsPresenter;
        private readonly IConnectionsModel priorityModel;
        private readonly ITool selectWwanTool;
        private readonly ITool addSettingsTool;
        private readonly ITool deleteSettingsTool;
        private readonly ITool selectWlanTool;
        /// <summary>
        /// Last profile reported by the presenter; null when nothing is selected or after a module
        /// change, and null always disables the delete tool.
        /// </summary>
        private IConnectionProfile selectedProfile;

        public ConnectionPageEnablingPresenter(IConnectionPresenter presenter, IConnectionsModel priorityModel, IGroup selectNetworksGroup, IGroup connectionsGroup, ITool selectWwanTool, ITool selectWlanTool, ITool addSettingsTool, ITool deleteSettingsTool)
        {
            this.priorityModel = priorityModel;
            this.connectionsPresenter = presenter;
            
            // Group visibility is read once here; no handler in this class changes it later.
            selectNetworksGroup.Visible = this.priorityModel.ShowSelectNetworks;
            connectionsGroup.Visible = this.priorityModel.ShowAddProfiles;
            
            this.selectWwanTool = selectWwanTool;
            this.addSettingsTool = addSettingsTool;
            this.deleteSettingsTool = deleteSettingsTool;
            this.selectWlanTool = selectWlanTool;

            // Both select tools start disabled; the WWAN tool is enabled later only through the
            // model's OnViewAvailableToolEnable event, and the WLAN tool only on a WLAN service
            // state change.
            this.selectWwanTool.Enabled = false;
            this.selectWlanTool.Enabled = false;
            this.selectWlanTool.Visible = this.IsSelectWlanToolVisible();

            this.addSettingsTool.Enabled = true;
            this.deleteSettingsTool.Enabled = false;

            this.priorityModel.OnViewAvailableToolEnable += this.IsSelectalvoZoEnabled;
            connectionsPresenter.SelectedServiceModuleChanged += SelectedModuleChanged;
            connectionsPresenter.SelectedProfileChanged += OnSelectedProfileChanged;
            this.priorityModel.ServiceStateChanged += this.priorityModel_ServiceStateChanged;
        }

        /// <summary>
        /// Only a WLAN service updates the WLAN tool's visibility and enabled state, but a change
        /// of any service re-evaluates the delete tool, since its rules depend on which services
        /// are active.
        /// </summary>
        void priorityModel_ServiceStateChanged(IService service)
        {
            if (service.ServiceType == ServiceType.ServiceTypeWlan)
            {
                this.selectWlanTool.Visible = this.IsSelectWlanToolVisible();

                bool enabled = this.priorityModel.CanSelectWlan(service as IWlanService);
                this.selectWlanTool.Enabled = enabled;
            }

            this.EnableDisableDeleteSettings();
        }
        
        /// <summary>
        /// A new module makes the previous selection meaningless, so it is cleared and delete stays
        /// disabled until a profile is selected again.
        /// </summary>
        private void SelectedModuleChanged()
        {
            selectedProfile = null;
            EnableDisableDeleteSettings();
        }

        private void OnSelectedProfileChanged(IConnectionProfile profile)
        {
            selectedProfile = profile;
            EnableDisableDeleteSettings();
        }

        /// <summary>
        /// Example: a custom ProfileWwan profile while the UMTS service is active gives true
        /// &amp;&amp; false &amp;&amp; true, so delete is disabled; once neither UMTS nor GSM is
        /// active it is enabled. A WLAN profile can be deleted only while the WLAN service with its
        /// name is not active.
        /// </summary>
        private void EnableDisableDeleteSettings()
        {
            if (selectedProfile == null)
            {
                deleteSettingsTool.Enabled = false;
            }
            else
            {
                switch (selectedProfile.Bearer)
                {
                    case RankModuleType.WLan:
                    case RankModuleType.ProfileWLan:
                        bool wlanSelected = priorityModel.IsWlanServiceActive(selectedProfile.Name);
                        deleteSettingsTool.Enabled = !wlanSelected;
                        break;
                    // PreferGsm profiles cannot be deleted; any bearer not listed leaves the tool
                    // in whatever state it already had.
                    case RankModuleType.PreferGsm:
                        deleteSettingsTool.Enabled = false;
                        break;
                    case RankModuleType.WCdma:
                    case RankModuleType.ProfileWwan:
                        bool umtsActive = priorityModel.IsServiceActive(ServiceType.ServiceTypeUmts);
                        bool gsmActive = priorityModel.IsServiceActive(ServiceType.ServiceTypeGsm);
                        deleteSettingsTool.Enabled = selectedProfile.IsCustom && !umtsActive && !gsmActive;
                        break;
                    case RankModuleType.Ethernet:
                        deleteSettingsTool.Enabled = selectedProfile.IsCustom;
                        break;
                }
            }
        }

        private bool IsSelectWlanToolVisible()
        {
            return this.priorityModel.IsServiceAvailable(ServiceType.ServiceTypeWlan);
        }

        /// <summary>
        /// Handles the model's OnViewAvailableToolEnable event and writes and logs only when the
        /// value really changes, so repeated events with the same value leave no log entries.
        /// </summary>
        private void IsSelectalvoZoEnabled(bool enable)
        {
            if (selectWwanTool.Enabled != enable)
            {
                selectWwanTool.Enabled = enable;
                logger.Log(TraceLevel.Info, "ToolViewAvailableMobile:" + enable);
            }
        }
    }
}
