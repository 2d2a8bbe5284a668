/*
 * Listens to the mobile core's InfoChanged event and turns each change mask into up to three
 * refreshes: location (LAC, RNC and cell id), roaming, and transferred data. Each refresh reads
 * the current network or connection info and compares it with the last values held in static
 * fields. Changed location values are published as customization hotspots, and every reading goes
 * to StatisticData with its tick time. Register must run before any change arrives, because the
 * refreshes read the stored core. Each method catches and logs its own exceptions, so none reach
 * the event raiser and one failing refresh does not stop the next.
 */
using System;
using System.Diagnostics;
using Galrotro.Core.Interfaces;
using Galrotro.DataAccessor.Customization;
using Galrotro.Data;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.Base.Contracts;
using Galrotro.LogEngine;
using CustomizationPublisher = Galrotro.DataAccessor.Customization.Publisher;

namespace Galrotro.Core.Internals.ReportingNotifier
{
    internal static class Publisher
    {
        /// <summary>
        /// Combined masks, so a single AND test covers both the added and the removed bit.
        /// </summary>
        private const L1MobileDeviceAccessChange NetworkAddedOrRemoved =
            L1MobileDeviceAccessChange.NetworkAdded | L1MobileDeviceAccessChange.NetworkRemoved;

        private const L1MobileDeviceAccessChange ConnectionAddedOrRemoved =
            L1MobileDeviceAccessChange.ConnectionAdded | L1MobileDeviceAccessChange.ConnectionRemoved;

        private static readonly Logger logger;

        private static IMobileCore mobileCore;
        private static string cellId;
        private static string lac;
        private static string rncId;
        private static bool roaming;
        private static long dataDownload;
        private static long dataUpload;

        /// <summary>
        /// Starting values are empty strings and zeros, so the first location refresh publishes
        /// only values that differ from empty.
        /// </summary>
        static Publisher()
        {
            cellId = string.Empty;
            lac = string.Empty;
            rncId = string.Empty;
            roaming = false;
            dataDownload = 0;
            dataUpload = 0;
            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.BusinessLogic, "REPORTING");
        }

        /// <summary>
        /// Stores the core that all three refreshes read from, then subscribes; each call adds
        /// another subscription.
        /// </summary>
        internal static void Register(IMobileCore mobileCore)
        {
            Publisher.mobileCore = mobileCore;
            Publisher.mobileCore.InfoChanged += OnInfoChanged;
        }


        /// <summary>
        /// MayStatisticsChange triggers the LAC/cell refresh and MayLocationChange triggers the
        /// roaming refresh. Example: NetworkAdded | ConnectionDataPublished sets all three flags,
        /// so location, roaming and connection data each refresh once, in that order.
        /// </summary>
        private static void OnInfoChanged(L1MobileDeviceAccessChange change)
        {
            try
            {
                bool MayStatisticsChange = false;
                bool MayLocationChange = false;
                bool MayConnectionChange = false;

                // New network state available
                if ((change & NetworkAddedOrRemoved) != 0)
                {
                    MayStatisticsChange = MayLocationChange = true;
                }

                // New connection state available
                if ((change & ConnectionAddedOrRemoved) != 0)
                {
                    MayConnectionChange = true;
                }

                // Cell id available?
                if ((change & L1MobileDeviceAccessChange.NetworkLocationPublished) != 0)
                {
                    MayStatisticsChange = true;
                }

                // Roaming requests available?
                if ((change & L1MobileDeviceAccessChange.NetworkRoamingPublished) != 0)
                {
                    MayLocationChange = true;
                }

                // Connection data?
                if ((change & L1MobileDeviceAccessChange.ConnectionDataPublished) != 0)
                {
                    MayConnectionChange = true;
                }

                // Each refresh runs at most once per event, however many change bits asked for it.
                if (MayStatisticsChange)
                    OnNetworkLocationChanged();
                if (MayLocationChange)
                    OnNetworkRoamingChanged();
                if (MayConnectionChange)
                    OnConnectionDataChanged();
            }
            catch (Exception e)
            {
                logger.Log(TraceLevel.Error, e);
            }
        }

        private static void OnNetworkLocationChanged()
        {
            try
            {
                // When NetworkInfo is null, these defaults apply: empty ids and the current tick
                // count, so a previously published value changes to empty.
                string localCellId = string.Empty;
                string localLac = string.Empty;
                string localRncId = string.Empty;
                long localLocationChangeTicks = TickProvider.GetTickCount();

                IL1MobileNetworkInfoAboutLocation NetworkInfo = mobileCore.NetworkInfo;
                if (NetworkInfo != null)
                {
                    localCellId = NetworkInfo.CellId;
                    localLac = NetworkInfo.Lac;
                    localRncId = NetworkInfo.RncId;
                    localLocationChangeTicks = NetworkInfo.LocationChangeTicks;
                }
                
                logger.Log(TraceLevel.Verbose,
                           "PublishLacCell: LAC={0} -> {1}; CELL={2} -> {3}; RNC={4} -> {5}",
                           lac, localLac,
                           cellId, localCellId,
                           rncId, localRncId);

                // Each hotspot is published only when its value changes, with the new value passed
                // as both arguments. For example, LAC "1A" arriving twice publishes once.
                if (lac != localLac)
                {
                    lac = localLac;
                    CustomizationPublisher.Publish(Hotspot.ViewLac, localLac, localLac);
                }
                if (rncId != localRncId)
                {
                    rncId = localRncId;
                    CustomizationPublisher.Publish(Hotspot.ViewRnc, localRncId, localRncId);
                }
                if (cellId != localCellId)
                {
                    cellId = localCellId;
                    CustomizationPublisher.Publish(Hotspot.ViewCell, localCellId, localCellId);
                }

                // StatisticData receives every reading, whether or not it changed.
                StatisticData.ReportChange(localLocationChangeTicks, localLac, localCellId);
            }
            catch (Exception e)
            {
                logger.Log(TraceLevel.Error, e, "OnNetworkLocationChanged");
            }
        }

        private static void OnNetworkRoamingChanged()
        {
            try
            {
                bool localRomaing = false;
                long localRoamingChangeTicks = TickProvider.GetTickCount();

                IL1MobileNetworkInfoAboutRoaming NetworkInfo = mobileCore.NetworkInfo;
                if (NetworkInfo != null)
                {
                    localRomaing = NetworkInfo.Roaming;
                    localRoamingChangeTicks = NetworkInfo.RoamingChangeTicks;
                }

                if (roaming != localRomaing)
                {
                    roaming = localRomaing;
                }

                // Reported on every call; with no network info the value is false, at the current
                // tick count.
                StatisticData.ReportChange(localRoamingChangeTicks, localRomaing);
            }
            catch (Exception e)
            {
                logger.Log(TraceLevel.Error, e, "OnNetworkRoamingChanged");
            }
        }

        private static void OnConnectionDataChanged()
        {
            try
            {
                // Initialize with 0
                long localDataDownload = 0;
                long localDataUpload = 0;
                // Without connection info, both counters are reported as zero at the current tick
                // count.
                long localDataChangeTicks = TickProvider.GetTickCount();

                IL1MobileConnectionInfoAboutData ConnectionInfo = mobileCore.ConnectionInfo;
                if (ConnectionInfo != null)
                {
                    localDataDownload = ConnectionInfo.DataDownload;
                    localDataUpload = ConnectionInfo.DataUpload;
                    localDataChangeTicks = ConnectionInfo.DataChangeTicks;
                }

                if (dataDownload != localDataDownload)
                {
                    dataDownload = localDataDownload;
                }
                if (dataUpload != localDataUpload)
                {
                    dataUpload = localDataUpload;
                }

                // The totals go to StatisticData on every call, whether or not they changed since
                // the last one.
                StatisticData.ReportRxTx(localDataChangeTicks, (ulong)localDataDownload, (ulong)localDataUpload);
            }
            catch (Exception e)
            {
                logger.Log(TraceLevel.Error, e, "OnConnectionDataChanged");
            }
        }
    }
}
