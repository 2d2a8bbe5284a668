/*
 * Keeps one status control per mobile service type and shows each active connection in the control
 * for its service mode. The controls are built on the first UpdateConnectionModules call. Each
 * later update resets every control, gives it its connection, and hides any control whose service
 * has no connection. Events raised by a child control are passed to whatever handlers this
 * container's matching event holds when that child is added. Any child's visibility change re-runs
 * the container update.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using Galrotro.Base.Contracts;
using Galrotro.Contracts.Model;
using Galrotro.Contracts.View;
using Galrotro.Data;
using Galrotro.LogEngine;
using Galrotro.View.Shared;
using Galrotro.DataAccessor;

namespace Galrotro.View.Status
{
    public class ConnectionStatusContainer : AnimationSupportListContainer<IMainConnection>
    {
        private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Module);

        /// <summary>
        /// Maps each service type to its single status control. It stays empty until the first
        /// update fills it, and its Count is the only check for whether setup has run.
        /// </summary>
        private readonly IDictionary<ServiceType, ConnectionStatusControl> controlDictionary;
        private readonly IDisplayResolution displayResolutionProvider;

        /// <summary>
        /// Child controls copy the handlers these events hold at the moment the children are added,
        /// during the first UpdateConnectionModules call. Subscribe before that call, or the
        /// children will not reach the new handlers.
        /// </summary>
        public event EventHandler<GenericEventArgs<ServiceType>> ShowAvailableNetworks;
        public event EventHandler<GenericEventArgs<IMainConnection>> UnlockSim;
        public event EventHandler<GenericEventArgs<IMainConnection>> UnlockDevice;

        public ConnectionStatusContainer(IDisplayResolution displayResolutionProvider)
        {
            if (displayResolutionProvider == null)
            {
                throw new ArgumentNullException("displayResolutionProvider");
            }
            this.displayResolutionProvider = displayResolutionProvider;
            controlDictionary = new Dictionary<ServiceType, ConnectionStatusControl>(4);

            InitializeComponent();
        }

        protected override void AdjustFormScrollbars(bool displayScrollbars)
        {
			// dont autoscroll
        }

        protected override void InitializeComponent()
        {
            AlwaysExpandStickedItems = true;
        }

        /// <summary>
        /// Sticked controls keep their current state and the rest are collapsed. Before the first
        /// update there are no controls, so nothing happens.
        /// </summary>
        public void CollapseAllNotStickedControls()
        {
            if (controlDictionary == null)
            {
                return;
            }

            foreach (KeyValuePair<ServiceType, ConnectionStatusControl> keyValuePair in controlDictionary)
            {
                if (!keyValuePair.Value.IsSticked)
                {
                    keyValuePair.Value.SetCollapsed();
                }
            }
        }

        /// <summary>
        /// For connections GPRS and WCDMA, those two controls are reset and given their
        /// connections. EDGE and HSDPA, and DIAL_UP when present, are reset and hidden. Sticked
        /// items are then expanded and the container is updated.
        /// </summary>
        public void UpdateConnectionModules(IEnumerable<IMainConnection> connections)
        {
            try
            {
                SuspendLayout();
                // Must run before the loop, because the first call otherwise finds an empty
                // dictionary and updates nothing.
                EnsureModuleAreSetUp();

                Dictionary<ServiceType, IMainConnection> connectionsDictionary = GetConnectionsDictionary(connections);

                foreach (KeyValuePair<ServiceType, ConnectionStatusControl> keyValuePair in controlDictionary)
                {
                    ServiceType serviceType = keyValuePair.Key;
                    ConnectionStatusControl connectionStatusControl = keyValuePair.Value;

                    if (!connectionsDictionary.ContainsKey(serviceType))
                    {
                        connectionStatusControl.ResetItem();
                        connectionStatusControl.Visible = false;
                        continue;
                    }

                    // Reset runs before SetConnection so that no state from the previous
                    // connection carries into the new one.
                    connectionStatusControl.ResetItem();
                    connectionStatusControl.SetConnection(connectionsDictionary[serviceType]);
                }

                ExpandStickedItems();

                UpdateContainer();
            }
            catch(Exception e)
            {
                // Any failure is only logged, so the caller gets no exception and the controls may
                // be left partly updated.
                logger.Log(TraceLevel.Error, e);
            }
            finally
            {
                // Runs even after an exception, so every SuspendLayout at the start is matched.
                ResumeLayout();
            }
        }

        /// <summary>
        /// Fires for each control added through Controls.Add in SetupModules, which wires that
        /// child's events once.
        /// </summary>
        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            ConnectionStatusControl connectionStatusControl = e.Control as ConnectionStatusControl;
            if (connectionStatusControl != null)
            {
                connectionStatusControl.ShowAvailableNetworks += ShowAvailableNetworks;
                connectionStatusControl.UnlockSim += UnlockSim;
                connectionStatusControl.UnlockDevice += UnlockDevice;
                connectionStatusControl.VisibleChanged += ConnectionControlVisibleChanged;
            }
        }

        /// <summary>
        /// Unhooks the same four handlers that OnControlAdded attached.
        /// </summary>
        protected override void OnControlRemoved(ControlEventArgs e)
        {
            base.OnControlRemoved(e);
            ConnectionStatusControl connectionStatusControl = e.Control as ConnectionStatusControl;
            if (connectionStatusControl != null)
            {
                connectionStatusControl.ShowAvailableNetworks -= ShowAvailableNetworks;
                connectionStatusControl.UnlockSim -= UnlockSim;
                connectionStatusControl.UnlockDevice -= UnlockDevice;
                connectionStatusControl.VisibleChanged -= ConnectionControlVisibleChanged;
            }
        }

        /// <summary>
        /// When a service mode appears twice, the first connection wins and later ones are logged
        /// and skipped. For example, GPRS, EDGE, GPRS keeps the first GPRS.
        /// </summary>
        private Dictionary<ServiceType, IMainConnection> GetConnectionsDictionary(IEnumerable<IMainConnection> connections)
        {
            Dictionary<ServiceType, IMainConnection> connectionsDictionary = new Dictionary<ServiceType, IMainConnection>();

            foreach (IMainConnection connection in connections)
            {
                if (connectionsDictionary.ContainsKey(connection.ServiceMode))
                {
                    logger.Log(TraceLevel.Error, "Dictionary already contains service {0}!", connection.ServiceMode);
                    continue;
                }

                connectionsDictionary.Add(connection.ServiceMode, connection);
            }

            return connectionsDictionary;
        }

        private void EnsureModuleAreSetUp()
        {
            // Setup is guarded by Count, so a second call adds no duplicate controls or keys.
            if (controlDictionary.Count == 0)
            {
                SetupModules();
            }
        }

        private void SetupModules()
        {
            // The four cellular types are always created. Controls are added in this fixed order
            // after all dictionary entries exist.
            controlDictionary.Add(ServiceType.GPRS, new ConnectionStatusControl(displayResolutionProvider));
            controlDictionary.Add(ServiceType.EDGE, new ConnectionStatusControl(displayResolutionProvider));
            controlDictionary.Add(ServiceType.WCDMA, new ConnectionStatusControl(displayResolutionProvider));
            controlDictionary.Add(ServiceType.HSDPA, new ConnectionStatusControl(displayResolutionProvider));

            Controls.Add(controlDictionary[ServiceType.GPRS]);
            Controls.Add(controlDictionary[ServiceType.EDGE]);
            Controls.Add(controlDictionary[ServiceType.WCDMA]);
            Controls.Add(controlDictionary[ServiceType.HSDPA]);

            // A dial-up control exists only when the profile enables the dial-up feature.
            // Otherwise DIAL_UP connections find no control and are ignored.
            if (OpcoSettings.Profile.Features.DialUp)
            {
                controlDictionary.Add(ServiceType.DIAL_UP, new ConnectionStatusControl(displayResolutionProvider));
                Controls.Add(controlDictionary[ServiceType.DIAL_UP]);
            }
        }

        /// <summary>
        /// Showing or hiding a child changes the layout, so the container recomputes it.
        /// </summary>
        private void ConnectionControlVisibleChanged(object sender, EventArgs e)
        {
            UpdateContainer();
        }
    }
}
