/*
 * Wraps the Windows.Devices.Sms SmsDevice behind one shared instance that binds a device, sends
 * and deletes messages, reports device status and relays device events to subscribers. Each public
 * operation first calls UpdateSmsDevice when no device is bound or the caller's id differs from
 * the bound one. That call resolves the default device on a separate STA thread and waits for it.
 * The instance fields dev and deviceId are shared by every caller of GetObject. The device's
 * status-change and message-received events arrive in the two handlers, which turn them into
 * WinRtSmsEventArgs and raise WinRtSmsEvent. Private helpers map WinRT messages and filters into
 * this library's own types.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Windows.Devices.Sms;
using Windows.Storage.Streams;
using System.Threading;

namespace MbnsdkWinRtWrapper
{
    public class WinRtSms
    {
        #region singleton

        /// <summary>
        /// Guards creation in GetObject, so concurrent first calls still construct a single
        /// instance.
        /// </summary>
        static readonly object singletonLock = new object();
        static WinRtSms singleton = null;

        /// <summary>
        /// The bound device, or null when none is resolved. getSmsDeviceTask sets it from the
        /// lookup thread. SendSms and getSmsDeviceTask set it back to null on failure, and each
        /// public operation rebinds while it is null.
        /// </summary>
        SmsDevice dev;
        /// <summary>
        /// Filled by getMessagesAsyncTask: messages holds a copy of the store's matching messages
        /// and max holds the store capacity read just before the fetch.
        /// </summary>
        private List<Windows.Devices.Sms.ISmsMessage> messages;
        private uint max;

        /// <summary>
        /// Backing delegate for WinRtSmsEvent. The handlers copy it into a local before the null
        /// check, so a concurrent removal cannot turn it null between the check and the call.
        /// </summary>
        Action<WinRtSmsEventArgs> smsEventHandlers;

        /// <summary>
        /// Every caller gets the same object, so all of them share the bound device, its id and the
        /// event subscribers.
        /// </summary>
        public static WinRtSms GetObject()
        {
            WinRtLogger.Log(TraceLevel.Verbose, "WinRtUssd GetObject()");
            lock (singletonLock)
            {
                if (singleton == null)
                {
                    singleton = new WinRtSms();
                }
                return singleton;
            }
        }
        #endregion

        /// <summary>
        /// Id of the device that dev was bound for. It is cleared before each lookup and set only
        /// when the lookup yields a device, so after a failed lookup it differs from any caller's
        /// non-empty id and forces another attempt.
        /// </summary>
        private string deviceId = string.Empty;
        /// <summary>
        /// Serializes ThreadGetSmsDev, so two lookup threads never run GetDefaultAsync and assign
        /// dev at the same time.
        /// </summary>
        private readonly object informationLock = new object();

        /// <summary>
        /// Private, so GetObject is the only way to obtain an instance.
        /// </summary>
        WinRtSms()
        {
            WinRtLogger.Log(TraceLevel.Verbose, "WinRtSms CTOR");
        }

        /// <summary>
        /// Carries a device id as a property that is set once, in the constructor.
        /// </summary>
        public class ThreadParameter
        {
            public string DeviceId { get; private set; }

            public ThreadParameter(string deviceId)
            {
                this.DeviceId = deviceId;
            }
        }


        /// <summary>
        /// Add and remove are lock-free. Each reads the current delegate, builds the combined one
        /// and swaps it in only if the field still holds what was read; otherwise it retries on the
        /// fresh value. If two threads add at once, the loser's exchange fails and it recombines
        /// onto the winner's result, so neither handler is lost.
        /// </summary>
        public event Action<WinRtSmsEventArgs> WinRtSmsEvent
        {
            add
            {
                var initial = smsEventHandlers;
                var computed = initial + value;
                while (Interlocked.CompareExchange(ref smsEventHandlers, computed, initial) != initial)
                {
                    initial = smsEventHandlers;
                    computed = initial + value;
                }
            }
            remove
            {
                var initial = smsEventHandlers;
                var computed = initial - value;
                while (Interlocked.CompareExchange(ref smsEventHandlers, computed, initial) != initial)
                {
                    initial = smsEventHandlers;
                    computed = initial - value;
                }
            }
        }

        #region Read Sms related

        /// <summary>
        /// deviceId here is the deviceId of the one that user chose, this is supply by the application.
        /// this is NOT the same as the deviceId of WinRtInformation class.
        /// </summary>
        public void GetSmsStatus(string deviceId, ref bool newFlag, ref bool fullFlag, out WinRtSmsDeviceStatus smsDevStatus, out List<WinRtSmsText> smsAllList)
        {
            // Every output is reset first. The rebind then runs only when needed, a missing device
            // maps to DeviceFailure, and a Ready device falls through. On every shown path the two
            // lists come back empty and both flags false.
            WinRtLogger.Log(TraceLevel.Info, "WinRtSms.GetSmsStatus");

            int i = 0;
            smsDevStatus = WinRtSmsDeviceStatus.Unknown;
            List<WinRtSmsText> newList = new List<WinRtSmsText>();
            smsAllList = new List<WinRtSmsText>();
            newFlag = false;
            fullFlag = false;

            try
            {
                if (null == dev || this.deviceId != deviceId)
                {
                    UpdateSmsDevice(deviceId);
                }

                // UpdateSmsDevice waits for the device lookup, so dev is null here only when no
                // device could be resolved, which is reported as DeviceFailure.
                if (null == dev)
                {
                    WinRtLogger.Log(TraceLevel.Info, "Couldn't get SmsDevice");
                    smsDevStatus = WinRtSmsDeviceStatus.DeviceFailure;
                    return;
                }

                // The cast keeps the numeric value, so the result is the WinRtSmsDeviceStatus
                // member with the same underlying number as the WinRT status.
                smsDevStatus = (WinRtSmsDeviceStatus)dev.DeviceStatus;
                if (smsDevStatus != WinRtSmsDeviceStatus.Ready)
                {
                    WinRtLogger.Log(TraceLevel.Info, "SmsDeviceStatus=" + smsDevStatus.ToString());
                    return;
                }
                // Marks progress for the catch's log: 0 means the exception came before the Ready
                // check completed.
                i = 1;
            }
            catch (Exception e)
            {
                // Exceptions are logged, not rethrown, so outputs keep whatever was set before the
                // failure, for example Unknown if reading DeviceStatus threw.
                WinRtLogger.Log(TraceLevel.Info, "i=" + i.ToString() + e.ToString());
            }

        }

        private
        async Task getMessagesAsyncTask(SmsMessageFilter filter)
        {
            // Requires dev to be bound. The capacity is read before the fetch, so max is updated
            // even when GetMessagesAsync then fails.
            max = dev.MessageStore.MaxMessages;
            WinRtLogger.Log(TraceLevel.Info, "WinRtSms inside task:MaxMessages={0}", max);
            WinRtLogger.Log(TraceLevel.Info, "WinRtSms inside task:filter={0}", filter.ToString());
            filter.ToString();

            // The store's read-only list is copied into a List.
            messages = (await dev.MessageStore.GetMessagesAsync(filter)).ToList();

            WinRtLogger.Log(TraceLevel.Info, "WinRtSms inside task:after GetMessagesAsync");
        }

        #endregion

        #region Send Sms text message

        /// <summary>
        /// Returns 0 when the message was sent, 0x80548212 when no device is available, or the
        /// HRESULT of the exception that stopped the send.
        /// </summary>
        public uint SendSms(string deviceId, FakePdu fakePdu)
        {
            try
            {
                WinRtLogger.Log(TraceLevel.Info, "WinRtSms:SendSms start");

                // Same rebind rule as the other operations: a null device or a changed caller id
                // triggers a lookup.
                if (null == dev || this.deviceId != deviceId)
                {
                    UpdateSmsDevice(deviceId);
                }

                if (null == dev)
                {
                    WinRtLogger.Log(TraceLevel.Info, "Couldn't get SmsDevice");
                    return (0x80548212);
                }

                WinRtLogger.Log(TraceLevel.Info, "WinRtSms:SendSms got SmsDevice");

                //SMS-SUBMIT TPDU
                var tOut = new Windows.Devices.Sms.SmsTextMessage();
                // The message is built as text from the FakePdu's content and phone number; the
                // WinRT layer produces the submit PDU itself.
                tOut.Body = fakePdu.Content;
                tOut.To = fakePdu.Phone;

                WinRtLogger.Log(TraceLevel.Info, "WinRtSms:SendSms:Body={0};To={1}",tOut.Body ,tOut.To);

                try
                {
                    // The send is waited for, so a failure inside SendMessageAsync reaches this
                    // catch and a return of 0 means the message was sent.
                    Task.Run(async () => await SendMessageAsyncTask(tOut)).GetAwaiter().GetResult();
                }

                catch(Exception e)
                {
                    // A send failure returns its HRESULT but keeps dev bound, unlike the outer
                    // catch.
                    WinRtLogger.Log(TraceLevel.Info, e.ToString());
                    return (uint)e.HResult;
                }

                WinRtLogger.Log(TraceLevel.Info, "WinRtSms:SendSms end");

                return 0;
            }
            catch (Exception e)
            {
                // Failures outside the send itself clear dev, so the next operation does a fresh
                // lookup.
                WinRtLogger.Log(TraceLevel.Info, e.ToString());
                dev = null;
                return (uint)e.HResult;
            }
        }

        private
        async Task SendMessageAsyncTask(Windows.Devices.Sms.ISmsMessage smsOut)
        {
            // Requires dev to be non-null when the task runs.
            await dev.SendMessageAsync(smsOut);
        }

        #endregion

        #region Delete sms text msg

        /// <summary>
        /// Rebinds if needed, then maps the filter; INDEX or an unmapped value returns 0x80548212,
        /// the same code as a missing device. The deletion is started on the thread pool and not
        /// waited for, so a return of 0 means it was started.
        /// </summary>
        public uint DeleteSmsMsgs(string deviceId, WinRtSmsMessageFilter winRtSmsfilter)
        {
            WinRtLogger.Log(TraceLevel.Info, "WinRtSms:DeleteSms,filter={0}", winRtSmsfilter.ToString());
            uint result = 0;
            bool fail = false;

            if (null == dev || this.deviceId != deviceId)
            {
                UpdateSmsDevice(deviceId);
            }

            if (null == dev)
            {
                WinRtLogger.Log(TraceLevel.Info, "Couldn't get SmsDevice");
                return (0x80548212);
            }

            var filter = WrtSmsFilter2SmsMessageFilter(winRtSmsfilter, out fail);

            if (fail)
            {
                WinRtLogger.Log(TraceLevel.Info, "fail=true");
                return (0x80548212);
            }

            try
            {
                // Task.Run returns at once and the configured awaitable is discarded, so this
                // catch sees only failures in scheduling the task, not in the deletion.
                Task.Run(async () => await DeleteMessagesAsyncTask(filter)).ConfigureAwait(false);
            }
            catch(Exception e)
            {
                WinRtLogger.Log(TraceLevel.Info, e.ToString());
                return (uint)e.HResult;
            }

            return result;
        }

        /// <summary>
        /// Reads dev when the task runs, so it uses whichever device is bound at that moment.
        /// </summary>
        private async Task DeleteMessagesAsyncTask(SmsMessageFilter filter)
        {
            var messageStore = dev.MessageStore;
            await messageStore.DeleteMessagesAsync(filter);
        }

        /// <summary>
        /// The int index is cast to uint, so a negative value wraps: -1 becomes 4294967295. Like
        /// the filter delete, the call returns 0 once the task is started.
        /// </summary>
        public uint DeleteSingleSms(string deviceId, int index)
        {
            WinRtLogger.Log(TraceLevel.Info, "DeleteSingleSms,index={0}", index.ToString());
            uint result = 0;

            if (null == dev || this.deviceId != deviceId)
            {
                UpdateSmsDevice(deviceId);
            }

            if (null == dev)
            {
                WinRtLogger.Log(TraceLevel.Info, "Couldn't get SmsDevice");
                return (0x80548212);
            }

            var messageStore = dev.MessageStore;

            try
            {
                Task.Run(async () => await DeleteMessageAsyncTask((uint)index)).ConfigureAwait(false);
            }
            catch(Exception e)
            {
                WinRtLogger.Log(TraceLevel.Info, e.ToString());
                return (uint)e.HResult;
            }

            return result;
        }

        /// <summary>
        /// Deletes the one message at the given store index from the currently bound device.
        /// </summary>
        private async Task DeleteMessageAsyncTask(uint index)
        {
            var messageStore = dev.MessageStore;
            await messageStore.DeleteMessageAsync(index);
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Attached to the device by UpdateSmsDevice. Exceptions from subscribers are caught and
        /// logged, so they never reach the WinRT event source.
        /// </summary>
        public void OnSmsDeviceStatusChanged(object sender) 
        {
            try
            {
                WinRtLogger.Log(TraceLevel.Info, "INC:OnSmsDeviceStatusChanged");

                // deviceId is read when the event fires, so it names the device bound at that
                // moment.
                WinRtSmsEventArgs ea = new WinRtSmsEventArgs(WinRtSmsEventType.SmsDeviceStatusChanged, deviceId);

                var handlers = smsEventHandlers;
                if (handlers != null)
                {
                    handlers(ea);
                }
                else
                {
                    WinRtLogger.Log(TraceLevel.Info, "SMS Event stopped here");
                }
            }
            catch (Exception e)
            {
                WinRtLogger.Log(TraceLevel.Error, e.ToString());
            }
        }

        /// <summary>
        /// Converts the received text message to a WinRtSmsText and raises SmsMessageReceived. Any
        /// conversion or subscriber exception is logged and the event is dropped.
        /// </summary>
        public void OnSmsMessageReceived(object sender, Windows.Devices.Sms.SmsMessageReceivedEventArgs args) 
        {
            WinRtLogger.Log(TraceLevel.Info, "INC:OnSmsMessageReceived:{0}", args.ToString());

            if (null == args)
            {
                WinRtLogger.Log(TraceLevel.Info, "no message received, swallow event");
                return;
            }

            try
            {
                var sms = args.TextMessage;
                // Class and encoding are mapped by member name, not number. A WinRT value with no
                // same-named member makes Enum.Parse throw, and the catch below drops the message.
                WinRtSmsClass msgClass = (WinRtSmsClass)Enum.Parse(typeof(WinRtSmsClass), sms.MessageClass.ToString());
                WinRtSmsEncoding msgCoding = (WinRtSmsEncoding)Enum.Parse(typeof(WinRtSmsEncoding), sms.Encoding.ToString());
                var msgText = new WinRtSmsText(sms.Body
                , msgCoding
                , sms.From
                , sms.Id
                , msgClass
                , sms.PartCount
                , sms.PartNumber
                , sms.PartReferenceId
                , sms.Timestamp
                , sms.To
                );

                // A freshly received message is always reported as NEW.
                msgText.MsgStatus = WinRtSmsStatus.NEW;

                WinRtSmsEventArgs ea = new WinRtSmsEventArgs(WinRtSmsEventType.SmsMessageReceived, msgText, deviceId);

                var handlers = smsEventHandlers;
                if (handlers != null)
                {
                    handlers(ea);
                }
                else
                {
                    WinRtLogger.Log(TraceLevel.Info, "No receiver,SMS NewMessage Event stops");
                }
            }
            catch (Exception e)
            {
                WinRtLogger.Log(TraceLevel.Error, e.ToString());
            }

        }
        #endregion


        #region Helper Methods

        /// <summary>
        /// Detaches the old device's events, then resolves the default device on an STA thread and
        /// waits for it. The passed id only decides whether to rebind; GetDefaultAsync always takes
        /// the default device.
        /// </summary>
        public void UpdateSmsDevice(string devId)
        {
            WinRtLogger.Log(TraceLevel.Info, "WinRtSms.GetSmsDevice:devId=" + devId);
            try
            {
                // An empty or null id returns without touching dev, deviceId or the event
                // subscriptions.
                if (String.IsNullOrEmpty(devId))
                {
                    WinRtLogger.Log(TraceLevel.Info, "UpdateSmsDevice:No current device");
                    return;
                }

                // Detaching first means a rebind neither leaves these handlers on the earlier
                // device nor attaches them twice if the lookup returns the same device.
                if (null != dev)
                {
                    dev.SmsDeviceStatusChanged -= OnSmsDeviceStatusChanged;
                    dev.SmsMessageReceived -= OnSmsMessageReceived;
                }

                // Cleared before the lookup, so a failed lookup leaves no stale id matching the
                // caller's.
                deviceId = string.Empty;

                Thread thread = new Thread(ThreadGetSmsDev);
                WinRtLogger.Log(TraceLevel.Info, "UpdateSmsDevice:Passed new thread creation");
                {
                    // The lookup thread runs in a single-threaded apartment, and this must be set
                    // before Start.
                    thread.SetApartmentState(ApartmentState.STA);
                }
                WinRtLogger.Log(TraceLevel.Info, "UpdateSmsDevice:Passed set STA");

                WinRtLogger.Log(TraceLevel.Info, "UpdateSmsDevice:ThreadGetSmsDev:State={0}, ApartmentState={1}"
                    , thread.ThreadState.ToString()
                    , thread.GetApartmentState().ToString());

                WinRtLogger.Log(TraceLevel.Info, "UpdateSmsDevice:devId=" + devId);
                Thread.Sleep(100);
                // The lookup is waited for, so the dev check below sees the newly resolved device.
                thread.Start(devId);
                thread.Join();

                // Events are attached and the id recorded only when the lookup produced a device.
                if (dev != null)
                {
                    dev.SmsDeviceStatusChanged += OnSmsDeviceStatusChanged;
                    dev.SmsMessageReceived += OnSmsMessageReceived;
                    deviceId = devId;
                }
            }
            catch (Exception e)
            {
                WinRtLogger.Log(TraceLevel.Verbose, e.ToString());
            }
        }

        /// <summary>
        /// Like UpdateSmsDevice, but it returns at once when any device is bound, without comparing
        /// ids. It detaches nothing, because it only proceeds when dev is null.
        /// </summary>
        public void UpdateSmsDeviceIfNull(string devId)
        {
            WinRtLogger.Log(TraceLevel.Info, "WinRtSms.GetSmsDeviceIfNull:devId=" + devId);
            try
            {
                if (null != dev)
                {
                    WinRtLogger.Log(TraceLevel.Info, "At Sim Accessible, device already exists, return");
                    return;
                }

                if (String.IsNullOrEmpty(devId))
                {
                    WinRtLogger.Log(TraceLevel.Info, "UpdateSmsDevice:No current device");
                    return;
                }

                deviceId = string.Empty;

                Thread thread = new Thread(ThreadGetSmsDev);
                WinRtLogger.Log(TraceLevel.Info, "UpdateSmsDevice:Passed new thread creation");
                {
                    thread.SetApartmentState(ApartmentState.STA);
                }
                WinRtLogger.Log(TraceLevel.Info, "UpdateSmsDevice:Passed set STA");

                WinRtLogger.Log(TraceLevel.Info, "UpdateSmsDevice:ThreadGetSmsDev:State={0}, ApartmentState={1}"
                    , thread.ThreadState.ToString()
                    , thread.GetApartmentState().ToString());

                if (null == devId)
                {
                    WinRtLogger.Log(TraceLevel.Info, "UpdateSmsDevice:devId is null");
                }
                else
                {
                    WinRtLogger.Log(TraceLevel.Info, "UpdateSmsDevice:devId=" + devId);
                }
                Thread.Sleep(100);
                thread.Start(devId);
                thread.Join();

                if (dev != null)
                {
                    dev.SmsDeviceStatusChanged += OnSmsDeviceStatusChanged;
                    dev.SmsMessageReceived += OnSmsMessageReceived;
                    deviceId = devId;
                }
            }
            catch (Exception e)
            {
                WinRtLogger.Log(TraceLevel.Verbose, e.ToString());
            }
        }

        /// <summary>
        /// Entry point of the lookup thread, which expects a string id as parameter. The thread
        /// blocks until getSmsDeviceTask finishes, and UpdateSmsDevice joins it.
        /// </summary>
        public void ThreadGetSmsDev(object parameter)
        {
            try
            {
                WinRtLogger.Log(TraceLevel.Info, "ThreadGetSmsDev, informationLock");
                // The lock is held until GetDefaultAsync completes, so concurrent lookups do not
                // overlap in setting dev.
                lock (informationLock)
                {
                    WinRtLogger.Log(TraceLevel.Info, "ThreadGetSmsDev:passed lock statement");

                    var devId = parameter as string;
                    WinRtLogger.Log(TraceLevel.Info, "ThreadGetSmsDev:devId={0}", devId);

                    // Wait wraps any failure in an AggregateException, which the catch below logs.
                    Task.Run(async () => await getSmsDeviceTask(devId)).Wait();
                }
            }
            catch (Exception e)
            {
                WinRtLogger.Log(TraceLevel.Error, e.ToString());
            }
        }

        private
        async Task getSmsDeviceTask(string deviceId)
        {
            WinRtLogger.Log(TraceLevel.Info, "getSmsDeviceTask");

            try
            {
                // The deviceId argument is not used; the default device is always taken.
                dev = await SmsDevice.GetDefaultAsync();

                WinRtLogger.Log(TraceLevel.Info, "WinRtSms:dev is {0}", dev == null ? "NULL" : "NOT NULL");
                // If dev is null, or its message store cannot be read, these logging lines throw.
                // The catch then sets dev to null, so a device is kept only when its store was
                // readable.
                WinRtLogger.Log(TraceLevel.Info, "WinRtSms:dev.AccountPhoneNumber={0}", dev.AccountPhoneNumber);
                WinRtLogger.Log(TraceLevel.Info, "WinRtSms:dev.MessageStore={0}", dev.MessageStore == null ? "NULL" : "NOT NULL");
                WinRtLogger.Log(TraceLevel.Info, "WinRtSms:dev.MessageStore.MaxMessageCount={0}", dev.MessageStore.MaxMessages.ToString());

            }
            catch(Exception e)
            {
                WinRtLogger.Log(TraceLevel.Info, e.ToString());
                dev = null;
            }

        }

        /// <summary>
        /// Works in two passes: the first collects text messages, converting binary ones to text
        /// and skipping anything else. The second maps each to WinRtSmsText. On an exception it
        /// returns the items converted so far.
        /// </summary>
        private
        List<WinRtSmsText> WinISmsMessage2WinRtSmsText(IReadOnlyList<Windows.Devices.Sms.ISmsMessage> messages)
        {
            List<WinRtSmsText> ret = new List<WinRtSmsText>();
            try
            {
                List<SmsTextMessage> textMsgList = new List<SmsTextMessage>();

                // Every text message is taken, and every binary message is converted to text.
                foreach (var msg in messages)
                {
                    var t = msg as Windows.Devices.Sms.ISmsTextMessage;
                    if (null != t)
                    {
                        textMsgList.Add(t as SmsTextMessage);
                        continue;
                    }

                    var binMsg = msg as Windows.Devices.Sms.SmsBinaryMessage;
                    if (null != binMsg)
                    {
                        textMsgList.Add(SmsTextMessage.FromBinaryMessage(msg as Windows.Devices.Sms.SmsBinaryMessage));
                    }
                }

                foreach(var wtm in textMsgList)
                {
                    // Class is mapped by name, while encoding is cast by number; a class name with
                    // no matching member throws and ends the conversion.
                    var msgClass = (WinRtSmsClass)Enum.Parse(typeof(WinRtSmsClass), wtm.MessageClass.ToString());
                    var item = new WinRtSmsText(wtm.Body
                        , (WinRtSmsEncoding)wtm.Encoding
                        , wtm.From
                        , wtm.Id
                        , msgClass
                        , wtm.PartCount
                        , wtm.PartNumber
                        , wtm.PartReferenceId
                        , wtm.Timestamp
                        , wtm.To
                        );
                    ret.Add(item);
                    WinRtLogger.Log(TraceLevel.Info, "Converted2" + item.ToString());
                }

                return ret;
            }
            catch(Exception e)
            {
                WinRtLogger.Log(TraceLevel.Error, e.ToString());
                return ret;
            }
        }

        /// <summary>
        /// Keeps binary messages only and sets status by format: GsmDeliver gives NEW or OLD by
        /// isNew, GsmSubmit gives SENT, anything else gives OLD. The first CDMA message ends the
        /// loop, so [GsmDeliver, CdmaDeliver, GsmDeliver] yields one item.
        /// </summary>
        private
        List<WinRtSmsPdu> WinISmsMessage2WinRtSmsPdu(List<Windows.Devices.Sms.ISmsMessage> messages, bool isNew)
        {
            List<WinRtSmsPdu> ret = new List<WinRtSmsPdu>();
            List<SmsBinaryMessage> msgList = new List<SmsBinaryMessage>();

            // Every binary message is kept.
            foreach (var msg in messages)
            {
                var b = msg as Windows.Devices.Sms.ISmsBinaryMessage;
                if (null != b)
                {
                    msgList.Add(b as SmsBinaryMessage);
                }
            }

            foreach(var msg in msgList)
            {
                if (SmsDataFormat.CdmaDeliver == msg.Format || SmsDataFormat.CdmaSubmit == msg.Format)
                {
                    WinRtLogger.Log(TraceLevel.Error, "Recd SMS with format {0}"
                        , msg.Format.ToString());

                    return ret;
                }

                WinRtSmsStatus status;
                if(SmsDataFormat.GsmDeliver == msg.Format)
                {
                    status = isNew ? WinRtSmsStatus.NEW : WinRtSmsStatus.OLD;
                }
                else
                {
                    if (SmsDataFormat.GsmSubmit == msg.Format)
                    {
                        WinRtLogger.Log(TraceLevel.Info, "Recd SmsDataFormat=GsmSubmit");
                        status = WinRtSmsStatus.SENT;
                    }
                    else
                    {
                        WinRtLogger.Log(TraceLevel.Info, "Recd SmsDataFormat=Unknown");
                        status = WinRtSmsStatus.OLD;
                    }
                }

                var msgClass = (WinRtSmsClass)msg.MessageClass;
                // The raw PDU bytes are written as hex text, the form the MBB layer gives a PDU.
                string pduBuffer = BitConverter.ToString(msg.GetData()).Replace("-", string.Empty);

                var item = new WinRtSmsPdu(pduBuffer, msgClass, msg.Id, status);
                ret.Add(item);
                WinRtLogger.Log(TraceLevel.Info, "Converted2" + item.ToString());
            }

            return ret;
        }

        /// <summary>
        /// NEW maps to Unread, OLD to Read, and ALL, DRAFT and SENT map to their namesakes. INDEX
        /// and any other value set fail and return the Draft default, which callers must ignore.
        /// </summary>
        private
        SmsMessageFilter WrtSmsFilter2SmsMessageFilter(WinRtSmsMessageFilter wrtFilter, out bool fail)
        {
            fail = false;
            var filter = SmsMessageFilter.Draft;
            switch (wrtFilter)
            {
                case WinRtSmsMessageFilter.ALL:
                    filter = SmsMessageFilter.All;
                    break;
                case WinRtSmsMessageFilter.DRAFT:
                    filter = SmsMessageFilter.Draft;
                    break;
                case WinRtSmsMessageFilter.INDEX:
                    fail = true;
                    break;
                case WinRtSmsMessageFilter.NEW:
                    filter = SmsMessageFilter.Unread;
                    break;
                case WinRtSmsMessageFilter.OLD:
                    filter = SmsMessageFilter.Read;
                    break;
                case WinRtSmsMessageFilter.SENT:
                    filter = SmsMessageFilter.Sent;
                    break;
                default:
                    fail = true;
                    break;
            }
            return filter;
        }

        /// <summary>
        /// Marks each message of newList as NEW in allList by matching Id. Only the first entry
        /// with that Id is marked, and every Id in newList is expected to be present in allList.
        /// </summary>
        private
        void MergeNewListIntoAllList(List<WinRtSmsText> newList, ref List<WinRtSmsText> allList)
        {
            //mark every thing in new list to NEW status in allList
            foreach (var newMsg in newList)
            {
                var res = allList.FirstOrDefault(m => (m.Id == newMsg.Id));
                {
                    res.MsgStatus = WinRtSmsStatus.NEW;
                    WinRtLogger.Log(TraceLevel.Info, "Merge:marked Id={0} as NEW", res.Id.ToString());
                }
            }
        }

        #endregion
    }
}
