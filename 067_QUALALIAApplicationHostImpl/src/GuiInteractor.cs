/*
 * Connects a set of GUI adapters to one shared ServiceManager. The constructor stores the adapters
 * and subscribes to program-shortcut changes, usage-reset requests, and refresh and restart
 * requests from the core-GUI separation service. Each handler forwards its request to the
 * ServiceManager, so the ServiceManager setter must run before any of those events fire. Assigning
 * the ServiceManager also pushes it into five of the adapters. Usage and network availability are
 * read straight from their adapters.
 */
using System.Diagnostics;
using Galrotro.Data;
using Galrotro.LogEngine;
using Galrotro.Gui.Interfaces;
using Galrotro.Gui.Interfaces.Adapter;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Core.CoreInstanceProvider;
using Galrotro.Core.Contracts;

namespace QUALALIA.ApplicationHost.Impl
{
    internal partial class GuiInteractor : IGuiInteractor
    {
        private readonly Logger logger;
        private readonly IStatusAdapter statusAdapter;
        private readonly IConnectionsAdapter connectionsAdapter;
        private readonly IConnectionRequiredCheckAdapter connectionRequiredCheckAdapter;
        private readonly IEnhancedConnectionDetectionAdapter enhancedConnectionDetection;
        private readonly IAbcAdapter abcAdapter;
        private readonly IUsageAdapter usageAdapter;
        private readonly IPrepayTopUpAdapter prepayTopUpAdapter;

        /// <summary>
        /// Null until the ServiceManager setter runs; the event handlers wired in the constructor
        /// dereference it when they fire.
        /// </summary>
        private ServiceManager serviceManager;

        private readonly ICoreInstanceProvider coreInstanceProvider;
        private readonly IL2CoreGuiSeparation coreGuiSeparation;

        internal bool HasUsage
        {
            get { return usageAdapter.HasUsage; }
        }


        internal IProgressbarAdapter ProgressBarLogic
        {
            get;
            private set;
        }

        internal IDeviceLogicModel DeviceLogic
        {
            get;
            private set;
        }

        internal ServiceManager ServiceManager
        {
            get
            {
                return serviceManager;
            }
            set
            {
                // A null value is ignored and the previous manager stays in place. The usage and
                // prepay adapters are not given the manager here.
                if (value != null)
                {
                    serviceManager = value;
                    statusAdapter.ServiceManager = serviceManager;
                    connectionRequiredCheckAdapter.ServiceManager = serviceManager;
                    enhancedConnectionDetection.ServiceManager = serviceManager;
                    abcAdapter.ServiceManager = serviceManager;
                    connectionsAdapter.ServiceManager = serviceManager;
                }
            }
        }

        /// <summary>
        /// Write-only: a non-null value goes only to the prepay top-up adapter and is not kept in
        /// this class.
        /// </summary>
        internal PeriodicUpdater PeriodicUpdater
        {
            set
            {
                if (value != null)
                {
                    prepayTopUpAdapter.PeriodicUpdater = value;
                }
            }
        }

        internal bool IsNetworkAvailable
        {
            get { return enhancedConnectionDetection.IsNetworkAvailable; }
        }


        private void ProgramsAdapterProgramShortCutChanged()
        {
            // Queues the systray update on the manager's synchronization context instead of
            // running it on the thread that raised the shortcut event.
            serviceManager.SyncContext.Post(delegate(object state)
                    {
                        serviceManager.Userdialogs.SystrayNotification.SetNotification();
                    });
        }


        internal void RefreshUsageCycle(ServiceType bearer, long usage, bool isConnected)
        {
            usageAdapter.SetUsage(bearer, usage, isConnected);
        }

        internal void WebBrowsersContentChanged(string fn)
        {
            // A null name is logged as a placeholder but is still passed on to the status adapter.
            if (fn != null)
            {
                logger.Log(TraceLevel.Verbose, "OpcofileChanged: " + fn);
            }
            else
            {
                logger.Log(TraceLevel.Verbose, "OpcofileChanged: *null*");
            }
            statusAdapter.DoChangeWebBrowsersContent(fn);

        }

        internal void InitAdapterFromProfileData()
        {
            logger.Log(TraceLevel.Verbose, "*IAR* InitAdapterFromProfileData(): Enter");
            usageAdapter.SetUpUsage();
        }

        /// <summary>
        /// Handles the usage adapter's reset request by clearing stored usage for that entry's
        /// connection type only.
        /// </summary>
        private void ResetSelectedUsage(IUsage usage)
        {
            serviceManager.ResetUsageData(usage.ConnectionType);
        }

        internal GuiInteractor(IStatusAdapter statusAdapter, IConnectionsAdapter connectionsAdapter, IConnectionRequiredCheckAdapter connectionRequiredCheckAdapter
                             , IEnhancedConnectionDetectionAdapter enhancedConnectionDetection
                             , IProgramsAdapter programsAdapter
                             , IUsageAdapter usageAdapter
                             , IProgressbarAdapter progressbarAdapter
                             , IAbcAdapter abcAdapter
                             , IDeviceLogicModel deviceLogic, IPrepayTopUpAdapter prepayTopUpAdapter)
        {
            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Gui);
            this.DeviceLogic = deviceLogic;
            this.ProgressBarLogic = progressbarAdapter;
            this.statusAdapter = statusAdapter;
            this.connectionRequiredCheckAdapter = connectionRequiredCheckAdapter;
            this.enhancedConnectionDetection = enhancedConnectionDetection;
            this.abcAdapter = abcAdapter;
            this.connectionsAdapter = connectionsAdapter;
            // This subscription lets the programs adapter hold a reference to this instance for as
            // long as the adapter lives.
            programsAdapter.ProgramsAsShortCutChanged += ProgramsAdapterProgramShortCutChanged;
            this.prepayTopUpAdapter = prepayTopUpAdapter;
            coreInstanceProvider = CoreInstanceProvider.Instance;
            coreGuiSeparation = coreInstanceProvider.GetInstanceOf<IL2CoreGuiSeparation>();
            this.usageAdapter = usageAdapter;


            // These lambdas read the serviceManager field when the event fires, not when they are
            // subscribed, so they use whichever manager is current at that moment.
            coreGuiSeparation.UsageModelWantsRefreshUsage += () => serviceManager.RefreshUsageDataForScreen();
            this.usageAdapter.ResetUsageData += ResetSelectedUsage;
            coreGuiSeparation.OptionModelWantsRestart += () => serviceManager.Userdialogs.DoUiExitActions(QualaliaExitMode.QuitQualaliaGui);
        }
    }
}
