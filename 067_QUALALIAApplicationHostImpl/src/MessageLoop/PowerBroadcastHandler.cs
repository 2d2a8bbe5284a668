/*
 * Handles WM_POWERBROADCAST for the host window. Handle sorts the wParam event into query-suspend,
 * suspend, resume or other, and appends the power line or battery status to a log text. It tracks
 * isSystemSuspended so that resume work runs once after a recorded suspend. On suspend it asks
 * ServiceManager whether to delay and turns business logic off, and a delay makes Handle return
 * true to suppress the message. PowerStatusChecker keeps static state across calls: it mutes
 * repeated log lines and raises PowerStateChanged once per distinct resume message.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using Galrotro.Core.Contracts;
using Galrotro.Core.CoreInstanceProvider;
using Galrotro.Gui.Interfaces.Adapter;
using Galrotro.LogEngine;
using Galrotro.Platform;

namespace QUALALIA.ApplicationHost.Impl.MessageLoop
{
    /// <summary>
    /// Encapsulates the power broadcast event handling
    /// </summary>
    internal sealed class PowerBroadcastHandler : MessageHandler
    {
        #region [Constants]

        internal const uint PBT_APMQUERYSUSPEND = 0x0000;
        internal const uint PBT_APMQUERYSTANDBY = 0x0001;
        internal const uint PBT_APMQUERYSUSPENDFAILED = 0x0002;
        internal const uint PBT_APMQUERYSTANDBYFAILED = 0x0003;
        internal const uint PBT_APMSUSPEND = 0x0004;
        internal const uint PBT_APMSTANDBY = 0x0005;
        internal const uint PBT_APMRESUMECRITICAL = 0x0006;
        internal const uint PBT_APMRESUMESUSPEND = 0x0007;
        internal const uint PBT_APMRESUMESTANDBY = 0x0008;
        internal const uint PBT_APMBATTERYLOW = 0x0009;
        internal const uint PBT_APMPOWERSTATUSCHANGE = 0x000A;
        internal const uint PBT_APMOEMEVENT = 0x000B;
        internal const uint PBT_APMRESUMEAUTOMATIC = 0x0012;

        #endregion

        #region [Fields]

        private readonly Logger logger;

        private readonly IL2CoreLogic coreLogic;

        /// <summary>
        /// Set by a query-suspend or suspend event and cleared by the first resume. This keeps
        /// HandlePowerResume from running without a prior suspend, or twice when two resume events
        /// follow one suspend.
        /// </summary>
        private bool isSystemSuspended;

        /// <summary>
        /// Read once in the constructor, so a later change to the product setting has no effect on
        /// this instance.
        /// </summary>
        private readonly bool restartOnResume;

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public PowerBroadcastHandler()
        {
            // If a lookup throws, the remaining fields keep their defaults, such as a null
            // coreLogic and a false restartOnResume. The logger itself is null if its own lookup
            // fails.
            try
            {
                logger = LoggerProvider.GetKnownLogger(KnownLoggerType.ApplicationHost);
                HandledMessage = 0x218;//WM_POWERBROADCAST
                var icp = CoreInstanceProvider.Instance;
                coreLogic = icp.GetInstanceOf<IL2CoreLogic>();

                isSystemSuspended = false;
                restartOnResume = EnvironmentData.GetInstance().Product.RestartOnResume;
            }
            catch (Exception ex)
            {
                if (logger != null)
                {
                    logger.Log(TraceLevel.Error, ex);
                }
            }
        }

        /// <summary>
        /// Handles the power broadcast messages
        /// </summary>
        /// <returns>True to suppress processing by the target window. False to handle the message in the target window</returns>
        public override bool Handle(ref Message m)
        {
            var wParam = (uint)m.WParam.ToInt32();
            var suppressMessage = false;
            try
            {
                var isQuerySuspend = false;
                var isSuspend = false;
                var isResume = false;
                string logEvent;
                switch (wParam)
                {
                    case PBT_APMQUERYSUSPEND:
                        logEvent = "PBT_APMQUERYSUSPEND";
                        isQuerySuspend = true;
                        break;
                    case PBT_APMQUERYSTANDBY:
                        logEvent = "PBT_APMQUERYSTANDBY";
                        isQuerySuspend = true;
                        break;
                    case PBT_APMQUERYSUSPENDFAILED:
                        logEvent = "PBT_APMQUERYSUSPENDFAILED";
                        break;
                    case PBT_APMQUERYSTANDBYFAILED:
                        logEvent = "PBT_APMQUERYSTANDBYFAILED";
                        break;
                    case PBT_APMSUSPEND:
                        logEvent = "PBT_APMSUSPEND";
                        isSuspend = true;
                        break;
                    case PBT_APMSTANDBY:
                        logEvent = "PBT_APMSTANDBY";
                        isSuspend = true;
                        break;
                    case PBT_APMRESUMECRITICAL:
                        logEvent = "PBT_APMRESUMECRITICAL";
                        isResume = true;
                        break;
                    case PBT_APMRESUMESUSPEND:
                        logEvent = "PBT_APMRESUMESUSPEND";
                        isResume = true;
                        break;
                    case PBT_APMRESUMESTANDBY:
                        logEvent = "PBT_APMRESUMESTANDBY";
                        isResume = true;
                        break;
                    case PBT_APMBATTERYLOW:
                        logEvent = "PBT_APMBATTERYLOW";
                        break;
                    case PBT_APMPOWERSTATUSCHANGE:
                        logEvent = "PBT_APMPOWERSTATUSCHANGE";
                        break;
                    case PBT_APMOEMEVENT:
                        logEvent = "PBT_APMOEMEVENT";
                        break;
                    case PBT_APMRESUMEAUTOMATIC:
                        logEvent = "PBT_APMRESUMEAUTOMATIC";
                        isResume = true;
                        break;
                    default:
                        logEvent = wParam.ToString();
                        break;
                }

                // Example: on battery the text becomes "PBT_APMSUSPEND: " followed by the
                // BatteryChargeStatus value; on mains power it becomes "PBT_APMSUSPEND: online".
                if (SystemInformation.PowerStatus.PowerLineStatus == PowerLineStatus.Offline)
                {
                    logEvent += ": " + SystemInformation.PowerStatus.BatteryChargeStatus;
                }
                else
                {
                    logEvent += ": online";
                }

                // Checked before the suspend flag is set, so one message cannot both clear and set
                // it.
                if (isResume && isSystemSuspended)
                {
                    isSystemSuspended = false;
                    HandlePowerResume(logEvent, wParam);
                }

                if ((isQuerySuspend || isSuspend) && !isSystemSuspended)
                {
                    isSystemSuspended = true;
                }
                
                // Called for every event, including unknown wParam values, before the suspend
                // branch.
                PowerStatusChecker.NoticePowerBroadcastChange(wParam);

                if (isSuspend)
                {
                    LogPowerEvent(wParam, TraceLevel.Info, "Powerbroadcast: check for delay for " + logEvent);

                    // Business logic is switched off whether or not a delay was requested; only a
                    // requested delay makes Handle return true.
                    var delay = HandlePowerSuspend();
                    if (delay)
                    {
                        logger.Log(TraceLevel.Info, "Powerbroadcast: delay done");
                        suppressMessage = true;
                    }
                }
                else
                {
                    LogPowerEvent(wParam, TraceLevel.Info, "Powerbroadcast: forward " + logEvent);
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
            // False for every event except a suspend with a requested delay, and also after an
            // exception.
            return suppressMessage;
        }

        private bool HandlePowerSuspend()
        {
            var delay = ServiceManager.Instance.HandlePowerSuspend();
            CoreConfigurator.ConfigureBusinessLogic(false);
            return delay;
        }

        private void HandlePowerResume(string powerEvent, uint wParam)
        {
            LogPowerEvent(wParam, TraceLevel.Info, "ResumeFromHibernateSuspend: isHibernate=" + powerEvent);
            try
            {
                // Wrapped on its own so a failure here is logged and the resume steps below still
                // run.
                coreLogic.AbcSuspendMode = false;
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
            // With RestartOnResume set, only the suspend mode flag is cleared and all
            // reconfiguration is skipped.
            if (restartOnResume)
            {
                return;
            }
            // Order kept: mark the resume, re-enable business logic, let the service manager run
            // AfterHibernate, then re-enable WWAN management.
            CoreConfigurator.SetIsResume();
            CoreConfigurator.ConfigureBusinessLogic(true);
            IServiceManager serviceManager = ServiceManager.Instance;
            if (serviceManager != null)
            {
                serviceManager.AfterHibernate();
            }
            CoreConfigurator.ConfigureWwanManagement(true);
        }

        private void LogPowerEvent(uint wParam, TraceLevel level, string logMessage)
        {
            // Logs only if the power line status or the event type differs from the last check,
            // and stores the new pair. On a resume, HandlePowerResume checks first with the same
            // values, so the later "forward" line is muted.
            if (PowerStatusChecker.CheckPowerOptionChanged(SystemInformation.PowerStatus.PowerLineStatus, wParam))
            {
                logger.Log(level, logMessage);
            }
        }
    }

    internal static class PowerStatusChecker
    {
        private static PowerLineStatus state = PowerLineStatus.Unknown;
        private static uint eventTyp = 0;
        private static bool powerStateChanged;
        private static uint broadcastMessage = 0;

        public static event Action<bool> PowerStateChanged;
        /// <summary>
        /// Gets information if the power line status has changed at the last check.
        /// </summary>
        public static bool PowerStatusChanged
        {
            get { return powerStateChanged; }
        }

        /// <summary>
        /// Checks current power state and event type.
        /// The new values are saved.
        /// </summary>
        /// <returns>If state or event type has been changed.</returns>
        internal static bool CheckPowerOptionChanged(PowerLineStatus status, uint eventType)
        {
            // Reflects only this call's comparison; the PowerStatusChanged property reads it.
            powerStateChanged = (state != status);
            if (powerStateChanged || eventTyp != eventType)
            {
                state = status;
                eventTyp = eventType;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Initializes status from the current power state.
        /// </summary>
        public static void ResetPowerStatus()
        {
            // eventTyp is left as it was, so the next check still compares against the last event
            // type.
            state = SystemInformation.PowerStatus.PowerLineStatus;
            powerStateChanged = false;
        }

        public static void NoticePowerBroadcastChange(uint message)
        {
            // With no subscriber, broadcastMessage is not updated. Otherwise a repeat of the last
            // message is ignored: RESUMEAUTOMATIC then RESUMESUSPEND raises the event twice,
            // RESUMEAUTOMATIC twice raises it once.
            if (PowerStateChanged == null || broadcastMessage == message)
            {
                return;
            }

            broadcastMessage = message;

            switch (message)
            {
            case PowerBroadcastHandler.PBT_APMRESUMECRITICAL:
            case PowerBroadcastHandler.PBT_APMRESUMESUSPEND:
            case PowerBroadcastHandler.PBT_APMRESUMESTANDBY:
            case PowerBroadcastHandler.PBT_APMRESUMEAUTOMATIC:
                // The argument is true only for PBT_APMRESUMESUSPEND and false for the other three
                // resume events.
                PowerStateChanged(message == PowerBroadcastHandler.PBT_APMRESUMESUSPEND);
                break;
            }
        }
    }
}
