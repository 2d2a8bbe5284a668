/*
 * Adapts the Jalnetia SDK's AT pass-through to IL1AtCommands as one process-wide instance.
 * Requests go through Call, which, under atCommandsLock, checks that a pass-through is attached,
 * registers a unique call state in the shared CallStates and hands it to the SDK. The SDK answers
 * through the attached handlers: ResultCallback removes the matching call state, and the public
 * events are raised through the delegate handler. SetCurrentAtCommands moves the three event
 * subscriptions whenever the device changes, so SDK answers only reach this object from the
 * pass-through currently attached. Monitor output is forwarded without any call state.
 */
using System;
using System.Diagnostics;
using Galrotro.Base.Contracts;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.Jalnetia.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.DeviceAccess.Jalnetia
{
    /// <summary>
    /// Implementation class which exposes the IL1AtCommands interface for the Jalnetia
    /// communication. The callbacks of the Jalnetia SDK are dispatched on the IL0DelegateHandler.
    /// </summary>
    internal class AtCommandsOnJalnetia : IL1AtCommands
    {
        /// <summary>
        /// Created lazily in GetObject under singletonLock and never replaced afterwards.
        /// </summary>
        private static AtCommandsOnJalnetia singleton = null;
        private static readonly object singletonLock = new object();

        private readonly IL0DelegateHandler delegateHandler;
        private readonly Logger logger;
        /// <summary>
        /// A shared registry of outstanding requests. Call inserts one entry per request, and
        /// ResultCallback removes it when the SDK answers, matched by result.State.
        /// </summary>
        private readonly CallStates callStates;

        /// <summary>
        /// The AT pass-through of the current device; read and replaced only under atCommandsLock.
        /// </summary>
        private IJalnetiaAtCommands atCommands;
        private readonly object atCommandsLock;

        /// <summary>
        /// Gets the single instance; only the first caller's delegateHandler is used.
        /// </summary>
        internal static AtCommandsOnJalnetia GetObject(IL0DelegateHandler delegateHandler)
        {
            // The lock makes creation happen once even with concurrent callers. If the first
            // delegateHandler is null, the constructor throws and singleton stays null, so a later
            // call can still create it.
            lock (singletonLock)
            {
                if (singleton == null)
                {
                    singleton = new AtCommandsOnJalnetia(delegateHandler);
                }

                return singleton;
            }
        }

        private AtCommandsOnJalnetia(IL0DelegateHandler delegateHandler)
        {
            if (delegateHandler == null)
            {
                throw new ArgumentNullException("delegateHandler");
            }

            this.delegateHandler = delegateHandler;
            this.logger = LoggerProvider.GetKnownLogger(KnownLoggerType.JalnetiaClient, "JalnetiaClient");
            this.callStates = CallStates.GetObject();
            this.atCommands = null;
            this.atCommandsLock = new object();
        }

        /// <summary>
        /// Attaches the AT pass-through of the current device; null detaches it.
        /// </summary>
        internal void SetCurrentAtCommands(IJalnetiaAtCommands currentAtCommands)
        {
            lock (this.atCommandsLock)
            {
                // Attaching the same instance again, or passing null while nothing is attached,
                // returns early, so handlers are never subscribed twice to one pass-through.
                if (this.atCommands == currentAtCommands)
                {
                    return;
                }

                // The old pass-through is unsubscribed before it is replaced, so callbacks from
                // the previous device no longer reach this object.
                if (this.atCommands != null)
                {
                    this.atCommands.OnStartAtMonitoring -= this.AtCommands_OnStartAtMonitoring;
                    this.atCommands.OnStopAtMonitoring -= this.AtCommands_OnStopAtMonitoring;
                    this.atCommands.OnAtMonitor -= this.AtCommands_OnAtMonitor;
                    this.logger.Log(TraceLevel.Verbose, "Old IJalnetiaAtCommands are detached");
                }

                this.atCommands = currentAtCommands;

                if (this.atCommands != null)
                {
                    this.atCommands.OnStartAtMonitoring += this.AtCommands_OnStartAtMonitoring;
                    this.atCommands.OnStopAtMonitoring += this.AtCommands_OnStopAtMonitoring;
                    this.atCommands.OnAtMonitor += this.AtCommands_OnAtMonitor;
                    this.logger.Log(TraceLevel.Verbose, "New IJalnetiaAtCommands are attached");
                }
            }
        }

        #region IL1AtCommands Members

        public event Action MonitoringStarted;

        public event Action MonitoringStopped;

        public event Action<string> ReceivedOrSentCommand;

        /// <summary>
        /// True means only that the request was issued; MonitoringStarted follows on success.
        /// </summary>
        public bool StartMonitoring()
        {
            return this.Call("StartAtMonitoring", (commands, state) => commands.StartAtMonitoring(state));
        }

        public bool StopMonitoring()
        {
            return this.Call("StopAtMonitoring", (commands, state) => commands.StopAtMonitoring(state));
        }

        public bool SendAtCommand(string command)
        {
            try
            {
                // An invalid command is rejected before a call state is inserted, so nothing is
                // left waiting for an SDK answer; the reason is logged and false is returned.
                FunctionParameterChecker.CheckAtCommand(command);
            }
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception, "SendAtCommand");
                return false;
            }

            return this.Call("SendAtCommand", (commands, state) => commands.SendAtCommand(command, state));
        }

        #endregion

        /// <summary>
        /// Registers a call state and forwards the request to the attached pass-through; false when
        /// none is attached or the SDK throws.
        /// </summary>
        private bool Call(string functionName, Action<IJalnetiaAtCommands, CallState> request)
        {
            string callName = "IJalnetiaAtCommands." + functionName;
            this.logger.Log(TraceLevel.Info, "AtCommandsOnJalnetia.{0}", functionName);

            try
            {
                // The lock is held across the SDK request, so SetCurrentAtCommands cannot swap the
                // pass-through between the null check and the request.
                lock (this.atCommandsLock)
                {
                    if (this.atCommands == null)
                    {
                        this.logger.Log(TraceLevel.Error, "{0}: no JALNETIA AT commands", callName);
                        return false;
                    }

                    // The SDK hands this state back in result.State, which lets ResultCallback
                    // match an answer to the request that caused it.
                    CallState state = this.callStates.InsertUniqueCallState(callName);
                    request(this.atCommands, state);
                }

                return true;
            }
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception, functionName);
                return false;
            }
        }

        /// <summary>
        /// Removes the call state of a finished request; returns whether the SDK reports success.
        /// </summary>
        private bool ResultCallback(string callbackName, IJalnetiaRequestResult result)
        {
            string callName = "IJalnetiaAtCommands." + callbackName;

            // A null result is logged as an SDK error by the checker, and nothing else happens: no
            // call state is removed and no event is raised.
            if (!CallbackParameterChecker.IsCorrectRequestResult(result))
            {
                return false;
            }

            // An answer with no registered call state is only logged at Info level. Processing
            // continues, so an error it carries is still reported, and success still raises the
            // event.
            if (!this.callStates.RemoveExistingCallState(callName, result.State))
            {
                this.logger.Log(TraceLevel.Info, "Unexpected {0}", callName);
            }

            // A non-None error is logged as an SDK fault, and the caller's event is suppressed.
            if (result.Error != JalnetiaError.None)
            {
                CallbackParameterChecker.LogJalnetiaSdkError(string.Format("{0} returns {1}", callName, result.Error));
                return false;
            }

            return true;
        }

        private void AtCommands_OnStartAtMonitoring(IJalnetiaRequestResult result)
        {
            try
            {
                // The event is raised only for a successful answer. The catch keeps any exception
                // from propagating back into the SDK's callback.
                if (this.ResultCallback("OnStartAtMonitoring", result))
                {
                    this.delegateHandler.AsyncInvoke(this.MonitoringStarted);
                }
            }
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception);
            }
        }

        private void AtCommands_OnStopAtMonitoring(IJalnetiaRequestResult result)
        {
            try
            {
                if (this.ResultCallback("OnStopAtMonitoring", result))
                {
                    this.delegateHandler.AsyncInvoke(this.MonitoringStopped);
                }
            }
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception);
            }
        }

        /// <summary>
        /// Each command received from or sent to the device while monitoring.
        /// </summary>
        private void AtCommands_OnAtMonitor(string command, long ticks)
        {
            try
            {
                this.logger.Log(TraceLevel.Verbose, "AtCommandsOnJalnetia.OnAtMonitor: command={0}; ticks={1}", command, ticks);
                // Raised for every monitored command with no call-state check; the ticks value is
                // only logged, not forwarded.
                this.delegateHandler.AsyncInvoke(this.ReceivedOrSentCommand, command);
            }
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception);
            }
        }
    }
}
