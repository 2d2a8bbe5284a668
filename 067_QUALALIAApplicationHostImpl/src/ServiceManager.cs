/*
 * Holds the one set of connection services built from the operator profile: LAN, mobile, web
 * session, WLAN and dial-up. It decides which service the GUI treats as preferred and passes core
 * events and user commands on to the services. GetObject creates the instance, and the constructor
 * collects its collaborators from the core instance provider before SetupServicesForOpco fills the
 * service list and records each service's list position in indexOfType. Each poll runs through
 * UpdateServices: non-mobile services refresh through OnUpdateService, then mobile event and
 * connection data are read, errors and PIN/PUK requests are handled, and one mobile-type service
 * is updated. OnUpdateMainView and SetPreferredAndFocusedServices recompute preferredServiceIndex
 * and preferredService from the ranked modules.
 */
namespace QUALALIA.ApplicationHost.Impl
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;

    using Galrotro.Base.Contracts;

    using Galrotro.Common;

    using Galrotro.Core.Contracts;

    using Galrotro.Data;

    using Galrotro.DataAccessor;

    using Galrotro.DeviceAccess.Contracts;

    using Galrotro.Gui.Interfaces;
    using Galrotro.Gui.Interfaces.Adapter;
    using Galrotro.Gui.Interfaces.Common;
    using Galrotro.Gui.Interfaces.Model;


    using Galrotro.LogEngine;

    using Galrotro.Platform;
    using static Galrotro.Platform.OPCO;

    using Galrotro.Resources;

    using Galrotro.CommonDialogs;
    using Galrotro.Core.CoreInstanceProvider;
    using IGuiAdapter = Galrotro.Gui.Interfaces.Adapter.IGuiAdapter;

    internal partial class ServiceManager : IServiceManager
    {
        /// <summary>
        /// Mask holding both the PIN and PUK bits. An event needs PIN or PUK handling when its
        /// state ANDed with this mask is not None.
        /// </summary>
        private const EventType PinPukRequired = EventType.Pin | EventType.Puk;

        /// <summary>
        /// Guards both the read in Instance and the one-time creation in GetObject.
        /// </summary>
        private static readonly object singletonLock = new object();
        private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.GuiForStatus, "*SvMg*");
        /// <summary>
        /// Stays null until GetObject first runs, so Instance returns null before that.
        /// </summary>
        private static ServiceManager instance;
        /// <summary>
        /// Handed to the dial-up service when AddService creates it.
        /// </summary>
        private IL1DialUpHandler dialUpRasApi;
        private readonly IUiSynchronizationProvider uiSynchronizationProvider;
        private readonly IL2LanManager lanManager;
        private readonly IL2WlanManager wlanManager;

        /// <summary>
        /// Gets the GuiInteractor which does all the magic and serves as a Model between Services and GUI.
        /// </summary>
        internal GuiInteractor GuiInteractor { get; private set; }
        private readonly IGuiAdapter guiAdapter;
        private readonly IStatusAdapter statusAdapter;
        private readonly IL2CoreGuiSeparation coreGuiSeparation;

        internal IVpnHandler VpnHandler { get; private set; }

        internal bool IsVpnConnected
        {
            get
            {
                return this.VpnHandler.VpnStatus == VpnIndicator.Active;
            }
        }

        internal bool PreferredIsMobileService
        {
            get
            {
                // False when no preferred service is set. Both Mobile and Wwan count, so the web
                // session service created for Wwan is treated as mobile too.
                var isMobile = false;
                if (this.preferredService != null)
                {
                    isMobile =
                        this.preferredService.ServiceType == ServiceType.Mobile ||
                        this.preferredService.ServiceType == ServiceType.Wwan;
                }
                return isMobile;
            }
        }

        internal IProgressbarAdapter Progressbar
        {
            get
            {
                // Gui not initialized
                if (this.GuiInteractor == null)
                {
                    // There is no progress bar logic until GuiInteractor is assigned in the
                    // constructor.
                    return null;
                }

                return this.GuiInteractor.ProgressBarLogic;
            }
        }

        /// <summary>
        /// Last IMSI type read from CoreLogic. CheckInternationalRoamingChange compares the current
        /// type against it and marks the roaming menu dirty when they differ.
        /// </summary>
        private ImsiType internationalRoaming = ImsiType.National;
        /// <summary>
        /// True while the roaming menu entry still has to be written. It starts true, so the first
        /// SetRoamI13yMenuEntry call writes the entry.
        /// </summary>
        private bool roamI13yMenuDirty = true;
        internal UserInterface Userdialogs { get { return this.userdialogs; } }

        private readonly ICoreInstanceProvider coreInstanceProvider;
        private readonly IPinPukLogicModel pinPukLogic;
        private readonly IWlanLogicModel wlanLogic;

        private UserInterface userdialogs;
        public IUiSynchronizationProvider SyncContext { get { return this.uiSynchronizationProvider; } }

        /// <summary>
        /// All Services
        /// </summary>
        private IList<IService> services;

        /// <summary>
        /// Position of the preferred service in services, or -1 when there is none.
        /// SetPreferredServiceFromIndex keeps it and preferredService in step.
        /// </summary>
        private int preferredServiceIndex;
        private Service preferredService;
        /// <summary>
        /// These typed fields stay null for every type AddService did not create, which is why the
        /// methods below check them before use.
        /// </summary>
        private MobileConService mobileService;
        private WebSessionsService webSessionService;
        private WlanService wlanService;
        private LanService lanService;
        private DialUpService dialUpService;

        /// <summary>
        /// Application wide unique member to manage the m3 connection
        /// </summary>
        private IMobileConnectionServices MobileManager { get; set; }

        internal bool QueryAvailableNetworkInProgress
        {
            get
            {
                // Forwards to DeviceLogic, so GuiInteractor must already be assigned.
                return this.GuiInteractor.DeviceLogic.QueryAvailableNetworkInProgress;
            }
            set
            {
                this.GuiInteractor.DeviceLogic.QueryAvailableNetworkInProgress = value;
            }
        }

        /// <summary>
        /// While true, UpdateMobileServicesFromM3 returns connection data without updating the
        /// services.
        /// </summary>
        internal bool SuspendAfterHibernate { get; set; }

        internal IL2CoreLogic CoreLogic { get; private set; }

        internal IDeviceLogicModel DeviceLogic { get; private set; }

        internal IL2MobileCore MobileCore { get; private set; }
        public IService this[RankModuleType bearer]
        {
            get
            {
                // Maps a rank module type to its typed service field, with Wifi and Hotspot
                // sharing the WLAN service. Any other value, including a combination of flags,
                // matches no case and yields null. A bearer that is not configured also yields
                // null, because its field was never assigned.
                IService iServiceOfBearer = null;
                switch (bearer)
                {
                    case RankModuleType.Lan:
                        iServiceOfBearer = this.lanService;
                        break;
                    case RankModuleType.Wcdma:
                        iServiceOfBearer = this.mobileService;
                        break;
                    case RankModuleType.WebSession:
                        iServiceOfBearer = this.webSessionService;
                        break;
                    case RankModuleType.Wifi:
                    case RankModuleType.Hotspot:
                        iServiceOfBearer = this.wlanService;
                        break;

                    case RankModuleType.DialUp:
                        iServiceOfBearer = this.dialUpService;
                        break;
                }

                return iServiceOfBearer;
            }
        }

        private Service this[ServiceType mode]
        {
            get
            {
                // Scans the list and returns the first service whose ServiceType matches, or null.
                // Unlike IndexOf, it does not consult indexOfType.
                Service serviceOfType = null;
                foreach (Service service in this.services)
                {
                    var modeOfService = service.ServiceType;
                    if (modeOfService == mode)
                    {
                        serviceOfType = service;
                        break;
                    }
                }

                return serviceOfType;
            }
        }

        /// <summary>
        /// Raised at the start of every UpdateServices. AddService subscribes the WLAN, LAN and
        /// dial-up services to it; the two mobile-type services are updated from the mobile
        /// manager's data instead.
        /// </summary>
        private event System.Action OnUpdateService;
        /// <summary>
        /// Gets all the available services.
        /// </summary>
        /// <returns>List of all services.</returns>
        public IList<IService> GetAllServices()
        {
            // Copies the references into a new list, so callers can change the returned list
            // without touching this.services. The service objects themselves are shared.
            IList<IService> servicesCopy = new List<IService>(this.services.Count);

            foreach (IService service in this.services)
            {
                servicesCopy.Add(service);
            }

            return servicesCopy;
        }

        /// <summary>
        /// Bit set of the rank module types that have a service, built up by AddService. For
        /// example, LAN plus WLAN gives Lan | Wifi | Hotspot.
        /// </summary>
        private RankModuleType rankModuleTypesWithService;
        public RankModuleType SelectableRankModuleTypes
        {
            get
            {
                return this.rankModuleTypesWithService;
            }
        }

        /// <summary>
        /// Is there a service of the given rank?
        /// </summary>
        public bool HasServiceOf(RankModuleType rankType)
        {
            // True if any bit of rankType is present. So Wifi | DialUp returns true when only WLAN
            // is configured, and None returns false.
            return (this.rankModuleTypesWithService & rankType) != RankModuleType.None;
        }

        /// <summary>
        /// Holds all the ServiceTypes of the configured servoces
        /// </summary>
        private Dictionary<ServiceType, int> indexOfType;

        /// <summary>
        /// Is there a service of the given ServiceType?
        /// </summary>
        public bool HasServiceOf(ServiceType type)
        {
            // Reads indexOfType, which AddService fills in just before it creates each service.
            return this.indexOfType.ContainsKey(type);
        }

        public void SetNetworkRestriction()
        {
            // Each configured mobile-type service rereads its network restriction.
            // GetPreferredMobileService and GetPreferredIndex later read the result through
            // IsNetworkRestricted.
            if (this.mobileService != null)
            {
                this.mobileService.GetNetworkRestriction();
            }

            if (this.webSessionService != null)
            {
                this.webSessionService.GetNetworkRestriction();
            }
        }

        public IEnumerable<IService> EnabledServices
        {
            get
            {
                // A fresh list is built on every read, and each service's enabled state is logged
                // again each time the property is read.
                var enabledServices = new List<IService>();
                logger.Log(TraceLevel.Info, "ES roaming:{0}", this.roaming.ToString());
                foreach (Service service in services)
                {
                    if (service.IsEnabled)
                    {
                        logger.Log(TraceLevel.Info, "{0} enabled", service.ServiceType);
                        enabledServices.Add(service);
                    }
                    else
                    {
                        logger.Log(TraceLevel.Info, "{0} disabled", service.ServiceType);
                    }
                }
                return enabledServices;
            }
        }

        /// <summary>
        /// Gets the Singleton.
        /// Lazy Instanciated.
        /// </summary>
        public static IServiceManager Instance
        {
            get
            {
                IServiceManager servicemanager;
                // Only the read is locked. The instance is assigned only once, in GetObject, so
                // the returned reference does not change afterwards.
                lock (singletonLock)
                {
                    servicemanager = instance;
                }

                return servicemanager;
            }
        }

        /// <summary>
        /// Creates or returns the Singleton of this class
        /// </summary>
        internal static ServiceManager GetObject(IGuiAdapter guiAdapter, IStatusAdapter statusAdapter, IPinPukLogicModel pinPukLogic, IWlanLogicModel wlanLogic, ICoreInstanceProvider coreInstanceProvider)
        {
            ServiceManager oInstance;
            lock (singletonLock)
            {
                // The arguments are used only on the first call. Later calls return the existing
                // instance and ignore them.
                if (instance == null)
                {
                    instance = new ServiceManager(guiAdapter, statusAdapter, pinPukLogic, wlanLogic, coreInstanceProvider);
                }
                oInstance = instance;
            }

            return oInstance;
        }

        private ServiceManager(IGuiAdapter guiAdapter, IStatusAdapter statusAdapter, IPinPukLogicModel pinPukLogic, IWlanLogicModel wlanLogic, ICoreInstanceProvider coreInstanceProvider)
        {
            // Create the Services (m3, wlan, wwan, lan, dialup...)
            using (var myTracer = new Tracer())
            {
                try
                {
                    // Every exception in the constructor is traced and swallowed. A failure part
                    // way through therefore leaves an object with only the fields assigned so far,
                    // and GetObject still stores it as the instance.
                    this.roamI13yMenuDirty = true;
                    this.internationalRoaming = ImsiType.National;

                    this.coreInstanceProvider = coreInstanceProvider;

                    VpnHandler = this.coreInstanceProvider.GetInstanceOf<IVpnHandler>();

                    this.uiSynchronizationProvider = this.coreInstanceProvider.GetInstanceOf<IUiSynchronizationProvider>();
                    this.services = new List<IService>(); // Services initialized and filled during Configuration
                    this.MobileManager = this.coreInstanceProvider.GetInstanceOf<IMobileConnectionServices>();

                    this.guiAdapter = guiAdapter;
                    // The as-cast gives null if the adapter's interactor is another type; the
                    // subscription on the next line needs it to succeed.
                    this.GuiInteractor = guiAdapter.GuiInteractor as GuiInteractor;

                    // Cancel clicks on any progress bar window reach
                    // Progressbar_ProgressBarWindowCanceled through this subscription.
                    this.GuiInteractor.ProgressBarLogic.ProgressBarWindowCanceled += this.Progressbar_ProgressBarWindowCanceled;

                    this.statusAdapter = statusAdapter;

                    this.dialUpRasApi = this.coreInstanceProvider.GetInstanceOf<IL1DialUpHandler>();

                    this.DeviceLogic = this.GuiInteractor.DeviceLogic;

                    this.coreGuiSeparation = this.coreInstanceProvider.GetInstanceOf<IL2CoreGuiSeparation>();

                    // Device Dependecies within this ServiceManager
                    this.ServiceStateChanged += (service) =>
                        {
                            // Every service state change refreshes device dependencies. AddService
                            // raises the event once for each new mobile, WLAN or web session
                            // service, so this also runs during setup.
                            this.DeviceLogic.UpdateDeviceDependencies();
                        };

                    this.lanManager = this.coreInstanceProvider.GetInstanceOf<IL2LanManager>();

                    this.wlanManager = this.coreInstanceProvider.GetInstanceOf<IL2WlanManager>();

                    this.MobileCore = this.coreInstanceProvider.GetInstanceOf<IL2MobileCore>();
                    this.CoreLogic = this.coreInstanceProvider.GetInstanceOf<IL2CoreLogic>();
                    // Which UpdateDeviceDependencies overload gets attached is decided by the
                    // event's delegate type.
                    this.CoreLogic.CurrentDeviceRemoved += this.UpdateDeviceDependencies;

                    var connectionUi = this.coreInstanceProvider.GetInstanceOf<IConnectionUi>();
                    connectionUi.SetDevicePreferredService += this.SetDevicePreferredService;

                    this.pinPukLogic = pinPukLogic;
                    this.wlanLogic = wlanLogic;
                    // This runs before SetupServicesForOpco has created any service, so the
                    // indexer returns null here and devicePreferredService starts out null. Later
                    // SetDevicePreferredService events find the created services.
                    this.SetDevicePreferredService(connectionUi.DevicePreferredType);

                    // -1 marks "no preferred service", so the first SetPreferredAndFocusedServices
                    // treats any index it finds as new.
                    this.preferredServiceIndex = -1; // Not valid
                    this.preferredService = null; // Not valid

                    // Runs last because it uses the managers, GuiInteractor and CoreLogic assigned
                    // above.
                    this.SetupServicesForOpco();
                }
                catch (Exception ex)
                {
                    myTracer.WriteErrorLine(ex);
                }
            }
        }

        internal void InjectDependecies(UserInterface userDialogs)
        {
            // Until this is called, userdialogs is null, and the systray helpers further down skip
            // their work.
            this.userdialogs = userDialogs;
        }

        #region EventHandler and Events
        public event System.Action OnSetViewAvailableMobileToolEnabled;

        internal void OnUpdateMainView()
        {
            // Listeners are told first and the preferred service is recomputed afterwards. A
            // listener calling GetPreferredService during the event still sees the previous
            // choice.
            if (this.UpdateMainView != null)
            {
                this.UpdateMainView();
            }

            this.SetPreferredAndFocusedServices();
        }

        public event System.Action UpdateMainView;
        public event System.Action<IService> ServiceStateChanged;

        internal event System.Action<bool> RequestPolling;
        internal void FireRequestPolling(bool poll)
        {
            // false pauses the poll loop and true resumes it. The pairs of calls in this class
            // bracket work that must not overlap a poll.
            if (this.RequestPolling != null)
            {
                this.RequestPolling(poll);
            }
        }

        public void UpdateStatusViewSetPreferredService()
        {
            this.OnUpdateMainView();
        }

        public bool HandlePowerSuspend()
        {
            // Polling is paused here and not resumed. Each connected radio service gets
            // DisconnectStandby, and the result tells the caller whether any link was dropped: one
            // connected WLAN gives true, nothing connected gives false.
            var delay = false;
            this.FireRequestPolling(false);
            foreach (var service in this.services)
            {
                var radioService = service as IRadioService;
                if (radioService != null && service.State == State.Connected)
                {
                    delay = true;
                    radioService.DisconnectStandby();
                }
            }

            logger.Log(TraceLevel.Info, "HandlePowerSuspend delay:{0}", delay.ToString());
            return delay;
        }

        public void AfterHibernate()
        {
            using (var tracer = new Tracer())
            {
                try
                {
                    // The mobile core is switched off, every service is marked Unknown, and the
                    // core is switched back on. The next poll then compares the state it reads
                    // against Unknown rather than against the state from before hibernation.
                    this.coreGuiSeparation.UserProfileNotificationWritePropertyAskBeforeStartingApnChecker(true);
                    this.FireRequestPolling(false);
                    CoreConfigurator.ConfigureMobileCore(false);
                    foreach (Service service in this.services)
                    {
                        service.Data.ConnectionState = State.Unknown;
                        service.LastState = State.Unknown;
                    }

                    CoreConfigurator.ConfigureMobileCore(true);
                    this.FireRequestPolling(true);
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex);
                }
            }
        }

        #region Event Handler
        private void Progressbar_ProgressBarWindowCanceled(ProgressbarType type)
        {
            // Each progress bar type has its own cancel handling. Types not listed below are only
            // logged.
            logger.Log(TraceLevel.Info, "Progressbar canceled:{0}", type.ToString());
            switch (type)
            {
                case ProgressbarType.ViewAvailableMobiles:
                    this.DeviceLogic.ViewAvailableMobilesIsCanceled = true;
                    this.QueryAvailableNetworkInProgress = false;
                    break;
                // Only the first radio service that is dialing or has a pending connect call is
                // handled, and then the method returns. Mobile types cancel the attempt; the
                // others disconnect.
                case ProgressbarType.Connect:
                    // only in case of disconnect button from progress bar
                    foreach (var service in this.services)
                    {
                        var radioService = service as RadioService;
                        if (radioService != null)
                        {
                            if (radioService.State == State.Dialing || radioService.ConnectCallPending)
                            {
                                this.Progressbar.RemoveProgressbar(ProgressbarType.Connect);

                                switch (radioService.ServiceType)
                                {
                                    case ServiceType.Mobile:
                                    case ServiceType.Wwan:
                                        radioService.CancelConnecting();
                                        break;
                                    default:
                                        radioService.Disconnect();
                                        break;
                                }

                                return;
                            }
                        }
                    }
                    break;
                case ProgressbarType.PreferredSelection:
                    // The preferred-selection bar is removed only when the preferred service is a
                    // mobile type whose device was removed. Otherwise it stays.
                    var preferred = this.GetPreferredService();
                    if (preferred == null)
                    {
                        return;
                    }

                    if (preferred.State == State.DeviceRemove)
                    {
                        switch (preferred.ServiceType)
                        {
                            case ServiceType.Mobile:
                            case ServiceType.Wwan:
                                this.Progressbar.RemoveProgressbar(ProgressbarType.PreferredSelection);
                                break;
                            default:
                                break;
                        }
                    }

                    break;
                case ProgressbarType.OptionalLowDiskSpace:
                    this.Progressbar.RemoveProgressbar(ProgressbarType.OptionalLowDiskSpace);
                    break;
                default:
                    break;
            }
        }
        #endregion Event Handler
        #endregion EventHandler and Events

        private bool roaming;
        public bool Roaming
        {
            get
            {
                return this.roaming;
            }

            // Method claims no GuiThread, Invoke is called by Dll
            private set
            {
                // Setting the same value does nothing, so RoamingChanged fires only on a real
                // change, for example once when a poll first sees roaming start.
                if (this.roaming == value)
                {
                    return;
                }

                this.roaming = value;
                logger.Log(TraceLevel.Info, "Roaming set:{0}", this.roaming.ToString());
                if (this.RoamingChanged != null)
                {
                    this.RoamingChanged.Invoke(this.roaming);
                }
            }
        }
        public event System.Action<bool> RoamingChanged;

        internal void SetGuiEnabledVisible()
        {
            this.guiAdapter.MainForm.Enabled = true;
            this.guiAdapter.MainForm.Visible = true;
        }

        internal void UpdateDeviceDependencies()
        {
            // The IMSI type is checked first, so the roaming menu is already marked dirty when the
            // core and DeviceLogic react to the device update.
            this.CheckInternationalRoamingChange();
            this.coreGuiSeparation.InvokeDevicesAreUpdatedInServiceManager();

            this.DeviceLogic.UpdateDeviceDependencies();
        }

        internal void SetRoamI13yMenuEntry(State state)
        {
            // Writes the roaming menu entry once per IMSI type change. The first call after the
            // flag is set passes on the state and the stored IMSI type; later calls do nothing
            // until CheckInternationalRoamingChange sees a different type.
            if (this.roamI13yMenuDirty)
            {
                this.roamI13yMenuDirty = false;
                this.DeviceLogic.SetRoamI13yMenuEntry(state, this.internationalRoaming);
            }
        }

        private void CheckInternationalRoamingChange()
        {
            // Compares the IMSI type from CoreLogic with the stored one. A change, for example
            // from National to another type, marks the menu dirty; an equal value leaves the flag
            // alone.
            var newInternationalRoaming = this.CoreLogic.GetCurrentImsiType();
            if (newInternationalRoaming != this.internationalRoaming)
            {
                this.internationalRoaming = newInternationalRoaming;
                this.roamI13yMenuDirty = true;
            }
        }

        internal void DisconnectIfManual(ServiceType mode)
        {
            // Not wanted
            if (!MisaliaSettings.Profile.SwitchingBehaviour.AutoDisconnectManual)
            {
                // Without the auto-disconnect profile setting, starting one connection leaves all
                // other connections up.
                return;
            }

            // The trace records the mode, the ABC suspend flag and the switching mode that decide
            // whether anything is disconnected. The tracer is disposed in finally.
            var tracer = new Tracer(
                "Connect Mode=" + mode + ";ABC=" + this.CoreLogic.AbcSuspendMode +
                ";SwitchingMode=" + coreGuiSeparation.UserProfileSwitchingSwitchingMode);

            try
            {
                // Wenn ABC angeschaltet ist oder automatisches Umschalten Manual eingestellt ist.
                if (this.CoreLogic.AbcSuspendMode ||
                    coreGuiSeparation.UserProfileSwitchingSwitchingMode == SwitchingBehaviourMode.DifferentNetworkOnly)
                {
                    // Each mode disconnects the other connected radio services: LAN mode covers
                    // all four, dial-up covers the other three. For example, Wlan disconnects
                    // mobile, web session and dial-up if they are connected.
                    switch (mode)
                    {
                        case ServiceType.Mobile:
                            this.DisconnectIfManual(tracer, ServiceType.Wlan, this.wlanService);
                            this.DisconnectIfManual(tracer, ServiceType.Wwan, this.webSessionService);
                            this.DisconnectIfManual(tracer, ServiceType.DialUp, this.dialUpService);
                            break;
                        case ServiceType.Wwan:
                            this.DisconnectIfManual(tracer, ServiceType.Wlan, this.wlanService);
                            this.DisconnectIfManual(tracer, ServiceType.Mobile, this.mobileService);
                            this.DisconnectIfManual(tracer, ServiceType.DialUp, this.dialUpService);
                            break;
                        case ServiceType.Wlan:
                            this.DisconnectIfManual(tracer, ServiceType.Mobile, this.mobileService);
                            this.DisconnectIfManual(tracer, ServiceType.Wwan, this.webSessionService);
                            this.DisconnectIfManual(tracer, ServiceType.DialUp, this.dialUpService);
                            break;
                        case ServiceType.Lan:
                            this.DisconnectIfManual(tracer, ServiceType.Mobile, this.mobileService);
                            this.DisconnectIfManual(tracer, ServiceType.Wlan, this.wlanService);
                            this.DisconnectIfManual(tracer, ServiceType.Wwan, this.webSessionService);
                            this.DisconnectIfManual(tracer, ServiceType.DialUp, this.dialUpService);
                            break;
                        case ServiceType.DialUp:
                            this.DisconnectIfManual(tracer, ServiceType.Mobile, this.mobileService);
                            this.DisconnectIfManual(tracer, ServiceType.Wlan, this.wlanService);
                            this.DisconnectIfManual(tracer, ServiceType.Wwan, this.webSessionService);
                            break;
                        default:
                            tracer.WriteErrorLine("Invalid mode!");
                            break;
                    }
                }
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

        private void DisconnectIfManual(Tracer myTracer, ServiceType type, Service service)
        {
            // A service that was never created, or that is not a RadioService, is only traced.
            // Only a Connected service is disconnected, and a failure is traced so the caller
            // moves on to the next service.
            var radioService = service as RadioService;
            if (radioService == null)
            {
                myTracer.WriteTraceLine("Disconnect Service '" + type + "' is null!");
                return;
            }

            try
            {
                myTracer.WriteTraceLine("Disconnect Mode=" + service.ServiceType + ";State=" + radioService.State);
                if (radioService.State == State.Connected)
                {
                    radioService.Disconnect();
                }
            }
            catch (Exception ex)
            {
                myTracer.WriteErrorLine("Disconnect-Error: " + ex.Message);
            }
        }

        internal void configurationChangesHandler_AbcFeatureUpdated()
        {
            // Menüs im GUI neu initialisieren
            this.GuiInteractor.InitAdapterFromProfileData();

            // After the menus are rebuilt from profile data, the core is told that ABC mode and
            // locking changed, and then the main view and the preferred service are refreshed.
            this.coreGuiSeparation.InvokeAbcModeIsUpdatedInServiceManager();

            this.coreGuiSeparation.InvokeLockingIsUpdatedInServiceManager();

            this.OnUpdateMainView();
        }

        /// <summary>
        /// DO NOT USE also for Connect on Init!
        /// </summary>
        private void IsConnectionAllowedByUserAndPrevention(ServiceType serviceType)
        {
            // Any type other than Mobile selects the web session service. When the chosen service
            // is missing, the method returns without calling AllowConnectAnsweredBy.
            var service = serviceType == ServiceType.Mobile
                ? this.mobileService
                : this.webSessionService;

            if (service == null)
            {
                return;
            }

            var connectionAllowedByUser = true;
            // Both mobile types are checked against the Wcdma limits, using the totals from
            // earlier connections. When the limit is exceeded, the user decides through the usage
            // prompt.
            if (!MisaliaSettings.Profile.UsageData.IsConnectionAllowed(RankModuleType.Wcdma, service.PreviousDataTransfer, service.PreviousDuration))
            {
                var promptUsageExcess = new PromptUsageExcessMessage();
                connectionAllowedByUser = promptUsageExcess.IsConnectAllowed();
                logger.Log(TraceLevel.Info, "*{0}Usage Limit exceeded, connect={1}", "IsConnectionAllowedByUserAndPrevention(): ", connectionAllowedByUser.ToString());
            }

            if (!connectionAllowedByUser)
            {
                // On refusal, LastState takes the current state and CoreLogic receives a negative
                // answer.
                service.LastState = service.State;
                this.CoreLogic.AllowConnectAnsweredBy(false);
                return;
            }

            var currentProfile = ProfilesData.Current;
            if (currentProfile != null)
            {
                // Fix: #7730
                if (currentProfile.RequestAuthentDetails)
                {
                    // When the current profile asks for authentication details, the user has to
                    // confirm interactively. Cancelling also suspends ABC and removes the connect
                    // progress bar before the negative answer is sent.
                    var connect = this.Userdialogs.InteractiveAuthentRequired();
                    if (!connect)
                    {
                        logger.Log(TraceLevel.Info, "{0}Interactive Authentication canceled", "IsConnectionAllowedByUserAndPrevention(): ");
                        this.CoreLogic.AbcSetSuspendMode(true);
                        this.Progressbar.RemoveProgressbar(ProgressbarType.Connect);
                        service.LastState = service.State;
                        this.CoreLogic.AllowConnectAnsweredBy(false);
                        return;
                    }
                }
            }

            logger.Log(TraceLevel.Verbose, "{0}ShowProgressBarConnect()", "IsConnectionAllowedByUserAndPrevention(): ");
            // The connect progress bar shows the service's network name, or the network string
            // from its data when the name is empty. The positive answer is sent right after
            // posting, without waiting for the callback.
            this.SyncContext.Post(callback =>
            {
                // For all Modules Connect()
                // m3.Connect() is running, we need to update the text anyway
                var network = string.IsNullOrEmpty(service.Network) ? service.Data.NetworkString : service.Network;
                this.Progressbar.ShowProgressbar(ProgressbarType.Connect, serviceType, network);
            });
            this.CoreLogic.AllowConnectAnsweredBy(true);
        }

        internal void HandlePinRequiredEvents(EventData sd, State conState)
        {
            // No PIN or PUK prompt is raised while the connection state shows no usable device or
            // a link that is down.
            if (conState == State.Disconnected || conState == State.NoDevice || conState == State.DeviceNotReady || conState == State.DeviceError)
            {
                return;
            }

            // Not Pin or Puk event raised, so nothing to do here
            if ((sd.EventState & PinPukRequired) == EventType.None)
            {
                return;
            }

            using (var tracer = new Tracer(sd.EventState))
            {
                try
                {
                    // handle Pin 
                    this.FireRequestPolling(false);

                    // Polling is paused while a prompt is open and resumed in finally, even after
                    // a failure. PUK takes precedence: with Pin | Puk set, the PUK dialog opens
                    // and the Pin bit is cleared, so no PIN dialog follows.
                    var currentEvent = sd.EventState;
                    if ((currentEvent & EventType.Puk) != EventType.None)
                    {
                        this.SetPinEventReminder(EventType.Puk);
                        this.RequirePuk();
                        currentEvent &= ~EventType.Puk;        // remove from list
                        currentEvent &= ~EventType.Pin;        // remove from list
                    }

                    if ((currentEvent & EventType.Pin) != EventType.None)
                    {
                        this.SetPinEventReminder(EventType.Pin);
                        this.RequirePin();
                        currentEvent &= ~EventType.Pin;        // remove from list
                    }
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex);
                    logger.Log(TraceLevel.Verbose, "********** ServiceManager" + Environment.NewLine + DumpClassObject.DisplayObject(instance));
                }
                finally
                {
                    this.FireRequestPolling(true);
                }
            }
        }

        private void RequirePuk()
        {
            this.pinPukLogic.EnterPuk();
        }

        private void RequirePin()
        {
            // The PIN prompt also shows the tray icon and activates the application so the user
            // sees it.
            this.pinPukLogic.EnterPin();
            this.guiAdapter.NotificationIcon.Visible = true;
            this.guiAdapter.ActivateOnce();
        }

        private void SetDevicePreferredService(RankModuleType rankModuleType)
        {
            try
            {
                // The cast accepts only mobile-type services. A bearer mapped to LAN, WLAN or
                // dial-up throws here and the catch clears the override; a bearer that is unmapped
                // or not yet created gives null.
                this.devicePreferredService = (MobileConService)this[rankModuleType];
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, "SetDevicePreferredService {0}", ex);
                this.devicePreferredService = null;
            }
        }

        private void SetPinEventReminder(EventType et)
        {
            // Both mobile-type services receive the event type, so either one can report it.
            if (this.mobileService != null)
            {
                this.mobileService.LastEventType = et;
            }
            if (this.webSessionService != null)
            {
                this.webSessionService.LastEventType = et;
            }
            // needed to update the preferred service, which normally only changes because it rank increases, so changes must be reflected
            this.OnUpdateMainView();
        }

        // Additional Handling in case of Exceptions in all Events
        internal bool HandleM3ExceptionEvent(EventData eventData)
        {
            // Returns whether any error dialog asked for a report; HandleEventData reads this as
            // an aborted connect. Null or empty error lists, and failures inside this method, give
            // false.
            bool isConnectAborted = false;
            using (Tracer tracer = new Tracer(eventData))
            {
                try
                {
                    // reset flag if preferred service is not connecting anymore
                    if (this.PreferredIsMobileService)
                    {
                        ((RadioService)this.preferredService).ConnectCallPending = false;
                    }

                    // general: remove any progress
                    this.Progressbar.RemoveProgressbar(ServiceType.Mobile);
                    // All mobile-related progress bars are removed before any message is shown,
                    // whatever the errors are.
                    this.Progressbar.RemoveProgressbar(ServiceType.Wwan);
                    this.Progressbar.RemoveProgressbar(ProgressbarType.Disconnect);
                    this.Progressbar.RemoveProgressbar(ProgressbarType.Reconnect);
                    this.Progressbar.RemoveProgressbar(ProgressbarType.OptionalLowDiskSpace);

                    var exceptions = eventData.Errors;
                    if (exceptions == null)
                    {
                        tracer.WriteErrorLine("exceptions = null");
                    }
                    else if (exceptions.Count == 0)
                    {
                        tracer.WriteErrorLine("exceptions = empty");
                    }
                    else
                    {
                        isConnectAborted = this.DisplayErrorMessages(exceptions);
                    }
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex);
                }
            }

            return isConnectAborted;
        }

        private bool IsABCRelevantMessage(MessageID msgId)
        {
            // SignalLost, UnapprovedRoamingNetwork and Authentication are the ids that step ABC
            // down. Every other id returns false.
            switch (msgId)
            {
                case MessageID.SignalLost:
                case MessageID.UnapprovedRoamingNetwork:
                    return true;
                default:
                    return msgId == MessageID.Authentication;
            }
        }

        private bool DisplayErrorMessages(IEnumerable<Exception> exceptions)
        {
            using (var tracer = new Tracer())
            {
                var hasRequestedReport = false;
                // The handler factory receives this manager, the progress bar and the provider, so
                // its handlers can act on services directly.
                var misaliaExceptionHandlerFactory = new MisaliaExceptionHandlerFactory(this.Progressbar, this, this.coreInstanceProvider);

                foreach (var e in exceptions)
                {
                    // Each exception is published before it is handled, including one that a
                    // handler later discards.
                    Customization.Publisher.Publish(L0Hotspot.Error, e.Message, e);
                    var qualaliaException = e as QualaliaException;
                    if (qualaliaException != null)
                    {
                        tracer.WriteTraceLine("QualaliaException {0}", qualaliaException.Id);
                        var exceptionHandler = misaliaExceptionHandlerFactory.CreateHandler(qualaliaException);
                        if (exceptionHandler != null)
                        {
                            var discardMessage = exceptionHandler.Handle(qualaliaException, tracer);
                            // A discarded message skips the ABC step-down and the dialog for that
                            // exception only; the loop goes on with the next one.
                            if (discardMessage)
                            {
                                continue;
                            }
                        }
                    }

                    // Only if not discarded and qualaliaException != null
                    var isABCIssue = qualaliaException != null && this.IsABCRelevantMessage(qualaliaException.Id);
                    // Exceptions that are not QualaliaExceptions never step ABC down, but they are
                    // still shown.
                    if (isABCIssue)
                    {
                        tracer.WriteTraceLine("ABC step down {0}", qualaliaException.Id);
                        this.CoreLogic.AbcSetSuspendMode(true);
                    }

                    // Other dialogs are hidden while the error dialog is open and shown again
                    // afterwards.
                    DialogFormBase.SetInvisible();
                    var hasRequestedReportLocal = DisplayMessages.ReportError(e);
                    DialogFormBase.SetVisible();
                    // Once any dialog reports that a report was requested, the result stays true.
                    // Answers of false, true, false give true.
                    hasRequestedReport = hasRequestedReport ? true : hasRequestedReportLocal;
                }

                return hasRequestedReport;
            }
        }

        internal void HandleM3EventsForMobileConnect(EventData ed)
        {
            using (Tracer tracer = new Tracer(ed.EventState))
            {
                try
                {
                    // A new processor handles each event batch and receives this manager so it can
                    // act on the services.
                    Module3EventProcessor module3EventProcessor = new Module3EventProcessor();
                    module3EventProcessor.ProcessEvents(this, ed, tracer);
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex);
                    logger.Log(TraceLevel.Verbose, "********** ServiceManager" + Environment.NewLine + DumpClassObject.DisplayObject(instance));
                }
            }
        }

        /// <summary>
        /// Initialize a ServiceContainer with the corporate specific modules
        /// </summary>
        private void SetupServicesForOpco()
        {
            using (var tracer = new Tracer())
            {
                try
                {
                    // The order of these checks sets each service's index. With LAN allowed and a
                    // contract, Lan gets 0 and Mobile gets 1, and a WLAN added next gets 2. The
                    // capacity matches the five service types.
                    this.indexOfType = new Dictionary<ServiceType, int>(5);
                    this.rankModuleTypesWithService = RankModuleType.None;
                    if (this.lanManager.IsAllowed)
                    {
                        this.AddService(ServiceType.Lan);
                    }

                    if (OpcoSettings.Profile.HasContract || OpcoSettings.Profile.HasPrepaid)
                    {
                        this.AddService(ServiceType.Mobile);
                    }

                    if (this.coreGuiSeparation.OpcoProfileHasWebSession)
                    {
                        this.AddService(ServiceType.Wwan);
                    }

                    if (this.wlanManager.IsAllowed)
                    {
                        this.AddService(ServiceType.Wlan);
                    }

                    if (this.coreGuiSeparation.OpcoProfileFeaturesDialUp)
                    {
                        this.AddService(ServiceType.DialUp);
                    }

                    // When the profile allows nothing, a mobile service is added anyway so the
                    // list is not left empty.
                    if (this.services.Count == 0)
                    {
                        logger.Log(TraceLevel.Error, "No Service configured! Added a mobile!");
                        this.AddService(ServiceType.Mobile);
                    }

                    // The interactor receives this manager before its menus are built from profile
                    // data.
                    this.GuiInteractor.ServiceManager = this;
                    this.GuiInteractor.InitAdapterFromProfileData();

                    this.coreGuiSeparation.InvokeAbcModeIsUpdatedInServiceManager();
                    this.coreGuiSeparation.InvokeLockingIsUpdatedInServiceManager();

                    // Resetting the index makes the following OnUpdateMainView choose the
                    // preferred service from scratch.
                    this.preferredServiceIndex = -1; // Not valid
                    this.OnUpdateMainView();

                    tracer.WriteTraceLine("Modules.Count=" + this.services.Count + "; GUI=" + this.coreGuiSeparation.UserProfileGuiToString());

                    // Connect approval requests are handled only from this point on, once the
                    // services exist.
                    this.CoreLogic.AskForAllowConnect += this.IsConnectionAllowedByUserAndPrevention;
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex);
                }
            }
        }

        private void AddService(ServiceType mode)
        {
            try
            {
                // A repeated type is ignored, so the fallback mobile service cannot duplicate one
                // added earlier.
                if (this.indexOfType.ContainsKey(mode))
                {
                    return;
                }

                logger.Log(TraceLevel.Info, "AddService " + mode);
                // The index is the list count before the add, which is the position the new
                // service takes.
                this.indexOfType.Add(mode, this.services.Count);
                switch (mode)
                {
                    case ServiceType.Mobile:
                        var mobileService = new MobileConService(this, this.coreGuiSeparation, this.MobileCore);
                        this.services.Add(mobileService);
                        this.mobileService = mobileService;
                        this.rankModuleTypesWithService |= RankModuleType.Wcdma;
                        // Mobile, WLAN and web session services forward their state changes and
                        // raise one straight away, so listeners see the new service. LAN and
                        // dial-up do not subscribe here; they refresh through OnUpdateService
                        // instead, as WLAN also does.
                        mobileService.StateChanged += () =>
                        {
                            this.OnServiceStateChanged(mobileService);
                        };
                        this.OnServiceStateChanged(mobileService);
                        break;

                    case ServiceType.Wlan:
                        var wlanService = new WlanService(this, this.coreGuiSeparation, this.coreInstanceProvider, this.wlanLogic);
                        this.services.Add(wlanService);
                        this.wlanService = wlanService;
                        // One WLAN service serves both the Wifi and the Hotspot rank entries.
                        this.rankModuleTypesWithService |= RankModuleType.Wifi | RankModuleType.Hotspot;
                        wlanService.StateChanged += () =>
                        {
                            this.OnServiceStateChanged(wlanService);
                        };
                        this.OnUpdateService += wlanService.UpdateService;
                        this.OnServiceStateChanged(wlanService);
                        break;

                    case ServiceType.Wwan:
                        var webSession = new WebSessionsService(this, this.coreGuiSeparation, this.MobileCore);
                        this.services.Add(webSession);
                        this.webSessionService = webSession;
                        this.rankModuleTypesWithService |= RankModuleType.WebSession;
                        webSession.StateChanged += () =>
                        {
                            this.OnServiceStateChanged(webSession);
                        };
                        this.OnServiceStateChanged(webSession);
                        break;

                    case ServiceType.Lan:
                        var lanService = new LanService(this, this.coreGuiSeparation);
                        this.OnUpdateService += lanService.UpdateService;
                        this.services.Add(lanService);
                        this.lanService = lanService;
                        this.rankModuleTypesWithService |= RankModuleType.Lan;
                        break;

                    case ServiceType.DialUp:
                        var dialUpService = new DialUpService(this, this.coreGuiSeparation, this.dialUpRasApi, this.MobileCore);
                        this.OnUpdateService += dialUpService.UpdateService;
                        this.services.Add(dialUpService);
                        this.dialUpService = dialUpService;
                        this.rankModuleTypesWithService |= RankModuleType.DialUp;
                        break;
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// When the connection UI sets this, GetalvoZoServiceToUpdate returns it instead of
        /// choosing from the rank modules.
        /// </summary>
        private MobileConService devicePreferredService;

        internal Service GetPreferredMobileService()
        {
            try
            {
                Service ps = null;
                // When only one mobile-type service exists, it is returned as is, even if its
                // network is restricted.
                if (this.mobileService == null && this.webSessionService == null)
                {
                    logger.Log(TraceLevel.Warning, "GetPreferredMobileService: *null*");
                    return ps;
                }

                if (this.webSessionService == null)
                {
                    return this.mobileService;
                }
                if (this.mobileService == null)
                {
                    return this.webSessionService;
                }

                var preferredSet = false;
                // When both exist, the ranked modules for the current roaming state decide: the
                // first connected service wins at once, otherwise the first unrestricted one in
                // rank order. For example, Wcdma ranked first but restricted and WebSession second
                // and disconnected gives the web session; both restricted and neither connected
                // gives null.
                foreach (var serviceModule in MisaliaSettings.ServiceModules(roaming))
                {
                    if (serviceModule.ModuleType == RankModuleType.Wcdma)
                    {
                        if (this.mobileService.State == State.Connected)
                        {
                            ps = this.mobileService;
                            break;
                        }
                        if (!preferredSet && !this.mobileService.IsNetworkRestricted)
                        {
                            ps = this.mobileService;
                            preferredSet = true;
                        }
                    }
                    else if (serviceModule.ModuleType == RankModuleType.WebSession)
                    {
                        if (this.webSessionService.State == State.Connected)
                        {
                            ps = this.webSessionService;
                            break;
                        }
                        if (!preferredSet && !this.webSessionService.IsNetworkRestricted)
                        {
                            ps = this.webSessionService;
                            preferredSet = true;
                        }
                    }
                }

                return ps;
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex, "GetPreferredMobileService");
                return null;
            }
        }

        /// <summary>
        /// Gets the preferred service to use
        /// </summary>
        /// <returns>Preferred service.</returns>
        public IService GetPreferredService()
        {
            // A missing preferred service is only logged, so callers must handle null.
            if (this.preferredService == null)
            {
                logger.Log(TraceLevel.Warning, "GetPreferredService: *null*");
            }

            return this.preferredService;
        }

        public IService GetConnectedService()
        {
            IService connectedService = null;
            try
            {
                // Returns the first connected service in configuration order. With LAN and WLAN
                // both connected, LAN is returned because it was added first.
                foreach (var service in this.services)
                {
                    if (service.State == State.Connected)
                    {
                        connectedService = service;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex, "GetConnectedService");
                connectedService = null;
            }

            return connectedService;
        }

        private void OnServiceStateChanged(IService service)
        {
            if (this.ServiceStateChanged != null)
            {
                this.ServiceStateChanged(service);
            }
        }

        private void FireOnUpdateService()
        {
            if (this.OnUpdateService != null)
            {
                this.OnUpdateService();
            }
        }

        /// <summary>
        /// Updates all services
        /// </summary>
        internal DataToCache UpdateServices()
        {
            DataToCache dtc = null;
            try
            {
                // Non-mobile services refresh first, then mobile data is read. A cache entry is
                // built only when a preferred service exists; if no mobile data came back, its
                // state is NeedResetAdapter. The IMSI type is stored on the connection data read
                // during this poll.
                this.FireOnUpdateService();
                var data = this.UpdateMobileServicesFromM3();
                if (this.preferredService != null)
                {
                    State conState = State.NeedResetAdapter;
                    if (data != null)
                    {
                        conState = data.ConnectionState;
                        data.InternationalRoaming = this.internationalRoaming;
                    }
                    dtc = new DataToCache(this.preferredService.ServiceType, this.preferredService.Data, conState);
                }
                return dtc;
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
                // QualaliaExceptions are only logged; any other failure also dumps this manager's
                // state.
                if (!(ex is QualaliaException))
                {
                    logger.Log(TraceLevel.Verbose, "ServiceManager" + Environment.NewLine + DumpClassObject.DisplayObject(instance));
                }
                return null;
            }
        }

        private ConnectionData UpdateMobileServicesFromM3()
        {
            var eventData = this.MobileManager.ReadEventData();
            // When event handling says to stop, no connection data is read during this poll and
            // null is returned.
            var doUpdate = this.HandleEventData(eventData);
            if (!doUpdate)
            {
                return null;
            }

            var connectionData = this.MobileManager.ReadMobileConnectionData();

            if (connectionData == null)
            {
                logger.Log(TraceLevel.Error, "UpdateServicesFromMIII: connectionData == null");
                return null;
            }

            // After hibernation, service updates and PIN handling are skipped until the mobile
            // state reads Disconnected or NoDevice. The poll that sees one of those states clears
            // the flag and carries on with the update.
            if (this.SuspendAfterHibernate)
            {
                if (connectionData.ConnectionState == State.Disconnected ||
                    connectionData.ConnectionState == State.NoDevice)
                {
                    this.SuspendAfterHibernate = false;
                    logger.Log(TraceLevel.Info, "UpdateServices: SuspendAfterHibernate switched off; state:{0}", connectionData.ConnectionState);
                }
                else
                {
                    logger.Log(TraceLevel.Info, "UpdateServices: SuspendAfterHibernate state:{0}", connectionData.ConnectionState);
                    return connectionData;
                }
            }

            // PIN handling uses the state just read, and it is skipped for states that mean there
            // is no usable device.
            this.UpdateMobileServices(connectionData);
            this.HandlePinRequiredEvents(eventData, connectionData.ConnectionState);
            return connectionData;
        }

        private bool HandleEventData(EventData eventData)
        {
            var isUp = true;
            var et = eventData.EventState;
            // Returns false only when the event carries an error, the error handling returned
            // true, and a PIN or PUK bit is also set. So Error | Pin with a requested report stops
            // this poll, while Error alone does not.
            if ((et & EventType.Error) != EventType.None)
            {
                logger.Log(TraceLevel.Info, " ========> " + et);
                var connectAborted = this.HandleM3ExceptionEvent(eventData);
                if (connectAborted)
                {
                    if ((et & PinPukRequired) != EventType.None)
                    {
                        isUp = false;
                    }
                }
            }

            // M3 events
            if (et != EventType.None)
            {
                // Every non-empty event state, including error states, also goes to the event
                // processor.
                this.HandleM3EventsForMobileConnect(eventData);
            }

            return isUp;
        }

        private void UpdateMobileServices(ConnectionData connectionData)
        {
            // Roaming is set first because GetalvoZoServiceToUpdate ranks the modules by it.
            this.Roaming = connectionData.Roaming;

            var mobileService = this.GetalvoZoServiceToUpdate();
            if (mobileService == null)
            {
                return;
            }

            // Only one mobile-type service is updated from the shared connection data.
            mobileService.UpdateWithCheckTwinService(connectionData);
        }

        /// <summary>
        /// Returns the mobile service to update - dependent on manual setting
        /// </summary>
        /// <returns>Mobile service or lets config</returns>
        private MobileConService GetalvoZoServiceToUpdate()
        {
            // An override from the connection UI wins. Otherwise the first enabled WebSession or
            // Wcdma entry with a configured service decides; with WebSession ranked before Wcdma,
            // the web session is returned even when the mobile service exists.
            if (this.devicePreferredService != null)
            {
                return this.devicePreferredService;
            }

            var serviceModules = new List<IL0RankModule>();
            coreGuiSeparation.GetRankModules(this.Roaming, serviceModules);

            foreach (var service in serviceModules)
            {
                if (service.Enabled)
                {
                    if (service.ModuleType == RankModuleType.WebSession && this.webSessionService != null)
                    {
                        return this.webSessionService;
                    }

                    if (service.ModuleType == RankModuleType.Wcdma && this.mobileService != null)
                    {
                        return this.mobileService;
                    }
                }
            }

            return null;
        }

        internal void SetPreferredAndFocusedServices()
        {
            try
            {
                logger.Log(TraceLevel.Verbose, "GPI SetPreferredAndFocusedServices;Caller=" + StackHandler.GetCaller());
                // -1 means no enabled, usable service: the preferred service is cleared and the UI
                // shows that no service is available.
                var foundPreferred = this.GetPreferredIndex();
                if (foundPreferred == -1)
                {
                    // Nothing Enabled
                    logger.Log(TraceLevel.Info, "GPI No Service enabled?");
                    this.SetPreferredServiceFromIndex(foundPreferred);
                    this.SetViewAvailableMobileToolEnabled();
                    this.UpdateNotificationMenu(State.Connectable);
                    this.SetUiNoServiceAvailable();
                    return;
                }

                // While the current preferred RadioService has a pending connect call, the
                // preferred index is not switched. Notifications are refreshed either way.
                var isNewPreferredIndex = this.preferredServiceIndex != foundPreferred;
                RadioService rs = null;
                if (this.preferredServiceIndex != -1)
                {
                    rs = this.services[this.preferredServiceIndex] as RadioService;
                }

                if (isNewPreferredIndex)
                {
                    // don't switch ServiceType when still trying to connect - #8946
                    if (rs == null || !rs.ConnectCallPending)
                    {
                        // switch ServiceType createPreferredService
                        this.SetPreferredServiceFromIndex(foundPreferred);
                    }
                }

                this.UpdateNotification();
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex, "GPI SetPreferredAndFocusedServices");
            }
        }

        private int GetPreferredIndex()
        {
            // foundFirst is the first usable service in rank order and is used when none is in a
            // suitable state; foundPreferred is the index that gets chosen.
            int foundPreferred = -1;
            int foundFirst = -1;
            try
            {
                // build a list of services seen from the service modulesof the GUI
                var serviceList  = new List<IL0RankModule>();
                this.coreGuiSeparation.GetRankModules(this.Roaming, serviceList);

                for (var moduleRank = 0; moduleRank < serviceList.Count; moduleRank++)
                {
                    logger.Log(TraceLevel.Verbose, serviceList[moduleRank]);
                    // An entry is skipped when it is disabled, has no configured service, or is
                    // LAN without a connection. It is also skipped when it is a Hotspot entry
                    // while WLAN is not preferred, a Wifi entry while WLAN is preferred, or a
                    // restricted mobile type.
                    if (serviceList[moduleRank].Enabled)
                    {
                        // Services added during AddService
                        var service = (Service)this[serviceList[moduleRank].ModuleType];
                        if (service == null)
                        {
                            logger.Log(TraceLevel.Verbose, "GPI No Service:{0}", serviceList[moduleRank].ModuleType);
                            continue;
                        }
                        logger.Log(TraceLevel.Verbose, "GPI Service:{0}, State:{1}", service.BearerType, service.State);

                        if (service.ServiceType == ServiceType.Lan && service.State != State.Connected)
                        {
                            logger.Log(TraceLevel.Verbose, "GPI Lan but not connected");
                            continue;
                        }

                        if (service.ServiceType == ServiceType.Wlan &&
                            serviceList[moduleRank].ModuleType == RankModuleType.Hotspot &&
                            !((WlanService)service).Preferred)
                        {
                            logger.Log(TraceLevel.Verbose, "GPI Wlan but not preferred");
                            continue;
                        }

                        if (service.ServiceType == ServiceType.Wlan &&
                            serviceList[moduleRank].ModuleType == RankModuleType.Wifi &&
                            ((WlanService)service).Preferred)
                        {
                            logger.Log(TraceLevel.Verbose, "GPI Wlan but preferred");
                            continue;
                        }

                        if (service.ServiceType == ServiceType.Wwan || service.ServiceType == ServiceType.Mobile)
                        {
                            if (((MobileConService)service).IsNetworkRestricted)
                            {
                                logger.Log(TraceLevel.Verbose, "GPI WWan but IsNetworkRestricted");
                                continue;
                            }
                        }

                        var actMode = service.ServiceType;
                        if (foundPreferred == -1)
                        {
                            if (foundFirst == -1)
                            {
                                logger.Log(TraceLevel.Verbose, "GPI First found {0}", actMode);
                                foundFirst = this.IndexOf(actMode);
                            }

                            // Until a candidate is found, only Connectable, Connected, Dialing and
                            // DeviceRemove services qualify. A Connected, Dialing or DeviceRemove
                            // service ends the search; a Connectable one is kept, but the loop
                            // goes on in case a later entry is in one of the other three states.
                            if (service.State != State.Connectable &&
                                service.State != State.Connected && 
                                service.State != State.Dialing && 
                                service.State != State.DeviceRemove)
                            {
                                continue;
                            }

                            logger.Log(TraceLevel.Verbose, "GPI First preferred {0}", actMode);
                            foundPreferred = this.IndexOf(actMode);
                            if (service.State == State.Connectable)
                            {
                                continue;
                            }

                            break;
                        }

                        // After a Connectable pick, a later Connected, Dialing or DeviceRemove
                        // service replaces it. With Wcdma Connectable ranked first and Wifi
                        // Connected second, the WLAN index is returned.
                        if (service.State == State.Connected || 
                            service.State == State.Dialing ||
                            service.State == State.DeviceRemove)
                        {
                            logger.Log(TraceLevel.Verbose, "GPI Preferred {0}", actMode);
                            foundPreferred = this.IndexOf(actMode);
                            break;
                        }
                    }
                }

                // When no service is in a qualifying state, the first usable one is taken, so all
                // disconnected gives the top-ranked usable service. With no usable service at all,
                // the result stays -1.
                if (foundPreferred == -1)
                {
                    logger.Log(TraceLevel.Verbose, "GPI taking First found");
                    foundPreferred = foundFirst;
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }

            logger.Log(TraceLevel.Verbose, "GPI Found preferred status index:{0}", foundPreferred.ToString());
            return foundPreferred;
        }

        private int IndexOf(ServiceType mode)
        {
            try
            {
                var pos = -1;
                // TryGetValue writes 0 to pos when the type is missing, so a miss returns 0, not
                // -1. The callers here pass types of services that exist.
                this.indexOfType.TryGetValue(mode, out pos);
                return pos;
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
                return -1;
            }
        }

        /// <summary>
        /// Set the preferred status.
        /// </summary>
        /// <param name="toIndex">Index to be set.</param>
        private void SetPreferredServiceFromIndex(int toIndex)
        {
            // Setting the same index again does nothing, so the status adapter and the account are
            // updated only on a real change.
            if (this.preferredServiceIndex == toIndex)
            {
                logger.Log(TraceLevel.Verbose, "GPI as old");
                return;
            }

            this.preferredServiceIndex = toIndex;

            if (this.preferredServiceIndex == -1)
            {
                this.preferredService = null; // no state
                logger.Log(TraceLevel.Verbose, "GPI no Preferred");
                return;
            }

            try
            {
                // The mobile-type service chosen for the current state receives the view-available
                // callback and supplies the profile's current account.
                this.preferredService = this.services[this.preferredServiceIndex] as Service;

                // To get rid of #7380: Wrong Message gets shown (Try connect 5.0)
                logger.Log(TraceLevel.Verbose, "GPI Preferred Service changed to: " + this.preferredService.ServiceType);

                var mobileService = this.GetPreferredMobileService();
                if (mobileService != null)
                {
                    this.SetDoViewAvailableMethod(mobileService.ServiceType);

                    // #11485
                    MisaliaSettings.Profile.Gui.CurrentAccount = ((MobileConService)mobileService).Account;
                }

                this.statusAdapter.SetSelectedService(this.preferredService.ServiceType);
            }
            catch (Exception ex)
            {
                // On failure, preferredService is cleared.
                logger.Log(TraceLevel.Verbose, "GPI Unable to set preferred service to {0}", toIndex.ToString());
                logger.Log(TraceLevel.Verbose, ex);
                this.preferredService = null; // no state
            }
        }

        private void SetUiNoServiceAvailable()
        {
            if (this.userdialogs != null)
            {
                this.userdialogs.SystrayNotification.SetUiNoServiceAvailable();
            }
        }

        /// <summary>
        /// Set the context menu according to service status.
        /// </summary>
        /// <param name="state">The new state of the preferred service.</param>
        public void UpdateNotificationMenu(State state)
        {
            if (this.userdialogs != null)
            {
                this.userdialogs.SystrayNotification.UpdateNotificationMenu(state);
            }
        }

        internal void UpdateNotification()
        {
            if (this.userdialogs != null)
            {
                this.userdialogs.SystrayNotification.UpdateNotification();
            }
        }

        internal void CheckForOpcofileChanged()
        {
            if (this.userdialogs != null)
            {
                this.userdialogs.CheckForOpcofileChanged();
            }
        }

        private void SetDoViewAvailableMethod(ServiceType mode)
        {
            // Only one mobile-type service holds the callback: the given type gets it and its
            // counterpart loses it. Mobile pairs with Wwan and any other type pairs with Mobile,
            // so Wwan gets the callback and Mobile's is cleared.
            var service = this[mode] as MobileConService;
            if (service != null)
            {
                service.DoSetViewAvailableMenu = this.SetViewAvailableMobileToolEnabled;
            }

            mode = (mode == ServiceType.Mobile) ? ServiceType.Wwan : ServiceType.Mobile;
            service = this[mode] as MobileConService;
            if (service != null)
            {
                service.DoSetViewAvailableMenu = null;
            }
        }

        private void SetViewAvailableMobileToolEnabled()
        {
            if (this.OnSetViewAvailableMobileToolEnabled != null)
            {
                this.OnSetViewAvailableMobileToolEnabled();
            }
        }

        /// <summary>
        /// Forwards the hit on the 'connect' button in systray menu.
        /// </summary>
        /// <returns>The State after connecting.</returns>
        public State ConnectFromSystray()
        {
            using (var myTracer = new Tracer())
            {
                try
                {
                    // NeedResetAdapter is the result both when there is no preferred service and
                    // when a failure occurs.
                    if (this.preferredService == null)
                    {
                        return State.NeedResetAdapter;
                    }

                    var actualState = this.preferredService.State;
                    // LAN is never connected from the systray, and under the default operator only
                    // WLAN is.
                    if (this.preferredService.ServiceType == ServiceType.Lan || (this.preferredService.ServiceType != ServiceType.Wlan && EnvironmentData.GetInstance().Opco.IsDefaultOPCO()))
                    {
                        myTracer.WriteTraceLine("No connect if DefaultOpco or LAN");
                        return actualState;
                    }

                    if (!(this.preferredService is RadioService))
                    {
                        myTracer.WriteTraceLine("No connect because no RadioService");
                        return actualState;
                    }

                    var connectionService = (RadioService)this.preferredService;
                    // Connectable starts a manual connect; Connected drops the VPN first and then
                    // the link. Other states change nothing, and the state read after these calls
                    // is returned.
                    if (actualState == State.Connectable)
                    {
                        connectionService.DoManualConnect();
                    }
                    if (actualState == State.Connected)
                    {
                        this.VpnHandler.DisconnectVpn();
                        connectionService.Disconnect();
                    }

                    return connectionService.State;
                }
                catch (Exception ex)
                {
                    myTracer.WriteErrorLine("ConnectFromSystray {0}", ex);
                    return State.NeedResetAdapter;
                }
            }
        }

        internal void NewDeviceAvailable()
        {
            using (new Tracer())
            {
                try
                {
                    // Device dependencies are refreshed only when DeviceLogic is not already
                    // working on a device.
                    var isWorking = this.DeviceLogic.IsWorkingOnDevice;
                    logger.Log(TraceLevel.Verbose, "IsWorkingOnDevice" + isWorking.ToString());
                    if (!isWorking)
                    {
                        this.UpdateDeviceDependencies();
                    }
                }
                catch (Exception ex)
                {
                    logger.Log(TraceLevel.Error, ex, "NewDeviceAvailable");
                }
            }
        }

        public void RefreshUsageDataForScreen()
        {
            try
            {
                // Nothing is refreshed when neither mobile-type service is available.
                var prefService = this.GetPreferredMobileService();
                if (prefService == null)
                {
                    return;
                }

                // for all services
                foreach (var service in this.services)
                {
                    var radioService = service as RadioService;
                    // Dial-up and non-radio services have no usage display. The web session is
                    // also skipped when the preferred mobile type is Mobile.
                    if (radioService == null || service.ServiceType == ServiceType.DialUp)
                    {
                        continue;
                    }

                    if (prefService.ServiceType == ServiceType.Mobile && radioService.ServiceType == ServiceType.Wwan)
                    {
                        continue;
                    }

                    long percent = 0;
                    // A service that is not connected shows the usage of its previous connection
                    // and is not checked against limits.
                    if (radioService.State != State.Connected)
                    {
                        if (radioService.IsVolumeBased)
                        {
                            percent = Utilities.ByteConversion(radioService.PreviousDataTransfer);
                        }
                        else
                        {
                            percent = Utilities.ConnectionTimeInMinutes(radioService.PreviousDuration);
                        }

                        this.GuiInteractor.RefreshUsageCycle(radioService.ServiceType, percent, false);
                        continue;
                    }

                    // A connected service counts current plus collected usage. Volume-based
                    // services zero the duration and time-based ones zero the data, so the limit
                    // check sees only the measure each is billed by.
                    var totalDataTransfer = radioService.CurrentDataTransfer + radioService.CollectedDataTransfer;
                    var totalDuration = radioService.CurrentDuration + radioService.CollectedDuration;

                    UsageException usageEx = null;
                    if (radioService.IsVolumeBased)
                    {
                        totalDuration = 0;       // no time check in case of volumn based connections
                        percent = Utilities.ByteConversion(totalDataTransfer);
                    }
                    else
                    {
                        totalDataTransfer = 0;       // no data check in case od duration bases connections
                        percent = Utilities.ConnectionTimeInMinutes(totalDuration);
                    }

                    this.GuiInteractor.RefreshUsageCycle(radioService.ServiceType, percent, true);
                    var reachedOrExceeded = MisaliaSettings.Profile.UsageData.CheckUsageLimits(radioService.ServiceType, totalDuration, totalDataTransfer, ref usageEx);
                    // When the limit is reached without a usage exception, the connection is
                    // closed and the user is told. When there is an exception, it is reported and
                    // the connection is left as it is.
                    if (reachedOrExceeded)
                    {
                        if (usageEx == null)
                        {
                            radioService.Disconnect();      // leave this, because Usage Errors are only reported if occur in preferred service #9874
                            DisplayMessages.ShowInformationMessageBtnCancel(MessageID.ConnectionTerminated, true, false);
                            logger.Log(TraceLevel.Verbose, "Usage limit reached: Close connection");
                        }
                        else
                        {
                            DisplayMessages.ReportError(usageEx);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex, "ServiceManager - Refresh Usage");
            }
        }

        /// <summary>
        /// Reset value in all the service instances.
        /// </summary>
        internal void ResetUsageData(ServiceType sType)
        {
            // Only radio services keep usage data; other types are ignored.
            var radioService = this[sType] as RadioService;
            if (radioService != null)
            {
                radioService.ResetUsageData();
            }
        }

        internal void RefreshStates()
        {
            try
            {
                // Polling is paused so this update does not overlap a poll, then resumed. The
                // cache entry returned by UpdateServices is discarded.
                this.FireRequestPolling(false);

                // Request polling is again called in mPolling thread with late results
                this.UpdateServices();
                this.FireRequestPolling(true);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex, "RefreshStates");
            }
        }

        internal void HomeZoneNotification()
        {
            // OK only closes the prompt, and Disconnect drops the preferred connection. Ticking
            // the box turns the notification off and saves the settings straight away.
            this.SyncContext.Post(data =>
            {
                using (var myTracer = new Tracer())
                {
                    try
                    {
                        var mGuiMessage = EnvironmentData.GetInstance().Languages.ReadMessage(MessageID.HotspotName);
                        var prompt = new GalrotroPrompt();
                        prompt.SetHeading(StringsResolverProxy.GetString(mGuiMessage.Caption));
                        prompt.SetMessage(StringsResolverProxy.GetString(mGuiMessage.Text));

                        var ok     = new PromptButton(Strings.ButtonOK) { IsFocusedButton = true, IsAcceptButton = true };
                        var action = new PromptButton(Strings.Disconnect) { ClickHandler = DisconnectPreferredService, IsClosingAction = true, IsCancelButton = true };
                        prompt.AddButtons(ok, action);

                        var checkBox = new PromptCheckBox(Strings.StringDontShowMe, dontShowAgain => 
                        { 
                            MisaliaSettings.Profile.Notification.ShowHomeZoneNotification = !dontShowAgain;
                            MisaliaSettings.Save();
                        });
                        prompt.AddCheckBox(checkBox);
                        prompt.Show();
                    }
                    catch (Exception ex)
                    {
                        myTracer.WriteErrorLine(ex);
                    }
                }
            });
        }

        internal void DisconnectPreferredService()
        {
            // The type check runs now, while the disconnect itself runs in the posted callback.
            if (!(this.preferredService is RadioService))
            {
                return;
            }

            this.SyncContext.Post(data =>
            {
                ((RadioService)this.preferredService).Disconnect();
            });
        }

        internal void ConnectPreferredService()
        {
            // The type check runs now, while the connect itself runs in the posted callback.
            if (!(this.preferredService is RadioService))
            {
                return;
            }

            this.SyncContext.Post(data =>
            {
                ((RadioService)this.preferredService).Do_Connect();
            });
        }

        internal void SetNotification()
        {
            try
            {
                logger.Log(TraceLevel.Verbose, "SetNotification");
                // The main form is activated only when it is already visible; the notification is
                // updated either way.
                if (this.guiAdapter.MainForm.Visible)
                {
                    this.guiAdapter.ActivateOnce();
                }

                this.UpdateNotification();
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        internal void DisconnectWlanOnShutDown()
        {
            // Only a connected WLAN link is dropped.
            if (this.wlanService != null)
            {
                if (this.wlanService.State == State.Connected)
                    this.wlanService.Disconnect();
            }
        }

        private void UpdateDeviceDependencies(IService service)
        {
            // The service argument is ignored; every call refreshes all device dependencies.
            this.DeviceLogic.UpdateDeviceDependencies();
        }
    }
}
