/*
 * Runs the hidden startup in a fixed order. It fetches the product, operator and core objects,
 * starts remoting and signals Startup, and has GuiFactory create the dialogs, presenters and GUI.
 * It then wires the service manager, periodic updater, exit handler and SMS handler to each other.
 * Event subscriptions are made only after all of these exist. The device selection loop and the
 * notifier run before the splash closes.
 */
using Galrotro.Base.Factory;
using Galrotro.Base.Win32;
using Galrotro.BusinessLogic;
using Galrotro.Core.Contracts;
using Galrotro.Core.CoreInstanceProvider;
using Galrotro.Core.Remoting;
using Galrotro.Data;
using Galrotro.Gui.Factory;
using QUALALIA.ApplicationHost.Impl.MessageLoop;

namespace QUALALIA.ApplicationHost.Impl
{
    public partial class Program
    {
        /// <summary>
        /// Builds everything the visible part needs without showing it: product and operator data,
        /// the core, the remoting server, the GUI (through the objects configuration) and the
        /// services behind it; then waits for the device and closes the splash.
        /// </summary>
        private void StartInvisiblePart()
        {
            productData = BaseFactory.GetInstanceOf<Galrotro.Base.Contracts.IProductData>();
            opcoData = BaseFactory.GetInstanceOf<Galrotro.Base.Contracts.IOpcoData>();
            mobileCore = cip.GetInstanceOf<IL2MobileCore>();
            uiSynchProvider = cip.GetInstanceOf<IUiSynchronizationProvider>();

            var remoting = QualaliaRemoting.GetQualaliaRemoting();
            remoting.Initialize();
            InitializeRemotingEventhandler();
            remoting.Server.Signal(OpCode.Startup);

            // The dialog and presenter objects are created before CreateGui. The adapters and
            // logic objects below are read from GuiFactory only after CreateGui.
            GuiFactory.CreateUserDialogs();
            userDialogsAdapter = GuiFactory.UserDialogsAdapter;
            GuiFactory.CreateSecondaryWindowsPresenter();
            GuiFactory.CreateCommonDialogsPresenter();
            GuiFactory.CreateGui();
            // The GUI's program lists (the shortcut bar and page, the account menu) fill from the user's buttons.
            uiSynchProvider.Post(state => cip.GetInstanceOf<IQualaliaProgramsHandler>().InvokeUpdateProgramList(), false);
            guiAdapter = GuiFactory.GuiAdapter;
            statusAdapter = GuiFactory.StatusAdapter;
            pinPukLogic = GuiFactory.PinPukLogic;
            wlanLogic = GuiFactory.WlanLogic;
            notificationAdapter = guiAdapter.NotificationArea;
            // The standard window counts as normal unless the current core library is the
            // quickstart one.
            standardWindowIsNormal = !mobileCore.CurrentLibraryIsQuickstart;

            // The service manager takes the adapters read just above, so it must come after
            // CreateGui. The UserInterface is injected later because it needs the updater and the
            // exit handler, and the updater needs the service manager first.
            serviceManager = ServiceManager.GetObject(guiAdapter, statusAdapter, pinPukLogic, wlanLogic, cip);
            polling = new PeriodicUpdater(serviceManager);
            exitHandler = new ExitHandler(qualaliaStatus, cip.GetInstanceOf<ISimSwapHandler>());
            smsHandler = new SmsHandler(cip.GetInstanceOf<ISmsHandler>(), serviceManager, polling, cip.GetInstanceOf<ISmsAppStarter>());
            // Each poll posts the SMS event lookup to the UI synchronization provider, so the
            // lookup runs there and not in the poll callback.
            polling.Polled += () => uiSynchProvider.Post(state => smsHandler.SmsEventsLookup());
            guiInteractor = guiAdapter.GuiInteractor as GuiInteractor;
            guiInteractor.PeriodicUpdater = polling;
            serviceManager.InjectDependecies(new UserInterface(polling, serviceManager, exitHandler,
                cip.GetInstanceOf<IConnectionUi>() as ConnectionUi, guiAdapter, uiSynchProvider, cip));
            autoPlayCanceller = new AutoPlayCanceller();

            // These subscriptions come after every field their handlers could touch has been set.
            mobileCore.CurrentLibraryInfoChanged += OnCurrentLibraryInfoChanged;
            PowerStatusChecker.PowerStateChanged += PowerStatusChecker_PowerStateChanged;
            CoreConfigurator.ConfigureWwanManagement(true);

            // SelectDeviceLoop finishes before Splasher.Close, so the splash stays up while the
            // device is looked for.
            SelectDeviceLoop();
            StartNotifier();
            Splasher.GuiAdapter = guiAdapter;
            Splasher.Close();
        }
    }
}
