/*
 * Keeps a cache of received SMS messages for one bound device and a queue of outgoing messages,
 * and drives the MBN SMS interface to read, send, delete and query status. Reads are asynchronous:
 * ReadSms only issues the request, and OnSmsReadComplete later fills smsInList, which GetSmsMsgs
 * and GetSingleSms then serve. A send puts the message on m_SmsOutQueue and issues SmsSendPdu.
 * OnSmsSendComplete matches the completion by request ID, sets the final status, dequeues the
 * message and records the status. currentDevId ties the cache to one device; it is taken from the
 * manager at construction, bound on first use and cleared by OnDeviceRemoval.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace MbnHelper
{
    /// <summary>
    /// This class implements the Message Passing and SMS API.
    /// SMS Operations include sending, reading and deleting SMS messages.
    /// 
    /// Note: SMS events arrive via MbnSmsEventArgs objects.
    /// </summary>
    internal class MbbSmsManager
    {
        private MbbManager m_mbbManager;
        /// <summary>
        /// Final status of each finished send, keyed by request ID. Only the first status for a key
        /// is kept, and entries are never removed here.
        /// </summary>
        Dictionary<ulong, int> m_mbbSmsSendStatus = new Dictionary<ulong, int>();
        /// <summary>
        /// Outgoing messages waiting for a send completion. An entry leaves when its send throws or
        /// when a completion with its request ID arrives.
        /// </summary>
        List<MbbSmsOut> m_SmsOutQueue = new List<MbbSmsOut>();
        /// <summary>
        /// Device that the cached messages belong to. Empty means unbound; the next GetSmsMsgs call
        /// or read completion then binds it.
        /// </summary>
        string currentDevId;

        /// <summary>
        /// Received messages, added only by OnSmsReadComplete, which skips entries whose PduData is
        /// already present.
        /// </summary>
        private List<MbbSmsIn> smsInList = new List<MbbSmsIn>();
        /// <summary>
        /// Copied once from the manager; later changes to IgnoreSms there do not reach this
        /// instance.
        /// </summary>
        private bool ignoreSms;

        /// <summary>
        /// Creates the SMS manager for the given manager and takes over its current device Id.
        /// </summary>
        public MbbSmsManager(MbbManager referenceMbbManager)
        {
            m_mbbManager = referenceMbbManager;
            ignoreSms = m_mbbManager.IgnoreSms;

            if (m_mbbManager.CurrentDevice != null)
            {
                currentDevId = m_mbbManager.CurrentDevice.DeviceId;
            }
            else
            {
                currentDevId = string.Empty;
            }
        }

        /// <summary>
        /// Get stored SMS messages of the device by SmsMsgFilter.
        /// </summary>
        /// <param name="device">MbbDevice</param>
        /// <param name="smsFilter">MbbSmsMessageFilter</param>
        /// <param name="index">index</param>
        /// <returns></returns>
        public System.Collections.ObjectModel.ReadOnlyCollection<MbbSmsIn> GetSmsMsgs(MbbDevice device, MbbSmsMessageFilter smsFilter, uint index)
        {
            // When ignoring SMS, the result is an empty collection and no device check is made.
            if (ignoreSms)
            {
                return new ReadOnlyCollection<MbbSmsIn>(new List<MbbSmsIn>());
            }

            MbnHelperLogger.Log(TraceLevel.Info, "GetSmsMsgs:smsFilter={0}", smsFilter);

            if (device == null)
            {
                MbnHelperLogger.Log(TraceLevel.Info, "GetSmsMsgs:Device was null");
                return new ReadOnlyCollection<MbbSmsIn>(new List<MbbSmsIn>());
            }
            // The first caller binds an unbound cache to its device. A different device after that
            // gets an empty result, so it never receives another device's messages.
            if (currentDevId == string.Empty)
            {
                currentDevId = device.DeviceId; 
            }
            else if (currentDevId != device.DeviceId)
            {
                MbnHelperLogger.Log(TraceLevel.Error, "GetSmsMsgs: currentDevId is wrong");
                return new ReadOnlyCollection<MbbSmsIn>(new List<MbbSmsIn>());
            }

            // Reading marks messages Delivered, so any ALL call sets the flag on every cached
            // message.
            if (smsFilter == MbbSmsMessageFilter.ALL)
            {
                foreach (MbbSmsIn sms in smsInList)
                {
                    sms.Delivered = true;
               }
                // This wraps smsInList itself, not a copy, so messages added or removed later show
                // up in the returned collection.
                ReadOnlyCollection<MbbSmsIn> all = new ReadOnlyCollection<MbbSmsIn>(smsInList);
                MbnHelperLogger.Log(TraceLevel.Info, "GetSmsMsgs:Return all {0} SMSs", all.Count);
                return all;
            }

            if (smsFilter == MbbSmsMessageFilter.NEW)
            {
                // Unlike ALL, NEW copies the matching references into a new collection, so this
                // result is a snapshot of the list at the time of the call.
                Collection<MbbSmsIn> newSms = new Collection<MbbSmsIn>();
                foreach (MbbSmsIn sms in smsInList)
                {
                    if (sms.Status == MbbSmsStatus.NEW)
                    {
                        sms.Delivered = true;

                        MbnHelperLogger.Log(TraceLevel.Info, "GetSmsMsgs:Filter=NEW, Add{0}", sms.PduData);
                        newSms.Add(sms);
                    }
                }

                return new ReadOnlyCollection<MbbSmsIn>(newSms);
            }

            // Any other filter, such as OLD, returns an empty collection.
            MbnHelperLogger.Log(TraceLevel.Info, "GetSmsMsgs:filter was not ALL or NEW");
            return new ReadOnlyCollection<MbbSmsIn>(new Collection<MbbSmsIn>());
        }

        /// <summary>
        /// index is a position in smsInList, not the device storage index held in DeviceIndex. A
        /// null device or one that is not bound gives null. A position outside the list throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public MbbSmsIn GetSingleSms(MbbDevice device, uint index)
        {
            if (device == null)
            {
                return null;
            }

            if (device.DeviceId != this.currentDevId)
            {
                return null;
            }
         
            return this.smsInList[(int)index];
        }

        /// <summary>
        /// Delete SMS messages from the device by SmsMsgFilter.
        /// </summary>
        /// <param name="device">MbbDevice</param>
        /// <param name="smsFilter">MbbSmsMessageFilter</param>
        /// <param name="index">index</param>
        /// <returns></returns>
        public ulong DeleteSmsMsgs(MbbDevice device, MbbSmsMessageFilter smsFilter, uint index)
        {
            if (device == null)
            {
                return 0;
            }

            MbnApi.IMbnInterface mbnInterface = m_mbbManager.GetMbnInterface(device.DeviceId);

            uint reqId = 0;
            MbnApi.MBN_SMS_FILTER mbnSmsFilter;
            // The helper's filter value is cast straight to MBN_SMS_FLAG, so the two enums must
            // share numeric values. index is passed through as messageIndex.
            mbnSmsFilter.flag = (MbnApi.MBN_SMS_FLAG)smsFilter;
            mbnSmsFilter.messageIndex = index;

            // The device delete runs only when an interface exists, and its failure is only
            // logged. The cache below is pruned either way, whether the call ran, failed or was
            // skipped.
            if (mbnInterface != null)
            {
                try
                {
                    ((MbnApi.IMbnSms)mbnInterface).SmsDelete(ref mbnSmsFilter, out reqId);
                    MbnHelperLogger.Log(TraceLevel.Info, 
                        "Call SmsDelete(M) - DeviceID: " 
                        + device.DeviceId 
                        + " - ReqID: " 
                        + reqId.ToString());
                }
                catch(Exception e)
                {
                    MbnHelperLogger.Log(TraceLevel.Error, e.ToString());
                    e.GetBaseException();
                }
            }

            // ALL clears the cache. NEW and OLD remove the entries with that Status. Any other
            // filter leaves the cache as it is.
            if (smsFilter == MbbSmsMessageFilter.ALL)
            {
                this.smsInList.Clear();
            }
            else
            {
                // The loop walks backwards so that a removal does not shift entries not yet
                // visited. For example, with three NEW messages, removing the one at position 2
                // leaves positions 0 and 1 where they were.
                for (int i = smsInList.Count -1; i >= 0; i--)
                {
                    MbbSmsIn sms = smsInList[i];

                    if (smsFilter == MbbSmsMessageFilter.NEW && sms.Status == MbbSmsStatus.NEW)
                    {
                        this.smsInList.Remove(sms);
                    }
                    else if (smsFilter == MbbSmsMessageFilter.OLD && sms.Status == MbbSmsStatus.OLD)
                    {
                        this.smsInList.Remove(sms);
                    }

                }
            }        
  
            // This is 0 when there was no interface or when the delete threw.
            return reqId;

        }

        /// <summary>
        /// Deletes by the message's DeviceIndex on the device, then drops that object from the
        /// cache. A null argument, or a device other than the bound one, throws
        /// ArgumentNullException.
        /// </summary>
        public ulong DeleteSingleSms(MbbDevice device, MbbSmsIn smsDelete)
        {
            if (device == null || smsDelete == null)
            {
                throw new ArgumentNullException();
            }

            if (device.DeviceId != this.currentDevId)
            {
                throw new ArgumentNullException();
            }

            MbnApi.IMbnInterface mbnInterface = m_mbbManager.GetMbnInterface(device.DeviceId);

            uint reqId = 0;
            MbnApi.MBN_SMS_FILTER mbnSmsFilter;
            mbnSmsFilter.flag = MbnApi.MBN_SMS_FLAG.MBN_SMS_FLAG_INDEX;
            mbnSmsFilter.messageIndex = smsDelete.DeviceIndex;

            if (mbnInterface != null)
            {
                try
                {
                    ((MbnApi.IMbnSms)mbnInterface).SmsDelete(ref mbnSmsFilter, out reqId);
                    MbnHelperLogger.Log(TraceLevel.Info, 
                        "Call SmsDelete(S) - DeviceID: " 
                        + device.DeviceId 
                        + " - ReqID: " 
                        + reqId.ToString());
                }
                catch(Exception e)
                {
                    MbnHelperLogger.Log(TraceLevel.Error, e.ToString());
                    e.GetBaseException();
                }
            }

            // Removed from the cache even when the device delete was skipped or failed.
            this.smsInList.Remove(smsDelete);

            return reqId;
        }

        /// <summary>
        /// Unlike the overload above, this does not check the bound device. It touches the cache
        /// only when an interface exists, removing the first cached message whose DeviceIndex
        /// equals index.
        /// </summary>
        public ulong DeleteSingleSms(string deviceId, int index)
        {
            uint reqId = 0;
            MbnApi.IMbnInterface mbnInterface = m_mbbManager.GetMbnInterface(deviceId);

            if (mbnInterface != null)
            {
                MbnApi.MBN_SMS_FILTER mbnSmsFilter;
                mbnSmsFilter.flag = MbnApi.MBN_SMS_FLAG.MBN_SMS_FLAG_INDEX;
                mbnSmsFilter.messageIndex = (uint)index;

                try
                {
                    ((MbnApi.IMbnSms)mbnInterface).SmsDelete(ref mbnSmsFilter, out reqId);
                    MbnHelperLogger.Log(TraceLevel.Info, 
                        "Call SmsDelete - DeviceID: " 
                        + deviceId 
                        + " - ReqID: " 
                        + reqId.ToString());
                }
                catch (Exception e)
                {
                    MbnHelperLogger.Log(TraceLevel.Error, e.ToString());
                    e.GetBaseException();
                }

                foreach (MbbSmsIn sms in this.smsInList)
                {
                    if (sms.DeviceIndex == mbnSmsFilter.messageIndex)
                    {
                        this.smsInList.Remove(sms);
                        // The break ends the foreach right after Remove, before the changed list
                        // is enumerated again. Without it the enumerator would throw
                        // InvalidOperationException.
                        break;
                    }
                }
            }

            return reqId;
        }

        /// <summary>
        /// Send a SMS message.
        /// </summary>
        /// <param name="device">MbbDevice</param>
        /// <param name="smsCaps">MbbSmsCaps</param>
        /// <param name="smsOut">MbbSmsOut</param>
        /// <returns></returns>
        internal ulong SendSmsMsg(MbbDevice device, MbbSmsCaps smsCaps, MbbSmsOut smsOut)
        {
            if (ignoreSms)
            {
                return 0;
            }

            // Only the manager's current device may send, and it must report a valid SIM before
            // anything is queued.
            if (m_mbbManager.CurrentDevice.DeviceId == device.DeviceId)
            {
                if (!m_mbbManager.CurrentDevice.ValidSimPresent())
                {
                    MbnHelperLogger.Log(TraceLevel.Info, "Cant send SMS, no valid SIM");
                    return 0;
                }

                // RequestId is reset to 0 so that a stale ID from an earlier send cannot match a
                // completion in OnSmsSendComplete before SendPdu stores the new one.
                smsOut.RequestId = 0;
                // The message is queued before the send starts, so it is already in place when the
                // completion event looks for it.
                m_SmsOutQueue.Add(smsOut);
                
                MbnHelperLogger.Log(TraceLevel.Info, "Start to send SMS");
                StartToSend(smsOut, device.DeviceId);
                
                // Stays 0 when the send threw, which takes the entry off the queue, or when the
                // message was not ReadyToSend, which leaves it queued.
                return (ulong)smsOut.RequestId;
            }
            
            MbnHelperLogger.Log(TraceLevel.Warning, "CurrentDevice is not sending-device: SMS not sent");
            return 0;

        }

        /// <summary>
        /// Asks for every stored message in PDU format; the messages arrive through
        /// OnSmsReadComplete, not here. Returns the request ID, or 0 when ignoring SMS, when there
        /// is no interface or when the call throws.
        /// </summary>
        public uint ReadSms(string deviceId)
        {
            if (ignoreSms)
            {
                MbnHelperLogger.Log(TraceLevel.Info, "Ignoring Mbn ReadSms");
                return 0;
            }

            MbnHelperLogger.Log(TraceLevel.Info, "ReadSms call..........");
            MbnApi.IMbnInterface mbnInterface = m_mbbManager.GetMbnInterface(deviceId);
            if (mbnInterface != null)
            {
                MbnApi.MBN_SMS_FILTER mbnSmsFilter;
                mbnSmsFilter.flag = MbnApi.MBN_SMS_FLAG.MBN_SMS_FLAG_ALL;
                mbnSmsFilter.messageIndex = 0;
                try
                {
                    // A COM object that does not support IMbnSms throws InvalidCastException here,
                    // and the catch below turns that into a 0 return.
                    MbnApi.IMbnSms mbnSms = (MbnApi.IMbnSms)mbnInterface;
                    uint reqId;
                    mbnSms.SmsRead(ref mbnSmsFilter, MbnApi.MBN_SMS_FORMAT.MBN_SMS_FORMAT_PDU, out reqId);
                    MbnHelperLogger.Log(TraceLevel.Info, 
                        "Call SmsRead - DeviceID: " 
                        + deviceId 
                        + " - ReqID: " 
                        + reqId.ToString());
                    return reqId;
                }
                catch (Exception e)
                {
                    MbnHelperLogger.Log(TraceLevel.Error, e.ToString());
                    e.GetBaseException();
                }
            }
            return 0;
        }

        
        /// <summary>
        /// Returns E_MBN_OK with the storage flag and message index, the HRESULT after a COM
        /// failure, or E_FAIL when the device is not Initialized, has no interface or hits a
        /// non-COM exception. When ignoring SMS it returns E_MBN_OK with a default status.
        /// </summary>
        public MbnError GetSmsStatus(MbbDevice device, out MbbSmsStorageStatusInfo storageStatus)
        {

            if (ignoreSms)
            {
                MbnHelperLogger.Log(TraceLevel.Info, "Ignoring Mbn GetSmsStatus");
                storageStatus = new MbbSmsStorageStatusInfo();
                return MbnError.E_MBN_OK;
            }
            
            // Every field of the out struct must be assigned on every path. Setting the defaults
            // here covers each failure return below.
            storageStatus.status = MbbSmsStorageStatus.NONE;
            storageStatus.messageIndex = 0;

            if (device.State == MbnApiReadyState.Initialized)
            {
                MbnApi.IMbnInterface mbnInterface = m_mbbManager.GetMbnInterface(device.DeviceId);
                if (mbnInterface != null)
                {
                    MbnApi.IMbnSms mbnSms = (MbnApi.IMbnSms)mbnInterface;
                    if (mbnSms != null)
                    {
                        try
                        {
                            MbnApi.MBN_SMS_STATUS_INFO info;
                            mbnSms.GetSmsStatus(out info);
                            MbnHelperLogger.Log(TraceLevel.Info, 
                                "INC:SmsStatus={0}", 
                                ((MbbSmsStorageStatus)info.flag).ToString());
                            storageStatus.messageIndex = info.messageIndex;
                            storageStatus.status = (MbbSmsStorageStatus)info.flag;
                            return MbnError.E_MBN_OK;
                        }
                        catch (Exception e)
                        {
                            MbnHelperLogger.Log(TraceLevel.Error, e.ToString());
                            e.GetBaseException();
                            if (e is COMException)
                            {
                                // The int HRESULT from the COM exception is cast straight to
                                // MbnError.
                                return (MbnError)((COMException)e).ErrorCode;
                            }
                        }
                    }
                }
            }

            return MbnError.E_FAIL;
        }

        internal void OnSetSmsConfigurationComplete(MbnSmsEventArgs args, MbbDevice device)
        {
        }

        internal void OnSmsConfigurationChange(MbnSmsEventArgs args, MbbDevice device)
        {
        }

        internal void OnSmsDeleteComplete(MbnSmsEventArgs args, MbbDevice device)
        {
        }

        /// <summary>
        /// Responds to a class 0 arrival by asking, through the event's own IMbnSms, for all NEW
        /// messages in PDU format. The messages come back as a read completion, and the request ID
        /// is not kept.
        /// </summary>
        internal void OnSmsNewClass0Message(MbnSmsEventArgs args, MbbDevice device)
        {
            try
            {
                MbnApi.MBN_SMS_FILTER filter;
                filter.flag = MbnApi.MBN_SMS_FLAG.MBN_SMS_FLAG_NEW;
                filter.messageIndex = 0;
                try
                {
                    uint reqId;
                    args.Sms.SmsRead(ref filter, MbnApi.MBN_SMS_FORMAT.MBN_SMS_FORMAT_PDU, out reqId);
                }
                catch (Exception e)
                {
                    MbnHelperLogger.Log(TraceLevel.Error, e.ToString());
                    e.GetBaseException();
                }
            }
            catch (Exception e)
            {
                MbnHelperLogger.Log(TraceLevel.Error, e.ToString());
            }
        }

        /// <summary>
        /// Sends only a message whose SendStatus is ReadyToSend; with any other status or no
        /// interface, the message stays queued unchanged. A send that throws is logged and taken
        /// off the queue, so no completion will ever find it.
        /// </summary>
        private void StartToSend(MbbSmsOut mbbSmsOut, string deviceId)
        {
            MbnApi.IMbnInterface mbnInterface = m_mbbManager.GetMbnInterface(deviceId);
            if (mbnInterface != null)
            {
                MbnApi.IMbnSms mbnSms = (MbnApi.IMbnSms)mbnInterface;
                if (mbnSms != null)
                {
                    try
                    {

                        if (mbbSmsOut.SendStatus == MbbSmsSendStatus.ReadyToSend)
                        {
                            SendPdu(mbbSmsOut, mbnSms);
                            // Reached only when SendPdu succeeded; a failed send stays ReadyToSend.
                            mbbSmsOut.SendStatus = MbbSmsSendStatus.InProgress;
                            return;
                        }

                    }
                    catch (Exception e)
                    {

                        MbnHelperLogger.Log(TraceLevel.Error, e.ToString());
                        e.GetBaseException();
                        m_SmsOutQueue.Remove(mbbSmsOut);
                    }
                }
            }
        }

        /// <summary>
        /// Issues SmsSendPdu and stores the returned request ID on the message, where
        /// OnSmsSendComplete later looks for it. Failures are logged and rethrown so StartToSend
        /// can dequeue the message.
        /// </summary>
        private void SendPdu(MbbSmsOut mbbSmsOut, MbnApi.IMbnSms mbnSms)
        {
            uint reqId=0;
 
            try
            {
                // Length is narrowed to byte; in the default unchecked context a value above 255
                // wraps, for example 300 becomes 44.
                mbnSms.SmsSendPdu(mbbSmsOut.PduData, (byte)mbbSmsOut.Length, out reqId);
                MbnHelperLogger.Log(TraceLevel.Info, 
                    "Call SmsSendPdu - DeviceID: " 
                    + ((MbnApi.IMbnInterface)mbnSms).InterfaceID 
                    + " - RequestID: " 
                    + reqId.ToString());

                mbbSmsOut.RequestId = (int)reqId;
                MbnHelperLogger.Log(TraceLevel.Info, 
                    "*MBBS - Sent PDU: ReqID = " 
                    + reqId.ToString() 
                    + Environment.NewLine 
                    + "PDU: " 
                    + mbbSmsOut.PduData);

                mbbSmsOut.SendStatus = MbbSmsSendStatus.InProgress;

            }

            catch (Exception e)
            {
                e.GetBaseException();
                MbnHelperLogger.Log(TraceLevel.Error, e.ToString());
                MbnHelperLogger.Log(TraceLevel.Error, 
                    "*MBBS - ERROR Sent PDU: ReqID = " 
                    + reqId.ToString() 
                    + Environment.NewLine 
                    + "PDU: " 
                    + mbbSmsOut.PduData 
                    + Environment.NewLine 
                    + e.Message);
                throw;
            }
        }

        /// <summary>
        /// Merges a finished read into smsInList. Each PDU becomes an MbbSmsIn with Delivered
        /// false, carrying over status, PDU data and the device storage index. A non-OK status is
        /// logged and adds nothing, and every exception is caught and logged.
        /// </summary>
        internal void OnSmsReadComplete(MbnSmsEventArgs args, MbbDevice device)
        {

            try
            {
                if (device == null)
                {
                    MbnHelperLogger.Log(TraceLevel.Info, "MbbDevice is null!");
                    return;
                }

                // The device that completes the read rebinds the cache and clears messages from a
                // previous device.
                if (device.DeviceId != currentDevId)
                {
                    MbnHelperLogger.Log(TraceLevel.Info, "Set currentDevId={0}", device.DeviceId);
                    currentDevId = device.DeviceId;
                    smsInList.Clear();
                }

                if (args.EventExArgs.Status != (int)MbnError.E_MBN_OK)
                {
                    MbnHelperLogger.Log(TraceLevel.Info, 
                        "args.EventExArgs.Status={0}", 
                        args.EventExArgs.Status.ToString());
                }

                    if (args.EventExArgs.Status == (int)MbnError.E_MBN_OK)
                    {
                        if (args.SmsEventExArgs.ReadMsgs != null)
                        {
                            for (int i = 0; i < args.SmsEventExArgs.ReadMsgs.Length; i++)
                            {
                                MbnHelperLogger.Log(TraceLevel.Info, "i={0}", i.ToString());

                                // Each entry must be an MbbSmsReadMsgPdu. Anything else throws
                                // InvalidCastException, which the outer catch logs, and messages
                                // added from earlier entries stay in the cache.
                                MbbSmsReadMsgPdu smsMsg = (MbbSmsReadMsgPdu)args.SmsEventExArgs.ReadMsgs.GetValue(i);
                                MbnHelperLogger.Log(TraceLevel.Info, "smsMsg={0}", smsMsg.ToString());

                                MbbSmsIn smsIn = new MbbSmsIn();
                                smsIn.Status = smsMsg.Status;
                                smsIn.Delivered = false;
                                smsIn.PduData = smsMsg.PduData;
                                smsIn.DeviceIndex = smsMsg.Index;

                                bool msgAlreadyExists = false;
                                MbnHelperLogger.Log(TraceLevel.Info, "{0} messages in smsInList", smsInList.Count);
                                foreach (MbbSmsIn knownSms in smsInList)
                                {
                                    // Duplicates are found by PduData, not by DeviceIndex, so
                                    // re-reading the same storage keeps the original objects with
                                    // their Status and Delivered flags. For example, reading 3
                                    // messages twice leaves 3 entries.
                                    if (knownSms.PduData == smsIn.PduData)
                                    {
                                        MbnHelperLogger.Log(TraceLevel.Info, "SMS was already on stored list:{0}", smsIn.PduData);
                                        msgAlreadyExists = true;
                                        break;
                                    }
                                }

                                if (!msgAlreadyExists)
                                {
                                    MbnHelperLogger.Log(TraceLevel.Info, "Add SMS to stored list:{0}", smsIn.PduData);
                                    smsInList.Add(smsIn);
                                }

                            }
                        }
                    }

            }
            catch (Exception e)
            {
                MbnHelperLogger.Log(TraceLevel.Error, e.ToString());
            }

        }

       
        internal void OnSmsSendComplete(MbnSmsEventArgs args, MbbDevice device)
        {
            MbbSmsOut smsEntry = null;
            int index = 0;
            try
            {


                // The loop does not break, so if two queued entries share the ID, both get the
                // status but only the last one matched is dequeued.
                foreach (MbbSmsOut sms in m_SmsOutQueue)
                {
                    if (sms.RequestId == args.EventExArgs.RequestId)
                    {
                        smsEntry = sms;

                        if (args.EventExArgs.Status == (int)MbnError.E_MBN_OK)
                        {
                            smsEntry.SendStatus = MbbSmsSendStatus.OK;
                            MbnHelperLogger.Log(TraceLevel.Info, 
                                "*MBBS - SmsSendComplete: ReqID: " 
                                + args.EventExArgs.RequestId.ToString());
                        }
                        else
                        {
                            smsEntry.SendStatus = MbbSmsSendStatus.Error;
                            MbnHelperLogger.Log(
                                TraceLevel.Error, 
                                "*MBBS - ERROR SmsSendComplete: ReqID: " 
                                + args.EventExArgs.RequestId.ToString() 
                                + Environment.NewLine 
                                + "Status: " 
                                + args.EventExArgs.Status.ToString());
                        }
                    }
                }

                // Removal waits until after the foreach, because removing inside it would make the
                // enumerator throw on its next step.
                if (smsEntry != null)
                {
                    m_SmsOutQueue.Remove(smsEntry);
                    index = smsEntry.RequestId;
                }

                // When nothing matched, index stays 0 and the status is recorded under key 0.
                // ContainsKey keeps only the first status stored for each key.
                if (args != null && args.EventExArgs!=null)
                {
                
                    if ( !m_mbbSmsSendStatus.ContainsKey((ulong)index) )
                    {
                        m_mbbSmsSendStatus.Add((ulong)index, args.EventExArgs.Status);
                    }
                }

            }
            catch (Exception e)
            {
                MbnHelperLogger.Log(TraceLevel.Error, e.ToString());
            }

        }


        /// <summary>
        /// Unbinds the cache for any removed device. smsInList is kept until the next read
        /// completion, whose device then differs from the empty ID and clears it.
        /// </summary>
        internal void OnDeviceRemoval(string deviceId)
        {
            this.currentDevId = string.Empty;
        }


    }
}
