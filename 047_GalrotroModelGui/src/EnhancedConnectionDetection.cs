/*
 * Checks internet reachability on thread-pool threads and reports the result through
 * InternetAvailabilityCheckResult, posted back through the synchronization model. The silent check
 * only resolves a host name via DNS. The user-facing check first inspects the ServiceManager's
 * connected and preferred services through synchronization.Send, and may start a manual connect;
 * in that case TestAgain reports once the radio state changes. Separately, the class follows the
 * OS network availability flag and reacts to the WLAN service stopping by asking whether to
 * restart it, then watches that start result once. isInternetAvailable holds the latest check
 * result that the posted callbacks read when they run.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;
using Galrotro.Base.Contracts;
using Galrotro.Data;
using Galrotro.Gui.Interfaces.Adapter;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.LogEngine;
using Galrotro.Core.Contracts;

namespace Galrotro.Model.Gui
{
    internal sealed class EnhancedConnectionDetection : IEnhancedInternetDetection, Galrotro.Contracts.Model.IEnhancedInternetDetection, IEnhancedConnectionDetectionAdapter, IServiceManagerProviderAdapter
    {
        #region Fields
        /// <summary>
        /// The default DNS target, assigned by InitializeConnectionDetection during construction.
        /// AnchorPointHostName can replace it.
        /// </summary>
        private const string FixHostAdress = "www.google.com";
        private readonly IMessageLogicModel messageLogic;
        private readonly IL2WlanManager wlanManager;
        private string hostCheckName;
        private readonly ISynchronizationLogicModel synchronization;
        /// <summary>
        /// Written on pool threads and read by posted callbacks when they run, so a callback
        /// reports the value at the time it executes.
        /// </summary>
        private bool isInternetAvailable;
        /// <summary>
        /// Starts from NetworkInterface.GetIsNetworkAvailable and is then updated by the
        /// NetworkAvailabilityChanged event. It is independent of the DNS check.
        /// </summary>
        private bool isNetworkAvailable;
        /// <summary>
        /// Tracks whether HandleWifiStartFinished currently has a handler attached to the WLAN
        /// manager's start-finished event.
        /// </summary>
        private bool alreadyHandled;
        #endregion

        #region Properties
        public IServiceManager ServiceManager { private get; set; }

        /// <summary>
        /// The host whose name the reachability check resolves.
        /// </summary>
        public string AnchorPointHostName
        {
            get { return hostCheckName; }
            // Setting null makes every later check report false, because Dns.GetHostAddresses
            // throws and CheckInternetIsAvailable catches the exception.
            set { hostCheckName = value; }
        }

        public bool IsNetworkAvailable
        {
            get
            {
                return isNetworkAvailable;
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Returns immediately; the result arrives later through InternetAvailabilityCheckResult.
        /// With displayMessage true, an accepted manual connect defers the result until TestAgain
        /// runs.
        /// </summary>
        public void AsynchCheckForAccessToTheInternet(bool displayMessage)
        {
            using(new Tracer(displayMessage))
            {
                ThreadStart threadStart;
                if(displayMessage)
                {
                    threadStart = TestUserConformInternetAccess;
                }
                else
                {
                    threadStart = TestInternetAccess;
                }

                ThreadPool.QueueUserWorkItem(state => threadStart());
            }
        }

        /// <summary>
        /// Attaches OnWifiStartFinished, which is ignored if a handler is already attached, before
        /// asking for the status. That way a start-finished report of failure shows the
        /// WiFi-disabled message.
        /// </summary>
        public void InitServiceCheck()
        {
            using (new Tracer())
            {
                HandleWifiStartFinished += OnWifiStartFinished;
                wlanManager.CheckWlanServiceStatus();
            }
        }

        /// <summary>
        /// Raised through synchronization.Post, never directly from a pool thread.
        /// </summary>
        public event Action<bool> InternetAvailabilityCheckResult;

        /// <summary>
        /// The check repeated with its messages when a service (the update service) found no connection.
        /// </summary>
        public void CheckGusAvailabilty()
        {
            AsynchCheckForAccessToTheInternet(true);
        }

        public void CheckInternetAvailabilty()
        {
            // The silent variant: a DNS check only, with no messages, no look at the radio service
            // and no connect offer.
            AsynchCheckForAccessToTheInternet(false);
        }
        #endregion

        #region Private Methods

        private bool CheckForConnectedService()
        {
            var connectedService = ServiceManager.GetConnectedService();
            return connectedService != null;
        }

        /// <summary>
        /// Returns null both when there is no preferred service and when the preferred service is
        /// not an IRadioService.
        /// </summary>
        private IRadioService CheckForPreferredService()
        {
            var radioService = ServiceManager.GetPreferredService();
            if(radioService != null)
            {
                return radioService as IRadioService;
            }
            return null;
        }

        /// <summary>
        /// returnState is read right after Send returns. It therefore holds the callback's result
        /// only if Send has run the callback by then; otherwise, or if the callback throws,
        /// ConnectionNotAvailable is returned.
        /// </summary>
        private State CheckConnectionState()
        {
            using (new Tracer())
            {
                var returnState = State.ConnectionNotAvailable;
                SendOrPostCallback cb = param =>
                {
                    try
                    {
                        returnState = CheckConnectionStateToSynchronize();
                    }
                    // ReSharper disable EmptyGeneralCatchClause
                    catch (Exception)
                    {} // throw only in release case. It should not occur in engineering case
                    // ReSharper restore EmptyGeneralCatchClause
                };
                synchronization.Send(cb);
                return returnState;
            }
        }

        /// <summary>
        /// Returns Connectable when an offered connect was accepted. In that case the caller posts
        /// no result, and TestAgain reports once the state changes. A declined connect returns
        /// ConnectionNotAvailable.
        /// </summary>
        private State CheckConnectionStateToSynchronize()
        {
            if (!CheckForConnectedService())
            {
                var preferredService = CheckForPreferredService();
                // && binds tighter than ||, so this reads: no preferred service, or a state that
                // is neither Connectable nor Connected.
                if(preferredService == null || preferredService.State != State.Connectable && preferredService.State != State.Connected)
                {
                    DisplayConnectionNotPossible();
                    return State.ConnectionNotAvailable; // do nothing
                }
                if (preferredService.State != State.Connected) // In CaseMan Mode ask != Never
                {
                    var connect = DisplayWithAnswerConnectionPossible();
                    if (connect)
                    {
                        preferredService.DoManualConnect();
                        ServiceManager.UpdateNotificationMenu(preferredService.State);
                        // TestAgain is attached after the connect is started and detaches itself
                        // on its first call, so only the first state change after this point is
                        // evaluated.
                        preferredService.StateChanged += TestAgain;
                        return State.Connectable;
                    }
                    return State.ConnectionNotAvailable;
                }
            }
            return State.Connected;
        }

        private bool CheckInternetIsAvailable()
        {
            using (var tracer = new Tracer())
            {
                try
                {
                    var addresses = Dns.GetHostAddresses(hostCheckName);
                    // Only the first resolved address is tested, and since it comes from an
                    // IPAddress its text always parses again. In effect the check is true whenever
                    // DNS returns at least one address; an empty array throws
                    // IndexOutOfRangeException and yields false.
                    return IsValidIpAddress(addresses[0].ToString(), tracer);
                }
                catch (Exception e) // May occur when no WiFi AP detected at all --> access to WLAN hostname possible only after connection established
                {
                    tracer.WriteTraceLine(e.Message);
                    return false;
                }
            }
        }

        private bool IsValidIpAddress(string addr, Tracer tracer)
        {
            try
            {
                IPAddress ipAddr;
                var returnVal = !string.IsNullOrEmpty(addr) &&
                       IPAddress.TryParse(addr, out ipAddr);
                return returnVal;
            }
            catch (Exception e)
            {
                tracer.WriteTraceLine(e.Message);
                return false;
            }
        }

        /// <summary>
        /// Returns true when the last result was negative, showing the walled-garden message in
        /// that case.
        /// </summary>
        private bool AccessToInternetFailed()
        {
            using (new Tracer(isInternetAvailable))
            {
                if (!isInternetAvailable)
                {
                    DisplayNoConnectionWalledGarden();
                }
                return !isInternetAvailable;
            }
        }

        private void InitializeConnectionDetection()
        {
            hostCheckName = FixHostAdress;
            isNetworkAvailable = NetworkInterface.GetIsNetworkAvailable();
            // The availability flag follows the OS event from here on; it is not recomputed
            // anywhere else.
            NetworkChange.NetworkAvailabilityChanged += (sender, e) => { isNetworkAvailable = e.IsAvailable; };
        }

        private void TriggerAction(bool checkResult)
        {
            var handler = InternetAvailabilityCheckResult;
            handler?.Invoke(checkResult);
        }

        /// <summary>
        /// Connected runs the DNS check and shows a message when it fails. Connectable means a
        /// manual connect was accepted, so nothing is posted here and TestAgain reports instead.
        /// ConnectionNotAvailable posts false.
        /// </summary>
        private void TestUserConformInternetAccess()
        {
            try
            {
                using (new Tracer())
                {
                    var state = CheckConnectionState();

                    if (state == State.Connected)
                    {
                        isInternetAvailable = CheckInternetIsAvailable(); 
                        if(!isInternetAvailable)
                        {
                            DisplayNoConnectionWalledGarden();
                        }
                    }
                    if(state != State.Connectable)
                    {
                        // For example, with state ConnectionNotAvailable this sets false
                        // regardless of the earlier value, while with Connected it keeps the DNS
                        // result just computed.
                        isInternetAvailable = state == State.Connected && isInternetAvailable;
                        // ReSharper disable UseDelegateWhenPossible
                        var cb = new SendOrPostCallback(param =>
                        {
                            try
                            {
                                TriggerAction(isInternetAvailable);
                            }
                            // ReSharper disable EmptyGeneralCatchClause
                            catch (Exception)
                            {
                            } // throw only in release case. It should not occur in engineering case
                            // ReSharper restore EmptyGeneralCatchClause
                        });
                        // ReSharper restore UseDelegateWhenPossible
                        synchronization.Post(cb, false);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Exception(e);
            }
        }

        private void TestInternetAccess()
        {
            try
            {
                // Unlike the user-facing variant, this check never looks at service state and
                // shows no message, even when the DNS lookup fails.
                isInternetAvailable = CheckInternetIsAvailable();
                // ReSharper disable UseDelegateWhenPossible
                var cb = new SendOrPostCallback(param =>
                {
                    try
                    {
                        TriggerAction(isInternetAvailable);
                    }
                    // ReSharper disable EmptyGeneralCatchClause
                    catch (Exception)
                    {} // throw only in release case. It should not occur in engineering case
                    // ReSharper restore EmptyGeneralCatchClause
                });
                // ReSharper restore UseDelegateWhenPossible
                synchronization.Post(cb, false);
            }
            catch (Exception e)
            {
                Logger.Exception(e);
            }
        }

        /// <summary>
        /// Handles WlanServiceStopped by posting the restart question to the synchronization
        /// context. The handler detaches itself while the question is open and reattaches
        /// afterwards, whether the user confirmed or not. OnWifiStartFinished is attached before
        /// StartWlanService so the start result is not missed.
        /// </summary>
        private void InitiateServiceCheck()
        {
            SendOrPostCallback cb = param =>
            {
                try
                {
                    wlanManager.WlanServiceStopped -= InitiateServiceCheck;
                    var confirmation = messageLogic.AskUser(MessageID.ConnectionNotPossibleAskConfirmation);
                    if(confirmation)
                    {
                        HandleWifiStartFinished += OnWifiStartFinished;
                        wlanManager.StartWlanService();
                    }
                    wlanManager.WlanServiceStopped += InitiateServiceCheck;
                }
                // ReSharper disable EmptyGeneralCatchClause
                catch (Exception)
                { } // throw only in release case. It should not occur in engineering case
                // ReSharper restore EmptyGeneralCatchClause
            };

            synchronization.Post(cb, false);
        }

        /// <summary>
        /// Custom accessors let at most one handler be attached to the WLAN manager's event. An add
        /// while one is attached is ignored. A remove while one is attached detaches the passed
        /// handler, which is not compared with the one that was added.
        /// </summary>
        private event Action<bool> HandleWifiStartFinished
        {
            add
            {
                if (alreadyHandled)
                    return;
                alreadyHandled = true;
                wlanManager.WlanServiceStartingFinished += value;
            }
            remove
            {
                if (!alreadyHandled)
                    return;
                alreadyHandled = false;
                wlanManager.WlanServiceStartingFinished -= value;
            }
        }

        /// <summary>
        /// Detaches itself first, so the next WLAN start has to attach it again. Only a failed
        /// start shows a message.
        /// </summary>
        private void OnWifiStartFinished(bool success)
        {
            //remove the event handler, so it will be fired only at once
            HandleWifiStartFinished -= OnWifiStartFinished;
            if (!success)
            {
                DisplayWifiServiceNotAvailable();
            } 
        } 

        /// <summary>
        /// Runs on the first StateChanged after an accepted connect and then detaches. If the state
        /// is Connected, a silent DNS check is queued and reports through TestInternetAccess. Any
        /// other state ends the wait and reports without a DNS check.
        /// </summary>
        private void TestAgain()
        {
            var radioService = CheckForPreferredService();
            if(radioService != null)
            {
                radioService.StateChanged -= TestAgain;
                if(radioService.State == State.Connected)
                {
                    ThreadPool.QueueUserWorkItem(notUsed => { TestInternetAccess(); });
                    return;
                }
                
            }
            // With no radio service, or a state other than Connected, this evaluates to false; for
            // example, a state of Connecting reports false.
            isInternetAvailable = radioService != null && radioService.State == State.Connected && isInternetAvailable;
            SendOrPostCallback cb = param =>
            {
                try
                {
                    TriggerAction(isInternetAvailable);
                }
                // ReSharper disable EmptyGeneralCatchClause
                catch (Exception)
                { } // throw only in release case. It should not occur in engineering case
                // ReSharper restore EmptyGeneralCatchClause
            };
            synchronization.Post(cb, false);
        }

        private void DisplayMessage(MessageID id)
        {
            messageLogic.DisplayMessage(id);
        }

        private void DisplayNoConnectionWalledGarden()
        {
            using (new Tracer())
            {
                DisplayMessage(MessageID.NoConnectionWalledGarden);
            }
        }

        private void DisplayConnectionNotPossible()
        {
            using (new Tracer())
            {
                DisplayMessage(MessageID.ConnectServiceError);
            }
        }

        /// <summary>
        /// Returns the user's answer to the connection request; true leads to a manual connect in
        /// CheckConnectionStateToSynchronize.
        /// </summary>
        private bool DisplayWithAnswerConnectionPossible()
        {
            using (new Tracer())
            {
                return messageLogic.AskUser(MessageID.ConnectionRequest);
            }
        }

        /// <summary>
        /// Shown when the WLAN service start reports failure through OnWifiStartFinished.
        /// </summary>
        private void DisplayWifiServiceNotAvailable()
        {
            DisplayMessage(MessageID.ConnectionRequestWifiDisabled);
        }
        #endregion

        #region CTOR
        /// <summary>
        /// The WLAN manager is resolved once, and InitiateServiceCheck is attached so that every
        /// WLAN service stop prompts the user. After that, the default host name and the network
        /// flag are initialised.
        /// </summary>
        internal EnhancedConnectionDetection(IMessageLogicModel messageLogic, ISynchronizationLogicModel synchronization,ICoreInstanceProvider coreInstanceProvider)
        {
            this.messageLogic = messageLogic;
            this.synchronization = synchronization;
            wlanManager = coreInstanceProvider.GetInstanceOf<IL2WlanManager>();
            wlanManager.WlanServiceStopped += InitiateServiceCheck;
            InitializeConnectionDetection();
        }
        #endregion
    }
}
