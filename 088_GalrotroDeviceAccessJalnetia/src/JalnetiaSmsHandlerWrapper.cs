/*
 * Forwards the SMS functions of one attached SDK SMS handler and relays its callbacks to static
 * events. The AttachedSmsHandler setter moves the six internal callbacks from the old handler to
 * the new one under a single lock. It raises OnAttachedHandler only after a non-null handler has
 * just been attached. Request methods check their arguments first and then take the same lock, so
 * each request reaches the handler attached at that moment, and a detach waits for a running
 * request. Each SDK callback is logged, checked and passed on synchronously to the matching event,
 * and no exception reaches the SDK.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Galrotro.Jalnetia.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.DeviceAccess.Jalnetia
{
    ///<summary>
    /// This class provides Events and Methods of IJalnetiaSmsHandler
    ///</summary>
    internal static class JalnetiaSmsHandlerWrapper
    {
        #region Fields

        /// <summary>
        /// Log source for every request, callback and attach step; the lines are prefixed with
        /// ObjectName, as in "SmsHandler.SendSms: ...".
        /// </summary>
        private static readonly Logger logger =
            LoggerProvider.GetKnownLogger(KnownLoggerType.JalnetiaClient, "JalnetiaSdkWrapper");

        /// <summary>
        /// Prefix of the log lines and of the exception text built in CheckJalnetiaSmsHandler.
        /// </summary>
        private const string ObjectName = "SmsHandler";
        private const string ObjectIsMissing = "no JALNETIA SMS handler";
        private const string ListenersAreMissing = "no attached listeners";

        /// <summary>
        /// Holds the currently attached SMS handler; it is read and replaced only under
        /// jalnetiaSmsHandlerLock.
        /// </summary>
        private static IJalnetiaSmsHandler jalnetiaSmsHandler = null;
        /// <summary>
        /// Also held while a request runs on the handler, so the setter blocks until that call has
        /// returned.
        /// </summary>
        private static readonly object jalnetiaSmsHandlerLock = new object();

        #endregion

        #region Events

        /// <summary>
        /// Each event carries the values of one SDK callback once they pass
        /// CallbackParameterChecker. Both DeleteSms overloads answer through OnDeleteSms, and
        /// GetSmsList and SendSms answer through their own events. OnServiceCenterAddress, OnStatus
        /// and OnStorage have no request method in this class.
        /// </summary>
        internal static event Action<IJalnetiaRequestResult> OnDeleteSms;
        internal static event Action<IList<IJalnetiaIncomingSms>, IJalnetiaRequestResult> OnGetSmsList;
        internal static event Action<IJalnetiaRequestResult> OnSendSms;
        internal static event Action<string, IJalnetiaRequestResult> OnServiceCenterAddress;
        internal static event Action<JalnetiaSmsStatus> OnStatus;
        internal static event Action<JalnetiaSmsStorage, IJalnetiaRequestResult> OnStorage;

        /// <summary>
        /// Raised after a new SMS handler is attached, outside the lock, so listeners can read its
        /// status and send the first requests.
        /// </summary>
        internal static event Action OnAttachedHandler;

        #endregion

        #region Properties

        ///<summary>
        /// The attached IJalnetiaSmsHandler; null detaches.
        ///</summary>
        internal static IJalnetiaSmsHandler AttachedSmsHandler
        {
            get
            {
                // The setter clears the field and sets it again inside this lock, so a reader
                // never sees the moment between detach and attach.
                lock (jalnetiaSmsHandlerLock)
                {
                    return jalnetiaSmsHandler;
                }
            }
            set
            {
                lock (jalnetiaSmsHandlerLock)
                {
                    // Assigning the handler that is already attached is a no-op, so its events are
                    // not subscribed a second time.
                    if ((jalnetiaSmsHandler != null) && (value != null) && (jalnetiaSmsHandler == value))
                    {
                        // Returning here leaves the whole setter, so OnAttachedHandler is not
                        // raised either.
                        return;
                    }

                    // The old subscriptions are removed first, so a replaced handler can no longer
                    // raise this wrapper's events.
                    if (jalnetiaSmsHandler != null)
                    {
                        jalnetiaSmsHandler.OnDeleteSms -= OnDeleteSmsIntern;
                        jalnetiaSmsHandler.OnGetSmsList -= OnGetSmsListIntern;
                        jalnetiaSmsHandler.OnSendSms -= OnSendSmsIntern;
                        jalnetiaSmsHandler.OnServiceCenterAddress -= OnServiceCenterAddressIntern;
                        jalnetiaSmsHandler.OnStatus -= OnStatusIntern;
                        jalnetiaSmsHandler.OnStorage -= OnStorageIntern;
                        jalnetiaSmsHandler = null;

                        logger.Log(TraceLevel.Verbose, "Old IJalnetiaSmsHandler is detached");
                    }

                    jalnetiaSmsHandler = value;
                    // A null value only detaches: this return leaves the setter while still inside
                    // the lock, so OnAttachedHandler is not raised.
                    if (jalnetiaSmsHandler == null)
                    {
                        return;
                    }

                    jalnetiaSmsHandler.OnDeleteSms += OnDeleteSmsIntern;
                    jalnetiaSmsHandler.OnGetSmsList += OnGetSmsListIntern;
                    jalnetiaSmsHandler.OnSendSms += OnSendSmsIntern;
                    jalnetiaSmsHandler.OnServiceCenterAddress += OnServiceCenterAddressIntern;
                    jalnetiaSmsHandler.OnStatus += OnStatusIntern;
                    jalnetiaSmsHandler.OnStorage += OnStorageIntern;

                    logger.Log(TraceLevel.Verbose, "New IJalnetiaSmsHandler is attached");
                }

                // Raised after the lock is released, so listeners may call the request methods,
                // which take the same lock. It runs on the setter's thread and inside any lock the
                // caller still holds.
                DelegateHandlerProvider.SyncInvoke(OnAttachedHandler);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Throws if no handler is attached; callers hold jalnetiaSmsHandlerLock.
        /// </summary>
        private static void CheckJalnetiaSmsHandler(string functionName)
        {
            // Example: calling SendSms with nothing attached throws ApplicationException with the
            // text "SmsHandler.SendSms: no JALNETIA SMS handler".
            if (jalnetiaSmsHandler != null)
            {
                return;
            }

            string message = string.Format("{0}.{1}: {2}", ObjectName, functionName, ObjectIsMissing);
            throw new ApplicationException(message);
        }

        ///<summary>
        /// Sends one PDU (or plain-text message). Wait for OnSendSms.
        ///</summary>
        internal static void SendSms(IJalnetiaOutgoingSms sms, CallState state)
        {
            // The log line comes before the checks, so rejected calls are logged too. The checks
            // run before the lock, so bad arguments throw without waiting for it.
            logger.Log(TraceLevel.Info, "{0}.SendSms: sms={1}; state={2}", ObjectName, SdkConvert.ToString(sms), SdkConvert.StateToString(state));
            FunctionParameterChecker.CheckState(state);
            FunctionParameterChecker.CheckOutgoingSms(sms);

            lock (jalnetiaSmsHandlerLock)
            {
                // The check and the call share one lock hold, so the handler cannot be detached
                // between them.
                CheckJalnetiaSmsHandler("SendSms");
                jalnetiaSmsHandler.SendSms(sms, state);
            }
        }

        ///<summary>
        /// Gets the stored messages with the given attribute. Wait for OnGetSmsList.
        ///</summary>
        internal static void GetSmsList(JalnetiaSmsAttribute attribute, CallState state)
        {
            logger.Log(TraceLevel.Info, "{0}.GetSmsList: attribute={1}; state={2}", ObjectName, attribute, SdkConvert.StateToString(state));
            FunctionParameterChecker.CheckState(state);
            FunctionParameterChecker.CheckSmsAttribute(attribute);

            lock (jalnetiaSmsHandlerLock)
            {
                CheckJalnetiaSmsHandler("GetSmsList");
                jalnetiaSmsHandler.GetSmsList(attribute, state);
            }
        }

        ///<summary>
        /// Deletes the stored messages with the given attribute. Wait for OnDeleteSms.
        ///</summary>
        internal static void DeleteSmsWithAttribute(JalnetiaSmsAttribute attribute, CallState state)
        {
            // This overload is logged and checked under the name DeleteSms, like the index
            // overload, so both read alike in the log and in the exception text.
            logger.Log(TraceLevel.Info, "{0}.DeleteSms: attribute={1}; state={2}", ObjectName, attribute, SdkConvert.StateToString(state));
            FunctionParameterChecker.CheckState(state);
            FunctionParameterChecker.CheckSmsAttribute(attribute);

            lock (jalnetiaSmsHandlerLock)
            {
                CheckJalnetiaSmsHandler("DeleteSms");
                jalnetiaSmsHandler.DeleteSms(attribute, state);
            }
        }

        ///<summary>
        /// Deletes the message stored at index. Wait for OnDeleteSms.
        ///</summary>
        internal static void DeleteSms(int index, CallState state)
        {
            logger.Log(TraceLevel.Info, "{0}.DeleteSms: index={1}; state={2}", ObjectName, index, SdkConvert.StateToString(state));
            FunctionParameterChecker.CheckState(state);
            FunctionParameterChecker.CheckSmsIndex(index);

            lock (jalnetiaSmsHandlerLock)
            {
                CheckJalnetiaSmsHandler("DeleteSms");
                jalnetiaSmsHandler.DeleteSms(index, state);
            }
        }

        /// <summary>
        /// The callbacks below run on the SDK's thread: every exception is logged and swallowed,
        /// and a value that fails its check is dropped.
        /// </summary>
        private static void OnDeleteSmsIntern(IJalnetiaRequestResult result)
        {
            try
            {
                logger.Log(TraceLevel.Info, "{0}.OnDeleteSmsIntern: result={1}", ObjectName, SdkConvert.ToString(result));
                // A result that fails the check never reaches a listener, so the caller waiting
                // for OnDeleteSms gets no event for that request.
                if (!CallbackParameterChecker.IsCorrectRequestResult(result))
                {
                    return;
                }

                WarnIfNoListeners(OnDeleteSms, "OnDeleteSmsIntern");
                DelegateHandlerProvider.SyncInvoke(OnDeleteSms, result);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        private static void OnGetSmsListIntern(IList<IJalnetiaIncomingSms> smsList, IJalnetiaRequestResult result)
        {
            try
            {
                logger.Log(TraceLevel.Info, "{0}.OnGetSmsListIntern: smsList={1}; result={2}", ObjectName, SdkConvert.ToString(smsList), SdkConvert.ToString(result));
                // Both values must pass. With || the result is not checked once the list has
                // failed.
                if (!CallbackParameterChecker.IsCorrectIncomingSmsList(smsList) || !CallbackParameterChecker.IsCorrectRequestResult(result))
                {
                    return;
                }

                WarnIfNoListeners(OnGetSmsList, "OnGetSmsListIntern");
                DelegateHandlerProvider.SyncInvoke(OnGetSmsList, smsList, result);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        private static void OnSendSmsIntern(IJalnetiaRequestResult result)
        {
            try
            {
                logger.Log(TraceLevel.Info, "{0}.OnSendSmsIntern: result={1}", ObjectName, SdkConvert.ToString(result));
                if (!CallbackParameterChecker.IsCorrectRequestResult(result))
                {
                    return;
                }

                WarnIfNoListeners(OnSendSms, "OnSendSmsIntern");
                DelegateHandlerProvider.SyncInvoke(OnSendSms, result);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        private static void OnServiceCenterAddressIntern(string address, IJalnetiaRequestResult result)
        {
            try
            {
                logger.Log(TraceLevel.Info, "{0}.OnServiceCenterAddressIntern: address={1}; result={2}", ObjectName, address, SdkConvert.ToString(result));
                // The address and the result must both pass, and the address is checked first.
                if (!CallbackParameterChecker.IsCorrectAddress(address) || !CallbackParameterChecker.IsCorrectRequestResult(result))
                {
                    return;
                }

                WarnIfNoListeners(OnServiceCenterAddress, "OnServiceCenterAddressIntern");
                DelegateHandlerProvider.SyncInvoke(OnServiceCenterAddress, address, result);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// This is an unsolicited callback: no request method of this class leads here, and there
        /// is no request result to check.
        /// </summary>
        private static void OnStatusIntern(JalnetiaSmsStatus status)
        {
            try
            {
                logger.Log(TraceLevel.Info, "{0}.OnStatusIntern: status={1}", ObjectName, status);
                if (!CallbackParameterChecker.IsCorrectStatus(status))
                {
                    return;
                }

                WarnIfNoListeners(OnStatus, "OnStatusIntern");
                DelegateHandlerProvider.SyncInvoke(OnStatus, status);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        private static void OnStorageIntern(JalnetiaSmsStorage storage, IJalnetiaRequestResult result)
        {
            try
            {
                logger.Log(TraceLevel.Info, "{0}.OnStorageIntern: storage={1}; result={2}", ObjectName, storage, SdkConvert.ToString(result));
                // The storage value and the result must both pass before OnStorage is raised.
                if (!CallbackParameterChecker.IsCorrectStorage(storage) || !CallbackParameterChecker.IsCorrectRequestResult(result))
                {
                    return;
                }

                WarnIfNoListeners(OnStorage, "OnStorageIntern");
                DelegateHandlerProvider.SyncInvoke(OnStorage, storage, result);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// A missing listener is only logged; the invoke still follows with a null delegate.
        /// </summary>
        private static void WarnIfNoListeners(Delegate listeners, string functionName)
        {
            // An event field is null when no listener is subscribed, and this is what the test
            // relies on.
            if (listeners == null)
            {
                logger.Log(TraceLevel.Warning, "{0}.{1}: {2}", ObjectName, functionName, ListenersAreMissing);
            }
        }

        #endregion
    }
}
