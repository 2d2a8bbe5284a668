/*
 * Runs one progress window at a time for connecting, disconnecting, selecting, enabling or
 * disabling and viewing available networks. It mirrors that window's values on the taskbar and
 * raises OnGuiEnable(false) while the window is up. The *InAnyThread methods wrap their work in a
 * callback handed to the synchronization model's Post or Send, and log exceptions instead of
 * letting them reach the caller. Every start path ends in the six-argument
 * StartGenericProgressBar. That method replaces any open window, wires value updates to the
 * taskbar and a type-specific closing handler, and then shows the window. ShowingBar and
 * ServiceType record what the current window is for, and the RemoveProgressbar overloads compare
 * against them, so a stop request for another operation leaves the window open. The closing
 * handlers re-enable the GUI and, depending on whether the window was canceled, raise
 * ProgressBarWindowCanceled, notify the progress observer or show a message box.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using Galrotro.Base.Contracts;
using Galrotro.CommonDialogs;
using Galrotro.CommonDialogs.Notifications;
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.Gui.Interfaces.Adapter;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.LogEngine;
using Galrotro.Resources;

namespace Galrotro.Model.Progressbar
{
    internal class ProgressbarModel : IProgressbarAdapter, IProgressbarModel, IProgressBarLogicModel
    {
        /// <summary>
        /// Only the Viewing bar uses this; the other bars pass 0 or the progress observer's
        /// TimeToTimeout.
        /// </summary>
        private const int TimeToTimeoutForViewingAvailableNetworks = 540; // 9 minutes (540 seconds)

        private readonly Logger logger;
        /// <summary>
        /// The single window owned by this model; RemoveProgressBar nulls it through its ref
        /// parameter, and StartGenericProgressBar closes it before creating a new one.
        /// </summary>
        private ProgressMessage progressBar;

        /// <summary>
        /// Initialised each time the GUI is disabled, deinitialised each time it is re-enabled, and
        /// fed maximum and current values through OnSetValues.
        /// </summary>
        private readonly ITaskBarProgressBar taskBarProgressBar;

        /// <summary>
        /// Used only to stop the available-networks query when the Viewing bar is canceled.
        /// </summary>
        private readonly IL2MobileCore mobileCore;
        /// <summary>
        /// Supplies the message-box caption and the text shown after a canceled Viewing bar.
        /// </summary>
        private readonly IL2CoreGuiSeparation coreGuiSeparation;
        private readonly ICommonDialogsModel commonDialogs;
        /// <summary>
        /// Every *InAnyThread method and RemoveProgressbar() route their work through this object.
        /// </summary>
        private readonly ISynchronizationLogicModel synchronization;

        internal ProgressbarModel(ITaskBarProgressBar taskBarAdapter, ICoreInstanceProvider coreInstanceProvider, ICommonDialogsModel commonDialogs, ISynchronizationLogicModel synchronization)
        {
            // Only taskBarAdapter is checked here; a null coreInstanceProvider fails at the
            // GetInstanceOf calls below, and null commonDialogs or synchronization fail only when
            // first used.
            if (taskBarAdapter == null)
            {
                throw new ArgumentNullException("taskBarAdapter");
            }

            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Gui);
            this.commonDialogs = commonDialogs;
            this.synchronization = synchronization;
            taskBarProgressBar = taskBarAdapter;
            mobileCore = coreInstanceProvider.GetInstanceOf<IL2MobileCore>();
            coreGuiSeparation = coreInstanceProvider.GetInstanceOf<IL2CoreGuiSeparation>();
            // None and Undefined are the idle values the remove paths restore;
            // RemoveProgressbar(ServiceType.Undefined) matches this idle state and still runs
            // SetGuiEnabled(true).
            progressBar = null;
            ShowingBar = ProgressbarType.None;
            ServiceType = ServiceType.Undefined;
        }

        #region IProgressbarAdapter Members

        /// <summary>
        /// The text argument is a resource key, passed through StringsResolverProxy.GetString when
        /// the callback runs, not display text.
        /// </summary>
        public void StartProgressBarInAnyThread(ProgressbarType progressBarType, String text)
        {
           
            // The outer catch logs a failure to hand over the callback, and the inner catch logs
            // failures of the work when it runs; neither reaches the caller.
            try
            {
                
                SendOrPostCallback JumpToUiThread = delegate
                {
                    try
                    {
                        StartGenericProgressBar(progressBarType, text);
                    }
                    catch (Exception ex)
                    {
                        logger.Log(TraceLevel.Error, ex);
                    }
                };
                synchronization.Post(JumpToUiThread);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Clears only the flag for the given type; if the open bar is for another type, nothing
        /// closes.
        /// </summary>
        public void StopProgressBarInAnyThread(ProgressbarType progressBarType)
        {
            
            try
            {
                
                SendOrPostCallback JumpToUiThread = delegate
                {
                    try
                    {
                        RemoveProgressbar(progressBarType);
                    }
                    catch (Exception ex)
                    {
                        logger.Log(TraceLevel.Error, ex);
                    }
                };

                synchronization.Post(JumpToUiThread);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// The Enabling or Disabling bar resets ServiceType to Undefined, so afterwards
        /// RemoveProgressbar(ServiceType) matches only Undefined.
        /// </summary>
        public void StartEnablingOrDisablingProgressBarInAnyThread(Boolean enabling)
        {
           
            try
            {
            
                SendOrPostCallback JumpToUiThread = delegate
                {
                    try
                    {
                        StartEnablingOrDisablingProgressBarInGuiThread(enabling);
                    }
                    catch (Exception ex)
                    {
                        logger.Log(TraceLevel.Error, ex);
                    }
                };

                synchronization.Post(JumpToUiThread);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// The Viewing bar is tagged ServiceType.Mobile, so
        /// StopProgressBarInAnyThread(ServiceType.Mobile) also closes it.
        /// </summary>
        public void StartViewingAvailableNetworksProgressBarInAnyThread()
        {
            
            try
            {
               
                SendOrPostCallback JumpToUiThread = delegate
                {
                    try
                    {
                        StartViewingAvailableNetworksProgressBarInGuiThread();
                    }
                    catch (Exception ex)
                    {
                        logger.Log(TraceLevel.Error, ex);
                    }
                };

                // Unlike the other *InAnyThread methods, this uses Send, the same call
                // RemoveProgressbar() uses, rather than Post.
                synchronization.Send(JumpToUiThread);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Closes whatever bar is open when its ServiceType equals serviceType, clearing all
        /// ShowingBar flags whatever the bar type.
        /// </summary>
        public void StopProgressBarInAnyThread(ServiceType serviceType)
        {
           
            try
            {
               
                SendOrPostCallback JumpToUiThread = delegate
                {
                    try
                    {
                        StopProgressBarInGuiThread(serviceType);
                    }
                    catch (Exception ex)
                    {
                        logger.Log(TraceLevel.Error, ex);
                    }
                };

                synchronization.Post(JumpToUiThread);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
            
        }

        /// <summary>
        /// Types other than Connecting, Disconnecting and Selecting show nothing in
        /// ShowProgressbar.
        /// </summary>
        public void StartProgressBarInAnyThread(ProgressbarType progressBarType, ServiceType serviceType, String networkName)
        {
           
            try
            {
              
                SendOrPostCallback JumpToUiThread = delegate
                {
                    try
                    {
                        ShowProgressbar(progressBarType, serviceType, networkName);
                    }
                    catch (Exception ex)
                    {
                        logger.Log(TraceLevel.Error, ex);
                    }
                };

                synchronization.Post(JumpToUiThread);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
            
        }

        /// <summary>
        /// The observer supplies the Connecting timeout and receives TimeoutReached. The Connecting
        /// closing handler (on cancel) and StopConnectingWlanProgressBarInGuiThread set it back to
        /// null, so a later connect needs a fresh call.
        /// </summary>
        public void SetProgressObserver(IProgressObserver observer)
        {
            ProgressObserver = observer;
        }

        public void StopConnectingWlanProgressBarInAnyThread()
        {
         
            try
            {
             
                SendOrPostCallback JumpToUiThread = delegate
                {
                    try
                    {
                        StopConnectingWlanProgressBarInGuiThread();
                    }
                    catch (Exception ex)
                    {
                        logger.Log(TraceLevel.Error, ex);
                    }
                };

                synchronization.Post(JumpToUiThread);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        public IProgressObserver ProgressObserver { get; set; }

        /// <summary>
        /// Raised only from the Viewing, Connecting and Disconnecting closing handlers, and only
        /// when the window reports IsCanceled, with that bar's type as the argument.
        /// </summary>
        public event Action<ProgressbarType> ProgressBarWindowCanceled;

        /// <summary>
        /// Tested and cleared bitwise by RemoveProgressbar(type), but the start paths overwrite it
        /// with a whole value instead of OR-ing it in.
        /// </summary>
        public ProgressbarType ShowingBar { get; private set; }

        /// <summary>
        /// Set by ShowProgressbar and by the Enabling/Disabling and Viewing starts;
        /// StartGenericProgressBar(type, text) leaves it unchanged. The closing handlers read it to
        /// choose WLAN or mobile warning text.
        /// </summary>
        public ServiceType ServiceType { get; private set; }

        public void ShowProgressbar(ProgressbarType type, ServiceType serviceType, String network)
        {
            logger.Log(TraceLevel.Info, "ShowProgressbar({0},{1},{2})", type.ToString(), serviceType.ToString(), network);
            // The state is recorded before the switch. For an unsupported type, ShowingBar is
            // reset to None, but ServiceType keeps the new value and any open window stays.
            ShowingBar = type;
            ServiceType = serviceType;

            Int32 timeToTimeout;
            Boolean disableCancel;
            Boolean useTimer;
            Action<ProgressClosingReason> onProgressBarClosing;
            String description;
            switch (type)
            {
                case ProgressbarType.Connecting:
                    description = CalculateDescriptionForConnecting(network, serviceType);
                    timeToTimeout = 0;
                    // Without an observer, the Connecting bar gets a timeout of 0.
                    if (ProgressObserver != null)
                    {
                        timeToTimeout = ProgressObserver.TimeToTimeout;
                    }

                    // disableCancel is true for Connecting and Disconnecting and false only for
                    // Selecting; only Connecting leaves the timer off.
                    disableCancel = true;
                    useTimer = false;
                    onProgressBarClosing = OnProgressBarClosingForConnecting;
                    break;
                case ProgressbarType.Disconnecting:
                    description = CalculateDescriptionForDisconnecting(network, serviceType);
                    timeToTimeout = 0;
                    disableCancel = true;
                    useTimer = true;
                    onProgressBarClosing = OnProgressBarClosingForDisconnecting;
                    break;
                case ProgressbarType.Selecting:
                    String selectingPrefix = Strings.ProgressBarSelectingPrefix;
                    // Ensures one separating space. For example, prefix "Selecting" and network
                    // "Net1" give "Selecting Net1", while a prefix already ending in a space is
                    // used as it is.
                    if (!selectingPrefix.EndsWith(" ", StringComparison.Ordinal))
                    {
                        selectingPrefix += " ";
                    }

                    description = selectingPrefix + network;
                    timeToTimeout = 0;
                    disableCancel = false;
                    useTimer = true;
                    onProgressBarClosing = OnProgressBarClosingForSelecting;
                    break;
                default:
                    // Returning here skips StartGenericProgressBar, so the GUI enabled state and
                    // the taskbar are not touched.
                    ShowingBar = ProgressbarType.None;
                    return;
            }

      
            // Every ShowProgressbar window shares this title; only the description differs per
            // type.
            String title = StringsResolverProxy.GetString(Strings.ProgressBarTitle);
            StartGenericProgressBar(title, description, timeToTimeout, disableCancel, useTimer, onProgressBarClosing);
        }

        public void RemoveProgressbar()
        {
            // 015's dial-up presenter calls it on the dialling thread: the window is closed and
            // the GUI enabled on the GUI thread (at once when called there).
            synchronization.Send(state =>
            {
                ShowingBar = ProgressbarType.None;
                ServiceType = ServiceType.Undefined;
                // Besides closing the window, the ref call nulls progressBar and raises
                // OnGuiEnable(true).
                RemoveProgressBar(ref progressBar);
            });
        }

        public void RemoveProgressbar(ProgressbarType type)
        {
            // Bitwise test. With ShowingBar = Connecting, and provided Connecting and
            // Disconnecting share no bits, RemoveProgressbar(Disconnecting) gives None and does
            // nothing, while RemoveProgressbar(Connecting) clears the flag and closes the window.
            if ((ShowingBar & type) != ProgressbarType.None)
            {
                ShowingBar &= ~type;
                // The window closes even if other flags are still set in ShowingBar.
                RemoveProgressBar(ref progressBar);
            }
        }

        public void RemoveProgressbar(ProgressbarType type, ServiceType serviceType)
        {
            // Both the service and the type must match, so a WLAN stop leaves a Mobile connecting
            // bar open.
            if (ServiceType == serviceType && (ShowingBar & type) != ProgressbarType.None)
            {
                logger.Log(TraceLevel.Info, "RemoveProgressbar {0}, {1}", type, serviceType);
                // ServiceType is cleared here because RemoveProgressbar(type) only touches
                // ShowingBar.
                ServiceType = ServiceType.Undefined;
                // for safety reason for wlan connection leaving Connecting flag
                RemoveProgressbar(type);
            }
        }

        public void RemoveProgressbar(ServiceType serviceType)
        {
            // Matches on the service alone, so a bar of any type for this service is closed and
            // every flag cleared.
            if (ServiceType == serviceType)
            {
                ShowingBar = ProgressbarType.None;
                ServiceType = ServiceType.Undefined;
                RemoveProgressBar(ref progressBar);
            }
        }

        #endregion

        public event Action<Boolean> OnGuiEnable;

        /// <summary>
        /// Couples the taskbar progress to the GUI state: disabling starts taskbar progress,
        /// enabling removes it, and OnGuiEnable subscribers then get the same flag.
        /// </summary>
        void SetGuiEnabled(Boolean enable)
        {
            if (enable)
            {
                taskBarProgressBar.DeinitProgressbar();
            }
            else
            {
                InitProgressTaskbar();
            }
            // Copying to a local means the null check and the call see the same delegate even if
            // handlers change in between.
            var temp = OnGuiEnable;
            if (temp != null)
            {
                temp(enable);
            }
        }

        #region Private Interfaces area

        /// <summary>
        /// The closing handler is the Connecting one, which reads ServiceType. This path does not
        /// set ServiceType, so that handler sees the value left by the previous operation. Cancel
        /// stays enabled and no timer is used.
        /// </summary>
        private void StartGenericProgressBar(ProgressbarType type, String text)
        {
           
            try
            {
                logger.Log(TraceLevel.Info, "StartGenericProgressBar: type={0};text={1}", type.ToString(), text);

                ShowingBar = type;
                var title = StringsResolverProxy.GetString(Strings.ProgressBarTitle);
                // If the resolver or any later step throws, the exception is logged here and no
                // window is shown unless StartGenericProgressBar already ran.
                var description = StringsResolverProxy.GetString(text);
                Int32 timeToTimeout = 0;
                if (ProgressObserver != null)
                {
                    timeToTimeout = ProgressObserver.TimeToTimeout;
                }
                var disableCancel = false;
                var useTimer = false;
                var onProgressBarClosing = new Action<ProgressClosingReason>(OnProgressBarClosingForConnecting);
                StartGenericProgressBar(title, description, timeToTimeout, disableCancel, useTimer, onProgressBarClosing);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }

        }

        private void StartEnablingOrDisablingProgressBarInGuiThread(Boolean enabling)
        {
           
            logger.Log(TraceLevel.Info, "StartEnablingOrDisablingProgressBarInGuiThread: enabling={0}", enabling.ToString());

            var type = enabling ? ProgressbarType.Enabling : ProgressbarType.Disabling;
            ShowingBar = type;
            ServiceType = ServiceType.Undefined;

            String title;
            String description;
            if (enabling)
            {
                // These titles and descriptions are passed as stored, not through
                // StringsResolverProxy.GetString as the Connecting and generic paths are.
                title = Strings.ProgressBarEnablingHeader;
                description = Strings.ProgressBarEnablingPrefix;
            }
            else
            {
                title = Strings.ProgressBarDisablingHeader;
                description = Strings.ProgressBarDisablingPrefix;
            }
            Int32 timeToTimeout = 0;
            var disableCancel = true;
            var useTimer = true;
            // On close for any reason, the handler removes the window and re-enables the GUI.
            var onProgressBarClosing = new Action<ProgressClosingReason>(OnProgressBarClosingForEnablingOrDisabling);
            StartGenericProgressBar(title, description, timeToTimeout, disableCancel, useTimer, onProgressBarClosing);
          
        }

        private void StartViewingAvailableNetworksProgressBarInGuiThread()
        {
           
            logger.Log(TraceLevel.Info, "StartViewingAvailableNetworksProgressBarInGuiThread");
            ShowingBar = ProgressbarType.Viewing;
            ServiceType = ServiceType.Mobile;
            var title = Strings.ViewProgressMobile;
            var description = Strings.ViewProgressOperator;
            // The only path that passes the constant instead of 0 or the observer's value.
            var timeToTimeout = TimeToTimeoutForViewingAvailableNetworks;
            var disableCancel = true;
            var useTimer = true;
            var onProgressBarClosing = new Action<ProgressClosingReason>(OnProgressBarClosingForViewingAvailableNetworks);
            StartGenericProgressBar(title, description, timeToTimeout, disableCancel, useTimer, onProgressBarClosing);
            
        }

        private void StopProgressBarInGuiThread(ServiceType serviceType)
        {
           
            // Runs on the GUI thread through the posted callback; the match on ServiceType happens
            // here, not when the stop was requested.
            RemoveProgressbar(serviceType);
           
        }

        private String CalculateDescriptionForDisconnecting(String networkName, ServiceType serviceType)
        {
            
            // Any ServiceType outside the four cases, including Undefined, yields String.Empty as
            // the description.
            var description = String.Empty;
            switch (serviceType)
            {
                case ServiceType.WLAN:
                    description = String.Format(
                        StringsResolverProxy.GetString(Strings.CloseConnProgressWLAN),
                        networkName);
                    break;
                case ServiceType.Mobile:
                    // Mobile and Rich templates get String.Empty as a second format argument; WLAN
                    // and Dialup get only the network name.
                    description = String.Format(
                        StringsResolverProxy.GetString(Strings.CloseConnProgressMobile),
                        networkName, String.Empty);
                    break;
                case ServiceType.Rich:
                    description = String.Format(
                        StringsResolverProxy.GetString(Strings.CloseConnProgressWebSessions),
                        networkName, String.Empty);
                    break;
                case ServiceType.Dialup:
                    description = String.Format(
                        StringsResolverProxy.GetString(Strings.CloseConnProgressDialup),
                        networkName);
                    break;
            }
            
            return description;
        }

        private String CalculateDescriptionForConnecting(String networkName, ServiceType serviceType)
        {

            // Same layout as the disconnecting text, using the OpenConn* templates.
            var description = String.Empty;
            switch (serviceType)
            {
                case ServiceType.WLAN:
                    description = String.Format(
                        StringsResolverProxy.GetString(Strings.OpenConnProgressWLAN),
                        networkName);
                    break;
                case ServiceType.Mobile:
                    description = String.Format(
                        StringsResolverProxy.GetString(Strings.OpenConnProgressMobile),
                        networkName, String.Empty);
                    break;
                case ServiceType.Rich:
                    description = String.Format(
                        StringsResolverProxy.GetString(Strings.OpenConnProgressWebSessions),
                        networkName, String.Empty);
                    break;
                case ServiceType.Dialup:
                    description = String.Format(
                        StringsResolverProxy.GetString(Strings.OpenConnProgressDialup),
                        networkName);
                    break;
            }
          
            return description;
        }

        private void StartGenericProgressBar(String title, String description, Int32 timeToTimeout, Boolean disableCancel, Boolean useTimer, Action<ProgressClosingReason> onProgressBarClosing)
        {
            
            try
            {
                // Replacing an open window first re-enables the GUI, so subscribers see
                // OnGuiEnable(true) and then OnGuiEnable(false) within one call.
                if (progressBar != null)
                {
                    RemoveProgressBar(ref progressBar);
                }

                var creationParams = new ProgressBarCreationParams(title, description, timeToTimeout, disableCancel);
                progressBar = ProgressMessage.Create(creationParams);
                // UseTimer is only ever set to true here; when false, the new window's own setting
                // is left as it is.
                if (useTimer)
                {
                    progressBar.UseTimer = true;
                }

                // Both handlers attach to the new window, so the previous window's handlers are
                // not reused.
                progressBar.SetValues += OnSetValues;
                progressBar.ProgressBarClosing += onProgressBarClosing;
                // The GUI is disabled and taskbar progress initialised before the window is shown.
                SetGuiEnabled(false);
                progressBar.Show();
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
           
        }

        private void OnProgressBarClosingForEnablingOrDisabling(ProgressClosingReason reason)
        {
           
            // Logs and removes regardless of reason, so a timer expiry and a cancel are handled
            // the same way.
            logger.Log(TraceLevel.Info, "OnEnablinDisablingProgressBar closing");
            RemoveEnablingProgressBar();
           
        }

        /// <summary>
        /// Both branches end with the GUI enabled. ShowingBar is not reset here, so it still reads
        /// Enabling or Disabling after the window closes.
        /// </summary>
        private void RemoveEnablingProgressBar()
        {
            
            try
            {
                if (progressBar != null)
                {
                    RemoveProgressBar(ref progressBar);
                }
                else
                {
                    SetGuiEnabled(true);
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
           
        }

        /// <summary>
        /// Always re-enables the GUI first, even when bar is null. The ref parameter lets it null
        /// the caller's field, and every call site passes progressBar.
        /// </summary>
        private void RemoveProgressBar(ref ProgressMessage bar)
        {
            try
            {
                var closed = false;
                SetGuiEnabled(true);
                if (bar != null)
                {
                    bar.Close();
                    bar = null;
                    closed = true;
                }
                // The closed flag tells a close of a real window apart from a call with no window.
                logger.Log(TraceLevel.Info, "RemoveProgressbar: closed=" + closed.ToString());
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        void InitProgressTaskbar()
        {
            // Called from SetGuiEnabled(false) each time a window starts.
            taskBarProgressBar.InitProgressbar(IntPtr.Zero, 0);
        }

        private void OnProgressBarClosingForViewingAvailableNetworks(ProgressClosingReason reason)
        {
            
            try
            {
                logger.Log(TraceLevel.Info, "OnViewAvailableProgressBar closing");
                SetGuiEnabled(true);
                // Only a canceled window triggers the query stop, the event and the information
                // box; any other close only re-enables the GUI.
                if (progressBar != null && progressBar.IsCanceled)
                {
                    // Closed directly, so progressBar keeps its reference until the next start or
                    // removal replaces it.
                    progressBar.Close();
                    mobileCore.StopQueryingAvailableNetworks();
                    var temp = ProgressBarWindowCanceled;
                    if (temp != null)
                    {
                        temp(ProgressbarType.Viewing);
                    }
                    // The box text comes from the message store under the
                    // ProgressViewCancelTimeout key.
                    IQualaliaMessage message = coreGuiSeparation.EnvironmentLanguagesReadMessage(MessageID.ProgressViewCancelTimeout);
                    DisplayInformationMessageInGuiThread(message.Text);
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
           
        }

        private void OnProgressBarClosingForSelecting(ProgressClosingReason reason)
        {
         
            try
            {
                logger.Log(TraceLevel.Info, "Connecting2WanProgressBar closing");
                // A canceled window is removed, which re-enables the GUI inside RemoveProgressBar.
                // Otherwise only the GUI is re-enabled and progressBar is kept.
                if (progressBar != null)
                {
                    progressBar.ProgressBarClosing += OnProgressBarClosingForSelecting;
                    if (progressBar.IsCanceled)
                    {
                        RemoveProgressBar(ref progressBar);
                        return;
                    }
                }
                SetGuiEnabled(true);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
            
        }

        private void OnProgressBarClosingForConnecting(ProgressClosingReason reason)
        {
           
            try
            {
                logger.Log(TraceLevel.Verbose, "ConnectingProgressBar closing");

                SetGuiEnabled(true);
                // Without a window, or when the window was not canceled, the else branch shows a
                // warning instead of raising the event.
                if (progressBar != null && progressBar.IsCanceled)
                {
                    var temp = ProgressBarWindowCanceled;
                    if (temp != null)
                    {
                        temp(ProgressbarType.Connecting);
                    }

                    if (ProgressObserver != null)
                    {
                        // Only a timer expiry is reported to the observer; a user cancel and
                        // ResetTaskFinished are silent, but the observer is dropped in every case.
                        switch (reason)
                        {
                            case ProgressClosingReason.TimerElapsed:
                                ProgressObserver.TimeoutReached();
                                break;
                            case ProgressClosingReason.UserCanceled:
                                
                                break;
                            case ProgressClosingReason.ResetTaskFinished:
                                
                                break;
                        }
                        ProgressObserver = null;
                    }
                    
                }
                else
                {
                    // Display warning message

                    string warningMessage = string.Empty;
                    // Every ServiceType other than WLAN, including Undefined and Dialup, gets the
                    // mobile text.
                    if (ServiceType == ServiceType.WLAN)
                    {
                        warningMessage = StringsResolverProxy.GetString(Strings.ProgressBarConnectingWlanClosed);
                    }
                    else
                    {
                        warningMessage = StringsResolverProxy.GetString(Strings.ProgressBarConnectingMobileClosed);
                    }

                    DisplayWarningMessageInGuiThread(warningMessage);
                    
                }

            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
            
        }

        private void OnProgressBarClosingForDisconnecting(ProgressClosingReason reason)
        {
            
            try
            {
                logger.Log(TraceLevel.Verbose, "DisconnectingProgressBar closing");

                SetGuiEnabled(true);
                // Unlike the Connecting handler, there is no observer to notify here; a cancel
                // only raises the event.
                if (progressBar != null && progressBar.IsCanceled)
                {
                    var temp = ProgressBarWindowCanceled;
                    if (temp != null)
                    {
                        temp(ProgressbarType.Disconnecting);
                    }
                    
                }
                else
                {
                    // Display warning message

                    string warningMessage = string.Empty;
                    // As with connecting, any non-WLAN service falls to the mobile text.
                    if (ServiceType == ServiceType.WLAN)
                    {
                        warningMessage = StringsResolverProxy.GetString(Strings.ProgressBarDisconnectingWlanClosed);
                    }
                    else
                    {
                        warningMessage = StringsResolverProxy.GetString(Strings.ProgressBarDisconnectingMobileClosed);
                    }

                    DisplayWarningMessageInGuiThread(warningMessage);

                }

            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
            
        }

        private void OnSetValues(object sender, EventArgs e)
        {
          
            // Reads the model's current window rather than the sender, so it reports whichever bar
            // is stored in progressBar.
            taskBarProgressBar.SetProgressbar(progressBar.MaxValue, progressBar.CurrentValue);
            
        }

        void StopConnectingWlanProgressBarInGuiThread()
        {
          
            // Closes only a WLAN Connecting bar, but the observer still gets TimeoutReached and is
            // dropped even when nothing was closed.
            logger.Log(TraceLevel.Info, "StopConnectingWlanProgressBarInGuiThread");
            RemoveProgressbar(ProgressbarType.Connecting, ServiceType.WLAN);
            if (ProgressObserver != null)
            {
                ProgressObserver.TimeoutReached();
                ProgressObserver = null;
            }
           
        }

        void DisplayWarningMessageInGuiThread(String message)
        {
           
            // Warnings are shown top-most with a Warning icon. CancelButtonText is left unset, so
            // only the OK text is supplied.
            DisplayMessageArguments arguments = new DisplayMessageArguments(MessageType.MessageBox)
            {
                MessageBoxCaption = coreGuiSeparation.OpcoProfileDisplayApplicationName,
                MessageBoxText = message,
                Icon = MessageBoxIcon.Warning,
                TopMost = true,
                OptionButton1Text = Strings.ButtonOK
            };
            commonDialogs.DisplayMessage(arguments);

        }

        void DisplayInformationMessageInGuiThread(String message)
        {
            
            // Same layout as the warning box, but with an Information icon and not top-most.
            DisplayMessageArguments arguments = new DisplayMessageArguments(MessageType.MessageBox)
            {
                MessageBoxCaption = coreGuiSeparation.OpcoProfileDisplayApplicationName,
                MessageBoxText = message,
                Icon = MessageBoxIcon.Information,
                TopMost = false,
                OptionButton1Text = Strings.ButtonOK
            };
            commonDialogs.DisplayMessage(arguments);
            
        }

        #endregion
    }
}
