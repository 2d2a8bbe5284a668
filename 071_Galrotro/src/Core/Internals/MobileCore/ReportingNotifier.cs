/*
 * Forwards connection events from the mobile core to reporting. Static methods pass roaming,
 * location, throughput, bearer, connect and disconnect details to StatisticData or
 * ReportingManager. An instance subscribes to the core's NetworkAvailable event in its constructor
 * and records each available-network notice in the reporting usage settings. The connect,
 * disconnect and network-available paths catch and log every exception through the shared logger,
 * so reporting failures do not reach the caller. The roaming, location, throughput and bearer
 * methods have no such guard and let exceptions propagate.
 */
using System;
using System.Diagnostics;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Core.Interfaces;
using Galrotro.Data;
using Galrotro.LogEngine;
using Galrotro.ReportingManager;

namespace Galrotro.Core.Internals.MobileCore
{
    internal class ReportingNotifier
    {
        /// <summary>
        /// Created once when the type is initialised and shared by all static and instance members.
        /// </summary>
        private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.MobileCore, "MOBILE");

        internal static void NotifyReportingAboutRoamingChange(bool roaming, long roamingTicks)
        {
            StatisticData.ReportChange(roamingTicks, roaming);
        }

        /// <summary>
        /// The parameter order differs from the call: StatisticData.ReportChange receives the ticks
        /// first, then lac, then cellId.
        /// </summary>
        internal static void NotifyReportingAboutLocationChange(string cellId, string lac, long locationTicks)
        {
            StatisticData.ReportChange(locationTicks, lac, cellId);
        }

        /// <summary>
        /// Download and upload become the receive and transmit values of ReportRxTx, in that order
        /// after the ticks.
        /// </summary>
        internal static void NotifyReportingAboutThroughputChange(long download, long upload, long throughputTicks)
        {
            StatisticData.ReportRxTx(throughputTicks, download, upload);
        }

        internal static void NotifyReportingAboutBearerChange(ConnectionType bearer, long bearerTicks)
        {
            StatisticData.ReportChange(bearerTicks, bearer);
        }

        internal static void NotifyReportingAboutDisconnecting(long ticks, L0DisconnectReason reason)
        {
            try
            {
                logger.Log(TraceLevel.Info, "NotifyReportingAboutDisconnecting");
                StatisticData.ReportDisconnect(ticks, reason);
            }
            catch(Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Logs, then asks StatisticData to roll back the disconnect, with the same catch-and-log
        /// guard as the other disconnect methods.
        /// </summary>
        internal static void NotifyReportingAboutDisconnectingFailed()
        {
            try
            {
                logger.Log(TraceLevel.Info, "NotifyReportingAboutDisconnectingFailed");
                StatisticData.RollbackDisconnect();
            }
            catch(Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        internal static void NotifyReportingAboutDisconnected(long ticks, L0DisconnectReason reason)
        {
            try
            {
                logger.Log(TraceLevel.Info, "NotifyReportingAboutDisconnected");
                // Passes an empty string as the third argument alongside the ticks and reason.
                StatisticData.ReportDisconnected(ticks, reason, string.Empty);
            }
            catch(Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        internal static void NotifyReportingAboutConnected(ConnectionEstablishedInfo info)
        {
            try
            {
                logger.Log(TraceLevel.Info, "NotifyReportingAboutConnected");
                // The Info entry is written before the null check, so a null info is logged and
                // then ignored without reporting anything.
                if(info == null)
                    return;
                StatisticData.ReportConnected(info.TickCount, 
                                              info.ConnectionType, 
                                              info.Roaming, 
                                              info.CarrierId, 
                                              info.Lac, 
                                              info.Cell);
            }
            catch(Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Runs as the NetworkAvailable handler; a null args returns before anything is logged,
        /// unlike the static notifiers.
        /// </summary>
        private void OnNetworkAvailable(NetworkAvailableData args)
        {
            try
            {
                if(args == null)
                    return;
                
                logger.Log(TraceLevel.Info, "OnNetworkAvailable");

                // Each link of the settings chain is checked, so a missing ReportingSettings,
                // ReportingUsage or NetworkAvailables collection is logged as an error instead of
                // throwing.
                if (ReportingManager.ReportingManager.ReportingSettings == null ||
                    ReportingManager.ReportingManager.ReportingSettings.ReportingUsage == null ||
                    ReportingManager.ReportingManager.ReportingSettings.ReportingUsage.NetworkAvailables == null)
                {
                    logger.Log(TraceLevel.Error, "Reporting manager cannot be notified about available network!");
                    return;
                }

                var dateTime = args.TimeWhenSimIsChangedToAccessible;
                var ticksWhenSimIsChangedToAccessible = args.TicksWhenSimIsChangedToAccessible;
                var ticksWhenNetworkIsFoundFirstTime = args.TicksWhenNetworkIsFoundFirstTime;
                
                // Adds the time the SIM became accessible, the ticks at that moment and the ticks
                // when the network was first found, in that order.
                ReportingManager.ReportingManager.ReportingSettings.ReportingUsage.NetworkAvailables.Add(dateTime,
                                                                                                         ticksWhenSimIsChangedToAccessible,
                                                                                                         ticksWhenNetworkIsFoundFirstTime);
            }
            catch(Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        internal static void NotifyReportingAboutConnectingFailed(ConnectingFailedInfo info)
        {
            try
            {
                logger.Log(TraceLevel.Info, "NotifyReportingAboutConnectingFailed");
                // Same as the connected path: the call is logged first, then a null info is
                // skipped silently.
                if(info == null)
                    return;
                ReportingManager.ReportingManager.ConnectFailed(info.Reason,
                                                                info.ErrorCode,
                                                                info.Bearer,
                                                                info.Roaming,
                                                                info.NetworkId,
                                                                info.Lac,
                                                                info.Cell);
            }
            catch(Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        private readonly IMobileCore mobileCore;

        /// <summary>
        /// Throws ArgumentNullException for a null core; otherwise keeps the core and subscribes
        /// OnNetworkAvailable to its NetworkAvailable event.
        /// </summary>
        internal ReportingNotifier(IMobileCore mobileCore)
        {
            if(mobileCore == null)
                throw new ArgumentNullException("mobileCore");
            this.mobileCore = mobileCore;
            this.mobileCore.NetworkAvailable += new Action<NetworkAvailableData>(OnNetworkAvailable);
        }
    }
}
