/*
 * Tracks one WLAN connection at a time in a single static field and turns its lifecycle into usage
 * records. ConnectingIsStarted creates the connection, Connected fills it in and adds the first
 * connection event, Update feeds traffic figures into that event list, and Disconnected closes it.
 * On disconnect, the code sums the usage into a locally saved record, optionally hands the session
 * to reporting, and clears the field. Calls are expected in that order, and each method checks for
 * null or an empty event list to cope with calls that arrive out of order.
 */
using System;
using System.Diagnostics;
using Galrotro.DataAccessor;

namespace Galrotro.ReportingManager
    {
    public static class WlanUsage
        {
        /// <summary>
        /// The connection currently tracked; it is null before any start and after a completed
        /// Disconnected, and every method reads or replaces this one field.
        /// </summary>
        private static ReportingUsage.Connection connectionWlan = null;

        public static string GetConnectionString()
            {
            // Returns null rather than empty text when nothing is tracked.
            if (connectionWlan == null) return null;

            return connectionWlan.ToString();
            }            
        
        public static void ConnectingIsStarted(DateTime timeWhenConnectingIsStarted, long ticksWhenConnectingIsStarted)
            {
            // Replaces any connection already tracked without closing or saving it.
            connectionWlan = new ReportingUsage.Connection(timeWhenConnectingIsStarted, ticksWhenConnectingIsStarted);
            }

        public static void Connected(DateTime timeWhenConnected, long ticksWhenConnected, bool isWispr, Galrotro.LogEngine.Tracer tracer, Guid deviceId)
            {
            ReportingManager.InitializeReportingInfo(tracer);

            if (connectionWlan == null)
                {
                // missing log for start of connecting
                connectionWlan = new ReportingUsage.Connection(timeWhenConnected, ticksWhenConnected);
                }

            // When the connecting start was missed, the start and connected times are the same
            // values.
            connectionWlan.SetConnectedWlan(timeWhenConnected, ticksWhenConnected);
            connectionWlan.APN = GetApnForReporting(isWispr);
            connectionWlan.DeviceId = deviceId.ToString();

            // The event added here is what Update and Disconnected depend on; without it both
            // return early because the event list is empty.
            connectionWlan.AddWlanConnectionEvent();
            }

        private static string GetApnForReporting(bool isWispr)
            {
            if (isWispr)
                return "Carrier Authenticated";
            return "other";
            }

        /// <summary>
        /// Current data down and up sent here as total connection usage
        /// </summary>
        /// <param name="currentReceivedData">CurrentDown</param>
        /// <param name="currentSentData">CurrentUp</param>
        public static void Update(long currentReceivedData, long currentSentData, long duration, long maximumReceivedSpeed, long maximumSentSpeed, long minimumReceivedSpeed, long minimumSentSpeed)
            {
            if (connectionWlan == null) return;

            // If connection was closed remotely, ReportUsageConnected may still call this method.
            if (connectionWlan.EvList.EventList.Count < 1) return;

            // Figures go through with the current bearer; note that duration moves ahead of the
            // byte counts compared with this method's own parameter order.
            connectionWlan.EvList.Update(connectionWlan.CurrentBearer, duration, currentReceivedData, currentSentData, maximumReceivedSpeed, maximumSentSpeed, minimumReceivedSpeed, minimumSentSpeed);
            }

        public static void Disconnected(Galrotro.Base.Contracts.L0DisconnectReason disconnectReason, DateTime timeWhenDisconnected, long ticksWhenDisconnected
            )
            {
            // The tracer label carries the disconnect reason, and the using block disposes it on
            // every path, including the early returns.
            using (var disconnectTracer = new Galrotro.LogEngine.Tracer("*REP* E=" + disconnectReason))
                {
                try
                    {
                    if (connectionWlan == null)
                        {
                        disconnectTracer.WriteErrorLine("connection is null");
                        return;
                        }
                    disconnectTracer.WriteTraceLine("CON=" + connectionWlan);

                    // A connection that was started but never reported as connected has no events;
                    // it is logged and left tracked, not cleared.
                    if (connectionWlan.EvList.EventList.Count < 1)
                        {
                        disconnectTracer.WriteErrorLine("Invalid connection: " + connectionWlan);
                        return;
                        }

                    connectionWlan.SetError(disconnectReason, String.Empty);
                    ReportingUsage.ConnectionState cs = connectionWlan.State;
                    // In these four states the disconnecting step is recorded first, so
                    // UI_Disconnected follows a UI_Disconnecting call.
                    if (cs == ReportingUsage.ConnectionState.UI_Connected || cs == ReportingUsage.ConnectionState.Connected || cs == ReportingUsage.ConnectionState.UI_Connecting || cs == ReportingUsage.ConnectionState.UI_Disconnecting)
                        Disconnecting(timeWhenDisconnected, ticksWhenDisconnected);

                    connectionWlan.UI_Disconnected(timeWhenDisconnected, ticksWhenDisconnected);
                    // add data for online application session

                    connectionWlan.EvList.LastConnectionEvent().Duration = connectionWlan.TimeSinceConnected;
                    // WISPr is determined bt APN string at connected event: connectionWlan.EvList.LastConnectionEvent().APN
                    connectionWlan.EvList.LastConnectionEvent().QDown = null;
                    connectionWlan.EvList.LastConnectionEvent().QUp = null;

                    // save latest usage
                    WriteWlanUsageData(disconnectReason);

                    // Usage is saved locally even when reporting is off; only adding the session
                    // and sending depend on this flag.
                    if (ReportingManager.IsReportingOn)
                        {
                        ReportingManager.ReportingSettings.ReportingUsage.Connections.AddSession(connectionWlan);
                        ReportingManager.WriteToSend(disconnectTracer);
                        }
                    // Reached only if no earlier step threw; after an exception the old connection
                    // stays tracked, and a later Connected reuses it.
                    connectionWlan = null;
                    }
                catch (Exception exc)
                    {
                    // Exceptions are logged and swallowed, so callers never see a failure.
                    disconnectTracer.WriteErrorLine(exc);
                    }
                }
            }

        public static void Disconnecting(DateTime timeWhenDisconnectingIsStarted, long ticksWhenDisconnectingIsStarted)
            {
            if (connectionWlan == null)
                {
                // There is no tracer here, so the error goes to the ReportingManager logger.
                ReportingManager.Logger.Log(TraceLevel.Error, "*REP* StartDisconnectingWlanUsage, no connection!");
                return;
                }
            connectionWlan.UI_Disconnecting(timeWhenDisconnectingIsStarted, ticksWhenDisconnectingIsStarted);
            }
        
        private static void WriteWlanUsageData(Galrotro.Base.Contracts.L0DisconnectReason disconnectReason)
            {
            Galrotro.Data.UsageCommon wc = new Galrotro.Data.UsageCommon(Galrotro.Data.RankModuleType.WLAN);
            wc.DisconnectReason = disconnectReason.ToString();
            wc.Start = connectionWlan.Start;

            // sum up usage
            long totalDuration = 0;
            long totalDown = 0;
            long totalUp = 0;
            // Sums every event of the connection; for example, two events with Down 300 and 200
            // give totalDown 500.
            foreach (ReportingUsage.ConnectionEvent ce in connectionWlan.EvList.EventList)
                {
                totalDown += ce.Down;
                totalDuration += ce.Duration;
                totalUp += ce.Up;
                }

            // Integer division drops the remainder, so a total of 1234 becomes 123.
            wc.Duration = totalDuration / 10;
            wc.Down = Galrotro.Platform.Utilities.ByteConversion(totalDown);
            wc.Up = Galrotro.Platform.Utilities.ByteConversion(totalUp);

            // The record is appended to the profile and saved straight away, so it persists even
            // when reporting is off.
            MisaliaSettings.Profile.UsageData.AddWlanConnection(wc);
            MisaliaSettings.Save();
            }

        }

    /// <summary>
    /// Each member is a single bit so values can be combined; All is 0x01+0x04+0x10+0x20 = 0x35,
    /// which leaves 0x02 and 0x08 unset.
    /// </summary>
    [Serializable, Flags]
    internal enum FeatureSet {
        None = 0x00,
        WLAN = 0x01,
        SMS = 0x04,       // 2^2
        ABC = 0x10,       // 2^4
        DialUp = 0x20,    // 2^5
        All = 0x35
    }

    public enum SessionLeg
        {
        /// <summary>
        /// NoService is pinned to 0, and the following members take 1, 2 and 3 implicitly.
        /// </summary>
        NoService = 0,
        G2,
        G3,
        G4,
        }
    }
