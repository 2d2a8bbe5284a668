/*
 * Holds at most one attached location object and forwards its events and commands. Setting
 * AttachedLocation moves the five internal handlers from the old object to the new one. Each
 * handler logs the incoming data, validates it with CallbackParameterChecker, then re-raises it
 * through the matching static event via DelegateHandlerProvider.SyncInvoke. SetUpdateDifference,
 * Start and Stop check the arguments and call the attached object under the shared lock. Until a
 * location is attached, these commands only log a warning and return.
 */
using System;
using System.Diagnostics;
using Galrotro.Base.Contracts;
using Galrotro.Jalnetia.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.DeviceAccess.Jalnetia
{
    /// <summary>
    /// Wrapper around the 'Galrotro.Jalnetia.Contracts.IJalnetiaLocation' interface.
    /// </summary>
    internal static class JalnetiaLocationWrapper
    {
        #region Fields

        /// <summary>
        /// Fills the {0} prefix of every log message, so entries from this wrapper can be told
        /// apart in the shared log.
        /// </summary>
        private const string ObjectName = "Location";
        private const string ObjectIsMissing = "no JALNETIA location";
        private const string ListenersAreMissing = "no attached listeners";

        /// <summary>
        /// Obtained once during static initialization and shared by all members, including the
        /// event handlers.
        /// </summary>
        private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.File, "JalnetiaSdkWrapper");

        /// <summary>
        /// Guarded by jalnetiaLocationLock. Every read and write of this field goes through that lock.
        /// </summary>
        private static IJalnetiaLocation jalnetiaLocation = null;

        /// <summary>
        /// The command methods hold this lock while calling into the location. A concurrent attach
        /// or detach therefore waits until the call returns. The event handlers never take it.
        /// </summary>
        private static readonly object jalnetiaLocationLock = new object();

        #endregion

        #region Events

        /// <summary>
        /// Raised only after both the position and the ticks pass validation; the other four events
        /// follow the same rule for their single argument.
        /// </summary>
        internal static event Action<IJalnetiaPosition, long> OnPositionChange;

        internal static event System.Action<IJalnetiaRequestResult> OnSetUpdateDifference;

        internal static event System.Action<IJalnetiaRequestResult> OnStart;

        internal static event System.Action<JalnetiaGpsState> OnStateChange;

        internal static event System.Action<IJalnetiaRequestResult> OnStop;

        #endregion

        #region Properties

        internal static IJalnetiaLocation AttachedLocation
        {
            get
            {
                // The reference is copied under the lock, so the caller gets a snapshot that
                // another thread may replace right after the getter returns.
                IJalnetiaLocation currentJalnetiaLocation;
                lock (jalnetiaLocationLock)
                    currentJalnetiaLocation = jalnetiaLocation;
                return currentJalnetiaLocation;
            }
            set
            {
                lock (jalnetiaLocationLock)
                {
                    // Assigning the already attached instance again changes nothing. Without this
                    // early return, its handlers would be removed and re-added, and both log lines
                    // written. Assigning null while nothing is attached passes through and leaves
                    // the field null.
                    if (jalnetiaLocation != null &&
                        value != null &&
                        jalnetiaLocation == value)
                        return;

                    // All five handlers are removed from the old object before it is replaced.
                    // Otherwise it would keep delivering events into this wrapper alongside the
                    // new one.
                    if (jalnetiaLocation != null)
                    {
                        jalnetiaLocation.OnPositionChange -= OnPositionChangeIntern;

                        jalnetiaLocation.OnSetUpdateDifference -= OnSetUpdateDifferenceIntern;

                        jalnetiaLocation.OnStart -= OnStartIntern;

                        jalnetiaLocation.OnStateChange -= OnStateChangeIntern;

                        jalnetiaLocation.OnStop -= OnStopIntern;

                        jalnetiaLocation = null;

                        logger.Log(TraceLevel.Verbose, "Old IJalnetiaLocation is detached");
                    }

                    jalnetiaLocation = value;

                    // A null value only detaches, so nothing is subscribed and no attach message
                    // is logged.
                    if (jalnetiaLocation == null)
                        return;

                    // Each handler is subscribed once per attach, matching the five removals
                    // above, so a later detach leaves no handler behind.
                    jalnetiaLocation.OnPositionChange += OnPositionChangeIntern;

                    jalnetiaLocation.OnSetUpdateDifference += OnSetUpdateDifferenceIntern;

                    jalnetiaLocation.OnStart += OnStartIntern;

                    jalnetiaLocation.OnStateChange += OnStateChangeIntern;

                    jalnetiaLocation.OnStop += OnStopIntern;

                    logger.Log(TraceLevel.Verbose, "New IJalnetiaLocation is attached");
                }
            }
        }

        #endregion

        #region Methods

        internal static void SetUpdateDifference(double difference, object state)
        {
            // The call is logged before the lock and before the null check, so it is recorded even
            // when nothing is attached. A state that is not a CallState reaches the converter as
            // null.
            string stateStr = SdkConvert.StateToString(state as CallState);

            logger.Log(TraceLevel.Verbose, "{0}.SetUpdateDifference: difference={1}; state={2}", ObjectName, difference.ToString(), stateStr);

            lock (jalnetiaLocationLock)
            {
                if (jalnetiaLocation == null)
                {
                    logger.Log(TraceLevel.Warning, "{0}.SetUpdateDifference: {1}", ObjectName, ObjectIsMissing);

                    return;
                }

                // The argument checks run only when a location is attached. With none attached,
                // invalid arguments are never checked; the method just warns.
                FunctionParameterChecker.CheckState(state);

                FunctionParameterChecker.CheckUpdateDifference(difference);

                // This runs inside the lock, so AttachedLocation cannot swap or detach the object
                // during this call.
                jalnetiaLocation.SetUpdateDifference(difference, state);
            }
        }

        /// <summary>
        /// Follows the same pattern as SetUpdateDifference, but only the state argument is checked.
        /// </summary>
        internal static void Start(object state)
        {
            string stateStr = SdkConvert.StateToString(state as CallState);

            logger.Log(TraceLevel.Verbose, "{0}.Start: state={1}", ObjectName, stateStr);

            lock (jalnetiaLocationLock)
            {
                if (jalnetiaLocation == null)
                {
                    logger.Log(TraceLevel.Warning, "{0}.Start: {1}", ObjectName, ObjectIsMissing);

                    return;
                }

                FunctionParameterChecker.CheckState(state);

                jalnetiaLocation.Start(state);
            }
        }

        /// <summary>
        /// Mirrors Start, forwarding to the location's Stop.
        /// </summary>
        internal static void Stop(object state)
        {
            string stateStr = SdkConvert.StateToString(state as CallState);

            logger.Log(TraceLevel.Verbose, "{0}.Stop: state={1}", ObjectName, stateStr);

            lock (jalnetiaLocationLock)
            {
                if (jalnetiaLocation == null)
                {
                    logger.Log(TraceLevel.Warning, "{0}.Stop: {1}", ObjectName, ObjectIsMissing);
                    
                    return;
                }

                FunctionParameterChecker.CheckState(state);

                jalnetiaLocation.Stop(state);
            }
        }

        /// <summary>
        /// Runs on whichever thread the attached location raises its event, without the lock. It
        /// can therefore overlap with commands or with attach and detach.
        /// </summary>
        private static void OnPositionChangeIntern(IJalnetiaPosition position, long ticks)
        {
            try
            {
                string positionStr = SdkConvert.ToString(position);

                logger.Log(TraceLevel.Verbose, "{0}.OnPositionChangeIntern: position={1}; ticks={2}", ObjectName, positionStr, ticks.ToString());

                // The && short-circuits, so the ticks are checked only if the position is valid.
                // Invalid data is dropped after the verbose log entry.
                bool result = CallbackParameterChecker.IsCorrectPosition(position) &&
                              CallbackParameterChecker.AreCorrectTicks(ticks);
                
                if (!result)
                    return;
                
                // A missing subscriber only produces a warning. SyncInvoke is still called with
                // the field's current value.
                if (OnPositionChange == null)
                    logger.Log(TraceLevel.Warning, "{0}.OnPositionChangeIntern: {1}", ObjectName, ListenersAreMissing);

                DelegateHandlerProvider.SyncInvoke(OnPositionChange, position, ticks);
            }
            catch (Exception ex)
            {
                // Exceptions from conversion, validation or subscribers are logged and swallowed,
                // so they do not propagate back into the location that raised the event.
                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Same log, validate and re-raise sequence as the position handler, applied to the result
        /// of a SetUpdateDifference request.
        /// </summary>
        private static void OnSetUpdateDifferenceIntern(IJalnetiaRequestResult result)
        {
            try
            {
                string resultStr = SdkConvert.ToString(result);

                logger.Log(TraceLevel.Verbose, "{0}.OnSetUpdateDifferenceIntern: result={1}", ObjectName, resultStr);

                bool res = CallbackParameterChecker.IsCorrectRequestResult(result);

                if (!res)
                    return;

                if (OnSetUpdateDifference == null)
                    logger.Log(TraceLevel.Warning, "{0}.OnSetUpdateDifferenceIntern: {1}", ObjectName, ListenersAreMissing);

                DelegateHandlerProvider.SyncInvoke(OnSetUpdateDifference, result);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Handles the result of a Start request the same way.
        /// </summary>
        private static void OnStartIntern(IJalnetiaRequestResult result)
        {
            try
            {
                string resultStr = SdkConvert.ToString(result);

                logger.Log(TraceLevel.Verbose, "{0}.OnStartIntern: result={1}", ObjectName, resultStr);

                bool res = CallbackParameterChecker.IsCorrectRequestResult(result);

                if (!res)
                    return;

                if (OnStart == null)
                    logger.Log(TraceLevel.Warning, "{0}.OnStartIntern: {1}", ObjectName, ListenersAreMissing);

                DelegateHandlerProvider.SyncInvoke(OnStart, result);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// The state is passed straight to the log formatter without SdkConvert, unlike the other
        /// handlers.
        /// </summary>
        private static void OnStateChangeIntern(JalnetiaGpsState state)
        {
            try
            {
                logger.Log(TraceLevel.Verbose, "{0}.OnStateChangeIntern: state={1}", ObjectName, state);

                bool result = CallbackParameterChecker.IsCorrectState(state);

                if (!result)
                    return;

                if (OnStateChange == null)
                    logger.Log(TraceLevel.Warning, "{0}.OnStateChangeIntern: {1}", ObjectName, ListenersAreMissing);

                DelegateHandlerProvider.SyncInvoke(OnStateChange, state);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Handles the result of a Stop request the same way.
        /// </summary>
        private static void OnStopIntern(IJalnetiaRequestResult result)
        {
            try
            {
                string resultStr = SdkConvert.ToString(result);

                logger.Log(TraceLevel.Verbose, "{0}.OnStopIntern: result={1}", ObjectName, resultStr);

                bool res = CallbackParameterChecker.IsCorrectRequestResult(result);

                if (!res)
                    return;

                if (OnStop == null)
                    logger.Log(TraceLevel.Warning, "{0}.OnStopIntern: {1}", ObjectName, ListenersAreMissing);

                DelegateHandlerProvider.SyncInvoke(OnStop, result);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        #endregion
    }
}
