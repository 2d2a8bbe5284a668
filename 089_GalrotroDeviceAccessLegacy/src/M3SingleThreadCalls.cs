/*
 * Presents one device-access object over mobile connection, phonebook, SMS, AT and USSD contracts,
 * funnelling most work onto a single actor thread. Nearly every operation packs its arguments into
 * a request object, passes it to the base's Enqueue, then calls EndInvoke on the caller's thread,
 * stamps _EndTime and returns a field of the request. Events are not stored here: their add and
 * remove accessors forward subscriptions to shared managers such as ReportingNotifications,
 * DeviceManager, ObraTo and CurrentInformation, or to the AT and USSD helpers. GetObject must be
 * called first; its constructor writes process-wide static hooks that the other calls rely on. The
 * three PIN-changing calls return at once and run on the thread pool.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;

using MD = Galrotro.DeviceAccess.Contracts;

using Galrotro.Common;
using Galrotro.Data;
using Galrotro.SmsProfileManager;
using Galrotro.LogEngine;
using Galrotro.SmsContactManager;
using Galrotro.Base.Contracts;
using Galrotro.Platform;
using Galrotro.DeviceAccess.Interfaces;


namespace Galrotro.DeviceAccess.Legacy
{
    /// <summary>
    /// Sealed, so Enqueue, MIII, isDisposing, mIIIInitializeException and the Internal* members
    /// used below come from SingleThreadActor rather than from a subclass.
    /// </summary>
    internal sealed class M3SingleThreadCalls : SingleThreadActor, MD.IL1MobileDeviceAccess, MD.IL1PhonebookHandler, MD.IL1SmsHandler, MD.IL1AtCommands, MD.IL1UssdCommands
    {
        #region XXstatic XXfields

        /// <summary>
        /// Set once inside GetObject under singletonLock and never cleared in this class, so every
        /// later GetObject call returns this first instance.
        /// </summary>
        private static M3SingleThreadCalls singleton = null;
        /// <summary>
        /// Guards both the null test and the creation of singleton, so two threads racing on the
        /// first call cannot build two instances.
        /// </summary>
        private static readonly object singletonLock = new object();
        /// <summary>
        /// Fetched in the constructor and handed to every SendAtCommandRequest, so the actor thread
        /// works on the same helper whose monitoring calls and events this class forwards.
        /// </summary>
        private readonly AtCommandsOnLegacy atCommands;
        /// <summary>
        /// Same role for USSD: passed into each SendUssdCommandRequest and the source of DeviceGone
        /// and the two received-command events.
        /// </summary>
        private readonly UssdCommandsOnLegacy ussdCommands;
        private readonly IL0ProcessToServiceCommunicator processToServiceCommunicator;


        #endregion XXstatic XXfields


        #region XXstatic XXmethods


        /// <summary>
        /// The argument checks run only while singleton is still null. Once it exists, the
        /// arguments are ignored, so a later call with all nulls returns the existing instance
        /// without throwing.
        /// </summary>
        public static M3SingleThreadCalls GetObject(IL0DelegateHandler delegateHandler, IWin32Cfgmgr32Dll configManager, IOpcoIdCorrector opcoIdCorrector,
                                                    MD.IL1SpeedCalculator speedCalculator, IL0ProcessToServiceCommunicator processToServiceCommunicator)
        {
            lock (singletonLock)
            {
                if (singleton == null)
                {
                    if (delegateHandler == null)
                    {
                        throw new ArgumentNullException("delegateHandler");
                    }

                    if (configManager == null)
                    {
                        throw new ArgumentNullException("configManager");
                    }

                    if (opcoIdCorrector == null)
                    {
                        throw new ArgumentNullException("opcoIdCorrector");
                    }

                    if (speedCalculator == null)
                    {
                        throw new ArgumentNullException("speedCalculator");
                    }

                    if (processToServiceCommunicator == null)
                    {
                        throw new ArgumentNullException("processToServiceCommunicator");
                    }

                    // All five arguments have been checked for null by now, so the constructor's
                    // static assignments never store null.
                    singleton = new M3SingleThreadCalls(delegateHandler, configManager, opcoIdCorrector, speedCalculator, processToServiceCommunicator);
                }

                return singleton;
            }
        }


        #endregion XXstatic XXmethods


        #region XXconstructors and destructors

        /// <summary>
        /// Writes process-wide static hooks and does not keep them per instance, so a second
        /// construction would overwrite them for every user; GetObject is the only caller.
        /// </summary>
        private M3SingleThreadCalls(IL0DelegateHandler delegateHandler, IWin32Cfgmgr32Dll configManager, IOpcoIdCorrector opcoIdCorrector, 
                                    MD.IL1SpeedCalculator speedCalculator, IL0ProcessToServiceCommunicator processToServiceCommunicator)
            : base(StackHandler.GetCaller())
        {
            // These five assignments come before the AT and USSD helpers are fetched and before
            // DataProvider.Register, so those steps see the supplied dependencies already in
            // place.
            DelegateHandlerProvider.Handler = delegateHandler;
            DeviceManager.ConfigManager = configManager;
            DeviceManager.Communicator = processToServiceCommunicator;
            ObraTo.OpcoIdCorrector = opcoIdCorrector;
            DataProvider.SpeedCalculator = speedCalculator;

            this.atCommands = AtCommandsOnLegacy.GetObject();
            this.ussdCommands = UssdCommandsOnLegacy.GetObject();

            this.processToServiceCommunicator = processToServiceCommunicator;

            // DataProvider
            DataProvider.Register();
            // ProfileInfo has a private setter, so this is the value readers of the property get
            // from this class.
            ProfileInfo = null;
        }


        #endregion XXconstructors and destructors


        #region XXpublic XXmethods

        /// <summary>
        /// Both SDK calls share StartOrStopSdk and differ only in the flag; the bool returned is
        /// the Success value set on the request.
        /// </summary>
        internal bool StartSdk()
        {
            return StartOrStopSdk(true);
        }

        internal bool StopSdk()
        {
            return StartOrStopSdk(false);
        }

        /// <summary>
        /// Three opcodes skip the queue and go straight to MIII with a tick of 0. Connect and
        /// Disconnect raise a UI notification first and are then replaced by their WAN-device
        /// opcodes. Any other opcode is queued unchanged with a fresh tick.
        /// </summary>
        public void Signal(OpCode operation, long tickCount)
        {
            CheckDisposed();

            // Checked before the Tracer is created, so a GetDeviceStatus call leaves no trace
            // entry and never reaches the actor queue.
            if (operation == OpCode.GetDeviceStatus)
            {
                MIII.Signal(OpCode.GetDeviceStatus, 0L); // GetDeviceStatus passieren lassen
                return;
            }

            AsyncCallbackEx async = null;
            object asyncState = null;
            // The default request carries the incoming opcode. With no callback and no state, the
            // only way to learn the outcome is the EndInvoke wait below.
            SignalRequest request = new SignalRequest(operation, TickProvider.GetTickCount(), async, asyncState);

            Tracer trace = new Tracer(operation);

            try
            {
                switch (operation)
                {
                    // These returns sit inside the try, so the finally block still disposes the
                    // tracer even though nothing is enqueued.
                    case OpCode.UseOldDevice:
                        MIII.Signal(OpCode.UseOldDevice, 0L);
                        return;

                    case OpCode.Autoenable:
                        MIII.Signal(OpCode.Autoenable, 0L);
                        return;

                    case OpCode.Connect:
                        {
                            // Raised before the request is queued, so UiConnecting subscribers
                            // hear about the attempt even if the ConnectWanDevice request later
                            // fails.
                            MD.UiConnectingData connData = new MD.UiConnectingData(DateTime.Now, TickProvider.GetTickCount(), false);
                            ReportingNotifications.NotifyAboutUiConnecting(connData);

                            // Replaces the default request, so the actor sees ConnectWanDevice and
                            // never the plain Connect opcode, with a tick taken after the
                            // notification.
                            request = new SignalRequest(OpCode.ConnectWanDevice, TickProvider.GetTickCount(), async, asyncState);
                        }
                        break;

                    case OpCode.Disconnect:
                        // Same pattern as Connect: subscribers are told first, with false, and
                        // then the request becomes DisconnectWanDevice.
                        ReportingNotifications.NotifyAboutUiDisconnecting(false);
                        request = new SignalRequest(OpCode.DisconnectWanDevice, TickProvider.GetTickCount(), async, asyncState);
                        break;
                }//switch

                // Runs for Connect, Disconnect and every opcode the switch does not handle.
                // _EndTime is stamped only after EndInvoke has returned.
                Enqueue(request);

                request.EndInvoke();
                request._EndTime = DateTime.Now;
            }
            catch (Exception e)
            {
                // The full exception text is logged, and the bare throw keeps the original stack
                // trace for the caller; the finally block disposes the tracer on both paths.
                trace.WriteErrorLine(e.ToString());
                throw;
            }
            finally
            {
                trace.Dispose();
            }
        }

        /// <summary>
        /// Synchronous: the caller waits in EndInvoke until the actor thread has handled the send.
        /// The trace text joins the fields, so id G, to "123", smsc "456" and message "hi" trace as
        /// "G;To=123;Smsc=456: hi". A null to or smsc appears as nothing, because string
        /// concatenation treats null as empty.
        /// </summary>
        public void SendSms(Guid id, string to, string message, string smsc)
        {
            CheckDisposed();

            AsyncCallbackEx async=null;
            object asyncState=null; 
            SendSmsRequest request = new SendSmsRequest(id, to, message, smsc, async, asyncState);
            Tracer trace = new Tracer(id.ToString() + ";To=" + to + ";Smsc=" + smsc + ": " + message);

            try
            {
                Enqueue(request);

                request.EndInvoke();
                request._EndTime = DateTime.Now;
            }
            catch (Exception e)
            {
                trace.WriteErrorLine(e.ToString());
                throw;
            }
            finally
            {
                trace.Dispose();
            }
        }

        /// <summary>
        /// The SmsInfo comes from request.Info, which is read only after EndInvoke returns. Any
        /// failure is logged and rethrown, not turned into an empty result.
        /// </summary>
        public Galrotro.Data.SmsInfo EvaluateSms(string message)
        {
            CheckDisposed();

            AsyncCallbackEx async = null;
            object asyncState = null; 
            EvaluateSmsRequest request = new EvaluateSmsRequest(message, async, asyncState);
            Tracer trace = new Tracer(message);

            try
            {
                Enqueue(request);

                request.EndInvoke();
                request._EndTime = DateTime.Now;
                return request.Info;
            }
            catch (Exception e)
            {
                trace.WriteErrorLine(e.ToString());
                throw;
            }
            finally
            {
                trace.Dispose();
            }
        }



        /// <summary>
        /// The result object comes from the request after the wait. A failure propagates as an
        /// exception, not as a failed result.
        /// </summary>
        public MD.IL1PhonebookResult DeleteEntries(MD.L1PhonebookStorage storage)
        {
            CheckDisposed();

            AsyncCallbackEx async = null;
            object asyncState = null; 
            DeleteEntriesRequest request = new DeleteEntriesRequest(storage, async, asyncState);
            Tracer trace = new Tracer(storage);

            try
            {
                Enqueue(request);

                request.EndInvoke();
                request._EndTime = DateTime.Now;
                return request.Result;
            }
            catch (Exception e)
            {
                trace.WriteErrorLine(e.ToString());
                throw;
            }
            finally
            {
                trace.Dispose();
            }
        }

        /// <summary>
        /// No value is returned; failures surface only as the rethrown exception.
        /// </summary>
        public void RemoveSmsMessages(RemoveSmsOption remove)
        {
            CheckDisposed();

            AsyncCallbackEx async = null;
            object asyncState = null; 
            RemoveSmsMessagesRequest request = new RemoveSmsMessagesRequest(remove, async, asyncState);
            Tracer trace = new Tracer(remove);

            try
            {
                Enqueue(request);

                request.EndInvoke();
                request._EndTime = DateTime.Now;
            }
            catch (Exception e)
            {
                trace.WriteErrorLine(e.ToString());
                throw;
            }
            finally
            {
                trace.Dispose();
            }
        }

        /// <summary>
        /// Fire-and-forget: there is no disposal check here and no result, and the caller returns
        /// before the PIN is processed. The array order, pin at 0 and isPin2 at 1, must match the
        /// unpacking in ThreadPoolEnterPin.
        /// </summary>
        public void EnterPin(string pin, bool isPin2)
        {
            object[] param = new object[2];
            param[0] = pin;
            param[1] = isPin2;
            ThreadPool.QueueUserWorkItem(new WaitCallback(ThreadPoolEnterPin), param);
        }

        /// <summary>
        /// Unlike EnterPin this runs synchronously and throws to the caller. The Tracer gets no
        /// arguments, so neither code is put into its text.
        /// </summary>
        public void EnterPuk(string puk, string pin, bool isPuk2)
        {
            CheckDisposed();

            AsyncCallbackEx async = null;
            object asyncState = null;
            EnterPukRequest request = new EnterPukRequest(puk, pin, isPuk2, async, asyncState);
            Tracer trace = new Tracer();

            try
            {
                Enqueue(request);

                request.EndInvoke();
                request._EndTime = DateTime.Now;
            }
            catch (Exception e)
            {
                trace.WriteErrorLine(e.ToString());
                throw;
            }
            finally
            {
                trace.Dispose();
            }
        }

        /// <summary>
        /// Queued like EnterPin; the three slots must stay in the order ThreadPoolChangePin reads
        /// them: oldPin, newPin, isPin2.
        /// </summary>
        public void ChangePin(string oldPin, string newPin, bool isPin2)
        {
            object[] param = new object[3];
            param[0] = oldPin;
            param[1] = newPin;
            param[2] = isPin2;
            ThreadPool.QueueUserWorkItem(new WaitCallback(ThreadPoolChangePin), param);
        }

        /// <summary>
        /// Slot 0 holds the pin and slot 1 the enable flag, matching ThreadPoolTogglePinRequest.
        /// </summary>
        public void TogglePinRequest(string pin, bool enable)
        {
            object[] param = new object[2];
            param[0] = pin;
            param[1] = enable;
            ThreadPool.QueueUserWorkItem(new WaitCallback(ThreadPoolTogglePinRequest), param);
        }

        /// <summary>
        /// The trace text is the operator id followed by ";B=" and the enum's name, for example 42
        /// with a given type traces as "42;B=" plus that name.
        /// </summary>
        public void SelectWan(int operatorID, ConnectionType connectionType)
        {
            CheckDisposed();

            AsyncCallbackEx async = null;
            object asyncState = null;
            SelectWanRequest request = new SelectWanRequest(operatorID, connectionType, async, asyncState);
            Tracer trace = new Tracer(operatorID + ";B=" + connectionType);

            try
            {
                Enqueue(request);

                request.EndInvoke();
                request._EndTime = DateTime.Now;
            }
            catch (Exception e)
            {
                trace.WriteErrorLine(e.ToString());
                throw;
            }
            finally
            {
                trace.Dispose();
            }
        }

        /// <summary>
        /// Never throws. If the disposal or initialisation check fails, it returns SmsData with
        /// status Error. If anything fails while queuing or waiting, it returns SmsData with status
        /// Offline. In both cases ErrorInfo holds the exception text.
        /// </summary>
        public MD.IL1SmsData ReadSmsData()
        {
            AsyncCallbackEx async = null;
            object asyncState = null;
            ReadSmsDataRequest request = new ReadSmsDataRequest(async, asyncState);
            Tracer trace = new Tracer();

            try
            {
                try
                {
                    // Kept in its own try so a disposal failure is reported as Error rather than
                    // falling into the outer catch and being reported as Offline; that path also
                    // returns before anything is written to the trace.
                    CheckDisposed();
                }
                catch (Exception e)
                {
                    return new SmsData() { ErrorInfo = e.ToString(), Status = MD.L1SmsStatus.Error };
                }

                Enqueue(request);

                request.EndInvoke();
                request._EndTime = DateTime.Now;
                return request.SmsData;
            }
            catch (Exception e)
            {
                trace.WriteErrorLine(e.ToString());
                return new SmsData() { ErrorInfo = e.ToString(), Status = MD.L1SmsStatus.Offline };
            }
            finally
            {
                trace.Dispose();
            }
        }

        /// <summary>
        /// Same layout as ReadSmsData: Error status when the disposal check fails, Offline status
        /// for any later failure, and never an exception.
        /// </summary>
        public MD.IL1PhonebookData ReadPhonebookData()
        {
            AsyncCallbackEx async = null;
            object asyncState = null;
            ReadPhonebookDataRequest request = new ReadPhonebookDataRequest(async, asyncState);
            Tracer trace = new Tracer();

            try
            {
                try
                {
                    CheckDisposed();
                }
                catch (Exception e)
                {
                    return new PhonebookData() { ErrorInfo = e.ToString(), Status = MD.L1PhonebookStatus.Error };
                }

                Enqueue(request);

                request.EndInvoke();
                request._EndTime = DateTime.Now;
                return request.PhonebookData;
            }
            catch (Exception e)
            {
                trace.WriteErrorLine(e.ToString());
                return new PhonebookData() { ErrorInfo = e.ToString(), Status = MD.L1PhonebookStatus.Offline };
            }
            finally
            {
                trace.Dispose();
            }
        }

        /// <summary>
        /// Queues an AddWanDeviceStartedRequest built from the connectivity and device types, and
        /// waits for it.
        /// </summary>
        public void AddWanDeviceSelected(ConnectivityType ct, DeviceType dt)
        {
            CheckDisposed();

            AsyncCallbackEx async = null;
            object asyncState = null;
            AddWanDeviceStartedRequest request = new AddWanDeviceStartedRequest(ct, dt, async, asyncState);
            Tracer trace = new Tracer();

            try
            {
                Enqueue(request);

                request.EndInvoke();
                request._EndTime = DateTime.Now;
            }
            catch (Exception e)
            {
                trace.WriteErrorLine(e.ToString());
                throw;
            }
            finally
            {
                trace.Dispose();
            }
        }

        #endregion XXpublic XXmethods


        #region MD.IL1PhonebookHandler members

        /// <summary>
        /// entries is passed to the request without a null check here, unlike ReadEntries. The
        /// tracer is created before the request.
        /// </summary>
        public MD.IL1PhonebookResult WriteEntries(MD.L1PhonebookStorage storage, System.Collections.Generic.IEnumerable<MD.IL1PhonebookEntry> entries)
        {
            CheckDisposed();

            Tracer trace = new Tracer(storage);
            AsyncCallbackEx async = null;
            object asyncState = null; 
            WriteEntriesRequest request = new WriteEntriesRequest(storage, entries, async, asyncState);

            try
            {
                Enqueue(request);

                request.EndInvoke();
                request._EndTime = DateTime.Now;
                return request.Result;
            }
            catch (Exception e)
            {
                trace.WriteErrorLine(e.ToString());
                throw;
            }
            finally
            {
                trace.Dispose();
            }
        }

        /// <summary>
        /// Returns nothing, so whatever is read reaches the caller only through the supplied list.
        /// The null check comes before CheckDisposed, so a null list raises ArgumentNullException
        /// even after disposal.
        /// </summary>
        public void ReadEntries(MD.L1PhonebookStorage storage, System.Collections.Generic.IList<MD.IL1PhonebookEntry> entries)
        {
            if (entries == null)
            {
                throw new ArgumentNullException("entries");
            }

            CheckDisposed();

            Tracer trace = new Tracer(storage);

            try
            {
                AsyncCallbackEx async = null;
                object asyncState = null; 
                ReadEntriesRequest request = new ReadEntriesRequest(storage, entries, async, asyncState);

                Enqueue(request);

                request.EndInvoke();
                request._EndTime = DateTime.Now;
            }
            catch (Exception e)
            {
                trace.WriteErrorLine(e.ToString());
                throw;
            }
            finally
            {
                trace.Dispose();
            }
        }

        #endregion

        #region MD.IL1MobileDeviceAccess members

        /// <summary>
        /// Calls MIII directly on the caller's thread rather than through the queue. The disposal
        /// check comes first; only then is a missing MIII reported as a QualaliaException.
        /// </summary>
        public Galrotro.Data.ConnectionData ReadMobileConnectionData()
        {
            CheckDisposed();

            if (MIII == null)
            {
                throw new QualaliaException("ReadMobileConnectionData:MIII is null!", MessageID.m_uiUnspecifiedError);
            }

            return MIII.ReadMobileConnectionData();
        }

        /// <summary>
        /// The order is the reverse of ReadMobileConnectionData: a missing MIII gives null before
        /// any disposal check, so this can return null even while disposing.
        /// </summary>
        public Galrotro.Data.EventData ReadEventData()
        {
            if (MIII == null)
            {
                return null;
            }

            CheckDisposed();

            return MIII.ReadEventData();
        }

        /// <summary>
        /// Static, so it checks state shared through the base class, not per instance. The
        /// disposing flag wins over a stored initialisation failure.
        /// </summary>
        public static void CheckDisposed()
        {
            if (isDisposing)
            {
                throw new QualaliaException("RemotingServer-CheckDisposed:Disposed!", MessageID.m_uiUnspecifiedError);
            }

            // there might be something wrong with mIII initialization, if yes an exception gets thrown
            if (mIIIInitializeException != null)
            {
                // The same stored exception object is thrown by every failing check, and throwing
                // an existing instance resets its stack trace to this point.
                throw mIIIInitializeException;
            }
        }


        /// <summary>
        /// Constant true, independent of device or connection state.
        /// </summary>
        public bool NeedsThroughputCorrectionForVpn
        {
            get
            {
                return true;
            }
        }


        /// <summary>
        /// Subscriptions are kept by ResourceManager, not by this object, so handlers added here
        /// stay attached to that manager as long as it holds them.
        /// </summary>
        public event Action<Galrotro.DeviceAccess.Contracts.IL1MobileDeviceInfoAboutStatus> DeviceStatusChanged    // MIII event sends: Evt_Device_Status_Change
        {
            add { ResourceManager.DeviceStatusChanged += value; }
            remove { ResourceManager.DeviceStatusChanged -= value; }
        }

        public event Action<MD.L1MobileConState> OnMobileConStateChange
        {
            add { ResourceManager.OnMobileConStateChange += value; }
            remove { ResourceManager.OnMobileConStateChange -= value; }
        }


        /// <summary>
        /// Forwarded to QueryAvailableNetworksManager; QueryAvailableNetworks below returns
        /// nothing, so any results would have to arrive through an event.
        /// </summary>
        public event Action<Galrotro.DeviceAccess.Contracts.OnQueryAvailableNetworksEventArgs> OnQueryAvailableNetworks
        {
            add { QueryAvailableNetworksManager.OnQueryAvailableNetworks += value; }
            remove { QueryAvailableNetworksManager.OnQueryAvailableNetworks -= value; }
        }

        public event Action<MD.IL1MobileConnectionInfoAboutData> NetworkAdapterActivated
        {
            add { DeviceManager.NetworkAdapterActivated += value; }
            remove { DeviceManager.NetworkAdapterActivated -= value; }
        }

        /// <summary>
        /// These connection-lifecycle events all forward to ReportingNotifications, the same place
        /// Signal notifies for Connect and Disconnect.
        /// </summary>
        public event Action<MD.IL1MobileNetworkInfoAboutCarrier> NetworkCarrierChanged
        {
            add { ReportingNotifications.NetworkCarrierChanged += value; }

            remove { ReportingNotifications.NetworkCarrierChanged -= value; }
        }

        public event Action<MD.ConnectionBrokenEventArgs> ConnectionBreaking
        {
            add { ReportingNotifications.ConnectionBreaking += value; }
            remove { ReportingNotifications.ConnectionBreaking -= value; }
        }

        public event Base.Contracts.Action ConnectionBreakingFailed;


        public event Action<MD.ConnectionBrokenEventArgs> ConnectionBroken
        {
            add { ReportingNotifications.ConnectionBroken += value; }
            remove { ReportingNotifications.ConnectionBroken -= value; }
        }

        public event Action<MD.ConnectionEstablishedEventArgs> ConnectionEstablished
        {
            add { ReportingNotifications.ConnectionEstablished += value; }
            remove { ReportingNotifications.ConnectionEstablished -= value; }
        }



        /// <summary>
        /// Forwarded to ObraTo, which also holds the SMS-completion and PIN-result events further
        /// down.
        /// </summary>
        public event Base.Contracts.Action DeviceOrSimGone
        {
            add { ObraTo.DeviceOrSimGone += value; }
            remove { ObraTo.DeviceOrSimGone -= value; }
        }

        public event Base.Contracts.Action FirstNetworkAvailable
        {
            add { DeviceManager.FirstNetworkAvailable += value; }
            remove { DeviceManager.FirstNetworkAvailable -= value; }
        }

        public event Action<MD.ConnectionEstablishedEventArgs> PppConnectionEstablished
        {
            add { ReportingNotifications.PppConnectionEstablished += value; }
            remove { ReportingNotifications.PppConnectionEstablished -= value; }
        }

        public event Action<MD.NetworkAvailableData> NetworkAvailable
        {
            add { ReportingNotifications.NetworkAvailable += value; }
            remove { ReportingNotifications.NetworkAvailable -= value; }
        }

        public event Action<MD.ConnectingFailedData> ConnectingFailed
        {
            add { ReportingNotifications.ConnectingFailed += value; }
            remove { ReportingNotifications.ConnectingFailed -= value; }
        }

        /// <summary>
        /// Signal raises the UiConnecting and UiDisconnecting notifications before it queues the
        /// matching WAN request.
        /// </summary>
        public event Action<MD.UiConnectingData> UiConnecting
        {
            add { ReportingNotifications.UiConnecting += value; }
            remove { ReportingNotifications.UiConnecting -= value; }
        }

        public event Action<bool> UiDisconnecting
        {
            add { ReportingNotifications.UiDisconnecting += value; }
            remove { ReportingNotifications.UiDisconnecting -= value; }
        }


        /// <summary>
        /// Queues a SetAutomaticRequest, which carries no arguments, and waits for it.
        /// </summary>
        public void SetAutomatic()
        {
            CheckDisposed();

            AsyncCallbackEx async = null;
            object asyncState = null;
            SetAutomaticRequest request = new SetAutomaticRequest(async, asyncState);
            Tracer trace = new Tracer();

            try
            {
                Enqueue(request);

                request.EndInvoke();
                request._EndTime = DateTime.Now;
            }
            catch (Exception e)
            {
                trace.WriteErrorLine(e.ToString());
                throw;
            }
            finally
            {
                trace.Dispose();
            }
        }

        /// <summary>
        /// The prohibit flag travels in the request; it is not added to the trace text.
        /// </summary>
        public void ProhibitConnect(bool prohibit)
        {
            CheckDisposed();

            AsyncCallbackEx async = null;
            object asyncState = null;
            ProhibitConnectRequest request = new ProhibitConnectRequest(prohibit, async, asyncState);
            Tracer trace = new Tracer();

            try
            {
                Enqueue(request);

                request.EndInvoke();
                request._EndTime = DateTime.Now;
            }
            catch (Exception e)
            {
                trace.WriteErrorLine(e.ToString());
                throw;
            }
            finally
            {
                trace.Dispose();
            }
        }

        /// <summary>
        /// Sets the exit reason directly on the caller's thread, with no disposal check and no
        /// queuing, so it still works during shutdown.
        /// </summary>
        public void SetExitReason(CloseReason reason)
        {
            InternalExitReason = reason;
        }

        /// <summary>
        /// Passes straight to the base's InternalSetResume, again without the queue or a disposal
        /// check.
        /// </summary>
        public void SetResume(bool isResume)
        {
            InternalSetResume(isResume);
        }

        /// <summary>
        /// Waits only for the request itself to be handled.
        /// </summary>
        public void QueryAvailableNetworks(MD.L1NetworkQueryType type)
        {
            CheckDisposed();

            AsyncCallbackEx async = null;
            object asyncState = null;
            QueryAvailableNetworksRequest request = new QueryAvailableNetworksRequest(type, async, asyncState);
            Tracer trace = new Tracer();

            try
            {
                Enqueue(request);

                request.EndInvoke();
                request._EndTime = DateTime.Now;
            }
            catch (Exception e)
            {
                trace.WriteErrorLine(e.ToString());
                throw;
            }
            finally
            {
                trace.Dispose();
            }
        }

        public void SetProviderStatus(MD.L1ProviderStatusData status)
        {
            CheckDisposed();

            AsyncCallbackEx async = null;
            object asyncState = null;
            SetProviderStatusRequest request = new SetProviderStatusRequest(status, async, asyncState);
            // status.ToString() is evaluated before the try, so an exception here is neither
            // logged by the catch nor preceded by a tracer.
            Tracer trace = new Tracer(status.ToString());

            try
            {
                Enqueue(request);

                request.EndInvoke();
                request._EndTime = DateTime.Now;
            }
            catch (Exception e)
            {
                trace.WriteErrorLine(e.ToString());
                throw;
            }
            finally
            {
                trace.Dispose();
            }
        }

        /// <summary>
        /// Returns the Status field the actor thread set on the request, read after the wait
        /// completes.
        /// </summary>
        public MD.L1ProviderStatusData GetProviderStatus()
        {
            CheckDisposed();

            AsyncCallbackEx async = null;
            object asyncState = null;
            GetProviderStatusRequest request = new GetProviderStatusRequest(async, asyncState);
            Tracer trace = new Tracer();

            try
            {
                Enqueue(request);

                request.EndInvoke();
                request._EndTime = DateTime.Now;
                return request.Status;
            }
            catch (Exception e)
            {
                trace.WriteErrorLine(e.ToString());
                throw;
            }
            finally
            {
                trace.Dispose();
            }
        }

        /// <summary>
        /// Forwarded to LegacyProviderStatus, not to ReportingNotifications like the other status
        /// events.
        /// </summary>
        public event Action<MD.ProviderStatusChangeData> ProviderStatusConfirmed
        {
            add { LegacyProviderStatus.ProviderStatusConfirmed += value; }
            remove { LegacyProviderStatus.ProviderStatusConfirmed -= value; }
        }

        /// <summary>
        /// Always returns null, so callers must handle a missing value.
        /// </summary>
        public MD.IL1MobileDeviceInfo GetCurrentalvoZoDeviceInfo()
        {
            return null;
        }

        //ATCommands

        #region MD.IL1AtCommands members

        bool MD.IL1AtCommands.IsInitialized
        {
            get
            {
                // Reads the base class's IsInitialized through its type name, not a flag held by
                // this instance.
                return SingleThreadActor.IsInitialized;
            }
        }

        /// <summary>
        /// Queued like the other commands; the request carries atCommands so the actor thread uses
        /// the shared helper.
        /// </summary>
        public void SendAtCommand(string command)
        {
            CheckDisposed();

            AsyncCallbackEx async = null;
            object asyncState = null;
            SendAtCommandRequest request = new SendAtCommandRequest(atCommands, command, async, asyncState);
            Tracer trace = new Tracer(command);

            try
            {
                Enqueue(request);

                request.EndInvoke();
                request._EndTime = DateTime.Now;
            }
            catch (Exception e)
            {
                trace.WriteErrorLine(e.ToString());
                throw;
            }
            finally
            {
                trace.Dispose();
            }
        }

        /// <summary>
        /// Calls the helper directly on the caller's thread, with no queue and no disposal check.
        /// </summary>
        public void StartMonitoring()
        {
            atCommands.StartMonitoring();
        }

        public void StopMonitoring()
        {
            atCommands.StopMonitoring();
        }

        /// <summary>
        /// All three AT events subscribe on atCommands, the same instance used by SendAtCommand.
        /// </summary>
        public event Action<string> ReceivedOrSentCommand
        {
            add { atCommands.ReceivedOrSentCommand += value; }
            remove { atCommands.ReceivedOrSentCommand -= value; }
        }

        public event Base.Contracts.Action MonitoringStarted
        {
            add { atCommands.MonitoringStarted += value; }
            remove { atCommands.MonitoringStarted -= value; }
        }

        public event Base.Contracts.Action MonitoringStopped
        {
            add { atCommands.MonitoringStopped += value; }
            remove { atCommands.MonitoringStopped -= value; }
        }

        #endregion

        #region MD.IL1UssdCommands members

        /// <summary>
        /// An empty command also raises ArgumentNullException. Validation runs before
        /// CheckDisposed, so bad input is reported first even after disposal.
        /// </summary>
        public void SendUssdCommand(string command)
        {
            if (string.IsNullOrEmpty(command))
            {
                throw new ArgumentNullException("command");
            }
            CheckDisposed();

            AsyncCallbackEx async = null;
            object asyncState = null;
            SendUssdCommandRequest request = new SendUssdCommandRequest(this.ussdCommands, command, async, asyncState);
            Tracer trace = new Tracer(command);

            try
            {
                Enqueue(request);

                request.EndInvoke();
                request._EndTime = DateTime.Now;
            }
            catch (Exception e)
            {
                trace.WriteErrorLine(e.ToString());
                throw;
            }
            finally
            {
                trace.Dispose();
            }
        }

        /// <summary>
        /// These USSD events attach to ussdCommands, the same helper that SendUssdCommandRequest
        /// receives.
        /// </summary>
        public event Base.Contracts.Action DeviceGone
        {
            add { this.ussdCommands.DeviceGone += value; }
            remove { this.ussdCommands.DeviceGone -= value; }
        }

        public event Base.Contracts.Action<string, byte[], string> ValidReceivedCommand
        {
            add { this.ussdCommands.ValidReceivedCommand += value; }
            remove { this.ussdCommands.ValidReceivedCommand -= value; }
        }

        public event Action<string> InvalidReceivedCommand
        {
            add { this.ussdCommands.InvalidReceivedCommand += value; }
            remove { this.ussdCommands.InvalidReceivedCommand -= value; }
        }

        #endregion




        #region MD.IL1SmsHandler members

        /// <summary>
        /// Subscriptions are kept by ObraTo; SendSms itself returns only after its own request has
        /// finished.
        /// </summary>
        public event Action<MD.IL1SentSmsInfo> SendingSmsCompleted
        {
            add { ObraTo.SendingSmsCompleted += value; }
            remove { ObraTo.SendingSmsCompleted -= value; }
        }


        public event Base.Contracts.Action SmsReceived;

        public event Base.Contracts.Action CurrentProfileChanged;

        public event Base.Contracts.Action AvailableProfilesChanged;

        public MD.IL1MobileProfile ProfileInfo
        {
            get;
            private set;
        }

        public void GetAvailableProfiles(System.Collections.Generic.IList<MD.IL1MobileProfile> profiles)
        {
        }


  

        #endregion MD.IL1SmsHandler members


        /// <summary>
        /// Read live from CurrentInformation on each access; nothing is cached here.
        /// </summary>
        public MD.IL1MobileSimInfo SimInfo
        {
            get { return CurrentInformation.Sim; }
        }

        /// <summary>
        /// Forwarded to CurrentInformation, the same source as the SimInfo, NetworkInfo and
        /// ConnectionInfo properties.
        /// </summary>
        public event Action<MD.L1MobileDeviceAccessChange> InfoChanged
        {
            add { CurrentInformation.InfoChanged += value; }
            remove { CurrentInformation.InfoChanged -= value; }
        }

        public MD.IL1MobileNetworkInfo NetworkInfo
        {
            get { return CurrentInformation.ExternalNetwork; }
        }

        public MD.IL1MobileConnectionInfo ConnectionInfo
        {
            get { return CurrentInformation.ExternalConnection; }
        }

        public event Base.Contracts.Action AbcErrorOnConnect
        {
            add { CurrentInformation.AbcErrorOnConnect += value; }
            remove { CurrentInformation.AbcErrorOnConnect -= value; }
        }

        /// <summary>
        /// ChangePin and TogglePinRequest return nothing themselves; these two events, kept on
        /// ObraTo, are the outcome channel this class offers.
        /// </summary>
        public event Action<bool> ChangingPinFinished
        {
            add { ObraTo.ChangingPinFinished += value; }
            remove { ObraTo.ChangingPinFinished -= value; }
        }

        public event Action<bool> TogglingPinRequestFinished
        {
            add { ObraTo.TogglingPinRequestFinished += value; }
            remove { ObraTo.TogglingPinRequestFinished -= value; }
        }
        #endregion MD.IL1MobileDeviceAccess members

        #region XXprivate XXmethods

        // Helper methods

        private bool StartOrStopSdk(bool startIt)
        {
            // Shared by StartSdk and StopSdk; the trace records the flag, so start and stop can be
            // told apart in the log.
            CheckDisposed();

            AsyncCallbackEx async = null;
            object asyncState = null;
            StartOrStopSdkRequest request = new StartOrStopSdkRequest(startIt, async, asyncState);

            Tracer trace = new Tracer(startIt);

            try
            {
                Enqueue(request);

                request.EndInvoke();
                request._EndTime = DateTime.Now;
                return request.Success;
            }
            catch (Exception e)
            {
                trace.WriteErrorLine(e.ToString());
                throw;
            }
            finally
            {
                trace.Dispose();
            }
        }

        /// <summary>
        /// The parameter must be the two-slot array built by EnterPin: the as cast gives null for
        /// anything else, and the bool unboxing needs slot 1 to hold a bool.
        /// </summary>
        private void ThreadPoolEnterPin(object parameter)
        {
            object[] param = parameter as object[];
            string pin = param[0] as string;
            bool isPin2 = (bool)param[1];

            AsyncCallbackEx async = null;
            object asyncState = null;
            EnterPinRequest request = new EnterPinRequest(pin, isPin2, async, asyncState);

            // A failed request or disposal check is only logged: rethrown on this pool thread, it
            // would end the process.
            using (Tracer trace = new Tracer())
            {
                try
                {
                    // Here CheckDisposed runs inside the try, unlike the synchronous methods, so a
                    // disposed or uninitialised actor only produces a log line.
                    CheckDisposed();
                    Enqueue(request);

                    request.EndInvoke();
                    request._EndTime = DateTime.Now;
                }
                catch (Exception e)
                {
                    trace.WriteErrorLine(e.ToString());
                }
            }
        }

        private void ThreadPoolChangePin(object parameter)
        {
            // Indices mirror ChangePin's array; slot 2 must hold a boxed bool or the cast throws
            // before the try is reached.
            object[] param = parameter as object[];
            string oldPin = param[0] as string;
            string newPin = param[1] as string;
            bool isPin2 = (bool)param[2];

            AsyncCallbackEx async = null;
            object asyncState = null;
            ChangePinRequest request = new ChangePinRequest(oldPin, newPin, isPin2, async, asyncState);

            // A failed request or disposal check is only logged: rethrown on this pool thread, it
            // would end the process.
            using (Tracer trace = new Tracer())
            {
                try
                {
                    CheckDisposed();
                    Enqueue(request);

                    request.EndInvoke();
                    request._EndTime = DateTime.Now;
                }
                catch (Exception e)
                {
                    trace.WriteErrorLine(e.ToString());
                }
            }
        }

        private void ThreadPoolTogglePinRequest(object parameter)
        {
            // Unpacks TogglePinRequest's array: the pin from slot 0 and the enable flag from slot
            // 1.
            object[] param = parameter as object[];
            string pin = param[0] as string;
            bool enable = (bool)param[1];

            AsyncCallbackEx async = null;
            object asyncState = null;
            RequestPinRequest request = new RequestPinRequest(pin, enable, async, asyncState);

            // A failed request or disposal check is only logged: rethrown on this pool thread, it
            // would end the process.
            using (Tracer trace = new Tracer(enable))
            {
                try
                {
                    CheckDisposed();
                    Enqueue(request);

                    request.EndInvoke();
                    request._EndTime = DateTime.Now;
                    // Written only after a successful wait. A null _Error becomes an empty string,
                    // so the line is always logged, ending in the error text when there is one.
                    trace.WriteTraceLine("M3SingleThreadCalls.TogglePinRequest: " + (request._Error ?? string.Empty));
                }
                catch (Exception e)
                {
                    trace.WriteErrorLine(e.ToString());
                }
            }
        }

        #endregion XXprivate XXmethods
    }
}
