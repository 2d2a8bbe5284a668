/*
 * Routes SMS operations between the public JalnetiaSmsHandler wrapper and background workers, in
 * both directions. Each request method passes its argument to a helper that, under the lock,
 * checks that the caller is the current wrapper. The helper then logs and checks the arguments and
 * hands the matching event delegate to ParentFunctions.PerformThreadOperation. Trigger methods run
 * the other way: they build a JalnetiaRequestResult, read the current list, address, status or
 * storage under the lock, and call the wrapper's trigger method. Until SetObject receives a
 * non-null SmsHandler the wrapper is null, so every request and callback is logged as an invalid
 * object and dropped.
 */
using System;
using System.Collections.Generic;
using CommonObjects.Level0;
using Galrotro.Jalnetia.Contracts;

namespace CommonObjects.Level1
{
    /// <summary>
    /// Connects the SMS requests that come from the public JalnetiaSmsHandler object to background
    /// workers, and sends the worker results and status changes back to that object. All mutable
    /// state is read and written under informationLock.
    /// </summary>
    internal class SmsHandlerParent
    {
        #region Fields

        /// <summary>
        /// Passed as the module name to every log call made by this class.
        /// </summary>
        private const string ModuleName = "JalnetiaSmsHandler";

        /// <summary>
        /// Guards incomingSmses, jalnetiaSmsHandler and smsHandler; the Trigger helpers also hold
        /// it while calling into the wrapper, so those callbacks run under this lock.
        /// </summary>
        private readonly object informationLock;
        /// <summary>
        /// Received messages as last set by SetIncomingSmses; TriggerOnGetSmsList copies them out.
        /// </summary>
        private readonly List<IncomingSms> incomingSmses;

        /// <summary>
        /// Handed to the JalnetiaSmsHandler constructor when SetObject creates a new wrapper.
        /// </summary>
        private readonly SdkHandling parent;

        /// <summary>
        /// The wrapper given out by GetObject; null until SetObject gets a non-null SmsHandler, and
        /// matched by reference in IsCorrectChild.
        /// </summary>
        private JalnetiaSmsHandler jalnetiaSmsHandler;

        /// <summary>
        /// Source of the address, status and storage values that the callbacks report; those
        /// callbacks skip when it is null.
        /// </summary>
        private SmsHandler smsHandler;

        #endregion

        #region Public Methods

        /// <summary>
        /// Each request method only picks a helper by argument type and supplies the log name, the
        /// FunctionType and the event that the worker side will raise.
        /// </summary>
        internal void DeleteSms(JalnetiaSmsHandler child, JalnetiaSmsAttribute selected, object state)
        {
            FunctionWithAttributeAndState(child, selected, state, "DeleteSms", FunctionType.SmsHandlerDeleteSmsWithAttribute,
                DeleteSmsWithAttributeCalled);
        }

        /// <summary>
        /// Same operation as the overload above, but the message is picked by index, which
        /// CheckSmsIndex validates.
        /// </summary>
        internal void DeleteSms(JalnetiaSmsHandler child, int index, object state)
        {
            FunctionWithIndexAndState(child, index, state, "DeleteSms", FunctionType.SmsHandlerDeleteSmsWithIndex, DeleteSmsWithIndexCalled);
        }

        internal void GetSmsList(JalnetiaSmsHandler child, JalnetiaSmsAttribute selected, object state)
        {
            FunctionWithAttributeAndState(child, selected, state, "GetSmsList", FunctionType.SmsHandlerGetSmsList, GetSmsListCalled);
        }

        internal void SendSms(JalnetiaSmsHandler child, IJalnetiaOutgoingSms sms, object state)
        {
            FunctionWithSmsAndState(child, sms, state, "SendSms", FunctionType.SmsHandlerSendSms, SendSmsCalled);
        }

        internal void SetServiceCenterAddress(JalnetiaSmsHandler child, string address, object state)
        {
            FunctionWithAddressAndState(child, address, state, "SetServiceCenterAddress", FunctionType.SmsHandlerSetServiceCenterAddress,
                SetServiceCenterAddressCalled);
        }

        internal void SetSmsStorage(JalnetiaSmsHandler child, JalnetiaSmsStorage storage, object state)
        {
            FunctionWithStorageAndState(child, storage, state, "SetSmsStorage", FunctionType.SmsHandlerSetSmsStorage, SetSmsStorageCalled);
        }

        /// <summary>
        /// Each Trigger method wraps state and error into a JalnetiaRequestResult and picks the
        /// matching helper and CallbackType.
        /// </summary>
        internal void TriggerOnDeleteSms(object state, JalnetiaError error)
        {
            TriggerCallbackWithResult(state, error, "OnDeleteSms", CallbackType.SmsHandlerOnDeleteSms);
        }

        internal void TriggerOnGetSmsList(object state, JalnetiaError error)
        {
            TriggerCallbackWithSmsesAndResult(state, error, "OnGetSmsList", CallbackType.SmsHandlerOnGetSmsList);
        }

        internal void TriggerOnSendSms(object state, JalnetiaError error)
        {
            TriggerCallbackWithResult(state, error, "OnSendSms", CallbackType.SmsHandlerOnSendSms);
        }

        internal void TriggerOnServiceCenterAddress(object state, JalnetiaError error)
        {
            TriggerCallbackWithAddressAndResult(state, error, "OnServiceCenterAddress", CallbackType.SmsHandlerOnServiceCenterAddress);
        }

        /// <summary>
        /// Takes no result: the status reported is whatever smsHandler holds when this runs.
        /// </summary>
        internal void TriggerOnStatus()
        {
            TriggerCallbackWithStatus("OnStatus", CallbackType.SmsHandlerOnStatus);
        }

        internal void TriggerOnStorage(object state, JalnetiaError error)
        {
            TriggerCallbackWithStorageAndResult(state, error, "OnStorage", CallbackType.SmsHandlerOnStorage);
        }
        #endregion Public Functions

        #region Internal Methods

        /// <summary>
        /// Replaces the whole list rather than merging; passing null leaves it empty, so a later
        /// OnGetSmsList reports zero messages.
        /// </summary>
        internal void SetIncomingSmses(IEnumerable<IncomingSms> incomingSmses)
        {
            lock (informationLock)
            {
                this.incomingSmses.Clear();
                if (incomingSmses != null)
                {
                    this.incomingSmses.AddRange(incomingSmses);
                }
            }
        }

        /// <summary>
        /// Four cases: no wrapper and a handler creates a wrapper; a wrapper and a null handler
        /// drops it; both present updates the same wrapper; both null changes nothing.
        /// </summary>
        internal void SetObject(SmsHandler smsHandler)
        {
            lock (informationLock)
            {
                this.smsHandler = smsHandler;

                if (!IsCorrectJalnetiaObject() && this.smsHandler != null)
                {
                    jalnetiaSmsHandler = new JalnetiaSmsHandler(parent, this.smsHandler);
                }
                else if (IsCorrectJalnetiaObject() && this.smsHandler == null)
                {
                    // After this, calls from the discarded wrapper fail IsCorrectChild and are
                    // logged as invalid.
                    jalnetiaSmsHandler = null;
                }
                else if (this.smsHandler != null)
                {
                    // Updating in place keeps the same wrapper instance, so references callers
                    // already hold still pass IsCorrectChild.
                    jalnetiaSmsHandler.Update(this.smsHandler);
                }
            }
        }
        #endregion Internal Functions

        #region Internal Properties

        /// <summary>
        /// May return null, and the instance returned stops being accepted once SetObject replaces
        /// or clears it.
        /// </summary>
        internal JalnetiaSmsHandler GetObject()
        {
            lock (informationLock)
            {
                return jalnetiaSmsHandler;
            }
        }

        #endregion Internal Properties

        #region Private Methods

        private bool IsCorrectJalnetiaObject()
        {
            return jalnetiaSmsHandler != null;
        }

        /// <summary>
        /// Required by callbacks that read a value from smsHandler.
        /// </summary>
        private bool IsCorrectJalnetiaObjectAndInfoExists()
        {
            return IsCorrectJalnetiaObject() && smsHandler != null;
        }

        /// <summary>
        /// Reference comparison: any wrapper other than the current one is rejected, even one built
        /// around the same SmsHandler.
        /// </summary>
        private bool IsCorrectChild(JalnetiaSmsHandler child)
        {
            if (child == null || !IsCorrectJalnetiaObject()) return false;
            return jalnetiaSmsHandler == child;
        }

        /// <summary>
        /// The lock is held only for the caller check and released before logging, checking and
        /// dispatch. An invalid caller is logged and the call returns without an exception. The
        /// arguments are logged before the checkers run, so they reach the log whatever the
        /// checkers do with them.
        /// </summary>
        private void FunctionWithAttributeAndState(JalnetiaSmsHandler child, JalnetiaSmsAttribute attribute, object state, string functionName,
            FunctionType functionType, Delegate threadFunction)
        {
            lock (informationLock)
            {
                if (!IsCorrectChild(child))
                {
                    ParentFunctions.LogInvalidObject(ModuleName, functionName);
                    return;
                }
            }

            string stateAsString = SdkConvert.StateToString(state);
            ParentFunctions.LogParameters(ModuleName, functionName, "attribute={0}; state={1}", attribute, stateAsString);
            FunctionParameterChecker.CheckState(state);
            FunctionParameterChecker.CheckSmsAttribute(attribute);

            // The event's current delegate is passed along with the argument and state.
            ParentFunctions.PerformThreadOperation(functionType, threadFunction, attribute, state);
        }

        /// <summary>
        /// Same steps as FunctionWithAttributeAndState, with the index validated by CheckSmsIndex.
        /// </summary>
        private void FunctionWithIndexAndState(JalnetiaSmsHandler child, int index, object state, string functionName,
            FunctionType functionType, Delegate threadFunction)
        {
            lock (informationLock)
            {
                if (!IsCorrectChild(child))
                {
                    ParentFunctions.LogInvalidObject(ModuleName, functionName);
                    return;
                }
            }

            string stateAsString = SdkConvert.StateToString(state);
            ParentFunctions.LogParameters(ModuleName, functionName, "index={0}; state={1}", index, stateAsString);
            FunctionParameterChecker.CheckState(state);
            FunctionParameterChecker.CheckSmsIndex(index);

            ParentFunctions.PerformThreadOperation(functionType, threadFunction, index, state);
        }

        /// <summary>
        /// Same steps as the other request helpers, with the message validated by CheckOutgoingSms.
        /// </summary>
        private void FunctionWithSmsAndState(JalnetiaSmsHandler child, IJalnetiaOutgoingSms sms, object state, string functionName,
            FunctionType functionType, Delegate threadFunction)
        {
            lock (informationLock)
            {
                if (!IsCorrectChild(child))
                {
                    ParentFunctions.LogInvalidObject(ModuleName, functionName);
                    return;
                }
            }

            // The message is turned into a string for the log, because the format string expects
            // text.
            string smsAsString = SdkConvert.ToString(sms);
            string stateAsString = SdkConvert.StateToString(state);
            ParentFunctions.LogParameters(ModuleName, functionName, "sms={0}; state={1}", smsAsString, stateAsString);
            FunctionParameterChecker.CheckState(state);
            FunctionParameterChecker.CheckOutgoingSms(sms);

            ParentFunctions.PerformThreadOperation(functionType, threadFunction, sms, state);
        }

        /// <summary>
        /// Same steps as the other request helpers, with the address validated by
        /// CheckServiceCenterAddress.
        /// </summary>
        private void FunctionWithAddressAndState(JalnetiaSmsHandler child, string address, object state, string functionName,
            FunctionType functionType, Delegate threadFunction)
        {
            lock (informationLock)
            {
                if (!IsCorrectChild(child))
                {
                    ParentFunctions.LogInvalidObject(ModuleName, functionName);
                    return;
                }
            }

            string stateAsString = SdkConvert.StateToString(state);
            ParentFunctions.LogParameters(ModuleName, functionName, "address={0}; state={1}", address, stateAsString);
            FunctionParameterChecker.CheckState(state);
            FunctionParameterChecker.CheckServiceCenterAddress(address);

            ParentFunctions.PerformThreadOperation(functionType, threadFunction, address, state);
        }

        /// <summary>
        /// Same steps as the other request helpers, with the storage validated by CheckSmsStorage.
        /// </summary>
        private void FunctionWithStorageAndState(JalnetiaSmsHandler child, JalnetiaSmsStorage storage, object state, string functionName,
            FunctionType functionType, Delegate threadFunction)
        {
            lock (informationLock)
            {
                if (!IsCorrectChild(child))
                {
                    ParentFunctions.LogInvalidObject(ModuleName, functionName);
                    return;
                }
            }

            string stateAsString = SdkConvert.StateToString(state);
            ParentFunctions.LogParameters(ModuleName, functionName, "storage={0}; state={1}", storage, stateAsString);
            FunctionParameterChecker.CheckState(state);
            FunctionParameterChecker.CheckSmsStorage(storage);

            ParentFunctions.PerformThreadOperation(functionType, threadFunction, storage, state);
        }

        /// <summary>
        /// The result is checked and logged before the lock is taken; a result that fails the check
        /// is dropped with no log entry.
        /// </summary>
        private void TriggerCallbackWithResult(object state, JalnetiaError error, string functionName, CallbackType callbackType)
        {
            JalnetiaRequestResult result = new JalnetiaRequestResult(state, error);
            if (!CallbackParameterChecker.IsCorrectRequestResult(result)) return;
            string resultAsString = SdkConvert.ToString(result);
            ParentFunctions.LogParameters(ModuleName, functionName, "result={0}", resultAsString);

            lock (informationLock)
            {
                if (!IsCorrectJalnetiaObject())
                {
                    ParentFunctions.LogInvalidObject(ModuleName, functionName);
                    return;
                }

                // Only the delete and send callback types are handled here; any other type is
                // logged as invalid and nothing is triggered.
                switch (callbackType)
                {
                    case CallbackType.SmsHandlerOnDeleteSms:
                        jalnetiaSmsHandler.TriggerOnDeleteSms(result);
                        break;
                    case CallbackType.SmsHandlerOnSendSms:
                        jalnetiaSmsHandler.TriggerOnSendSms(result);
                        break;
                    default:
                        ParentFunctions.LogInvalidCallbackType(ModuleName, functionName, callbackType);
                        break;
                }
            }
        }

        /// <summary>
        /// Unlike TriggerCallbackWithResult, the result check happens inside the lock, after the
        /// wrapper check.
        /// </summary>
        private void TriggerCallbackWithSmsesAndResult(object state, JalnetiaError error, string functionName, CallbackType callbackType)
        {
            JalnetiaRequestResult result = new JalnetiaRequestResult(state, error);

            lock (informationLock)
            {
                if (!IsCorrectJalnetiaObject())
                {
                    ParentFunctions.LogInvalidObject(ModuleName, functionName);
                    return;
                }

                // Building a new list means the wrapper receives its own list object, so a later
                // SetIncomingSmses does not change the list already handed out.
                var incomingSmsesAsInterface = new List<IJalnetiaIncomingSms>();
                foreach (IncomingSms incomingSms in incomingSmses)
                {
                    incomingSmsesAsInterface.Add(incomingSms);
                }
                // If either the result or the list fails its check, the method returns without
                // logging or triggering.
                if (!CallbackParameterChecker.IsCorrectRequestResult(result) || !CallbackParameterChecker.IsCorrectIncomingSmsList(incomingSmsesAsInterface)) return;
                string smsListAsString = SdkConvert.ToString<IJalnetiaIncomingSms>(incomingSmsesAsInterface);
                string resultAsString = SdkConvert.ToString(result);
                ParentFunctions.LogParameters(ModuleName, functionName, "incomingSmses={0}; result={1}", smsListAsString, resultAsString);

                switch (callbackType)
                {
                    case CallbackType.SmsHandlerOnGetSmsList:
                        jalnetiaSmsHandler.TriggerOnGetSmsList(incomingSmsesAsInterface, result);
                        break;
                    default:
                        ParentFunctions.LogInvalidCallbackType(ModuleName, functionName, callbackType);
                        break;
                }
            }
        }

        /// <summary>
        /// Needs smsHandler as well as the wrapper, because the address reported is read from
        /// smsHandler when the callback runs.
        /// </summary>
        private void TriggerCallbackWithAddressAndResult(object state, JalnetiaError error, string functionName, CallbackType callbackType)
        {
            JalnetiaRequestResult result = new JalnetiaRequestResult(state, error);

            lock (informationLock)
            {
                if (!IsCorrectJalnetiaObjectAndInfoExists())
                {
                    ParentFunctions.LogInvalidObject(ModuleName, functionName);
                    return;
                }

                // This is the handler's current address, not necessarily the one passed to
                // SetServiceCenterAddress.
                string serviceCenterAddress = smsHandler.ServiceCenterAddress;
                if (!CallbackParameterChecker.IsCorrectRequestResult(result) || !CallbackParameterChecker.IsCorrectAddress(serviceCenterAddress)) return;
                string resultAsString = SdkConvert.ToString(result);
                ParentFunctions.LogParameters(ModuleName, functionName, "address={0}; result={1}", serviceCenterAddress, resultAsString);

                switch (callbackType)
                {
                    case CallbackType.SmsHandlerOnServiceCenterAddress:
                        jalnetiaSmsHandler.TriggerOnServiceCenterAddress(serviceCenterAddress, result);
                        break;
                    default:
                        ParentFunctions.LogInvalidCallbackType(ModuleName, functionName, callbackType);
                        break;
                }
            }
        }

        /// <summary>
        /// Has no state or error, so no request result is built; only the status is checked.
        /// </summary>
        private void TriggerCallbackWithStatus(string functionName, CallbackType callbackType)
        {
            lock (informationLock)
            {
                if (!IsCorrectJalnetiaObjectAndInfoExists())
                {
                    ParentFunctions.LogInvalidObject(ModuleName, functionName);
                    return;
                }

                JalnetiaSmsStatus status = smsHandler.Status;
                // A status that fails the check is dropped without logging.
                if (!CallbackParameterChecker.IsCorrectStatus(status)) return;
                ParentFunctions.LogParameters(ModuleName, functionName, "status={0}", status);

                switch (callbackType)
                {
                    case CallbackType.SmsHandlerOnStatus:
                        jalnetiaSmsHandler.TriggerOnStatus(status);
                        break;
                    default:
                        ParentFunctions.LogInvalidCallbackType(ModuleName, functionName, callbackType);
                        break;
                }
            }
        }

        /// <summary>
        /// Needs smsHandler because the storage reported is its current value, read under the lock.
        /// </summary>
        private void TriggerCallbackWithStorageAndResult(object state, JalnetiaError error, string functionName, CallbackType callbackType)
        {
            JalnetiaRequestResult result = new JalnetiaRequestResult(state, error);

            lock (informationLock)
            {
                if (!IsCorrectJalnetiaObjectAndInfoExists())
                {
                    ParentFunctions.LogInvalidObject(ModuleName, functionName);
                    return;
                }

                JalnetiaSmsStorage storage = smsHandler.Storage;
                // If either the result or the storage fails its check, the method returns without
                // logging or triggering.
                if (!CallbackParameterChecker.IsCorrectRequestResult(result) || !CallbackParameterChecker.IsCorrectStorage(storage)) return;
                string resultAsString = SdkConvert.ToString(result);
                ParentFunctions.LogParameters(ModuleName, functionName, "storage={0}; result={1}", storage, resultAsString);

                switch (callbackType)
                {
                    case CallbackType.SmsHandlerOnStorage:
                        jalnetiaSmsHandler.TriggerOnStorage(storage, result);
                        break;
                    default:
                        ParentFunctions.LogInvalidCallbackType(ModuleName, functionName, callbackType);
                        break;
                }
            }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// A null parent throws. The object starts with no wrapper and no handler, so every call is
        /// rejected until SetObject supplies a handler.
        /// </summary>
        internal SmsHandlerParent(SdkHandling parent)
        {
            if (parent == null) throw new ArgumentNullException("parent");
            this.parent = parent;

            informationLock = new object();
            incomingSmses = new List<IncomingSms>();
            jalnetiaSmsHandler = null;
            smsHandler = null;
        }

        #endregion

        #region Events

        /// <summary>
        /// Each event is passed as the thread function by its request method; its second parameter
        /// is the caller's state object.
        /// </summary>
        internal event SdkAction<JalnetiaSmsAttribute, object> DeleteSmsWithAttributeCalled;

        internal event SdkAction<int, object> DeleteSmsWithIndexCalled;

        internal event SdkAction<JalnetiaSmsAttribute, object> GetSmsListCalled;

        internal event SdkAction<IJalnetiaOutgoingSms, object> SendSmsCalled;

        internal event SdkAction<string, object> SetServiceCenterAddressCalled;

        internal event SdkAction<JalnetiaSmsStorage, object> SetSmsStorageCalled;
        #endregion
    }
}
