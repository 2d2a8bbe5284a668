/*
 * Bridges the core logic and the Windows Forms front end for closing the main window, exit
 * prompts, connection-switch prompts, operator-profile reloads and APN credential entry. The
 * constructor subscribes to the main form's closing event and to the device logic's
 * notification-menu event, so most exit flows start in MainPresenterFormClosing and go through
 * SelectExitActions and AskUserToConfirm before DoUiExitActions hands the shutdown to the
 * ExitHandler. Connection prompts pass the user's choice back through a caller-supplied
 * Action<bool, bool> of (confirmed, suspend). PeriodicUpdater's M3 polling is suspended while
 * prompts are open and resumed afterwards, and UI-changing work is handed to the synchronization
 * provider's Post.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using Galrotro.BusinessLogic;
using Galrotro.CommonDialogs;
using Galrotro.Core.Contracts;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.Gui.Interfaces;
using Galrotro.Gui.Interfaces.Adapter;
using Galrotro.LogEngine;
using Galrotro.Platform;
using static Galrotro.Platform.OPCO;
using Galrotro.View.SecondaryWindows;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.ReportingManager;
using Galrotro.Base.Contracts;
using Galrotro.Base.Factory;
using Galrotro.Resources;
using IGuiAdapter = Galrotro.Gui.Interfaces.Adapter.IGuiAdapter;

namespace QUALALIA.ApplicationHost.Impl
{
    /// <summary>
    /// Handles the maincontrol logic from the user interface perspective.
    /// </summary>
    internal class UserInterface
    {
        private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.ApplicationHostLogger, "UIf");
        
        private readonly GuiInteractor guiInteractor;
        private readonly IGuiAdapter guiAdapter;

        /// <summary>
        /// Used by DoUiExitActions and CheckForOpcofileChanged: their UI work is passed to Post
        /// instead of being run inline.
        /// </summary>
        private readonly IUiSynchronizationProvider synchProvider;
        
        private ServiceManager serviceManager;
        private PeriodicUpdater periodicUpdater;
        private ExitHandler exitHandler;

        /// <summary>
        /// Browser file name taken at construction; CheckForOpcofileChanged compares against it. It
        /// is readonly, so it stays the construction-time value for the life of this object.
        /// </summary>
        private readonly string corporateBrowser;

        internal UserInterface(PeriodicUpdater periodicUpdater, ServiceManager servicemanager, ExitHandler exitHandler,
                               ConnectionUi connectionUi, IGuiAdapter guiAdapter,
                               IUiSynchronizationProvider synchProvider, ICoreInstanceProvider coreInstanceProvider)
        {
            // Checked before anything else, so a null provider stops construction before any event
            // handler is attached.
            if (synchProvider == null)
                throw new ArgumentNullException("synchProvider");

            // Created first because both event handlers subscribed below use SystrayNotification.
            SystrayNotification = new SystrayNotification(servicemanager, guiAdapter);

            this.coreInstanceProvider = coreInstanceProvider;
            serviceManager = servicemanager;
            this.periodicUpdater = periodicUpdater;
            this.exitHandler = exitHandler;
            this.guiAdapter=guiAdapter;
            guiInteractor=guiAdapter.GuiInteractor as GuiInteractor;

            serviceManager.DeviceLogic.NotificationMenuVisibilityShouldBeChanged += OnNotificationMenuVisibilityShouldBeChanged;
            this.synchProvider = synchProvider;

            this.guiAdapter.OnFormClosing += MainPresenterFormClosing;

            // Keeps the browser file name seen at startup and pushes it to the interactor so the
            // web browsers show that content from the start.
            corporateBrowser = GuiElements.BrowserFileName;
            guiInteractor.WebBrowsersContentChanged(corporateBrowser);

            mobileCore = this.coreInstanceProvider.GetInstanceOf<IL2MobileCore>();
        }

        /// <summary>
        /// Assigned at the end of the constructor; IsUltraCardOn, ShowUltraCardNotification and
        /// InteractiveAuthentRequired read the current SIM and device info from it.
        /// </summary>
        private readonly IL2MobileCore mobileCore;
        
        private readonly ICoreInstanceProvider coreInstanceProvider;
        
        internal SystrayNotification SystrayNotification
        {
            get;
            private set;
        }

        /// <summary>
        /// Chooses what happens on a main-window close by its CloseReason. Cases that return early
        /// skip MisaliaSettings.Save; cases that break fall through to Save. Any exception is only
        /// traced, and the close then goes ahead or stays cancelled depending on how far e.Cancel
        /// was set.
        /// </summary>
        private void MainPresenterFormClosing(FormClosingEventArgs e)
        {
            using (Tracer tracer = new Tracer(String.Format("CloseReason={0}", e.CloseReason)))
            {
                try
                {
                    switch(e.CloseReason)
                    {
                        // The handler is detached before the exit actions so a later close raised
                        // for the same form does not run this logic again.
                        case CloseReason.MdiFormClosing:        // for MDI applications
                            guiAdapter.OnFormClosing -= MainPresenterFormClosing;
                            DoUiExitActions(QualaliaExitMode.ExitWinCloseQualalia);
                            return;
                        // The 'X' button never closes the form directly; the close is cancelled
                        // and the profile's configured exit mode decides, for example minimizing
                        // to the systray.
                        case CloseReason.UserClosing:			// from 'X' button
                            e.Cancel = true;
                            SelectExitActions(MisaliaSettings.Profile.Gui.Exit);
                            return;
                        // SelectExitActions returns false when the user declines the confirmation,
                        // and the close is then left to run its default course without saving
                        // settings.
                        case CloseReason.FormOwnerClosing:		// called from item in systray
                            {
                            if (!SelectExitActions(QualaliaExitMode.ExitOnSysTrayMenu))
                                {
                                return;
                                }
            
                            tracer.WriteTraceLine("ExitOnSysTrayMenuActions");
                            guiAdapter.OnFormClosing -= MainPresenterFormClosing;
                            break;
                            }
                        // The systray icon is removed before asking, so it is gone even if the
                        // user then declines.
                        case CloseReason.TaskManagerClosing:	// context menu in TaskManager
                            {
                            SystrayNotification.RemoveNotification();

                            if (!SelectExitActions(QualaliaExitMode.ExitOnSysTrayMenu))
                            {
                                return;
                            }
            
                            tracer.WriteTraceLine("ExitOnSysTrayMenuActions");
                            guiAdapter.OnFormClosing -= MainPresenterFormClosing;
                            break;
                            }
                        // Shutdown takes the direct path: no confirmation, WLAN disconnected,
                        // ExitHandler marked as shutting down, an optional UltraCard notice, and
                        // reporting saved with the shutdown flag set.
                        case CloseReason.WindowsShutDown:		// WM_QUERYENDSESSION
                            guiAdapter.OnFormClosing -= MainPresenterFormClosing;
                            SystrayNotification.RemoveNotification();
                            serviceManager.DisconnectWlanOnShutDown();
                            exitHandler.IsWindowsShutdown = true;
                            ShowUltraCardNotification(tracer);
                            // Cancel is held at true while the notice and reporting run and set
                            // back to false after SaveReporting; if any of these throws, the catch
                            // below traces it and Cancel stays true.
                            e.Cancel = true;
                            ReportingManager.WindowsShutDown = true;
                            IL0GlobalSettings settings = BaseFactory.GetInstanceOf<IL0GlobalSettings>();
                            ReportingManager.SaveReporting(settings, true);
                            e.Cancel = false;
                            break;
                        case CloseReason.None:
                            break;
                        case CloseReason.ApplicationExitCall:
                            break;
                    }

                    // Reached only by cases that break, including None and ApplicationExitCall.
                    MisaliaSettings.Save();
                }
                catch (Exception exc)
                {
                    tracer.WriteErrorLine(exc.ToString());
                }
            }
        }

        /// <summary>
        /// Subscribed in the constructor to the device logic's event; it only toggles the systray
        /// menu and changes nothing else.
        /// </summary>
        private void OnNotificationMenuVisibilityShouldBeChanged(bool menuShouldBeVisible)
        {
            if (menuShouldBeVisible)
                SystrayNotification.ShowNotificationMenu();
            else
                SystrayNotification.HideNotificationMenu();
        }

        /// <summary>
        /// Returns true only when an exit was started or an exception was traced; it returns false
        /// when the user declines, for MinimizeInSysTray even after confirmation, and for any mode
        /// not listed in the switch. Example: ExitOnSysTrayMenu with prompting on and a window type
        /// other than the Skype-service one shows MisaliaConfirmCloseAndUnset; on confirmation
        /// DoUiExitActions(ExitToWin) runs and true is returned.
        /// </summary>
        private bool SelectExitActions(QualaliaExitMode howToExit)
        {
            Tracer tracer = new Tracer(howToExit);
            bool userConfirmed = true;
            bool exitThis = false;
            QualaliaExitMode qualaliaExitMode = QualaliaExitMode.ExitToWin;

            try
            {
                switch(howToExit)
                {
                    // Minimizing only hides the window; exitThis stays false so no exit actions
                    // run.
                    case QualaliaExitMode.MinimizeInSysTray : // exitMode == 0
                        exitThis = false;
                        qualaliaExitMode = QualaliaExitMode.MinimizeInSysTray;
                        if (AskBeforeExitMisalia)
                        {
                            userConfirmed = DisplayMessages.ShowInformationMessage(MessageID.MisaliaMinimizeInSystray, out bool stopShowingMsg);
                            if (stopShowingMsg)
                            {
                                MisaliaSettings.Profile.Notification.AskBeforeExitingMobileConnection = false;
                            }

                            // Returning here skips OnShowInSystrayOnly, so a declined prompt
                            // leaves the window as it was.
                            if (!userConfirmed)
                            {
                                return userConfirmed;
                            }
                        }
                        
                        guiAdapter.OnShowInSystrayOnly();
                        break;
               
                    // Starts an exit in the NoExitWinCloseQualalia mode after an optional
                    // confirmation.
                    case QualaliaExitMode.NoExitWinCloseQualalia:	// exitMode == 4
                        exitThis = true;
                        qualaliaExitMode = QualaliaExitMode.NoExitWinCloseQualalia;
                        if (AskBeforeExitMisalia)
                        {
                            userConfirmed = AskUserToConfirm(MessageID.MisaliaConfirmCloseNoUnsetting, tracer);
                            if (!userConfirmed) return userConfirmed;
                        }
                        break;
            
                    // The systray request is mapped to ExitToWin; the prompt text only depends on
                    // the standard window type.
                    case QualaliaExitMode.ExitOnSysTrayMenu :	// exitMode == 5
                        exitThis = true;
                        qualaliaExitMode = QualaliaExitMode.ExitToWin;
                        if (AskBeforeExitMisalia)
                        {
                            if (OpcoSettings.Profile.Misc.SwitchingWindowsSettings.StandardWindowType == L0StandardWindowType.IndependentWindowsWithSkypeService)
                                {
                                    userConfirmed = AskUserToConfirm(MessageID.MisaliaConfirmClose, tracer);
                                }
                            else
                            {
                                userConfirmed = AskUserToConfirm(MessageID.MisaliaConfirmCloseAndUnset, tracer);
                            }

                            if (!userConfirmed) return userConfirmed;
                        }
                        break;
                }

                // Only the two closing modes set exitThis, so DoUiExitActions is reached for them
                // alone.
                if (exitThis)
                {
                        DoUiExitActions(qualaliaExitMode);
                }

                return exitThis;
            }
            catch (Exception exc)
            {
                tracer.WriteErrorLine(exc);
                return true;
            }
            finally
            {
                tracer.Dispose();
            }
        }

        /// <summary>
        /// Shows the confirmation, adding the MisaliaConfirmCloseUcStill text only when an
        /// UltraCard is on and its notification is enabled. Ticking the stop-showing box turns off
        /// future exit prompts through AskBeforeExitingMobileConnection, whatever the answer was.
        /// </summary>
        private bool AskUserToConfirm(MessageID informationMessage, Tracer tracer)
        {
            bool stopShowingMsg;
            bool userConfirmed = true;
            bool ultraCardOn = IsUltraCardOn;

            if (ultraCardOn && MisaliaSettings.Profile.Notification.ShowUltraCardNotification)
            {
                userConfirmed = DisplayMessages.ShowInformationMessage(informationMessage, MessageID.MisaliaConfirmCloseUcStill, out stopShowingMsg);
            }
            else
            {
                userConfirmed = DisplayMessages.ShowInformationMessage(informationMessage, out stopShowingMsg);
            }
            
            if (stopShowingMsg)
            {
                MisaliaSettings.Profile.Notification.AskBeforeExitingMobileConnection = false;
            }
            tracer.WriteTraceLine("AskUserToConfirm ultraCardOn={0}, userConfirmed={1}", ultraCardOn, userConfirmed);
            return userConfirmed;
        }

        /// <summary>
        /// Always false for the default OPCO, whatever the profile setting; otherwise it follows
        /// AskBeforeExitingMobileConnection.
        /// </summary>
        private bool AskBeforeExitMisalia
        {
            get 
            { 
                return !EnvironmentData.GetInstance().Opco.IsDefaultOPCO() &&
                       MisaliaSettings.Profile.Notification.AskBeforeExitingMobileConnection;}
        }

        /// <summary>
        /// True only when the operator profile supports an UltraCard and the current SIM info
        /// exists and reports TFU.U; a null SIM info counts as off.
        /// </summary>
        private bool IsUltraCardOn
        {
            get
            {
                if (!OpcoSettings.Profile.HasUltraCard)
                    return false;
                
                IL2CoreSimInfo simInfo = mobileCore.CurrentSimInfo;
                if (simInfo != null && simInfo.UltraCard == TFU.U)
                    return true;

                return false;
            }
        }

        /// <summary>
        /// Dialog forms are hidden while the warning with the activation phone number is shown. If
        /// the warning throws, SetVisible is not reached and the exception is only traced.
        /// </summary>
        internal void ShowSimSupport()
        {
            Tracer tracer = new Tracer();
            try
            {
                DialogFormBase.SetInvisible();
                DisplayMessages.DisplayWarningMessage(
                    String.Format(Strings.SimBlocked, OpcoSettings.Profile.SimActivation.Phone));
                DialogFormBase.SetVisible();
            }
            catch(Exception exception)
            {
                tracer.WriteErrorLine(exception);
            }
            finally
            {
                tracer.Dispose();
            }
        }

        /// <summary>
        /// The whole sequence runs inside the delegate given to Post, so the caller returns after
        /// handing it over. The form is disabled and hidden before ExitHandler runs, and any
        /// exception from these steps is traced and not rethrown.
        /// </summary>
        internal void DoUiExitActions(QualaliaExitMode exitMode)
        {
            synchProvider.Post(delegate
            {
                Tracer tracer = new Tracer(exitMode);
                try
                {
                    SystrayNotification.RemoveNotification();
                    guiAdapter.MainForm.Enabled = false;
                    guiAdapter.MainForm.Visible = false;
                    exitHandler.DoExitActions(exitMode);
                }
                catch(Exception exc)
                {
                    tracer.WriteErrorLine(exc.ToString());
                }
                finally
                {
                    tracer.Dispose();
                }
            });
        }

        /// <summary>
        /// Reloads operator settings when the browser file name no longer matches the startup
        /// value. Nothing happens for the default OPCO or an unchanged name; when the name differs,
        /// a reload is posted only if the profile's version info differs from the one read from the
        /// OPCO file.
        /// </summary>
        internal void CheckForOpcofileChanged()
        {
            try
            {
                string fn = GuiElements.BrowserFileName;

                if (corporateBrowser == fn || EnvironmentData.GetInstance().Opco.IsDefaultOPCO()) 
                    return;

                // Compares the loaded profile's version text with the BuildVersionInfo/VersionInfo
                // element of the OPCO file; any difference counts as a new OPCO.
                bool newOpco = OpcoSettings.Profile.BuildVersionInfo.VersionInfo !=
                               Utilities.ReadXmlElement(Opcos.OpcoFileName, "//BuildVersionInfo/VersionInfo");

                if (newOpco)
                {
                    // Polling is suspended around the settings change so no poll runs against
                    // half-switched settings, then browsers and the systray notification are
                    // refreshed before polling resumes.
                    synchProvider.Post(delegate
                    {
                        periodicUpdater.SuspendM3Poll();
                        OpcoSettings.Change(EnvironmentData.GetInstance().Opco.VF_PLMN);
                        guiInteractor.WebBrowsersContentChanged(fn);
                        SystrayNotification.SetNotification();
                        periodicUpdater.ResumeM3Poll();
                    });
                }
            }
            catch (Exception exc)
            {
                logger.Log(TraceLevel.Error, exc, "CheckForOpcofileChanged");
            }
        }

        /// <summary>
        /// Returns whether the user ticked the stop-showing box; in that case
        /// ShowUltraCardNotification is switched off in the profile. The message only appears under
        /// the same conditions as IsUltraCardOn plus the notification setting, and errors are
        /// traced and give false.
        /// </summary>
        private bool ShowUltraCardNotification(Tracer tracer)
        {
            bool stopShowingMsg = false;

            try
            {
                if (OpcoSettings.Profile.HasUltraCard && MisaliaSettings.Profile.Notification.ShowUltraCardNotification)
                {
                    IL2CoreSimInfo simInfo = mobileCore.CurrentSimInfo;
                    if (simInfo != null && simInfo.UltraCard == TFU.U)
                    {
                        IQualaliaMessage ultracardOnMsg = EnvironmentData.GetInstance().Languages.ReadMessage(MessageID.MisaliaInformUltracardOn);
                        DisplayMessages.ShowInformationMessageOkBtn(ultracardOnMsg.Text, ultracardOnMsg.Caption, out stopShowingMsg);
                        if (stopShowingMsg)
                        {
                            MisaliaSettings.Profile.Notification.ShowUltraCardNotification = false;
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                tracer.WriteErrorLine(exc);
            }

            return stopShowingMsg;
        }

        /// <summary>
        /// Shows the switch-network prompt with the main form as owner and passes the selected
        /// option on to HandleSwitchConnectionSelection.
        /// </summary>
        internal void SwitchConnectionDialog(
            string network, L2AbcPromptReason reason, bool askSuspend, Action<bool, bool> postPromptAction)
        {
            logger.Log(TraceLevel.Verbose, "SwitchConnectionDialog: " + network);
            SwitchNetworkPromptView switchNetworkPromptView = new SwitchNetworkPromptView(network, reason);
            switchNetworkPromptView.ShowSelectionDialog(guiAdapter.MainForm);
            HandleSwitchConnectionSelection(switchNetworkPromptView.SelectedOption, askSuspend, postPromptAction);
        }

        /// <summary>
        /// Resumes M3 polling first, pairing with the suspends done before the prompt by its
        /// callers. Any selection other than the three listed cases, such as DeviceGone, leaves
        /// suspend false and still counts as confirmed.
        /// </summary>
        private void HandleSwitchConnectionSelection(ConnectPromptSelection connectPromptSelection, bool askSuspend,
            Action<bool, bool> postPromptAction)
        {
            logger.Log(TraceLevel.Verbose, "PD:" + connectPromptSelection);
            periodicUpdater.ResumeM3Poll();
            bool suspend = false;

            switch (connectPromptSelection)
            {
                // Only this choice moves the GUI into the Connecting state; KeepOld leaves the
                // control state untouched.
                case ConnectPromptSelection.SwitchOn_Suspend:
                {
                    guiAdapter.DoSetControlTo(ControlState.Connecting);
                    if (askSuspend)
                    {
                        suspend = true;
                    }
                }
                break;
                case ConnectPromptSelection.SwitchOn_KeepOld:
                {
                    if (askSuspend)
                    {
                        suspend = true;
                    }
                }
                break;
                case ConnectPromptSelection.Cancel:
                {
                }
                break;
            }

            // The first argument passed on is false only for Cancel; both switch options pass
            // true. The second argument is true only when a switch option was chosen and
            // askSuspend is set.
            bool confirmed = (connectPromptSelection != ConnectPromptSelection.Cancel);
            postPromptAction(confirmed, suspend);
        }

        /// <summary>
        /// Replaces the connection dialog for mobile termination.
        /// </summary>
        /// <param name="oldService">The old service.</param>
        /// <param name="newService">The new service.</param>
        /// <param name="postPromptAction">The action to invoke after the user has confirmed or declined the offered
        /// connection change.</param>
        internal void SwitchConnectionDialog4Mobile(Service oldService, Service newService, Action<bool, bool> postPromptAction)
        {
            // askSuspend is passed as false, so postPromptAction here always gets suspend=false.
            Tracer tracer = new Tracer();
            try
            {
                // With no old service there is nothing to switch from, so the caller is told no
                // without showing a dialog.
                if (oldService == null)
                {
                    postPromptAction(false, false);
                    return;
                }
                L2AbcPromptReason reason = DeterminePrompts(oldService, newService);
                periodicUpdater.SuspendM3Poll();
                SwitchConnectionDialog(newService.Network, reason, false, postPromptAction);
            }
            catch (Exception exception)
            {
                tracer.WriteErrorLine(exception);
                postPromptAction(false, false);
            }
            finally
            {
                // The finally block resumes polling on every exit path, so an exception from the
                // dialog still leaves polling running.
                tracer.Dispose();
                periodicUpdater.ResumeM3Poll();
            }
        }

        /// <summary>
        /// Starts from Connect and ORs in one flag per condition that the OPCO switching settings
        /// enable and that holds. Example: roaming with PromptWhenRoaming and a Browsing new
        /// service with PromptWhenWebSessions gives Connect | Roaming | WebSession.
        /// </summary>
        private L2AbcPromptReason DeterminePrompts(Service oldService, Service newService)
        {
            L2AbcPromptReason ret = L2AbcPromptReason.Connect;

            // go throug some conditions which are configured in OPCO file
            SwitchingBehaviourDef sd = MisaliaSettings.Profile.SwitchingBehaviour;

            if(sd.PromptWhenRoaming && serviceManager.Roaming)
            {
                ret |= L2AbcPromptReason.Roaming;
            }

            if(sd.PromptWhenWebSessions && (newService.ServiceType == ServiceType.Browsing))
            {
                ret |= L2AbcPromptReason.WebSession;
            }

            if (sd.PromptWhenBusy)
            {
                // The old connection counts as busy when traffic runs in either direction.
                if((oldService.DownlinkSpeed != 0) || (oldService.UplinkSpeed != 0))
                {
                    ret |= L2AbcPromptReason.Busy;
                }
            }

            if(sd.PromptWhenVpn && serviceManager.IsVpnConnected)
            {
                ret |= L2AbcPromptReason.Vpn;
            }
            return ret;
        }   

        ///at this point the OLD connection is STILL UP and RUNNING; because we are now asking the user
        ///whether he also wants to suspend it
        void ShowConnectPromptDialog(Service service, string network, bool askSuspend,
            Action<bool, bool> postPromptAction)
        {
            // With an inactive notification the method returns without calling postPromptAction,
            // so the caller gets no answer at all.
            if (SystrayNotification.IsNotActive)
            {
                return;
            }

            Action actClose;

            periodicUpdater.SuspendM3Poll();
            serviceManager.UpdateServices();
            SystrayNotification.UpdateNotification();

            ConnectPromptView connectPromptView = new ConnectPromptView(network);

            // While the dialog is open, any state change of the service closes it; the handler is
            // detached right after so the closed view is not kept subscribed.
            actClose = connectPromptView.Close;
            service.StateChanged += actClose;
            connectPromptView.ShowSelectionDialog();
            service.StateChanged -= actClose;

            // When the device has gone, the selection is not handled and postPromptAction is not
            // invoked; polling and notifications are still restored below.
            if(connectPromptView.SelectedOption != ConnectPromptSelection.DeviceGone)
            {
                HandleSwitchConnectionSelection(connectPromptView.SelectedOption, askSuspend, postPromptAction);
            }
            periodicUpdater.ResumeM3Poll();
            serviceManager.UpdateServices();
            SystrayNotification.UpdateNotification();
        }

        /// <summary>
        /// Wraps the caller's callback so confirmed connects are logged with bearer and network
        /// before the result is passed on unchanged. The prompt is shown with askSuspend true, so a
        /// switch choice reports suspend=true.
        /// </summary>
        internal void WantsConnect(Service service, string network, Action<bool, bool> postPromptAction)
        {
            Action<bool,bool> confirmedAction = delegate(bool confirmed, bool suspend)
            {
                if (confirmed)
                {
                    logger.Log(TraceLevel.Verbose, string.Format(
                        "WantsConnect: bearerType={0};bearer={1};network={2}", service.BearerType, service.BearerTypeDisplayName, network));
                }
                postPromptAction(confirmed, suspend);
            };

            /* ask the user whether he really wants to switch OVER to the NEW connection */
            ShowConnectPromptDialog(service, network, true, confirmedAction);
        }

        /// <summary>
        /// Returns true without asking when AskDisconnectUnnecessary is off. When asked, a declined
        /// question returns false with suspend=true; a confirmed one returns true with
        /// suspend=false.
        /// </summary>
        internal bool WantsDisconnect(string bearer, out bool suspend)
        {
            bool userConfirmation = true;
            suspend = false;
            if (MisaliaSettings.Profile.Notification.AskDisconnectUnnecessary)
            {
                userConfirmation = DisplayMessages.DisplayQuestion(String.Format(
                    Strings.CloseExistingConnectionMsg, bearer));
                if (!userConfirmation)
                {
                    suspend = true;
                }
            }
            return userConfirmation;
        }

        /// <summary>
        /// Returns false when no device info is present, when the dialog is not confirmed with OK,
        /// or on any exception. It returns true without a dialog when the APN profile does not
        /// request authentication details, and after storing the entered credentials on OK.
        /// </summary>
        internal bool InteractiveAuthentRequired()
        {
            Tracer tracer = new Tracer();
            try
            {
                if (mobileCore.CurrentDeviceInfo == null)
                    return false;

                ConnectionPreference apnPreference = ProfilesData.Current;
                
                if (!apnPreference.RequestAuthentDetails)
                {
                    tracer.WriteErrorLine("InteractiveAuthentRequired: does not request authentication details!");
                    return true;
                }

                EnterApnCredentials enterApnCredentials = new EnterApnCredentials();

                // The username is prefilled only when one is stored; the password only when
                // RememberPassword is set.
                if (!String.IsNullOrEmpty(apnPreference.InteractiveUser))
                    enterApnCredentials.BoxUsername = apnPreference.InteractiveUser;

                if (apnPreference.RememberPassword)
                    enterApnCredentials.BoxPassword = apnPreference.InteractivePass;

                enterApnCredentials.RememberPassword = apnPreference.RememberPassword;

                DialogResult dialogResult = enterApnCredentials.ShowDialog(guiAdapter.MainForm);

                tracer.WriteTraceLine("DialogResult {0}", dialogResult);
                // On anything but OK the stored credentials are left unchanged.
                if (dialogResult != DialogResult.OK)
                {
                    return false;
                }

                // Entered values are written back into the current APN preference, including a
                // password even when RememberPassword is now unticked.
                apnPreference.InteractiveUser = enterApnCredentials.BoxUsername;
                apnPreference.InteractivePass = enterApnCredentials.BoxPassword;
                apnPreference.RememberPassword = enterApnCredentials.RememberPassword;

                enterApnCredentials.Close();

                return true;
            }
            catch (Exception exception)
            {
                tracer.WriteErrorLine(exception);
                return false;
            }
            finally
            {
                tracer.Dispose();
            }
        }

    }
}
