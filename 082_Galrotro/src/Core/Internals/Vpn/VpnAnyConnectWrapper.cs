/*
 * Wraps the Cisco AnyConnect COM API as one shared instance that connects, disconnects, submits
 * credentials and forwards client notifications to the caller's RaiseVpnEvent delegate.
 * GetAnyConnectApi creates the instance under a lock. The constructor decides whether this process
 * may drive connections itself, then InitializeAnyConnect creates the COM object, attaches
 * handlers, attaches to the API and collects host names. Connect and disconnect requests run on
 * thread-pool threads. The notification handlers keep currentState and
 * anyConnectAuthenticationPromptInfo, which AnyConnectConnect and
 * SendAuthenticationInfoToAnyConnectApi later read. Any initialization failure leaves vpnApiLib
 * null, and the public members treat that as AnyConnect being unavailable.
 */
namespace Galrotro.Core.Internals.Vpn
{
    using Microsoft.Win32;
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Threading;

    using VpnApiLib;

    using Galrotro.Core.Contracts;
    using Galrotro.LogEngine;
    using Galrotro.DataAccessor;

    internal sealed partial class VpnAnyConnectWrapper
    {
        private const string AnyConnectVpnApi = "Interop.VpnApiLib.dll";
        /// <summary>
        /// Process name of the AnyConnect GUI. It is used both to detect a running GUI and as the
        /// file name started from the installation path.
        /// </summary>
        private const string AnyConnectVpnGui = "vpnui";

        internal static string VpnUiName { get { return VpnAnyConnectWrapper.AnyConnectVpnGui; } }

        internal string[] AnyConnectHosts { get { return this.anyConnectHosts; } }
        /// <summary>
        /// True only when the COM object survived initialization; every failure path sets vpnApiLib
        /// back to null.
        /// </summary>
        internal bool IsAnyConnectAvailble { get { return this.vpnApiLib != null; } }
        internal bool IsAnyConnectConnected { get { return this.vpnApiLib != null && this.vpnApiLib.IsConnected; } }

        /// <summary>
        /// Shared instance handed out by GetAnyConnectApi; vpnLock guards its creation.
        /// </summary>
        private static VpnAnyConnectWrapper singleton = null;
        private static object vpnLock = new object();
        private readonly Logger logger;
        /// <summary>
        /// Receives every VpnMessageArgs built here, including from thread-pool work items, so it
        /// may be invoked off the caller's thread.
        /// </summary>
        private readonly Action<VpnMessageArgs> RaiseVpnEvent;
        /// <summary>
        /// Set by VpnUserPromptNotificationHandler when a CREDENTIALS prompt arrives and read by
        /// SendAuthenticationInfoToAnyConnectApi. While it is null there is nothing to answer.
        /// </summary>
        private IConnectPromptInfo anyConnectAuthenticationPromptInfo;
        /// <summary>
        /// Filled by BuildProfileList and null when no host was found.
        /// </summary>
        private string[] anyConnectHosts;
        /// <summary>
        /// Last state reported by the API, starting as UNKNOWN. It filters repeated notifications
        /// and chooses the branch in AnyConnectConnect.
        /// </summary>
        private VPNState currentState;
        /// <summary>
        /// True only if no vpnui process ran at construction and the settings enable AnyConnect. It
        /// gates connect and disconnect requests and is passed to Attach.
        /// </summary>
        private bool hasFullCapabilities;
        private bool isAnyConnectAttached;
        /// <summary>
        /// Prevents queueing a second disconnect while one is pending. It is cleared in the finally
        /// block of SendDisconnectRequestToAnyConnectApi.
        /// </summary>
        private bool isDisconnectInProgress;
        private VpnApi vpnApiLib;

        private VpnAnyConnectWrapper(Logger logger, Action<VpnMessageArgs> raiseVpnEvent)
        {
            if (this.isAnyConnectAttached) { return; }
            this.isAnyConnectAttached = true;
            this.anyConnectHosts = null;
            this.currentState = VPNState.UNKNOWN;

            try
            {
                this.logger = logger;
                this.RaiseVpnEvent = raiseVpnEvent;

                // A running GUI turns full capabilities off whatever the setting says. Otherwise
                // the UseCiscoAnyConnectVPN setting decides.
                Process[] vpnUi = Process.GetProcessesByName(VpnAnyConnectWrapper.AnyConnectVpnGui);
                if (vpnUi.Length == 0)
                {
                    this.hasFullCapabilities = MisaliaSettings.Profile.VPN.UseCiscoAnyConnectVPN;
                }
                else
                {
                    this.hasFullCapabilities = false;
                    vpnUi[0].Dispose();
                }

                this.InitializeAnyConnect();
            }
            catch (Exception ex)
            {
                // Any failure, including in the settings lookup, is logged and leaves the API
                // unavailable, so construction never throws.
                logger.Log(TraceLevel.Error, ex);
                this.vpnApiLib = null;
            }
        }

        /// <summary>
        /// Detaches the handlers and the API when the instance is collected. Errors are swallowed
        /// because an exception escaping a finalizer ends the process.
        /// </summary>
        ~VpnAnyConnectWrapper()
        {
            try
            {
                if (this.vpnApiLib != null)
                {
                    AnyConnectHandlerDetach();
                    vpnApiLib.Detach();
                    vpnApiLib = null;
                }
            }
            catch (Exception) {}
        }

        /// <summary>
        /// Only the first call's logger and raiseVpnEvent are used; later arguments are ignored.
        /// The null check sits inside the lock, so two concurrent first calls still create one
        /// instance.
        /// </summary>
        internal static VpnAnyConnectWrapper GetAnyConnectApi(Logger logger, Action<VpnMessageArgs> raiseVpnEvent)
        {
            lock (VpnAnyConnectWrapper.vpnLock)
            {
                if (VpnAnyConnectWrapper.singleton == null) { VpnAnyConnectWrapper.singleton = new VpnAnyConnectWrapper(logger, raiseVpnEvent); }
            }
            return VpnAnyConnectWrapper.singleton;
        }

        /// <summary>
        /// With full capabilities and a live API, it queues SendConnectRequestToAnyConnectApi and
        /// returns at once. Otherwise a last state of DISCONNECTED or RECONNECTING raises
        /// VpnIsAlreadyRunning for the Common client type, and any other state tries to raise the
        /// GUI. The foreground result is not used.
        /// </summary>
        internal void AnyConnectConnect()
        {
            if (this.hasFullCapabilities && this.vpnApiLib != null)
            {
                this.logger.Log(TraceLevel.Info, "ConnectVpn: Connecting VPN AnyConnect VPN.");
                ThreadPool.QueueUserWorkItem(notused =>
                {
                    this.SendConnectRequestToAnyConnectApi();
                });
                return;
            }

            if (this.currentState == VPNState.DISCONNECTED || this.currentState == VPNState.RECONNECTING)
            {
                VpnMessageArgs vpnMessageArgsKO = new VpnMessageArgs
                {
                    clientType = Contracts.ClientType.Common,
                    Message = VpnMessageEnum.VpnIsAlreadyRunning
                };
                this.RaiseVpnEvent(vpnMessageArgsKO);
            }
            else
            {
                this.logger.Log(TraceLevel.Info, "ConnectVpn: Bring AnyConnect GUI into forground.");
                this.BringAnyConnectIntoForeground();
            }
        }

        private string AnyConnectInstallationPath()
        {
            // Registry.GetValue returns null when the key is missing, and the default empty string
            // when the value is missing. The as-cast also gives null for a non-string value, so
            // callers test with IsNullOrEmpty.
            string installationPath = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Cisco\Cisco AnyConnect Secure Mobility Client", "InstallPathWithSlash", string.Empty) as string;
            return installationPath;
        }

        /// <summary>
        /// Raises the GUI by starting vpnui again. If a GUI process runs, its own executable is
        /// started; otherwise, without full capabilities, vpnui is started from the installation
        /// path. Returns true only when Process.Start returns null, which it does when no new
        /// process is started. Returns false when a process was started, when nothing was tried, or
        /// when any exception occurs.
        /// </summary>
        private bool BringAnyConnectIntoForeground()
        {
            try
            {
                // Check whether there is such a process already running
                Process[] processesvpng = Process.GetProcessesByName(VpnAnyConnectWrapper.AnyConnectVpnGui);
                var processvpngui = (processesvpng.Length > 0) ? processesvpng[0] : null;

                // This VPN version is run as a standalone user space apllication. 
                // It is needed to start a new instance of the process with its filename (that is exactly its path).
                if (null != processvpngui)
                {
                    // Reading MainModule can throw for a process this one may not inspect; the
                    // catch below turns that into false.
                    if (!string.IsNullOrEmpty(processvpngui.MainModule.FileName))
                    {
                        var newpr = Process.Start(processvpngui.MainModule.FileName);
                        if (null != newpr)
                        {
                            newpr.Dispose();
                            return false;
                        }
                        else
                        {
                            return true;
                        }
                    }
                    else
                    {
                        processvpngui.Dispose();
                    }
                }

                #region Start vpnui from the AnyConnect installation path

                // With full capabilities, nothing is started from the installation path.
                if (hasFullCapabilities)
                {
                    return false;
                }

                string installationPath = this.AnyConnectInstallationPath();
                if (!string.IsNullOrEmpty(installationPath))
                {
                    var exePath = Path.Combine(installationPath, VpnAnyConnectWrapper.AnyConnectVpnGui);
                    var newpr = Process.Start(exePath);
                    if (null != newpr)
                    {
                        newpr.Dispose();
                        return false;
                    }
                    return true;
                }

                #endregion

                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// HostNames is indexed from 1, so entries 1..Count are copied to 0..Count-1; three hosts
        /// land in anyConnectHosts[0] to [2]. Without host names, the single DefaultHostName is
        /// used, and with neither the array stays null.
        /// </summary>
        private void BuildProfileList()
        {
            var profileList = vpnApiLib.HostNames;
            if (null != profileList && profileList.Count != 0)
            {
                anyConnectHosts = new string[profileList.Count];
                for (int i = 1; i <= profileList.Count; i++)
                {
                    anyConnectHosts[i - 1] = profileList[i];
                }
            }
            else if (!String.IsNullOrEmpty(vpnApiLib.DefaultHostName))
            {
                anyConnectHosts = new string[1];
                anyConnectHosts[0] = vpnApiLib.DefaultHostName;
            }
            else
            {
                this.logger.Log(TraceLevel.Verbose, "Cisco AnyConnect VPN is not available. No Hosts found !");
                anyConnectHosts = null;
                return;
            }
        }

        private void InitializeAnyConnect()
        {
            logger.Log(TraceLevel.Info, "InitializeAnyConnect");

            string operation = string.Empty;

            try
            {
                // operation records the step in progress so the log line names where a failure
                // happened.
                operation = "\"new VpnApiClass()\"";
                // Mono: COM activation ends the process on x86-64 (see README): the class counts as not registered.
                if (Type.GetType("Mono.Runtime") != null)
                {
                    throw new System.Runtime.InteropServices.COMException("Class not registered", -2147221164);
                }
                // The COM object is created from its class ID through Activator rather than
                // through an interop class constructor.
                this.vpnApiLib = (VpnApi)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("C15C0F4F-DDFB-4591-AD53-C9A71C9C15C0")));

                AnyConnectHandlerAttach();

                operation = "Attatch()";
                vpnApiLib.Attach(false, false, this.hasFullCapabilities, true);

                operation = "BuildProfileList()";
                BuildProfileList();
            }
            catch (System.Runtime.InteropServices.COMException comException)
            {
                // This is the "Class not registered" code, the same one thrown above for Mono. It
                // is logged only at Info, while other COM errors are logged as warnings.
                if (comException.ErrorCode == -2147221164)
                {
                    logger.Log(TraceLevel.Info, operation + ": " + comException.Message);
                }
                else
                {
                    logger.Log(TraceLevel.Warning, comException, operation);
                }
                this.vpnApiLib = null;
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Warning, ex, operation);
                this.vpnApiLib = null;
            }

            logger.Log(TraceLevel.Info, "InitializeAnyConnect exit");
        }

        /// <summary>
        /// Tries DefaultHostName once if it is set; otherwise tries each host in anyConnectHosts in
        /// order until ConnectVpn returns without an exception. Each failed attempt waits 500 ms.
        /// If the last attempt failed, it raises ConnectFailed.
        /// </summary>
        private void SendConnectRequestToAnyConnectApi()
        {
            try
            {
                if (this.vpnApiLib != null)
                {
                    bool bShouldRaiseTimoutVPNStatus = false;

                    if (!string.IsNullOrEmpty(this.vpnApiLib.DefaultHostName))
                    {
                        try
                        {
                            string hostUrl = vpnApiLib.DefaultHostName;
                            logger.Log(TraceLevel.Verbose, "VpnWrapper. Connecting to Cisco AnyConnect VPN. Host " + hostUrl);
                            vpnApiLib.ConnectVpn(hostUrl);
                            // A successful request returns without raising anything; the
                            // connection outcome is reported later through
                            // VpnStateNotificationHandler.
                            return;
                        }
                        catch (Exception ex)
                        {
                            logger.Log(TraceLevel.Verbose, ex);
                            Thread.Sleep(500);
                            bShouldRaiseTimoutVPNStatus = true;
                        }
                    }
                    else
                    {
                        for (int i = 0; i < anyConnectHosts.Length; i++)
                        {
                            try
                            {
                                string hostUrl = anyConnectHosts[i];
                                // The flag is reset before each attempt, so it ends true only if
                                // every host threw. With hosts A and B, a failure on A followed by
                                // success on B raises no failure event.
                                bShouldRaiseTimoutVPNStatus = false;
                                logger.Log(TraceLevel.Verbose, "VpnWrapper. Connecting to Cisco AnyConnect VPN. Host " + hostUrl);
                                vpnApiLib.ConnectVpn(hostUrl);
                                break;
                            }
                            catch
                            {
                                Thread.Sleep(500);
                                bShouldRaiseTimoutVPNStatus = true;
                            }
                        }
                    }
                    
                    if (bShouldRaiseTimoutVPNStatus)
                    {
                        VpnMessageArgs vpnMessageArgsTO = new VpnMessageArgs
                        {
                            clientType = Contracts.ClientType.CiscoAnyConnect,
                            eventType = VpnEventType.ConnectFailed,
                            Message = VpnMessageEnum.VpnConnectionFailed
                        };
                        this.RaiseVpnEvent(vpnMessageArgsTO);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Does nothing without full capabilities or while a disconnect is pending.
        /// </summary>
        internal void AnyConnectDisconnect()
        {
            if (this.hasFullCapabilities && !this.isDisconnectInProgress)
            {
                this.isDisconnectInProgress = true;
                ThreadPool.QueueUserWorkItem(notused =>
                {
                    this.SendDisconnectRequestToAnyConnectApi();
                });
            }
        }

        /// <summary>
        /// Fills every Prompt_Input entry with user and every Prompt_Password entry with pass,
        /// using 1-based indexes, then submits. Other entry types keep their values. The stored
        /// prompt is not cleared here, and errors are logged rather than thrown.
        /// </summary>
        internal void SendAuthenticationInfoToAnyConnectApi(string user, string pass)
        {
            if (this.vpnApiLib != null)
            {
                try
                {
                    if (null == this.anyConnectAuthenticationPromptInfo) { return; }

                    for (int i = 1; i <= this.anyConnectAuthenticationPromptInfo.CountPromptEntry; i++)
                    {
                        IPromptEntry pr = (IPromptEntry)this.anyConnectAuthenticationPromptInfo.PromptEntries[i];
                        if (pr.PromptType == PromptType.Prompt_Input)
                        {
                            pr.Value = user;
                        }
                        else if (pr.PromptType == PromptType.Prompt_Password)
                        {
                            pr.Value = pass;
                        }
                    }
                    this.vpnApiLib.UserSubmit();
                }
                catch (Exception ex)
                {
                    logger.Log(TraceLevel.Error, ex);
                }
            }
        }

        private void SendDisconnectRequestToAnyConnectApi()
        {
            try
            {
                if (this.vpnApiLib != null) { vpnApiLib.DisconnectVpn(); }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
            finally { this.isDisconnectInProgress = false; }
        }

        private void VpnBannerNotificationHandler(string strBannerMessage)
        {
            logger.Log(TraceLevel.Verbose, "VpnBannerNotificationHandler: strBannerMessage=" + strBannerMessage);
        }

        private void VpnExitNotificationHandler(string strExitMessage, int exitCode)
        {
            logger.Log(TraceLevel.Verbose, "VpnExitNotificationHandler: strExitMessage=" + strExitMessage + ", exitCode" + exitCode);
        }

        private void VpnNoticeNotificationHandler(string noticeString, MessageType eMessageType)
        {
            try
            {
                TraceLevel logLevel;
                // Info notices are logged as Verbose, Status notices as Info, Warn and Error
                // notices as Warning, and any other type as Info.
                switch (eMessageType)
                {
                    default:
                        logLevel = TraceLevel.Info;
                        break;
                    case MessageType.MsgType_Info:
                        logLevel = TraceLevel.Verbose;
                        break;
                    case MessageType.MsgType_Status:
                        logLevel = TraceLevel.Info;
                        break;
                    case MessageType.MsgType_Warn:
                    case MessageType.MsgType_Error:
                        logLevel = TraceLevel.Warning;
                        break;
                }
                logger.Log(logLevel, "VpnNoticeNotificationHandler: noticeString=" + noticeString);
                // Only error notices are examined; a service failure is reported to callers as a
                // failed connection.
                if(MessageType.MsgType_Error != eMessageType) { return; }
                // String.Contains compares case-sensitively, so only this exact wording of the
                // service-failure notice triggers the event.
                if(noticeString.Contains("The VPN Service has failed"))
                {
                    VpnMessageArgs vpnMessageArgsKO = new VpnMessageArgs
                    {
                        clientType = ClientType.CiscoAnyConnect,
                        eventType = VpnEventType.ConnectFailed,
                        Message = VpnMessageEnum.VpnConnectionFailed
                    };
                    this.RaiseVpnEvent(vpnMessageArgsKO);
                }
            }
            catch (Exception ex) { logger.Log(TraceLevel.Error, ex); }
        }

        private void VpnServiceReadyNotificationHandler()
        {
            logger.Log(TraceLevel.Verbose, "VpnServiceReadyNotificationHandler:");
        }

        private void VpnStateNotificationHandler(VPNState eState, string stateString)
        {
            try
            {
                logger.Log(TraceLevel.Verbose,
                    "VpnStateNotificationHandler: currentState=" + this.currentState + ", eState=" + eState + ", " + stateString);

                // A repeated state is dropped, so subscribers see each transition once.
                if (this.currentState == eState) { return; }

                // The new state is stored even when it falls outside the listed cases, so
                // AnyConnectConnect decides on it too.
                this.currentState = eState;
                VpnEventType evType = VpnEventType.StatusChanged;
                switch (eState)
                {
                    case VPNState.CONNECTED:
                    case VPNState.PAUSING:
                    case VPNState.CONNECTING:
                    case VPNState.RECONNECTING:
                    case VPNState.DISCONNECTING:
                    case VPNState.DISCONNECTED:
                        // PAUSING counts as connected only while the API still reports a
                        // connection; every other listed state is sent as StatusChanged.
                        if (eState == VPNState.CONNECTED || (eState == VPNState.PAUSING && vpnApiLib.IsConnected))
                        {
                            evType = VpnEventType.StatusIsConnected;
                        }
                        VpnMessageArgs Args = new VpnMessageArgs
                        {
                            clientType = Contracts.ClientType.CiscoAnyConnect,
                            eventType = evType
                        };
                        this.RaiseVpnEvent(Args);
                        break;
                    default:
                        logger.Log(TraceLevel.Warning, "VpnStateNotificationHandler: eState=" + eState);
                        break;
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Only CREDENTIALS prompts are acted on; other prompt types are just logged. The prompt is
        /// stored before the message is built, so it can still be answered if building fails.
        /// </summary>
        private void VpnUserPromptNotificationHandler(IConnectPromptInfo connectPromptInfo)
        {
            if (connectPromptInfo == null)
            {
                logger.Log(TraceLevel.Error, "VpnUserPromptNotificationHandler: connectPromptInfo=null");
                return;
            }

            logger.Log(TraceLevel.Verbose,
                "VpnUserPromptNotificationHandler: connectPromptInfo.ConnectPromptType=" + connectPromptInfo.ConnectPromptType);

            if (connectPromptInfo.ConnectPromptType == ConnectPromptType.CREDENTIALS)
            {
                this.anyConnectAuthenticationPromptInfo = connectPromptInfo;
                try
                {
                    UserPromptInfo userPromptInfo = new UserPromptInfo();
                    userPromptInfo.Message = connectPromptInfo.Message;
                    if (connectPromptInfo.PromptEntries != null)
                    {
                        // The array has one slot per entry, and non-input entries leave theirs
                        // null. Entries input "u" and password give UserNames = {"u", null}.
                        userPromptInfo.UserNames = new string[connectPromptInfo.CountPromptEntry];
                        // The prompt entries collection is indexed from 1.
                        for (int i = 1; i <= connectPromptInfo.CountPromptEntry; i++)
                        {
                            IPromptEntry entry = (IPromptEntry)connectPromptInfo.PromptEntries[i];
                            if (entry.PromptType == PromptType.Prompt_Input)
                            {
                                userPromptInfo.UserNames[i - 1] = entry.Value;
                            }
                        }
                    }
                    VpnMessageArgs vpnMessageArgs = new VpnMessageArgs
                    {
                        clientType = ClientType.CiscoAnyConnect,
                        eventType = VpnEventType.UserPromptCredentials,
                        userPromptInfo = userPromptInfo
                    };
                    this.RaiseVpnEvent(vpnMessageArgs);
                }
                catch (Exception e)
                {
                    // Failures while building the prompt message are written to the console, not
                    // to the logger.
                    Console.WriteLine(e);
                }
            }
        }

        private void VpnWebLaunchHostNotificationHandler(string strActiveHost)
        {
            logger.Log(TraceLevel.Verbose, "VpnWebLaunchHostNotificationHandler: strActiveHost=" + strActiveHost);
        }

        private void VpnWMHintNotificationHandler(WMHint eHint, WMHintReason eReason)
        {
            logger.Log(TraceLevel.Verbose, "VpnWMHintNotificationHandler: eHint=" + eHint + ", eReason" + eReason);
        }
    }
}
