/*
 * Turns a stream of connection events into per-segment usage statistics for ReportingManager. The
 * first connect event while state is init loads the interval, quantile percentages and idle
 * thresholds, from the StatOption string for a pure replay or from the reporting data store
 * otherwise. It then sizes one day of per-interval byte buckets for each direction. ReportRxTx
 * spreads counter growth into those buckets. A bearer-family change, location change, day rollover
 * or disconnect calls Estimate, which turns the buckets into idle time, load extremes and
 * quantiles, reports them and starts a new segment. With RECORD; set, every event is also written
 * as a line in the form Simulation replays.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Globalization;
using System.IO;
using Microsoft.Win32;

using Galrotro.ReportingManager;
using Galrotro.LogEngine;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.Base.Contracts;

namespace Galrotro.DeviceAccess.Internals
{
    using ReportingManager = Galrotro.ReportingManager.ReportingManager;

    public static class StatisticData
    {
        /// <summary>
        /// Internal for testing only
        /// </summary>
        internal enum EventEnum
        {
            bearerChange,
            dayChange,
            roaming,
            locationChange,
            disconnect,
            disconnected
        }

        /// <summary>
        /// Internal for testing only
        /// </summary>
        internal enum StateEnum
        {
            /// <summary>
            /// State moves from init to pppConnected or connected on a connect event, to
            /// disconnecting on ReportDisconnect, and to disconnected on ReportDisconnected. No
            /// path sets init again, so settings load only once.
            /// </summary>
            init,
            pppConnected,
            connected,
            disconnecting,
            disconnected
        }

        private const int SecondsPerDay = 24 * 60 * 60;

        /// <summary>
        /// Bucket width in seconds after the configured value is divided by 10, so 100 becomes 10.
        /// A configured value below 10 gives 0, and the SecondsPerDay / interval sizing then throws
        /// DivideByZeroException.
        /// </summary>
        private static int interval;
        private static int quantileNumber;
        private static int[] quantilePercent;
        private static int maxRxTx;

        private static StateEnum state = StateEnum.init;

        /// <summary>
        /// Taken by ReportRxTx and Estimate. On a day rollover Estimate runs inside ReportRxTx's
        /// lock, which works because a C# lock is reentrant on the same thread.
        /// </summary>
        private static object thisLock = new object();

        /// <summary>
        /// reducedConnectionType is the bearer family (g3 or gprs) on which segments are split, and
        /// bestConnectionType is the highest bearer seen within that family. The start* fields
        /// describe the open segment and are what Estimate reports.
        /// </summary>
        private static ConnectionType reducedConnectionType;
        private static ConnectionType bestConnectionType;
        private static bool startRoaming;
        private static string startCarrierId;
        private static string startLac;
        private static string startCellId;

        /// <summary>
        /// Ticks are treated as milliseconds, since they are divided by 1000 for seconds.
        /// startTickCount marks the start of the segment or day, and lastTickCount the last
        /// accepted Rx/Tx sample.
        /// </summary>
        private static ulong tickCount;
        private static ulong startTickCount;
        private static ulong lastTickCount;

        internal struct RxTxData
        {
            internal uint threshold;     // bytes per interval
            internal ulong startByteCount;  // global rx caounter on disconnect
            internal ulong lastByteCount;   // current rx counter
            internal uint[] xData;
        }

        private static RxTxData rx;
        private static RxTxData tx;

        /// <summary>
        /// Highest bucket index in use for the open segment. ProcessData sorts and clears buckets 0
        /// through lastIndex.
        /// </summary>
        private static int lastIndex;
        private static Logger logger;

        private static string regStatOption = string.Empty;
        private static string regStatPath = string.Empty;
        private static bool isRecordEnabled = false;
        /// <summary>
        /// Record file opened once as StatPath plus a dot and the process id, for example
        /// stats.txt.4312. It is flushed on each disconnect event.
        /// </summary>
        private static StreamWriter sw;

        private static void InitializeStatisticData()
        {
            logger = Logger.GetLogger(CommonStrings.ConnectionServicesLoggerName, CommonStrings.ConnectionServicesLoggerId);

            regStatOption = RegistryData.ReadVfUser("StatOption", true).ToUpper(CultureInfo.InvariantCulture);
            regStatPath = RegistryData.ReadVfUser("StatPath", true);
            // Recording starts only when RECORD; is present and a path is set. With an empty path
            // the problem is only logged and nothing is written.
            if (!string.IsNullOrEmpty(regStatOption) && regStatOption.Contains("RECORD;"))
            {
                if (string.IsNullOrEmpty(regStatPath))
                {
                    if (logger != null) { logger.Log(TraceLevel.Error, "StatOption set but StatPath empty"); }
                }
                else
                {
                    isRecordEnabled = true;
                    sw = new StreamWriter(regStatPath + "." + Process.GetCurrentProcess().Id.ToString());
                }
            }

            // Registry settings are used only for a pure replay. With RECORD; present, even
            // alongside REPLAY;, the data store values apply.
            if (!string.IsNullOrEmpty(regStatOption) && regStatOption.Contains("REPLAY;") && !regStatOption.Contains("RECORD;"))
            {
                initFromRegisry();
            }
            else
            {
                initFromDataStore();
            }

            maxRxTx = SecondsPerDay / interval;
            rx.xData = new uint[maxRxTx];
            tx.xData = new uint[maxRxTx];
        }

        private static void initFromRegisry()
        {
            // For the sample in the trailing comment, INTR=100 gives interval 10, Q gives seven
            // percentages and RXTH=14 gives an rx threshold of 14. Words such as REPLAY and the
            // empty tail match no branch. Settings with no word keep their current value, which
            // starts at zero for interval and the thresholds.
            string regStatOption = RegistryData.ReadVfUser("StatOption", true).ToUpper(CultureInfo.InvariantCulture); // INTR=100;Q=5,20,35,50,65,80,95;RXTH=14
            string[] words = regStatOption.Split(new char[] { ';' });
            foreach (string word in words)
            {
                // A word is handled by the first of INT, Q, RXTH or TXTH that it contains. The
                // number after the = sign is used, or the part before it when the name is not in
                // front.
                if (word.Contains("INT"))
                {
                    string[] digits = word.Split(new char[] { '=' });
                    if (digits[0].Contains("INT"))
                    {
                        interval = Convert.ToInt32(digits[1]) / 10;
                    }
                    else
                    {
                        interval = Convert.ToInt32(digits[0]) / 10;
                    }
                }
                else if (word.Contains("Q"))
                {
                    string[] digits = word.Split(new char[] { '=' });
                    string[] numbers;
                    if (digits[0].Contains("Q"))
                    {
                        numbers = digits[1].Split(new char[] { ',' });
                    }
                    else
                    {
                        numbers = digits[0].Split(new char[] { ',' });
                    }
                    quantilePercent = new int[numbers.Length];
                    quantileNumber = numbers.Length;
                    for (int i = 0; i < numbers.Length; i++)
                        quantilePercent[i] = Convert.ToInt32(numbers[i]);
                }
                else if (word.Contains("RXTH"))
                {
                    string[] digits = word.Split(new char[] { '=' });
                    if (digits[0].Contains("RXTH"))
                    {
                        rx.threshold = Convert.ToUInt32(digits[1]);
                    }
                    else
                    {
                        rx.threshold = Convert.ToUInt32(digits[0]);
                    }
                }
                else if (word.Contains("TXTH"))
                {
                    string[] digits = word.Split(new char[] { '=' });
                    if (digits[0].Contains("TXTH"))
                    {
                        tx.threshold = Convert.ToUInt32(digits[1]);
                    }
                    else
                    {
                        tx.threshold = Convert.ToUInt32(digits[0]);
                    }
                }
            }
        }

        private static void initFromDataStore()
        {
            // Uses the same division by 10 as the registry path. Quantile positions are read
            // 1-based, and transmit reuses the receive idle threshold.
            interval = ReportingManager.ReportingSettings.ReportingInfo.Product.DefQuantiles.SampleInterval / 10;
            quantileNumber = ReportingManager.ReportingSettings.ReportingInfo.Product.DefQuantiles.NumberQuantiles;
            quantilePercent = new int[quantileNumber];
            for (int i = 0; i < quantileNumber; i++)
            {
                quantilePercent[i] = ReportingManager.ReportingSettings.ReportingInfo.Product.DefQuantiles.Quantile(i + 1);
            }

            rx.threshold = (uint)ReportingManager.ReportingSettings.ReportingInfo.Product.DefQuantiles.IdleThreshold;
            tx.threshold = rx.threshold;
        }


        /// <summary>
        /// Resets the byte counters and bucket index for a new session. The bucket arrays are left
        /// as they are, since ProcessData zeroes the part it used.
        /// </summary>
        private static void InitializeConnectionData()
        {
            rx.startByteCount = 0;
            tx.startByteCount = 0;
            rx.lastByteCount = 0;
            tx.lastByteCount = 0;
            lastIndex = 0;
        }

        /// <summary>
        /// Replaces the LAC with Reporting.NotAvailable when the operator profile turns LAC
        /// reporting off. Every stored or compared LAC passes through here, so with reporting off a
        /// LAC difference never triggers a location change.
        /// </summary>
        private static string CheckLac(string lac)
        {
            if (OpcoSettings.Profile.ReportingData.LAC)
                return lac;
            return Reporting.NotAvailable;
        }

        private static string CheckCellId(string cellId)
        {
            if (OpcoSettings.Profile.ReportingData.Cell)
                return cellId;
            return Reporting.NotAvailable;
        }

        /// <summary>
        /// Starts a session at the PPP stage. It loads settings on the first event, records the
        /// call, resets counters and start values, and reports Connected. A wrong state is only
        /// logged, and the session restarts anyway without running Estimate.
        /// </summary>
        public static void ReportPPPConnected(long tick, ConnectionType bearer, bool roaming, string carrierId, string lac, string cellId)
        {
            if (state == StateEnum.init)
            {
                InitializeStatisticData();
            }

            tickCount = (ulong)tick;

            if (isRecordEnabled)
            {
                sw.WriteLine("ReportPPPConnected;" + tickCount.ToString(CultureInfo.InvariantCulture)
                    + ";" + bearer.ToString() + ";" + roaming.ToString() + ";" + carrierId + ";" + lac + ";" + cellId);
            }
            if (state != StateEnum.init && state != StateEnum.disconnected)
            {
                if (logger != null) { logger.Log(TraceLevel.Error, "ReportConnected: wrong state " + state.ToString()); }
            }
            // With an unrecognised bearer the family becomes unknown and the session still starts.
            // A later ReportConnected with a known bearer then counts as a family change.
            ReduceConnectionType(bearer, out reducedConnectionType);

            InitializeConnectionData();
            startTickCount = tickCount;
            bestConnectionType = bearer;
            startRoaming = roaming;
            startCarrierId = carrierId;
            startLac = CheckLac(lac);
            startCellId = CheckCellId(cellId);

            ReportingManager.Connected(bearer, roaming, carrierId, startLac, startCellId);

            state = StateEnum.pppConnected;
        }

        public static void ReportConnected(long tick, ConnectionType bearer, bool roaming, string carrierId, string lac, string cellId)
        {
            ConnectionType reducedBearer;

            if (state == StateEnum.init)
            {
                InitializeStatisticData();
            }

            tickCount = (ulong)tick;

            if (isRecordEnabled)
            {
                sw.WriteLine("ReportConnected;" + tickCount.ToString(CultureInfo.InvariantCulture)
                    + ";" + bearer.ToString() + ";" + roaming.ToString() + ";" + carrierId + ";" + lac + ";" + cellId);
            }
            if (state != StateEnum.init && state != StateEnum.pppConnected && state != StateEnum.disconnected)
            {
                if (logger != null) { logger.Log(TraceLevel.Error, "ReportConnected: wrong state " + state.ToString()); }
            }
            // An unrecognised bearer returns here after being recorded, leaving state and session
            // unchanged.
            if (!ReduceConnectionType(bearer, out reducedBearer))
            {
                return;
            }

            // After a PPP connect the session carries on. A new family closes the old segment
            // through Estimate before the family is stored, while the same family only updates the
            // best bearer. From any other state, including a repeated connected, a fresh session
            // starts without Estimate.
            if (state == StateEnum.pppConnected)
            {
                if (reducedBearer != reducedConnectionType)
                {
                    Estimate(EventEnum.bearerChange);
                    ReportingManager.ConnectionChanged(bearer, startLac, startCellId, (long)rx.lastByteCount, (long)tx.lastByteCount);
                    reducedConnectionType = reducedBearer;
                    bestConnectionType = bearer;
                }
                else
                {
                    if (reducedConnectionType == ConnectionType.gprs)
                    {
                        bestConnectionType = ReportingManager.HighestGprsBearer(bearer, bestConnectionType);
                    }
                    else
                    {
                        bestConnectionType = ReportingManager.Highest3GBearer(bearer, bestConnectionType);
                    }
                }
            }
            else
            {
                InitializeConnectionData();
                startTickCount = tickCount;
                bestConnectionType = bearer;
                startRoaming = roaming;
                startCarrierId = carrierId;
                startLac = CheckLac(lac);
                startCellId = CheckCellId(cellId);
                reducedConnectionType = reducedBearer;

                ReportingManager.Connected(bearer, roaming, carrierId, startLac, startCellId);
            }

            state = StateEnum.connected;
        }

        /// <summary>
        /// Splits on bearer family as the PPP path of ReportConnected does. For example, hsdpa to
        /// edge moves from g3 to gprs and closes a segment, while hsdpa to hsupa stays g3 and only
        /// keeps the better bearer via Highest3GBearer.
        /// </summary>
        public static void ReportChange(long tick, ConnectionType bearer)
        {
            tickCount = (ulong)tick;

            if (isRecordEnabled)
            {
                sw.WriteLine("ReportChange_Bearer;" + tickCount.ToString(CultureInfo.InvariantCulture)
                    + ";" + bearer.ToString());
            }

            // Outside an open session the event is recorded but otherwise ignored. Before the
            // first connect, even recording is off.
            if (state != StateEnum.connected && state != StateEnum.pppConnected)
            {
                if (logger != null) { logger.Log(TraceLevel.Error, "ReportChange: wrong state " + state.ToString()); }
                return;
            }

            ConnectionType reducedBearer;
            if (!ReduceConnectionType(bearer, out reducedBearer))
            {
                return;
            }

            if (reducedBearer != reducedConnectionType)
            {
                Estimate(EventEnum.bearerChange);
                ReportingManager.ConnectionChanged(bearer, startLac, startCellId, (long)rx.lastByteCount, (long)tx.lastByteCount);
                reducedConnectionType = reducedBearer;
                bestConnectionType = bearer;
            }
            else
            {
                if (reducedConnectionType == ConnectionType.gprs)
                {
                    bestConnectionType = ReportingManager.HighestGprsBearer(bearer, bestConnectionType);
                }
                else
                {
                    bestConnectionType = ReportingManager.Highest3GBearer(bearer, bestConnectionType);
                }
            }
        }

        public static void ReportChange(long tick, bool roaming)
        {
            tickCount = (ulong)tick;

            if (isRecordEnabled)
            {
                sw.WriteLine("ReportChange_Roaming;" + tickCount.ToString(CultureInfo.InvariantCulture) + ";"
                    + roaming.ToString(CultureInfo.InvariantCulture));
            }

            if (state != StateEnum.connected && state != StateEnum.pppConnected)
            {
                if (logger != null) { logger.Log(TraceLevel.Error, "ReportChange: wrong state " + state.ToString()); }
                return;
            }

            // A roaming change only updates the segment's flag and closes nothing, so the segment
            // reports the value current when Estimate next runs.
            if (roaming != startRoaming)
            {
                startRoaming = roaming;
            }
        }

        public static void ReportChange(long tick, string lac, string cellId)
        {
            tickCount = (ulong)tick;

            if (isRecordEnabled)
            {
                sw.WriteLine("ReportChange_LacCellId;" + tickCount.ToString(CultureInfo.InvariantCulture) + ";" + lac + ";" + cellId);
            }

            if (state != StateEnum.connected && state != StateEnum.pppConnected)
            {
                if (logger != null) { logger.Log(TraceLevel.Error, "ReportChange: wrong state " + state.ToString()); }
                return;
            }

            // Compares masked values. Estimate runs before startLac and startCellId change, so the
            // closed segment keeps the old location, and ConnectionChanged then carries the new
            // one.
            if ((CheckLac(lac) != startLac)
                || (CheckCellId(cellId) != startCellId))
            {
                Estimate(EventEnum.locationChange);
                startLac = CheckLac(lac);
                startCellId = CheckCellId(cellId);
                ReportingManager.ConnectionChanged(bestConnectionType, startLac, startCellId, (long)rx.lastByteCount, (long)tx.lastByteCount);
            }
        }

        /// <summary>
        /// argRx and argTx are cumulative counters. Each sample adds the growth since the last
        /// accepted one to the bucket for its elapsed time.
        /// </summary>
        public static void ReportRxTx(long argTick, ulong argRx, ulong argTx)
        {
            lock (thisLock)
            {
                tickCount = (ulong)argTick;

                if (isRecordEnabled)
                {
                    sw.WriteLine("ReportRxTx;" + tickCount.ToString(CultureInfo.InvariantCulture)
                        + ";" + argRx.ToString(CultureInfo.InvariantCulture) + ";" + argTx.ToString(CultureInfo.InvariantCulture));
                }

                if (state != StateEnum.connected && state != StateEnum.pppConnected)
                {
                    if (logger != null) { logger.Log(TraceLevel.Warning, "ReportRxTx: wrong state " + state.ToString()); }
                    return;
                }

                // A counter that went backwards drops the sample without updating the stored
                // counts, so the next larger reading is measured from the older values.
                if ((argRx < rx.lastByteCount) || (argTx < tx.lastByteCount))
                {
                    if (logger != null)
                    {
                        logger.Log(TraceLevel.Verbose, "AddRxTx: Rx=" + rx.lastByteCount.ToString(CultureInfo.InvariantCulture)
                            + "/" + argRx.ToString(CultureInfo.InvariantCulture)
                            + ", Tx=" + tx.lastByteCount.ToString(CultureInfo.InvariantCulture)
                            + "/" + argTx.ToString(CultureInfo.InvariantCulture));
                    }
                    return;
                }

                // Whole seconds since startTickCount divided by interval. With interval 10 and
                // 35,000 ms elapsed, 35 / 10 gives bucket 3.
                int index = (int)(((tickCount - startTickCount) / 1000) / (ulong)interval);
                // Past the last bucket, a whole day is closed. Estimate runs over every bucket,
                // startTickCount moves one day on and the index drops by maxRxTx, repeating for
                // gaps longer than a day.
                while (index >= maxRxTx)
                {
                    lastIndex = maxRxTx - 1;
                    Estimate(EventEnum.dayChange);
                    ReportingManager.ConnectionChanged((long)rx.lastByteCount, (long)tx.lastByteCount);
                    index -= maxRxTx;
                    startTickCount += SecondsPerDay * 1000;
                }

                ulong incrRx = argRx - rx.lastByteCount;
                ulong incrTx = argTx - tx.lastByteCount;

                ulong nextTick = ((ulong)index * 1000 * (ulong)interval) + startTickCount;
                // The increment goes whole into this bucket when it is bucket 0 or the previous
                // sample was already at or after the bucket's start, nextTick.
                if (index == 0 || lastTickCount >= nextTick)
                {
                    rx.xData[index] += (uint)incrRx;
                    tx.xData[index] += (uint)incrTx;
                }
                else
                {
                    // Otherwise the increment is split by time around the boundary. With the
                    // boundary at 30,000, the previous sample at 25,000, the current one at 35,000
                    // and 1,000 bytes, 500 go to bucket index-1 and 500 to index. xxxTx and yyyTx
                    // hold the receive split; xxxRx and yyyRx hold the transmit split.
                    ulong xxxTx = (incrRx * (nextTick - lastTickCount)) / (tickCount - lastTickCount);
                    ulong yyyTx = incrRx - xxxTx;
                    ulong xxxRx = (incrTx * (nextTick - lastTickCount)) / (tickCount - lastTickCount);
                    ulong yyyRx = incrTx - xxxRx;

                    rx.xData[index - 1] += (uint)xxxTx;
                    rx.xData[index] += (uint)yyyTx;
                    tx.xData[index - 1] += (uint)xxxRx;
                    tx.xData[index] += (uint)yyyRx;
                }

                rx.lastByteCount = argRx;
                tx.lastByteCount = argTx;
                lastIndex = index;
                lastTickCount = tickCount;
                // A UsageException from the usage update is ignored; the sample is already stored
                // in the buckets and counters.
                try
                {
                    ReportingManager.UpdateCurrentUsage((long)argRx, (long)argTx);
                }
                catch (UsageException)
                {
                }
            }
        }

        /// <summary>
        /// Closes the segment with Estimate and moves to disconnecting, so ReportDisconnected does
        /// not estimate again. Before any connect, the wrong state logs only a warning; in later
        /// states it logs an error.
        /// </summary>
        public static void ReportDisconnect(long tick, DisconnectReason reason)
        {
            tickCount = (ulong)tick;

            if (isRecordEnabled)
            {
                sw.WriteLine("ReportDisconnect;" + tickCount.ToString(CultureInfo.InvariantCulture) + ";" + reason.ToString());
            }

            if (state != StateEnum.connected && state != StateEnum.pppConnected)
            {
                TraceLevel tl;
                if (state == StateEnum.init)
                {
                    tl = TraceLevel.Warning;
                }
                else
                {
                    tl = TraceLevel.Error;
                }
                if (logger != null) { logger.Log(tl, "ReportDisconnect: wrong state " + state.ToString()); }
                return;
            }

            Estimate(EventEnum.disconnect);

            state = StateEnum.disconnecting;
            ReportingManager.Disconnect(reason);

            if (isRecordEnabled)
            {
                sw.Flush();
            }
        }

        public static void ReportDisconnected(long tick, DisconnectReason reason, string errorTxt)
        {
            tickCount = (ulong)tick;

            if (isRecordEnabled)
            {
                sw.WriteLine("ReportDisconnected;" + tickCount.ToString(CultureInfo.InvariantCulture)
                    + ";" + reason.ToString() + ";" + errorTxt);
            }

            // A repeated ReportDisconnected forwards to ReportingManager again only when it
            // carries error text.
            if (state == StateEnum.disconnected)
            {
                // already got called
                if (logger != null) { logger.Log(TraceLevel.Warning, "ReportDisconnected: called again"); }
                if (!string.IsNullOrEmpty(errorTxt))
                {
                    ReportingManager.Disconnected(reason, errorTxt);
                }
                return;
            }

            if (state != StateEnum.disconnecting && state != StateEnum.connected && state != StateEnum.pppConnected)
            {
                if (logger != null) { logger.Log(TraceLevel.Error, "ReportDisconnected: wrong state " + state.ToString()); }
            }

            // Only init stops here. Disconnecting, connected and pppConnected go on, and only the
            // last two still need Estimate, because ReportDisconnect did not run for them.
            if (state == StateEnum.init) return;

            if (state != StateEnum.disconnecting)
            {
                Estimate(EventEnum.disconnected);
            }

            state = StateEnum.disconnected;
            ReportingManager.Disconnected(reason, errorTxt);

            if (isRecordEnabled)
            {
                sw.Flush();
            }
        }

        /// <summary>
        /// Duration is tickCount minus startTickCount in ticks. Bearer is the family name and
        /// CurrentBearer the best bearer within it.
        /// </summary>
        private static ReportingUsage.ConnectionEvent CreateConnectionEvent()
        {
            return new ReportingUsage.ConnectionEvent
            {
                Bearer = reducedConnectionType.ToString(),
                Cell = startCellId,
                CurrentBearer = bestConnectionType,
                Duration = (long)(tickCount - startTickCount),
                IsRoaming = startRoaming,
                LAC = startLac,
                NetworkId = startCarrierId
            };
        }

        /// <summary>
        /// Sorts buckets 0 through lastIndex in ascending order and counts the leading ones at or
        /// below threshold as idle. MinLoad, MaxLoad and the quantiles are read from the remaining
        /// buckets as per-second rates. Load is the counter growth since startByteCount.
        /// </summary>
        private static void ProcessData(RxTxData data, ReportingUsage.ConnectionTransfer argData)
        {
            argData.IdleTime = 0;
            argData.Load = (long)(data.lastByteCount - data.startByteCount);

            Array.Sort(data.xData, 0, lastIndex + 1);
            int index;
            for (index = 0; index <= lastIndex; index++)
            {
                if (data.xData[index] > data.threshold) break;
                argData.IdleTime += 1;   // count idle seconds
            }
            // Three idle buckets with interval 10 give 3 * 100 = 300.
            argData.IdleTime *= interval * 10;

            int newLastIndex = lastIndex - index + 1;    // number of all data above threshold
            if (newLastIndex > 0)
            {
                argData.MinLoad = (long)data.xData[index] / interval;

                StringBuilder allQ = new StringBuilder();
                for (int i = 0; i < quantileNumber; i++)
                {
                    // q is the rounded position of the percentage among the above-threshold
                    // buckets, offset past the idle ones. With lastIndex 9 and four idle buckets,
                    // index is 4 and newLastIndex is 6, so 50 percent gives (5 * 50 + 50) / 100 =
                    // 3 and q = 7.
                    int q = (((newLastIndex - 1) * quantilePercent[i]) + 50) / 100;
                    q += index;
                    allQ.Append(((long)data.xData[q] / interval).ToString(CultureInfo.InvariantCulture) + ",");
                }
                // Drops the trailing comma. This needs quantileNumber of at least one; with none
                // the length would become -1 and throw.
                allQ.Length -= 1;
                argData.Quantiles = allQ.ToString();

                argData.MaxLoad = (long)data.xData[lastIndex] / interval;
            }
            else
            {
                argData.MinLoad = 0;
                argData.MaxLoad = 0;
                StringBuilder allQ = new StringBuilder();
                for (int i = 0; i < quantileNumber; i++)
                {
                    allQ.Append(0.ToString(CultureInfo.InvariantCulture) + ",");
                }
                allQ.Length -= 1;
                argData.Quantiles = allQ.ToString();
            }

            // Zeroes the buckets used so the next segment starts from empty buckets.
            Array.Clear(data.xData, 0, lastIndex + 1);

            data.startByteCount = data.lastByteCount;
            data.lastByteCount = 0;
        }

        /// <summary>
        /// Closes the open segment. It fixes lastIndex, builds both directions' statistics, reports
        /// them and resets lastIndex. Outside a day change it also restarts the segment at the
        /// current tick. On a day change, ReportRxTx has already set lastIndex and moves
        /// startTickCount itself.
        /// </summary>
        private static void Estimate(EventEnum why)
        {
            lock (thisLock)
            {

                var dataCONN = CreateConnectionEvent();
                using (Tracer enter = new Tracer(why))
                {
                    if (why != EventEnum.dayChange)
                    {
                        // The elapsed bucket is capped to the array and stepped back by one when
                        // it lies past the last bucket with data. With lastIndex 5 and elapsed
                        // bucket 8 the result is 7, so buckets 6 and 7 count as idle and the
                        // unfinished bucket 8 is left out.
                        int newLastIndex = (int)(((tickCount - startTickCount) / 1000) / (ulong)interval);
                        if (newLastIndex >= maxRxTx) newLastIndex = maxRxTx - 1;
                        if (newLastIndex > lastIndex) newLastIndex--;
                        if (newLastIndex < 0) newLastIndex = 0;
                        lastIndex = newLastIndex;
                    }

                    ProcessData(rx, dataCONN.Rx);
                    ProcessData(tx, dataCONN.Tx);
                    if (logger != null) { logger.Log(TraceLevel.Info, "StatisticData i=" + lastIndex + " Rx: " + dataCONN.Rx + " Tx: " + dataCONN.Tx); }
                    ReportingManager.Statistics(dataCONN);

                    if (why != EventEnum.dayChange)
                    {
                        startTickCount = tickCount;
                    }
                    lastIndex = 0;
                }
            }
        }

        /// <summary>
        /// Groups g3, hsdpa, hsupa, hspaPlus and hspaPlusDual into the g3 family, and gprs, edge
        /// and gsmCs into the gprs family. Any other type is logged, gives unknown and returns
        /// false, which makes ReportConnected and the bearer ReportChange stop early.
        /// </summary>
        private static bool ReduceConnectionType(ConnectionType connectionType, out ConnectionType reducedType)
        {
            bool retVal = true;
            switch (connectionType)
            {
                case ConnectionType.g3:
                case ConnectionType.hsdpa:
                case ConnectionType.hsupa:
                case ConnectionType.hspaPlus:
                case ConnectionType.hspaPlusDual:
                    reducedType = ConnectionType.g3;
                    break;
                case ConnectionType.gprs:
                case ConnectionType.edge:
                case ConnectionType.gsmCs:
                    reducedType = ConnectionType.gprs;
                    break;
                default:
                    retVal = false;
                    if (logger != null) { logger.Log(TraceLevel.Error, "AddConnect: unknown ConnectionType " + connectionType.ToString()); }
                    reducedType = ConnectionType.unknown;
                    break;
            }
            return retVal;
        }

    }
}
