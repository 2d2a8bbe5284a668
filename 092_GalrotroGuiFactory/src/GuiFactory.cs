/*
 * Builds the application's GUI objects in three ordered phases and exposes the key adapters and
 * models as static properties for other code: the user dialogs first, then the remaining
 * presenters and models, then the message loop. With runInCallerThread left at its initial true,
 * each public call runs its phase directly on the caller's thread. Otherwise CreateUserDialogs
 * starts a dedicated STA thread. Each later public call signals that thread through
 * stepsEventHandle and blocks on guiThreadHandle until the phase finishes, so the calls must come
 * in the order CreateUserDialogs, CreateGui, RunGui.
 */
namespace Galrotro.Gui.Factory
{
    using System.Threading;
    using System.Windows.Forms;
    using Core.CoreInstanceProvider;
    using Core.Contracts;
    using Interfaces.Adapter;
    using Interfaces.Model;
    using LogEngine;
    using QUALALIA.InstanceProvider.Impl;
    using Galrotro.CommonDialogs;
    using Galrotro.Gui.Model.Branding;
    using Galrotro.Gui.Model.Help;
    using Galrotro.Gui.Model.Message;
    using Galrotro.Gui.Model.PinPuk;
    using Galrotro.Gui.Model.SoftwareConflicts;
    using Galrotro.Gui.Model.Wlan;
    using Galrotro.Gui.View.AbcHelp;
    using Galrotro.Gui.View.Branding;
    using Galrotro.Gui.View.ManagedToolTip;
    using Galrotro.Gui.View.Prepay;
    using Galrotro.Gui.View.PreferredConnection;
    using Galrotro.Gui.View.ShortcutBar;
    using Galrotro.Gui.View.TitleBar;
    using Galrotro.Resources;
    using Galrotro.View.AdvancedView;
    using Galrotro.View.SecondaryWindows;
    using Galrotro.View.Shared;
    using Galrotro.View.StandardView;
    using IGuiAdapter = Interfaces.Adapter.IGuiAdapter;

    /// <summary>
    /// Logic to create all GUI objects in separate thread
    /// </summary>
    public static class GuiFactory
    {
        /// <summary>
        /// Set by Step1 and null until CreateUserDialogs has run; the adapters and models below are
        /// filled later, by Step2 or CreateGuiInGuiThread.
        /// </summary>
        public static StringsResolverProxy StringsResolver { get; private set; }

        public static IUserDialogsAdapter UserDialogsAdapter { get; private set; }

        public static IStatusAdapter StatusAdapter { get; private set; }

        /// <summary>
        /// Filled at the end of Step2; RunGui passes its MainForm to Application.Run, so CreateGui
        /// must have finished first.
        /// </summary>
        public static IGuiAdapter GuiAdapter { get; private set; }

        public static IUiSynchronizationProvider UiSynchProvider { get; private set; }

        public static IPinPukLogicModel PinPukLogic { get; private set; }

        public static IWlanLogicModel WlanLogic { get; private set; }

        private static Thread guiThread;
        /// <summary>
        /// Created anew by each thread-variant CreateUserDialogs. The caller sets it to release the
        /// GUI thread, first from its wait before Step2 and then from the WaitForAppRun loop.
        /// </summary>
        private static AutoResetEvent stepsEventHandle;
        private static Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Gui, "GUIF");
        /// <summary>
        /// Selects between the two variants; while it is true no thread is started and
        /// stepsEventHandle stays unassigned.
        /// </summary>
        private static bool runInCallerThread = true; // variant belongs also to variant gui separate thread
        /// <summary>
        /// These two flags guard only the thread variant: CreateGui refuses a second call, and
        /// RunGui refuses to run before CreateGui.
        /// </summary>
        private static bool guiCreated = false;
        private static bool isRunGuiCalled = false;
        /// <summary>
        /// Signalled by the GUI thread when each phase completes: after Step1, after Step2, and
        /// after Application.Run returns. Being auto-reset, each Set releases one waiting public
        /// call.
        /// </summary>
        private static AutoResetEvent guiThreadHandle = new AutoResetEvent(false);

        /// <summary>
        /// Creates the user dialog objects.
        /// So we have CreateUserDialogs and CreateGui. [UserDialogsAdapter]
        /// - no GUI, modal dialogs on status update, categorized messages during the rest of initialization
        ///
        /// - To be called first, and is thread safe.
        /// </summary>
        public static void CreateUserDialogs()
        {
            logger.Log(System.Diagnostics.TraceLevel.Info, "GuiFactory.CreateUserDialogs in caller Thread = {0}", runInCallerThread);

            // In the caller-thread variant the dialog objects are created right here, and the
            // method returns once they exist.
            if (runInCallerThread)
            {
                Step1_CreateUserDialogsInGuiThread();
            }
            else
            {
                // A running GUI thread means this method already ran, so the call is ignored
                // rather than starting a second thread.
                if (guiThread != null && guiThread.IsAlive)
                {
                    logger.Log(System.Diagnostics.TraceLevel.Warning, "CreateUserDialogs must be first called");
                    return;
                }

                stepsEventHandle = new AutoResetEvent(false);
                // Clears any signal left by an earlier Set, so the WaitOne below waits for this
                // thread's Step1.
                guiThreadHandle.Reset();

                logger.Log(System.Diagnostics.TraceLevel.Info, "GuiFactory.CreateUserDialogs start Gui thread");
                guiThread = new Thread(StepsToCreateAllInOwnGuiThread);
                // Windows Forms controls need a single-threaded apartment.
                guiThread.SetApartmentState(ApartmentState.STA);
                guiThread.Name = "GTHR";

                guiThread.Start();

                // Blocks until Step1 in the new thread sets guiThreadHandle, so UserDialogsAdapter
                // is assigned when this returns.
                guiThreadHandle.WaitOne();
            }
        }

        /// <summary>
        /// Create GUI
        ///
        /// - Needs AsyncGuiCalls, which is created in second step
        /// - Needs CreateUserDialogs called before and have GUI thread running.
        /// </summary>
        public static void CreateGui()
        {
            logger.Log(System.Diagnostics.TraceLevel.Info, "GuiFactory.CreateGui");

            if (runInCallerThread)
            {
                Step2_CreateMostOfGuiInGuiThread();
            }
            else
            {
                if ((guiThread == null) || !guiThread.IsAlive)
                {
                    logger.Log(System.Diagnostics.TraceLevel.Warning, "CreateGui requires GuiThread.");
                    return;
                }

                if (guiCreated)
                {
                    logger.Log(System.Diagnostics.TraceLevel.Warning, "CreateGui can only called once.");
                    return;
                }

                // Releases the GUI thread from its wait after Step1 so it runs Step2; the WaitOne
                // below returns once Step2 has set guiThreadHandle.
                stepsEventHandle.Set();
                guiCreated = true;

                guiThreadHandle.WaitOne();
            }
        }

        /// <summary>
        /// RunGui
        ///
        /// - for threadVariant set IsShown=true
        /// - Needs CreateGui called before
        /// </summary>
        public static void RunGui()
        {
            logger.Log(System.Diagnostics.TraceLevel.Info, "GuiFactory.RunGui in caller Thread = {0}", runInCallerThread);

            // Application.Run blocks until the main form closes, so in both variants RunGui
            // returns only when the GUI has ended.
            if (runInCallerThread)
            {
                Application.Run(GuiAdapter.MainForm);
            }
            else
            {
                if ((guiThread == null) || !guiThread.IsAlive)
                {
                    logger.Log(System.Diagnostics.TraceLevel.Warning, "RunGui requires GuiThread.");
                    return;
                }

                if (!guiCreated)
                {
                    logger.Log(System.Diagnostics.TraceLevel.Warning, "RunGui requires CreateGui called before.");
                    return;
                }

                // The flag is set before the signal, so the woken WaitForAppRun loop sees it and
                // moves on to Application.Run.
                isRunGuiCalled = true;
                stepsEventHandle.Set();

                // The GUI thread sets guiThreadHandle only after its Application.Run returns, so
                // this wait lasts for the life of the main form.
                guiThreadHandle.WaitOne();
            }
        }

        /// <summary>
        /// call after UserDialogsAdapter are ready
        /// - shows exception dialog, status dialog, language test dialog
        /// </summary>
        public static void CreateSecondaryWindowsPresenter()
        {
            // These three helpers run on whichever thread calls them and keep no reference to the
            // created object.
            ObjectFactory.GetObject<SecondaryWindowsPresenter>("SecondaryWindowsPresenter");
        }

        /// <summary>
        /// call after UserDialogsAdapter are ready.
        /// - shows connect dialog, message dialog, short messages
        /// </summary>
        public static void CreateCommonDialogsPresenter()
        {
            ObjectFactory.GetObject<CommonDialogsPresenter>("CommonDialogsPresenter");
        }

        /// <summary>
        /// call after UserDialogsAdapter are ready
        /// </summary>
        public static void CreateHelpLogicModel()
        {
            ObjectFactory.GetObject<HelpLogicModel>("HelpLogicModel");
        }

        /// <summary>
        /// void ThreadFunction() called by guiThread
        /// </summary>
        private static void StepsToCreateAllInOwnGuiThread()
        {
            logger.Log(System.Diagnostics.TraceLevel.Info, "GuiFactory.CreateAllInOwnGuiThread");
            // Step1 sets guiThreadHandle, releasing the blocked CreateUserDialogs caller while
            // this thread goes on to wait for CreateGui.
            Step1_CreateUserDialogsInGuiThread();

            stepsEventHandle.WaitOne();
            Step2_CreateMostOfGuiInGuiThread();

            // application run
            WaitForAppRun();

            Application.Run(GuiAdapter.MainForm);

            guiThreadHandle.Set();
        }

        /// <summary>
        /// wait until app is really runing
        /// </summary>
        private static void WaitForAppRun()
        {
            // Between CreateGui and RunGui this thread keeps processing queued window messages
            // with DoEvents. The one-second timeout rechecks the flag even when no signal arrives.
            while (!isRunGuiCalled)
            {
                logger.Log(System.Diagnostics.TraceLevel.Info, "GuiFactory.WaitForAppRun");
                stepsEventHandle.WaitOne(1000);
                Application.DoEvents();
            }
        }

        /// <summary>
        /// step1 in GuiThread
        /// </summary>
        private static void Step1_CreateUserDialogsInGuiThread()
        {
            logger.Log(System.Diagnostics.TraceLevel.Info, "GuiFactory.Step1_CreateUserDialogsInGuiThread");
            StringsResolver = ObjectFactory.GetObject<StringsResolverProxy>();

            // Both objects are in place before guiThreadHandle wakes the caller.
            UserDialogsAdapter = ObjectFactory.GetObject<IUserDialogsAdapter>();

            guiThreadHandle.Set();
        }

        /// <summary>
        /// step2 in GuiThread
        /// </summary>
        private static void Step2_CreateMostOfGuiInGuiThread()
        {
            LoggerProvider.WriteElapsedTimeToDefaultLogFile("Before second GUI elements");
            // The presenters and models are created before StatusAdapter and GuiAdapter are
            // fetched, and elapsed time is logged around the whole step.
            CreateGuiInGuiThread();

            StatusAdapter = ObjectFactory.GetObject<IStatusAdapter>();
            GuiAdapter = ObjectFactory.GetObject<IGuiAdapter>();
            LoggerProvider.WriteElapsedTimeToDefaultLogFile("Second GUI elements are created");
            guiThreadHandle.Set();
        }

        /// <summary>
        /// void step2
        /// </summary>
        private static void CreateGuiInGuiThread()
        {
            // View и Model необходимо создавать в даннном порядке
            logger.Log(System.Diagnostics.TraceLevel.Info, "GuiFactory.CreateGuiInGuiThread");

            ObjectFactory.GetObject<CommandFactory>("CommandFactory");

            ObjectFactory.GetObject<MisaliaStatusMessageHandler>("MisaliaSystemMessageHandler");

            ObjectFactory.GetObject<SwitchingPresenter>("ViewSwitchingControlPresenter");

            // The synchronization context is initialized on the thread running this step. This
            // happens after the first three objects exist and before StandardPresenter and the
            // later presenters are created.
            UiSynchProvider = CoreInstanceProvider.Instance.GetInstanceOf<IUiSynchronizationProvider>();
            UiSynchProvider.InitializeSynchronizationContext();

            ObjectFactory.GetObject<Presenter>("StandardPresenter");

            ObjectFactory.GetObject<MainPresenter>("MainPresenter");

            ObjectFactory.GetObject<PrepayMenuToolsPresenter>("PrepayMenuToolsPresenter"); // prepay credit / buy data plan

            ObjectFactory.GetObject<ApplicationButtonMenuPresenter>();

            ObjectFactory.GetObject<InformationMenuPresenter>();

            ObjectFactory.GetObject<PreferredConnectionPresenter>("PreferredConnectionPresenter");

            // The same presenter type is requested under two different names here, as
            // BrandingPresenter is below.
            ObjectFactory.GetObject<ShortcutPresenter>("ProgramShortcutPresenter");
            ObjectFactory.GetObject<ShortcutPresenter>("ProgramShortcutPresenter2");

            ObjectFactory.GetObject<BrandingPresenter>("BrandingPresenter");
            ObjectFactory.GetObject<BrandingPresenter>("BrandingPresenter2");

            ObjectFactory.GetObject<ManagedToolTipPresenter>("ManagedToolTipPresenter");

            ObjectFactory.GetObject<AccountMenuPresenter>("AccountMenuPresenter");

            ObjectFactory.GetObject<TitleBarPresenter>("TitleBarPresenter");

            ObjectFactory.GetObject<AbcHelpSelectedOptions>("AbcHelpContainer");

            ObjectFactory.GetObject<BrandingLogicModel>("BrandingLogicModel");

            // Only PinPukLogic and WlanLogic keep the returned object; the results of the other
            // requests are discarded.
            PinPukLogic = ObjectFactory.GetObject<PinPukLogicModel>("PinPukLogicModel");

            ObjectFactory.GetObject<SoftwareConflictsLogicModel>("SoftwareConflictsLogicModel");

            WlanLogic = ObjectFactory.GetObject<WlanLogicModel>("WlanLogicModel");

            ObjectFactory.GetObject<MessageLogicModel>("MessageLogicModel");
        }
    }
}
