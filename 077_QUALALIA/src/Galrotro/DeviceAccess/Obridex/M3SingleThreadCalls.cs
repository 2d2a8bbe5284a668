/*
 * Exposes mobile-device operations as blocking calls on one process-wide instance: connection
 * signals, SMS, phonebook, PIN, IMSI switching, WAN selection, and AT and USSD commands. Most
 * methods follow the same path. They check for disposal, wrap their arguments in a request object,
 * hand it to the base actor with Enqueue and wait on EndInvoke. They then read any result fields
 * from that same request, and log any exception through a Tracer before rethrowing it. A few paths
 * skip the queue: flight-mode and save-background signals go straight to MIII, phone-side contacts
 * come from the contact accessor, and AT monitoring calls the AT command object directly. The SMS
 * and phonebook reads turn failures into status objects instead of throwing, and nearly every
 * event forwards its subscriptions to the static or helper object that holds them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Galrotro.Base.Contracts;
using Galrotro.Common;
using Galrotro.Data;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.DeviceAccess.Interfaces;
using Galrotro.LogEngine;
using Galrotro.SmsContactManager;

namespace Galrotro.DeviceAccess.Obridex {
    /// <summary>
    /// Single process-wide actor, reachable only through GetObject because the constructor is
    /// private. Each queued call passes a request object to the SingleThreadActor base, and the
    /// caller blocks in EndInvoke, so the public methods behave synchronously for the caller while
    /// the work is handled through the base queue.
    /// </summary>
    internal sealed class M3SingleThreadCalls : 
        SingleThreadActor, IMobileConnectionServices, IPhonebookHandler, ISmsHandler, IMobileDeviceAccessExtras, IL1AtCommands, IL1UssdCommands {
#region Singleton members
        /// <summary>
        /// Created lazily under singletonLock. It stays null if the constructor throws, so a later
        /// GetObject call tries the construction again.
        /// </summary>
        private static M3SingleThreadCalls singleton = null;
        /// <summary>
        /// Guards the check-and-create in GetObject so that two threads cannot both construct an
        /// instance and overwrite each other's result.
        /// </summary>
        private static readonly Object singletonLock = new Object();
        /// <summary>
        /// AT command helper obtained once in the constructor. SendAtCommand passes it into each
        /// request, while the monitoring calls and the AT events use it directly.
        /// </summary>
        private readonly AtCommandsOnPelsaTor atCommands;
        /// <summary>
        /// USSD command helper obtained once in the constructor. SendUssdCommand passes it into
        /// each request, and the USSD events forward their subscriptions to it.
        /// </summary>
        private readonly UssdCommandsOnPelsaTor ussdCommands;

        /// <summary>
        /// Method to provide a singleton for this class
        /// </summary>
        /// <param name="opcoIdCorrector">The OpcoID corrector for this platform</param>
        /// <param name="speedCalculator">The component to determine speed based on background traffic</param>
        /// <returns>The singleton instance</returns>
        public static M3SingleThreadCalls GetObject(IOpcoIdCorrector opcoIdCorrector, ISpeedCalculator speedCalculator) {
            // The null checks sit inside the creation branch, so they apply only until an instance
            // exists. After that, later arguments are ignored, null ones included, and the
            // existing instance is returned unchanged.
            lock (singletonLock) {
                if (singleton == null) {
                    if (opcoIdCorrector == null) {
                        throw new ArgumentNullException("opcoIdCorrector");
                    }
                    if (speedCalculator == null) {
                        throw new ArgumentNullException("speedCalculator");
                    }
                    singleton = new M3SingleThreadCalls(opcoIdCorrector, speedCalculator);
                }
                return singleton;
            }
        }

        /// <summary>
        /// The base receives the result of StackHandler.GetCaller(). The body writes the two
        /// collaborators into static properties on ObraTo and ResourceManager, so construction
        /// changes state other code sees. If a later step throws, those static assignments remain
        /// while singleton stays null.
        /// </summary>
        private M3SingleThreadCalls(IOpcoIdCorrector opcoIdCorrector, ISpeedCalculator speedCalculator) : 
            base(StackHandler.GetCaller()) {
            try {
                ObraTo.OpcoIdCorrector = opcoIdCorrector;
                ResourceManager.SpeedCalculator = speedCalculator;
                // Both helpers come from their own GetObject calls. Any exception here passes
                // through the bare rethrow below and out of GetObject with its original stack
                // trace.
                atCommands = AtCommandsOnPelsaTor.GetObject();
                ussdCommands = UssdCommandsOnPelsaTor.GetObject();
            }
            catch {
                // Anything else is failure.
                throw;
            }
        }
#endregion Singleton members

#region implementation of ISingleThreadCalls
        public void Signal(OpCode operation, Int64 tickCount) {
            CheckDisposed();
            // SaveBackground is handled before any request or Tracer exists, so it is neither
            // queued nor traced; MIII receives it with a tick count of zero.
            if (operation == OpCode.SaveBackground) {
                MIII.Signal(OpCode.SaveBackground, 0);
                return;
            }
            AsyncCallbackEx asyncCallback = null;
            Object state = null;
            SignalRequest mr = null;

            // The default request carries the incoming opcode with a fresh tick count. The two UI
            // cases below replace it with a different opcode, and any opcode not listed in the
            // switch is queued exactly as built here.
            mr = new SignalRequest(operation, TickProvider.GetTickCount(), asyncCallback, state);
            using (Tracer tr = new Tracer(operation)) {
                try {
                    switch (operation) {
                        // Flight-mode changes go directly to MIII with tick count zero and return
                        // from inside the using block. The request built above is therefore
                        // dropped, while the Tracer is still disposed.
                        case OpCode.FlightModeOff:
                            MIII.Signal(OpCode.FlightModeOff, 0);
                            return;
                        case OpCode.FlightModeOn:
                            MIII.Signal(OpCode.FlightModeOn, 0);
                            return;
                        // Connecting is reported first, and the queued request then carries
                        // UI_ConnectingWWAN_AfterConfirmation instead of the original opcode.
                        // Example: calling with UI_ConnectingWWAN raises the notification with the
                        // current time and tick count, then queues the AfterConfirmation variant
                        // stamped with a newer tick count.
                        case OpCode.UI_ConnectingWWAN:
                            ReportingNotifications.UI_ConnectingWWAN(DateTime.Now, TickProvider.GetTickCount(),
                                                                     false);
                            mr = new SignalRequest(OpCode.UI_ConnectingWWAN_AfterConfirmation,
                                                   TickProvider.GetTickCount(), asyncCallback, state);
                            break;
                        // Same pattern as connecting: report the disconnect with false, then queue
                        // UI_Disconnecting_AfterConfirmation in place of the incoming opcode.
                        case OpCode.UI_Disconnecting:
                            ReportingNotifications.UI_Disconnecting(false);
                            mr = new SignalRequest(OpCode.UI_Disconnecting_AfterConfirmation,
                                                   TickProvider.GetTickCount(), asyncCallback, state);
                            break;
                    }
                    // Waits on the queued request before stamping _EndTime. An exception from
                    // queueing or waiting skips the stamp and goes to the handler below.
                    Enqueue(mr);
                    mr.EndInvoke();
                    mr._EndTime = DateTime.Now;
                }
                catch (Exception ex) {
                    // Logs the full exception text, then rethrows with the original stack trace,
                    // so callers see the same failure the actor reported.
                    tr.WriteErrorLine(ex.ToString());
                    throw;
                }
            }
        }

        public void SendSms(Guid id, String to, String message, DateTime time, SendSmsMode outbox) {
            CheckDisposed();
            AsyncCallbackEx asyncCallback = null;
            Object state = null;
            SendSMSRequest mr = null;

            // Newlines are replaced before both the request and the trace text are built, so the
            // traced message matches the one that is queued.
            message = Tools.ReplaceNewLines(message);

            mr = new SendSMSRequest(id, to, message, time, outbox, asyncCallback, state);
            // The trace label joins id, recipient, outbox mode and message. For recipient 123 and
            // mode M it reads the id, then ";To=123;Outbox=M: ", then the message text.
            using (Tracer tr = new Tracer(id + ";To=" + to + ";Outbox=" + outbox + ": " + message)) {
                try {
                    Enqueue(mr);
                    mr.EndInvoke();
                    mr._EndTime = DateTime.Now;
                }
                catch (Exception ex) {
                    tr.WriteErrorLine(ex.ToString());
                    throw;
                }
            }
        }

        public SmsInfo EvaluateSms(String message) {
            CheckDisposed();
            AsyncCallbackEx asyncCallback = null;
            Object state = null;
            EvaluateSmsRequest mr = null;
            SmsInfo result = null;

            mr = new EvaluateSmsRequest(message, asyncCallback, state);
            using (Tracer tr = new Tracer(message)) {
                try {
                    Enqueue(mr);
                    mr.EndInvoke();
                    mr._EndTime = DateTime.Now;
                    // The classification is read from the request's Info only after EndInvoke
                    // returns. If anything throws, the exception is rethrown, so a null result
                    // reaches the caller only when Info itself is null.
                    result = mr.Info;
                }
                catch (Exception ex) {
                    tr.WriteErrorLine(ex.ToString());
                    throw;
                }
            }
            return result;
        }

        public void RemoveContacts(ContactsOption option) {
            CheckDisposed();
            AsyncCallbackEx asyncCallback = null;
            Object state = null;
            RemoveContactsRequest mr = null;

            // Removal runs through the queue like the other writes. The option is the only input
            // and also serves as the trace label.
            mr = new RemoveContactsRequest(option, asyncCallback, state);
            using (Tracer tr = new Tracer(option)) {
                try {
                    Enqueue(mr);
                    mr.EndInvoke();
                    mr._EndTime = DateTime.Now;
                }
                catch (Exception ex) {
                    tr.WriteErrorLine(ex.ToString());
                    throw;
                }
            }
        }

        public void RemoveSmsMessages(RemoveSmsOption remove) {
            CheckDisposed();
            AsyncCallbackEx asyncCallback = null;
            Object state = null;
            RemoveSmsMessagesRequest mr = null;

            // Same queue-and-wait pattern as RemoveContacts, with the removal option as both
            // request input and trace label.
            mr = new RemoveSmsMessagesRequest(remove, asyncCallback, state);
            using (Tracer tr = new Tracer(remove)) {
                try {
                    Enqueue(mr);
                    mr.EndInvoke();
                    mr._EndTime = DateTime.Now;
                }
                catch(Exception ex)
				{
                    tr.WriteErrorLine(ex.ToString());
					throw;
				}
			}
		}

        public void SetPIN(String value, PinPuk option, String newPin) {
            CheckDisposed();
            AsyncCallbackEx asyncCallback = null;
            Object state = null;
            SetPINRequest mr = null;

            mr = new SetPINRequest(value, option, newPin, asyncCallback, state);
            // The Tracer gets no arguments, so neither the PIN value nor newPin is written to the
            // trace.
            using (Tracer tr = new Tracer()) {
                try {
                    Enqueue(mr);
                    mr.EndInvoke();
                    mr._EndTime = DateTime.Now;
                }
                catch (Exception ex) {
                    tr.WriteErrorLine(ex.ToString());
                    throw;
                }
            }
        }

        public Boolean ChangePIN(String oldValue, String newValue, PinPuk option) {
            CheckDisposed();
            AsyncCallbackEx asyncCallback = null;
            Object state = null;
            ChangePINRequest mr = null;
            Boolean result = false;

            mr = new ChangePINRequest(oldValue, newValue, option, asyncCallback, state);
            using (Tracer tr = new Tracer()) {
                try {
                    Enqueue(mr);
                    mr.EndInvoke();
                    mr._EndTime = DateTime.Now;
                    // The Boolean outcome is the request's Rc after EndInvoke. A thrown exception
                    // is rethrown rather than turned into false.
                    result = mr.Rc;
                }
                catch (Exception ex) {
                    tr.WriteErrorLine(ex.ToString());
                    throw;
                }
            }
            return result;
        }

        public Boolean RequestPIN(String pinValue, Boolean enterPIN) {
            CheckDisposed();
            AsyncCallbackEx asyncCallback = null;
            Object state = null;
            RequestPINRequest mr = null;
            Boolean result = false;

            mr = new RequestPINRequest(pinValue, enterPIN, asyncCallback, state);
            // Only the enterPIN flag is traced, never pinValue. The returned Boolean comes from
            // the request's Rc after the wait.
            using (Tracer tr = new Tracer(enterPIN)) {
                try {
                    Enqueue(mr);
                    mr.EndInvoke();
                    mr._EndTime = DateTime.Now;
                    result = mr.Rc;
                }
                catch (Exception ex) {
                    tr.WriteErrorLine(ex.ToString());
                    throw;
                }
            }
            return result;
        }

        public void SelectWan(Int32 operatorID, ConnectionType connectionType) {
            CheckDisposed();
            AsyncCallbackEx asyncCallback = null;
            Object state = null;
            SelectWanRequest mr = null;

            mr = new SelectWanRequest(operatorID, connectionType, asyncCallback, state);
            // The trace label is the operator id followed by ";B=" and the connection type, for
            // example "5;B=" plus the type name for operator 5.
            using (Tracer tr = new Tracer(operatorID+";B="+connectionType)) {
                try {
                    Enqueue(mr);
                    mr.EndInvoke();
                    mr._EndTime = DateTime.Now;
                }
                catch (Exception ex) {
                    tr.WriteErrorLine(ex.ToString());
                    throw;
                }
            }
        }

        /// <summary>
        /// Never throws to the caller. A CheckDisposed failure yields an SmsData marked
        /// MOBILE_NOT_AVAILABLE, and any later failure yields one marked MOBILE_ERROR, each with
        /// the exception text in AdditionalInfo.
        /// </summary>
        public SmsData ReadSmsData() {
            AsyncCallbackEx asyncCallback = null;
            Object state = null;
            ReadSmsDataRequest mr = null;

            mr = new ReadSmsDataRequest(asyncCallback, state);
            using (Tracer tr = new Tracer()) {
                try {
                    // CheckDisposed runs inside its own try, so its exception is caught here
                    // rather than by the outer handler. This keeps disposal or failed
                    // initialisation distinct from operational errors in IsReady.
                    try {
                        CheckDisposed();
                    }
                    catch (Exception disposedEx) {
                        SmsData disposedData = new SmsData();
                        // Reset runs before the status fields are filled, so the assignments that
                        // follow are the values the caller sees.
                        disposedData.Reset();
                        disposedData.AdditionalInfo = disposedEx.ToString();
                        disposedData.Timestamp = DateTime.Now;
                        disposedData.IsReady = InfoMode.MOBILE_NOT_AVAILABLE;
                        return disposedData;
                    }
                    Enqueue(mr);
                    mr.EndInvoke();
                    mr._EndTime = DateTime.Now;
                    // Timestamp is overwritten with the moment the data is returned here, not left
                    // at whatever time the request set.
                    mr.SmsData.Timestamp = DateTime.Now;
                    tr.WriteTraceLine((mr.SmsData).ToString());
                    return mr.SmsData;
                }
                catch (Exception ex) {
                    // Any failure while queueing or waiting is logged and turned into a
                    // MOBILE_ERROR result instead of being rethrown, unlike most methods in this
                    // class.
                    tr.WriteErrorLine(ex.ToString());
                    SmsData smsData = new SmsData();
                    smsData.Reset();
                    smsData.Timestamp = DateTime.Now;
                    smsData.AdditionalInfo = ex.ToString();
                    smsData.IsReady = InfoMode.MOBILE_ERROR;
                    return smsData;
                }
            }
        }

        /// <summary>
        /// Mirrors ReadSmsData for phonebook data. The CheckDisposed failure gives
        /// MOBILE_NOT_AVAILABLE, anything else gives MOBILE_ERROR, and nothing is thrown to the
        /// caller.
        /// </summary>
        public PhonebookData ReadPhonebookData() {
            AsyncCallbackEx asyncCallback = null;
            Object state = null;
            ReadPhonebookDataRequest mr = null;

            mr = new ReadPhonebookDataRequest(asyncCallback, state);
            using (Tracer tr = new Tracer()) {
                try {
                    try {
                        CheckDisposed();
                    }
                    catch (Exception disposedEx) {
                        PhonebookData disposedData = new PhonebookData();
                        disposedData.Reset();
                        disposedData.AdditionalInfo = disposedEx.ToString();
                        disposedData.Timestamp = DateTime.Now;
                        disposedData.IsReady = InfoMode.MOBILE_NOT_AVAILABLE;
                        return disposedData;
                    }
                    Enqueue(mr);
                    mr.EndInvoke();
                    mr._EndTime = DateTime.Now;
                    // The timestamp reflects when the data is handed back, as in ReadSmsData.
                    mr.PhonebookData.Timestamp = DateTime.Now;
                    tr.WriteTraceLine((mr.PhonebookData).ToString());
                    return mr.PhonebookData;
                }
                catch (Exception ex) {
                    tr.WriteErrorLine(ex.ToString());
                    PhonebookData phoneData = new PhonebookData();
                    phoneData.Reset();
                    phoneData.Timestamp = DateTime.Now;
                    phoneData.AdditionalInfo = ex.ToString();
                    phoneData.IsReady = InfoMode.MOBILE_ERROR;
                    return phoneData;
                }
            }
        }

        public SwitchStatus SwitchImsi(ImsiType imsiType) {
            CheckDisposed();
            AsyncCallbackEx asyncCallback = null;
            Object state = null;
            SwitchImsiRequest mr = null;
            SwitchStatus result = null;

            mr = new SwitchImsiRequest(imsiType, asyncCallback, state);
            using (Tracer tr = new Tracer(imsiType)) {
                try {
                    Enqueue(mr);
                    mr.EndInvoke();
                    mr._EndTime = DateTime.Now;
                    // The status object is taken from the request after the wait. Exceptions are
                    // rethrown rather than producing a null status.
                    result = mr.SwitchStatus;
                }
                catch (Exception ex) {
                    tr.WriteErrorLine(ex.ToString());
                    throw;
                }
            }
            return result;
        }

        public void AddWanDeviceSelected(ConnectivityType ct, DeviceType dt) {
            CheckDisposed();
            AsyncCallbackEx asyncCallback = null;
            Object state = null;
            AddWanDeviceStartedRequest mr = null;

            // The request is built from the connectivity and device types. The Tracer has no
            // label, so neither value appears in the trace.
            mr = new AddWanDeviceStartedRequest(ct, dt, asyncCallback, state);
            using (Tracer tr = new Tracer()) {
                try {
                    Enqueue(mr);
                    mr.EndInvoke();
                    mr._EndTime = DateTime.Now;
                }
                catch (Exception ex) {
                    tr.WriteErrorLine(ex.ToString());
                    throw;
                }
            }
        }

        public void SaveContacts(ContactsOption option, List<PhonebookEntry> phonebookEntries) {
            CheckDisposed();
            using (Tracer tr = new Tracer(option)) {
                AsyncCallbackEx asyncCallback = null;
                Object state = null;
                SaveContactsRequest mr = null;

                mr = new SaveContactsRequest(option, phonebookEntries, asyncCallback, state);
                try {
                    // Each entry is traced before the request is queued, so phonebookEntries must
                    // not be null. A null list throws in this loop, and that exception is logged
                    // and rethrown.
                    foreach (PhonebookEntry item in phonebookEntries) {
                        tr.WriteTraceLine(item);
                    }
                    Enqueue(mr);
                    mr.EndInvoke();
                    mr._EndTime = DateTime.Now;
                }
                catch (Exception ex) {
                    tr.WriteErrorLine(ex.ToString());
                    throw;
                }
            }
        }

        public List<PhonebookEntry> ReadContacts(ContactsOption option) {
            CheckDisposed();
            using (Tracer tr = new Tracer(option)) {
                try {
                    List<PhonebookEntry> contactList;
                    // The PHONE option is answered directly from SmsContactAccessor without using
                    // the actor queue; every other option is queued as a ReadContactsRequest.
                    if (option == ContactsOption.PHONE) {
                        List<Contact> list = SmsContactAccessor.ListContact.ReadContactList();
                        contactList = new List<PhonebookEntry>();
                        foreach (Contact item in list)
                        {
                            // Each contact becomes an entry of display name and phone number, in
                            // the same order ReadContactList returned them.
                            PhonebookEntry entry = new PhonebookEntry(item.DisplayName, item.Phone);
                            contactList.Add(entry);
                        }
                    }
                    else
                    {
                        AsyncCallbackEx asyncCallback = null;
                        Object state = null;
                        ReadContactsRequest mr = null;

                        mr = new ReadContactsRequest(option, asyncCallback, state);
                        Enqueue(mr);
                        mr.EndInvoke();
                        mr._EndTime = DateTime.Now;
                        // The queued path can yield a null list, which is returned as is. The null
                        // check below only keeps the trace loop from failing.
                        contactList = mr.ContactList;
                    }
                    if (contactList != null) {
                        foreach (PhonebookEntry pe in contactList) {
                            tr.WriteTraceLine(pe);
                        }
                    }
                    return contactList;
                }
                catch (Exception ex) {
                    tr.WriteErrorLine(ex.ToString());
                    throw;
                }
            }
        }

        public ConnectionData ReadMobileConnectionData() {
            CheckDisposed();
            // Reads straight from MIII after the disposal check, without going through the request
            // queue.
            return MIII.ReadMobileConnectionData();
        }

        public EventData ReadEventData() {
            // This null check comes before CheckDisposed. When MIII is null, the method returns
            // null instead of throwing, even if the instance is disposing or initialisation
            // failed.
            if (MIII == null) {
                return null;
            }
            CheckDisposed();
            return MIII.ReadEventData();
        }

        /// <summary>
        /// Static, so it checks state shared across the actor rather than this instance. Disposal
        /// is tested first. Otherwise a stored initialisation exception is thrown again, the same
        /// object on every call, and each throw resets its stack trace to this point.
        /// </summary>
        public static void CheckDisposed() {
            if (isDisposing) {
                throw new QualaliaException("RemotingServer-CheckDisposed:Disposed!", MessageID.ObjectDisposed);
            }
            if (mIIIInitializeException != null) {
                throw mIIIInitializeException;
            }
        }
#endregion implementation of ISingleThreadCalls

#region implementation of IMobileConnectionServices
        /// <summary>
        /// Constant for this implementation: every caller asking whether VPN throughput needs
        /// correction gets true.
        /// </summary>
        public Boolean NeedsThroughputCorrectionForVpn {
            get { return true; }
        }
        /// <summary>
        /// Subscriptions are forwarded to the static ReportingNotifications. Handlers are therefore
        /// held there, and adding one here is the same as adding it there directly.
        /// </summary>
        public event Action<BearerChangedEventArgs> BearerChanged {
            add { ReportingNotifications.BearerChanged += value; }
            remove { ReportingNotifications.BearerChanged -= value; }
        }

        public event Action<ConnectionBrokenEventArgs> ConnectionBreaking {
            add { ReportingNotifications.ConnectionBreaking += value; }
            remove { ReportingNotifications.ConnectionBreaking -= value; }
        }

        /// <summary>
        /// A field-like event stored on this instance, unlike the others here, which forward to
        /// other objects.
        /// </summary>
        public event Action<EventArgs> ConnectionBreakingFailed;

        public event Action<ConnectionBrokenEventArgs> ConnectionBroken {
            add { ReportingNotifications.ConnectionBroken += value; }
            remove { ReportingNotifications.ConnectionBroken -= value; }
        }

        public event Action<ConnectionEstablishedEventArgs> ConnectionEstablished {
            add { ReportingNotifications.ConnectionEstablished += value; }
            remove { ReportingNotifications.ConnectionEstablished -= value; }
        }

        public event Action<EventArgs> DeviceOrSimGone {
            // Forwarded to ObraTo rather than ReportingNotifications.
            add { ObraTo.DeviceOrSimGone += value; }
            remove { ObraTo.DeviceOrSimGone -= value; }
        }

        public event Action<EventArgs> FirstNetworkAvailable {
            // Forwarded to DeviceManager rather than ReportingNotifications.
            add { DeviceManager.FirstNetworkAvailable += value; }
            remove { DeviceManager.FirstNetworkAvailable -= value; }
        }

        public event Action<LocationChangedEventArgs> LocationChanged {
            add { ReportingNotifications.LocationChanged += value; }
            remove { ReportingNotifications.LocationChanged -= value; }
        }

        public event Action<ConnectionEstablishedEventArgs> PppConnectionEstablished {
            add { ReportingNotifications.PppConnectionEstablished += value; }
            remove { ReportingNotifications.PppConnectionEstablished -= value; }
        }

        public event Action<RoamingChangedEventArgs> RoamingChanged {
            add { ReportingNotifications.RoamingChanged += value; }
            remove { ReportingNotifications.RoamingChanged -= value; }
        }

        public event Action<ThroughputChangedEventArgs> ThroughputChanged {
            add { ReportingNotifications.ThroughputChanged += value; }
            remove { ReportingNotifications.ThroughputChanged -= value; }
        }

        public void SetExitReason(CloseReason reason) {
            // Assigns the reason to the base InternalExitReason; nothing is queued.
            InternalExitReason = reason;
        }

        public void SetResume(Boolean isResume) {
            // Delegates to the base InternalSetResume without a disposal check.
            InternalSetResume(isResume);
        }
#endregion implementation of IMobileConnectionServices

        Boolean IL1AtCommands.IsInitialized {
            // Explicit interface implementation that reports the static
            // SingleThreadActor.IsInitialized flag, not any state of this instance.
            get { return SingleThreadActor.IsInitialized; }
        }

        /// <summary>
        /// This method will send a AT command to the mobile device
        /// </summary>
        /// <param name="command">The AT command to sent</param>
        /// <exception cref="DeviceAccess.Contracts.MobilePlatformException">if the command could not be sent on the mobile device</exception>
        public void SendAtCommand(String command) {
            CheckDisposed();
            AsyncCallbackEx asyncCallback = null;
            Object state = null;
            SendAtCommandRequest mr = null;

            // The shared atCommands object travels inside the request, so the command is issued
            // when the queued request runs, and the caller waits for that.
            mr = new SendAtCommandRequest(atCommands, command, asyncCallback, state);
            using (Tracer tr = new Tracer(command)) {
                try {
                    Enqueue(mr);
                    mr.EndInvoke();
                    mr._EndTime = DateTime.Now;
                }
                catch (Exception ex) {
                    tr.WriteErrorLine(ex.ToString());
                    throw;
                }
            }
        }

        /// <summary>
        /// This method will start a monitoring thread that will monitor the Receive
        /// and Send lines and raise corresponding events.
        /// All commands will be raised whether they are errors or valid commands, in
        /// which case the <see cref="DeviceAccess.Contracts.IL1AtCommands.ReceivedOrSentCommand"/>
        /// event should be used instead.
        /// </summary>
        public void StartMonitoring() {
            // Calls atCommands directly, without CheckDisposed or the queue, so this still runs
            // after disposal.
            atCommands.StartMonitoring();
        }

        /// <summary>
        /// This command will stop the monitoring thread and rase the <see cref="DeviceAccess.Contracts.IL1AtCommands.MonitoringStopped"/>
        /// event.
        /// </summary>
        public void StopMonitoring() {
            // Same direct call as StartMonitoring, with no disposal check and no queueing.
            atCommands.StopMonitoring();
        }

        /// <summary>
        /// This event receives all the received and send commands from the mobile.
        /// To use this event, the <see cref="StartMonitoring"/> should be called.
        /// It differs from the <see cref="IL1UssdCommands.ValidReceivedCommand"/>
        /// and <see cref="IL1UssdCommands.InvalidReceivedCommand"/> events in that
        /// all commands received by this event and not parsed.
        /// </summary>
        public event Action<String> ReceivedOrSentCommand {
            // AT event subscriptions are held by the shared atCommands object, not by this
            // instance.
            add { atCommands.ReceivedOrSentCommand += value; }
            remove { atCommands.ReceivedOrSentCommand -= value; }
        }

        /// <summary>
        /// This event is raied when the monitoring process is started.
        /// </summary>
        public event Action<EventArgs> MonitoringStarted {
            add { atCommands.MonitoringStarted += value; }
            remove { atCommands.MonitoringStarted -= value; }
        }

        /// <summary>
        /// This event is raised when the monitoring process is stopped.
        /// </summary>
        public event Action<EventArgs> MonitoringStopped {
            add { atCommands.MonitoringStopped += value; }
            remove { atCommands.MonitoringStopped -= value; }
        }

        /// <summary>
        /// This command will send a USSD command to the mobile device. The format of the parameter must not
        /// contain all the special characters like the * and # and only the command name. For example, the
        /// following 'command' parameter should be used to check balance for pay-as-you-go Galrotro
        /// customers (*#131#): Check. The command string will only be transferred to mobile devices connected
        /// through Bluetooth links.
        /// This method will raise the <see cref="IL1UssdCommands.DeviceGone"/>, <see cref="IL1UssdCommands.ValidReceivedCommand"/> and
        /// <see cref="IL1UssdCommands.InvalidReceivedCommand"/> if anything goes wrong.
        /// </summary>
        /// <param name="command">The command to send to the mobile device.</param>
        /// <exception cref="System.ArgumentNullException">if the command is null or empty</exception>
        public void SendUssdCommand(String command) {
            // The argument check comes before CheckDisposed, so a null or empty command throws
            // ArgumentNullException even on a disposed instance.
            if (String.IsNullOrEmpty(command)) {
                throw new ArgumentNullException("command");
            }
            CheckDisposed();
            AsyncCallbackEx asyncCallback = null;
            Object state = null;
            SendUssdCommandRequest mr = null;

            // ussdCommands travels in the request, the same way atCommands does for SendAtCommand.
            mr = new SendUssdCommandRequest(ussdCommands, command, asyncCallback, state);
            using (Tracer tr = new Tracer(command)) {
                try {
                    Enqueue(mr);
                    mr.EndInvoke();
                    mr._EndTime = DateTime.Now;
                }
                catch (Exception ex) {
                    tr.WriteErrorLine(ex.ToString());
                    throw;
                }
            }
        }

        /// <summary>
        /// This event is raised if the mobile device is no more available, meaning that the last
        /// good operation had a problem.
        /// </summary>
        public event Action<EventArgs> DeviceGone {
            // USSD event subscriptions are held by the shared ussdCommands object obtained in the
            // constructor.
            add { ussdCommands.DeviceGone += value; }
            remove { ussdCommands.DeviceGone -= value; }
        }

        /// <summary>
        /// This event is raised when a valid USSD command is received by the mobile.
        /// For example, a Balance command can raise this event with the substance
        /// of the balance.
        /// </summary>
        public event Action<String> ValidReceivedCommand {
            add { ussdCommands.ValidReceivedCommand += value; }
            remove { ussdCommands.ValidReceivedCommand -= value; }
        }

        /// <summary>
        /// This event is raised when an invalid USSD command is received by the mobile, such as
        /// if a Balance command return a timeout string in the result.
        /// </summary>
        public event Action<String> InvalidReceivedCommand {
            add { ussdCommands.InvalidReceivedCommand += value; }
            remove { ussdCommands.InvalidReceivedCommand -= value; }
        }
    }
}
