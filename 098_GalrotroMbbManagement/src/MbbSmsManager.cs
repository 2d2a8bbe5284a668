using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using MbnApi;

namespace Galrotro.MbbManagement
{
    /// <summary>
    /// Reads, sends and deletes the SMS of the devices. Read messages are kept per device until the
    /// device is removed; OnSmsReadCompleteDone and OnSmsSendCompleteDone tell when a read has
    /// delivered all its messages and when a send has its result.
    /// </summary>
    public class MbbSmsManager
    {
        public delegate void DeviceEventHandler(object sender, IMbbDevice device);

        private readonly MbbManager m_mbbManager;
        private readonly Dictionary<string, List<MbbSmsIn>> m_smsIn = new Dictionary<string, List<MbbSmsIn>>();
        private readonly List<MbbSmsOut> m_smsOutQueue = new List<MbbSmsOut>();
        private readonly Dictionary<ulong, int> m_smsSendResult = new Dictionary<ulong, int>();

        internal MbbSmsManager(MbbManager manager)
        {
            this.m_mbbManager = manager;
        }

        /// <summary> A read of the device has delivered all its messages. </summary>
        public event DeviceEventHandler OnSmsReadCompleteDone;

        /// <summary> A send has its result, see GetSmsSendResult. </summary>
        public event DeviceEventHandler OnSmsSendCompleteDone;

        /// <summary> The read messages of the device that pass the filter (INDEX: the one at index). </summary>
        public ReadOnlyCollection<IMbbSmsIn> GetSmsMsgs(IMbbDevice device, MbbSmsMessageFilter smsFilter, uint index)
        {
            List<IMbbSmsIn> result = new List<IMbbSmsIn>();
            foreach (MbbSmsIn sms in this.GetSmsList(device.DeviceId))
            {
                if (Matches(sms, smsFilter, index))
                {
                    result.Add(sms);
                }
            }

            return new ReadOnlyCollection<IMbbSmsIn>(result);
        }

        /// <summary> Deletes the messages that pass the filter; returns the request id, 0 when not started. </summary>
        public ulong DeleteSmsMsgs(IMbbDevice device, MbbSmsMessageFilter smsFilter, uint index)
        {
            ulong requestId = this.Delete(device.DeviceId, (MBN_SMS_FLAG)smsFilter, index);
            this.GetSmsList(device.DeviceId).RemoveAll(sms => Matches(sms, smsFilter, index));
            return requestId;
        }

        public ulong DeleteSingleSms(IMbbDevice device, IMbbSmsIn sms)
        {
            MbbSmsIn smsIn = (MbbSmsIn)sms;
            ulong requestId = this.Delete(device.DeviceId, MBN_SMS_FLAG.MBN_SMS_FLAG_INDEX, smsIn.DeviceIndex);
            this.GetSmsList(device.DeviceId).Remove(smsIn);
            return requestId;
        }

        /// <summary> Status (0 = sent) of each completed send, by request id. </summary>
        public Dictionary<ulong, int> GetSmsSendResult()
        {
            return this.m_smsSendResult;
        }

        /// <summary> Sends the PDU of the message; returns the request id, 0 when it was not sent. </summary>
        internal ulong SendSmsMsg(IMbbDevice device, MbbSmsOut smsOut)
        {
            IMbnInterface mbnInterface = this.m_mbbManager.GetMbnInterface(device.DeviceId);
            if (mbnInterface == null || smsOut.SendStatus != MbbSmsSendStatus.ReadyToSend)
            {
                return 0;
            }

            try
            {
                uint requestId;
                this.m_smsOutQueue.Add(smsOut);
                ((IMbnSms)mbnInterface).SmsSendPdu(smsOut.PduData, (byte)smsOut.Length, out requestId);
                smsOut.RequestId = (int)requestId;
                smsOut.SendStatus = MbbSmsSendStatus.InProgress;
                MbbLogger.LogMessage(TraceLevel.Verbose, "Call SmsSendPdu - DeviceID: " + device.DeviceId + " - ReqID: " + requestId);
                return requestId;
            }
            catch (Exception ex)
            {
                this.m_smsOutQueue.Remove(smsOut);
                smsOut.SendStatus = MbbSmsSendStatus.Error;
                MbbLogger.LogException(ex, "SendSmsMsg");
            }

            return 0;
        }

        /// <summary> Reads all stored messages as PDU; they come with OnSmsReadComplete. </summary>
        internal ulong ReadSms(string deviceId)
        {
            IMbnInterface mbnInterface = this.m_mbbManager.GetMbnInterface(deviceId);
            if (mbnInterface == null)
            {
                return 0;
            }

            MBN_SMS_FILTER filter;
            filter.flag = MBN_SMS_FLAG.MBN_SMS_FLAG_ALL;
            filter.messageIndex = 0;
            try
            {
                uint requestId;
                ((IMbnSms)mbnInterface).SmsRead(ref filter, MBN_SMS_FORMAT.MBN_SMS_FORMAT_PDU, out requestId);
                MbbLogger.LogMessage(TraceLevel.Verbose, "Call SmsRead - DeviceID: " + deviceId + " - ReqID: " + requestId);
                return requestId;
            }
            catch (Exception ex)
            {
                MbbLogger.LogException(ex, "ReadSms");
            }

            return 0;
        }

        internal void OnDeviceRemoval(string deviceId)
        {
            this.m_smsIn.Remove(deviceId);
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

        /// <summary> A class 0 message or a change of the store: the store is read again. </summary>
        internal void OnSmsNewClass0Message(MbnSmsEventArgs args, MbbDevice device)
        {
            this.ReadSms(device.DeviceId);
        }

        internal void OnSmsStatusChange(MbnSmsEventArgs args, MbbDevice device)
        {
            this.ReadSms(device.DeviceId);
        }

        /// <summary>
        /// Keeps the messages read (one copy per store index and PDU); the last part of a read
        /// raises OnSmsReadCompleteDone.
        /// </summary>
        internal void OnSmsReadComplete(MbnSmsEventArgs args, MbbDevice device)
        {
            if (args.EventExArgs != null && args.EventExArgs.Status != (int)MbnError.E_MBN_OK)
            {
                MbbLogger.LogMessage(TraceLevel.Warning, "OnSmsReadComplete: " + (MbnError)(uint)args.EventExArgs.Status);
                return;
            }

            List<MbbSmsIn> list = this.GetSmsList(device.DeviceId);
            Array readMsgs = args.SmsEventExArgs == null ? null : args.SmsEventExArgs.ReadMsgs;
            if (readMsgs != null)
            {
                foreach (IMbnSmsReadMsgPdu mbnMsg in readMsgs)
                {
                    MbbSmsReadMsgPdu readMsg = new MbbSmsReadMsgPdu();
                    readMsg.Index = mbnMsg.index;
                    readMsg.Status = (MbbSmsStatus)mbnMsg.status;
                    readMsg.PduData = mbnMsg.PduData;
                    readMsg.Message = mbnMsg.Message;
                    if (!list.Exists(sms => sms.DeviceIndex == readMsg.Index && sms.PduData == readMsg.PduData))
                    {
                        list.Add(new MbbSmsIn(readMsg));
                    }
                }
            }

            if (args.SmsEventExArgs == null || !args.SmsEventExArgs.MoreMsgs)
            {
                if (this.OnSmsReadCompleteDone != null)
                {
                    this.OnSmsReadCompleteDone(this, device);
                }
            }
        }

        /// <summary> Records the status of the send with that request id and raises OnSmsSendCompleteDone. </summary>
        internal void OnSmsSendComplete(MbnSmsEventArgs args, MbbDevice device)
        {
            uint requestId = args.EventExArgs.RequestId;
            MbbSmsOut smsOut = this.m_smsOutQueue.Find(sms => sms.RequestId == (int)requestId);
            if (smsOut != null)
            {
                smsOut.SendStatus = args.EventExArgs.Status == (int)MbnError.E_MBN_OK ? MbbSmsSendStatus.OK : MbbSmsSendStatus.Error;
                this.m_smsOutQueue.Remove(smsOut);
            }

            this.m_smsSendResult[requestId] = args.EventExArgs.Status;
            if (this.OnSmsSendCompleteDone != null)
            {
                this.OnSmsSendCompleteDone(this, device);
            }
        }

        private ulong Delete(string deviceId, MBN_SMS_FLAG flag, uint index)
        {
            IMbnInterface mbnInterface = this.m_mbbManager.GetMbnInterface(deviceId);
            if (mbnInterface == null)
            {
                return 0;
            }

            MBN_SMS_FILTER filter;
            filter.flag = flag;
            filter.messageIndex = index;
            try
            {
                uint requestId;
                ((IMbnSms)mbnInterface).SmsDelete(ref filter, out requestId);
                MbbLogger.LogMessage(TraceLevel.Verbose, "Call SmsDelete(" + flag + ", " + index + ") - DeviceID: " + deviceId + " - ReqID: " + requestId);
                return requestId;
            }
            catch (Exception ex)
            {
                MbbLogger.LogException(ex, "SmsDelete");
            }

            return 0;
        }

        private List<MbbSmsIn> GetSmsList(string deviceId)
        {
            List<MbbSmsIn> list;
            if (!this.m_smsIn.TryGetValue(deviceId, out list))
            {
                list = new List<MbbSmsIn>();
                this.m_smsIn[deviceId] = list;
            }

            return list;
        }

        /// <summary> The filter values are those of MBN_SMS_FLAG; the message states those of MBN_MSG_STATUS. </summary>
        private static bool Matches(MbbSmsIn sms, MbbSmsMessageFilter filter, uint index)
        {
            switch (filter)
            {
                case MbbSmsMessageFilter.ALL: return true;
                case MbbSmsMessageFilter.INDEX: return sms.DeviceIndex == index;
                case MbbSmsMessageFilter.NEW: return sms.Status == MbbSmsStatus.NEW;
                case MbbSmsMessageFilter.OLD: return sms.Status == MbbSmsStatus.OLD;
                case MbbSmsMessageFilter.SENT: return sms.Status == MbbSmsStatus.SENT;
                case MbbSmsMessageFilter.DRAFT: return sms.Status == MbbSmsStatus.DRAFT;
                default: return false;
            }
        }
    }
}
