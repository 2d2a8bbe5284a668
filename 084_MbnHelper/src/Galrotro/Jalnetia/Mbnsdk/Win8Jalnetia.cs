/*
 * Connects the runtime USSD and SMS wrapper objects to the Jalnetia contracts, acting on whichever
 * device the shared DeviceSelectionData currently marks as selected. The constructor attaches
 * handlers to the USSD wrapper, to an unsolicited event queue built over the SMS wrapper, and to
 * the selection's change event, so most results reach callers later through events rather than
 * return values. For USSD, SendUssd registers the request id and the caller's state with
 * MbnCallsManager, and the reply handler looks that state up again by the same id. SMS work
 * centres on the selected device's SmsIn list, which serves as a local cache: incoming messages
 * are appended (multipart ones only once every part has arrived), reads turn NEW entries into OLD,
 * and successful deletes prune it. A small adapter at the end forwards IWinRtLogger calls to an
 * IJalnetiaLogger.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using Galrotro.Jalnetia.Contracts;

using MbnHelper;

using MbnsdkWinRtWrapper;

namespace Galrotro.Jalnetia.Mbnsdk
{
    /// <summary>
    /// Adapts the runtime USSD and SMS wrappers to the Jalnetia contracts for whichever modem the
    /// device selection currently points at. Replies are raised through static and per-device
    /// events rather than returned from the calls.
    /// </summary>
    public class WinRtApisWrapper
    {
        // Singleton pattern:
        private static readonly object singletonLock = new object();
        private static WinRtApisWrapper singleton = null;

        /// <summary>
        /// Built over winRtSms in the constructor; it raises the new-message and device-status
        /// events handled further down.
        /// </summary>
        private WinRtUnsolicitedEventQueue eventQueue;
        private WinRtUssd winRtUssd;
        private WinRtSms winRtSms;
        /// <summary>
        /// Links an outstanding request id to the caller's state: SendUssd stores it with mbnCall
        /// and OnSendUssdCommandHandler gets it back with mbnCallback.
        /// </summary>
        private MbnCallsManager mbnCallsManager;
        private DeviceSelectionData deviceSelection;
        private readonly object locks;
        /// <summary>
        /// Multipart SMS messages still being received, found by PartReferenceId; an entry is added
        /// with the first part and removed once it is complete and has been moved into SmsIn.
        /// </summary>
        private List<MultipartSms> multiparts;

        /// <summary>
        /// Static, so it is shared by all instances; it carries the USSD reply text together with a
        /// result whose State is the caller's state when the request id was registered.
        /// </summary>
        internal static event Galrotro.Jalnetia.Contracts.JalnetiaActionWithResult<string> OnSendUssdCommand;


        public WinRtApisWrapper(DeviceSelectionData deviceSelection)
        {
            winRtUssd = WinRtUssd.GetObject();
            // Smoke test to ensure dll is resolved:
            winRtUssd.OnSendUssdCommand += OnSendUssdCommandHandler;

            winRtSms = WinRtSms.GetObject();
            // The queue is built over the SMS wrapper, so winRtSms has to be fetched before this
            // line.
            eventQueue = new WinRtUnsolicitedEventQueue(winRtSms);
            eventQueue.OnSmsNewMessage += OnSmsNewMessageHandler;
            eventQueue.OnSmsDevStatusChange += OnSmsDevStatusChangeHandler;

            this.deviceSelection = deviceSelection;
            // With this subscription, HandleUpdateSelectedDev points the SMS wrapper at a new
            // device whenever the selection changes.
            deviceSelection.UpdateSelectedDev += HandleUpdateSelectedDev;

            WinRtLogger.Log(TraceLevel.Info, "Temp logging: about to call constructor for List<MultipartSms>");
            this.multiparts = new List<MultipartSms>();

            this.mbnCallsManager = MbnCallsManager.GetObject();
            locks = new object();
        }


        private void OnSendUssdCommandHandler(UssdEventArgs args)
        {
            JalnetiaLogger.Log(TraceLevel.Info, "OnSendUssdCommandHandler");
            using (new MbnTracer())
            {
                // A reply for any device other than the selected one is dropped, and
                // OnSendUssdCommand is not raised for it.
                if (args.DeviceId != this.deviceSelection.SelectedDeviceId)
                {
                    JalnetiaLogger.Log(TraceLevel.Info, "Recd Ussd event for deviceId " + args.DeviceId + ";returning");
                    return; // SR-MBNSDK-04
                }
                JalnetiaRequestResult drr = new JalnetiaRequestResult();

                // Without extended args, drr keeps its default State and Error.
                if (args.EventExArgs != null)
                {
                    // Uses the request id and RequestName.Unknown, the same pair SendUssd
                    // registered, to get back the state the caller passed in.
                    drr.State = this.mbnCallsManager.mbnCallback((int)args.EventExArgs.RequestId, MbnCallsManager.RequestName.Unknown);
                    // Status 0 counts as success; any other status becomes JalnetiaError.Other.
                    drr.Error = (args.EventExArgs.Status == 0) ? JalnetiaError.None : JalnetiaError.Other;
                }
                // If drr.State==null, that's ok - SendUssd doesn't supply a state, and that doesn't 
                // stop GetUssdText from working.

                string message = args.Message;
                JalnetiaLogger.Log(TraceLevel.Info, "message=" + message);
                DelegateHandler.AsyncInvoke<string>(OnSendUssdCommand, message, drr);
            }
        }


        internal void SendUssd(string ussdCommand, object state)
        {
            try
            {
                JalnetiaLogger.Log(TraceLevel.Info, "WinRtApisWrapper.SendUssd");
                // The command always goes to the selected device; the caller does not pass a
                // device id.
                int resultPtr = this.winRtUssd.SendUssd(deviceSelection.SelectedDeviceId, ussdCommand);
                // A non-zero return is used as the request id for the later reply. Zero registers
                // nothing, so that reply carries no caller state.
                if (resultPtr != 0)
                {
                    this.mbnCallsManager.mbnCall(resultPtr, MbnCallsManager.RequestName.Unknown, state);
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged and swallowed, so a failed send returns normally with no
                // error reported to the caller.
                JalnetiaLogger.Log(TraceLevel.Error, e.ToString());
            }
        }


        /// <summary>
        /// Returns NotSupported for a device that is not selected or a SIM that is not ready. Otherwise the
        /// result is a set of flags. For example, new plus full gives NewMessageAvailable | StorageFull.
        /// NoMessage is given only when the store is initialized and neither flag is set, and NotSupported
        /// is given for any other store state.
        /// </summary>
        internal JalnetiaSmsStatus GetSmsStatus(string deviceId)
        {
            using (new MbnTracer())
            {
                // The device id is checked first, so a call made for another modem returns
                // NotSupported without querying the wrapper.
                if (this.deviceSelection.Selected.GetDeviceId() != deviceId)
                {
                    JalnetiaLogger.Log(TraceLevel.Info, "Won't get SMS status:mbbdev.DeviceId={0},Selected.DeviceId={1}", deviceId, this.deviceSelection.Selected.GetDeviceId());
                    return JalnetiaSmsStatus.NotSupported;
                }

                // A null Selected or a null InternalSim passes this check; only a known SIM status
                // other than Accessible stops the call here.
                if (this.deviceSelection.Selected != null && this.deviceSelection.Selected.InternalSim != null
                    && this.deviceSelection.Selected.InternalSim.Status != JalnetiaSimStatus.Accessible)
                {
                    JalnetiaLogger.Log(TraceLevel.Info, "Can't get SMS status, wrong SIM status");
                    return JalnetiaSmsStatus.NotSupported;
                }

                // SWIC bug - bodge for now 2014-11-07 to stop recds in preview:
                if (this.deviceSelection.Selected != null && this.deviceSelection.Selected.HasNewSmsIn())
                {
                    // When HasNewSmsIn is true, the result is NewMessageAvailable on its own: the
                    // wrapper is not queried, so StorageFull cannot be added in this case.
                    JalnetiaLogger.Log(TraceLevel.Info, "Selected has new messages, return Status NEW");
                    return JalnetiaSmsStatus.NewMessageAvailable;
                }

                // Starts with no flags set, so later flags can be OR-ed in and the zero test below
                // can choose NoMessage.
                JalnetiaSmsStatus jalnetiaSmsStatus = 0;
                MbbSmsStorageStatus sms_storage_flag = MbbSmsStorageStatus.NONE;

                bool new_flag_found = false;
                bool full_flag_found = false;
                WinRtSmsDeviceStatus szthis4Status = new WinRtSmsDeviceStatus();
                List<WinRtSmsText> szthis4Msgs = new List<WinRtSmsText>();

                // The wrapper fills in both flags and the device status; szthis4Msgs is only read
                // for the count in the log line below.
                this.winRtSms.GetSmsStatus(this.deviceSelection.Selected.GetDeviceId(), ref new_flag_found,
                                           ref full_flag_found, out szthis4Status, out szthis4Msgs);

                JalnetiaLogger.Log(TraceLevel.Info, "Wrapper.GetSmsStatus:newFlag={0},fullFlag={1},status={2},newMsg.Count={3}", new_flag_found.ToString(), full_flag_found.ToString(), szthis4Status.ToString(), szthis4Msgs.Count.ToString());

                // Only a Ready store produces flags. For example, Ready with only the full flag
                // gives StorageFull, Ready with no flags and no NEW cached entry gives NoMessage,
                // and any other status gives NotSupported.
                if (szthis4Status == WinRtSmsDeviceStatus.Ready)
                {
                    if (new_flag_found)
                    {
                        sms_storage_flag |= MbbSmsStorageStatus.NEW_MESSAGE;
                        jalnetiaSmsStatus |= JalnetiaSmsStatus.NewMessageAvailable;
                    }
                    if (this.deviceSelection.Selected.SmsIn.Count != 0)
                    {
#pragma warning disable 612,618
                        // A NEW entry in the cache also sets NewMessageAvailable, even when the
                        // wrapper's new flag is false.
                        foreach (WinRtSmsText msg in this.deviceSelection.Selected.SmsIn) // SR-MBNSDK-06
                        {
                            if (msg.MsgStatus == WinRtSmsStatus.NEW)
                            {
                                sms_storage_flag |= MbbSmsStorageStatus.NEW_MESSAGE;
                                jalnetiaSmsStatus |= JalnetiaSmsStatus.NewMessageAvailable;
                            }
                        }
                    }
#pragma warning restore 612,618

                    if (full_flag_found)
                    {
                        sms_storage_flag |= MbbSmsStorageStatus.MESSAGE_STORE_FULL;
                        jalnetiaSmsStatus |= JalnetiaSmsStatus.StorageFull;
                    }
                    if (jalnetiaSmsStatus == 0)
                    {
                        jalnetiaSmsStatus = JalnetiaSmsStatus.NoMessage;
                    }
                }
                else
                {
                    jalnetiaSmsStatus = JalnetiaSmsStatus.NotSupported;
                }

                JalnetiaLogger.Log(TraceLevel.Info, "JALNETIA OUT: jalnetiaSmsStatus=" + jalnetiaSmsStatus.ToString());
                return jalnetiaSmsStatus;
            }
        }


        // WinRTWrapper SMS API
        internal List<IJalnetiaIncomingSms> GetSmsList(MbbDevice mbbdev, JalnetiaSmsAttribute selected)
        {
            // Results come from the selected device's cached SmsIn and not from the modem; the
            // mbbdev argument is not read.
            WinRtLogger.Log(TraceLevel.Info, "Wrapper:GetSmsList:selected={0}", selected.ToString());

            // Any attribute without a case of its own maps to ALL, so such a request returns every
            // cached message.
            WinRtSmsMessageFilter msgFilter = JalnetiaSmsAttribute2WrtSmsMsgFilter(selected);
            List<IJalnetiaIncomingSms> jalnetiaMsgs = new List<IJalnetiaIncomingSms>();

            if (this.deviceSelection.Selected == null)
            {
                WinRtLogger.Log(TraceLevel.Info, "GetSmsList:Selected is null, return empty");
                return jalnetiaMsgs;
            }

            if (this.deviceSelection.Selected.SmsIn.Count == 0)
            {
                WinRtLogger.Log(TraceLevel.Info, "SmsIn.Count==0");
                // Runs GetSmsStatus for the selected device when the cache is empty, and discards
                // its result.
                GetSmsStatus(this.deviceSelection.Selected.GetDeviceId());
            }

            // One FakePdu is reused for every message. Each message's fields are turned into a
            // string by ConvertToString before the next iteration overwrites them.
            FakePdu todaliMsgs = new FakePdu();
            foreach (WinRtSmsText msg in deviceSelection.Selected.SmsIn)
            {
                // Index and id are both passed as 0, so an INDEX filter would never match here;
                // the attribute mapping never produces INDEX.
                if (FilterMatchesStatus(msgFilter, msg.MsgStatus, 0, 0))
                {
                    WinRtLogger.Log(TraceLevel.Info, "WinRtWrapper:Returning msg:{0}", msg.ToString());

                    JalnetiaIncomingSms newJalnetiaMsg = new JalnetiaIncomingSms();

                    // The attribute is read before the status change below, so a message is
                    // reported as New on the first read and as Old on every later read.
                    newJalnetiaMsg.Attribute = WinRtStatus2JalnetiaSmsAttribute(msg.MsgStatus); // SR-MBNSDK-03
                    // Reading marks the message as read. The cached entry becomes OLD, so later
                    // GetSmsStatus cache checks no longer count it as new.
                    if (msg.MsgStatus == WinRtSmsStatus.NEW)
                    {
                        // Update SmsIn:
                        msg.MsgStatus = WinRtSmsStatus.OLD;
                    }

                    // Fudge 2013-11-28: setting Index:
                    newJalnetiaMsg.Index = (int)msg.Id;

                    todaliMsgs.Content = msg.Body;
                    // The timestamp is stored in its default ToString form.
                    todaliMsgs.Date    = msg.Timestamp.ToString();
                    todaliMsgs.Phone   = msg.From;
                    newJalnetiaMsg.PduString = FakePdu.ConvertToString(todaliMsgs);

                    JalnetiaLogger.Log(TraceLevel.Info, "PduData={0}", newJalnetiaMsg.PduString);

                    jalnetiaMsgs.Add(newJalnetiaMsg);
                }
            }
            return jalnetiaMsgs;
        }


        internal void SendSms(MbbDevice mbbDev, IJalnetiaOutgoingSms sms, object state)
        {
            using (new MbnTracer())
            {
                // Turns the caller's PDU string back into a FakePdu. The message goes to
                // mbbDev.DeviceId, which may differ from the selection.
                FakePdu pdu = FakePdu.ConvertFromString(sms.PduString);

                uint resultSer = this.winRtSms.SendSms(mbbDev.DeviceId, pdu);

                JalnetiaDevice sel = this.deviceSelection.Selected;
                // The outcome goes through the selected device's handler and is not returned: 0
                // means None and any other value means Other, in both cases with the caller's
                // state.
                if (resultSer == 0)
                {
                    JalnetiaRequestResult res = new JalnetiaRequestResult(state, JalnetiaError.None);
                    sel.InternalRtSmsHandler.FireOnSendSms(res);
                    JalnetiaLogger.Log(TraceLevel.Info, "SendSms: return OK");
                }
                else
                {
                    JalnetiaRequestResult res = new JalnetiaRequestResult(state, JalnetiaError.Other);
                    sel.InternalRtSmsHandler.FireOnSendSms(res);
                    JalnetiaLogger.Log(TraceLevel.Warning, "SendSms: return JalnetiaError.Other");
                }
            }
        }


        /// <summary>
        /// The modem delete runs first. The cache is pruned only when that delete succeeds, and
        /// only for the filters handled below. New messages deleted with the New filter stay
        /// in the cache.
        /// </summary>
        internal void DeleteSms(MbbDevice mbbdev, JalnetiaSmsAttribute select, object state)
        {
            using (MbnTracer mbnTracer = new MbnTracer("mbbDevice=" + mbbdev.DeviceId + ", select=" + @select))
            {
                JalnetiaDevice sel = this.deviceSelection.Selected;
                WinRtSmsMessageFilter msgFilter = JalnetiaSmsAttribute2WrtSmsMsgFilter(select);
                // The modem delete uses the same filter as the cache pruning below; a return of 0
                // means success.
                uint resultSer = this.winRtSms.DeleteSmsMsgs(mbbdev.DeviceId, msgFilter);

                if (resultSer == 0)
                {
                    if (msgFilter == WinRtSmsMessageFilter.ALL)
                    {
                        sel.SmsIn.Clear();
                    }
                    var msgs = this.deviceSelection.Selected.SmsIn;

#pragma warning disable 612,618
                    switch (msgFilter)
                    {
                        case WinRtSmsMessageFilter.ALL: // 0
                            msgs.Clear();
                            break;
                        case WinRtSmsMessageFilter.SENT:
                            // The cache is matched by status, so for example the Old filter also
                            // removes entries that GetSmsList turned from NEW to OLD.
                            msgs.RemoveAll(x => x.MsgStatus == WinRtSmsStatus.SENT);
                            break;
                        case WinRtSmsMessageFilter.OLD: // 3
                            msgs.RemoveAll(x => x.MsgStatus == WinRtSmsStatus.OLD);
                            break;
                        case WinRtSmsMessageFilter.DRAFT: // 5
                            msgs.RemoveAll(x => x.MsgStatus == WinRtSmsStatus.DRAFT);
                            break;
                        default:
                            break;
                    }
#pragma warning restore 612,618

                    JalnetiaRequestResult res = new JalnetiaRequestResult(state, JalnetiaError.None);
                    sel.InternalRtSmsHandler.FireOnDeleteSms(res);
                    JalnetiaLogger.Log(TraceLevel.Info, "DeleteSms: return OK");
                }
                else
                {
                    JalnetiaRequestResult res = new JalnetiaRequestResult(state, JalnetiaError.Other);
                    sel.InternalRtSmsHandler.FireOnDeleteSms(res);
                    JalnetiaLogger.Log(TraceLevel.Warning, "DeleteSms: return JalnetiaError.Other");
                }
            }
        }


        internal void DeleteSms(MbbDevice mbbdev, int index, object state)
        {
            // Deletes one message by index on the modem, then removes the cached entry whose Id
            // equals that index.
            using (MbnTracer mbnTracer = new MbnTracer("mbbDevice=" + mbbdev.DeviceId + ", index=" + @index))
            {
                try
                {
                    // A mismatch fires DeviceIdNotSupported, where a handler is there, and deletes
                    // nothing.
                    if (this.deviceSelection.Selected.InternalRtSmsHandler == null 
                        || this.deviceSelection.Selected.GetDeviceId() != mbbdev.DeviceId)
                    {
                        WinRtLogger.Log(TraceLevel.Info, "selected={0};mbbdev={1}", 
                                         this.deviceSelection.Selected.GetDeviceId(), mbbdev.DeviceId);
                        JalnetiaRequestResult res = new JalnetiaRequestResult(state, JalnetiaError.DeviceIdNotSupported);
                        this.deviceSelection.Selected.InternalRtSmsHandler?.FireOnDeleteSms(res);
                        return;
                    }

                    // The index is passed to the wrapper unchanged, so it must be the same number
                    // GetSmsList gave out as Index, which is the cached Id.
                    uint resultSer = this.winRtSms.DeleteSingleSms(mbbdev.DeviceId, index);

                    if (resultSer == 0)
                    {
#pragma warning disable 612,618
                        List<WinRtSmsText> msgs = this.deviceSelection.Selected.SmsIn;
                        // First throws when no cached entry has this Id. The catch below then only
                        // logs, and no delete result is fired, even though the modem delete
                        // succeeded.
                        WinRtSmsText oneMsg = msgs.First(m => m.Id == index);
                        msgs.Remove(oneMsg);

                        JalnetiaRequestResult res = new JalnetiaRequestResult(state, JalnetiaError.None);
                        this.deviceSelection.Selected.InternalRtSmsHandler.FireOnDeleteSms(res); // SR-MBNSDK-06
                    }
                    else
                    {
                        JalnetiaRequestResult res = new JalnetiaRequestResult(state, JalnetiaError.Other);
                        deviceSelection.Selected.InternalRtSmsHandler.FireOnDeleteSms(res);
                    }
                }
                catch (Exception e)
                {
                    // Any exception, including one caused by a null Selected, is logged and
                    // swallowed, and the caller gets no event.
                    WinRtLogger.Log(TraceLevel.Error, e.ToString());
                }
            }
        }


        public void SetServiceCenterAddress(string address, object state)
        {
        }


        /// <summary>
        /// Sets the SMS storage location on the device. The SMS storage location needs to be set to Device before any SMSs can be sent or read.
        /// </summary>
        /// <param name="storage">Show enum details</param>
        public void SetSmsStorage(JalnetiaSmsStorage storage, object state)
        {
            WinRtLogger.Log(TraceLevel.Info, "In SetSmsStorage **************************************************");
        }


        /// <summary>
        /// Gets the number of stored SMS on the device from when it was last read.  
        /// SMS need to be read in order to add a listener for a SMS event that this 
        /// method will return a number
        /// also the device needs to be selected first so that future get sms method 
        /// calls can return correct count
        /// </summary>
        /// <returns>if pda not selected -1 will be returned as messageCount else the 
        ///          count will be returned</returns>
        public int MessageCount
        {
            get
            {
                // The value -1 means no device is selected, which keeps it apart from an empty
                // cache (0).
                if (deviceSelection.Selected == null)
                {
                    return -1;
                }

                // Counts cached entries, so a multipart message counts as one, and only after all
                // its parts have arrived.
                return deviceSelection.Selected.SmsIn.Count;
            }
        }


        /// <summary>
        /// Adds each received SMS to the selected device's SmsIn and fires NewMessageAvailable on
        /// that device's handler.
        /// </summary>
        public void OnSmsNewMessageHandler (object                sender, 
                                            WinRtSmsEventArgs     args)
        {
            WinRtLogger.Log(TraceLevel.Info, "WinRtWrapper:OnSmsNewMessageHandler, devId={0}", args == null ? "NULL" : args.DeviceId);
            if (args == null)
            {
                return;
            }

            string selDevId = deviceSelection.Selected.GetDeviceId();
            // A mismatch is only logged; the message is still added to the selected device's
            // cache.
            if (selDevId != args.DeviceId)
            {
                WinRtLogger.Log(TraceLevel.Info, "SMS recd on wrong device;selected dev={0}", selDevId);
            }

#pragma warning disable 612,618
            // While a multipart message is incomplete, the handler returns early and fires no
            // status event. Once IsComplete is true, the combined text is added to the cache once
            // and the entry is removed from multiparts.
            if (args.Msg.PartCount > 1)
            {
                MultipartSms mps = StoreMultipartMessage(args.Msg);
                if (!mps.IsComplete)
                {
                    WinRtLogger.Log(TraceLevel.Info, "Added part to multipart refId={0}", args.Msg.PartReferenceId.ToString());
                    return;
                }
                WinRtSmsText msg = mps.AsWinRtSmsText();
                deviceSelection.Selected.SmsIn.Add(msg);
                this.multiparts.Remove(mps);
                WinRtLogger.Log(TraceLevel.Info, "After removing, {0} multipart SMSs remain", this.multiparts.Count.ToString());
            }
            else
            {
                deviceSelection.Selected.SmsIn.Add(args.Msg);
            }
#pragma warning restore 612, 618

            // For a multipart message this logs the last part received, not the combined text.
            WinRtLogger.Log(TraceLevel.Info, "WinRtWrapper:added new sms to SmsIn:devId={0},msg={1}", deviceSelection.Selected.GetDeviceId(), args.Msg.ToString());

            deviceSelection.Selected.InternalRtSmsHandler.FireOnStatus(JalnetiaSmsStatus.NewMessageAvailable);
        }


        public void OnSmsDevStatusChangeHandler(object sender, string deviceId)
        {
        }


        private MultipartSms StoreMultipartMessage(WinRtSmsText msg)
        {
            // Looks up the pending entry with the same PartReferenceId.
            MultipartSms mps = (from i in this.multiparts where i.PartReferenceId == msg.PartReferenceId select i).FirstOrDefault();
            // A new entry is started when none is found or the one found has reference id 0, so
            // parts with reference id 0 are never combined with each other.
            if (mps == default(MultipartSms) || mps.PartReferenceId == 0)
            {
                MultipartSms mpna = new MultipartSms(msg);
                this.multiparts.Add(mpna);
                WinRtLogger.Log(TraceLevel.Info, "After Add, {0} multipart SMSes:{1}",
                                this.multiparts.Count.ToString(), mpna.ToString());
                return mpna;
            }

            // Otherwise the part joins the existing entry, and that entry is returned so the
            // caller can test IsComplete.
            mps.AddPart(msg.PartReferenceId, msg.Body, msg.PartNumber);
            return mps;
        }


        public void HandleUpdateSelectedDev(object sender, string deviceId)
        {
            // The SMS wrapper is pointed at the new device only when that device has an
            // InternalRtSmsHandler; otherwise the wrapper is left unchanged.
            if (deviceSelection.Selected.InternalRtSmsHandler == null)
            {
                JalnetiaLogger.Log(TraceLevel.Info, "SelectedDev uses MbnSms");
            }
            else
            {
                JalnetiaLogger.Log(TraceLevel.Info, "SelectedDev uses WinRtSms");
                this.winRtSms.UpdateSmsDevice(deviceId);
            }
        }


        public void UpdateSelectedDevIfNull(string deviceId)
        {
            // Goes straight to the wrapper, without the handler check that HandleUpdateSelectedDev
            // makes.
            this.winRtSms.UpdateSmsDeviceIfNull(deviceId);
        }



        private bool FilterMatchesStatus(WinRtSmsMessageFilter smsFilter, WinRtSmsStatus msgStatus, uint index, uint id)
        {
                // Starting at true means a filter value with no case of its own logs a message and
                // matches every message.
                bool result = true;
#pragma warning disable 612,618
            switch (smsFilter)
            {
                case WinRtSmsMessageFilter.ALL:
                    result = true;
                    break;
                case WinRtSmsMessageFilter.SENT:
                    result = (msgStatus == WinRtSmsStatus.SENT);
                    break;
                case WinRtSmsMessageFilter.INDEX:
                    // INDEX needs equal numbers greater than zero; for example index 4 with id 4
                    // matches, while 0 with 0 does not.
                    result = ((index == id) && (index > 0));
                    break;
                case WinRtSmsMessageFilter.NEW:
                    result = (msgStatus == WinRtSmsStatus.NEW);
                    break;
                case WinRtSmsMessageFilter.OLD:
                    result = (msgStatus == WinRtSmsStatus.OLD);
                    break;
                case WinRtSmsMessageFilter.DRAFT:
                    result = (msgStatus == WinRtSmsStatus.DRAFT);
                    break;
                default:
                    // Should never get here.
                    WinRtLogger.Log(TraceLevel.Info, "wrong filter value {0}", smsFilter.ToString());
                    break;
            }
#pragma warning restore 612,618
            return result;
        }


        internal static bool AreWinRtApisAvailable()
        {
            // Returns true only when MbnUtilities.IsWin8PointOneOrHigher does.
            if (!MbnUtilities.IsWin8PointOneOrHigher())
            {
                return false;
            }

            return true;
        }



        // More duplication:
        private WinRtSmsMessageFilter JalnetiaSmsAttribute2WrtSmsMsgFilter(JalnetiaSmsAttribute selected)
        {
            // Each attribute maps to the filter with the same name. The default label is placed
            // with All, so any other value maps to ALL, and INDEX is never produced.
            WinRtSmsMessageFilter msgFilter;
            switch (selected)
            {
                case JalnetiaSmsAttribute.Sent:
                    msgFilter = WinRtSmsMessageFilter.SENT; break;
                case JalnetiaSmsAttribute.New:
                    msgFilter = WinRtSmsMessageFilter.NEW; break;
                case JalnetiaSmsAttribute.Old:
                    msgFilter = WinRtSmsMessageFilter.OLD; break;
                case JalnetiaSmsAttribute.Draft:
                    msgFilter = WinRtSmsMessageFilter.DRAFT; break;
                default:
                case JalnetiaSmsAttribute.All:
                    msgFilter = WinRtSmsMessageFilter.ALL; break;
            }
            return msgFilter;
        }


#pragma warning disable 612,618
        /// <summary>
        /// The reverse mapping, for a single message status; any status other than the four listed
        /// comes back as All.
        /// </summary>
        private JalnetiaSmsAttribute WinRtStatus2JalnetiaSmsAttribute (WinRtSmsStatus status)
        {
            JalnetiaSmsAttribute dsa = JalnetiaSmsAttribute.All;
            switch(status)
            {
                case WinRtSmsStatus.SENT:
                    dsa = JalnetiaSmsAttribute.Sent;
                    break;
                case WinRtSmsStatus.NEW:
                    dsa = JalnetiaSmsAttribute.New;
                    break;
                case WinRtSmsStatus.OLD:
                    dsa = JalnetiaSmsAttribute.Old;
                    break;
                case WinRtSmsStatus.DRAFT:
                    dsa = JalnetiaSmsAttribute.Draft;
                    break;
            }
            return dsa;
        }
#pragma warning restore 612,618
    }



    /// <summary>
    /// Forwards log calls from the runtime wrapper to an IJalnetiaLogger. Because the constructor
    /// rejects null, Log can call the wrapped logger without checking it.
    /// </summary>
    class WinRtHandlerLogger : IWinRtLogger
    {
        private readonly IJalnetiaLogger logger;

        public void Log(TraceLevel level, string message)
        {
            this.logger.Log(level, message);
        }

        internal WinRtHandlerLogger(IJalnetiaLogger logger)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            this.logger = logger;
        }
    }
}
