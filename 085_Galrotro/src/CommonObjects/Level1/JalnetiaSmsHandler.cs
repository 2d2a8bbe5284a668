/*
 * Presents the SMS functions to SDK callers. Properties read from a replaceable Level0.SmsHandler
 * snapshot. The six request methods forward to the parent SdkHandling together with this instance.
 * Outcomes arrive only through events, raised asynchronously by the internal TriggerOn methods.
 * The JalnetiaActionWithResult events deliver a value, such as the message list, storage or
 * address, together with the request result.
 */
namespace CommonObjects.Level1
{
    using System;
    using System.Collections.Generic;
    using Galrotro.Jalnetia.Contracts;

    internal class JalnetiaSmsHandler : IJalnetiaSmsHandler
    {
        #region Private Fields

        private readonly SdkHandling parent;
        private CommonObjects.Level0.SmsHandler smsHandler;

        #endregion Private Fields

        #region Internal Constructors

        /// <summary>
        /// The parent is checked before Update, which rejects a null snapshot, so the properties
        /// always have something to read.
        /// </summary>
        internal JalnetiaSmsHandler(SdkHandling parent, CommonObjects.Level0.SmsHandler smsHandler)
        {
            if (parent == null)
            {
                throw new ArgumentNullException("parent");
            }

            this.parent = parent;

            Update(smsHandler);
        }

        #endregion Internal Constructors

        #region Public Properties

        /// <summary>
        /// Reads the snapshot at call time, so after Update it reflects the new one.
        /// </summary>
        public int MaxMessageNumber
        {
            get { return smsHandler.MaxMessageNumber; }
        }

        public string ServiceCenterAddress
        {
            get { return smsHandler.ServiceCenterAddress; }
        }

        public int MessageCount
        {
            get { return smsHandler.MessageCount; }
        }

        public JalnetiaSmsStatus Status
        {
            get { return smsHandler.Status; }
        }

        public JalnetiaSmsStorage SupportedStorage
        {
            get { return smsHandler.SupportedStorage; }
        }

        public JalnetiaSmsStorage Storage
        {
            get { return smsHandler.Storage; }
        }

        #endregion Public Properties

        #region Public Methods

        #region Public Methods for Requests

        /// <summary>
        /// The attribute picks which messages to list. The list itself arrives only through
        /// OnGetSmsList.
        /// </summary>
        public void GetSmsList(JalnetiaSmsAttribute selected, object state)
        {
            parent.SmsHandlerGetSmsList(this, selected, state);
        }

        public void SendSms(IJalnetiaOutgoingSms sms, object state)
        {
            parent.SmsHandlerSendSms(this, sms, state);
        }

        /// <summary>
        /// Selects the messages by attribute. The overload below selects by index instead, and both
        /// reach parent overloads of the same name.
        /// </summary>
        public void DeleteSms(JalnetiaSmsAttribute selected, object state)
        {
            parent.SmsHandlerDeleteSms(this, selected, state);
        }

        public void DeleteSms(int index, object state)
        {
            parent.SmsHandlerDeleteSms(this, index, state);
        }

        public void SetServiceCenterAddress(string address, object state)
        {
            parent.SmsHandlerSetServiceCenterAddress(this, address, state);
        }

        public void SetSmsStorage(JalnetiaSmsStorage storage, object state)
        {
            parent.SmsHandlerSetSmsStorage(this, storage, state);
        }

        #endregion Public Methods for Requests

        #endregion Public Methods

        #region Public Events

        #region Public Events for Async Requests

        public event Action<JalnetiaSmsStatus> OnStatus;
        /// <summary>
        /// Events of this delegate type deliver the value first and the IJalnetiaRequestResult
        /// second, matching the order in the trigger methods.
        /// </summary>
        public event JalnetiaActionWithResult<IList<IJalnetiaIncomingSms>> OnGetSmsList;
        public event Action<IJalnetiaRequestResult> OnSendSms;
        public event Action<IJalnetiaRequestResult> OnDeleteSms;
        public event JalnetiaActionWithResult<JalnetiaSmsStorage> OnStorage;
        public event JalnetiaActionWithResult<string> OnServiceCenterAddress;

        #endregion Public Events for Async Requests

        #endregion Public Events

        #region Internal Methods

        /// <summary>
        /// Replaces the snapshot while keeping this instance, so callers holding it see the new
        /// values.
        /// </summary>
        internal void Update(CommonObjects.Level0.SmsHandler smsHandler)
        {
            if (smsHandler == null)
            {
                throw new ArgumentNullException("smsHandler");
            }

            this.smsHandler = smsHandler;
        }

        #region Internal Methods for triggering events

        internal void TriggerOnDeleteSms(IJalnetiaRequestResult result)
        {
            DelegateHandler.AsyncInvoke(OnDeleteSms, result);
        }

        /// <summary>
        /// The same list instance goes to every subscriber, and they run concurrently, so a
        /// subscriber that changes it affects the others.
        /// </summary>
        internal void TriggerOnGetSmsList(IList<IJalnetiaIncomingSms> smsList, IJalnetiaRequestResult result)
        {
            DelegateHandler.AsyncInvoke(OnGetSmsList, smsList, result);
        }

        internal void TriggerOnSendSms(IJalnetiaRequestResult result)
        {
            DelegateHandler.AsyncInvoke(OnSendSms, result);
        }

        internal void TriggerOnServiceCenterAddress(string address, IJalnetiaRequestResult result)
        {
            DelegateHandler.AsyncInvoke(OnServiceCenterAddress, address, result);
        }

        internal void TriggerOnStatus(JalnetiaSmsStatus status)
        {
            DelegateHandler.AsyncInvoke(OnStatus, status);
        }

        /// <summary>
        /// The storage value is boxed with the result. With no subscribers nothing is queued.
        /// </summary>
        internal void TriggerOnStorage(JalnetiaSmsStorage storage, IJalnetiaRequestResult result)
        {
            DelegateHandler.AsyncInvoke(OnStorage, storage, result);
        }

        #endregion Internal Methods for triggering events

        #endregion Internal Methods
    }
}
