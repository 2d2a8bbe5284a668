using System;
using System.Diagnostics;
using Galrotro.Jalnetia.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.DeviceAccess.Jalnetia
{   ///<summary>
    /// This class provides Events and Methods of IJalnetiaUssdCommands
    ///</summary>
    internal static class JalnetiaUssdCommandsWrapper
    {
        #region Fields

        /// <summary>
        /// Shared logger for this wrapper; every send, every response and every exception caught in
        /// the callback is written here.
        /// </summary>
        private static readonly Logger logger =
            LoggerProvider.GetKnownLogger(KnownLoggerType.JalnetiaSdkWrapper_CqAgent, "JalnetiaSdkWrapper");

        private const string ObjectName = "UssdCommands";
        /// <summary>
        /// Holds the currently attached USSD command object; it is read and replaced only under
        /// jalnetiaUssdCommandsLock.
        /// </summary>
        private static IJalnetiaUssdCommands jalnetiaUssdCommands = null;

        private const string ObjectIsMissing = "no JALNETIA USSD commands";
        private const string ListenersAreMissing = "no attached listeners";

        /// <summary>
        /// Guards jalnetiaUssdCommands so that attaching, detaching and sending cannot interleave.
        /// </summary>
        private static readonly object jalnetiaUssdCommandsLock = new object();

        #endregion
        // ================================================================================
        #region Events

        ///<summary>
        /// An event raised after USSD command has been sent.
        /// (-> executed !-)
        /// Parameters: 
        ///  - the command's response (String)
        ///  - the command's request result (IJalnetiaRequestResult)
        ///</summary>
        internal static event Action<string, IJalnetiaRequestResult> OnSendUssdCommand;

        #endregion
        // ================================================================================
        #region Properties

        ///<summary>
        /// The attached IJalnetiaUssdCommands.
        ///</summary>
        internal static IJalnetiaUssdCommands AttachedUssdCommands
        {
            get
            {
                // The field is copied under the lock so the caller gets one consistent reference,
                // though it may be replaced right after the getter returns.
                IJalnetiaUssdCommands result = null;
                lock (jalnetiaUssdCommandsLock)
                {
                    result = jalnetiaUssdCommands;
                }
                return result;
            }
            set
            {
                lock (jalnetiaUssdCommandsLock)
                {
                    // Assigning the object that is already attached is a no-op, so its handler is
                    // not subscribed a second time.
                    if ((jalnetiaUssdCommands != null) && (value != null)
                        && (jalnetiaUssdCommands == value))
                    {   // It is the same, no need to change anything
                        return;
                    }

                    // The old object is unsubscribed before the new one is stored, so responses
                    // from a replaced object no longer reach the listeners.
                    if (jalnetiaUssdCommands != null)
                    {   // Detach old IJalnetiaUssdCommands
                        jalnetiaUssdCommands.OnSendUssdCommand -= OnSendUssdCommandIntern;
                        jalnetiaUssdCommands = null;

                        logger.Log(TraceLevel.Verbose, "Old IJalnetiaUssdCommands are detached");
                    }

                    jalnetiaUssdCommands = value;
                    // Assigning null only detaches; no handler is subscribed.
                    if (jalnetiaUssdCommands == null)
                    {   // Nothing to do
                        return;
                    }

                    // Attach new listener
                    jalnetiaUssdCommands.OnSendUssdCommand += OnSendUssdCommandIntern;

                    logger.Log(TraceLevel.Verbose, "New IJalnetiaUssdCommands are attached");
                }
            }
        }

        #endregion
        // ================================================================================
        #region Methods

        private static void CheckJalnetiaUssdCommands(string functionName)
        {
            // Callers hold jalnetiaUssdCommandsLock, so the field cannot change between this check and
            // its use.
            if (jalnetiaUssdCommands != null)
            {
                return;
            }

            string msg = string.Format("{0}.{1}: {2}", ObjectName, functionName, ObjectIsMissing);
            throw new ApplicationException(msg);
        }

        ///<summary>
        /// Sends an USSD command.
        /// (-> executed !-)
        ///</summary>
        ///
        /// <param name="ussdCommand">
        /// The command. It is required and must not be empty.
        ///</param>
        ///
        /// <param name="state">
        /// An arbitrary object. It is passed back with the resp. event.
        /// It is required (not null).
        ///</param>
        ///
        /// <exception cref="System.ArgumentNullException">
        /// One or more required arguments are null.
        ///</exception>
        ///
        /// <exception cref="System.ArgumentException">
        /// One or more arguments do not meet their requirements.
        ///</exception>
        ///
        /// <exception cref="System.ApplicationException">
        /// There is no attached IJalnetiaUssdCommands.
        /// Use AttachedUssdCommands to attach IJalnetiaUssdCommands.
        ///</exception>
        internal static void SendUssdCommand(string ussdCommand, CallState state)
        {
            // The state is logged before it is checked, so a call rejected for a null state is
            // still traced.
            string callState = SdkConvert.StateToString(state);
            logger.Log(TraceLevel.Info,
                       "{0}.SendUssdCommand: state={1}",
                       ObjectName, callState);

            // Arguments are checked before the lock is taken, so invalid input fails with an
            // argument exception without waiting on a concurrent attach or send.
            FunctionParameterChecker.CheckState(state);
            FunctionParameterChecker.CheckUssdCommand(ussdCommand);

            lock (jalnetiaUssdCommandsLock)
            {
                // Checked inside the same lock as the send, so the object cannot be detached
                // between the check and the call.
                CheckJalnetiaUssdCommands("SendUssdCommand");
                jalnetiaUssdCommands.SendUssdCommand(ussdCommand, state);
            }
        }

        ///<summary>
        /// Calls the function which listeners are attached in event OnSendUssdCommand (->invokes the listeners !-).
        ///</summary>
        private static void OnSendUssdCommandIntern(string response, IJalnetiaRequestResult result)
        {
            // Everything is caught and logged here, so an exception never propagates back into the
            // attached object that raised the event.
            try
            {
                string resultType = SdkConvert.ToString(result);
                logger.Log(TraceLevel.Info,
                           "{0}.OnSendUssdCommandIntern: response={1}; result={2}",
                           ObjectName, response, resultType);

                // A response or result that fails the callback checks is dropped, so listeners
                // only ever see values that passed both checks.
                bool isChecked = CallbackParameterChecker.IsCorrectResponse(response)
                             && CallbackParameterChecker.IsCorrectRequestResult(result);
                if (!isChecked)
                {   // check failed
                    return;
                }

                // A missing listener is only logged as a warning; the call to SyncInvoke still
                // follows with a null delegate.
                if (OnSendUssdCommand == null)
                {
                    logger.Log(TraceLevel.Warning, "{0}.OnSendUssdCommandIntern: {1}",
                               ObjectName, ListenersAreMissing);
                }

                DelegateHandlerProvider.SyncInvoke(OnSendUssdCommand, response, result);
            }
            catch (Exception e)
            {
                logger.Log(TraceLevel.Error, e);
            }
        }

        #endregion
    }
}
