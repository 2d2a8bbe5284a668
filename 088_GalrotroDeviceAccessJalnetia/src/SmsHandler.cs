/*
 * Bridges the core's SMS interface to the Jalnetia SMS handler. Outgoing text is split by a
 * generic SMS helper into parts that are sent one at a time, and incoming new messages are
 * fetched, stored in that helper and raised as events. Each device request is tagged with a
 * CallState from the shared CallStates registry, and the matching static wrapper callback removes
 * that tag, logs any error and, for sends, pushes the next part. Pending sends sit in
 * sentSmsInformation under informationLock, found by the CallState of the part in flight. All
 * consumer events are dispatched through the delegate handler passed to GetObject.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using Galrotro.Base.Contracts;
using Galrotro.Jalnetia.Contracts;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.Data;
using Galrotro.LogEngine;

namespace Galrotro.DeviceAccess.Jalnetia
{
    /// <summary>
    /// Handling of incoming and outgoing SMS between core and Jalnetia
    /// </summary>
    internal class SmsHandlerOnJalnetia : IL1SmsHandler
    {
        /// <summary>
        /// Created lazily under singletonLock by GetObject and never reset in this class, so the
        /// wrapper subscriptions made by the constructor happen once.
        /// </summary>
        private static SmsHandlerOnJalnetia singleton = null;
        private static readonly object singletonLock = new object();

        /// <summary>
        /// Gets the single instance; only the first caller's delegateHandler is used.
        /// </summary>
        internal static SmsHandlerOnJalnetia GetObject(IL0DelegateHandler delegateHandler)
        {
            lock (singletonLock)
            {
                if (singleton == null)
                {
                    singleton = new SmsHandlerOnJalnetia(delegateHandler);
                }

                return singleton;
            }
        }

        /// <summary>
        /// Tracks one SendSms request until each of its parts has been confirmed by
        /// SmsHandler_OnSendSms.
        /// </summary>
        private class SmsIdInfo
        {
            internal Guid Id { get; private set; }
            /// <summary>
            /// CallState of the part currently in flight. OnSendSms finds the entry by comparing
            /// this with the callback's state, and it is replaced before each following part is
            /// sent.
            /// </summary>
            internal CallState UnconfirmedCallState { get; set; }
            /// <summary>
            /// Remaining parts in send order. Index 0 is the part awaiting confirmation and is
            /// removed when its callback arrives, so an empty list means the request is finished.
            /// </summary>
            internal List<JalnetiaOutgoingSms> SmsList;

            internal SmsIdInfo(Guid id)
            {
                Id = id;
                UnconfirmedCallState = null;
            }
        }

        /// <summary>
        /// Key under which incoming PDUs are stored in genericSmsHandler and read back from it;
        /// both calls in OnGetSmsList use it.
        /// </summary>
        private const string CurrentDevice = "CurrentDevice";

        private readonly Logger logger;
        private readonly CallStates callStates;
        /// <summary>
        /// Guards sentSmsInformation. In OnGetSmsList it is also held while PDUs are added to
        /// genericSmsHandler and new messages are read back.
        /// </summary>
        private readonly object informationLock;
        private readonly List<SmsIdInfo> sentSmsInformation;
        private readonly SmsGenericHandler genericSmsHandler;
        private readonly IL0DelegateHandler delegateHandler;

        public event Action<IL1SentSmsInfo> SendingSmsCompleted;
        public event Action<IL1ReceivedSmsInfo> SmsReceived;
        public event Action<ReadOnlyCollection<IL1ReceivedSmsInfo>> SmsMessagesChanged;
        public event Action NewSmsMessagesOnDeviceChanged;
        /// <summary>
        /// Changed only by FireNewMessagesOnDeviceChanged, which raises
        /// NewSmsMessagesOnDeviceChanged only when the value actually changes.
        /// </summary>
        public int NumberOfNewMessagesOnDevice { get; private set; }

        /// <summary>
        /// IL1SmsHandler
        /// </summary>
        public void SendSms(Guid id, string to, string message, string smsc, L1SmsMessageClass msgClass)
        {
            // The attached handler's storage format decides whether the splitter builds PDU parts
            // or plain text parts.
            bool isPduEncoded = IsPduEncoded();
            SmsIdInfo smsIdInfo = new SmsIdInfo(id);
            // Splits the message into one or more parts, which are then converted to Jalnetia
            // outgoing objects in send order.
            ISmsGenericOut smsSplitter = genericSmsHandler.GetSmsOut(isPduEncoded, smsc, to, message, msgClass);
            smsIdInfo.SmsList = JalnetiaOutgoingSms.ConvertToJalnetia(smsSplitter);
            // Registered before sending so that the OnSendSms callback for the first part can be
            // matched to this entry.
            smsIdInfo.UnconfirmedCallState = callStates.InsertUniqueCallState("IJalnetiaSmsHandler.SendSms");

            // The entry goes into the list before the first part is sent, because OnSendSms can
            // only advance requests it finds there.
            lock (informationLock)
            {
                sentSmsInformation.Add(smsIdInfo);
                logger.Log(System.Diagnostics.TraceLevel.Verbose, "SentSmsInfo is added: ID={0}; count={1}", id, smsIdInfo.SmsList.Count.ToString());
            }
            // Only the first part is sent here. OnSendSms sends each following part after the
            // previous one is confirmed, and the outcome arrives through SendingSmsCompleted.
            JalnetiaSmsHandlerWrapper.SendSms(smsIdInfo.SmsList[0], smsIdInfo.UnconfirmedCallState);
        }

        public IL1SmsData ReadSmsData()
        {
            // With no attached handler, every field keeps its default: zero capacity, Status false
            // and no SMS support.
            IJalnetiaSmsHandler smsHandler = JalnetiaSmsHandlerWrapper.AttachedSmsHandler;

            int freeSmsCapacity = 0;
            bool status = false;
            bool sendSmsAllowed = false;
            bool sendSmsSupportsUnicode = false;
            bool supportsSms = false;

            if (smsHandler != null)
            {
                // Free capacity is the device maximum minus the stored count. For example, 30
                // slots holding 12 messages gives 18.
                freeSmsCapacity = smsHandler.MaxMessageNumber - smsHandler.MessageCount;
                status = true;
                // Sending is allowed only while the NotSupported bit is clear, and SupportsSms follows
                // that same flag.
                sendSmsAllowed = (smsHandler.Status & JalnetiaSmsStatus.NotSupported) == 0;
                // Unicode is reported as supported whenever a handler is attached, whatever its
                // status bits.
                sendSmsSupportsUnicode = true;
                supportsSms = sendSmsAllowed;
            }
            SmsData returnValue = new SmsData();
            returnValue.FreeSmsCapacity = freeSmsCapacity;
            returnValue.Status = status;
            returnValue.SendSmsAllowed = sendSmsAllowed;
            returnValue.SendSmsSupportsUnicode = sendSmsSupportsUnicode;
            returnValue.SupportsSms = supportsSms;

            logger.Log(System.Diagnostics.TraceLevel.Info, "ReadSmsData SendSmsAllowed {0}, Capacity:{1}", sendSmsAllowed, freeSmsCapacity);
            return returnValue;
        }

        public bool RemoveSmsMessages(RemoveSmsOption remove)
        {
            try
            {
                logger.Log(System.Diagnostics.TraceLevel.Verbose, "SdkHandler.RemoveSmsMessages");
                JalnetiaSmsAttribute jalnetiaSmsAttribute;
                switch (remove)
                {
                    case RemoveSmsOption.SIM:
                    // SIM and Device both delete with the All attribute and AlreadyRead maps to
                    // Old. Any other option is rejected without a device call.
                    case RemoveSmsOption.Device:
                        jalnetiaSmsAttribute = JalnetiaSmsAttribute.All;
                        break;
                    case RemoveSmsOption.AlreadyRead:
                        jalnetiaSmsAttribute = JalnetiaSmsAttribute.Old;
                        break;
                    default:
                        logger.Log(System.Diagnostics.TraceLevel.Error, "SdkHandler.RemoveSmsMessages: wrong option ({0})", remove);
                        return false;
                }

                // The delete is asynchronous. True only means the request was issued, and its
                // result arrives in SmsHandler_OnDeleteSms.
                CallState callState = callStates.InsertUniqueCallState("IJalnetiaSmsHandler.DeleteSms");
                JalnetiaSmsHandlerWrapper.DeleteSmsWithAttribute(jalnetiaSmsAttribute, callState);
                return true;
            }
            catch (Exception ex)
            {
                // Any exception from the wrapper call is logged and turned into false.
                logger.Log(System.Diagnostics.TraceLevel.Error, ex);
                return false;
            }
        }

        /// <summary>
        /// Logs information about the IJalnetiaSmsHandler properties.
        /// </summary>
        private void Log()
        {
            // Reads the attached handler's properties into one verbose trace line. Each device
            // callback calls this after its own bookkeeping.
            IJalnetiaSmsHandler jalnetiaSmsHandler = JalnetiaSmsHandlerWrapper.AttachedSmsHandler;

            if (jalnetiaSmsHandler == null)
            {
                logger.Log(System.Diagnostics.TraceLevel.Verbose, "SmsHandler=[NULL]");
                return;
            }

            int maxMessageNumber = jalnetiaSmsHandler.MaxMessageNumber;
            int messageCount = jalnetiaSmsHandler.MessageCount;
            string serviceCenterAddress = jalnetiaSmsHandler.ServiceCenterAddress;
            JalnetiaSmsStatus status = jalnetiaSmsHandler.Status;
            JalnetiaSmsStorage storage = jalnetiaSmsHandler.Storage;
            JalnetiaSmsStorage supportedStorage = jalnetiaSmsHandler.SupportedStorage;
            StringBuilder logMessage = new StringBuilder("SmsHandler=[MaxMessageNumber=");
            logMessage.AppendFormat("{0};MessageCount={1};ServiceCenterAddress={2};Status=",
                maxMessageNumber, messageCount, serviceCenterAddress);
            logMessage.AppendFormat("{0};Storage={1};SupportedStorage={2}]",
                status, storage, supportedStorage);
            logger.Log(System.Diagnostics.TraceLevel.Verbose, logMessage.ToString());
        }

        /// <summary>
        /// Maps the device's message attribute to the generic status. Any attribute without a case
        /// gives the invalid value, which OnGetSmsList then rejects as not New.
        /// </summary>
        private SmsGenericStatus JalnetiaSmsAttributeToSmsGenericStatus(JalnetiaSmsAttribute smsAttribute)
        {
            switch (smsAttribute)
            {
                case JalnetiaSmsAttribute.Draft:
                    return SmsGenericStatus.Draft;
                case JalnetiaSmsAttribute.New:
                    return SmsGenericStatus.New;
                case JalnetiaSmsAttribute.Old:
                    return SmsGenericStatus.Old;
                case JalnetiaSmsAttribute.Sent:
                    return SmsGenericStatus.Sent;
                default:
                    return SmsGenericStatus.SmsGenericStatusInvalidValue;
            }
        }

        /// <summary>
        /// Requests only messages with the New attribute, and the list arrives in
        /// SmsHandler_OnGetSmsList. Returns false only if issuing the request throws.
        /// </summary>
        private bool GetNewSmsMessages()
        {
            try
            {
                logger.Log(System.Diagnostics.TraceLevel.Verbose, "SdkHandler.GetSmsList");
                CallState callState = callStates.InsertUniqueCallState("IJalnetiaSmsHandler.GetSmsList");
                JalnetiaSmsHandlerWrapper.GetSmsList(JalnetiaSmsAttribute.New, callState);
                return true;
            }
            catch (Exception ex)
            {
                logger.Log(System.Diagnostics.TraceLevel.Error, ex);
                return false;
            }
        }

        /// <summary>
        /// Deletes the message at the given device index asynchronously. True only means the
        /// request was issued without an exception.
        /// </summary>
        public bool DeleteSms(int index)
        {
            try
            {
                logger.Log(System.Diagnostics.TraceLevel.Verbose, "SdkHandler.DeleteSms");
                CallState callState = callStates.InsertUniqueCallState("IJalnetiaSmsHandler.DeleteSms");
                JalnetiaSmsHandlerWrapper.DeleteSms(index, callState);
                return true;
            }
            catch (Exception ex)
            {
                logger.Log(System.Diagnostics.TraceLevel.Error, ex);
                return false;
            }
        }

        /// <summary>
        /// Is the SMS stored in PDU or Text format?
        /// </summary>
        /// <returns>True if stored as PDU, false if text</returns>
        private bool IsPduEncoded()
        {
            // PDU format is assumed whenever the PlainText storage bit is clear. A storage value
            // with that bit set gives false.
            return ((JalnetiaSmsHandlerWrapper.AttachedSmsHandler.Storage & JalnetiaSmsStorage.PlainText) == 0);
        }

        /// <summary>
        /// SmsHandler callback to deal with internal state and error handling.
        /// </summary>
        private void SmsHandler_ResultCallback(string callbackName, IJalnetiaRequestResult result)
        {
            logger.Log(System.Diagnostics.TraceLevel.Verbose, "SmsHandlerOnJalnetia.SmsHandler_{0}", callbackName);

            // The callback name is prefixed with the interface name, and the result is passed to
            // callStates together with the result's state object.
            string coreCallName = String.Format("IJalnetiaSmsHandler.{0}", callbackName);
            bool removedOk = callStates.RemoveExistingCallState(coreCallName, result.State);
            // A false return means no pending call state matched. This is logged, but handling
            // continues.
            if (removedOk == false)
            {
                logger.Log(System.Diagnostics.TraceLevel.Error, "Unexpected {0}", coreCallName);
            }
            // Successful results stop here; errors go on to the shared SDK error logging.
            if (result.Error == JalnetiaError.None)
            {
                return;
            }

            string logMessage = String.Format("{0} returns {1}", coreCallName, result.Error);
            CallbackParameterChecker.LogJalnetiaSdkError(logMessage);
        }

        /// <summary>
        /// SmsHandler callback function for OnDeleteSms.
        /// </summary>
        private void SmsHandler_OnDeleteSms(IJalnetiaRequestResult result)
        {
            SmsHandler_ResultCallback("OnDeleteSms", result);
            Log();
        }

        /// <summary>
        /// SmsHandler callback function for OnGetSmsList.
        /// </summary>
        private void SmsHandler_OnGetSmsList(IList<IJalnetiaIncomingSms> incomingSmsList, IJalnetiaRequestResult result)
        {
            SmsHandler_ResultCallback("OnGetSmsList", result);
            Log();

            lock (informationLock)
            {
                int messagesOnDevice = 0;

                // Only messages whose attribute maps to New are stored and counted. For example, a
                // list with attributes New, Old, New logs one error and counts 2.
                foreach (IJalnetiaIncomingSms incomingSms in incomingSmsList)
                {
                    string pdu = incomingSms.PduString;
                    SmsGenericStatus status = JalnetiaSmsAttributeToSmsGenericStatus(incomingSms.Attribute);
                    if (status != SmsGenericStatus.New)
                    {
                        logger.Log(System.Diagnostics.TraceLevel.Error, "Retrieved SMS has wrong state: {0}!", status);
                        continue;
                    }

                    int index = incomingSms.Index;

                    // Checked for each message, because the attached handler's storage format
                    // decides how genericSmsHandler parses the string.
                    bool isPduEncoded = IsPduEncoded();
                    genericSmsHandler.AddPdu(isPduEncoded, CurrentDevice, pdu, status, index);
                    messagesOnDevice++;
                }

                // The number of New messages in this list becomes the device's new-message count.
                // The event fires only if it differs from the previous value.
                FireNewMessagesOnDeviceChanged(messagesOnDevice);
                // New messages are read back from genericSmsHandler rather than taken from the
                // incoming list, so consumers receive IL1ReceivedSmsInfo objects.
                ReadOnlyCollection<IL1ReceivedSmsInfo> newSmses = genericSmsHandler.GetSmsMsgs(CurrentDevice, SmsGenericAttribute.New, 0u);
                if (newSmses == null)
                {
                    logger.Log(System.Diagnostics.TraceLevel.Error, "Retrieved list of new SMSes is null!");
                    return;
                }
                logger.Log(System.Diagnostics.TraceLevel.Info, "There are {0} new SMSes", newSmses.Count.ToString());
                if (newSmses.Count < 1)
                {
                    logger.Log(System.Diagnostics.TraceLevel.Verbose, "There are no new SMSes");
                    return;
                }

                // The whole collection is raised once through SmsMessagesChanged, and then each
                // message is raised separately through SmsReceived.
                delegateHandler.AsyncInvoke(SmsMessagesChanged, newSmses);
                foreach (IL1ReceivedSmsInfo newSms in newSmses)
                {
                    delegateHandler.AsyncInvoke(SmsReceived, newSms);
                }
            }
        }

        private void FireNewMessagesOnDeviceChanged(int newMessagesOnDevice)
        {
            logger.Log(System.Diagnostics.TraceLevel.Verbose, "FireNewMessagesOnDeviceChanged: {0} -> {1}", NumberOfNewMessagesOnDevice, newMessagesOnDevice);
            // Repeated calls with the same count, such as two NoMessage statuses in a row, raise
            // nothing.
            if (NumberOfNewMessagesOnDevice != newMessagesOnDevice)
            {
                NumberOfNewMessagesOnDevice = newMessagesOnDevice;
                delegateHandler.AsyncInvoke(NewSmsMessagesOnDeviceChanged);
            }
        }

        /// <summary>
        /// SmsHandler callback function for OnSendSms.
        /// </summary>
        private void SmsHandler_OnSendSms(IJalnetiaRequestResult result)
        {
            SmsHandler_ResultCallback("OnSendSms", result);
            Log();

            // Results whose state is not a CallState cannot match any entry, so they stop here
            // after the logging above.
            CallState callState = result.State as CallState;
            if (callState == null)
            {
                return;
            }
            bool success = (result.Error == JalnetiaError.None);

            lock (informationLock)
            {
                int numberOfIds = sentSmsInformation.Count;
                for (int i = 0; i < numberOfIds; i++)
                {
                    SmsIdInfo idStruct = sentSmsInformation[i];

                    // Entries are matched by the CallState of their part in flight. Every branch
                    // below returns, so one callback advances at most one request.
                    if (!idStruct.UnconfirmedCallState.Equals(callState))
                    {
                        continue;
                    }
                    // The confirmed or failed part is removed before the outcome is checked.
                    idStruct.SmsList.RemoveAt(0);
                    SentSmsInfo sentSmsInfo = null;

                    // On failure the remaining parts are dropped: the entry is removed, and
                    // completion is reported with success false and the device error in the
                    // message.
                    if (!success)
                    {
                        String informationMessage = string.Format("Sending SMS failed (JALNETIA error = {0})", result.Error);
                        sentSmsInfo = new SentSmsInfo(idStruct.Id, false, informationMessage);
                        sentSmsInformation.RemoveAt(i);
                        delegateHandler.AsyncInvoke<IL1SentSmsInfo>(SendingSmsCompleted, sentSmsInfo);
                        return;
                    }
                    // For a message split into 3 parts, the first callback leaves 2, registers a
                    // new CallState and sends the next part. The second leaves 1 and does the
                    // same. The third leaves 0 and falls through to completion.
                    if (idStruct.SmsList.Count > 0)
                    {
                        // A fresh CallState is needed because the next callback for this request
                        // is matched against it.
                        idStruct.UnconfirmedCallState = callStates.InsertUniqueCallState("IJalnetiaSmsHandler.SendSms");
                        lock (informationLock)
                        {
                            if (!sentSmsInformation.Contains(idStruct))
                            {
                                sentSmsInformation.Add(idStruct);
                            }
                            logger.Log(System.Diagnostics.TraceLevel.Verbose, "SentSmsInfo is added: ID={0}", idStruct.Id);
                        }
                        JalnetiaSmsHandlerWrapper.SendSms(idStruct.SmsList[0], idStruct.UnconfirmedCallState);
                    }
                    // Parts still pending mean completion waits for a later callback.
                    if (idStruct.SmsList.Count > 0)
                    {
                        return;
                    }
                    // The last part is confirmed: the entry is removed and success is reported
                    // with no message.
                    sentSmsInformation.RemoveAt(i);
                    sentSmsInfo = new SentSmsInfo(idStruct.Id, true, null);
                    delegateHandler.AsyncInvoke<IL1SentSmsInfo>(SendingSmsCompleted, sentSmsInfo);
                    return;
                }
            }
        }

        /// <summary>
        /// SmsHandler callback function for OnServiceCenterAddress.
        /// </summary>
        private void SmsHandler_OnServiceCenterAddress(string address, IJalnetiaRequestResult result)
        {
            // Only the call state bookkeeping and logging run here; the address argument is not
            // read.
            SmsHandler_ResultCallback("OnServiceCenterAddress", result);
            Log();
        }

        /// <summary>
        /// SmsHandler callback function for OnStatus.
        /// </summary>
        private void SmsHandler_OnStatus(JalnetiaSmsStatus status)
        {
            Log();
            // The NewMessageAvailable bit triggers a fresh request for new messages. NoMessage is
            // checked only when that bit is not set, and it resets the count to 0.
            const JalnetiaSmsStatus newMessagesStatus = JalnetiaSmsStatus.NewMessageAvailable;
            if ((status & newMessagesStatus) != 0)
            {
                // The return value is ignored, because a failure to issue the request is already
                // logged inside GetNewSmsMessages.
                GetNewSmsMessages();
            }
            else if ((status & JalnetiaSmsStatus.NoMessage) != 0)
            {
                FireNewMessagesOnDeviceChanged(0);
            }
        }

        /// <summary>
        /// SmsHandler callback function for OnStorage.
        /// </summary>
        private void SmsHandler_OnStorage(JalnetiaSmsStorage storage, IJalnetiaRequestResult result)
        {
            // The storage argument is not cached; IsPduEncoded reads the handler's Storage afresh
            // on each call.
            SmsHandler_ResultCallback("OnStorage", result);
            Log();
        }

        /// <summary>
        /// Runs when the wrapper attaches a device handler, so new messages already flagged on the
        /// device can be fetched at once.
        /// </summary>
        private void SmsHandler_OnAttachedHandler()
        {
            logger.Log(System.Diagnostics.TraceLevel.Verbose, "SmsHandler_OnAttachedHandler: Status={0}",
                JalnetiaSmsHandlerWrapper.AttachedSmsHandler.Status);
            // On attach, only a status exactly equal to NewMessageAvailable replays the status
            // handling, which requests any waiting new messages. A status that combines it with other bits does
            // not.
            if (JalnetiaSmsHandlerWrapper.AttachedSmsHandler.Status == JalnetiaSmsStatus.NewMessageAvailable)
            {
                SmsHandler_OnStatus(JalnetiaSmsStatus.NewMessageAvailable);
            }
        }


        /// <summary>
        /// Reached only through GetObject, so these subscriptions to the wrapper's static events
        /// are made once.
        /// </summary>
        private SmsHandlerOnJalnetia(IL0DelegateHandler delegateHandler)
        {
            // Null is rejected because every consumer event is raised through delegateHandler.
            if (delegateHandler == null)
            {
                throw new ArgumentNullException("delegateHandler");
            }

            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.GSM, "JalnetiaClient");
            callStates = CallStates.GetObject();
            informationLock = new object();
            sentSmsInformation = new List<SmsIdInfo>();
            genericSmsHandler = new SmsGenericHandler();
            this.delegateHandler = delegateHandler;
            NumberOfNewMessagesOnDevice = 0;

            // Each callback subscribed here removes its request's call state or logs status.
            // OnGetSmsList, OnSendSms, OnStatus and OnAttachedHandler also drive the receive and
            // send flows.
            JalnetiaSmsHandlerWrapper.OnDeleteSms += SmsHandler_OnDeleteSms;
            JalnetiaSmsHandlerWrapper.OnGetSmsList += SmsHandler_OnGetSmsList;
            JalnetiaSmsHandlerWrapper.OnSendSms += SmsHandler_OnSendSms;
            JalnetiaSmsHandlerWrapper.OnServiceCenterAddress += SmsHandler_OnServiceCenterAddress;
            JalnetiaSmsHandlerWrapper.OnStatus += SmsHandler_OnStatus;
            JalnetiaSmsHandlerWrapper.OnStorage += SmsHandler_OnStorage;

            JalnetiaSmsHandlerWrapper.OnAttachedHandler += SmsHandler_OnAttachedHandler;
        }
    }
}
