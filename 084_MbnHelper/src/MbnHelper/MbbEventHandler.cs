/*
 * Receives callbacks from the Mobile Broadband API (MbnApi) for interfaces, connections,
 * connection profiles, signal, PIN, radio, SMS, registration and vendor-specific operations, and
 * turns them into internal events for one client object. A public On* callback logs its inputs and
 * wraps them in an event-args object, adding an MbbEventExArgs with request ID and status when the
 * callback supplies them. It then hands that object to a private Fire* method, which logs a second
 * line and invokes the matching internal event if anything is subscribed. Every On* callback
 * catches and logs its own exceptions, so a failure while logging, casting or in a subscriber
 * drops that one notification instead of reaching the API. Two pieces of state are shared across
 * callbacks: the ignoreSms flag, which drops SMS configuration-complete and read-complete
 * notifications, and pinStateSerialNo, which numbers pin-state results. The static ToString
 * overloads format API objects for log lines only.
 */
using MbnApi;
using System;
using System.Diagnostics;


namespace MbnHelper
{
    /// <summary>
    /// This class implements the IMB event interfaces, and passes events to its client
    /// </summary>
    class MbbEventHandler :
        IMbnInterfaceManagerEvents,
        IMbnInterfaceEvents,
        IMbnConnectionEvents,
        IMbnConnectionManagerEvents,
        IMbnConnectionProfileManagerEvents,
        IMbnSignalEvents,
        IMbnPinEvents,
        IMbnPinManagerEvents,
        IMbnRadioEvents,
        IMbnSmsEvents,
        IMbnRegistrationEvents,
        IMbnVendorSpecificEvents,
        IDisposable
    {
        /// <summary>
        /// Returned by the reference-type ToString overloads below when their argument is null, so
        /// a log line shows this marker instead of throwing on a property read.
        /// </summary>
        internal const string NullString = "[NULL]";

        //////////////////////////////////////////////////////////////////////////
        //
        // Event Registration
        //
        internal event Action<MbnInterfaceEventArgs> MbnInterfaceEvent;
        /// <summary>
        /// Subscribers attach to these events after construction. A notification that arrives while
        /// its event has no subscriber is logged and then discarded. Nothing here queues it for a
        /// later subscriber.
        /// </summary>
        internal event Action<MbnConnectionEventArgs> MbnConnectionEvent;
        internal event Action<MbnPinEventArgs> MbnPinEvent;
        internal event Action<MbnPinManagerEventArgs> MbnPinManagerEvent;
        internal event Action<MbnConnectionProfileEventArgs> MbnConnectionProfileEvent;
        internal event Action<MbnRegistrationEventArgs> MbnRegistrationEvent;
        internal event Action<MbnSignalEventArgs> MbnSignalEvent;
        internal event Action<MbnRadioEventArgs> MbnRadioEvent;
        internal event Action<MbnSmsEventArgs> MbnSmsEvent;
        internal event Action<MbnVendorSpecificEventArgs> MbnVendorSpecificEvent;


        /// <summary>
        /// Post-incremented once per OnGetPinStateComplete, so the first result carries 0, the next
        /// 1, and so on. Past int.MaxValue it wraps to int.MinValue in the default unchecked
        /// context.
        /// </summary>
        int pinStateSerialNo;   //  Discard PIN events with same states caused by internal processing

        /// <summary>
        /// Sets no state. ignoreSms starts false and pinStateSerialNo starts at 0, so SMS callbacks
        /// are forwarded until IgnoreSms is set to true.
        /// </summary>
        public MbbEventHandler()
        {
        }

        /// <summary>
        /// Read only by OnSetSmsConfigurationComplete and OnSmsReadComplete. The other SMS
        /// callbacks do not check it.
        /// </summary>
        bool ignoreSms;
        /// <summary>
        /// Write-only: callers can switch SMS filtering on or off but cannot read it back. Each
        /// assignment is logged, even when it sets the value the flag already holds.
        /// </summary>
        internal bool IgnoreSms
        {
            set
            {
                ignoreSms = value;
                MbnHelperLogger.Log(TraceLevel.Info,
                    "IgnoreSms={0}", ignoreSms.ToString());
            }
        }

        /// <summary>
        /// Forward Device Event to listener(service adapter)
        /// </summary>
        /// <param name="ea">input event</param>
        void FireInterfaceEvent(MbnInterfaceEventArgs ea)
        {
            // Log details
            string msg = "Event: " + ea.Event.ToString() + " - DeviceID: " + ea.Interface.InterfaceID;
            // Request details are appended only for completion-style events whose args carry a
            // nonzero request ID. For example, OnInterfaceArrival builds args without ex-args, so
            // its line holds only the event name and device ID. If the args hold no interface,
            // reading InterfaceID above throws, and the calling On* method logs the exception
            // without forwarding anything.
            if (ea.EventExArgs != null &&
                ea.EventExArgs.RequestId != 0)
            {
                msg += " - ReqID: " + ea.EventExArgs.RequestId.ToString() +
                " - Status: " + ea.EventExArgs.Status.ToString();
            }
            MbnHelperLogger.Log(TraceLevel.Info,
                "Interface-" + msg);

            //Post/Forward
            if (MbnInterfaceEvent == null)
            {
                // Only the interface path logs a missing subscriber at Error level. The other Fire
                // methods either say nothing or log at Info or Verbose.
                MbnHelperLogger.Log(TraceLevel.Error,
                    "Can't forward Interface Event, internal event is null");
                return;
            }
            // Runs on the API's callback thread. An exception thrown by a subscriber goes up to
            // the calling On* method's catch block.
            MbnInterfaceEvent(ea);
        }

        /// <summary>
        /// Forward Device Event to listener(service adapter)
        /// </summary>
        /// <param name="ea">input event</param>
        void FireConnectionEvent(MbnConnectionEventArgs ea)
        {
            // Log details
            string msg = "Event: " + ea.Event.ToString() + " - DeviceID: " + ea.Connection.InterfaceID;

            // Same rule as for interface events. Connection arrival, removal, state change and
            // voice-call events carry no ex-args, so their lines stop at the device ID.
            if (ea.EventExArgs != null &&
                ea.EventExArgs.RequestId != 0)
            {
                msg += " - ReqID: " + ea.EventExArgs.RequestId.ToString() +
                " - Status: " + ea.EventExArgs.Status.ToString();
            }
            MbnHelperLogger.Log(TraceLevel.Info,
                "Connection-" + msg);

            //Post/Forward
            var evt = MbnConnectionEvent;
            // The event is copied into a local before the null test, so a subscriber removed
            // between the test and the call cannot make the invoked delegate null.
            if (evt != null)
            {
                evt(ea);
            }
        }

        void FireRegistrationEvent(MbnRegistrationEventArgs ea)
        {
            // Unlike the other Fire methods, this one catches exceptions itself, including those
            // thrown by subscribers. The On* registration callbacks therefore see no exception
            // from this point on.
            try
            {
                // Log details
                string msg = "Event: " + ea.Event.ToString() + " - DeviceID: " + ea.Interface.InterfaceID;
                if (ea.EventExArgs != null &&
                    ea.EventExArgs.RequestId != 0)
                {
                    msg += " - ReqID: " + ea.EventExArgs.RequestId.ToString() +
                    " - Status: " + ea.EventExArgs.Status.ToString();
                }
                // Registration traffic is logged at Verbose rather than Info, so these lines
                // appear only when the logger admits Verbose output.
                MbnHelperLogger.Log(TraceLevel.Verbose,
                    "Registration-" + msg);

                //Post/Forward
                var evt = MbnRegistrationEvent;
                if (evt != null)
                {
                    evt(ea);
                    // Logged only after the subscriber returns without throwing. A subscriber
                    // exception skips this line and goes to the catch block below.
                    MbnHelperLogger.Log(TraceLevel.Verbose, "Enqueued");
                }
                else
                {
                    // With no subscriber the notification is logged as dismissed and lost. No
                    // retry is made.
                    MbnHelperLogger.Log(TraceLevel.Verbose, "Dismissed");
                }
            }
            catch (Exception ex)
            {
                MbnHelperLogger.Log(TraceLevel.Error, ex.ToString());
            }
        }

        /// <summary>
        /// Signal notifications have no request ID or status, so only the event name and device ID
        /// are logged.
        /// </summary>
        void FireSignalEvent(MbnSignalEventArgs ea)
        {
            // Log details
            string msg = "Event: " + ea.Event.ToString() + " - DeviceID: " + ea.Interface.InterfaceID;
            // The interface ID comes from the IMbnInterface that OnSignalStateChange obtained by
            // casting the IMbnSignal object it received.
            MbnHelperLogger.Log(TraceLevel.Info,
                "Signal-" + msg);

            // Post SignalStrengthEvent

            var evt = MbnSignalEvent;
            if (evt != null)
            {
                evt(ea);
            }
        }

        void FireRadioEvent(MbnRadioEventArgs ea)
        {
            // Log details
            string msg = "Radio-Event: " + ea.Event.ToString() + " - DeviceID: " + ea.Interface.InterfaceID;
            // Covers both radio callbacks. OnSetSoftwareRadioStateComplete passes ex-args, so its
            // request ID and status are appended when the ID is nonzero. OnRadioStateChange passes
            // none.
            if (ea.EventExArgs != null &&
                ea.EventExArgs.RequestId != 0)
            {
                msg += " - ReqID: " + ea.EventExArgs.RequestId.ToString() +
                " - Status: " + ea.EventExArgs.Status.ToString();
            }
            // The "Radio-" tag is part of msg itself here, unlike the other Fire methods, which
            // prefix their tag when calling Log.
            MbnHelperLogger.Log(TraceLevel.Info, msg);

            //Post/Forward
            var evt = MbnRadioEvent;
            if (evt != null)
            {
                evt(ea);
            }
        }

        /// <summary>
        /// The IMbnSms object is cast to IMbnInterface to read the device ID. If that cast fails,
        /// the exception reaches the calling On* method's catch, and the SMS event is not
        /// forwarded.
        /// </summary>
        void FireSmsEvent(MbnSmsEventArgs ea)
        {
            // Log details
            string msg = "Event: " + ea.Event.ToString() + " - DeviceID: " + ((IMbnInterface)ea.Sms).InterfaceID;
            // OnSmsNewClass0Message passes null request args, so its line carries no request
            // details. Its format and message data travel in the separate SMS ex-args, which are
            // not logged here.
            if (ea.EventExArgs != null &&
                ea.EventExArgs.RequestId != 0)
            {
                msg += " - ReqID: " + ea.EventExArgs.RequestId.ToString() +
                " - Status: " + ea.EventExArgs.Status.ToString();
            }
            MbnHelperLogger.Log(TraceLevel.Info,
                "Sms-" + msg);

            //Post/Forward
            var evt = MbnSmsEvent;
            if (evt != null)
            {
                evt(ea);
            }
        }

        /// <summary>
        /// PIN args carry an IMbnPin rather than an interface, so no device ID is logged, only the
        /// event name and any request details.
        /// </summary>
        void FirePINEvent(MbnPinEventArgs ea)
        {
            // Log details
            string msg = "Event: " + ea.Event.ToString();
            if (ea.EventExArgs != null &&
                ea.EventExArgs.RequestId != 0)
            {
                msg += " - ReqID: " + ea.EventExArgs.RequestId.ToString() +
                " - Status: " + ea.EventExArgs.Status.ToString();
            }
            MbnHelperLogger.Log(TraceLevel.Info,
                "PIN-" + msg);

            //Post/Forward
            var evt = MbnPinEvent;
            if (evt != null)
            {
                evt(ea);
            }
        }

        /// <summary>
        /// The pin manager is cast to IMbnInterface for the device ID. A failing cast ends the call
        /// in the On* method's catch block.
        /// </summary>
        void FirePINManagerEvent(MbnPinManagerEventArgs ea)
        {
            // Log details
            string msg = "Event: " + ea.Event.ToString() + " - DeviceID: " + ((IMbnInterface)ea.PinManager).InterfaceID;
            if (ea.EventExArgs != null &&
                ea.EventExArgs.RequestId != 0)
            {
                msg += " - ReqID: " + ea.EventExArgs.RequestId.ToString() +
                " - Status: " + ((MbnError)(uint)ea.EventExArgs.Status).ToString();
            }
            MbnHelperLogger.Log(TraceLevel.Info,
                "PINManager-" + msg);

            //Post/Forward
            var evt = MbnPinManagerEvent;
            if (evt != null)
            {
                evt(ea);
            }
            else
            {
                // Logged at Info rather than Error. A pin-state result with no listener is dropped
                // after this line.
                MbnHelperLogger.Log(TraceLevel.Info, "PinManagerEvent stopped here");
            }
        }

        /// <summary>
        /// Profile events are logged by type only, because the profile object offers no interface
        /// ID on this path.
        /// </summary>
        void FireConnectionProfileEvent(MbnConnectionProfileEventArgs ea)
        {
            // Log details
            MbnHelperLogger.Log(TraceLevel.Info,
                "ConnectionProfile: " + ea.Event.ToString());

            //Post/Forward
            var evt = MbnConnectionProfileEvent;
            if (evt != null)
            {
                evt(ea);
            }

        }

        /// <summary>
        /// Only the event type is logged. The vendor data and any request ID in the args are not
        /// written here.
        /// </summary>
        void FireVendorSpecificEvent(MbnVendorSpecificEventArgs ea)
        {
            // Log details 
            MbnHelperLogger.Log(TraceLevel.Info,
                "VendorSpecific: " + ea.Event.ToString());

            //Post/Forward
            var evt = MbnVendorSpecificEvent;
            if (evt != null)
            {
                evt(ea);
            }

        }


        //////////////////////////////////////////////////////////////////////////
        //
        // Event Parameter Handling
        //
        #region Event Parameter Handling

        public void OnInterfaceArrival(IMbnInterface newInterface)
        {
            try
            {
                // The IMbnInterface overload of ToString reads InterfaceID. A failing property
                // read throws before any args are built, so the event is not forwarded.
                MbnHelperLogger.Log(TraceLevel.Info, "INC:OnInterfaceArrival:newInterface=" + ToString(newInterface));

                // No ex-args are passed, so FireInterfaceEvent logs no request ID or status for
                // this event.
                MbnInterfaceEventArgs ea = new MbnInterfaceEventArgs(
                    MbnInterfaceEventType.OnInterfaceArrival,
                    newInterface);

                FireInterfaceEvent(ea);
            }
            catch (Exception ex)
            {
                MbnHelperLogger.Log(TraceLevel.Error, ex.ToString());
            }
        }

        public void OnInterfaceRemoval(IMbnInterface oldInterface)
        {
            try
            {
                // A null oldInterface logs as the NullString marker. FireInterfaceEvent then fails
                // on its InterfaceID read, and the catch below logs that failure.
                MbnHelperLogger.Log(TraceLevel.Info, "INC:OnInterfaceRemoval:oldInterface=" + ToString(oldInterface));

                MbnInterfaceEventArgs ea = new MbnInterfaceEventArgs(
                    MbnInterfaceEventType.OnInterfaceRemoval,
                    oldInterface);

                FireInterfaceEvent(ea);
            }
            catch (Exception ex)
            {
                MbnHelperLogger.Log(TraceLevel.Error, ex.ToString());
            }
        }

        public void OnEmergencyModeChange(IMbnInterface newInterface)
        {
            try
            {
                // Emergency-mode, home-provider, capability, preferred-provider, ready-state and
                // subscriber-information changes follow the same pattern: log, wrap without
                // ex-args, fire.
                MbnHelperLogger.Log(TraceLevel.Info, "INC:OnEmergencyModeChange:newInterface=" + ToString(newInterface));

                MbnInterfaceEventArgs ea = new MbnInterfaceEventArgs(
                    MbnInterfaceEventType.OnEmergencyModeChange,
                    newInterface);

                FireInterfaceEvent(ea);
            }
            catch (Exception ex)
            {
                MbnHelperLogger.Log(TraceLevel.Error, ex.ToString());
            }
        }

        public void OnHomeProviderAvailable(IMbnInterface newInterface)
        {
            try
            {
                MbnHelperLogger.Log(TraceLevel.Info, "INC:OnHomeProviderAvailable:newInterface=" + ToString(newInterface));

                MbnInterfaceEventArgs ea = new MbnInterfaceEventArgs(
                    MbnInterfaceEventType.OnHomeProviderAvailable,
                    newInterface);

                FireInterfaceEvent(ea);
            }
            catch (Exception ex)
            {
                MbnHelperLogger.Log(TraceLevel.Error, ex.ToString());
            }
        }

        public void OnInterfaceCapabilityAvailable(IMbnInterface newInterface)
        {
            try
            {
                MbnHelperLogger.Log(TraceLevel.Info, "INC:OnInterfaceCapabilityAvailable:newInterface=" + ToString(newInterface));

                MbnInterfaceEventArgs ea = new MbnInterfaceEventArgs(
                    MbnInterfaceEventType.OnInterfaceCapabilityAvailable,
                    newInterface);

                FireInterfaceEvent(ea);
            }
            catch (Exception ex)
            {
                MbnHelperLogger.Log(TraceLevel.Error, ex.ToString());
            }
        }

        public void OnPreferredProvidersChange(IMbnInterface newInterface)
        {
            try
            {
                MbnHelperLogger.Log(TraceLevel.Info, "INC:OnPreferredProvidersChange:newInterface=" + ToString(newInterface));

                MbnInterfaceEventArgs ea = new MbnInterfaceEventArgs(
                    MbnInterfaceEventType.OnPreferredProvidersChange,
                    newInterface);

                FireInterfaceEvent(ea);
            }
            catch (Exception ex)
            {
                MbnHelperLogger.Log(TraceLevel.Error, ex.ToString());
            }
        }

        public void OnReadyStateChange(IMbnInterface newInterface)
        {
            try
            {
                // Ready-state changes carry only the interface. A subscriber must query the
                // interface itself for the new state.
                MbnHelperLogger.Log(TraceLevel.Info, "INC:OnReadyStateChange:newInterface=" + ToString(newInterface));

                MbnInterfaceEventArgs ea = new MbnInterfaceEventArgs(
                    MbnInterfaceEventType.OnReadyStateChange,
                    newInterface);

                FireInterfaceEvent(ea);
            }
            catch (Exception ex)
            {
                MbnHelperLogger.Log(TraceLevel.Error, ex.ToString());
            }
        }

        public void OnScanNetworkComplete(IMbnInterface newInterface,
            uint requestID,
            int status)
        {
            try
            {
                // The raw int status is reinterpreted as uint and named as an MbnError for the log
                // only. The args below keep the original int.
                string statusString = ((MbnError)(uint)status).ToString();
                MbnHelperLogger.Log(TraceLevel.Info, "INC:OnScanNetworkComplete:newInterface=" +
                ToString(newInterface) +
                ";reqID=" + requestID +
                ";status=" + statusString);

                // Completion results are tied to the request that started them through the request
                // ID. FireInterfaceEvent appends both values only when the ID is nonzero.
                MbnInterfaceEventArgs ea = new MbnInterfaceEventArgs(
                    MbnInterfaceEventType.OnScanNetworkComplete,
                    newInterface,
                    new MbbEventExArgs(requestID, status));
                FireInterfaceEvent(ea);
            }
            catch (Exception ex)
            {
                MbnHelperLogger.Log(TraceLevel.Error, ex.ToString());
            }
        }

        public void OnSetPreferredProvidersComplete(IMbnInterface newInterface,
            uint requestID,
            int status)
        {
            try
            {
                string statusString = ((MbnError)(uint)status).ToString();
                // The same interface args type carries this completion, told apart from a scan
                // result only by the event type.
                MbnHelperLogger.Log(TraceLevel.Info, "INC:OnSetPreferredProvidersComplete:newInterface=" +
                    ToString(newInterface) +
                    ";reqID=" + requestID +
                    ";status=" + statusString);

                MbnInterfaceEventArgs ea = new MbnInterfaceEventArgs(
                    MbnInterfaceEventType.OnSetPreferredProvidersComplete,
                    newInterface,
                    new MbbEventExArgs(requestID, status));

                FireInterfaceEvent(ea);
            }
            catch (Exception ex)
            {
                MbnHelperLogger.Log(TraceLevel.Error, ex.ToString());
            }
        }

        public void OnSubscriberInformationChange(IMbnInterface newInterface)
        {
            try
            {
                MbnHelperLogger.Log(TraceLevel.Info, "INC:OnSetPreferredProvidersComplete:newInterface=" +
                ToString(newInterface));

                // The subscriber-information change arrives without request data, so it is fired
                // without ex-args.
                MbnInterfaceEventArgs ea = new MbnInterfaceEventArgs(
                    MbnInterfaceEventType.OnSubscriberInformationChange,
                    newInterface);

                FireInterfaceEvent(ea);
            }
            catch (Exception ex)
            {
                MbnHelperLogger.Log(TraceLevel.Error, ex.ToString());
            }
        }

        public void OnConnectComplete(IMbnConnection newConnection,
            uint requestID,
            int status)
        {
            try
            {
                // The status name is used only in this log line. MbbEventExArgs keeps the numeric
                // status for the subscriber.
                string statusString = ((MbnError)(uint)status).ToString();
                MbnHelperLogger.Log(TraceLevel.Info, "INC:OnConnectComplete:newConnection=" +
                    ToString(newConnection) +
                    ";reqID=" + requestID +
                    ";statusString=" + statusString);

                // The API callback name differs from the event type: this completion is published
                // as OnConnectionComplete.
                MbnConnectionEventArgs ea = new MbnConnectionEventArgs(
                    MbnConnectionEventType.OnConnectionComplete,
                    newConnection,
                    new MbbEventExArgs(requestID, status));

                FireConnectionEvent(ea);
            }
            catch (Exception ex)
            {
                MbnHelperLogger.Log(TraceLevel.Error, ex.ToString());
            }
        }

        public void OnConnectStateChange(IMbnConnection newConnection)
        {
            try
            {
                try
                {
                    // The activation network error is read only to enrich the log line. Its value
                    // is not passed to subscribers.
                    uint act_err = newConnection.GetActivationNetworkError();
                    MbnHelperLogger.Log(TraceLevel.Info, "INC:OnConnectStateChange:newConnection=" +
                        ToString(newConnection) +
                        ", ActivationNetworkError=" + act_err);
                }
                // the above call fails when wedged in not-ready state
                // ignore the exception for now if happens
                catch (Exception ex)
                {
                    // The fallback line omits the activation error. Control continues to build and
                    // fire the state-change event, so a failed read never suppresses the
                    // notification.
                    MbnHelperLogger.Log(TraceLevel.Info, "INC:OnConnectStateChange:newConnection=" +
                    ToString(newConnection));
                    MbnHelperLogger.Log(TraceLevel.Error, ex.ToString());
                }

                // Fired as OnConnectionStateChanged with no ex-args. Subscribers must query the
                // connection for its new state.
                MbnConnectionEventArgs ea = new MbnConnectionEventArgs(
                    MbnConnectionEventType.OnConnectionStateChanged,
                    newConnection);
                FireConnectionEvent(ea);
            }
            catch (Exception ex)
            {
                MbnHelperLogger.Log(TraceLevel.Error, ex.ToString());
            }
        }

        public void OnDisconnectComplete(IMbnConnection newConnection,
            uint requestID,
            int status)
        {
            try
            {
                string statusString = ((MbnError)(uint)status).ToString();
                MbnHelperLogger.Log(TraceLevel.Info, "INC:OnDisconnectComplete:newConnection=" +
                    ToString(newConnection) +
                    ";reqID=" + requestID +
                    ";status=" + statusString);

                // Disconnect completions carry request ID and status like connect completions, so
                // subscribers can match them to the request that started them.
                MbnConnectionEventArgs ea = new MbnConnectionEventArgs(
                    MbnConnectionEventType.OnDisconnectComplete,
                    newConnection,
                    new MbbEventExArgs(requestID, status));

                FireConnectionEvent(ea);
            }
            catch (Exception ex)
            {
                MbnHelperLogger.Log(TraceLevel.Error, ex.ToString());
            }
        }

        public void OnVoiceCallStateChange(IMbnConnection newConnection)
        {
            try
            {
                MbnHelperLogger.Log(TraceLevel.Info, "INC:OnVoiceCallStateChange:newConnection=" +
                    ToString(newConnection));

                // Voice-call changes use the connection args type with their own event type and no
                // request data.
                MbnConnectionEventArgs ea = new MbnConnectionEventArgs(
                    MbnConnectionEventType.OnVoiceCallStateChange,
                    newConnection);

                FireConnectionEvent(ea);
            }
            catch (Exception ex)
            {
                MbnHelperLogger.Log(TraceLevel.Error, ex.ToString());
            }
        }

        public void OnConnectionArrival(IMbnConnection newConnection)
        {
            try
            {
                MbnHelperLogger.Log(TraceLevel.Info, "INC:OnConnectionArrival:newConnection=" + ToString(newConnection));

                MbnConnectionEventArgs ea = new MbnConnectionEventArgs(
                    MbnConnectionEventType.OnConnectionArrival,
                    newConnection);

                FireConnectionEvent(ea);
            }
            catch (Exception ex)
            {
                MbnHelperLogger.Log(TraceLevel.Error, ex.ToString());
            }
        }

        public void OnConnectionRemoval(IMbnConnection oldConnection)
        {
            try
            {
                // A null connection logs as NullString. FireConnectionEvent then fails on its
                // InterfaceID read, and this catch block logs the failure.
                MbnHelperLogger.Log(TraceLevel.Info, "INC:OnConnectionRemoval:oldConnection=" + ToString(oldConnection));

                MbnConnectionEventArgs ea = new MbnConnectionEventArgs(
                        MbnConnectionEventType.OnConnectionRemoval,
                        oldConnection);

                FireConnectionEvent(ea);
            }
            catch (Exception ex)
            {
                MbnHelperLogger.Log(TraceLevel.Error, ex.ToString());
            }
        }

        public void OnConnectionProfileArrival(IMbnConnectionProfile newConnectionProfile)
        {
            try
            {
                // The profile object is not formatted; the log line only names the callback.
                MbnHelperLogger.Log(TraceLevel.Info, "INC:OnConnectionProfileArrival:newConnectionProfile");

                MbnConnectionProfileEventArgs ea = new MbnConnectionProfileEventArgs(
                    MbnConnectionProfileEventType.OnConnectionProfileArrival,
                    newConnectionProfile);

                FireConnectionProfileEvent(ea);
            }
            catch (Exception ex)
            {
                MbnHelperLogger.Log(TraceLevel.Error, ex.ToString());
            }
        }

        public void OnConnectionProfileRemoval(IMbnConnectionProfile oldConnectionProfile)
        {
            try
            {
                MbnHelperLogger.Log(TraceLevel.Info, "INC:OnConnectionProfileRemoval:oldConnectionProfile");

                MbnConnectionProfileEventArgs ea = new MbnConnectionProfileEventArgs(
                    MbnConnectionProfileEventType.OnConnectionProfileRemoval,
                    oldConnectionProfile);

                FireConnectionProfileEvent(ea);
            }
            catch (Exception ex)
            {
                MbnHelperLogger.Log(TraceLevel.Error, ex.ToString());
            }
        }

        public void OnSignalStateChange(IMbnSignal newInterface)
        {
            try
            {
                MbnHelperLogger.Log(TraceLevel.Info, "INC:OnSignalStateChange:newInterface");

                // The IMbnSignal object is cast to IMbnInterface so the signal args can hold an
                // interface. If the object does not support that interface, the cast throws and
                // this catch block drops the event.
                MbnSignalEventArgs ea = new MbnSignalEventArgs(
                        MbnSignalEventType.OnSignalStateChanged,
                        (IMbnInterface)newInterface);

                FireSignalEvent(ea);
            }
            catch (Exception ex)
            {
                MbnHelperLogger.Log(TraceLevel.Error, ex.ToString());
            }
        }

        public void OnChangeComplete(IMbnPin pin,
            ref MBN_PIN_INFO pinInfo,
            uint requestID,
            int status)
        {
            try
            {
                string statusString = ((MbnError)(uint)status).ToString();
                MbnHelperLogger.Log(TraceLevel.Info, "INC:OnChangeComplete:pin=" + ToString(pin) +
                    ";pinInfo=" + ToString(pinInfo) +
                    ";reqID=" + requestID +
                    ";status=" + statusString);

                // PIN completion args carry the pin, its reported info and the request data, but
                // no serial number, unlike pin-manager results.
                MbnPinEventArgs ea = new MbnPinEventArgs(
                    MbnPinEventType.OnChangeComplete,
                    pin, pinInfo,
                    new MbbEventExArgs(requestID, status));

                FirePINEvent(ea);
            }
            catch (Exception ex)
            {
                MbnHelperLogger.Log(TraceLevel.Error, ex.ToString());
            }
        }

        public void OnDisableComplete(IMbnPin pin,
            ref MBN_PIN_INFO pinInfo,
            uint requestID,
            int status)
        {
            try
            {
                string statusString = ((MbnError)(uint)status).ToString();
                MbnHelperLogger.Log(TraceLevel.Info, "INC:OnDisableComplete:pin=" + ToString(pin) +
                    ";pinInfo=" + ToString(pinInfo) +
                    ";reqID=" + requestID +
                    ";status=" + statusString);

                // Disable, enable, enter and unblock completions repeat the change-complete
                // pattern with only the event type changed.
                MbnPinEventArgs ea = new MbnPinEventArgs(
                    MbnPinEventType.OnDisableComplete,
                    pin, pinInfo,
                    new MbbEventExArgs(requestID, status));

                FirePINEvent(ea);
            }
            catch (Exception ex)
            {
                MbnHelperLogger.Log(TraceLevel.Error, ex.ToString());
            }
        }

        public void OnEnableComplete(IMbnPin pin,
            ref MBN_PIN_INFO pinInfo,
            uint requestID,
            int status)
        {
            try
            {
                string statusString = ((MbnError)(uint)status).ToString();
                MbnHelperLogger.Log(TraceLevel.Info, "INC:OnEnableComplete:pin=" + ToString(pin) +
                    ";pinInfo=" + ToString(pinInfo) +
                    ";reqID=" + requestID +
                    ";status=" + statusString);

                MbnPinEventArgs ea = new MbnPinEventArgs(
                    MbnPinEventType.OnEnableComplete,
                    pin, pinInfo,
                    new MbbEventExArgs(requestID, status));

                FirePINEvent(ea);
            }
            catch (Exception ex)
            {
                MbnHelperLogger.Log(TraceLevel.Error, ex.ToString());
            }
        }

        public void OnEnterComplete(IMbnPin pin,
            ref MBN_PIN_INFO pinInfo,
            uint requestID,
            int status)
        {
            try
            {
                string statusString = ((MbnError)(uint)status).ToString();
                MbnHelperLogger.Log(TraceLevel.Info, "INC:OnEnterComplete:pin=" + ToString(pin) +
                    ";pinInfo=" + ToString(pinInfo) +
                    ";reqID=" + requestID +
                    ";status=" + statusString);

                MbnPinEventArgs ea = new MbnPinEventArgs(
                    MbnPinEventType.OnEnterComplete,
                    pin, pinInfo,
                    new MbbEventExArgs(requestID, status));

                FirePINEvent(ea);
            }
            catch (Exception ex)
            {
                MbnHelperLogger.Log(TraceLevel.Error, ex.ToString());
            }
        }

        public void OnUnblockComplete(IMbnPin pin,
            ref MBN_PIN_INFO pinInfo,
            uint requestID,
            int status)
        {
            try
            {
                string statusString = ((MbnError)(uint)status).ToString();
                MbnHelperLogger.Log(TraceLevel.Info, "INC:OnUnblockComplete:pin=" + ToString(pin) +
                    ";pinInfo=" + ToString(pinInfo) +
                    ";reqID=" + requestID +
                    ";status=" + statusString);

                MbnPinEventArgs ea = new MbnPinEventArgs(
                    MbnPinEventType.OnUnblockComplete,
                    pin, pinInfo,
                    new MbbEventExArgs(requestID, status));

                FirePINEvent(ea);
            }
            catch (Exception ex)
            {
                MbnHelperLogger.Log(TraceLevel.Error, ex.ToString());
            }
        }

        public void OnGetPinStateComplete(IMbnPinManager pinManager,
            MBN_PIN_INFO pinInfo,
            uint requestID,
            int status)
        {
            try
            {
                string statusString = ((MbnError)(uint)status).ToString();
                MbnHelperLogger.Log(TraceLevel.Info, "INC:OnGetPinStateComplete:pinManager" +
                    ";pinInfo=" + ToString(pinInfo) +
                    ";reqID=" + requestID +
                    ";status=" + statusString);

                // pinStateSerialNo++ hands the current count to the args and then advances the
                // field. Two successive results carry 0 and 1, which lets a subscriber tell apart
                // reports with identical pin states.
                MbnPinManagerEventArgs ea = new MbnPinManagerEventArgs(MbnPinManagerEventType.OnGetPinStateComplete,
                    pinManager, pinInfo, pinStateSerialNo++, new MbbEventExArgs(requestID, status));

                FirePINManagerEvent(ea);
            }
            catch (Exception ex)
            {
                MbnHelperLogger.Log(TraceLevel.Error, ex.ToString());
            }
        }

        public void OnPinListAvailable(IMbnPinManager pinManager)
        {
            try
            {
                MbnHelperLogger.Log(TraceLevel.Info, "INC:OnPinListAvailable:pinManager");

                // No serial number or request data is passed for the pin list notification.
                MbnPinManagerEventArgs ea = new MbnPinManagerEventArgs(
                    MbnPinManagerEventType.OnPinListAvailable,
                    pinManager);

                // The subscriber is invoked directly instead of through FirePINManagerEvent, so
                // this event gets no second log line and no Info message when nobody is listening.
                var evt = MbnPinManagerEvent;
                if (evt != null)
                {
                    evt(ea);
                }
            }
            catch (Exception ex)
            {
                MbnHelperLogger.Log(TraceLevel.Error, ex.ToString());
            }
        }

        public void OnRadioStateChange(IMbnRadio newInterface)
        {
            try
            {
                // The radio ToString overload reads hardware and software radio state for the log.
                // A failure there ends the callback in the catch block before anything is fired.
                MbnHelperLogger.Log(TraceLevel.Info, "INC:OnRadioStateChange:newInterface=" + ToString(newInterface));

                MbnRadioEventArgs ea = new MbnRadioEventArgs(
                    MbnRadioEventType.OnRadioStateChange,
                    (IMbnInterface)newInterface);

                FireRadioEvent(ea);
            }
            catch (Exception ex)
            {
                MbnHelperLogger.Log(TraceLevel.Error, ex.ToString());
            }
        }

        public void OnSetSoftwareRadioStateComplete(IMbnRadio newInterface,
            uint requestID,
            int status)
        {
            try
            {
                string statusString = ((MbnError)(uint)status).ToString();
                MbnHelperLogger.Log(TraceLevel.Info, "INC:OnSetSoftwareRadioStateComplete:newInterface=" + ToString(newInterface) +
                    ";reqID=" + requestID +
                    ";status=" + statusString);

                // The IMbnRadio object is cast to IMbnInterface so FireRadioEvent can read its
                // device ID. The request data travels in ex-args.
                MbnRadioEventArgs ea = new MbnRadioEventArgs(
                    MbnRadioEventType.OnSetSoftwareRadioStateComplete,
                    (IMbnInterface)newInterface,
                    new MbbEventExArgs(requestID, status));

                FireRadioEvent(ea);
            }
            catch (Exception ex)
            {
                MbnHelperLogger.Log(TraceLevel.Error, ex.ToString());
            }
        }

        public void OnSetSmsConfigurationComplete(IMbnSms sms,
            uint requestID,
            int status)
        {
            try
            {
                // With IgnoreSms set, the result is dropped before any logging, so nothing records
                // that it arrived.
                if (ignoreSms)
                {
                    return;
                }
                string statusString = ((MbnError)(uint)status).ToString();
                MbnHelperLogger.Log(TraceLevel.Info, "INC:OnSetSmsConfigurationComplete:sms" +
                    ";reqID=" + requestID +
                    ";status=" + statusString);

                // The SMS args here carry request data but no SMS ex-args, because a configuration
                // result has no message list.
                MbnSmsEventArgs ea = new MbnSmsEventArgs(
                    MbnSmsEventType.OnSetSmsConfigurationComplete,
                    sms,
                    new MbbEventExArgs(requestID, status));

                FireSmsEvent(ea);
            }
            catch (Exception ex)
            {
                MbnHelperLogger.Log(TraceLevel.Error, ex.ToString());
            }
        }

        /// <summary>
        /// Configuration changes are not filtered by ignoreSms. They are forwarded whatever the
        /// flag holds.
        /// </summary>
        public void OnSmsConfigurationChange(IMbnSms sms)
        {
            try
            {
                MbnHelperLogger.Log(TraceLevel.Info, "INC:OnSmsConfigurationChange:sms");

                MbnSmsEventArgs ea = new MbnSmsEventArgs(
                    MbnSmsEventType.OnSmsConfigurationChange,
                    sms);

                FireSmsEvent(ea);
            }
            catch (Exception ex)
            {
                MbnHelperLogger.Log(TraceLevel.Error, ex.ToString());
            }
        }

        public void OnSmsDeleteComplete(IMbnSms sms,
            uint requestID,
            int status)
        {
            try
            {
                string statusString = ((MbnError)(uint)status).ToString();
                MbnHelperLogger.Log(TraceLevel.Info, "INC:OnSmsDeleteComplete:sms" +
                    ";reqID=" + requestID +
                    ";status=" + statusString);

                // Delete completions are forwarded whether or not IgnoreSms is set.
                MbnSmsEventArgs ea = new MbnSmsEventArgs(
                    MbnSmsEventType.OnSmsDeleteComplete,
                    sms,
                    new MbbEventExArgs(requestID, status));

                FireSmsEvent(ea);
            }
            catch (Exception ex)
            {
                MbnHelperLogger.Log(TraceLevel.Error, ex.ToString());
            }
        }

        public void OnSmsNewClass0Message(IMbnSms sms, MBN_SMS_FORMAT SmsFormat, Array readMsgs)
        {
            try
            {
                // The message array is logged only by its length, so message contents never reach
                // the log.
                MbnHelperLogger.Log(TraceLevel.Info, "INC:OnSmsNewClass0Message:sms" +
                    ";SmsFormat=" + SmsFormat.ToString() +
                    ";readMsgs=" + ToString(readMsgs));

                // This callback receives no request ID or status, so null is passed for the
                // request args. moreMsgs is fixed to false because the API gives no continuation
                // flag here.
                MbnSmsEventArgs ea = new MbnSmsEventArgs(
                    MbnSmsEventType.OnSmsNewClass0Message,
                    sms,
                    null,
                    new MbbSmsEventExArgs((MbbSmsFormat)SmsFormat, readMsgs, false));

                FireSmsEvent(ea);
            }
            catch (Exception ex)
            {
                MbnHelperLogger.Log(TraceLevel.Error, ex.ToString());
            }
        }

        public void OnSmsReadComplete(IMbnSms sms,
            MBN_SMS_FORMAT SmsFormat,
            Array readMsgs,
            bool moreMsgs,
            uint requestID,
            int status)
        {
            try
            {
                // Unlike the configuration-complete filter above, this drop is recorded, but only
                // at Verbose level.
                if (ignoreSms)
                {
                    MbnHelperLogger.Log(TraceLevel.Verbose, "Ignoring OnSmsReadComplete");
                    return;
                }
                string statusString = ((MbnError)(uint)status).ToString();
                // The status is written both as an MbnError name and in hex. For example, a status
                // of -1 appears as "FFFFFFFF" after the cast to uint.
                MbnHelperLogger.Log(TraceLevel.Info, "INC:OnSmsReadComplete:sms" +
                    ";SmsFormat=" + SmsFormat.ToString() +
                    ";readMsgs=" + ToString(readMsgs) +
                    ";moreMsgs=" + moreMsgs +
                    ";reqID=" + requestID +
                    ";MbnError=" + statusString +
                    ";as hex=0x" + ((uint)status).ToString("X"));

                // Read results carry both request data and the format, messages and moreMsgs flag.
                // A subscriber can use moreMsgs to tell whether further read-complete callbacks
                // are expected.
                MbnSmsEventArgs ea = new MbnSmsEventArgs(
                    MbnSmsEventType.OnSmsReadComplete,
                    sms,
                    new MbbEventExArgs(requestID, status),
                    new MbbSmsEventExArgs((MbbSmsFormat)SmsFormat, readMsgs, moreMsgs));

                FireSmsEvent(ea);
            }
            catch (Exception ex)
            {
                MbnHelperLogger.Log(TraceLevel.Error, ex.ToString());
            }
        }

        public void OnSmsSendComplete(IMbnSms sms,
            uint requestID,
            int status)
        {
            try
            {
                string statusString = ((MbnError)(uint)status).ToString();
                MbnHelperLogger.Log(TraceLevel.Info, "INC:OnSmsSendComplete:sms" +
                    ";reqID=" + requestID +
                    ";status=" + statusString);

                // Send completions bypass the ignoreSms filter like the other non-read SMS
                // callbacks.
                MbnSmsEventArgs ea = new MbnSmsEventArgs(
                    MbnSmsEventType.OnSmsSendComplete,
                    sms,
                    new MbbEventExArgs(requestID, status));

                FireSmsEvent(ea);
            }
            catch (Exception ex)
            {
                MbnHelperLogger.Log(TraceLevel.Error, ex.ToString());
            }
        }

        public void OnSmsStatusChange(IMbnSms sms)
        {
            try
            {
                MbnHelperLogger.Log(TraceLevel.Info, "INC:OnSmsStatusChange:sms");

                MbnSmsEventArgs ea = new MbnSmsEventArgs(
                    MbnSmsEventType.OnSmsStatusChange,
                    sms);

                FireSmsEvent(ea);
            }
            catch (Exception ex)
            {
                MbnHelperLogger.Log(TraceLevel.Error, ex.ToString());
            }
        }

        public void OnPacketServiceStateChange(IMbnRegistration newInterface)
        {
            try
            {
                MbnHelperLogger.Log(TraceLevel.Info, "INC:OnPacketServiceStateChange");
                // A null registration object is logged and dropped before any args are built, so
                // no subscriber sees this event.
                if (newInterface == null)
                {
                    MbnHelperLogger.Log(TraceLevel.Error, "IMbnRegistration parameter is null, return");
                    return;
                }

                // The object is cast to IMbnInterface to read its ID. An empty-ID notification is
                // dropped here, and a failing cast goes to the catch block.
                if (((IMbnInterface)newInterface).InterfaceID == null)
                {
                    MbnHelperLogger.Log(TraceLevel.Error, "InterfaceID is null, return");
                    return;
                }

                MbnRegistrationEventArgs ea = new MbnRegistrationEventArgs(
                    MbnRegistrationEventType.OnPacketServiceStateChange,
                    (IMbnInterface)newInterface);

                FireRegistrationEvent(ea);
            }
            catch (Exception ex)
            {
                MbnHelperLogger.Log(TraceLevel.Error, ex.ToString());
            }
        }

        public void OnRegisterModeAvailable(IMbnRegistration newInterface)
        {
            try
            {
                MbnHelperLogger.Log(TraceLevel.Info, "INC:OnRegisterModeAvailable:newInterface");

                // This callback has no null guard. A null reference casts without error, and
                // FireRegistrationEvent's own catch logs any failure that follows.
                MbnRegistrationEventArgs ea = new MbnRegistrationEventArgs(
                    MbnRegistrationEventType.OnRegisterModeAvailable,
                    (IMbnInterface)newInterface);

                FireRegistrationEvent(ea);
            }
            catch (Exception ex)
            {
                MbnHelperLogger.Log(TraceLevel.Error, ex.ToString());
            }
        }

        public void OnRegisterStateChange(IMbnRegistration newInterface)
        {
            try
            {
                MbnHelperLogger.Log(TraceLevel.Info, "INC:OnRegisterStateChange:newInterface");
                // The register state is read only for the log line. Any failure is logged and
                // control still reaches the Fire call below.
                if (newInterface != null)
                {
                    try
                    {
                        var state = newInterface.GetRegisterState();
                        MbnHelperLogger.Log(TraceLevel.Info, "INC:OnRegisterStateChange:State={0}", state.ToString());
                    }
                    catch (Exception ex)
                    {
                        // A COMException's ErrorCode is reinterpreted as uint and logged as an
                        // MbnError at Info level. Any other exception type is logged at Error with
                        // its full text.
                        if (ex is System.Runtime.InteropServices.COMException)
                        {
                            MbnHelperLogger.Log(TraceLevel.Info, "INC:OnRegisterStateChange:Error={0}"
                                , (MbnError)(uint)((System.Runtime.InteropServices.COMException)ex).ErrorCode);
                        }
                        else
                        {
                            MbnHelperLogger.Log(TraceLevel.Error, ex.ToString());
                        }
                    }
                }

                // Fired even when newInterface is null or the state read failed. Subscribers must
                // query registration state themselves.
                MbnRegistrationEventArgs ea = new MbnRegistrationEventArgs(
                    MbnRegistrationEventType.OnRegisterStateChange,
                    (IMbnInterface)newInterface);

                FireRegistrationEvent(ea);
            }
            catch (Exception ex)
            {
                MbnHelperLogger.Log(TraceLevel.Error, ex.ToString());
            }
        }

        public void OnSetRegisterModeComplete(IMbnRegistration newInterface,
            uint requestID,
            int status)
        {
            try
            {
                string statusString = ((MbnError)(uint)status).ToString();
                MbnHelperLogger.Log(TraceLevel.Info, "INC:OnSetRegisterModeComplete:newInterface" +
                    ";reqID=" + requestID +
                    ";status=" + statusString);

                // Set-register-mode results carry request ID and status. FireRegistrationEvent
                // appends them to its Verbose log when the ID is nonzero.
                MbnRegistrationEventArgs ea = new MbnRegistrationEventArgs(
                    MbnRegistrationEventType.OnSetRegisterModeComplete,
                    (IMbnInterface)newInterface,
                    new MbbEventExArgs(requestID, status));

                FireRegistrationEvent(ea);
            }
            catch (Exception ex)
            {
                MbnHelperLogger.Log(TraceLevel.Error, ex.ToString());
            }
        }

        public void OnEventNotification(IMbnVendorSpecificOperation vendorOperation, Array vendorSpecificData)
        {
            try
            {
                MbnHelperLogger.Log(TraceLevel.Info, "INC:OnEventNotification:vendorOperation" +
                    ";vendorSpecificData=" + ToString(vendorSpecificData));

                // A vendor notification has no request data, so null is passed for the ex-args.
                // The raw vendor data array goes to the subscriber untouched.
                MbnVendorSpecificEventArgs ea = new MbnVendorSpecificEventArgs(
                    MbnVendorSpecificEventType.OnEventNotification,
                    vendorOperation,
                    vendorSpecificData, null);

                FireVendorSpecificEvent(ea);
            }
            catch (Exception ex)
            {
                MbnHelperLogger.Log(TraceLevel.Error, ex.ToString());
            }
        }

        public void OnSetVendorSpecificComplete(IMbnVendorSpecificOperation vendorOperation, Array vendorSpecificData, uint requestID)
        {
            try
            {
                MbnHelperLogger.Log(TraceLevel.Info, "INC:OnSetVendorSpecificComplete:vendorOperation" +
                    ";vendorSpecificData=" + ToString(vendorSpecificData) +
                    ";reqID=" + requestID);

                // The callback supplies no status, so 0 is stored alongside the request ID.
                MbnVendorSpecificEventArgs ea = new MbnVendorSpecificEventArgs(
                    MbnVendorSpecificEventType.OnSetVendorSpecificComplete,
                    vendorOperation,
                    vendorSpecificData, new MbbEventExArgs(requestID, 0));

                FireVendorSpecificEvent(ea);
            }
            catch (Exception ex)
            {
                MbnHelperLogger.Log(TraceLevel.Error, ex.ToString());
            }
        }

        #endregion

        /// <summary>
        /// Does nothing. The class holds only a counter, a flag and event delegates, and disposing
        /// it does not clear subscribers.
        /// </summary>
        public void Dispose()
        {
        }

        //////////////////////////////////////////////////////////////////////////
        //
        // ToString support
        //
        #region ToString Functions (for logging)

        static string ToString(IMbnInterface api)
        {
            if (api == null)
                return NullString;

            // string.Format inserts a null InterfaceID as an empty string, so "[InterfaceID=]"
            // marks a missing ID.
            string msg = string.Format("[InterfaceID={0}]", api.InterfaceID);

            return msg;
        }

        static string ToString(IMbnConnection api)
        {
            if (api == null)
                return NullString;

            // Both IDs are read from the live COM object. If either property getter throws, the
            // exception goes to the calling On* method, and that notification is lost.
            string msg = string.Format("[InterfaceID={0};ConnectionID={1}]", api.InterfaceID, api.ConnectionID);

            return msg;
        }

        static string ToString(IMbnPin api)
        {
            if (api == null)
                return NullString;

            // Five pin properties are read. Any one throwing makes the whole log line, and the PIN
            // event after it, fail.
            string msg = string.Format("[pinType={0};PinMode={1};PinFormat={2};PinLengthMin={3};PinLengthMax={4}]",
                api.pinType, api.PinMode, api.PinFormat, api.PinLengthMin, api.PinLengthMax);

            return msg;
        }

        static string ToString(MBN_PIN_INFO api)
        {
            // No null check is needed because MBN_PIN_INFO is passed as a value. Enum fields print
            // by name and attemptsRemaining as a number.
            string msg = string.Format("[pinType={0};pinState={1};attemptsRemaining={2}]",
                api.pinType, api.pinState, api.attemptsRemaining);

            return msg;
        }

        static string ToString(MbnApi.IMbnRadio api)
        {
            if (api == null)
                return NullString;

            // Formats both radio states. For example, a radio with hardware on and software off
            // logs those two enum names in that order.
            string msg = string.Format("[HardwareRadioState={0};SoftwareRadioState={1}]",
                api.HardwareRadioState, api.SoftwareRadioState);

            return msg;
        }

        static string ToString(Array api)
        {
            if (api == null)
                return NullString;

            // Only the element count is logged, never the contents. For example, three messages
            // produce "[Length=3]", and an empty array gives "[Length=0]".
            string msg = string.Format("[Length={0}]", api.Length);

            return msg;
        }

        #endregion




    }
}
