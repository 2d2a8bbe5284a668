/*
 * Wraps the VpnApiLib client API in one lazily created instance that connects, disconnects and
 * answers login prompts, reporting results through a callback supplied by the owner. Construction
 * decides whether this process may drive connections: the setting must be on and no vpnui process
 * may be running. It then creates and attaches the VpnApiClass and collects host names. Any
 * failure leaves vpnApiLib null, which most members treat as unavailable. Connect and disconnect
 * requests run on thread-pool threads, and the notification handlers turn state changes, notices
 * and authentication prompts into VpnMessageArgs for the callback.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Microsoft.Win32;
using Galrotro.Core.Contracts;
using Galrotro.DataAccessor;
using Galrotro.LogEngine;
using VpnApiLib;
using System.IO;
using VPNState = VpnApiLib.VPNState;

namespace Galrotro.Vpn
{
    /// <summary>
    /// Wrapper class around the Cisco AnyConnect VpnApi.
    /// The class is singleton (internal static VpnAnyConnectWrapper GetAnyConnectApi)
    /// </summary>
    internal sealed partial class VpnAnyConnectWrapper
    {
        #region Members

        #region Constants

        /// <summary>
        /// Constant representing the AnyConnect Connection Process API Interop.
        /// </summary>
        private const string AnyConnectVpnApi = "Interop.VpnApiLib.dll";

        /// <summary>
        /// Constant representing the AnyConnect Connection Process Name.
        /// </summary>
        private const string AnyConnectVpnGui = "vpnui";

        #endregion

        #region Private readonly members

        /// <summary>
        /// The executing objects logger.
        /// </summary>
        private readonly Logger logger;

        /// <summary>
        /// Owner's callback; connect failures, state changes and authentication prompts are all
        /// reported through it.
        /// </summary>
        private readonly Action<VpnMessageArgs> RaiseVpnEvent;

        #endregion

        #region Private static members

        /// <summary>
        /// Member represents the instance of VpnAnyConnectWrapper.
        /// </summary>
        private static VpnAnyConnectWrapper singelton = null;

        #endregion

        #region Private readonly static members

        /// <summary>
        /// Object for main thread syncronization
        /// </summary>
        private readonly static object vpnLock = new object();

        #endregion

        #region Private members

        /// <summary>
        /// Last authentication prompt stored by VpnUserPromptNotificationHandler.
        /// SendAuthenticationInfoToAnyConnectApi fills and submits it, and does nothing while it is
        /// null.
        /// </summary>
        private IConnectPromptInfo anyConnectAuthenticationPromptInfo;

        /// <summary>
        /// Hosts collected by BuildProfileList, null when none were found.
        /// SendConnectRequestToAnyConnectApi tries them in order when there is no default host.
        /// </summary>
        private string[] anyConnectHosts;

        /// <summary>
        /// Last state taken from a state notification. VpnStateNotificationHandler uses it to drop
        /// repeats, and AnyConnectConnect uses it to choose between raising an error and showing
        /// the GUI.
        /// </summary>
        private VPNState currentState;

        /// <summary>
        /// True only when the setting was on and no vpnui process existed at construction. It gates
        /// connect and disconnect through the API and is passed to Attach.
        /// </summary>
        private bool hasFullCapabilities;

        private bool isAnyConnectAttached;

        /// <summary>
        /// Set when a disconnect is queued and cleared in SendDisconnectRequestToAnyConnectApi's
        /// finally block, so repeated calls do not queue a second request.
        /// </summary>
        private bool isDisconnectInProgress;

        /// <summary>
        /// Null when creation, attach or host collection failed. IsAnyConnectAvailble and the
        /// request methods check it.
        /// </summary>
        private VpnApiClass vpnApiLib;

        #endregion

        #endregion

        #region Constructor / Destructor

        /// <summary>
        /// Failures are logged and vpnApiLib is set to null instead of throwing, so the instance
        /// still exists and simply reports the client as unavailable.
        /// </summary>
        private VpnAnyConnectWrapper(Logger logger, Action<VpnMessageArgs> raiseVpnEvent)
        {
            if (isAnyConnectAttached)
                return;

            isAnyConnectAttached = true;
            this.anyConnectHosts = null;
            // With -1 stored, AnyConnectConnect's check for Disconnected_0 or InitializeFailure_2
            // fails until a state notification arrives, so before then it takes the foreground
            // branch.
            this.currentState = (VPNState)(-1);

            try
            {
                this.logger = logger;
                this.RaiseVpnEvent = raiseVpnEvent;

                // Example: setting on and no vpnui process gives full capabilities. If vpnui is
                // already running, it is false, and connect requests go to the foreground path
                // instead of the API.
                this.hasFullCapabilities =
                    MisaliaSettings.Profile.VPN.UseCiscoAnyConnectVPN
                    && Process.GetProcessesByName(VpnAnyConnectWrapper.AnyConnectVpnGui).Length == 0;

                this.InitializeAnyConnect();
            }
            catch (Exception error)
            {
                logger.Log(TraceLevel.Error, error);

                // connect to Cisco AnyConnect failed !!!.
                this.vpnApiLib = null;
            }
        }

        /// <summary>
        /// Detaches handlers and the API if they exist. Exceptions are swallowed because one
        /// escaping a finalizer would end the process.
        /// </summary>
        ~VpnAnyConnectWrapper()
        {
            try
            {
                if (vpnApiLib != null)
                {
                    AnyConnectHandlerDetach();
                    this.vpnApiLib.Detach();
                    this.vpnApiLib = null;
                }
            }
            catch (Exception){}
        }

        /// <summary>
        /// GetAnyConnectApi: Gets the instance of the wrapper class singletons
        /// </summary>
        /// <returns>Instance of the wrapper class singletons</returns>
        internal static VpnAnyConnectWrapper GetAnyConnectApi(Logger logger, Action<VpnMessageArgs> raiseVpnEvent)
        {
            // The lock lets only the first caller create the instance. Later calls get that same
            // instance, and their logger and callback arguments are ignored.
            lock (vpnLock)
            {
                if (singelton == null)
                {
                    singelton = new VpnAnyConnectWrapper(logger, raiseVpnEvent);
                }
            }
            return (singelton);
        }

        #endregion

        #region Properties

        internal static string VpnUiName
        {
            get
            {
                return VpnAnyConnectWrapper.AnyConnectVpnGui;
            }
        }

        internal string[] AnyConnectHosts
        {
            get { return this.anyConnectHosts; }
        }

        /// <summary>
        /// True while vpnApiLib is set, that is, when InitializeAnyConnect succeeded.
        /// </summary>
        internal bool IsAnyConnectAvailble
        {
            get
            {
                return (this.vpnApiLib != null);
            }
        }

        internal bool IsAnyConnectConnected
        {
            get
            {
                return this.vpnApiLib != null && this.vpnApiLib.IsConnected;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// With full capabilities and a live API, the connect runs on a thread-pool thread and this
        /// returns at once; the outcome arrives later as events. Otherwise the last known state
        /// decides between reporting that no client is available and bringing the vpnui window
        /// forward.
        /// </summary>
        internal void AnyConnectConnect()
        {
            if (this.hasFullCapabilities && this.vpnApiLib != null)
            {
                this.logger.Log(TraceLevel.Info, "ConnectVpn: Connecting VPN AnyConnect VPN.");
                ThreadPool.QueueUserWorkItem(notused => SendConnectRequestToAnyConnectApi());
            }
            else
            {
                VpnMessageArgs args;

                // When AnyConnect is not available - raise Error_13500_No_Vpn_Client
                if (this.currentState == VPNState.Disconnected_0 || this.currentState == VPNState.InitializeFailure_2)
                {
                    args = new VpnMessageArgs();
                    // The error is reported with ClientType.Microsoft, not AnyConnect.
                    args.clientType = ClientType.Microsoft;
                    args.Message = VpnMessageEnum.Error_13500_No_Vpn_Client;
                    this.RaiseVpnEvent(args);
                }
                else
                {
                    this.logger.Log(TraceLevel.Info, "ConnectVpn: Bring AnyConnect GUI into forground.");
                    this.BringAnyConnectIntoForeground();
                }
            }
        }

        /// <summary>
        /// Does nothing without full capabilities or while an earlier disconnect is still pending.
        /// </summary>
        internal void AnyConnectDisconnect()
        {
            if (this.hasFullCapabilities && isDisconnectInProgress == false)
            {
                isDisconnectInProgress = true;
                ThreadPool.QueueUserWorkItem(notused => SendDisconnectRequestToAnyConnectApi());
            }
        }

        /// <summary>
        /// Fills every username entry with user and every password entry with pass in the stored
        /// prompt, leaves other entries as they are, then submits. Entries are read at 1 to
        /// CountPromptEntry, the same indexing the prompt handler uses. Errors are logged, not
        /// thrown.
        /// </summary>
        internal void SendAuthenticationInfoToAnyConnectApi(string user, string pass)
        {
            if (this.vpnApiLib != null)
            {
                try
                {
                    if (this.anyConnectAuthenticationPromptInfo == null)
                    {
                        return;
                    }

                    for (int i = 1; i <= anyConnectAuthenticationPromptInfo.CountPromptEntry; i++)
                    {
                        IPromptEntry iPromptEntry = (IPromptEntry)this.anyConnectAuthenticationPromptInfo.PromptEntries[i];
                        //for index value 0, it is already selected as default for the vpn
                        if (iPromptEntry.PromptType == PromptType.VPN_GM_USERNAME)
                        {
                            iPromptEntry.Value = user;
                        }
                        else if (iPromptEntry.PromptType == PromptType.VPN_GM_PASSWORD)
                        {
                            iPromptEntry.Value = pass;
                        }
                    }

                    this.vpnApiLib.UserSubmit();
                }
                catch (Exception error)
                {
                    this.logger.Log(TraceLevel.Error, error);
                }
            }
        }

        /// <summary>
        /// Returns null when the key is missing and empty when the value is missing, so callers
        /// test with IsNullOrEmpty.
        /// </summary>
        private string AnyConnectInstallationPath()
        {
            string installPath = Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Cisco\\Cisco AnyConnect Secure Mobility Client", "InstallPathWithSlash", string.Empty) as string;
            return installPath;
        }

        /// <summary>
        /// Returns true once a start was issued. If a vpnui process runs, its own executable is
        /// started again by path. Without full capabilities, vpnui is launched from the install
        /// directory. Any exception, including one from reading MainModule, gives false.
        /// </summary>
        private bool BringAnyConnectIntoForeground()
        {
            try
            {
                Process[] processes = Process.GetProcessesByName(VpnAnyConnectWrapper.AnyConnectVpnGui);
                if (processes.Length > 0)
                {
                    Process process = processes[0];
                    if (process != null && string.IsNullOrEmpty(process.MainModule.FileName) == false)
                    {
                        Process.Start(process.MainModule.FileName);
                        return true;
                    }
                }

                if (this.hasFullCapabilities == false)
                {
                    // Start Cisco AnyConnect Client UI
                    string installPath = this.AnyConnectInstallationPath();
                    if (string.IsNullOrEmpty(installPath) == false)
                    {
                        Process.Start(Path.Combine(installPath, AnyConnectVpnGui));
                        return true;
                    }
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The client's host collection is read from index 1, so entries 1 to Count land at 0 to
        /// Count−1. Example: three names give anyConnectHosts[0..2]. With no list, DefaultHostName
        /// alone is used, and with neither the array is null.
        /// </summary>
        private void BuildProfileList()
        {
            IStringCollection hostNames = this.vpnApiLib.HostNames;
            if (hostNames != null && hostNames.Count != 0)
            {
                this.anyConnectHosts = new string[hostNames.Count];
                for (int i = 1; i <= hostNames.Count; i++)
                {
                    this.anyConnectHosts[i - 1] = hostNames[i];
                }
            }
            else
            {
                // Some AnyConnect Clients does not provide the list of hosts
                // - default to the single host
                if (!string.IsNullOrEmpty(this.vpnApiLib.DefaultHostName))
                {
                    this.anyConnectHosts = new string[1];
                    this.anyConnectHosts[0] = this.vpnApiLib.DefaultHostName;
                }
                else
                {
                    logger.Log(TraceLevel.Verbose, "Cisco AnyConnect VPN is not available. No Hosts found !");
                    this.anyConnectHosts = null;
                }
            }
        }

        /// <summary>
        /// method names the step in progress, so the warning log shows where creation, attach or
        /// host collection failed. A failure in AnyConnectHandlerAttach is logged under the
        /// creation label.
        /// </summary>
        private void InitializeAnyConnect()
        {
            string method = string.Empty;

            try
            {
                method = "\"new VpnApiClass()\"";
                this.vpnApiLib = new VpnApiClass();
                AnyConnectHandlerAttach();

                // Client Notifications Attach()
                method = "Attatch()";
                // The third argument passes hasFullCapabilities to the client.
                vpnApiLib.Attach(false, false, this.hasFullCapabilities, true);

                method = "BuildProfileList()";
                this.BuildProfileList();
            }
            catch (Exception e)
            {
                this.logger.Log(System.Diagnostics.TraceLevel.Warning, e, method);

                //Cisco AnyConnect VPN is not available !!!".
                this.vpnApiLib = null;
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. A default host gets one attempt. Otherwise hosts are tried
        /// in order until ConnectVpn returns without throwing, with a 500 ms pause after each
        /// failure. Success only means no exception; the real state arrives through
        /// VpnStateNotificationHandler.
        /// </summary>
        private void SendConnectRequestToAnyConnectApi()
        {
            if (this.vpnApiLib != null)
            {
                bool shouldRaiseFailed = false;
                if (!string.IsNullOrEmpty(this.vpnApiLib.DefaultHostName))
                {
                    string hostName = string.Empty;
                    try
                    {
                        hostName = this.vpnApiLib.DefaultHostName;
                        logger.Log(TraceLevel.Verbose, "VpnWrapper. Connecting to Cisco AnyConnect VPN. Host " + hostName);
                        this.vpnApiLib.ConnectVpn(hostName);
                    }
                    catch (Exception e)
                    {
                        logger.Log(TraceLevel.Verbose, e);
                        Thread.Sleep(500);
                        shouldRaiseFailed = true;
                    }
                }
                else
                {
                    for (int i = 0; this.anyConnectHosts != null && i < this.anyConnectHosts.Length; i++)
                    {
                        string hostName = string.Empty;
                        try
                        {
                            // Try to connect to AnyConnect
                            hostName = this.anyConnectHosts[i];
                            // Resetting the flag on every attempt means only the last attempt
                            // counts. Example: A throws and B returns, so no failure event. If A,
                            // B and C all throw, Error_51402 is raised. With no hosts at all,
                            // nothing is tried and nothing is raised.
                            shouldRaiseFailed = false;
                            logger.Log(TraceLevel.Verbose, "VpnWrapper. Connecting to Cisco AnyConnect VPN. Host " + hostName);
                            this.vpnApiLib.ConnectVpn(hostName);
                            break;
                        }
                        catch
                        {
                            Thread.Sleep(500);
                            shouldRaiseFailed = true;
                            continue;
                        }
                    }
                }

                if (shouldRaiseFailed)
                {
                    var eventMessage = new VpnMessageArgs()
                    {
                        clientType = ClientType.AnyConnect,
                        eventType = VpnEventType.Failed,
                        Message = VpnMessageEnum.Error_51402_Could_Not_Connect_Vpn
                    };

                    this.RaiseVpnEvent(eventMessage);
                }
            }
        }

        /// <summary>
        /// The finally block clears the flag even when the API is null or DisconnectVpn throws, so
        /// AnyConnectDisconnect can queue again.
        /// </summary>
        private void SendDisconnectRequestToAnyConnectApi()
        {
            try
            {
                if (this.vpnApiLib != null)
                {
                    this.vpnApiLib.DisconnectVpn();
                }
            }
            catch (Exception error)
            {
                this.logger.Log(TraceLevel.Error, error);
            }
            finally
            {
                this.isDisconnectInProgress = false;
            }
        }

        //Implements the OnVpnBannerNotification handler
        private void VpnBannerNotificationHandler(string strBannerMessage)
        {
            this.logger.Log(TraceLevel.Verbose, "VpnBannerNotificationHandler: strBannerMessage=" + strBannerMessage);
        }

        //Implements the OnVpnExitNotification handler
        private void VpnExitNotificationHandler(string strExitMessage, int exitCode)
        {
            this.logger.Log(TraceLevel.Verbose, "VpnExitNotificationHandler: strExitMessage=" + strExitMessage + ", exitCode" + exitCode);
        }


        //Implements the OnVpnNoticeNotification handler 
        private void VpnNoticeNotificationHandler(string noticeString, MessageType eMessageType)
        {
            try
            {
                TraceLevel messageTraceLevel;
                switch (eMessageType)
                {
                    case MessageType.VPN_ERROR:
                    case MessageType.VPN_SEVERE_ERROR:
                        messageTraceLevel = TraceLevel.Warning;
                        break;

                    case MessageType.VPN_WARN:
                        messageTraceLevel = System.Diagnostics.TraceLevel.Verbose;
                        break;

                    default:
                        messageTraceLevel = TraceLevel.Info;
                        break;
                }

                this.logger.Log(messageTraceLevel, "VpnNoticeNotificationHandler: noticeString=" + noticeString);

                // Cisco AnyConnect crushed when core VPN service died
                if (eMessageType == VpnApiLib.MessageType.VPN_ERROR && noticeString.Contains("The VPN Service has failed"))
                {
                    var eventMessage = new VpnMessageArgs()
                    {
                        eventType = VpnEventType.Failed,
                        Message = VpnMessageEnum.Error_51402_Could_Not_Connect_Vpn,
                        clientType = ClientType.AnyConnect
                    };
                    this.RaiseVpnEvent(eventMessage);
                }
            }
            catch (Exception error)
            {
                this.logger.Log(TraceLevel.Error, error);
            }
        }

        //Implements the OnVpnServiceReadyNotification handler
        private void VpnServiceReadyNotificationHandler()
        {
            this.logger.Log(TraceLevel.Verbose, "VpnServiceReadyNotificationHandler:");
        }

        //Implements the OnVpnStateNotification handler  
        private void VpnStateNotificationHandler(VPNState eState, string stateString)
        {
            try
            {
                this.logger.Log(System.Diagnostics.TraceLevel.Verbose, "VpnStateNotificationHandler: currentState=" + this.currentState + ", eState=" + eState + ", " + stateString);

                if (this.currentState == eState)
                {
                    return;
                }

                this.currentState = eState;

                VpnEventType vpnEventType = VpnEventType.Disconnected;

                switch (eState)
                {
                    case VPNState.Connecting_1:
                        vpnEventType = VpnEventType.Connected;
                        break;

                    case VPNState.Connected_5:
                        if (false == this.vpnApiLib.IsConnected)
                        {
                            break;
                        }
                        vpnEventType = VpnEventType.Connected;
                        break;

                    case VPNState.Disconnected_0:
                    case VPNState.InitializeFailure_2:
                    case VPNState.Disconnecting_3:
                    case VPNState.Reconnecting_4:
                        break;

                    default:
                        this.logger.Log(TraceLevel.Warning, "VpnStateNotificationHandler: eState=" + eState);
                        return;
                }

                VpnMessageArgs args = new VpnMessageArgs();
                args.clientType = ClientType.AnyConnect;
                args.eventType = vpnEventType;
                this.RaiseVpnEvent(args);
            }
            catch (Exception error)
            {
                this.logger.Log(System.Diagnostics.TraceLevel.Error, error);
            }
        }

        //Implements the OnVpnUserPromptNotification handler
        private void VpnUserPromptNotificationHandler(IConnectPromptInfo connectPromptInfo)
        {
            if (connectPromptInfo == null)
            {
                logger.Log(System.Diagnostics.TraceLevel.Error, "VpnUserPromptNotificationHandler: connectPromptInfo=null");
            }
            else
            {
                this.logger.Log(System.Diagnostics.TraceLevel.Verbose, "VpnUserPromptNotificationHandler: connectPromptInfo.ConnectPromptType=" + connectPromptInfo.ConnectPromptType);
                
                if (connectPromptInfo.ConnectPromptType == ConnectPromptType.CP_AUTHENTICATION)
                {
                    this.anyConnectAuthenticationPromptInfo = connectPromptInfo;

                    try
                    {
                        UserPromptInfo userPromptInfo = new UserPromptInfo() { Message = connectPromptInfo.Message };

                        if (connectPromptInfo.PromptEntries != null)
                        {
                            // The array has CountPromptEntry + 1 slots and the loop index runs 1 to
                            // CountPromptEntry, so slot 0 stays null.
                            userPromptInfo.UserNames = new string[connectPromptInfo.CountPromptEntry + 1];
                            for (int i = 1; i <= connectPromptInfo.CountPromptEntry; i++)
                            {
                                IPromptEntry promptEntry = (IPromptEntry)connectPromptInfo.PromptEntries[i];
                                //for index value 0, it is already selected as default for the vpn
                                if (promptEntry.PromptType == PromptType.VPN_GM_USERNAME)
                                {
                                    userPromptInfo.UserNames[i] = promptEntry.Value;
                                }
                            }
                        }

                        VpnMessageArgs args = new VpnMessageArgs
                            {
                                clientType = ClientType.AnyConnect,
                                eventType = VpnEventType.UserPrompt,
                                userPromptInfo = userPromptInfo
                            };

                        RaiseVpnEvent(args);
                    }
                    catch (Exception error)
                    {
                        Console.WriteLine(error);
                    }
                }
            }
        }

        //Implements the OnVpnWebLaunchHostNotification handler 
        private void VpnWebLaunchHostNotificationHandler(string strActiveHost)
        {
            this.logger.Log(TraceLevel.Verbose, "VpnWebLaunchHostNotificationHandler: strActiveHost=" + strActiveHost);
        }

        //Implements the OnVpnWMHintNotification()  
        private void VpnWMHintNotificationHandler(WMHint eHint, WMHintReason eReason)
        {
            this.logger.Log(TraceLevel.Verbose, "VpnWMHintNotificationHandler: eHint=" + eHint + ", eReason" + eReason);
        }

        #endregion
    }
}
