/*
 * Passes USSD requests and replies between callers of IL1UssdCommands and the static
 * JalnetiaUssdCommandsWrapper through one shared instance. SendUssdCommand records a unique call
 * state and hands the command to the wrapper; the wrapper's OnSendUssdCommand callback removes
 * that state, checks the result and raises ValidReceivedCommand with the parsed reply.
 * SetCurrentUssdCommands attaches the device's SDK object and reports whether one exists. Events
 * are raised through the delegate handler's AsyncInvoke.
 */
using System;
using Galrotro.Base.Contracts;
using Galrotro.Jalnetia.Contracts;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;


namespace Galrotro.DeviceAccess.Jalnetia
{
    internal class UssdCommands : IL1UssdCommands
    {
        private readonly IL0DelegateHandler delegateHandler;
        private readonly Logger logger;
        private readonly CallStates callStates;

        private static UssdCommands singleton = null;
        private static readonly object singletonLock = new object();


        /// <summary>
        /// Only the first call's delegateHandler is used; later arguments are ignored once the
        /// instance exists.
        /// </summary>
        internal static UssdCommands GetObject(IL0DelegateHandler delegateHandler)
        {
            lock (singletonLock)
            {
                if (singleton == null)
                {
                    singleton = new UssdCommands(delegateHandler);
                }

                return singleton;
            }
        }

        private UssdCommands(IL0DelegateHandler delegateHandler)
        {
            if (delegateHandler == null)
            {
                throw new ArgumentNullException("delegateHandler");
            }

            this.delegateHandler = delegateHandler;
            this.logger = LoggerProvider.GetKnownLogger(KnownLoggerType.JalnetiaClient, "JalnetiaClient");
            callStates = CallStates.GetObject();
            // The subscription is made in the constructor, which GetObject runs at most once, so
            // the static event holds a single handler.
            JalnetiaUssdCommandsWrapper.OnSendUssdCommand += UssdCommands_OnSendUssdCommand;
        }

        internal void SetCurrentUssdCommands(IJalnetiaUssdCommands ussdCommands)
        {
            logger.Log(System.Diagnostics.TraceLevel.Verbose, "SdkHandler.SetCurrentUssdCommands");
            JalnetiaUssdCommandsWrapper.AttachedUssdCommands = ussdCommands;

            bool deviceHasUssdCommands = (ussdCommands != null);
            // A null argument detaches the SDK object and reports false.
            delegateHandler.AsyncInvoke(DeviceHasUssdCommands, deviceHasUssdCommands);
        }

        #region IJalnetiaUssdCommands

        public bool SendUssdCommand(string command)
        {
            try
            {
                logger.Log(System.Diagnostics.TraceLevel.Info, "SdkHandler.SendUssdCommand");
                // Recorded before sending so that the reply callback can match it through
                // result.State.
                CallState state = callStates.InsertUniqueCallState("IJalnetiaUssdCommands.SendUssdCommand");
                JalnetiaUssdCommandsWrapper.SendUssdCommand(command, state);
                // True means the command was handed over, not that a reply arrived; any exception
                // is logged and returns false.
                return true;
            }
            catch (Exception ex)
            {
                logger.Log(System.Diagnostics.TraceLevel.Error, ex, "SendUssdCommand");
                return false;
            }
        }

        public event Action<bool> DeviceHasUssdCommands;

        public event Action<string, string, string> ValidReceivedCommand;

        public event Action<string> InvalidReceivedCommand;

        #endregion

        private void UssdCommands_OnSendUssdCommand(string response, IJalnetiaRequestResult result)
        {
            logger.Log(System.Diagnostics.TraceLevel.Verbose, "SdkHandlerEvents.UssdCommands_OnSendUssdCommand");

            // An unmatched state is only logged, and the reply is still processed.
            bool existingState = callStates.RemoveExistingCallState("IJalnetiaUssdCommands.OnSendUssdCommand", result.State);
            if (existingState == false)
            {
                logger.Log(System.Diagnostics.TraceLevel.Info, "Unexpected {0}", "IJalnetiaUssdCommands.OnSendUssdCommand");
            }

            // On an SDK error no event is raised.
            if (result.Error != JalnetiaError.Ok)
            {
                string m = string.Format("{0} returns {1}", "IJalnetiaUssdCommands.OnSendUssdCommand", result.Error);
                CallbackParameterChecker.LogJalnetiaSdkError(m);
                return;
            }

            // Splits on ," and ", into at most 4 pieces: 1,"Balance 5",15 gives "1", "Balance 5"
            // and "15". A reply without quotes gives one piece, raised with two empty strings;
            // extra separators leave 4 pieces and also take the else branch.
            string[] separator = { ",\"", "\"," };
            string[] response3 = response.Split(separator, 4, StringSplitOptions.None);

            if (response3.Length == 3)
            {
                logger.Log(System.Diagnostics.TraceLevel.Verbose, "UssdResponseOnJalnetia=" + response);
                delegateHandler.AsyncInvoke(ValidReceivedCommand, response3[0], response3[1], response3[2]);
                return;
            }
            else
            {
                logger.Log(System.Diagnostics.TraceLevel.Verbose, "UssdResponseOnJalnetia=" + response);
                delegateHandler.AsyncInvoke(ValidReceivedCommand, response3[0], String.Empty, String.Empty);
            }
        }
    }
}
