/*
 * Builds the core-layer service objects and hands them out, wiring each one to the lower-layer
 * services it needs. Lower-layer interfaces come from BaseFactory and DeviceAccessFactory through
 * small private getters. Most core objects are created lazily on first request, kept in a static
 * field with its own lock object, and returned unchanged after that. Getters call each other to
 * resolve dependencies, so one request can build a whole chain: the first UltraCardModel request
 * also builds MobileCore, GuiVisibles, RemotingDataManager and UssdCommandsManager. WlanManager
 * and MainCoreServiceManager are created together by one routine that also connects their events
 * to the LAN, WWAN and WLAN sources.
 */
using System;
using System.Linq;
using System.Linq.Expressions;

using Galrotro.Core.Contracts;
using Galrotro.Core.Internals;
using Galrotro.Core.Interfaces;
using Galrotro.Core.Internals.AtCommandsManager;
using Galrotro.Core.Internals.ConflictHandling;
using Galrotro.Core.Internals.CoreGuiSeparation;
using Galrotro.Core.Internals.GlobalWifi;
using Galrotro.Core.Internals.GpsManager;
using Galrotro.Core.Internals.IpConnection;
using Galrotro.Core.Internals.LanManager;
using Galrotro.Core.Internals.MobileCore;
using Galrotro.Core.Internals.PhonebookManager;
using Galrotro.Core.Internals.Quickstart;
using Galrotro.Core.Internals.RasAccess;
using Galrotro.Core.Internals.RemotingDataManager;
using Galrotro.Core.Internals.ServiceManager;
using Galrotro.Core.Internals.SmsManager;
using Galrotro.Core.Internals.UssdCommandsManager;
using Galrotro.Core.Internals.Vpn;
using Galrotro.Core.Internals.WlanManager;
using Galrotro.Core.Internals.WwanManager;

using Galrotro.BusinessLogic;
using Galrotro.Base.Contracts;
using Galrotro.Base.Factory;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.DeviceAccess.Factory;
using Galrotro.LogEngine;

namespace Galrotro.Core.CoreInstanceProvider
{
    /// <summary>
    /// Static and internal, so every caller in the assembly shares one set of cached objects for
    /// the process lifetime. Nothing in this class sets a cached field back to null, so an object,
    /// once built, is kept. Each cache has its own lock, and a getter often holds its lock while
    /// calling other getters. Locks are therefore taken in nested order, such as ultraCardModelLock
    /// and then mobileCoreLock. New dependencies should follow the existing direction from higher
    /// objects down to MobileCore and the factories.
    /// </summary>
    internal static class CoreDependencyInjector
    {
        #region Public Producers

        /// <summary>
        /// Not cached here: each call fetches the four dependencies again and passes them to
        /// VpnHandler.GetObject. Whether the same VpnHandler comes back each time depends on that
        /// method. Several cached objects below (RemotingDataManager, QualaliaProgramStart,
        /// MainCoreServiceManager) take their VpnHandler from this call.
        /// </summary>
        internal static VpnHandler GetVpnHandler()
        {
            IL0GlobalSettings il0GlobalSettings = GetIL0GlobalSettings();
            IWin32NortelapiDll iWin32NortelapiDll = GetIWin32NortelapiDll();
            IL1DialUpHandler iL1DialUpHandler = GetIL1DialUpHandler();
            IL1MicrosoftVpnHandler iL1MicrosoftVpnHandler = GetIL1MicrosoftVpnHandler();

            // Argument order is global settings, the Nortel API wrapper, dial-up handler, then
            // Microsoft VPN handler. It must match the GetObject parameter list, because two of
            // these are interfaces that could not be told apart by type alone if the signature
            // changed.
            VpnHandler vpnHandler = VpnHandler.GetObject(il0GlobalSettings, iWin32NortelapiDll, iL1DialUpHandler, iL1MicrosoftVpnHandler);

            return vpnHandler;
        }

        #region Fields

        /// <summary>
        /// Holds the single UltraCardModel built by GetUltraCardModel. It stays null until the
        /// first call and is assigned only after the constructor returns.
        /// </summary>
        private static UltraCardModel ultraCardModel = null;
        private static readonly object ultraCardModelLock = new object();
        /// <summary>
        /// Lazily builds the UltraCardModel under its lock. The first call creates MobileCore,
        /// GuiVisibles and UssdCommandsManager through their own getters, and that in turn builds
        /// RemotingDataManager. Later calls only take the lock, see the non-null field and return
        /// it.
        /// </summary>
        internal static UltraCardModel GetUltraCardModel()
        {
            lock (ultraCardModelLock)
            {
                if (ultraCardModel == null)
                {
                    MobileCore mobileCore = GetalvoZoCore();
                    GuiVisibles guiVisibles = GetGuiVisibles();
                    UssdCommandsManager ussdCommandsManager = GetUssdCommandsManager();

                    // The constructor order (USSD manager, mobile core, GUI visibles) differs from
                    // the order in which the values are fetched above. Only the constructor's
                    // parameter order matters. If the constructor throws, the field stays null and
                    // the next call tries again.
                    ultraCardModel = new UltraCardModel(ussdCommandsManager, mobileCore, guiVisibles);
                }
            }

            // Read after the lock is released. This is safe for callers because the field is only
            // ever changed from null to a finished object, and never after that.
            return ultraCardModel;
        }

        /// <summary>
        /// Not cached here; it returns whatever StartAndExitModel.GetInstance gives for the shared
        /// GuiVisibles. The first call may therefore also build GuiVisibles and MobileCore.
        /// </summary>
        internal static StartAndExitModel GetStartAndExitModel()
        {
            GuiVisibles guiVisibles = GetGuiVisibles();

            return StartAndExitModel.GetInstance(guiVisibles);
        }

        /// <summary>
        /// Forwards to IpConnection.GetInstance on every call. GenerateCoreLogic uses the result as
        /// an IIpConnection when it links MainCoreServiceManager.
        /// </summary>
        internal static IpConnection GetIpConnection()
        {
            return IpConnection.GetInstance();
        }

        /// <summary>
        /// Unlike most getters here, this creates a fresh ConfigurationChangesHandler on every
        /// call. Callers do not share state through it.
        /// </summary>
        internal static ConfigurationChangesHandler GetConfigurationChangesHandler()
        {
            return new ConfigurationChangesHandler();
        }

        private static GuiVisibles guiVisibles = null;
        private static readonly object guiVisiblesLock = new object();
        /// <summary>
        /// Lazily creates the shared GuiVisibles from MobileCore via GuiVisibles.GetObject.
        /// UltraCardModel and StartAndExitModel both get their GuiVisibles from here, so they see
        /// the same instance once it exists.
        /// </summary>
        internal static GuiVisibles GetGuiVisibles()
        {
            lock (guiVisiblesLock)
            {
                if (guiVisibles == null)
                {
                    MobileCore mobileCore = GetalvoZoCore();

                    guiVisibles = GuiVisibles.GetObject(mobileCore);
                }
            }

            return guiVisibles;
        }

        private static AtCommandsManager atCommandsManager = null;
        private static readonly object atCommandsManagerLock = new object();
        /// <summary>
        /// Lazily wraps the device-layer AT command interface in one shared AtCommandsManager.
        /// UssdCommandsManager does not use this manager; it fetches its own IL1AtCommands from the
        /// factory.
        /// </summary>
        internal static AtCommandsManager GetAtCommandsManager()
        {
            lock (atCommandsManagerLock)
            {
                if (atCommandsManager == null)
                {
                    IL1AtCommands iL1AtCommands = GetIL1AtCommands();

                    atCommandsManager = new AtCommandsManager(iL1AtCommands);
                }
            }

            return atCommandsManager;
        }

        private static RemotingDataManager remotingDataManager = null;
        private static readonly object remotingDataManagerLock = new object();
        /// <summary>
        /// Private: only UssdCommandsManager and MobileManager receive this object, so both of them
        /// share one RemotingDataManager.
        /// </summary>
        private static RemotingDataManager GetRemotingDataManager()
        {
            lock (remotingDataManagerLock)
            {
                if (remotingDataManager == null)
                {
                    MobileCore mobileCore = GetalvoZoCore();
                    // The VpnHandler is requested on the first build only. Because this runs
                    // inside remotingDataManagerLock, VpnHandler.GetObject and its factory calls
                    // run while that lock is held.
                    VpnHandler vpnHandler = GetVpnHandler();

                    remotingDataManager = new RemotingDataManager(mobileCore, vpnHandler);
                }
            }

            return remotingDataManager;
        }

        private static UssdCommandsManager ussdCommandsManager = null;
        private static readonly object ussdCommandsManagerLock = new object();
        /// <summary>
        /// Lazily builds the shared UssdCommandsManager. The first call builds MobileCore and
        /// RemotingDataManager if they do not exist yet, and ussdCommandsManagerLock is held for
        /// all of it.
        /// </summary>
        internal static UssdCommandsManager GetUssdCommandsManager()
        {
            lock (ussdCommandsManagerLock)
            {
                if (ussdCommandsManager == null)
                {
                    IL1UssdCommands iL1UssdCommands = GetIL1UssdCommands();
                    IL1AtCommands iL1AtCommands = GetIL1AtCommands();
                    MobileCore mobileCore = GetalvoZoCore();
                    RemotingDataManager remotingDataManager = GetRemotingDataManager();

                    // The AT interface is the first argument even though it is fetched second. A
                    // mismatch here would not always be a compile error if the parameter types
                    // were ever made compatible, so check the constructor's parameter order when
                    // editing.
                    ussdCommandsManager = new UssdCommandsManager(iL1AtCommands, iL1UssdCommands, mobileCore, remotingDataManager);
                }
            }

            return ussdCommandsManager;
        }

        /// <summary>
        /// Pass-through with no caching and no dependencies; DialUpUi.GetObject decides which
        /// instance is returned.
        /// </summary>
        internal static DialUpUi GetDialUpUi()
        {
            return DialUpUi.GetObject();
        }

        /// <summary>
        /// Not cached here, but the MobileCoreProfiles it passes in is cached, so repeated calls
        /// hand ConnectionUi.GetObject the same profiles object.
        /// </summary>
        internal static ConnectionUi GetConnectionUi()
        {
            MobileCoreProfiles mobileCoreProfiles = GetalvoZoCoreProfiles();

            return ConnectionUi.GetObject(mobileCoreProfiles);
        }

        /// <summary>
        /// Not cached; each call fetches the shared MobileCore and a VpnHandler from GetVpnHandler
        /// before calling FirstNwSearchTimeout.GetObject.
        /// </summary>
        internal static FirstNwSearchTimeout GetFirstNwSearchTimeout()
        {
            MobileCore mobileCore = GetalvoZoCore();
            VpnHandler vpnHandler = GetVpnHandler();

            return FirstNwSearchTimeout.GetObject(mobileCore, vpnHandler);
        }

        private static ConflictHandling conflictHandling = null;
        private static readonly object conflictHandlingLock = new object();
        /// <summary>
        /// Lazily builds ConflictHandling from five base-layer services, all taken from
        /// BaseFactory. None of its dependencies are core objects from this class, so the first
        /// call takes no other lock of this class.
        /// </summary>
        internal static ConflictHandling GetConflictHandling()
        {
            lock (conflictHandlingLock)
            {
                if (conflictHandling == null)
                {
                    IL0GeneralRegistrySettings il0GeneralRegistrySettings = GetIL0GeneralRegistrySettings();
                    IL0OpcoSettings il0OpcoSettings = GetIL0OpcoSettings();
                    IL0UserSettings il0UserSettings = GetIL0UserSettings();
                    IL0ProcessToServiceCommunicator il0ProcessToServiceCommunicator = GetIL0ProcessToServiceCommunicator();
                    IL0DelegateHandler il0DelegateHandler = GetIL0DelegateHandler();

                    conflictHandling = new ConflictHandling(il0GeneralRegistrySettings, il0OpcoSettings, il0UserSettings, il0ProcessToServiceCommunicator, il0DelegateHandler);
                }
            }

            return conflictHandling;
        }

        private static SimSwapHandler simSwapHandler = null;
        private static readonly object simSwapHandlerLock = new object();
        /// <summary>
        /// Lazily builds and links the shared SimSwapHandler. The object is created with no
        /// arguments and receives its dependencies through LinkToObjects instead of its
        /// constructor.
        /// </summary>
        internal static SimSwapHandler GetSimSwapHandler()
        {
            // Fetched before simSwapHandlerLock is taken, so accountAndMarketSegmentRequesterLock
            // is never held inside that lock. The cost is that this getter runs on every call,
            // even once the handler already exists.
            AccountAndMarketSegmentRequester accountAndMarketSegmentRequester = GetAccountAndMarketSegmentRequester();

            lock (simSwapHandlerLock)
            {
                if (simSwapHandler == null)
                {
                    MobileCore mobileCore = GetalvoZoCore();

                    SimSwapHandler newObject = new SimSwapHandler();
                    // Same call as GetIProductData, made directly on BaseFactory.
                    IProductData iProductData = BaseFactory.GetInstanceOf<IProductData>();
                    // Triggers GenerateCoreLogic if it has not run yet, so the first
                    // SimSwapHandler request can also build WlanManager, MainCoreServiceManager,
                    // LanManager, WwanManager and MobileCore.
                    MainCoreServiceManager mainCoreServiceManager = GetMainCoreServiceManager();
                    newObject.LinkToObjects(mobileCore, accountAndMarketSegmentRequester, iProductData, mainCoreServiceManager);
                    // Assigned only after LinkToObjects returns, so the field never holds an
                    // unlinked handler. If linking throws, it stays null and the next call builds
                    // a new one.
                    simSwapHandler = newObject;
                }
            }

            return simSwapHandler;
        }

        private static AccountAndMarketSegmentRequester accountAndMarketSegmentRequester = null;
        private static readonly object accountAndMarketSegmentRequesterLock = new object();
        /// <summary>
        /// Lazily builds the shared requester from IOpcoData and MobileCore. SimSwapHandler and
        /// QualaliaProgramStart both receive this same instance.
        /// </summary>
        internal static AccountAndMarketSegmentRequester GetAccountAndMarketSegmentRequester()
        {
            lock (accountAndMarketSegmentRequesterLock)
            {
                if (accountAndMarketSegmentRequester == null)
                {
                    IOpcoData opcoData = GetIOpcoData();
                    MobileCore mobileCore = GetalvoZoCore();

                    accountAndMarketSegmentRequester = new AccountAndMarketSegmentRequester(opcoData, mobileCore);
                }
            }

            return accountAndMarketSegmentRequester;
        }

        /// <summary>
        /// Returns the static UssdHandlerInstance property as is; no construction or locking
        /// happens here.
        /// </summary>
        internal static UssdHandler GetUssdHandler()
        {
            return UssdHandler.UssdHandlerInstance;
        }

        /// <summary>
        /// Not cached; passes the delegate handler from BaseFactory to
        /// UiSynchronizationProvider.GetObject on each call.
        /// </summary>
        internal static UiSynchronizationProvider GetUiSynchronizationProvider()
        {
            IL0DelegateHandler il0DelegateHandler = GetIL0DelegateHandler();

            return UiSynchronizationProvider.GetObject(il0DelegateHandler);
        }

        private static PhonebookManager phonebookManager = null;
        private static readonly object phonebookManagerLock = new object();
        /// <summary>
        /// Lazily wraps the device-layer phonebook interface in one shared PhonebookManager. Its
        /// only dependency comes straight from DeviceAccessFactory.
        /// </summary>
        internal static PhonebookManager GetPhonebookManager()
        {
            lock (phonebookManagerLock)
            {
                if (phonebookManager == null)
                {
                    IL1PhonebookHandler handler = GetIL1PhonebookHandler();

                    phonebookManager = new PhonebookManager(handler);
                }
            }

            return phonebookManager;
        }

        private static GpsManager gpsManager = null;
        private static readonly object gpsManagerLock = new object();
        /// <summary>
        /// Lazily wraps the device-layer location interface in one shared GpsManager, following the
        /// same lock, check and create pattern.
        /// </summary>
        internal static GpsManager GetGpsManager()
        {
            lock (gpsManagerLock )
            {
                if(gpsManager == null)
                {
                    IL1LocationHandler il1LocationHandler = GetIL1LocationHandler();

                    gpsManager = new GpsManager(il1LocationHandler);
                }
            }

            return gpsManager;
        }

        private static SmsManager smsManager = null;
        private static readonly object smsManagerLock = new object();
        /// <summary>
        /// Lazily builds the shared SmsManager from the device-layer SMS interface and MobileCore.
        /// </summary>
        internal static SmsManager GetSmsManager()
        {
            lock (smsManagerLock)
            {
                if (smsManager == null )
                {
                    IL1SmsHandler il1SmsHandler = GetIL1SmsHandler();
                    MobileCore mobileCore = GetalvoZoCore();

                    smsManager = new SmsManager(il1SmsHandler, mobileCore);
                }
            }

            return smsManager;
        }

        private static SmsAppStarter smsAppStarter = null;
        private static readonly object smsAppStarterLock = new object();
        /// <summary>
        /// Lazily creates one SmsAppStarter with no dependencies. QualaliaProgramStart receives
        /// this instance.
        /// </summary>
        internal static SmsAppStarter GetSmsAppStarter()
        {
            lock (smsAppStarterLock)
            {
                if (smsAppStarter == null)
                {
                    smsAppStarter = new SmsAppStarter();
                }
            }

            return smsAppStarter;
        }

        private static QualaliaProgramsHandler qualaliaProgramsHandler = null;
        private static readonly object qualaliaProgramsHandlerLock = new object();
        /// <summary>
        /// Uses a check outside the lock as well as inside it. After the first build, callers
        /// return at once without taking qualaliaProgramsHandlerLock; only callers that find null
        /// compete for the lock and check again.
        /// </summary>
        internal static QualaliaProgramsHandler GetQualaliaProgramsHandler()
        {
            if (qualaliaProgramsHandler == null)
            {
                lock (qualaliaProgramsHandlerLock)
                {
                    if (qualaliaProgramsHandler == null)
                    {
                        // The handler object is stored in the field only at the end, after GetObject
                        // and the StartProgram link. Other threads therefore never receive a
                        // half-wired handler, even though the outer check runs without the lock.
                        AccountAndMarketSegmentRequester accountAndMarketSegmentRequester = GetAccountAndMarketSegmentRequester();

                        // MessageDistributor and SmsAppStarter are fetched here only to be passed
                        // on to QualaliaProgramStart; the handler itself receives only the
                        // MainCoreServiceManager.
                        MessageDistributor messageDistributor = GetMessageDistributor();

                        SmsAppStarter smsAppStarter = GetSmsAppStarter();

                        // Only the VoucherData property of CoreGuiSeparation is used below, read
                        // once when QualaliaProgramStart is constructed.
                        CoreGuiSeparation coreGuiSeparation = GetCoreGuiSeparation();

                        MainCoreServiceManager mainCoreServiceManager = GetMainCoreServiceManager();

                        // GetObject receives MainCoreServiceManager, so GenerateCoreLogic must
                        // already have run. The call on the line above ensures this.
                        QualaliaProgramsHandler newObject = QualaliaProgramsHandler.GetObject(mainCoreServiceManager);

                        MobileCore mobileCore = GetalvoZoCore();
                        VpnHandler vpnHandler = GetVpnHandler();

                        QualaliaProgramStart qualaliaProgramStart = new QualaliaProgramStart(mobileCore, vpnHandler, accountAndMarketSegmentRequester, messageDistributor, smsAppStarter, coreGuiSeparation.VoucherData);
                        // QualaliaProgramStart is reachable only through this event subscription.
                        // StartProgram requests from the handler go to it, and no other reference
                        // to it is kept.
                        newObject.StartProgram += new Action<IProgram>(qualaliaProgramStart.StartProgram);
                        qualaliaProgramsHandler = newObject;
                    }
                }
            }

            return qualaliaProgramsHandler;
        }

        private static MobileManager mobileManager = null;
        private static readonly object mobileManagerLock = new object();
        /// <summary>
        /// Lazily builds the shared MobileManager from MobileCore and the shared
        /// RemotingDataManager. That RemotingDataManager is the same object the USSD manager gets.
        /// </summary>
        internal static MobileManager GetalvoZoManager()
        {
            lock (mobileManagerLock)
            {
                if (mobileManager == null)
                {
                    MobileCore mobileCore = GetalvoZoCore();
                    RemotingDataManager remotingDataManager = GetRemotingDataManager();

                    mobileManager = new MobileManager(mobileCore, remotingDataManager);
                }
            }

            return mobileManager;
        }

        private static PinPukHandler pinPukHandler = null;
        private static readonly object pinPukHandlerLock = new object();
        /// <summary>
        /// Lazily builds the shared PinPukHandler. Its quick-start dependencies come from this
        /// class's own caches, so it shares them with anyone else calling those getters.
        /// </summary>
        internal static PinPukHandler GetPinPukHandler()
        {
            lock (pinPukHandlerLock)
            {
                if (pinPukHandler == null)
                {
                    MobileCore mobileCore = GetalvoZoCore();
                    // The local variable's name repeats the interface name; it holds the cached
                    // RunQuickStartSelection, typed as the interface.
                    IRunQuickStartSelection IRunQuickStartSelection = GetRunQuickStartSelection();
                    IQuickStartNotifierInterface iQuickStartNotifierInterface = GetQuickStartNotifierInterface();
                    pinPukHandler = new PinPukHandler(mobileCore, IRunQuickStartSelection, iQuickStartNotifierInterface);
                }
            }

            return pinPukHandler;
        }

        private static MessageDistributor messageDistributor = null;
        private static readonly object messageDistributorLock = new object();
        /// <summary>
        /// Lazily creates one MessageDistributor with no dependencies. QualaliaProgramStart is the
        /// only consumer shown here.
        /// </summary>
        internal static MessageDistributor GetMessageDistributor()
        {
            lock (messageDistributorLock)
            {
                if (messageDistributor == null)
                {
                    messageDistributor = new MessageDistributor();
                }
            }
            return messageDistributor;
        }

        private static GuiPersistence guiPersistence = null;
        private static readonly object guiPersistenceLock = new object();
        /// <summary>
        /// Lazily creates one GuiPersistence with no dependencies. Nothing else in this class uses
        /// it.
        /// </summary>
        internal static GuiPersistence GetGuiPersistence()
        {
            lock (guiPersistenceLock)
            {
                if (guiPersistence == null)
                {
                    guiPersistence = new GuiPersistence();
                }
            }
            return guiPersistence;
        }

        private static MobileCoreProfiles mobileCoreProfiles = null;
        private static readonly object mobileCoreProfilesLock = new object();
        /// <summary>
        /// Private: it is reached only through GetConnectionUi. The profiles are built once from
        /// MobileCore and product data.
        /// </summary>
        private static MobileCoreProfiles GetalvoZoCoreProfiles()
        {
            lock (mobileCoreProfilesLock)
            {
                if (mobileCoreProfiles == null)
                {
                    MobileCore mobileCore = GetalvoZoCore();
                    IProductData productData = GetIProductData();

                    mobileCoreProfiles = new MobileCoreProfiles(mobileCore, productData);
                }
            }

            return mobileCoreProfiles;
        }

        private static RunQuickStartSelection runQuickStartSelection = null;
        private static readonly object runQuickStartSelectionLock = new object();
        /// <summary>
        /// The field is the concrete class, but callers see only IRunQuickStartSelection.
        /// PinPukHandler receives the same instance that this public getter returns.
        /// </summary>
        internal static IRunQuickStartSelection GetRunQuickStartSelection()
        {
            lock (runQuickStartSelectionLock)
            {
                if (runQuickStartSelection == null)
                {
                    runQuickStartSelection = new RunQuickStartSelection();
                }
            }
            return runQuickStartSelection;
        }

        private static QuickStartNotifierInterface quickStartNotifierInterface = null;
        private static readonly object quickStartNotifierInterfaceLock = new object();
        /// <summary>
        /// Private counterpart of the quick-start selection cache, used only when PinPukHandler is
        /// built.
        /// </summary>
        private static IQuickStartNotifierInterface GetQuickStartNotifierInterface()
        {
            lock (quickStartNotifierInterfaceLock)
            {
                if (quickStartNotifierInterface == null)
                {
                    quickStartNotifierInterface = new QuickStartNotifierInterface();
                }
            }

            return quickStartNotifierInterface;
        }

        /// <summary>
        /// Not a separate cache: it returns the SessionManager property of the shared
        /// MainCoreServiceManager. Calling it before anything else therefore runs the whole
        /// GenerateCoreLogic build.
        /// </summary>
        internal static SessionManager GetSessionManager()
        {
            MainCoreServiceManager mainCoreServiceManager = GetMainCoreServiceManager();

            return mainCoreServiceManager.SessionManager;
        }

        private static WebUiSettingsHandler webUiSettingsHandler = null;
        private static readonly object webUiSettingsHandlerLock = new object();
        /// <summary>
        /// Lazily builds the shared WebUiSettingsHandler from the delegate handler and MobileCore;
        /// callers get it through its interface.
        /// </summary>
        internal static IWebUiSettingsHandler GetWebUiSettingsHandler()
        {
            lock (webUiSettingsHandlerLock)
            {
                if (webUiSettingsHandler == null)
                {
                    IL0DelegateHandler il0DelegateHandler = GetIL0DelegateHandler();
                    MobileCore mobileCore = GetalvoZoCore();

                    webUiSettingsHandler = new WebUiSettingsHandler(il0DelegateHandler, mobileCore);
                }
            }

            return webUiSettingsHandler;
        }

        private static LanManager lanManager = null;
        private static readonly object lanManagerLock = new object();
        /// <summary>
        /// Also uses a check both outside and inside the lock. GenerateCoreLogic calls this getter
        /// while holding coreLogicGeneratedLock, and so gets the same LanManager that other callers
        /// receive.
        /// </summary>
        internal static LanManager GetLanManager()
        {
            if (lanManager == null)
            {
                lock (lanManagerLock)
                {
                    if (lanManager == null)
                    {
                        IL0DelegateHandler il0DelegateHandler = GetIL0DelegateHandler();
                        // The local's name says device registry, but the value is the
                        // IL0OpcoSettings service. It is passed as the second argument to
                        // LinkToObjects.
                        IL0OpcoSettings il0DeviceRegistrySettings = GetIL0OpcoSettings();

                        IL1LanDeviceAccess il1LanDeviceAccess = GetIL1LanDeviceAccess();

                        // Created first and linked afterwards. The field is assigned only after
                        // LinkToObjects and the Changed subscription finish, so a thread passing
                        // the unlocked outer check never gets a LanManager whose linking is not
                        // complete.
                        LanManager newObject = new LanManager();
                        newObject.LinkToObjects(il0DelegateHandler, il0DeviceRegistrySettings, il1LanDeviceAccess);
                        // Subscribed exactly once, because this runs only in the single successful
                        // build. Each Changed event from the LAN device layer then reaches this
                        // LanManager's HandleChanges.
                        il1LanDeviceAccess.Changed += newObject.HandleChanges;
                        lanManager = newObject;
                    }
                }
            }

            return lanManager;
        }

        private static WlanManager wlanManager = null;
        /// <summary>
        /// No lock or null check of its own: the field is filled only by GenerateCoreLogic, which
        /// this getter calls first.
        /// </summary>
        internal static WlanManager GetWlanManager()
        {
            GenerateCoreLogic();

            return wlanManager;
        }

        private static MainCoreServiceManager mainCoreServiceManager = null;
        /// <summary>
        /// Same pattern as GetWlanManager. Both fields are assigned in the same guarded block, so
        /// either getter builds both objects on first use.
        /// </summary>
        internal static MainCoreServiceManager GetMainCoreServiceManager()
        {
            GenerateCoreLogic();

            return mainCoreServiceManager;
        }

        private static WwanManager wwanManager = null;
        private static readonly object wwanManagerLock = new object();
        /// <summary>
        /// Lazily builds the shared WwanManager. GenerateCoreLogic later subscribes
        /// MainCoreServiceManager to its connection and roaming events.
        /// </summary>
        internal static WwanManager GetWwanManager()
        {
            lock (wwanManagerLock)
            {
                if (wwanManager == null)
                {
                    IL0DelegateHandler il0DelegateHandler = GetIL0DelegateHandler();
                    MobileCore mobileCore = GetalvoZoCore();

                    wwanManager = new WwanManager(il0DelegateHandler, mobileCore);
                }
            }

            return wwanManager;
        }

        private static NicData nicData = null;
        private static readonly object nicDataLock = new object();
        /// <summary>
        /// Lazily builds the shared NicData from MobileCore, the process-to-service communicator
        /// and the netcfgx wrapper.
        /// </summary>
        internal static NicData GetNicData()
        {
            lock (nicDataLock)
            {
                if (nicData == null)
                {
                    MobileCore mobileCore = GetalvoZoCore();
                    IL0ProcessToServiceCommunicator il0ProcessToServiceCommunicator = GetIL0ProcessToServiceCommunicator();
                    IWin32NetcfgxDll iWin32NetcfgxDll = GetIWin32NetcfgxDll();

                    nicData = new NicData(mobileCore, il0ProcessToServiceCommunicator, iWin32NetcfgxDll);
                }
            }

            return nicData;
        }

        private static DiagnosticsAccessor diagnosticsAccessor = null;
        private static readonly object diagnosticsAccessorLock = new object();
        /// <summary>
        /// Lazily builds one DiagnosticsAccessor from MobileCore; callers see it only through
        /// IDiagnosticsAccessor.
        /// </summary>
        internal static IDiagnosticsAccessor GetDiagnosticsAccessor()
        {
            lock (diagnosticsAccessorLock)
            {
                if (diagnosticsAccessor == null)
                {
                    MobileCore mobileCore = GetalvoZoCore();
                    diagnosticsAccessor = new DiagnosticsAccessor(mobileCore);
                }
            }

            return diagnosticsAccessor;
        }

        private static RasAccess rasAccess = null;
        private static readonly object rasAccessLock = new object();
        /// <summary>
        /// Lazily wraps the dial-up interface in one shared RasAccess. It calls the factory
        /// directly rather than going through GetIL1DialUpHandler, but the result is the same.
        /// </summary>
        internal static RasAccess GetRasAccess()
        {
            lock (rasAccessLock)
            {
                if (rasAccess == null)
                {
                    IL1DialUpHandler iL1DialUpHandler = DeviceAccessFactory.GetInstanceOf<IL1DialUpHandler>();

                    rasAccess = new RasAccess(iL1DialUpHandler);
                }
            }

            return rasAccess;
        }

        private static MobileCore mobileCore = null;
        private static readonly object mobileCoreLock = new object();
        /// <summary>
        /// MobileCore is the object most getters here depend on; nearly every lazy build calls this
        /// first. The first call creates it from seven base and device layer services, and this
        /// runs under mobileCoreLock, which callers often take while holding their own lock.
        /// </summary>
        internal static MobileCore GetalvoZoCore()
        {
            lock (mobileCoreLock)
            {
                if (mobileCore == null)
                {
                    IL0DelegateHandler il0DelegateHandler = GetIL0DelegateHandler();
                    IL0NetworkAdapterConfigHandlerInProcess il0NetworkAdapterConfigHandler = GetIL0NetworkAdapterConfigHandlerInProcess();
                    IL0ProcessToServiceCommunicator il0ProcessToServiceCommunicator = GetIL0ProcessToServiceCommunicator();
                    IL0DeviceLookupTableHandler il0DeviceLookupTableHandler = GetIL0DeviceLookupTableHandler();
                    IEnvironmentData iEnvironmentData = GetIEnvironmentData();
                    IL1MobileDeviceAccess il1MobileDeviceAccess = GetIL1MobileDeviceAccess();
                    IL1MasterDeviceManager il1MasterDeviceManager = GetIL1MasterDeviceManager();

                    // The constructor receives all seven services at once. There is no later
                    // linking step, so MobileCore is complete as soon as the field is set.
                    mobileCore = new MobileCore(il0DelegateHandler, il0NetworkAdapterConfigHandler, il0ProcessToServiceCommunicator, il0DeviceLookupTableHandler, iEnvironmentData, il1MobileDeviceAccess, il1MasterDeviceManager);
                }
            }

            return mobileCore;
        }

        private static CoreGuiSeparation coreGuiSeparation = null;
        private static readonly object coreGuiSeparationLock = new object();
        /// <summary>
        /// Lazily creates one CoreGuiSeparation with no dependencies. The Qualalia build reads its
        /// VoucherData from this instance.
        /// </summary>
        internal static CoreGuiSeparation GetCoreGuiSeparation()
        {
            lock (coreGuiSeparationLock)
            {
                if (coreGuiSeparation == null)
                {
                    coreGuiSeparation = new CoreGuiSeparation();
                }
            }
            return coreGuiSeparation;
        }

        private static GlobalWifi globalWifi = null;
        private static readonly object globalWifiLock = new object();
        /// <summary>
        /// Lazily builds the shared GlobalWifi from the delegate handler and product data. It takes
        /// no other core objects.
        /// </summary>
        internal static GlobalWifi GetGlobalWifi()
        {
            lock (globalWifiLock)
            {
                if (globalWifi == null)
                {
                    IL0DelegateHandler il0DelegateHandler = GetIL0DelegateHandler();
                    IProductData iProductData = GetIProductData();

                    globalWifi = new GlobalWifi(il0DelegateHandler, iProductData);
                }
            }

            return globalWifi;
        }

        /// <summary>
        /// Set to true only as the last step of GenerateCoreLogic. Until then, GetWlanManager and
        /// GetMainCoreServiceManager keep entering the build path.
        /// </summary>
        private static bool coreLogicGenerated = false;
        private static readonly object coreLogicGeneratedLock = new object();
        /// <summary>
        /// Builds WlanManager and MainCoreServiceManager together and connects them. The order is:
        /// resolve every dependency, create both objects, link them, subscribe all events, and only
        /// then set the flag. If any step throws, the flag stays false and a later call runs the
        /// whole block again.
        /// </summary>
        private static void GenerateCoreLogic()
        {
            // The check outside the lock lets callers skip locking once the build has finished;
            // the second check inside stops two threads that both saw false from building twice.
            if (coreLogicGenerated == false)
            {
                lock (coreLogicGeneratedLock)
                {
                    if (coreLogicGenerated == false)
                    {
                        IL0SynchronizedUpdaterProvider il0SynchronizedUpdaterProvider = GetIL0SynchronizedUpdaterProvider();
                        IL0DelegateHandler il0DelegateHandler = GetIL0DelegateHandler();
                        IWin32IphlpapiDll iWin32IphlpapiDll = GetIWin32IphlpapiDll();
                        IWin32WlanapiDll iWin32WlanapiDll = GetIWin32WlanapiDll();
                        IL0ProcessToServiceCommunicator il0ProcessToServiceCommunicator = GetIL0ProcessToServiceCommunicator();
                        IL0OpcoSettings il0OpcoSettings = GetIL0OpcoSettings();
                        IL0UserSettings il0UserSettings = GetIL0UserSettings();
                        IL0PrerequisiteTracking il0PrerequisiteTracking = GetIL0PrerequisiteTracking();
                        IL0GlobalSettings il0GlobalSettings = GetIL0GlobalSettings();
                        IL1WlanDeviceAccess il1WlanDeviceAccess = GetIL1WlanDeviceAccess();
                        MobileCore mobileCore = GetalvoZoCore();
                        // LanManager, WwanManager and MobileCore are resolved through their own
                        // cached getters while this lock is held. MainCoreServiceManager is
                        // therefore linked to the same instances that other callers receive.
                        LanManager lanManager = GetLanManager();
                        WwanManager wwanManager = GetWwanManager();
                        IIpConnection iipConnection = GetIpConnection();
                        VpnHandler vpnHandler = GetVpnHandler();

                        // Both objects are created before either is linked, because
                        // MainCoreServiceManager.LinkToObjects needs the WlanManager instance as
                        // one of its arguments.
                        wlanManager = new WlanManager();
                        mainCoreServiceManager = new MainCoreServiceManager();

                        // WlanManager is linked first so that it is set up before it is passed to
                        // MainCoreServiceManager on the next call.
                        wlanManager.LinkToObjects(il0SynchronizedUpdaterProvider, il0DelegateHandler, il0OpcoSettings, il0UserSettings, iWin32IphlpapiDll, iWin32WlanapiDll, il0PrerequisiteTracking,
                                                  il0ProcessToServiceCommunicator, il1WlanDeviceAccess);

                        mainCoreServiceManager.LinkToObjects(il0DelegateHandler, iWin32IphlpapiDll, il0ProcessToServiceCommunicator, il0GlobalSettings, il1WlanDeviceAccess, wlanManager,
                                                             vpnHandler, lanManager, wwanManager, mobileCore, iipConnection);


                        // The three WLAN sources are connected to WlanManager before
                        // MainCoreServiceManager is subscribed to them. For a standard event,
                        // handlers run in the order they were added, so WlanManager.HandleChanges
                        // runs before HandleNetworkAdaptersChanged on the same device-access
                        // Changed event.
                        il1WlanDeviceAccess.Changed += wlanManager.HandleChanges;
                        il0PrerequisiteTracking.WlanServiceStatusChanged += wlanManager.OnWlanServiceStatusChanged;
                        iWin32WlanapiDll.ConnectingFailed += wlanManager.OnConnectingFailed;

                        // LanManager.Changed gets two MainCoreServiceManager handlers. They are
                        // added in this order, so for a standard event handler 1 runs before
                        // handler 2.
                        lanManager.Changed += mainCoreServiceManager.HandleLanManagerChanged1;
                        lanManager.Changed += mainCoreServiceManager.HandleLanManagerChanged2;

                        il1WlanDeviceAccess.Changed += mainCoreServiceManager.HandleNetworkAdaptersChanged;

                        // Same pairing for WlanManager.Changed. These subscriptions exist only
                        // after this block, so WlanManager change events raised earlier would not
                        // reach MainCoreServiceManager.
                        wlanManager.Changed += mainCoreServiceManager.HandleWlanManagerChanged1;
                        wlanManager.Changed += mainCoreServiceManager.HandleWlanManagerChanged2;

                        // Eight WwanManager events are forwarded to matching
                        // MainCoreServiceManager methods. Each is subscribed once because the
                        // block runs to completion only once.
                        wwanManager.ConnectionAdded += mainCoreServiceManager.WwanConnectionAdded;
                        wwanManager.ConnectionRemoved += mainCoreServiceManager.WwanConnectionRemoved;
                        wwanManager.ConnectionUpdated += mainCoreServiceManager.WwanConnectionUpdated;
                        wwanManager.ActionConnecting += mainCoreServiceManager.WwanActionConnecting1;
                        wwanManager.ActionDisconnecting += mainCoreServiceManager.WwanActionDisconnecting1;
                        wwanManager.ConnectionEstablished += mainCoreServiceManager.WwanConnectionEstablished;
                        wwanManager.ConnectionsChanged += mainCoreServiceManager.WwanConnectionsUpdate;
                        wwanManager.RoamingChanged += mainCoreServiceManager.RoamingUpdate;

                        // Set last so that a thread seeing true from the unlocked check also finds
                        // both fields assigned and all events connected.
                        coreLogicGenerated = true;
                    }
                }
            }
        }

        #endregion

        #region Gets of instances from other layers
        #region L1

        /// <summary>
        /// Obtains an instance of an object implementing
        /// the IL1DialUpHandler interface.
        /// </summary>
        /// <returns>Object implementing the IL1DialUpHandler interface.</returns>
        internal static IL1DialUpHandler GetIL1DialUpHandler()
        {
            // Each lower-layer getter below only forwards to a factory and caches nothing itself.
            // Whether repeated calls return the same instance depends on DeviceAccessFactory or
            // BaseFactory.
            return (DeviceAccessFactory.GetInstanceOf<IL1DialUpHandler>());
        }

        /// <summary>
        /// Called separately by AtCommandsManager and UssdCommandsManager, so each makes its own
        /// factory request.
        /// </summary>
        private static IL1AtCommands GetIL1AtCommands()
        {
            return DeviceAccessFactory.GetInstanceOf<IL1AtCommands>();
        }

        private static IL1UssdCommands GetIL1UssdCommands()
        {
            return DeviceAccessFactory.GetInstanceOf<IL1UssdCommands>();
        }

        /// <summary>
        /// Requested by MobileCore, ConflictHandling, NicData and GenerateCoreLogic, each with its
        /// own factory call.
        /// </summary>
        private static IL0ProcessToServiceCommunicator GetIL0ProcessToServiceCommunicator()
        {
            return BaseFactory.GetInstanceOf<IL0ProcessToServiceCommunicator>();
        }
        
        private static IL0DeviceLookupTableHandler GetIL0DeviceLookupTableHandler()
        {
            return BaseFactory.GetInstanceOf<IL0DeviceLookupTableHandler>();
        }

        private static IL1MasterDeviceManager GetIL1MasterDeviceManager()
        {
            return DeviceAccessFactory.GetInstanceOf<IL1MasterDeviceManager>();
        }

        #endregion

        #region L0

        /// <summary>
        /// The most widely used base-layer service here; most lazy builds start by fetching it.
        /// </summary>
        private static IL0DelegateHandler GetIL0DelegateHandler()
        {
            return BaseFactory.GetInstanceOf<IL0DelegateHandler>();
        }
        
        private static IWin32WlanapiDll GetIWin32WlanapiDll()
        {
            return BaseFactory.GetInstanceOf<IWin32WlanapiDll>();
        }

        private static IL0GeneralRegistrySettings GetIL0GeneralRegistrySettings()
        {
            return BaseFactory.GetInstanceOf<IL0GeneralRegistrySettings>();
        }

        private static IL0OpcoSettings GetIL0OpcoSettings()
        {
            return BaseFactory.GetInstanceOf<IL0OpcoSettings>();
        }

        private static IL0UserSettings GetIL0UserSettings()
        {
            return BaseFactory.GetInstanceOf<IL0UserSettings>();
        }

        private static IL1PhonebookHandler GetIL1PhonebookHandler()
        {
            return DeviceAccessFactory.GetInstanceOf<IL1PhonebookHandler>();
        }

        private static IL1LocationHandler GetIL1LocationHandler()
        {
            return DeviceAccessFactory.GetInstanceOf<IL1LocationHandler>();
        }

        private static IL1SmsHandler GetIL1SmsHandler()
        {
            return DeviceAccessFactory.GetInstanceOf<IL1SmsHandler>();
        }

        private static IL0SynchronizedUpdaterProvider GetIL0SynchronizedUpdaterProvider()
        {
            return BaseFactory.GetInstanceOf<IL0SynchronizedUpdaterProvider>();
        }

        private static IWin32IphlpapiDll GetIWin32IphlpapiDll()
        {
            return BaseFactory.GetInstanceOf<IWin32IphlpapiDll>();
        }

        private static IL1WlanDeviceAccess GetIL1WlanDeviceAccess()
        {
            return DeviceAccessFactory.GetInstanceOf<IL1WlanDeviceAccess>();
        }
        
        private static IL1LanDeviceAccess GetIL1LanDeviceAccess()
        {
            return DeviceAccessFactory.GetInstanceOf<IL1LanDeviceAccess>();
        }

        /// <summary>
        /// SimSwapHandler does not use this helper; it makes the same BaseFactory call inline.
        /// </summary>
        private static IProductData GetIProductData()
        {
            return BaseFactory.GetInstanceOf<IProductData>();
        }

        private static IWin32NetcfgxDll GetIWin32NetcfgxDll()
        {
            return BaseFactory.GetInstanceOf<IWin32NetcfgxDll>();
        }

        private static IL0NetworkAdapterConfigHandlerInProcess GetIL0NetworkAdapterConfigHandlerInProcess()
        {
            return BaseFactory.GetInstanceOf<IL0NetworkAdapterConfigHandlerInProcess>();
        }

        private static IL1MobileDeviceAccess GetIL1MobileDeviceAccess()
        {
            return DeviceAccessFactory.GetInstanceOf<IL1MobileDeviceAccess>();
        }

        private static IL0PrerequisiteTracking GetIL0PrerequisiteTracking()
        {
            return BaseFactory.GetInstanceOf<IL0PrerequisiteTracking>();
        }

        private static IEnvironmentData GetIEnvironmentData()
        {
            return BaseFactory.GetInstanceOf<IEnvironmentData>();
        }

        private static IL0GlobalSettings GetIL0GlobalSettings()
        {
            return BaseFactory.GetInstanceOf<IL0GlobalSettings>();
        }

        private static IOpcoData GetIOpcoData()
        {
            return BaseFactory.GetInstanceOf<IOpcoData>();
        }

        private static IWin32NortelapiDll GetIWin32NortelapiDll()
        {
            return BaseFactory.GetInstanceOf<IWin32NortelapiDll>();
        }

        #endregion

        /// <summary>
        /// Used only by GetVpnHandler; it comes from DeviceAccessFactory like the other
        /// device-layer getters.
        /// </summary>
        private static IL1MicrosoftVpnHandler GetIL1MicrosoftVpnHandler()
        {
            return DeviceAccessFactory.GetInstanceOf<IL1MicrosoftVpnHandler>();
        }

        #endregion
        #endregion
    }
}
