/*
 * Bridges SMS requests, raised as events on an ISdkHandling object, to the device's
 * IRndisSmsHandler, and reports each outcome back through that object's trigger methods. A single
 * instance is shared through GetObject. Its constructor subscribes six handlers and then clears
 * the published SmsHandler, so UpdateSmsHandler must run before the handlers that touch smsHandler
 * can work. The local SmsHandler state object is republished with SmsHandlerSetObject after each
 * change. Failed or unsupported send, delete, list and storage requests are answered with
 * DALIERROR_STORAGEFULL instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using System.Diagnostics;
using Quickstartsdk.Level0;
using Galrotro.Jalnetia.Contracts;
using Action=CommonObjects.Level0.Action;
using Galrotro.Jalnetia.Quickstartsdk;

namespace Quickstartsdk.Level2 {
    /// <summary>
    /// Implements the SMS interface for the QS.
    /// Works tightly coupled to JalnetiaSmsHandler but allows for better (conscious) control over exceptions.
    /// </summary>
    class SmsManager {
        /// <summary>
        /// The shared instance is created under singletonLock, so concurrent first calls build only
        /// one.
        /// </summary>
        static SmsManager singleton = null;
        static readonly object singletonLock = new object();

        RndisDeviceManager parent;
        /// <summary>
        /// Device-side SMS API, taken from parent.SmsHandler and fetched again in UpdateInfo if it
        /// is still null.
        /// </summary>
        IRndisSmsHandler handler = null;
        /// <summary>
        /// Held while counts are refreshed and while the message list is fetched, so on this
        /// instance the two never run at the same time.
        /// </summary>
        object informationLock = new object();
        CommonObjects.Level0.ISdkHandling tempHandler;
        /// <summary>
        /// Local state object published to tempHandler. It is null until UpdateSmsHandler builds
        /// it, and null again after RemoveJalnetiaObject.
        /// </summary>
        CommonObjects.Level0.SmsHandler smsHandler;

        /// <summary>
        /// The arguments are used only on the first call. Later calls return the existing instance
        /// even when a different parent or tempHandler is passed.
        /// </summary>
        internal static SmsManager GetObject(RndisDeviceManager parent, CommonObjects.Level0.ISdkHandling tempHandler) {
            lock (singletonLock) {
                if (singleton == null) {
                    singleton = new SmsManager(parent, tempHandler);
                }

                return singleton;
            }
        }

        /// <summary>
        /// Clears the state and publishes null, so the next UpdateSmsHandler builds a fresh
        /// SmsHandler with status OK and storage ME.
        /// </summary>
        internal void RemoveJalnetiaObject() {
            smsHandler = null;
            tempHandler.SmsHandlerSetObject(null);
        }

        internal void UpdateSmsHandler() {
            // The state object is built only once; later calls just refresh the counts.
            if (smsHandler == null) {
                smsHandler = new CommonObjects.Level0.SmsHandler();
                smsHandler.ServiceCenterAddress = string.Empty;
                smsHandler.Status = JalnetiaSmsStatus.DALISMSSTATUS_OK;
                smsHandler.SupportedStorage = JalnetiaSmsStorage.DALISMSSTORAGE_ME;
                smsHandler.Storage = JalnetiaSmsStorage.DALISMSSTORAGE_ME;
                
                handler = parent.SmsHandler;
                
                tempHandler.SmsHandlerSetObject(smsHandler);
            }
            // Runs on every call, including the first, so a newly built object receives counts
            // once the SIM is unlocked.
            UpdateInfo();
        }

        // Does not consider the current SMS storage!
        private void UpdateInfo() {
            // While the SIM is locked, the counts keep their previous values and nothing is
            // republished.
            if (!parent.SimcardUnlocked) {
                return;
            }

            lock (informationLock) {
                if (handler == null) {
                    handler = parent.SmsHandler;
                }

                try {
                    handler.UpdateSmsInfo();
                } catch (Exception) {
                    // A failed refresh keeps the old counts and skips republishing.
                    return;
                }

                this.smsHandler.MessageCount = handler.LocalUnread;
                this.smsHandler.MaxMessageNumber = handler.LocalMax;

                this.tempHandler.SmsHandlerSetObject(smsHandler);
            }
        }

        /// <summary>
        /// Returns the message as XML text from XmlSerializer; callers receive this text, not a
        /// binary encoding, as PduString.
        /// </summary>
        private string SerializeMessage(QsSmsMessage message) {
            MemoryStream stream = new MemoryStream();
                        
            // JalnetiaSmsMessage doesn't have an XmlAttribute tag. I created an extended class for this.
            XmlSerializer serializer = new XmlSerializer(typeof(QsSmsMessage));
            serializer.Serialize(stream, message);
            // Rewinds the stream after writing. Without this, ReadToEnd would start at the end and
            // return an empty string.
            stream.Position = 0;

            // Read out string
            StreamReader sr = new StreamReader(stream);
            string text = sr.ReadToEnd();
            return text;
        }
        /// <summary>
        /// Only ME storage is accepted. Any other storage leaves the current setting unchanged and
        /// is answered with DALIERROR_STORAGEFULL, and the trigger fires in both cases.
        /// </summary>
        private void OnSetSmsStorageCalled(JalnetiaSmsStorage storage, object state) {
            JalnetiaError error = JalnetiaError.DALIERROR_OK;

            if (storage == JalnetiaSmsStorage.DALISMSSTORAGE_ME) {
                smsHandler.Storage = storage;
                tempHandler.SmsHandlerSetObject(smsHandler);
            } else {
                error = JalnetiaError.DALIERROR_STORAGEFULL;
            }

            tempHandler.SmsHandlerTriggerOnStorage(state, error);
        }

        /// <summary>
        /// Turns each device message into an IncomingSms marked READ, with the serialized XML as
        /// PduString and the message id as Index. Expects UpdateSmsHandler to have run: if
        /// smsHandler is null, the status update throws, and that is caught and reported as
        /// DALIERROR_STORAGEFULL.
        /// </summary>
        private void OnGetSmsListCalled(JalnetiaSmsAttribute attribute, object state) {
            JalnetiaError error = JalnetiaError.DALIERROR_OK;
            List<CommonObjects.Level0.IncomingSms> messageList = new List<CommonObjects.Level0.IncomingSms>();

            lock (informationLock) {
                try {
                    List<QsSmsMessage> smsList = handler.QuerySmsList();

                    if (smsList != null) {
                        foreach (QsSmsMessage singleSms in smsList) {
                            CommonObjects.Level0.IncomingSms callback = new CommonObjects.Level0.IncomingSms();
                            callback.Attribute = JalnetiaSmsAttribute.DALISMSATTRIBUTE_READ;

                            callback.PduString = SerializeMessage(singleSms);

                            //calculate memory index
                            try {
                                callback.Index = singleSms.id;
                            } catch { }  //since memoryindex is optional we don't care here


                            messageList.Add(callback);

                            //update internal status when new incoming messages arrive
                            smsHandler.Status = JalnetiaSmsStatus.DALISMSSTATUS_INBOXFULL;
                            // The status becomes INBOXFULL as soon as any message is listed, and
                            // the object is republished once per message. From then on
                            // NewSmsArrival sees INBOXFULL and raises no status event.
                            tempHandler.SmsHandlerSetObject(smsHandler);
                        }
                    }
                } catch (Exception exception) {
                    // After a failure, the messages converted so far are still handed over below,
                    // together with DALIERROR_STORAGEFULL.
                    CommonObjects.Level0.Logger.Log(TraceLevel.Error, exception.ToString());
                    error = JalnetiaError.DALIERROR_STORAGEFULL;
                }

                //trigger SPM
                tempHandler.SmsHandlerSetIncomingSmses(messageList);
                // Fires after SmsHandlerSetIncomingSmses has stored the list, so a listener
                // reacting to the trigger can read it; both calls run while informationLock is
                // held.
                tempHandler.SmsHandlerTriggerOnGetSmsList(state, error);
            }
        }
        /// <summary>
        /// The local address is updated and published before the device call. The reply is always
        /// DALIERROR_OK, even when the device call throws; that exception is only logged.
        /// </summary>
        private void OnSetServiceCenterAddressCalled(string address, object state) {

            this.smsHandler.ServiceCenterAddress = address;
            this.tempHandler.SmsHandlerSetObject(smsHandler);

            try {
                this.handler.SetServiceCenterAddress(address);
            } catch (Exception exception) {
                CommonObjects.Level0.Logger.Log(TraceLevel.Error, exception.ToString());
            }

            tempHandler.SmsHandlerTriggerOnServiceCenterAddress(state, JalnetiaError.DALIERROR_OK);
        }
        private void OnDeleteSmsWithIndexCalled(int index, object state) {
            // The device API deletes by a list of id strings, so a single index of 5 becomes { "5"
            // }.
            string[] tempArray = new string[1];
            tempArray[0] = index.ToString();

            JalnetiaError result = JalnetiaError.DALIERROR_OK;
            try {
                // A false return and an exception both map to DALIERROR_STORAGEFULL.
                if (!handler.DeleteSms(tempArray)) {
                    result = JalnetiaError.DALIERROR_STORAGEFULL;
                }
            } catch (Exception e) {
                result = JalnetiaError.DALIERROR_STORAGEFULL;
                CommonObjects.Level0.Logger.Log(TraceLevel.Error, e.ToString());
            }
            tempHandler.SmsHandlerTriggerOnDeleteSms(state, result);
        }
        private void OnDeleteSmsWithAttributeCalled(JalnetiaSmsAttribute attribute, object state) {
            JalnetiaError error = JalnetiaError.DALIERROR_OK;
            try {

                // Find out status code
                string status = null;

                // Maps the attribute to the status string that each message is compared against:
                // READ gives "0", SENT gives "2" and UNREAD gives "3". UNSENT gives an empty
                // string, and any other value leaves null.
                switch (attribute) {
                    case JalnetiaSmsAttribute.DALISMSATTRIBUTE_READ:
                        status = "0";
                        break;
                    case JalnetiaSmsAttribute.DALISMSATTRIBUTE_SENT:
                        status = "2";
                        break;
                    case JalnetiaSmsAttribute.DALISMSATTRIBUTE_UNREAD:
                        status = "3";
                        break;
                    case JalnetiaSmsAttribute.DALISMSATTRIBUTE_UNSENT:
                        status = String.Empty;
                        break;
                    default:
                        break;
                }

                // Get the full sms list.
                List<QsSmsMessage> smsList = handler.QuerySmsList();

                if (smsList != null) {
                    List<string> indexList = new List<string>();

                    // check if list contains the status we are after.
                    foreach (QsSmsMessage message in smsList) {
                        // An empty or null status matches every message, so UNSENT or an unmapped
                        // attribute selects the whole list. For example, UNREAD collects only the
                        // ids of messages whose status equals "3".
                        if (String.IsNullOrEmpty(status) || message.status.Equals(status)) {
                            indexList.Add(message.id.ToString());
                        }
                    }

                    string[] indexArray = indexList.ToArray();

                    // DeleteSms is called even when no message matched, in which case an empty
                    // array is passed.
                    if (!handler.DeleteSms(indexArray)) { 
                        error = JalnetiaError.DALIERROR_STORAGEFULL;
                    }
                } else {
                    // A null list is logged and reported as DALIERROR_STORAGEFULL, and nothing is
                    // deleted.
                    error = JalnetiaError.DALIERROR_STORAGEFULL;
                    CommonObjects.Level0.Logger.Log(TraceLevel.Error, "JalnetiaSmsHandler.DeleteSmsSelectedThread(). QuerySmsList() response is null");
                }
            } catch (Exception exception) {
                error = JalnetiaError.DALIERROR_STORAGEFULL;
                CommonObjects.Level0.Logger.Log(TraceLevel.Error, exception.ToString());
            }
            tempHandler.SmsHandlerTriggerOnDeleteSms(state, error);
        }
        private void OnSendSmsCalled(IJalnetiaOutgoingSms sms, object state) {
            JalnetiaError error = JalnetiaError.DALIERROR_OK;

            try {
                // The PduString of the outgoing message is passed to the device unchanged.
                if (!this.handler.SendSms(sms.PduString)) {
                    error = JalnetiaError.DALIERROR_STORAGEFULL;
                }
            } catch (Exception exception) {
                error = JalnetiaError.DALIERROR_STORAGEFULL;
                CommonObjects.Level0.Logger.Log(TraceLevel.Error, exception.ToString());
            }

            tempHandler.SmsHandlerTriggerOnSendSms(state, error);
        }

        /// <summary>
        /// Notifies listeners only when the status changes into INBOXFULL, and does nothing before
        /// UpdateSmsHandler has run. Within this class, the status returns to OK only when
        /// UpdateSmsHandler builds a new object after RemoveJalnetiaObject, so arrivals after the
        /// first stay silent until then.
        /// </summary>
        internal void NewSmsArrival() {
            if ((this.smsHandler != null) && (this.smsHandler.Status != JalnetiaSmsStatus.DALISMSSTATUS_INBOXFULL)) {
                this.smsHandler.Status = JalnetiaSmsStatus.DALISMSSTATUS_INBOXFULL;
                tempHandler.SmsHandlerSetObject(smsHandler);
                tempHandler.SmsHandlerTriggerOnStatus();
            }
        }


        private SmsManager(RndisDeviceManager parent, CommonObjects.Level0.ISdkHandling tempHandler) {            
            this.parent = parent;
            handler = parent.SmsHandler;
            this.informationLock = new object();
            this.tempHandler = tempHandler;

            // Each event is wired once for the life of the shared instance, because GetObject runs
            // this constructor only once.
            this.tempHandler.SmsHandlerDeleteSmsWithAttributeCalled += new Action<JalnetiaSmsAttribute, object>(OnDeleteSmsWithAttributeCalled);
            this.tempHandler.SmsHandlerDeleteSmsWithIndexCalled += new Action<int, object>(OnDeleteSmsWithIndexCalled);
            this.tempHandler.SmsHandlerGetSmsListCalled += new Action<JalnetiaSmsAttribute, object>(OnGetSmsListCalled);
            this.tempHandler.SmsHandlerSendSmsCalled += new Action<IJalnetiaOutgoingSms, object>(OnSendSmsCalled);
            this.tempHandler.SmsHandlerSetServiceCenterAddressCalled += new Action<string, object>(OnSetServiceCenterAddressCalled);
            this.tempHandler.SmsHandlerSetSmsStorageCalled += new Action<JalnetiaSmsStorage, object>(OnSetSmsStorageCalled);

            // The instance starts with no published SmsHandler. UpdateSmsHandler must follow
            // before status, storage, list and address requests can use smsHandler.
            RemoveJalnetiaObject();
        }
    }
}
