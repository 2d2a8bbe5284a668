/*
 * Turns mobile core events into connection statistics. The constructor subscribes handlers to
 * seven mobileCore events and registers the core with Publisher. Each handler forwards its event
 * data either to the static StatisticData or straight to ReportingManager. Established, breaking,
 * breaking-failed and broken events drive StatisticData's connected, disconnecting and
 * disconnected states, while info changes are passed on as bearer changes. Each handler logs and
 * swallows its own exceptions, so a reporting failure does not propagate back into the code that
 * raised the event.
 */
using System;
using System.Diagnostics;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Core.Interfaces;
using Galrotro.Data;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;
using Galrotro.ReportingManager;

namespace Galrotro.Core.Internals.ReportingNotifier
{
    internal class ReportingNotifier : IL2ReportingNotifier
    {
        /// <summary>
        /// Mask of change flags that can alter the reported bearer; changes with none of these bits
        /// set are ignored by OnInfoChanged.
        /// </summary>
        private const L1MobileDeviceAccessChange RelevantChange = L1MobileDeviceAccessChange.SimStatus
            | L1MobileDeviceAccessChange.NetworkBearer | L1MobileDeviceAccessChange.ConnectionState;
        private readonly Logger logger;
        private readonly IL1SmsHandler smsHandler;
        private readonly IMobileCore mobileCore;
        
        internal ReportingNotifier(IL1SmsHandler smsHandler, IMobileCore mobileCore)
        {
            if (smsHandler == null)
            {
                throw new ArgumentNullException("smsHandler");
            }
            if (mobileCore == null)
            {
                throw new ArgumentNullException("mobileCore");
            }
            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Device, "REPORTING");
            this.smsHandler = smsHandler;
            this.mobileCore = mobileCore;

            // No handler is removed anywhere in this class, so the mobile core keeps this instance
            // reachable for as long as it holds these subscriptions.
            this.mobileCore.InfoChanged += OnInfoChanged;
            this.mobileCore.ConnectionBreaking += OnConnectionBreaking;
            this.mobileCore.ConnectionBreakingFailed += OnConnectionBreakingFailed;
            this.mobileCore.ConnectionBroken += OnConnectionBroken;
            this.mobileCore.ConnectionEstablished += OnConnectionEstablished;
            this.mobileCore.NetworkAvailable += OnNetworkAvailable;
            this.mobileCore.ConnectingFailed += OnConnectingFailed;
            Publisher.Register(this.mobileCore);
            logger.Log(TraceLevel.Info, "created");
        }

        private void OnInfoChanged(L1MobileDeviceAccessChange change)
        {
            try
            {
                // A change carrying only flags outside SimStatus, NetworkBearer and
                // ConnectionState masks to NoChange and returns before any info is read.
                if ((change & RelevantChange) == L1MobileDeviceAccessChange.NoChange)
                {
                    return;
                }
                IL1MobileSimInfo simInfo = mobileCore.SimInfo;
                IL1MobileNetworkInfo networkInfo = mobileCore.NetworkInfo;
                IL1MobileConnectionInfo connectionInfo = mobileCore.ConnectionInfo;

                ConnectionType newBearer;
                // A missing SIM with neither network nor connection info is reported as bearer
                // Unknown. Otherwise a bearer is reported only while connected with network info
                // present, and every other combination returns without reporting.
                if (simInfo != null && simInfo.Status == L1SimStatus.Missing && networkInfo == null && connectionInfo == null)
                {
                    newBearer = ConnectionType.Unknown;
                }
                else
                {
                    if (networkInfo != null && connectionInfo != null && connectionInfo.State == L1ConnectionState.Connected)
                    {
                        newBearer = networkInfo.RadioAccessTechnology;
                    }
                    else
                    {
                        return;
                    }
                }
                logger.Log(TraceLevel.Info, "OnInfoChanged");
                // This handler takes its timestamp from TickProvider, unlike the other handlers,
                // which pass on the tick carried in their event args.
                long now = TickProvider.GetTickCount();
                StatisticData.ReportChange(now, newBearer);
            }
            catch (Exception e)
            {
                logger.Log(TraceLevel.Error, e);
            }
        }

        private void OnConnectionBreaking(ConnectionBrokenEventArgs args)
        {
            try
            {
                logger.Log(TraceLevel.Info, "OnConnectionBreaking");
                if (args == null)
                {
                    return;
                }
                // Moves StatisticData into its disconnecting state and emits statistics for the
                // running period; a later OnConnectionBreakingFailed can return it to connected.
                StatisticData.ReportDisconnect(args.TickCount, args.DisconnectReason);
            }
            catch (Exception e)
            {
                logger.Log(TraceLevel.Error, e);
            }
        }

        private void OnConnectionBreakingFailed()
        {
            try
            {
                logger.Log(TraceLevel.Info, "OnConnectionBreakingFailed");
                // Only reverts StatisticData's state to connected if it is still disconnecting;
                // statistics already emitted by the disconnect stay sent.
                StatisticData.RollbackDisconnect();
            }
            catch (Exception e)
            {
                logger.Log(TraceLevel.Error, e);
            }
        }

        private void OnConnectionBroken(ConnectionBrokenEventArgs args)
        {
            try
            {
                logger.Log(TraceLevel.Info, "OnConnectionBroken");
                if (args == null)
                {
                    return;
                }
                // Completes the disconnect; if no breaking event came first, StatisticData closes
                // and reports the running period itself.
                StatisticData.ReportDisconnected(args.TickCount, args.DisconnectReason, args.ErrorMessage);
            }
            catch (Exception e)
            {
                logger.Log(TraceLevel.Error, e);
            }
        }

        private void OnConnectionEstablished(ConnectionEstablishedEventArgs args)
        {
            try
            {
                logger.Log(TraceLevel.Info, "OnConnectionEstablished");
                if (args == null)
                {
                    return;
                }
                // Starts a new session in StatisticData, resetting its byte counters and storing
                // the start bearer, roaming flag, carrier, LAC and cell.
                StatisticData.ReportConnected(args.TickCount, args.ConnectionType,
                    args.Roaming, args.CarrierId, args.Lac, args.Cell);
            }
            catch (Exception e)
            {
                logger.Log(TraceLevel.Error, e);
            }
        }

        private void OnNetworkAvailable(NetworkAvailableData args)
        {
            try
            {
                logger.Log(TraceLevel.Info, "OnNetworkAvailable {0}", args.Duration.ToString());
                if (args == null)
                {
                    return;
                }
                // Each link of the settings chain is checked, so a missing reporting configuration
                // is logged instead of throwing.
                if (ReportingManager.ReportingManager.ReportingSettings == null
                    || ReportingManager.ReportingManager.ReportingSettings.ReportingUsage == null
                    || ReportingManager.ReportingManager.ReportingSettings.ReportingUsage.NetworkAvailables == null)
                {
                    logger.Log(TraceLevel.Error, "Reporting manager cannot be notified about available network!");
                    return;
                }
                ReportingManager.ReportingManager.ReportingSettings.ReportingUsage.NetworkAvailables.Add(args.Start, args.Duration);
            }
            catch (Exception e)
            {
                logger.Log(TraceLevel.Error, e);
            }
        }

        private void OnConnectingFailed(ConnectingFailedData args)
        {
            try
            {
                logger.Log(TraceLevel.Info, "OnConnectingFailed");
                if (args == null)
                {
                    return;
                }
                // Connection failures go straight to ReportingManager, and no StatisticData state
                // changes.
                ReportingManager.ReportingManager.ConnectFailed(args.Reason, args.ErrorCode, args.Bearer, 
                    args.Roaming, args.NetworkId, args.Lac, args.Cell);
            }
            catch (Exception e)
            {
                logger.Log(TraceLevel.Error, e);
            }
        }
    }
}
