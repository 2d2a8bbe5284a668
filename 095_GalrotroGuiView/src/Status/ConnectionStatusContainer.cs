/*
 * Hosts one status control per service type and keeps them in step with the current list of
 * connections. The controls are created on the first UpdateConnectionModules call. Each update
 * indexes the incoming connections by ServiceMode, resets every control and either hides it or
 * hands it its connection, then expands sticked items and refreshes the container. Adding a
 * control to Controls wires its events to the container's own events, and its VisibleChanged to a
 * container refresh; removal undoes this. The forwarding copies the container's event delegates at
 * the moment a control is added, so handlers must be attached to the container before the first
 * update.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Gui.Interfaces.View;
using Galrotro.LogEngine;
using Galrotro.View.Shared;

namespace Galrotro.Gui.View.Status
{
    internal class ConnectionStatusContainer : AnimationSupportListContainer<IMainConnection>
    {
        private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Gui);

        /// <summary>
        /// Filled once by SetupModules with four controls, or five when the profile features
        /// dial-up. Its keys decide which connections can be shown.
        /// </summary>
        private readonly IDictionary<ServiceType, ConnectionStatusControl> controlDictionary;
        private readonly IDisplayResolution displayResolutionProvider;
        /// <summary>
        /// Read only in SetupModules, to decide whether a dial-up control exists.
        /// </summary>
        private readonly IL2CoreGuiSeparation coreGuiSeparation;
        private readonly IManagedToolTipLogicModel managedToolTip;

        #region Public Events

        internal event Action<ServiceType> ShowAvailableNetworks;
        internal event Action<IMainConnection> UnlockSim;
        internal event Action<IMainConnection> UnlockDevice;
        internal event Action CallNotifier;

        #endregion

        #region Local Methods

        /// <summary>
        /// The empty body means no scrollbar handling runs for this container.
        /// </summary>
        protected override void AdjustFormScrollbars(bool displayScrollbars)
        {
        } //dummy

        /// <summary>
        /// Run from this class's constructor, after controlDictionary has been created.
        /// </summary>
        protected override void InitializeComponent()
        {
            AlwaysExpandStickedItems = true;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Before the first update the dictionary is empty, so nothing happens. Sticked controls
        /// keep their current state.
        /// </summary>
        internal void CollapseAllNotStickedControls()
        {
            if (controlDictionary == null)
            {
                return;
            }

            foreach (KeyValuePair<ServiceType, ConnectionStatusControl> pair in controlDictionary)
            {
                if (!pair.Value.IsSticked)
                {
                    pair.Value.SetCollapsed();
                }
            }
        }

        /// <summary>
        /// Any exception is logged and not passed on. A null connections list, for example, fails
        /// inside GetConnectionsDictionary and ends up in the log.
        /// </summary>
        internal void UpdateConnectionModules(IEnumerable<IMainConnection> connections)
        {
            try
            {
                // ResumeLayout runs in the finally block, so layout is resumed even when an exception is thrown.
                SuspendLayout();

                EnsureModuleAreSetUp();
                var connectionsDictionary = GetConnectionsDictionary(connections);

                foreach (KeyValuePair<ServiceType, ConnectionStatusControl> pair in controlDictionary)
                {
                    ServiceType serviceType = pair.Key;
                    ConnectionStatusControl connectionControl = pair.Value;
                    IMainConnection connection;
                    // Example: with only Hspa and Wlan connections, the Sms and Gprs controls, and
                    // DialUp if present, are reset and hidden. A connection whose ServiceMode has
                    // no control is ignored.
                    if (!connectionsDictionary.TryGetValue(serviceType, out connection))
                    {
                        connectionControl.ResetItem();
                        connectionControl.Visible = false;
                    }
                    else
                    {
                        // ResetItem runs in both branches, so a control is cleared before
                        // SetConnection just as it is before being hidden.
                        connectionControl.ResetItem();
                        connectionControl.SetConnection(connection);
                    }
                }

                // Runs after every control has been updated and before UpdateContainer lays them
                // out.
                ExpandStickedItems();

                UpdateContainer();
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
            finally
            {
                ResumeLayout();
            }
        }

        #endregion

        #region Overrides

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);

            var control = e.Control as ConnectionStatusControl;
            if (control == null)
            {
                return;
            }

            // += adds the delegate the container's event holds right now. Handlers added to the
            // container later are not forwarded from this control, and a null event adds nothing.
            control.ShowAvailableNetworks += ShowAvailableNetworks;
            control.UnlockSim += UnlockSim;
            control.UnlockDevice += UnlockDevice;
            control.CallNotifier += CallNotifier;
            control.VisibleChanged += ConnectionControlVisibleChanged;
        }

        protected override void OnControlRemoved(ControlEventArgs e)
        {
            base.OnControlRemoved(e);

            var control = e.Control as ConnectionStatusControl;
            if (control == null)
            {
                return;
            }

            // Mirrors the wiring done in OnControlAdded.
            control.ShowAvailableNetworks -= ShowAvailableNetworks;
            control.UnlockSim -= UnlockSim;
            control.UnlockDevice -= UnlockDevice;
            control.CallNotifier -= CallNotifier;
            control.VisibleChanged -= ConnectionControlVisibleChanged;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The first connection for a ServiceMode wins; a later one with the same mode is logged as
        /// an error and dropped, so two Wlan connections keep only the first. The capacity of 5
        /// matches the most controls SetupModules creates.
        /// </summary>
        private Dictionary<ServiceType, IMainConnection> GetConnectionsDictionary(
            IEnumerable<IMainConnection> connections)
        {
            var connectionsDictionary = new Dictionary<ServiceType, IMainConnection>(5);

            foreach (IMainConnection connection in connections)
            {
                if (connectionsDictionary.ContainsKey(connection.ServiceMode))
                {
                    logger.Log(TraceLevel.Error, "Dictionary already contains service {0}!", connection.ServiceMode);
                }
                else
                {
                    connectionsDictionary.Add(connection.ServiceMode, connection);
                }
            }

            return connectionsDictionary;
        }

        /// <summary>
        /// SetupModules always adds at least four controls and nothing removes them, so setup
        /// happens at most once.
        /// </summary>
        private void EnsureModuleAreSetUp()
        {
            if (controlDictionary.Count == 0)
            {
                SetupModules();
            }
        }

        /// <summary>
        /// Each Controls.Add raises OnControlAdded, which wires that control's events. The add
        /// order (Sms, Hspa, Gprs, Wlan, then DialUp) sets the order of the children.
        /// </summary>
        private void SetupModules()
        {
            controlDictionary.Add(ServiceType.Sms,
                                  new ConnectionStatusControl(displayResolutionProvider, managedToolTip));
            controlDictionary.Add(ServiceType.Hspa,
                                  new ConnectionStatusControl(displayResolutionProvider, managedToolTip));
            controlDictionary.Add(ServiceType.Gprs,
                                  new ConnectionStatusControl(displayResolutionProvider, managedToolTip));
            controlDictionary.Add(ServiceType.Wlan,
                                  new ConnectionStatusControl(displayResolutionProvider, managedToolTip));

            Controls.Add(controlDictionary[ServiceType.Sms]);
            Controls.Add(controlDictionary[ServiceType.Hspa]);
            Controls.Add(controlDictionary[ServiceType.Gprs]);
            Controls.Add(controlDictionary[ServiceType.Wlan]);

            if (coreGuiSeparation.OpcoProfileFeaturesDialUp)
            {
                controlDictionary.Add(ServiceType.DialUp,
                                      new ConnectionStatusControl(displayResolutionProvider, managedToolTip));
                Controls.Add(controlDictionary[ServiceType.DialUp]);
            }
        }

        /// <summary>
        /// Any child being shown or hidden refreshes the container, including the hides done in
        /// UpdateConnectionModules.
        /// </summary>
        private void ConnectionControlVisibleChanged(object sender, EventArgs e)
        {
            UpdateContainer();
        }

        #endregion

        #region C'Tor / D'Tor

        /// <summary>
        /// Only displayResolutionProvider is checked for null; coreGuiSeparation is first used when
        /// the controls are set up.
        /// </summary>
        internal ConnectionStatusContainer(IDisplayResolution displayResolutionProvider,
                                           IManagedToolTipLogicModel managedToolTip,
                                           IL2CoreGuiSeparation coreGuiSeparation)
        {
            this.managedToolTip = managedToolTip;
            if (displayResolutionProvider == null)
            {
                throw new ArgumentNullException("displayResolutionProvider");
            }
            this.displayResolutionProvider = displayResolutionProvider;
            this.coreGuiSeparation = coreGuiSeparation;

            controlDictionary = new Dictionary<ServiceType, ConnectionStatusControl>(5);
            InitializeComponent();
        }

        #endregion
    }
}
