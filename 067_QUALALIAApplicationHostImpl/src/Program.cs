/*
 * Runs the application's lifetime. Run starts the invisible part, uses QualaliaStatus and the
 * GuiVisibility start state to decide whether to go on, then may run the hidden receiver window
 * and then the visible part. Its finally block runs ExitQUALALIA on every return and exception
 * path. ExitQUALALIA tears down core, remoting, VPN and profiles, and can relaunch the program
 * silently or visibly depending on the exit mode. restartRequired and
 * controlIsSwitchedToExitHandler are shared state: OnCurrentLibraryInfoChanged writes them, and
 * Run and StartVisiblePart read them. Remoting events are mapped onto GUI and core calls, and
 * Application events handle closing the window.
 */
using System;
using System.Diagnostics;
using static System.Environment;
using System.IO;
using System.Runtime.Remoting;
using System.Threading;
using System.Windows.Forms;
using Galrotro.Base.Win32;
using Galrotro.Common;
using Galrotro.CommonDialogs;
using Galrotro.Core.CoreInstanceProvider;
using Galrotro.Core.Remoting;
using Galrotro.Data;
using Galrotro.DataAccessor;
using static Galrotro.DataAccessor.Customization;
using Galrotro.Gui.Factory;
using Galrotro.Gui.Interfaces;
using Galrotro.Gui.Interfaces.Adapter;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Gui.Interfaces.Presenter;
using Galrotro.Gui.Interfaces.View;
using Galrotro.LogEngine;
using Galrotro.ReportingManager;
using Galrotro.Platform;
using QUALALIA.InstanceProvider.Impl;
using Galrotro.Base.Factory;

namespace QUALALIA.ApplicationHost.Impl
{
    /// <summary>
    /// Implements the Main class.
    /// </summary>
public partial class Program
    {
#region Attributes
        /// <summary>
        /// The logger
        /// </summary>
        static readonly Logger mcLogger = LoggerProvider.GetKnownLogger(KnownLoggerType.Common);

        /// <summary>
        /// The qualalia status.
        /// </summary>
        static QualaliaStatus qualaliaStatus = QualaliaStatus.GetQualaliaStatus();

        /// <summary>
        /// Name of a named mutex in the Global\ kernel namespace, which makes the object visible
        /// across all Windows sessions rather than only the current one.
        /// </summary>
        private const string GuiMutex = @"Global\MobileConnectMutex";

        /// <summary>
        /// Loop each second to check if the device info is already set, within this number of seconds the devices info must be set (or there is no device)
        /// </summary>
        private const int CheckDeviceLoopTimeoutInSeconds = 100;

        /// <summary>
        /// Static, so it outlives a Program instance. ExitQUALALIA disposes it and sets it to null,
        /// so a second teardown skips it.
        /// </summary>
        private static AutoPlayCanceller autoPlayCanceller;
        /// <summary>
        /// Cached once in the constructor. The teardown code and the remoting handlers resolve core
        /// services through it.
        /// </summary>
        private readonly CoreInstanceProvider cip;
        private INotificationArea notificationAdapter;
        private ServiceManager serviceManager;
        private PeriodicUpdater polling;
        private ExitHandler exitHandler;
        private SmsHandler smsHandler;
        private IGuiVisibility mbVisibility;
        private Galrotro.Core.Contracts.IL2MobileCore mobileCore;
        private GuiInteractor guiInteractor;
        private IGuiAdapter guiAdapter;
        private IUserDialogsAdapter userDialogsAdapter;
        private IStatusAdapter statusAdapter;
        private Galrotro.Base.Contracts.IProductData productData;
        private Galrotro.Base.Contracts.IOpcoData opcoData;
        private Galrotro.Core.Contracts.IUiSynchronizationProvider uiSynchProvider;
        /// <summary>
        /// Set only by SwitchControlToExitHandler, on an installed first start.
        /// OnCurrentLibraryInfoChanged reads it to choose between recording a restart and calling
        /// exitHandler.RestartQUALALIA.
        /// </summary>
        private bool controlIsSwitchedToExitHandler;
        /// <summary>
        /// Set by OnCurrentLibraryInfoChanged. Run checks it before starting the receiver thread or
        /// the visible part, and StartVisiblePart disposes the GUI and returns when it is true.
        /// </summary>
        private bool restartRequired;
        private IPinPukLogicModel pinPukLogic;
        private IWlanLogicModel wlanLogic;

        /// <summary>
        /// Compared with libraryIsQuickstart in OnCurrentLibraryInfoChanged. A restart is requested
        /// only when the two values are equal.
        /// </summary>
        bool standardWindowIsNormal = false;   // flag that indicates if the std window is in "normal" (=non qickstart) mode

        /// <summary>
        /// TheGui property
        /// </summary>
        Form TheGui
        {
            // Reads guiAdapter.MainForm on every access, so callers always get the current form.
            // guiAdapter must be set before this is read.
            get { return guiAdapter.MainForm; }
        }
#endregion Attributes

#region public members
        /// <summary>
        /// Initializes a new instance of the <see cref="Program"/> class.
        /// </summary>
        public Program()
        {
            // The core instance provider is a singleton, so every Program shares the same
            // provider.
            cip = CoreInstanceProvider.Instance;
        }

        /// <summary>
        /// The main loop.
        /// </summary>
        public void Run()
        {
            // Any return inside this try, including the early ones for a declined start or a
            // pending restart, still reaches ExitQUALALIA in the finally block.
            try
            {
                // Both flags are reset at the start of every Run, before any event handler can set
                // them.
                controlIsSwitchedToExitHandler = false;
                restartRequired = false;
                mcLogger.Log(TraceLevel.Info, new AssemblyInfo());

                // MBStartState of this singleton decides which parts start. Each ExitStartState or
                // EnterStartState call moves it to the next state.
                mbVisibility = GuiVisibility.GetInstance();

                // The invisible part starts before the hidden check, so it runs even when the
                // start is later declined.
                StartInvisiblePart();
                if (qualaliaStatus.IsHidden)
                {
                    // A false result ends Run here. The default log file is marked for removal,
                    // and the finally block still calls ExitQUALALIA with whatever exit mode is
                    // set.
                    bool startQualalia = mbVisibility.DoNotStartDecision();
                    if (startQualalia == false)
                    {
                        LoggerProvider.MarkDefaultLogFileForRemoving(true);
                        return;
                    }
                    mbVisibility.ExitStartStateInvisible();

                    // A hidden start that goes on to the visible part is recorded as SilentStart
                    // in the shared status.
                    if (mbVisibility.MBStartState == MisaliaStartState.VisiblePart)
                    {
                        mcLogger.Log(TraceLevel.Verbose, "Start QUALALIA when Windows starts up");
                        qualaliaStatus.StartMode = Galrotro.Base.Contracts.L0QualaliaStartMode.SilentStart;
                    }
                }
                else
                {
                    mbVisibility.ExitStartStateInvisible();
                }

                // Stops when the product is not at its installed first start and a restart was
                // requested, so no receiver thread or visible part is started; the finally block
                // still runs ExitQUALALIA.
                if (productData.Started != Galrotro.Base.Contracts.SetupType.Installed && restartRequired)
                {
                    return;
                }
                if (productData.Started == Galrotro.Base.Contracts.SetupType.Installed)
                {
                    // On an installed first start, IconCache.db under the local application data
                    // folder is deleted. Windows rebuilds this shell icon cache. A failed delete
                    // is swallowed so startup continues.
                    var profilesPath = Environment.GetFolderPath(SpecialFolder.LocalApplicationData);
                    var iconCacheFileInfo = new FileInfo(profilesPath + @"\IconCache.db");
                    if (iconCacheFileInfo.Exists)
                    {
                        try
                        {
                            iconCacheFileInfo.Delete();
                        }
                        catch
                        {
                            // ignored
                        }
                    }
                }

                // StartReceiverThread blocks in the hidden window's modal loop until that window
                // closes. Only then does the state leave OnRcvThread, so the check below may start
                // the visible part in the same Run call.
                if (mbVisibility.MBStartState == MisaliaStartState.OnRcvThread)
                {
                    StartReceiverThread();
                    mbVisibility.ExitStartStateRcvThread();
                }

                // Checked after the receiver step on purpose, because ExitStartStateRcvThread may
                // have moved the state to VisiblePart.
                if (mbVisibility.MBStartState == MisaliaStartState.VisiblePart)
                {
                    StartVisiblePart();
                }
            }
            catch (RemotingException ex)
            {
                // The exception is swallowed, and ExitQUALALIA then relaunches according to the
                // mode set here. A hidden start gets NoStart, which starts the program with
                // /silentQUALALIA. A visible start gets VisibleWithAbort, which starts it with no
                // arguments.
                mcLogger.Log(TraceLevel.Error, ex);
                qualaliaStatus.ExitMode = qualaliaStatus.IsHidden 
                    ? QualaliaExitMode.NoStart
                    : QualaliaExitMode.VisibleWithAbort;
            }
            catch (Exception) // Thread abort?
            {
                // VisibleWithPrompt makes ExitQUALALIA launch nothing. The exception is rethrown
                // after the finally block has run the teardown.
                qualaliaStatus.ExitMode = QualaliaExitMode.VisibleWithPrompt;
                throw;
            }
            finally
            {
                ExitQUALALIA();
            }
        }
#endregion mainProgram

#region private members
        /// <summary>
        /// Raised when the current library changes. The library's quickstart flag is compared with
        /// standardWindowIsNormal. With the flag false, a library with libraryIsQuickstart=true
        /// gives false != true and nothing happens, while libraryIsQuickstart=false makes the
        /// values equal and leads to a restart.
        /// </summary>
        private void OnCurrentLibraryInfoChanged(string libraryName, bool libraryIsQuickstart)
        {
            try
            {
                mcLogger.Log(TraceLevel.Info, $"{nameof(Program)}.{nameof(OnCurrentLibraryInfoChanged)}: libraryName={libraryName}; libraryIsQuickstart={libraryIsQuickstart.ToString()}");
                if (standardWindowIsNormal != libraryIsQuickstart)
                {
                    mcLogger.Log(TraceLevel.Verbose, $"{nameof(Program)}.{nameof(OnCurrentLibraryInfoChanged)}: no restart needed");
                    return;
                }
                mcLogger.Log(TraceLevel.Info, $"{nameof(Program)}.{nameof(OnCurrentLibraryInfoChanged)}: SDK type (Quickstart or not) is changed -> restart is needed");
                // Before control is switched to the exit handler, the restart is only recorded.
                // Run and StartVisiblePart check restartRequired, and ExitQUALALIA relaunches
                // visibly because of VisibleWithAbort.
                if (!controlIsSwitchedToExitHandler)
                {
                    mcLogger.Log(TraceLevel.Info, $"{nameof(Program)}.{nameof(OnCurrentLibraryInfoChanged)}: restart without exit handler");
                    restartRequired = true;
                    qualaliaStatus.ExitMode = QualaliaExitMode.VisibleWithAbort;
                    return;
                }
                mcLogger.Log(TraceLevel.Info, $"{nameof(Program)}.{nameof(OnCurrentLibraryInfoChanged)}: restart with exit handler");
                exitHandler.RestartQUALALIA();
             }
            catch (Exception ex)
            {
                // Exceptions are only logged, so whatever raised this event never sees a failure.
                mcLogger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Exits the QUALALIA.
        /// </summary>
        private void ExitQUALALIA()
        {
            // The tracer's using scope covers the whole teardown. Its header records the
            // configured start setting and the full status.
            using (Tracer t = new Tracer("MisaliaStart=" +
                                                    MisaliaSettings.Profile.Gui.Start +
                                                    ";ExitQUALALIA: " + qualaliaStatus))
            {
                try
                {
                    // Order matters here. The notification area is closed first. Then the core
                    // gets a bounded wait, with 10000 as the limit, to finish before the UI
                    // synchronization context is disabled.
                    if (notificationAdapter != null)
                        notificationAdapter.CloseNotificationArea();

                    var core = cip.GetInstanceOf<Galrotro.Core.Contracts.IL2CoreLogic>();
                    core.WaitUntilFinished(10000);

                    if (uiSynchProvider != null)
                        uiSynchProvider.DisableSynchronizationContext();

                    // ExitGUI is set before the remoting layer exits.
                    qualaliaStatus.ExitGUI = true;
                    QualaliaRemoting remoting = QualaliaRemoting.GetQualaliaRemoting();
                    remoting.Exit();

                    // The null-conditional call skips the SMS server when no handler was created.
                    smsHandler?.CloseSmsContactServer();

                    var vpnHandler = cip.GetInstanceOf<Galrotro.Core.Contracts.IVpnHandler>();
                    if (vpnHandler != null)
                        vpnHandler.CloseVpn();

                    if (autoPlayCanceller != null)
                    {
                        autoPlayCanceller.Dispose();
                        autoPlayCanceller = null;
                    }

                    // Profiles and reporting are saved and the base is closed before the mutex is
                    // released. Any new process started by the switch below is therefore launched
                    // only after the release.
                    ProfilesData.SaveBaseProfiles(qualaliaStatus);
                    var globalSettings = BaseFactory.GetInstanceOf<Galrotro.Base.Contracts.IL0GlobalSettings>();
                    ReportingManager.SaveReporting(globalSettings, false);
                    ProfilesData.CloseBase();
                    qualaliaStatus.ReleaseQualaliaMutex();

                    BaseConfigurator.Deinitialize();
                    var fs = BaseFactory.GetInstanceOf<Galrotro.Base.Contracts.IFileSystemData>();
                    var fullAppPath = fs.MobileConnectApplication;

                    // Only NoStart and VisibleWithAbort start a new process, silently and visibly
                    // respectively. VisibleWithPrompt, Exception and any other value start
                    // nothing.
                    switch (qualaliaStatus.ExitMode)
                    {
                        case QualaliaExitMode.NoStart:
                            var qualaliaProcess = new QualaliaProcess(fullAppPath, "/silentQUALALIA");
                            qualaliaProcess.Start();
                            break;
                        case QualaliaExitMode.VisibleWithAbort:
                            qualaliaProcess = new QualaliaProcess(fullAppPath);
                            qualaliaProcess.Start();
                            break;
                        case QualaliaExitMode.VisibleWithPrompt:
                            break;
                        case QualaliaExitMode.Exception:
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // An exception in any step skips every later step, including the mutex release
                    // and the relaunch. It is only traced, together with the status.
                    t.WriteErrorLine(ex + Environment.NewLine + qualaliaStatus);
                }
            }
        }

        /// <summary>
        /// Returns at once if device info is already known. Otherwise it polls CurrentDeviceInfo
        /// once per 1000 ms sleep, up to CheckDeviceLoopTimeoutInSeconds (100) times, which is
        /// about 100 seconds, and stops at the first non-null value. It blocks the calling thread
        /// for that time.
        /// </summary>
        private void SelectDeviceLoop()
        {
            using (var t = new Tracer())
            {
                try
                {
                    if (mobileCore.CurrentDeviceInfo != null)
                    {
                        return;
                    }
                    for (int i = 0; i < CheckDeviceLoopTimeoutInSeconds; i++)
                    {
                        if (mobileCore.CurrentDeviceInfo != null)
                        {
                            break;
                        }
                        Thread.Sleep(1000);
                    }
                    mcLogger.Log(TraceLevel.Info, @"SelectDeviceLoop thread timeout");
                }
                catch (Exception ex)
                {
                    t.WriteTraceLine(ex);
                }
            }
        }

        /// <summary>
        /// Idempotent: the flag only goes from false to true and is never cleared here.
        /// </summary>
        private void SwitchControlToExitHandler()
        {
            if (controlIsSwitchedToExitHandler)
            {
                return;
            }
            controlIsSwitchedToExitHandler = true;
        }

        private void PowerStatusChecker_PowerStateChanged(bool resumeFromSuspend)
        {
            // Only a resume from suspend triggers a restart. The transition into suspend is
            // ignored.
            if (!resumeFromSuspend)
                return;

            mcLogger.Log(TraceLevel.Info, "MISALIA RestartOnResume");
            exitHandler.RestartQUALALIA();
        }

        private void InitializeRemotingEventhandler()
        {
            try
            {
                // After these subscriptions, remote actions and exit-mode requests arrive through
                // the two handlers below. If subscribing fails, the failure is only logged and
                // those requests go unhandled.
                ConnectionServices.OnQualaliaAction += RemotingServer_OnQualaliaAction;
                ConnectionServices.OnQualaliaExitMode += RemotingServer_OnQualaliaExitMode;
            }
            catch (Exception ex)
            {
                mcLogger.Log(TraceLevel.Error, ex, nameof(InitializeRemotingEventhandler));
            }
        }

        private void RemotingServer_OnQualaliaAction(object sender, QualaliaApiActionEventArgs e)
        {
            using (Tracer t = new Tracer(e))
            {
                try
                {
                    // Evaluated for every action, but used only by the sleep and resume cases.
                    // Once OnApplicationExit has cleared serviceManager, this line throws, the
                    // catch traces it, and no action runs.
                    bool isStdView = serviceManager.HasServiceOf(RankModuleType.Broadband);
                    switch (e.Action)
                    {
                        case QualaliaAction.Refresh:
                            // Refresh reloads the web browser content identified by
                            // GuiElements.BrowserFileName.
                            guiInteractor.WebBrowsersContentChanged(GuiElements.BrowserFileName);
                            break;
                        case QualaliaAction.ReloadOnly:
                            serviceManager.Userdialogs.CheckForOpcofileChanged();
                            break;
                        case QualaliaAction.Hide:
                            var switchingPresenter = ObjectFactory.GetObject<ISwitchingPresenter>();
                            // Hide and Show are handed to uiSynchProvider.Post instead of being
                            // called on this event's thread. A null presenter means nothing
                            // happens.
                            if (switchingPresenter != null)
                                uiSynchProvider.Post(state => switchingPresenter.Hide());
                            break;
                        case QualaliaAction.Show:
                            switchingPresenter = ObjectFactory.GetObject<ISwitchingPresenter>();
                            if (switchingPresenter != null)
                                uiSynchProvider.Post(state => switchingPresenter.Show());
                            break;
                        // The active state is set before the switching behaviour changes, and
                        // PerformAbcUpdate applies it last. AbcSuspendMode is set to true on sleep
                        // and to false on resume.
                        case QualaliaAction.SetSleepMode:
                            var core = cip.GetInstanceOf<Galrotro.Core.Contracts.IL2CoreLogic>();
                            core.SetActiveState(false, true);
                            core.AbcSuspendMode = true;
                            core.ChangeAbcBehaviour(SwitchingBehaviourMode.Suspend, isStdView);
                            core.PerformAbcUpdate();
                            break;
                        case QualaliaAction.ResumeFromSleepMode:
                            core = cip.GetInstanceOf<Galrotro.Core.Contracts.IL2CoreLogic>();
                            core.SetActiveState(true, true);
                            core.AbcSuspendMode = false;
                            core.ChangeAbcBehaviour(SwitchingBehaviourMode.Continue, isStdView);
                            core.PerformAbcUpdate();
                            break;
                        default:
                            // Any action value without a case is traced as an error and otherwise
                            // ignored.
                            t.WriteErrorLine("Invalid Action: " + e.Action);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    t.WriteErrorLine(ex);
                }
            }
        }

        private void RemotingServer_OnQualaliaExitMode(object sender, QualaliaApiExitModeEventArgs e)
        {
            mcLogger.Log(TraceLevel.Info, "rs_OnQualaliaExitMode: " + e);
            // The requested exit mode is forwarded unchanged to the user-dialogs exit logic.
            ShutDownGUI(e.Exit);
        }


        private void ShutDownGUI(QualaliaExitMode exitMode)
        {
            // The tracer header records the calling method and the exit mode, so it shows which
            // path asked for the shutdown.
            using (Tracer t = new Tracer("Caller=" + StackHandler.GetCaller() + ";Exit=" + exitMode))
            {
                try
                {
                    serviceManager.Userdialogs.DoUiExitActions(exitMode);
                }
                catch (Exception ex)
                {
                    t.WriteErrorLine(ex);
                }
            }
        }

        /// <summary>
        /// Brings the main form forward only when it implements IDialogView. Visibility and
        /// GuiReady are always set before GuiFactory.RunGui is called as the last step.
        /// </summary>
        private void GetMainView()
        {
            using (Tracer t = new Tracer())
            {
                var view = guiAdapter.MainForm as IDialogView;

                if (view != null)
                {
                    t.WriteTraceLine("Bringing view to front");
                    view.IsActiveView = true;
                }
                else
                {
                    t.WriteTraceLine("StartVisibleParts without Show Dialog");
                }

                uiSynchProvider.IsGuiVisible = true;
                Publisher.GuiReady(qualaliaStatus.ProgramStarted);
                GuiFactory.RunGui();
            }
        }

        private void Check4EulaAndFirstRun()
        {
            using (Tracer t = new Tracer())
            {
                try
                {
                    // The checker gets the core services, polling, exit handler and PIN/PUK logic
                    // it needs to run the operator and EULA checks.
                    var sshandler = cip.GetInstanceOf<Galrotro.Core.Contracts.ISimSwapHandler>();
                    var accAndMarketSegmentRequester = cip.GetInstanceOf<Galrotro.Core.Contracts.IAccountAndMarketSegmentRequester>();
                    var globalSetting = BaseFactory.GetInstanceOf<Galrotro.Base.Contracts.IL0GlobalSettings>();
                    var eula = new OpcoEulaChecker(guiAdapter, sshandler, polling, exitHandler, mobileCore, accAndMarketSegmentRequester, globalSetting, pinPukLogic);
                    // The exit handler is subscribed to ExitAction only while the check runs and
                    // is removed right afterward.
                    eula.ExitAction += exitHandler.DoExitActions;

                    // Known device info at this point is passed to the checker as the restart
                    // flag.
                    bool restart = mobileCore.CurrentDeviceInfo != null;

                    eula.CheckOpcoFoundAndEulaShown(restart);

                    eula.ExitAction -= exitHandler.DoExitActions;

                    // if the GUI should not shutdown, set UI properties that will be modified by notification OnQualaliaExitMode
                    var guiIsVisible = !exitHandler.MisaliaShouldExit;
                    // After the check, the UI is shown when the exit handler has not decided to
                    // exit, and hidden otherwise.
                    SetUiProperties(guiIsVisible);
                }
                catch (Exception ex)
                {
                    t.WriteErrorLine(ex);
                }
            }
        }

        private void SetUiProperties(bool guiIsVisible)
        {
            using (Tracer t = new Tracer())
            {
                try
                {
                    // true gives a visible, foreground notification area with the EULA marked as
                    // set and the main form enabled. false gives the inverse, a hidden background
                    // state.
                    notificationAdapter.InBackground = !guiIsVisible;
                    notificationAdapter.EulaIsSet = guiIsVisible;
                    notificationAdapter.Visible = guiIsVisible;
                    guiAdapter.SetMainFormEnabledNotTop(guiIsVisible);
                }
                catch (Exception ex)
                {
                    t.WriteErrorLine(ex);
                }
            }
        }

        private void StartVisiblePart()
        {
            using (Tracer t = new Tracer())
            {
                try
                {
                    // Conflict handling is turned on and the remoting server is signalled with
                    // ShowUI before any visible element appears.
                    CoreConfigurator.ConfigureConflictHandling(true);

                    QualaliaRemoting remoting = QualaliaRemoting.GetQualaliaRemoting();
                    remoting.Server.Signal(OpCode.ShowUI);

                    guiAdapter.NotificationIcon.Visible = true;

                    // The EULA and first-run check may cause an exit or record a restart. Both are
                    // tested right after it.
                    Check4EulaAndFirstRun();

                    // On a pending restart or exit, the form is disposed and the method returns.
                    // Run then falls through to ExitQUALALIA.
                    if (restartRequired || exitHandler.MisaliaShouldExit)
                    {
                        t.WriteTraceLine("FirstRun exit");
                        TheGui?.Dispose();
                        return;
                    }

                    // True only when productData.Started equals SetupType.Installed. Any other
                    // setup type counts as a normal start.
                    bool isFirstRun = productData.Started == Galrotro.Base.Contracts.SetupType.Installed ? true : false;

                    // On first run, later library changes go through exitHandler.RestartQUALALIA
                    // instead of only setting restartRequired.
                    if (isFirstRun)
                        SwitchControlToExitHandler();

                    // TheGui reads MainForm fresh, so every view switch points DisplayMessages at
                    // the current form. The assignment below covers the form that exists now.
                    guiAdapter.ViewSwitched +=
                        delegate
                            {
                                DisplayMessages.MainHandle = TheGui;
                            };
                    DisplayMessages.MainHandle = TheGui;

                    // InFirstRun is held true while polling starts and the core is updated, then
                    // set to the real first-run value.
                    notificationAdapter.InFirstRun = true;
                    polling.StartM3Poll();
                    Application.EnterThreadModal += Application_EnterThreadModal;
                    Application.ApplicationExit += OnApplicationExit;
                    Application.EnableVisualStyles();

                    // For a non-default operator, the core is activated and an update is applied
                    // right away.
                    if (!opcoData.IsDefaultOPCO())
                    {
                        var core = cip.GetInstanceOf<Galrotro.Core.Contracts.IL2CoreLogic>();
                        core.SetActiveState(true, true);
                        core.PerformAbcUpdate();
                    }

                    notificationAdapter.InFirstRun = isFirstRun;

                    // Outside first run, the notification area is reopened and the main form
                    // enabled. The four settings after this block apply in both cases.
                    if (!isFirstRun)
                    {
                        t.WriteTraceLine("Make NotificationArea visible");
                        guiAdapter.NotificationArea.NotificationClosed = false;
                        guiAdapter.SetMainFormEnabledNotTop(true);
                    }
                    guiAdapter.NotificationArea.EulaIsSet = true;
                    guiAdapter.NotificationArea.Visible = true;
                    guiAdapter.NotificationArea.InBackground = false;
                    guiAdapter.NotificationArea.InFirstRun = false;

                    serviceManager.Userdialogs.SystrayNotification.SetNotification();
                    // Called last, after all notification area state is set.
                    GetMainView();
                }
                catch (Exception ex)
                {
                    t.WriteErrorLine(ex);
                }
            }
        }

        /// <summary>
        /// Detaches both Application handlers that StartVisiblePart attached.
        /// </summary>
        void OnApplicationExit(object sender, EventArgs e)
        {
            using (Tracer t = new Tracer(qualaliaStatus))
            {
                try
                {
                    Application.EnterThreadModal -= Application_EnterThreadModal;
                    Application.ApplicationExit -= OnApplicationExit;

                    if (!exitHandler.MisaliaShouldExit)
                    {
                        // We are quitting because someone has closed the window, without choosing the 
                        // Exit context menu item
                        t.WriteTraceLine("OnApplicationExit: " + Diagnostic.DumpForms(false));
                        // When the window was closed without the exit handler having decided to
                        // exit, the exit actions run here with VisibleWithPrompt.
                        exitHandler.DoExitActions(QualaliaExitMode.VisibleWithPrompt);
                    }
                    // Then the start state moves to Exiting, ExitGUI is set, the form is disposed,
                    // and serviceManager is cleared. Any later remoting action fails at its first
                    // serviceManager access.
                    mbVisibility.EnterStartStateExiting();
                    qualaliaStatus.ExitGUI = true;

                    TheGui.Dispose();
                    serviceManager = null;
                }
                catch (Exception ex)
                {
                    t.WriteErrorLine(ex);
                }
            }
        }

        /// <summary>
        /// Application.EnterThreadModal is raised when the thread is about to show a modal dialog.
        /// The open forms are logged and the progress message's topmost setting is reset.
        /// </summary>
        private void Application_EnterThreadModal(object sender, EventArgs e)
        {
            try
            {
                mcLogger.Log(TraceLevel.Verbose, "Application_EnterThreadModal: " +
                    Diagnostic.DumpForms(false));
                ProgressMessage.ResetTopmost();
            }
            catch (Exception di)
            {
                mcLogger.Log(TraceLevel.Error, di, "Application_EnterThreadModal");
            }
        }

        private void StartReceiverThread()
        {
            mcLogger.Log(TraceLevel.Info,
                "StartReceiverThread MBStartState=" + mbVisibility.MBStartState + Environment.NewLine +
                                        qualaliaStatus.ToString());

            frmHiddenWindow hiddenWindow = new frmHiddenWindow(qualaliaStatus);
            mcLogger.Log(TraceLevel.Info, "StartReceiverThread: Hidden window started");
            try
            {
                // RunModal blocks until the hidden window closes. An exception is logged and
                // rethrown, so Run's catch clauses choose the exit mode.
                hiddenWindow.RunModal();
            }
            catch (Exception ex)
            {
                mcLogger.Log(TraceLevel.Error, ex, "StartReceiverThread: Error");
                throw;
            }
            mcLogger.Log(TraceLevel.Info, "StartReceiverThread: Hidden window closed");
            hiddenWindow.Dispose();
            mcLogger.Log(TraceLevel.Info, "StartReceiverThread: Exit");
        }

        /// <summary>
        /// Starts the notifier as a separate process from its configured path. Failures are logged
        /// with the exception message only and never propagated.
        /// </summary>
        private void StartNotifier()
        {
            try
            {
                string hostFile = EnvironmentData.GetInstance().FileSystem.NotifierApplication;
                var notifier = new QualaliaProcess(hostFile);
                notifier.Start();
            }
            catch (Exception e)
            {
                mcLogger.Log(TraceLevel.Error, "Exception when trying to start MisaliaNotifier {0}. ", e.Message);
            }
        }

        #endregion private members
    }
}
