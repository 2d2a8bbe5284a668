/*
 * Bridges the SDK's SMS handler events to the RNDIS device. A single shared instance subscribes to
 * six request events on the ISdkHandling object and runs each one against the device SMS handler
 * taken from the parent manager. It answers through the matching trigger call with NO_ERROR or
 * BUSY. It also keeps an SmsHandler state object holding status, storage, counts and service
 * center address, and republishes it after each change. The event handlers that write to that
 * object dereference it without a null check, so UpdateSmsHandler has to have run first.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Xml.Serialization;
using CommonObjects.Level0;
using Galrotro.Jalnetia.Contracts;

namespace Galrotro.Jalnetia.Quickstartsdk.Internal
{
    /// <summary>    
    /// Manages information and operations for reading and sending sms.
    /// </summary> 
    internal class SmsManager
    {
        #region Static objects

        /// <summary>
        /// Lock object used for singleton lock
        /// </summary>
        private static readonly object singletonLock = new object();

        /// <summary>
        /// Static member for singleton
        /// </summary>
        private static SmsManager singleton = null;

        #endregion Static objects

        #region Variables

        /// <summary>
        /// Source of the device SMS handler and of the SIM unlock flag that is checked before
        /// counts are refreshed.
        /// </summary>
        private readonly RndisDeviceManager parent;

        /// <summary>
        /// The sms handler
        /// </summary>
        private IRndisSmsHandler handler;

        /// <summary>
        /// Lock object for information lock
        /// </summary>
        private readonly object informationLock;

        /// <summary>
        /// The sms storage
        /// </summary>
        private readonly RndisSmsStorage smsStorage;

        /// <summary>
        /// The temp handler
        /// </summary>
        private readonly ISdkHandling tempHandler;
        /// <summary>
        /// Helper for Qs Device to communicate with SdkHandler
        /// </summary>
        private SmsHandler smsHandler;

        #endregion Variables

        #region Methods and functions
        /// <summary>
        /// Getting the sms object
        /// </summary>
        /// <param name="parent">The parent</param>
        /// <param name="tempHandler">The temp handler</param>
        /// <returns>Sms manager object</returns>
        internal static SmsManager GetObject(RndisDeviceManager parent, ISdkHandling tempHandler)
        {
            // Only the first call constructs the instance; later calls return it and ignore their
            // parent and tempHandler arguments. The lock keeps two first callers from each
            // building an instance and subscribing twice.
            lock (singletonLock)
            {
                if (singleton == null)
                {
                    singleton = new SmsManager(parent, tempHandler);
                }

                return singleton;
            }
        }

        /// <summary>
        /// See <see cref="QsDevice.RemoveJalnetiaObject"/> for full documentation.
        /// </summary>
        internal void RemoveJalnetiaObject()
        {
            // Drops the state object and publishes null to the SDK side. The constructor ends with
            // this call, so nothing is published until UpdateSmsHandler runs.
            smsHandler = null;
            tempHandler.SmsHandlerSetObject(null);
        }

        /// <summary>
        /// See <see cref="QsDevice.InformationObject"/> for full documentation.
        /// </summary>
        internal void UpdateSmsHandler()
        {
            // Creates the state object once, with an empty service center address, IDLE status and
            // MT storage, and publishes it. The counts are then refreshed whether or not the
            // object was just created.
            if (smsHandler == null)
            {
                smsHandler = new SmsHandler();
                smsHandler.ServiceCenterAddress = string.Empty;
                smsHandler.Status = JalnetiaSmsStatus.IDLE;
                smsHandler.SupportedStorage = JalnetiaSmsStorage.MT;
                smsHandler.Storage = JalnetiaSmsStorage.MT;
                tempHandler.SmsHandlerSetObject(smsHandler);
            }

            UpdateInfo();
        }

        /// <summary>
        /// UpdateInfo01 + UpdateInfo02
        /// </summary>
        private void UpdateInfo()
        {
            // While the SIM is still locked, the refresh is skipped and the counts keep their last
            // values.
            if (!parent.SimcardUnlocked)
            {
                return;
            }

            lock (informationLock)
            {
                // The constructor already read parent.SmsHandler; it is read again here if that
                // read gave null.
                if (handler == null)
                {
                    handler = parent.SmsHandler;
                }

                try
                {
                    handler.UpdateSmsInfo();
                }
                catch (Exception)
                {
                    // A failed device query ends the refresh silently, leaving the previously
                    // published counts in place.
                    return;
                }

                // Example: LocalUnread 3 and LocalMax 50 publish MessageCount 3 and
                // MaxMessageNumber 50.
                smsHandler.MessageCount = handler.LocalUnread;
                smsHandler.MaxMessageNumber = handler.LocalMax;
                tempHandler.SmsHandlerSetObject(smsHandler);
            }
        }

        /// <summary>
        /// Serialize message object to an XML formatted string
        /// </summary>
        /// <param name="message">Message to be serialized</param>
        /// <returns>An XML formatted string</returns>
        private string SerializeMessage(QsSmsMessage message)
        {
            MemoryStream stream = new MemoryStream(); // no using needed
            XmlSerializer serializer = new XmlSerializer(typeof(QsSmsMessage));
            serializer.Serialize(stream, message);
            // Rewinds after writing; without this, ReadToEnd would start at the end and return an
            // empty string.
            stream.Position = 0;
            StreamReader reader = new StreamReader(stream);
            string output = reader.ReadToEnd();
            return output;
        }

        /// <summary>
        /// OnSetSmsStorageCalled + JalnetiaSmsHandlerSetSmsStorageThread
        /// </summary>
        /// <param name="storage">The storage</param>
        /// <param name="state">State</param>
        private void OnSetSmsStorageCalled(JalnetiaSmsStorage storage, object state)
        {
            var error = JalnetiaError.NO_ERROR;
            // Only MT storage is accepted and stored. Any other value leaves Storage unchanged and
            // reports BUSY, and the trigger fires in both cases.
            if (storage == JalnetiaSmsStorage.MT)
            {
                smsHandler.Storage = storage;
                tempHandler.SmsHandlerSetObject(smsHandler);
            }
            else
            {
                error = JalnetiaError.BUSY;
            }

            tempHandler.SmsHandlerTriggerOnStorage(state, error);
        }

        /// <summary>
        /// OnGetSmsListCalled + JalnetiaSmsHandlerGetSmsListThread
        /// </summary>
        /// <param name="attribute">The attribute</param>
        /// <param name="state">State</param>
        private void OnGetSmsListCalled(JalnetiaSmsAttribute attribute, object state)
        {
            var error = JalnetiaError.NO_ERROR;
            List<IncomingSms> newSmsList = new List<IncomingSms>();
            // Runs under informationLock, the same lock UpdateInfo uses, so a list read and a
            // count refresh never overlap. The callbacks below also fire while the lock is held.
            lock (informationLock)
            {
                try
                {
                    var infoList = handler.QuerySmsList();
                    if (infoList != null)
                    {
                        foreach (QsSmsMessage sms in infoList)
                        {
                            IncomingSms newSms = new IncomingSms();
                            // Each message is reported as unread regardless of its own status, and
                            // its PduString carries the XML produced by SerializeMessage.
                            newSms.Attribute = JalnetiaSmsAttribute.DAL_SMS_REC_UNREAD;
                            // Set indirectly all parameters. UMTS2G will convert string to a UmtsSms object.
                            newSms.PduString = this.SerializeMessage(sms);
                            try
                            {
                                newSms.Index = sms.id; 
                            }
                            catch
                            {
                                // ignore here as we don't split anyway
                            }
                            newSmsList.Add(newSms);
                            // Status becomes UNREAD and is republished once per message, so any
                            // non-empty list leaves the handler UNREAD. An empty list leaves the
                            // status as it was.
                            smsHandler.Status = JalnetiaSmsStatus.UNREAD;
                            tempHandler.SmsHandlerSetObject(this.smsHandler);
                        }

                        // The stored list is replaced only when the device returned a list. A null
                        // list still reports NO_ERROR with an empty result.
                        this.smsStorage.SetSmsList(newSmsList);
                    }
                }
                catch (Exception e)
                {
                    Logger.Log(TraceLevel.Error, e.ToString());
                    // Any exception, including one from a null handler, sets BUSY. Messages added
                    // before the failure are still passed on below.
                    error = JalnetiaError.BUSY;
                }

                // Published on every path, including empty or partial lists, before the completion
                // trigger.
                tempHandler.SmsHandlerSetIncomingSmses(newSmsList);

                tempHandler.SmsHandlerTriggerOnGetSmsList(state, error);
            }
        }

        /// <summary>
        /// OnSetServiceCenterAddressCalled + JalnetiaSmsHandlerSetServiceCenterAddressThread
        /// </summary>
        /// <param name="address">The address</param>
        /// <param name="state">State</param>
        private void OnSetServiceCenterAddressCalled(string address, object state)
        {
            // assume Sms service center address is always valid.
            smsHandler.ServiceCenterAddress = address;
            // The new address is stored and published before the device call. A device failure is
            // only logged, and the trigger still reports NO_ERROR.
            tempHandler.SmsHandlerSetObject(smsHandler);

            try
            {
                handler.SetServiceCenterAddress(address);
            }
            catch (Exception e)
            {
                Logger.Log(TraceLevel.Error, e.ToString());
            }

            tempHandler.SmsHandlerTriggerOnServiceCenterAddress(state, JalnetiaError.NO_ERROR);
        }

        /// <summary>
        /// OnDeleteSmsWithIndexCalled + JalnetiaSmsHandlerDeleteSmsWithIndexThread
        /// </summary>
        /// <param name="index">The index</param>
        /// <param name="state">State</param>
        private void OnDeleteSmsWithIndexCalled(int index, object state)
        {
            // The single index goes out as a one-element string array; for example, 7 becomes
            // ["7"]. A false return or an exception reports BUSY.
            string[] indexStr = new string[1];
            indexStr[0] = index.ToString();

            JalnetiaError jalnetiaError = JalnetiaError.NO_ERROR;

            try
            {
                if (!handler.DeleteSms(indexStr))
                {
                    jalnetiaError = JalnetiaError.BUSY;
                }
            }
            catch (Exception e)
            {
                jalnetiaError = JalnetiaError.BUSY;
                Logger.Log(TraceLevel.Error, e.ToString());
            }

            tempHandler.SmsHandlerTriggerOnDeleteSms(state, jalnetiaError);
        }

        /// <summary>
        /// OnDeleteSmsWithAttributeCalled + JalnetiaSmsHandlerDeleteSmsWithAttributeThread
        /// </summary>
        /// <param name="attribute">The attribute</param>
        /// <param name="state">State</param>
        private void OnDeleteSmsWithAttributeCalled(JalnetiaSmsAttribute attribute, object state)
        {
            var error = JalnetiaError.NO_ERROR;

            try
            {
                string stat = null;
                // Maps the attribute to the device status code compared below: unread "0", read
                // "1", unsent "2", sent "3". DAL_SMS_ALL sets an empty string and any unlisted
                // attribute leaves null. Both pass the IsNullOrEmpty test, so every message is
                // selected.
                switch (attribute)
                {
                    case JalnetiaSmsAttribute.DAL_SMS_REC_UNREAD:
                        stat = "0";
                        break;
                    case JalnetiaSmsAttribute.DAL_SMS_REC_READ:
                        stat = "1";
                        break;
                    case JalnetiaSmsAttribute.DAL_SMS_STO_UNSENT:
                        stat = "2";
                        break;
                    case JalnetiaSmsAttribute.DAL_SMS_STO_SENT:
                        stat = "3";
                        break;
                    case JalnetiaSmsAttribute.DAL_SMS_ALL:
                        stat = string.Empty;
                        break;
                }

                var infoList = handler.QuerySmsList();
                if (infoList != null)
                {
                    var indexs = new List<string>();
                    foreach (QsSmsMessage item in infoList)
                    {
                        // Example: DAL_SMS_REC_READ gives "1", so only messages whose status
                        // equals "1" have their id collected.
                        if (string.IsNullOrEmpty(stat) || item.status.Equals(stat))
                        {
                            indexs.Add(item.id.ToString());
                        }
                    }

                    string[] indexsStr = indexs.ToArray();
                    // Called even when nothing matched, with an empty array; a false result
                    // reports BUSY.
                    if (!handler.DeleteSms(indexsStr))
                    {
                        error = JalnetiaError.BUSY;
                    }
                }
                else
                {
                    // Without a list nothing can be selected, so the request reports BUSY.
                    error = JalnetiaError.BUSY;
                    Logger.Log(TraceLevel.Error, "JalnetiaSmsHandler.DeleteSmsSelectedThread(). QuerySmsList() response is null");
                }
            }
            catch (Exception e)
            {
                error = JalnetiaError.BUSY;
                Logger.Log(TraceLevel.Error, e.ToString());
            }

            tempHandler.SmsHandlerTriggerOnDeleteSms(state, error);
        }

        /// <summary>
        /// OnSendSmsCalled + JalnetiaSmsHandlerSendSmsThread
        /// </summary>
        /// <param name="sms">The sms</param>
        /// <param name="state">State</param>
        private void OnSendSmsCalled(IJalnetiaOutgoingSms sms, object state)
        {
            var error = JalnetiaError.NO_ERROR;

            try
            {
                // The outgoing PduString is passed to the device handler as is; false or an
                // exception reports BUSY.
                if (!handler.SendSms(sms.PduString))
                {
                    error = JalnetiaError.BUSY;
                }
            }
            catch (Exception e)
            {
                error = JalnetiaError.BUSY;
                Logger.Log(TraceLevel.Error, e.ToString());
            }

            tempHandler.SmsHandlerTriggerOnSendSms(state, error);
        }

        /// <summary>
        /// Called when UMTS2g detects new sms's
        /// </summary>
        internal void NewSmsArrival()
        {
            // Raises the status event only on the change into UNREAD, so further arrivals while
            // already UNREAD publish nothing. Nothing happens before UpdateSmsHandler has created
            // the state object.
            if (smsHandler != null && smsHandler.Status != JalnetiaSmsStatus.UNREAD)
            {
                smsHandler.Status = JalnetiaSmsStatus.UNREAD;
                tempHandler.SmsHandlerSetObject(smsHandler);
                tempHandler.SmsHandlerTriggerOnStatus();
            }
        }
        #endregion Methods and functions

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="SmsManager"/> class.
        /// </summary>
        /// <param name="parent">The parent</param>
        /// <param name="tempHandler">The temp handler</param>
        private SmsManager( RndisDeviceManager parent, ISdkHandling tempHandler)
        {
            this.parent = parent;
            // Takes the device SMS handler now; if this gives null, UpdateInfo reads it again.
            this.handler = parent.SmsHandler;
            this.informationLock = new object();
            this.smsStorage = new RndisSmsStorage();

            this.tempHandler = tempHandler;
            // Subscribes once for the singleton's lifetime; no handler is detached anywhere in
            // this class.
            this.tempHandler.SmsHandlerDeleteSmsWithAttributeCalled += this.OnDeleteSmsWithAttributeCalled;
            this.tempHandler.SmsHandlerDeleteSmsWithIndexCalled += this.OnDeleteSmsWithIndexCalled;
            this.tempHandler.SmsHandlerGetSmsListCalled += this.OnGetSmsListCalled;
            this.tempHandler.SmsHandlerSendSmsCalled += this.OnSendSmsCalled;
            this.tempHandler.SmsHandlerSetServiceCenterAddressCalled += this.OnSetServiceCenterAddressCalled;
            this.tempHandler.SmsHandlerSetSmsStorageCalled += this.OnSetSmsStorageCalled;
            this.RemoveJalnetiaObject();
        }
        #endregion Constructor
    }
}
