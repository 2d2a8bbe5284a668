/*
 * Backs the status view. It builds main connections from the service manager's enabled services,
 * tracks which service type is selected, forwards SIM unlock, network viewing and notifier
 * requests, and prepares the message panel content. Service manager updates and network
 * availability changes are handed to the synchronization context with Post before the connection
 * list or messaging is rebuilt. Messaging runs through a chain of processors, each raising
 * MessagingObjectProcessed to feed the next; the last stage stores the result and raises
 * MessagingChanged. ServiceManager must be set before AllServices is enumerated.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Net.NetworkInformation;
using System.Threading;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.Gui.Interfaces.Adapter;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
using QUALALIA.InstanceProvider.Impl;
using Galrotro.LogEngine;
using TraceLevel = System.Diagnostics.TraceLevel;

namespace Galrotro.Model.Status
{
    internal sealed class StatusModel : IStatusModel, IStatusAdapter, IMessagingModel
    {
        public event Action GetLocking;

        public event Action ShowNotifier;

        private readonly Logger logger;

        /// <summary>
        /// Snapshot published through Connections. It is null until the first update, which
        /// IsConnected treats as not connected.
        /// </summary>
        private IEnumerable<IMainConnection> connections;
        /// <summary>
        /// Maps each enabled service type to its connection so IsSelected can be flipped. It is
        /// rebuilt on every update, and Add throws ArgumentException if two enabled services share
        /// a type; the posted handler logs that exception.
        /// </summary>
        private readonly Dictionary<ServiceType, IMainConnection> connectionsTable;
        private readonly IConnectionsModel connectionsModel;
        /// <summary>
        /// Currently selected service type. It is reset to Unknown when an update finds no enabled
        /// service of that type.
        /// </summary>
        private ServiceType selectedMode;
        private IServiceManager serviceManager;
        private readonly IVpnHandler vpnHandler;
        private readonly ICoreInstanceProvider coreInstanceProvider;
        private readonly IL2MobileCore mobileCore;
        private readonly IL2CoreGuiSeparation coreGuiSeparation;
        private readonly IPinPukLogicModel pinPukLogic;
        private readonly ISynchronizationLogicModel synchronization;
        /// <summary>
        /// Last message source given to DoChangeWebBrowsersContent, kept so a network availability
        /// change can run the chain again.
        /// </summary>
        private string plainMessaging;

        public IServiceManager ServiceManager
        {
            get { return serviceManager; }
            set
            {
                serviceManager = value;
                // Setting null only clears the field, without subscribing.
                if (serviceManager != null)
                {
                    serviceManager.UpdateMainView += serviceManager_UpdateMainView;
                }
            }
        }

        public void SetSelectedService(ServiceType mode)
        {
            // A selection requested before the first connection list exists is dropped, not
            // remembered, because selectedMode is left unchanged.
            if (selectedMode == mode)
            {
                logger.Log(TraceLevel.Verbose, "GPI Already selected:{0}", mode);
                return;
            }

            if (connectionsTable.Count < 1)
            {
                logger.Log(TraceLevel.Verbose, "GPI Not yet showing any service!");
                return;
            }

            IMainConnection mainConnection;
            // The previous connection is deselected first. If the previous type has no connection,
            // only a warning is logged and selection continues.
            if (connectionsTable.TryGetValue(selectedMode, out mainConnection))
            {
                logger.Log(TraceLevel.Info, "GPI deselecting:" + selectedMode);
                mainConnection.IsSelected = false;
            }
            else
            {
                logger.Log(TraceLevel.Warning, "GPI No selected Service");
            }

            logger.Log(TraceLevel.Verbose, "GPI selecting:" + mode);
            // selectedMode changes even when the new type has no connection, so a later update
            // that adds that type marks it as selected.
            selectedMode = mode;

            if (connectionsTable.TryGetValue(selectedMode, out mainConnection))
            {
                logger.Log(TraceLevel.Info, "GPI {0} isSelected!", selectedMode);                
                mainConnection.IsSelected = true;
                return;
            }
            logger.Log(TraceLevel.Error, "GPI No Service to select");
        }

        public IEnumerable<IMainConnection> AllServices
        {
            get
            {
                // Builds fresh connections lazily on each enumeration from all services, not just
                // enabled ones. It does not touch the table or the selection, and types the
                // factory does not map are skipped.
                var factory = new MainConnectionFactory();
                foreach (var service in ServiceManager.GetAllServices())
                {
                    var connection = factory.Create(service, ServiceManager, 
                        vpnHandler, mobileCore, coreGuiSeparation, synchronization);
                    
                    if (connection != null)
                    {
                        yield return connection;
                    }
                }
            }
        }

        private void serviceManager_UpdateMainView()
        {
            // The rebuild is posted to the synchronization context, and any exception inside it is
            // logged rather than escaping the callback.
            SendOrPostCallback codeToExecute = param =>
                {
                    try
                    {
                        UpdateConnectionsList();    
                    }
                    catch (Exception e)
                    {
                        logger.Log(TraceLevel.Error, e);
                    }
                };
            synchronization.Post(codeToExecute, false);

        }

        private void UpdateConnectionsList()
        {
            logger.Log(TraceLevel.Verbose, "UpdateMainView");
            var enabledServices = serviceManager.EnabledServices;
            var updatedConnectionsList = new List<IMainConnection>();

            // Clearing first drops entries for types that are no longer enabled. The selection
            // flag is then reapplied to the new connection whose type equals selectedMode.
            connectionsTable.Clear();
            var mainConnectionFactory = new MainConnectionFactory();
            bool isSelectedServiceFound = false;
            foreach (var service in enabledServices)
            {
                var mainConnection = mainConnectionFactory.Create(service, ServiceManager,
                    vpnHandler, mobileCore, coreGuiSeparation, synchronization);
                if (mainConnection != null)
                {
                    if (selectedMode == service.ServiceType)
                    {
                        mainConnection.IsSelected = true;
                        isSelectedServiceFound = true;
                    }
                    logger.Log(TraceLevel.Verbose, "Main view added: " + mainConnection);
                    connectionsTable.Add(service.ServiceType, mainConnection);
                    updatedConnectionsList.Add(mainConnection);
                }
                
            }

            // Example: with Wifi selected and only Umts and Ethernet enabled, no match is found,
            // so selectedMode becomes Unknown and nothing is selected.
            if (!isSelectedServiceFound)
            {
                selectedMode = ServiceType.Unknown;
            }


            // Connections gets a copy of the working list, and then ConnectionsListChanged tells
            // listeners to read it again.
            connections = new List<IMainConnection>(updatedConnectionsList);
            if (ConnectionsListChanged != null)
            {
                ConnectionsListChanged();
            }
        }

        private void OnLockingIsUpdatedInServiceManager()
        {
            if (GetLocking != null)
            {
                GetLocking();
            }
        }

        public bool IsFunctionEnabled
        {
            get { return coreGuiSeparation.IsFunctionEnabled(L0RibbonTabType.Connect); }
        }

        public IEnumerable<IMainConnection> Connections
        {
            get { return connections; }
        }

        public bool IsEnabled { get; set; }

        public event Action ConnectionsListChanged;

        public void ViewAvailableNetworks(ServiceType serviceType)
        {
            connectionsModel.ViewAvailableNetworks(serviceType);
        }

        public void UnlockSim(IMainConnection connection)
        {
            if (connection.Service.State != State.NeedSimUnlock)
            {
                logger.Log(TraceLevel.Verbose, "Unlock SIM skipped, wrong state: {0}", connection.Service.State);
                return;
            }
            logger.Log(TraceLevel.Verbose, "RequirePinOrPuk: enter");


            EventType newEventType;

            bool isPinNeeded = false;
            bool notRequired = false;
            var simStatus = mobileCore.SimStatus;
            // Pin maps to UnlockSimPinRequired, Puk to UnlockSimPukRequired and any other SIM
            // status to NetworkError. The event type is written to the service in every case, even
            // when no PIN or PUK entry follows.
            switch (simStatus)
            {
                case L1SimStatus.Pin:
                    newEventType = EventType.UnlockSimPinRequired;
                    isPinNeeded = true;
                    break;
                case L1SimStatus.Puk:
                    newEventType = EventType.UnlockSimPukRequired;
                    break;
                default:
                    newEventType = EventType.NetworkError;
                    notRequired = true;
                    break;
            }

            connection.Service.LastEventType = newEventType;

            if (notRequired)
            {
                logger.Log(TraceLevel.Warning, "RequirePinOrPuk: wrong status ({0}) for PIN or PUK", 
                    simStatus.ToString());
                return;
            }

            // isPinNeeded is true only for the Pin status and false for Puk.
            pinPukLogic.EnterPinOrPuk(isPinNeeded);
        }

        public void MobileProfilesChanged()
        {
            ServiceManager.SetNetworkRestriction();
        }

        public bool IsConnected(RankModuleType bearerType)
        {
            if (connections == null)
            {
                return false;
            }
            // Returns the state of the first connection with the requested bearer type and ignores
            // later ones. No match, or no list yet, gives false.
            foreach (var connection in connections)
            {
                if (connection.BearerType == bearerType)
                {
                    return connection.IsConnected;
                }
            }
            return false;
        }

        public bool HasWebSessions
        {
            get
            {
                return coreGuiSeparation.OpcoProfileHasWebSession;
            }
        }

        public bool HasHomezone
        {
            get
            {
                return coreGuiSeparation.OpcoProfileHomeEnabled;
            }
        }

        public void OpenUnlockDeviceUrl()
        {
            var webUiSettingsHandler = coreInstanceProvider.GetInstanceOf<IWebUiSettingsHandler>();
            IL0DeviceExtraInformationWebUi webUiSettings = webUiSettingsHandler.WebUiSettings;
            // Without WebUI settings only a warning is logged. Otherwise the command named
            // OpenInAppBrowserCommand is fetched and run with the Locked value as its single
            // argument.
            if (webUiSettings != null)
            {
                var inAppBrowser = ObjectFactory.GetObject<ICommand>("OpenInAppBrowserCommand");
                inAppBrowser.Execute(new object[]{webUiSettings.Locked});
                return;
            }
            logger.Log(TraceLevel.Warning, "OpenUnlockDeviceUrl: no WebUI settings found");
        }

        public void CallNotifier()
        {
            if (ShowNotifier != null)
            {
                ShowNotifier();
            }
        }

        public event Action MessagingChanged;

        public IMessagingObject MessagingObject { get; private set; }

        public bool IsMessagingEnabledFor(L0MessagePanelLocation messagePanelLocationTarget)
        {
            // Treats the location as bit flags and is true when any bit of the target is also set
            // in the configured panel locations. For example, target 0b010 with configuration
            // 0b110 gives true, and a target of 0 gives false.
            return (messagePanelLocationTarget & coreGuiSeparation.OpcoProfileMiscMessagePanel) != 0;
        }

        public void DoChangeWebBrowsersContent(string fn)
        {
            // The source is stored before evaluation so UpdateMessaging can replay it later.
            plainMessaging = fn;
            EvaluateMessaging(fn);
        }

        private void EvaluateMessaging(string fn)
        {
            try
            {
                // The chain runs html file type, then connectivity, then special variables; the
                // file reader is passed into the html stage instead of being linked by event.
                // Handlers are attached before the first call so that each stage's output reaches
                // the next.
                IMessagingProcessor fileReader = new FileReaderProcessor();
                IMessagingProcessor htmlFileTypeProcessor = new HtmlFileTypeProcessor(fileReader);
                IMessagingProcessor connectivityProcessor = new ConnectivityRequiredMessagingProcessor();
                IMessagingProcessor specialAttributeProcessor = new ReplaceSpecialVarsProcessor(coreGuiSeparation);

                htmlFileTypeProcessor.MessagingObjectProcessed += message => 
                    connectivityProcessor.ProcessMessagingObject(message);
                connectivityProcessor.MessagingObjectProcessed += message => 
                    specialAttributeProcessor.ProcessMessagingObject(message);
                specialAttributeProcessor.MessagingObjectProcessed += message => 
                    {
                        MessagingObject = message;
                        OnMessagingChanged();
                    };

                // The source string enters as a URI-only object, so its Content starts empty.
                htmlFileTypeProcessor.ProcessMessagingObject(new MessagingObject(true, fn));
            }
            catch (Exception e)
            {
                // Exceptions raised synchronously by any stage are logged rather than passed to
                // the caller.
                logger.Log(TraceLevel.Error, e);
            }
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope",
            Justification = "synchronization context must be disposed in ui thread")]
        private void UpdateMessaging()
        {
            try
            {
                // Does nothing until a message source has been set. Otherwise the chain is
                // replayed through synchronization.Post, with its own exception logging inside the
                // posted callback.
                if (! string.IsNullOrEmpty(plainMessaging))
                {
                    SendOrPostCallback codeToExecute = param =>
                    {
                        try
                        {
                            EvaluateMessaging(plainMessaging);
                        }
                        catch (Exception e)
                        {
                            logger.Log(TraceLevel.Error, e);
                        }
                    };

                    synchronization.Post(codeToExecute);
                }
            }
            catch (Exception e)
            {
                logger.Log(TraceLevel.Error, e);
            }
        }

        private void OnMessagingChanged()
        {
            if (MessagingChanged != null)
            {
                MessagingChanged();
            }
        }

        internal StatusModel(
            ICoreInstanceProvider coreInstanceProvider, 
            IConnectionsModel connectionsModel,
            IPinPukLogicModel pinPukLogic,
            ISynchronizationLogicModel synchronization)
        {
            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Back);

            this.pinPukLogic = pinPukLogic;
            this.coreInstanceProvider = coreInstanceProvider;
            coreGuiSeparation = this.coreInstanceProvider.GetInstanceOf<IL2CoreGuiSeparation>();
            vpnHandler = coreInstanceProvider.GetInstanceOf<IVpnHandler>();
            connectionsTable = new Dictionary<ServiceType, IMainConnection>(5);
            mobileCore = coreInstanceProvider.GetInstanceOf<IL2MobileCore>();
            this.connectionsModel = connectionsModel;
            this.synchronization = synchronization;
            // The system raises NetworkAvailabilityChanged outside the view's own flow, and
            // UpdateMessaging hands the work to the synchronization context.
            coreGuiSeparation.LockingIsUpdatedInServiceManager += OnLockingIsUpdatedInServiceManager;
            NetworkChange.NetworkAvailabilityChanged += (sender, e) =>
                {
                    UpdateMessaging();
                };
        }
    }
}
