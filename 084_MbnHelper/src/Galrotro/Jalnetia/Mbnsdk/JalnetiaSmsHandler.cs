/*
 * Exposes SMS state and requests for one broadband device through the IJalnetiaSmsHandler
 * contract. Property reads go either to the MbbDevice's SMS configuration and message store or to
 * the attached MbnWrapper. Request methods check their arguments first, then either hand the work
 * to the wrapper or answer at once by raising an event. Each event keeps its subscribers in a
 * private delegate field. Those fields are changed by lock-free compare-and-swap loops and read by
 * the Fire methods, which pass them to DelegateHandler.AsyncInvoke. The wrapper reference can be
 * swapped at any time through DetachMbnWrapper and AttachMbnWrapper.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using MbnHelper;
using Galrotro.Jalnetia.Contracts;

namespace Galrotro.Jalnetia.Mbnsdk
{
    /// <summary>
    /// SMS front end for one broadband device. Requests are forwarded to the wrapper, and results
    /// are reported on the events below, invoked asynchronously. The wrapper can be detached and
    /// reattached; while it is null, status reads NotSupported and requests are silently dropped
    /// after argument checks.
    /// </summary>
    internal class JalnetiaSmsHandler : IJalnetiaSmsHandler, IDisposable
    {
        #region Events

        /// <summary>
        /// Backing fields for the six events. Each is null while it has no subscribers, and the
        /// Fire methods hand it to DelegateHandler.AsyncInvoke exactly as it is at that moment.
        /// </summary>
        private Action<JalnetiaSmsStatus> m_OnStatus;
        private JalnetiaActionWithResult<IList<IJalnetiaIncomingSms>> m_OnGetSmsList;
        private Action<IJalnetiaRequestResult> m_OnSendSms;
        private Action<IJalnetiaRequestResult> m_OnDeleteSms;
        private JalnetiaActionWithResult<JalnetiaSmsStorage> m_OnStorage;
        private JalnetiaActionWithResult<string> m_OnServiceCenterAddress;

        public event Action<JalnetiaSmsStatus> OnStatus
        {
            // Lock-free subscribe: take a snapshot, build a new combined delegate, and store it
            // only if the field still equals the snapshot. If another thread changed the field in
            // between, CompareExchange returns that newer value, which becomes the next snapshot,
            // and the loop retries. This way no concurrent add or remove is lost. Example: A and B
            // both snapshot null; A's swap wins, so B sees A's handler returned, recombines onto
            // it and succeeds on its second pass.
            add
            {
                Action<JalnetiaSmsStatus> onStatus = m_OnStatus;
                Action<JalnetiaSmsStatus> comparand;
                do
                {
                    comparand = onStatus;
                    Action<JalnetiaSmsStatus> value2 = (Action<JalnetiaSmsStatus>)Delegate.Combine(comparand, value);
                    onStatus = Interlocked.CompareExchange(ref m_OnStatus, value2, comparand);
                }
                while (onStatus != comparand);
            }
            // Delegate.Remove drops the last occurrence of value. If value is not subscribed, it
            // returns the snapshot unchanged, so the swap succeeds without a change. Removing the
            // only subscriber stores null.
            remove
            {
                Action<JalnetiaSmsStatus> onStatus = m_OnStatus;
                Action<JalnetiaSmsStatus> comparand;
                do
                {
                    comparand = onStatus;
                    Action<JalnetiaSmsStatus> value2 = (Action<JalnetiaSmsStatus>)Delegate.Remove(comparand, value);
                    onStatus = Interlocked.CompareExchange(ref m_OnStatus, value2, comparand);
                }
                while (onStatus != comparand);
            }
        }

        /// <summary>
        /// Same compare-and-swap pattern as OnStatus, applied to the list-result delegate field.
        /// </summary>
        public event JalnetiaActionWithResult<IList<IJalnetiaIncomingSms>> OnGetSmsList
        {
            add
            {
                JalnetiaActionWithResult<IList<IJalnetiaIncomingSms>> onGetSmsList = m_OnGetSmsList;
                JalnetiaActionWithResult<IList<IJalnetiaIncomingSms>> comparand;
                do
                {
                    comparand = onGetSmsList;
                    JalnetiaActionWithResult<IList<IJalnetiaIncomingSms>> value2 = (JalnetiaActionWithResult<IList<IJalnetiaIncomingSms>>)Delegate.Combine(comparand, value);
                    onGetSmsList = Interlocked.CompareExchange(ref m_OnGetSmsList, value2, comparand);
                }
                while (onGetSmsList != comparand);
            }
            remove
            {
                JalnetiaActionWithResult<IList<IJalnetiaIncomingSms>> onGetSmsList = m_OnGetSmsList;
                JalnetiaActionWithResult<IList<IJalnetiaIncomingSms>> comparand;
                do
                {
                    comparand = onGetSmsList;
                    JalnetiaActionWithResult<IList<IJalnetiaIncomingSms>> value2 = (JalnetiaActionWithResult<IList<IJalnetiaIncomingSms>>)Delegate.Remove(comparand, value);
                    onGetSmsList = Interlocked.CompareExchange(ref m_OnGetSmsList, value2, comparand);
                }
                while (onGetSmsList != comparand);
            }
        }

        /// <summary>
        /// Same compare-and-swap pattern, for send results.
        /// </summary>
        public event Action<IJalnetiaRequestResult> OnSendSms
        {
            add
            {
                Action<IJalnetiaRequestResult> onSendSms = m_OnSendSms;
                Action<IJalnetiaRequestResult> comparand;
                do
                {
                    comparand = onSendSms;
                    Action<IJalnetiaRequestResult> value2 = (Action<IJalnetiaRequestResult>)Delegate.Combine(comparand, value);
                    onSendSms = Interlocked.CompareExchange(ref m_OnSendSms, value2, comparand);
                }
                while (onSendSms != comparand);
            }
            remove
            {
                Action<IJalnetiaRequestResult> onSendSms = m_OnSendSms;
                Action<IJalnetiaRequestResult> comparand;
                do
                {
                    comparand = onSendSms;
                    Action<IJalnetiaRequestResult> value2 = (Action<IJalnetiaRequestResult>)Delegate.Remove(comparand, value);
                    onSendSms = Interlocked.CompareExchange(ref m_OnSendSms, value2, comparand);
                }
                while (onSendSms != comparand);
            }
        }

        /// <summary>
        /// Same compare-and-swap pattern, for delete results.
        /// </summary>
        public event Action<IJalnetiaRequestResult> OnDeleteSms
        {
            add
            {
                Action<IJalnetiaRequestResult> onDeleteSms = m_OnDeleteSms;
                Action<IJalnetiaRequestResult> comparand;
                do
                {
                    comparand = onDeleteSms;
                    Action<IJalnetiaRequestResult> value2 = (Action<IJalnetiaRequestResult>)Delegate.Combine(comparand, value);
                    onDeleteSms = Interlocked.CompareExchange(ref m_OnDeleteSms, value2, comparand);
                }
                while (onDeleteSms != comparand);
            }
            remove
            {
                Action<IJalnetiaRequestResult> onDeleteSms = m_OnDeleteSms;
                Action<IJalnetiaRequestResult> comparand;
                do
                {
                    comparand = onDeleteSms;
                    Action<IJalnetiaRequestResult> value2 = (Action<IJalnetiaRequestResult>)Delegate.Remove(comparand, value);
                    onDeleteSms = Interlocked.CompareExchange(ref m_OnDeleteSms, value2, comparand);
                }
                while (onDeleteSms != comparand);
            }
        }

        /// <summary>
        /// Same compare-and-swap pattern, for storage results.
        /// </summary>
        public event JalnetiaActionWithResult<JalnetiaSmsStorage> OnStorage
        {
            add
            {
                JalnetiaActionWithResult<JalnetiaSmsStorage> onStorage = m_OnStorage;
                JalnetiaActionWithResult<JalnetiaSmsStorage> comparand;
                do
                {
                    comparand = onStorage;
                    JalnetiaActionWithResult<JalnetiaSmsStorage> value2 = (JalnetiaActionWithResult<JalnetiaSmsStorage>)Delegate.Combine(comparand, value);
                    onStorage = Interlocked.CompareExchange(ref m_OnStorage, value2, comparand);
                }
                while (onStorage != comparand);
            }
            remove
            {
                JalnetiaActionWithResult<JalnetiaSmsStorage> onStorage = m_OnStorage;
                JalnetiaActionWithResult<JalnetiaSmsStorage> comparand;
                do
                {
                    comparand = onStorage;
                    JalnetiaActionWithResult<JalnetiaSmsStorage> value2 = (JalnetiaActionWithResult<JalnetiaSmsStorage>)Delegate.Remove(comparand, value);
                    onStorage = Interlocked.CompareExchange(ref m_OnStorage, value2, comparand);
                }
                while (onStorage != comparand);
            }
        }

        /// <summary>
        /// Same compare-and-swap pattern, for service-center-address results.
        /// </summary>
        public event JalnetiaActionWithResult<string> OnServiceCenterAddress
        {
            add
            {
                JalnetiaActionWithResult<string> onServiceCenterAddress = m_OnServiceCenterAddress;
                JalnetiaActionWithResult<string> comparand;
                do
                {
                    comparand = onServiceCenterAddress;
                    JalnetiaActionWithResult<string> value2 = (JalnetiaActionWithResult<string>)Delegate.Combine(comparand, value);
                    onServiceCenterAddress = Interlocked.CompareExchange(ref m_OnServiceCenterAddress, value2, comparand);
                }
                while (onServiceCenterAddress != comparand);
            }
            remove
            {
                JalnetiaActionWithResult<string> onServiceCenterAddress = m_OnServiceCenterAddress;
                JalnetiaActionWithResult<string> comparand;
                do
                {
                    comparand = onServiceCenterAddress;
                    JalnetiaActionWithResult<string> value2 = (JalnetiaActionWithResult<string>)Delegate.Remove(comparand, value);
                    onServiceCenterAddress = Interlocked.CompareExchange(ref m_OnServiceCenterAddress, value2, comparand);
                }
                while (onServiceCenterAddress != comparand);
            }
        }
        #endregion

        #region Private Members

        /// <summary>
        /// Device set once by the constructor. MaxMessageNumber and ServiceCenterAddress test it
        /// for null before use; MessageCount and the wrapper calls use it directly.
        /// </summary>
        private readonly MbbDevice m_mbbDevice;
        /// <summary>
        /// Null means detached. Status then reports NotSupported, and request methods return after
        /// their argument checks without forwarding anything.
        /// </summary>
        private MbnWrapper m_mbnWrapper;
        private bool m_disposed;
        /// <summary>
        /// Address kept only in this handler. The empty string means no value has been set, so
        /// ServiceCenterAddress falls back to the device configuration. Only
        /// SetServiceCenterAddress writes it, and that method rejects null and empty input, so once
        /// set it stays non-empty.
        /// </summary>
        private string m_ServiceCenterAddress = string.Empty;
        #endregion

        #region Constructor

        /// <summary>
        /// Either argument may be null. A null wrapper simply means the handler starts detached.
        /// </summary>
        internal JalnetiaSmsHandler(MbbDevice mbbDevice, MbnWrapper mbnWrapper)
        {
            this.m_mbbDevice = mbbDevice;
            this.m_mbnWrapper = mbnWrapper;
        }

        #endregion

        #region IJalnetiaSmsHandler Members

        public int MaxMessageNumber
        {
            get
            {

                // The && chain short-circuits, so SmsConfiguration is never dereferenced when it
                // is null. All four tests must pass; a valid configuration whose Error is anything
                // other than E_MBN_OK still yields 0.
                if ((m_mbbDevice != null) && (m_mbbDevice.SmsConfiguration != null)
                    && (m_mbbDevice.SmsConfiguration.IsValid) && 
                    (m_mbbDevice.SmsConfiguration.Error == MbnError.E_MBN_OK))
                {
                    return m_mbbDevice.SmsConfiguration.MaxMessageIndex;
                }
                else
                {
                    return 0;
                }
            }
        }

        public string ServiceCenterAddress
        {
            get
            {
                if ((m_mbbDevice != null) && (m_mbbDevice.SmsConfiguration != null))
                {
                    // With no local address set, the device's configured address is returned even
                    // when the configuration is invalid or reports an error. After
                    // SetServiceCenterAddress, the local value wins, but only while the
                    // configuration is valid and E_MBN_OK; otherwise the property returns an empty
                    // string.
                    if (string.IsNullOrEmpty(m_ServiceCenterAddress))
                    {
                        return m_mbbDevice.SmsConfiguration.ServiceCenterAddress;
                    }
                    if ((m_mbbDevice.SmsConfiguration.IsValid) &&
                        (m_mbbDevice.SmsConfiguration.Error == MbnError.E_MBN_OK))
                    {
                        return m_ServiceCenterAddress;
                    }
                }
                
                // Reached when the device or its configuration is null, or when a local address is
                // set but the configuration is not usable.
                return string.Empty;
            }
        }

        public int MessageCount
        {
            get
            {
                // Queries the device with the ALL filter on every read; nothing is cached, so two
                // reads can differ if messages arrive in between.
                int messageCount = m_mbbDevice.GetSmsMsgs(MbbSmsMessageFilter.ALL).Count;
                JalnetiaLogger.Log(TraceLevel.Info, "JALNETIA OUT: MessageCount=" + messageCount);
                return messageCount;
            }
        }

        public JalnetiaSmsStatus Status
        { 
            get
            {

                // A detached wrapper is reported as NotSupported rather than throwing.
                JalnetiaSmsStatus status = (m_mbnWrapper == null) ? JalnetiaSmsStatus.NotSupported : m_mbnWrapper.GetSmsStatus(this.m_mbbDevice);
                // Logs the value that was actually returned, including NotSupported when detached.
                JalnetiaLogger.Log(TraceLevel.Info, "JALNETIA OUT: SMS Status=" + status);
                return status;
            }
        }

        public JalnetiaSmsStorage SupportedStorage
        {
            get
            {
                // Fixed to Sim whatever the device reports, consistent with SetSmsStorage and
                // FireOnStorage, which always report Sim.
                return JalnetiaSmsStorage.Sim;
            }
        }

        public JalnetiaSmsStorage Storage
        {
            get
            {
                // Also fixed to Sim; SetSmsStorage never changes it.
                return JalnetiaSmsStorage.Sim;
            }
        }

        /// <summary>
        /// Reports results only through OnGetSmsList. With no wrapper attached, nothing is fired,
        /// so callers waiting on the event get no reply. The result is always None at this level;
        /// the list may still be empty.
        /// </summary>
        public void GetSmsList(JalnetiaSmsAttribute selected, object state)
        {
            // State is required even though it is only carried into the result. A null state
            // throws before anything is logged or queried.
            if (state == null)
            {
                throw new ArgumentNullException();
            }

            JalnetiaLogger.Log(TraceLevel.Info, "GetSmsList");

            JalnetiaRequestResult result = new JalnetiaRequestResult(state, JalnetiaError.None);

            if (m_mbnWrapper != null)
            {
                // The wrapper query runs on the caller's thread. Only delivery to OnGetSmsList is
                // asynchronous, and subscribers receive this same list instance.
                List<IJalnetiaIncomingSms> incomingSMSList = m_mbnWrapper.GetSmsList(this.m_mbbDevice, selected);
                FireOnGetSmsList(incomingSMSList, result);
            }
        }

        public void SendSms(IJalnetiaOutgoingSms sms, object state)
        {
            // The null checks come before the PDU test, so sms.PduString is never read on a null
            // sms.
            if (state == null || sms == null)
            {
                throw new ArgumentNullException();
            }

            // A null or empty PDU string is rejected even when no wrapper is attached.
            if (string.IsNullOrEmpty(sms.PduString))
            {
                throw new ArgumentException();
            }

            if (m_mbnWrapper != null)
            {
                // No event is raised here. OnSendSms is raised only through FireOnSendSms.
                m_mbnWrapper.SendSms(m_mbbDevice, sms, state);
            }
        }

        public void DeleteSms(JalnetiaSmsAttribute selected, object state)
        {
            // The tracer's using block encloses the argument check, so it is disposed even when
            // ArgumentNullException is thrown.
            using (var tracer = new MbnTracer("selected=" + selected))
            {
                if (state == null)
                {
                    throw new ArgumentNullException();
                }

                if (m_mbnWrapper != null)
                {
                    // Forwarded by attribute; no OnDeleteSms is raised here, and nothing happens
                    // when detached.
                    m_mbnWrapper.DeleteSms(m_mbbDevice, selected, state);
                } 
            }
        }

        /// <summary>
        /// Overload that deletes by index. The index is passed through without a range check
        /// against MaxMessageNumber.
        /// </summary>
        public void DeleteSms(int index, object state)
        {
            using (var tracer = new MbnTracer("index=" + index))
            {
                if (state == null)
                {
                    throw new ArgumentNullException();
                }

                if (m_mbnWrapper != null)
                {
                    m_mbnWrapper.DeleteSms(m_mbbDevice, index, state);
                } 
            }
        }

        /// <summary>
        /// Stores the address only in this handler and raises OnServiceCenterAddress with None.
        /// Nothing here writes it to the modem. Null address or state throws ArgumentNullException;
        /// an empty address throws ArgumentException.
        /// </summary>
        public void SetServiceCenterAddress(string address, object state)
        {
            if (state == null || address == null)
            {
                throw new ArgumentNullException();
            }
            if (string.IsNullOrEmpty(address))
            {
                throw new ArgumentException();
            }
            // Overwrites any earlier value before the event is raised, so subscribers and later
            // reads of ServiceCenterAddress see the new address.
            m_ServiceCenterAddress = address;
            FireOnServiceCenterAddress(state);
        }

        /// <summary>
        /// Always raises OnStorage, and the reported storage is always SIM whatever was asked. The
        /// error is Other for NotSupported, None for Sim and OperationNotSupportedByDevice for any other value.
        /// </summary>
        public void SetSmsStorage(JalnetiaSmsStorage storage, object state)
        {
            if (state == null)
            {
                throw new ArgumentNullException();
            }
            // The default error covers every value other than NotSupported and Sim, including an
            // out-of-range value cast to the enum. Example: Sim gives None, NotSupported gives
            // Other.
            JalnetiaRequestResult result = new JalnetiaRequestResult(state, JalnetiaError.OperationNotSupportedByDevice);

            if (storage == JalnetiaSmsStorage.NotSupported)
            {
                result.Error = JalnetiaError.Other;
            }
            else if (storage == JalnetiaSmsStorage.Sim)
            {
                result.Error = JalnetiaError.None;
            }

            // Raised for every storage value, so callers always receive exactly one OnStorage per
            // call.
            FireOnStorage(result);
        }
        #endregion
        #region FireEvent
        /// <summary>
        /// FireOnGetSmsList
        /// </summary>
        /// <param name="jalnetiaIncomingSms"></param>
        internal void FireOnGetSmsList(List<IJalnetiaIncomingSms> jalnetiaIncomingSms, JalnetiaRequestResult result)
        {
            JalnetiaLogger.Log(TraceLevel.Info, "JALNETIA OUT:FireOnGetSmsList");

            // The delegate field is read at this moment. A handler subscribed after this call does
            // not receive this result.
            DelegateHandler.AsyncInvoke(m_OnGetSmsList, jalnetiaIncomingSms, result);
        }

        /// <summary>
        /// FireOnSendSms
        /// </summary>
        /// <param name="result"></param>
        internal void FireOnSendSms(JalnetiaRequestResult result)
        {
            // result.ToString() runs before the invoke, so a null result throws
            // NullReferenceException here instead of reaching subscribers.
            JalnetiaLogger.Log(TraceLevel.Info, "JALNETIA OUT:FireOnSendSms:result={0}", result.ToString());

            DelegateHandler.AsyncInvoke(m_OnSendSms, result);
        }

        /// <summary>
        /// FireOnStatus
        /// </summary>
        /// <param name="smsStatus"></param>
        internal void FireOnStatus(JalnetiaSmsStatus smsStatus)
        {
            JalnetiaLogger.Log(TraceLevel.Info, "JALNETIA OUT:FireOnStatus:status={0}", smsStatus.ToString());

            // Carries the status value itself rather than a request result, so there is no state
            // object to correlate.
            DelegateHandler.AsyncInvoke(m_OnStatus, smsStatus);
        }

        /// <summary>
        /// FireOnDeleteSms
        /// </summary>
        /// <param name="result"></param>
        internal void FireOnDeleteSms(JalnetiaRequestResult result)
        {
            JalnetiaLogger.Log(TraceLevel.Info, "JALNETIA OUT:FireOnDeleteSms:result={0}", result.ToString());

            DelegateHandler.AsyncInvoke(m_OnDeleteSms, result);
        }

        /// <summary>
        /// Always reports None together with the currently stored address.
        /// </summary>
        internal void FireOnServiceCenterAddress(object state)
        {
            // A fresh result is built for each call, carrying the caller's state.
            JalnetiaRequestResult result = new JalnetiaRequestResult(state, JalnetiaError.None);

            JalnetiaLogger.Log(TraceLevel.Info, "JALNETIA OUT:FireOnServiceCenterAddress:result={0}", result.ToString());

            // Passes the stored field rather than the ServiceCenterAddress property, so the event
            // reports the local value even when the configuration is invalid.
            DelegateHandler.AsyncInvoke(m_OnServiceCenterAddress, m_ServiceCenterAddress, result);
        }

        internal void FireOnStorage(JalnetiaRequestResult result)
        {
            JalnetiaLogger.Log(TraceLevel.Info, "JALNETIA OUT:FireOnStorage:result={0}", result.ToString());

            // Sim is passed whatever storage was requested; only result.Error tells the caller
            // whether the request succeeded.
            DelegateHandler.AsyncInvoke(m_OnStorage, JalnetiaSmsStorage.Sim, result);
        }
        #endregion

        /// <summary>
        /// Only sets the flag, and repeated calls have no further effect. No wrapper, device or
        /// subscriber is released.
        /// </summary>
        public void Dispose()
        {
            if (!m_disposed)
            {
                m_disposed = true;
            }
        }


        /// <summary>
        /// After this call, Status reports NotSupported and requests return after their argument
        /// checks until a wrapper is attached again.
        /// </summary>
        internal void DetachMbnWrapper()
        {
            this.m_mbnWrapper = null;
        }

        /// <summary>
        /// The parameter has the same name as the field, so this. is required; without it the
        /// parameter would be assigned to itself and the field left unchanged.
        /// </summary>
        internal void AttachMbnWrapper(MbnWrapper m_mbnWrapper)
        {
            this.m_mbnWrapper = m_mbnWrapper;
        }
    }
}
