/*
 * Serves SMS requests for one mobile broadband device by forwarding them to a WinRtApisWrapper and
 * by reading limits and addresses from the device's SmsConfiguration. Operation results are
 * reported through the handler's events, which the Fire methods raise on background threads via
 * DelegateHandler. The wrapper can be detached and reattached at run time. While it is null,
 * requests that need it do nothing and raise no event, and the count and status properties report
 * defaults. SetServiceCenterAddress keeps the address in this object, and SetSmsStorage only
 * reports a result without changing anything.
 */
using Galrotro.Jalnetia.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Galrotro.Jalnetia.Mbnsdk
{
    class JalnetiaSmsHandlerWinRt : IJalnetiaSmsHandler, IDisposable
    {
        #region Private Members
        private readonly MbnHelper.MbbDevice m_mbbDevice;
        /// <summary>
        /// Holds the address set through SetServiceCenterAddress. It stays empty until then, which
        /// makes ServiceCenterAddress fall back to the device's configured address.
        /// </summary>
        string m_ServiceCenterAddress = string.Empty;
        /// <summary>
        /// Null while detached. Every wrapper use below checks for null, except the refresh in
        /// MessageCount, which is reached only when the wrapper exists.
        /// </summary>
        WinRtApisWrapper winRtApisWrapper;
        #endregion Private Members


        #region Internal Methods
        internal JalnetiaSmsHandlerWinRt(MbnHelper.MbbDevice mbbDevice, WinRtApisWrapper winRtApisWrapper)
        {
            m_mbbDevice = mbbDevice;
            this.winRtApisWrapper = winRtApisWrapper;

            JalnetiaLogger.Log(TraceLevel.Info, "WinRtSms:Created JalnetiaSmsHandlerWinRt");
        }
        #endregion Internal Methods

        #region IJalnetiaSmsHandler Members
        /// <summary>
        /// gets the max message index of the SMS storage
        /// </summary>
        public int MaxMessageNumber
        {
            get
            {
                // A missing, invalid or failed configuration yields 0 rather than an exception.
                if ((m_mbbDevice != null) && (m_mbbDevice.SmsConfiguration != null) && (m_mbbDevice.SmsConfiguration.IsValid) &&
                    (m_mbbDevice.SmsConfiguration.Error == MbnHelper.MbnError.E_MBN_OK))
                {
                    return m_mbbDevice.SmsConfiguration.MaxMessageIndex;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// gets the SMS service center address
        /// </summary>
        public string ServiceCenterAddress
        {
            get
            {
                string result = string.Empty;
                if (m_mbbDevice != null && m_mbbDevice.SmsConfiguration != null) 
                {
                    // With no address set locally, the device's configured address is returned
                    // even when the configuration is invalid. Once an address is set, it is
                    // returned only while the configuration is valid and reports E_MBN_OK;
                    // otherwise the result stays empty. For example, after SetServiceCenterAddress
                    // with a valid configuration the set address comes back, but if the
                    // configuration later reports an error the property returns an empty string.
                    if (string.IsNullOrEmpty(m_ServiceCenterAddress))
                    {
                        // initial value
                        result = m_mbbDevice.SmsConfiguration.ServiceCenterAddress;
                    }
                    else if (m_mbbDevice.SmsConfiguration.IsValid && (m_mbbDevice.SmsConfiguration.Error == MbnHelper.MbnError.E_MBN_OK))
                    {
                        // custom value (full support)
                        result = m_ServiceCenterAddress;
                    }
                }
                return result;
            }
        }
        public int MessageCount
        {
            get
            {
                // With no wrapper attached, the count is unavailable (-1).
                int messageCount = winRtApisWrapper != null ? winRtApisWrapper.MessageCount : -1;

                // Reaching this call implies the wrapper is non-null, since a null wrapper gives
                // -1. The list it returns is discarded, and the value returned by this read stays
                // 0.
                if (messageCount == 0) // call explicit get messages, if zero cached
                {
                    winRtApisWrapper.GetSmsList(m_mbbDevice, JalnetiaSmsAttribute.Old);
                }

                if (messageCount == -1)
                {
                    // not avaiable is NOT an error
                    messageCount = 0;
                }

                JalnetiaLogger.Log(TraceLevel.Info, "JALNETIA OUT: MessageCount=" + messageCount);
                return messageCount;
            }
        }

        public JalnetiaSmsStatus Status
        {
            get
            {
                // Reported as NoMessage when no wrapper is attached.
                JalnetiaSmsStatus smsStatus = JalnetiaSmsStatus.NoMessage;

                if (winRtApisWrapper != null)
                {
                    // The wrapper is queried on every read with the device's identifier; no status
                    // is cached here.
                    smsStatus = winRtApisWrapper.GetSmsStatus(m_mbbDevice.DeviceId);
                }

                JalnetiaLogger.Log(TraceLevel.Info, "JALNETIA OUT: SMS Status=" + smsStatus);
                return smsStatus;
            }
        }

        public JalnetiaSmsStorage SupportedStorage
        {
            // Storage selection is not exposed, so both properties report Device.
            get { return JalnetiaSmsStorage.Device; }
        }

        public JalnetiaSmsStorage Storage
        {
            get { return JalnetiaSmsStorage.Device; }
        }

        /// <summary>
        /// This method gets the messages matching the selected attribute from SMS storage
        /// </summary>
        public void GetSmsList(JalnetiaSmsAttribute selected, object state)
        {
            if ((state == null))
            {
                throw new ArgumentNullException();
            }
            JalnetiaLogger.Log(TraceLevel.Info, "GetSmsList");
            // The result carries the caller's state and always JalnetiaError.None. The list is
            // fetched synchronously and then delivered through OnGetSmsList on a background
            // thread.
            JalnetiaRequestResult jalnetiaRequestResult = new JalnetiaRequestResult(state, JalnetiaError.None);

            // With no wrapper attached, no event is raised, so a caller waiting on OnGetSmsList
            // receives nothing for this request.
            if (winRtApisWrapper != null)
            {
                List<IJalnetiaIncomingSms> incomingMessages = winRtApisWrapper.GetSmsList(m_mbbDevice, selected);

                FireOnGetSmsList(incomingMessages, jalnetiaRequestResult);

            }


        }

        public void SendSms(IJalnetiaOutgoingSms sms, object state)
        {
            if ((state == null) || (sms == null))
            {
                throw new ArgumentNullException();
            }
            // An empty PDU string is rejected before any wrapper call. The null checks above run
            // first, so sms is known to be non-null here.
            if (string.IsNullOrEmpty(sms.PduString))
            {
                throw new ArgumentException();
            }
            // This method raises no event itself; the message and its state are handed to the
            // wrapper.
            if (winRtApisWrapper != null)
            {
                winRtApisWrapper.SendSms(m_mbbDevice, sms,state);
            }
        }

        public void DeleteSms(JalnetiaSmsAttribute selected, object state)
        {
            // The MbnTracer scope also covers the argument check, so it is disposed even when
            // ArgumentNullException is thrown.
            using (new MbnTracer("selected=" + selected))
            {
                if ((state == null)) 
                {
                    throw new ArgumentNullException();
                }

                if (winRtApisWrapper != null)
                {
                    winRtApisWrapper.DeleteSms(m_mbbDevice, selected, state);
                }
            }
        }

        public void DeleteSms(int index, object state)
        {
            using (new MbnTracer("index=" + index))
            {
                if ((state == null))
                {
                    throw new ArgumentNullException();
                }

                if (winRtApisWrapper != null)
                {
                    // Deletes by storage index, whereas the overload above deletes by attribute.
                    winRtApisWrapper.DeleteSms(m_mbbDevice, index, state);
                }
            }
        }

        public void SetServiceCenterAddress(string address, object state)
        {
            // A null address gives ArgumentNullException, while an empty one passes this check and
            // gives ArgumentException below.
            if ((state == null) || (address == null))
            {
                throw new ArgumentNullException();
            }
            if (string.IsNullOrEmpty(address))
            {
                throw new ArgumentException();
            }

            // Only the local field changes; the following event reports this address with
            // JalnetiaError.None.
            m_ServiceCenterAddress = address;
            FireOnServiceCenterAddress(state);
        }

        public void SetSmsStorage(JalnetiaSmsStorage storage, object state)
        {
            if ((state == null))
            {
                throw new ArgumentNullException();
            }

            // Defaults to OperationNotSupportedByDevice. Only Device succeeds and Sim reports Other.
            JalnetiaRequestResult  jalnetiaRequestResult = new JalnetiaRequestResult(state, JalnetiaError.OperationNotSupportedByDevice);

            // Only the result's Error differs by request. FireOnStorage always reports Device as
            // the storage, so a Sim request comes back as Device with JalnetiaError.Other.
            if (storage == JalnetiaSmsStorage.Sim)
            {
                jalnetiaRequestResult.Error = JalnetiaError.Other;
            }
            else if (storage == JalnetiaSmsStorage.Device)
            {
                jalnetiaRequestResult.Error = JalnetiaError.None;
            }
            // others fail with operation not allowed
            FireOnStorage(jalnetiaRequestResult); // Don't support others than PHONE
        }

        /// <summary>
        /// Raised only by FireOnStatus. As with the other events, subscribers run on background
        /// threads.
        /// </summary>
        public event Action<JalnetiaSmsStatus> OnStatus;

        public event JalnetiaActionWithResult<IList<IJalnetiaIncomingSms>> OnGetSmsList;

        /// <summary>
        /// Raised by FireOnSendSms, which is public; SendSms itself never raises it.
        /// </summary>
        public event Action<IJalnetiaRequestResult> OnSendSms;

        public event Action<IJalnetiaRequestResult> OnDeleteSms;

        public event JalnetiaActionWithResult<JalnetiaSmsStorage> OnStorage;

        public event JalnetiaActionWithResult<string> OnServiceCenterAddress;

        #endregion IJalnetiaSmsHandler Members

        #region IDisposable Members
        private bool m_disposed;

        public void Dispose()
        {
            // Dispose only sets this flag and releases nothing, and repeated calls have no further
            // effect.
            if (!this.m_disposed)
            {
                this.m_disposed = true;
                // Do nothing
            }
        }
        #endregion IDisposable Members



        internal void FireOnGetSmsList(List<IJalnetiaIncomingSms> jalnetiaIncomingSms, JalnetiaRequestResult result)
        {
            // A null list is logged as NULL and is still passed to subscribers unchanged.
            JalnetiaLogger.Log(TraceLevel.Info, "JALNETIA OUT:FireOnGetSmsList:Count={0}", jalnetiaIncomingSms == null ? "NULL" : jalnetiaIncomingSms.Count.ToString());
            DelegateHandler.AsyncInvoke<IList<IJalnetiaIncomingSms>>(OnGetSmsList, jalnetiaIncomingSms, result);
        }

        public void FireOnSendSms(JalnetiaRequestResult result)
        {
            JalnetiaLogger.Log(TraceLevel.Info, "JALNETIA OUT:FireOnSendSms:result={0}", result.ToString());
            DelegateHandler.AsyncInvoke<IJalnetiaRequestResult>(OnSendSms, result);
        }

        internal void FireOnStatus(JalnetiaSmsStatus smsStatus)
        {
            JalnetiaLogger.Log(TraceLevel.Info, "JALNETIA OUT:FireOnStatus:status={0}", smsStatus.ToString());
            DelegateHandler.AsyncInvoke(OnStatus, smsStatus);
        }

        internal void FireOnDeleteSms(JalnetiaRequestResult result)
        {
            JalnetiaLogger.Log(TraceLevel.Info, "JALNETIA OUT:FireOnDeleteSms:result={0}", result.ToString());
            DelegateHandler.AsyncInvoke<IJalnetiaRequestResult>(OnDeleteSms, result);
        }

        internal void FireOnServiceCenterAddress(object state)
        {
            // Builds its own result, so a service center address change always reports
            // JalnetiaError.None along with the current m_ServiceCenterAddress.
            JalnetiaRequestResult result = new JalnetiaRequestResult(state, JalnetiaError.None);
            JalnetiaLogger.Log(TraceLevel.Info, "JALNETIA OUT:FireOnServiceCenterAddress:result={0}", result.ToString());
            DelegateHandler.AsyncInvoke<string>(OnServiceCenterAddress, m_ServiceCenterAddress, result);
        }

        internal void FireOnStorage(JalnetiaRequestResult result)
        {
            JalnetiaLogger.Log(TraceLevel.Info, "JALNETIA OUT:FireOnStorage:result={0}", result.ToString());
            DelegateHandler.AsyncInvoke<JalnetiaSmsStorage>(OnStorage, JalnetiaSmsStorage.Device, result);
        }

        internal void DetachWinRtWrapper()
        {
            // After this call, MessageCount and Status report 0 and NoMessage. GetSmsList, SendSms
            // and DeleteSms then return without doing anything or raising events.
            winRtApisWrapper = null;
        }

        internal void AttachMbnWrapper(WinRtApisWrapper winRtApisWrapper)
        {
            // Replaces any current wrapper; the device and the locally set address are kept.
            this.winRtApisWrapper = winRtApisWrapper;
        }
    }
}
