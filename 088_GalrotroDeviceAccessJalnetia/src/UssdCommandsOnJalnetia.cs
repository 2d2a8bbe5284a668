#region Using Directives

using System;
using System.Diagnostics;
using System.Text;
using Galrotro.Base.Contracts;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.Jalnetia.Contracts;
using Galrotro.LogEngine;

#endregion

namespace Galrotro.DeviceAccess.Jalnetia
{
    /// <summary>
    /// Implementation class which expose the IL1UssdCommand-Interface for the
    /// Jalnetia communication. 
    /// AsyncInvokeMarshal: All callbacks from the Jalnetia-SDK will come synchrone.
    /// This class dispatch the callback on the defined IL0DelegateHandler.
    /// </summary> 
    internal class UssdCommandsOnJalnetia : IL1UssdCommands
    {
        /// <summary>
        /// Singleton instance of this class
        /// </summary>
        private static UssdCommandsOnJalnetia singleton = null;

        /// <summary>
        /// Object used for locking in a multi thread environment. 
        /// </summary>
        private static readonly Object singletonLock = new Object();
        /// <summary>
        /// Handler used to dispatch the notifications.
        /// GetObject passes it as a parameter to the CTOR of the single instance.
        /// This will avoid race conditions at SdkHandler.GetSdkHandler
        /// </summary>
        private readonly IL0DelegateHandler delegateHandler;

        /// <summary>
        /// Logger
        /// </summary>
        private readonly Logger logger;

        /// <summary>
        /// Gets / checks result in multithreaded environment
        /// </summary>
        private readonly CallStates callStates;

        /// <summary>
        /// Gets this static friend object within our internal object hierarchy
        /// </summary> 
        /// <returns>UssdCommandsOnJalnetia</returns>
        internal static UssdCommandsOnJalnetia GetObject(IL0DelegateHandler delegateHandler)
        {
            lock (singletonLock)
            {
                // Only the first caller's delegateHandler is used. Later arguments are ignored
                // once the instance exists.
                if (singleton == null)
                {
                    singleton = new UssdCommandsOnJalnetia(delegateHandler);
                }

                return singleton;
            }
        }

        /// <summary>
        /// CTOR
        /// </summary>
        /// <param name="delegateHandler">Handler used to dispatch the notifications</param>
        private UssdCommandsOnJalnetia(IL0DelegateHandler delegateHandler)
        {
            if (delegateHandler == null)
            {
                throw new ArgumentNullException("delegateHandler");
            }

            this.delegateHandler = delegateHandler;

            this.logger = LoggerProvider.GetKnownLogger(KnownLoggerType.JalnetiaClient, "JalnetiaClient");
            this.callStates = CallStates.GetObject();

            // The handler is attached once, from the single instance, so each SDK answer is
            // handled one time.
            JalnetiaUssdCommandsWrapper.OnSendUssdCommand += new Action<string, IJalnetiaRequestResult>(this.UssdCommands_OnSendUssdCommand);
        }

        #region IL1UssdCommands Members

        /// <summary>
        /// Sets the current ussd commands class instance
        /// </summary> 
        internal void SetCurrentUssdCommands(IJalnetiaUssdCommands ussdCommands)
        {
            this.logger.Log(TraceLevel.Verbose, "SdkHandler.SetCurrentUssdCommands");
            JalnetiaUssdCommandsWrapper.AttachedUssdCommands = ussdCommands;

            // Listeners learn availability from whether an instance was attached. Passing null
            // reports false.
            bool value = (ussdCommands != null);

            //Notification 
            delegateHandler.AsyncInvoke<bool>(DeviceHasUssdCommands, value);
        }


        /// <summary>
        /// Send a ussd command
        /// </summary>
        /// <param name="command"></param>
        /// <returns>true: ok, false: error</returns>
        public bool SendUssdCommand(string command)
        {
            try
            {
                this.logger.Log(TraceLevel.Info, "SdkHandler.SendUssdCommand");

                // The call state is registered before the SDK call, so the callback can find and
                // remove it even if it fires synchronously inside SendUssdCommand.
                CallState state = this.callStates.InsertUniqueCallState("IJalnetiaUssdCommands.SendUssdCommand");
                JalnetiaUssdCommandsWrapper.SendUssdCommand(command, state);

                return true;
            }
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception, "SendUssdCommand");

                return false;
            }
        }

        public event System.Action<bool> DeviceHasUssdCommands;

        public event Action<string, byte[], string> ValidReceivedCommand;

        public event System.Action<string> InvalidReceivedCommand;

        #endregion

        private void UssdCommands_OnSendUssdCommand(string response, IJalnetiaRequestResult result)
        {
            this.logger.Log(TraceLevel.Verbose, "SdkHandlerEvents.UssdCommands_OnSendUssdCommand");

            string command = "IJalnetiaUssdCommands.OnSendUssdCommand";

            // Verify if the user performed a valid Call to the SDK.
            bool isOk = this.callStates.RemoveExistingCallState(command, result.State);

            // An unknown or stale state is only logged, and processing goes on. An SDK answer is
            // still delivered even if no matching send was recorded.
            if (!isOk)
            {
                this.logger.Log(TraceLevel.Info, "Unexpected {0}", command);
            }

            // On an SDK error no notification is raised, so listeners of ValidReceivedCommand get
            // nothing for that request.
            if (result.Error != JalnetiaError.None)
            {
                string message = string.Format("{0} returns {1}", command, result.Error);
                CallbackParameterChecker.LogJalnetiaSdkError(message);
                return;
            }

            // The separators are a comma followed by a quote and a quote followed by a comma, so a
            // quoted middle field is cut out, e.g. 0,"ABC",15 gives "0", "ABC" and "15". Any other
            // shape falls through to the else branch.
            string[] seperator = { "," + "\"", "\","};
            // The count of 4 keeps a fourth separator from splitting further, so a longer reply
            // yields four fields and also takes the else branch.
            string[] dataFields = response.Split(seperator, 4, StringSplitOptions.None);

            // Only the three-field shape carries a payload. Its middle field is passed on as bytes,
            // one for each character, with the first and last fields left as text.
            if (dataFields.Length == 3)
            {
                byte[] b = Encoding.GetEncoding(28591).GetBytes(dataFields[1]);

                logger.Log(TraceLevel.Verbose, "UssdResponseOnJalnetia=" + response + "ArrayLength=" + b.Length.ToString());

                delegateHandler.AsyncInvoke<string, byte[], string>(ValidReceivedCommand, dataFields[0], b, dataFields[2]);
            }
            else
            {
                logger.Log(TraceLevel.Verbose, "UssdResponseOnJalnetia=" + response);

                // The payload is null and the last field is empty here. Listeners still get the
                // first field even when the reply had no separators at all.
                delegateHandler.AsyncInvoke<string, byte[], string>(ValidReceivedCommand, dataFields[0], null, string.Empty);
            }
        }
    }
}
