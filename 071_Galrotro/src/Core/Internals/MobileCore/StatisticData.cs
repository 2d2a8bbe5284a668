namespace Galrotro.Core.Internals.MobileCore
{
    using System;
    using System.Diagnostics;
    using System.Globalization;
    using System.Text;
    using Galrotro.Base.Contracts;
    using Galrotro.Common;
    using Galrotro.Data;
    using Galrotro.DataAccessor;
    using Galrotro.LogEngine;
    using Galrotro.Platform;
    using Galrotro.ReportingManager;
    using Galrotro.ReportingManager.ReportingUsage;
    using Galrotro.Base.Win32;

    internal static class StatisticData
    {
        private enum StateEnum
        {
            init,
            connected,
            disconnecting,
            disconnected
        }

        private enum EventEnum
        {
            Connected,
            RxTx,
            BearerChange,
            DayChange,
            Roaming,
            LocationChange,
            Disconnect,
            Disconnected
        }

        struct RxTxData
        {
            internal uint threshold;        // Data less than this are regarded as line drop.
            internal long lastByteCount;    // To get bytes transferred since last estimating.
            internal uint[] xData;          // Store Rx/Tx data in interval per unit.
        }

        //---------------------------------------------------------------------------------------------
        // Declarations

        const int SecondsPerDay = 86400;

        private static int interval;            // Default interval of Rx+Tx data (second)
        private static int quantileNumber;      // Number of quantiles
        private static int[] quantilePercent;   // Percentage of quantiles
        private static int maxRxTx;             // Data size for Rx/Tx traffic in a day.
        private static StateEnum state = StateEnum.init;
        private static SessionLeg sessionLeg;   // Current session leg in measuring.
        private static ConnectionType bestConnectionType;
        private static bool startRoaming = false;
        private static int startCarrierId = 0;
        private static string startLac = string.Empty;        // Measured region LAC
        private static string startCellId = string.Empty;     // Measured region Cell-ID

        private static long tickCount;
        private static long startTickCount;  // To manage Rx/Tx of every unit.
        private static long lastTickCount;   // Necessary to handle Rx/Tx over unit-border.

        private static RxTxData rx;          // Rx information since measuring start.
        private static RxTxData tx;          // Tx information since measuring start.

        private static int lastIndex;        // Last updated index of xRx[xTx]Data.
        private readonly static Logger logger;

        private readonly static object thisLock = new object();

        //---------------------------------------------------------------------------------------------
        // For debugging: Prove of tick-sequence
        private static long oldTick;
        private static EventEnum oldAction;

        //---------------------------------------------------------------------------------------------
        // Initializes stuff
        static StatisticData()
        {
            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Device, "MOBILE");
            
            InitFromDataStore();
            // One slot per interval in a day; e.g. an interval of 60 s gives 86400 / 60 = 1440
            // slots. An interval of zero here throws at type initialization.
            maxRxTx = SecondsPerDay / interval;

            rx.xData = new uint[maxRxTx];
            tx.xData = new uint[maxRxTx];
        }

        //---------------------------------------------------------------------------------------------
        /// <summary>
        /// <para>Description: Initializes from data-store.</para>
        /// <para>Exceptions: No.</para>
        /// </summary>
        private static void InitFromDataStore()
        {
            // The configured sample interval is divided by ten to get seconds; e.g. a setting of
            // 600 gives a 60 s interval.
            interval = ReportingManager.ReportingSettings.ReportingInfo.Product.DefQuantiles.SampleInterval / 10;

            quantileNumber = ReportingManager.ReportingSettings.ReportingInfo.Product.DefQuantiles.NumberQuantiles;
            quantilePercent = new int[quantileNumber];
            for (int i = 0; i < quantileNumber; i++)
            {
                // Quantile positions are one-based in the settings, so slot i reads quantile i +
                // 1.
                quantilePercent[i] = ReportingManager.ReportingSettings.ReportingInfo.Product.DefQuantiles.Quantile(i + 1);
            }

            // A slot holding this many bytes or fewer counts as idle in ProcessData.
            rx.threshold = (uint)ReportingManager.ReportingSettings.ReportingInfo.Product.DefQuantiles.IdleThreshold;
            tx.threshold = (uint)ReportingManager.ReportingSettings.ReportingInfo.Product.DefQuantiles.IdleThreshold;
        }

        //---------------------------------------------------------------------------------------------
        /// <summary>
        /// <para>Description: Initializes connection dependent data.</para>
        /// <para>Exceptions: No.</para>
        /// </summary>
        private static void InitializeConnectionData()
        {
            rx.lastByteCount = 0;
            tx.lastByteCount = 0;
            lastIndex = 0;
        }

        //---------------------------------------------------------------------------------------------
        /// <summary>
        /// <para>Description: Returns LAC if availble.</para>
        /// <para>Exceptions: No.</para>
        /// </summary>
        private static string CheckLac(string lac)
        {
            // When LAC reporting is off, the placeholder is stored instead, so later change checks
            // compare placeholders and never see a LAC change.
            return OpcoSettings.Profile.ReportingData.LAC ? lac : Reporting.NotAvailable;
        }

        //---------------------------------------------------------------------------------------------
        /// <summary>
        /// <para>Description: Returns Cell-ID if availble.</para>
        /// <para>Exceptions: No.</para>
        /// </summary>
        private static string CheckCellId(string cellId)
        {
            return OpcoSettings.Profile.ReportingData.Cell ? cellId : Reporting.NotAvailable;
        }
        //---------------------------------------------------------------------------------------------
        /// <summary>
        /// <para>Description: Returns the last TickCount if the given tick is older.</para>
        /// <para>Exceptions: No.</para>
        /// </summary>
        private static long CheckTick(long tick, EventEnum action)
        {
            // For debugging
            if (tick < oldTick)
            {
                logger.Log(TraceLevel.Warning, "CheckTick: negative time delta, old={0}({1}), new={2}({3})", oldTick, oldAction, tick, action);
                return oldTick;
            }
            oldTick = tick;
            oldAction = action;

            return tick;
        }
        #region Report item
        //---------------------------------------------------------------------------------------------
        /// <summary>
        /// <para>Description: Notifies that connection is established.</para>
        /// <para>Exceptions: No.</para>
        /// </summary>
        public static void ReportConnected(long tick, ConnectionType bearer, bool roaming, int carrierId, string lac, string cellId)
        {
            lock (thisLock)
            {
                tickCount = CheckTick(tick, EventEnum.Connected);
                if (state != StateEnum.init && state != StateEnum.disconnected)
                {
                    logger.Log(TraceLevel.Error, "ReportConnected: wrong state " + state);
                }
                // A second connect without a disconnect first closes the running session, so its
                // statistics are reported before the buffers are reset.
                if (state == StateEnum.connected)
                {
                    ReportDisconnected(tick, L0DisconnectReason.WakeUp, string.Empty);
                }

                // Determine a leg of this session.
                SessionLeg sessionLeg = ReportingManager.GetSessionLeg(bearer);

                // Byte counters restart at zero for each connection; the later deltas rely on the
                // new connection's counters also starting from zero.
                InitializeConnectionData();

                startTickCount = tickCount;
                bestConnectionType = bearer;
                startRoaming = roaming;
                startCarrierId = carrierId;
                startLac = CheckLac(lac);
                startCellId = CheckCellId(cellId);
                // The leg is stored only after the old session was closed above, because that
                // close reports the old leg.
                StatisticData.sessionLeg = sessionLeg;

                ReportingManager.Connected(bearer, roaming, carrierId, startLac, startCellId);

                state = StateEnum.connected;
            }
        }

        //---------------------------------------------------------------------------------------------
        /// <summary>
        /// <para>Description: Notifies that the best connection is changed.</para>
        /// <para>Exceptions: No.</para>
        /// </summary>
        public static void ReportChange(long tick, ConnectionType bearer)
        {
            lock (thisLock)
            {
                // Before a connection exists, only the starting values are updated, so the next
                // connect begins with the latest bearer and leg.
                if (state == StateEnum.init || state == StateEnum.disconnected)
                {
                    // Initializing sessionLeg here to avoid sending a leg disconnect if bearer
                    // changed twice before the real connect (QMS_SAME_BEARER).
                    sessionLeg = ReportingManager.GetSessionLeg(bearer);
                    bestConnectionType = bearer;
                    return;
                }

                if (state != StateEnum.connected)
                {
                    TraceLevel traceLevel = (state == StateEnum.disconnecting) ? TraceLevel.Warning : TraceLevel.Error;
                    logger.Log(traceLevel, "ReportChange_Bearer: wrong state " + state);
                    return;
                }

                tickCount = CheckTick(tick, EventEnum.BearerChange);

                SessionLeg newLeg = ReportingManager.GetSessionLeg(bearer);
                // A leg change closes the current statistics period and starts a new one; a bearer
                // change within the same leg only keeps the highest bearer.
                if (newLeg != sessionLeg)
                {
                    Estimate(EventEnum.BearerChange);
                    ReportingManager.ConnectionChanged(bearer, startLac, startCellId, rx.lastByteCount, tx.lastByteCount);
                    sessionLeg = newLeg;
                    bestConnectionType = bearer;
                }
                else
                {
                    // Accumulate highest bearer within session leg
                    try
                    {
                        bestConnectionType = ReportingManager.HighestBearer(sessionLeg, bearer, bestConnectionType);
                    }
                    catch (Exception ex)
                    {
                        // If the highest bearer cannot be determined, None is kept rather than a
                        // possibly wrong bearer.
                        bestConnectionType = ConnectionType.None;
                        logger.Log(TraceLevel.Warning, ex, "ReportChange(): HighestBearer()");
                    }
                }
            }
        }

        //---------------------------------------------------------------------------------------------
        /// <summary>
        /// <para>Description: Notifies that service area roaming condition is changed.</para>
        /// <para>Exceptions: No.</para>
        /// </summary>
        public static void ReportChange(long tick, bool roaming)
        {
            lock (thisLock)
            {
                if (state == StateEnum.init || state == StateEnum.disconnected)
                {
                    startRoaming = roaming;
                    return;
                }

                if (state != StateEnum.connected)
                {
                    TraceLevel traceLevel = (state == StateEnum.disconnecting) ? TraceLevel.Warning : TraceLevel.Error;
                    logger.Log(traceLevel, "ReportChange_Roaming: wrong state " + state);
                    return;
                }

                tickCount = CheckTick(tick, EventEnum.Roaming);
                startRoaming = roaming;
            }
        }

        //---------------------------------------------------------------------------------------------
        /// <summary>
        /// <para>Description: ReportChange Lac|CellId</para>
        /// <para>Exceptions: No.</para>
        /// </summary>
        public static void ReportChange(long tick, string lac, string cellId)
        {
            lock (thisLock)
            {
                if (state == StateEnum.init || state == StateEnum.disconnected)
                {
                    startLac = CheckLac(lac);
                    startCellId = CheckCellId(cellId);
                    return;
                }

                if (state != StateEnum.connected)
                {
                    TraceLevel traceLevel = (state == StateEnum.disconnecting) ? TraceLevel.Warning : TraceLevel.Error;
                    logger.Log(traceLevel, "ReportChange_LacCellId: wrong state {0}", state);
                    return;
                }

                tickCount = CheckTick(tick, EventEnum.LocationChange);
                // Comparison uses the filtered values, so a change in a field whose reporting is
                // off does not end the period.
                if (CheckLac(lac) != startLac || CheckCellId(cellId) != startCellId)
                {
                    // Optimized to gather statistic data by region.
                    // Estimate closes the period under the region where it was measured; the new
                    // location is stored after it, so ConnectionChanged carries the new region.
                    Estimate(EventEnum.LocationChange);
                    startLac = CheckLac(lac);
                    startCellId = CheckCellId(cellId);
                    ReportingManager.ConnectionChanged(bestConnectionType, startLac, startCellId, rx.lastByteCount,tx.lastByteCount);
                }
            }
        }


        //---------------------------------------------------------------------------------------------
        /// <summary>
        /// <para>
        /// Description: Rollback StateEnum after disconnect. Can happen, if connection-lost 
        /// triggered during disconnect.</para>
        /// <para>Exceptions: No.</para>
        /// </summary>
        public static void RollbackDisconnect()
        {
            lock (thisLock)
            {
                if (state == StateEnum.disconnecting)
                {
                    logger.Log(TraceLevel.Verbose, "It seems that disconnect was not successfull. We have to roll back!");
                    state = StateEnum.connected;
                }
            }
        }


        //---------------------------------------------------------------------------------------------
        /// <summary>
        /// <para>Description: Notifies traffic load of this measured region.</para>
        /// <para>Exceptions: No.</para>
        /// </summary>
        public static void ReportRxTx(long tick, long argRx, long argTx)
        {
            logger.Log(TraceLevel.Verbose, "StatisticData.ReportRxTx {0} + {1}  from {2}", argRx, argTx, StackHandler.GetCaller());

            // Perform nothing if nothing is changed.
            if (argRx == rx.lastByteCount && argTx == tx.lastByteCount)
            {
                return;
            }

            lock (thisLock)
            {
                if (state != StateEnum.connected)
                {
                    logger.Log(TraceLevel.Warning, "ReportRxTx: wrong state {0}", state);
                    return;
                }

                // Can occur in remote API reset situation
                if ((argRx < rx.lastByteCount) || (argTx < tx.lastByteCount))
                {                    
                    logger.Log(TraceLevel.Verbose, "ReportRxTx: Rx=" + rx.lastByteCount.ToString(CultureInfo.InvariantCulture) + "/" + argRx.ToString(CultureInfo.InvariantCulture) +
                                                   ", Tx=" + tx.lastByteCount.ToString(CultureInfo.InvariantCulture) + "/" + argTx.ToString(CultureInfo.InvariantCulture));
                    
                    return;
                }

                tickCount = CheckTick(tick, EventEnum.RxTx);

                //////////////////////////////////////////////////////////////////////////////////
                // Estimate is changed to process Rx-Tx out of real validity during
                // streaming test: Date-Changes from 24:00 to 0:00 to 24:00 to 0:00
                // and Time is changed forwardly one hour and backwardly same one hour.
                //
                int n = (int)((tickCount - startTickCount) / 1000 / interval);
                if (n < 0) // To prevent the change of date-time from devices.
                {
                    n = 0;
                }

                // A session longer than a day is cut into day-long periods: each full day is
                // reported with all slots and the start moves forward by one day, e.g. n = 1500
                // with 1440 slots reports once and leaves n = 60.
                while (n >= maxRxTx)
                {
                    // Estimate must be run, since the day has changed
                    lastIndex = maxRxTx - 1;
                    Estimate(EventEnum.DayChange);
                    ReportingManager.ConnectionChanged(rx.lastByteCount, tx.lastByteCount);
                    n -= maxRxTx;
                    startTickCount += SecondsPerDay * 1000;
                }

                // The difference is truncated to 32 bits; more than 4 GiB between two samples
                // wraps around.
                uint Rx = (uint)(argRx - rx.lastByteCount);
                uint Tx = (uint)(argTx - tx.lastByteCount);
                long curMax = (long)n * 1000 * interval + startTickCount;

                // Rx, Tx data should be Cumulate during the same interval.
                if (n == 0 || lastTickCount >= curMax)
                {
                    rx.xData[n] += Rx;
                    tx.xData[n] += Tx;
                }
                else
                {   // Handle Rx/Tx over unit-border.
                    // Traffic crossing a slot border is split by elapsed time; e.g. 1000 bytes
                    // over 10 s with 4 s before the border puts 400 bytes in the previous slot and
                    // 600 in the current one.
                    uint RxLast = (uint)(((long)Rx * (curMax - lastTickCount)) / (tickCount - lastTickCount));
                    uint RxCurrent = Rx - RxLast;
                    uint TxLast = (uint)(((long)Tx * (curMax - lastTickCount)) / (tickCount - lastTickCount));
                    uint TxCurrent = Tx - TxLast;
                    rx.xData[n - 1] += RxLast;
                    tx.xData[n - 1] += TxLast;
                    rx.xData[n] += RxCurrent;
                    tx.xData[n] += TxCurrent;
                }

                rx.lastByteCount = argRx;
                tx.lastByteCount = argTx;
                // Estimate and ProcessData only sort and read slots up to lastIndex.
                lastIndex = n;
                lastTickCount = tickCount;

                try
                {
                    ReportingManager.UpdateCurrentUsage(argRx, argTx);
                }
                catch (UsageException) 
                {}
            }
        }


        //---------------------------------------------------------------------------------------------
        /// <summary>
        /// <para>Description: Notifies disconnecting event is occurred.</para>
        /// <para>Exceptions: No.</para>
        /// </summary>
        public static void ReportDisconnect(long tick, L0DisconnectReason reason)
        {
            lock (thisLock)
            {
                if (state != StateEnum.connected)
                {
                    TraceLevel traceLevel = (state == StateEnum.init) ? TraceLevel.Warning : TraceLevel.Error;
                    logger.Log(traceLevel, "ReportDisconnect: wrong state " + state);
                    return;
                }

                tickCount = CheckTick(tick, EventEnum.Disconnect);

                // Statistics are closed at disconnect start, so ReportDisconnected does not
                // estimate again in the disconnecting state.
                Estimate(EventEnum.Disconnect);
                state = StateEnum.disconnecting;

                ReportingManager.Disconnect(reason);
            }
        }


        //---------------------------------------------------------------------------------------------
        /// <summary>
        /// <para>Description: Notifies disconnected event is occured.</para>
        /// <para>Exceptions: No.</para>
        /// </summary>
        public static void ReportDisconnected(long tick, L0DisconnectReason reason, string errorTxt)
        {
            lock (thisLock)
            {
                if (state != StateEnum.disconnecting && state != StateEnum.connected)
                {
                    logger.Log(TraceLevel.Error, "ReportDisconnected: wrong state " + state);
                }

                // In case we are not connected we do not need to do anything
                if (state == StateEnum.init)
                    return;

                tickCount = CheckTick(tick, EventEnum.Disconnected);

                if (state != StateEnum.disconnecting)
                    Estimate(EventEnum.Disconnected);
                state = StateEnum.disconnected;

                ReportingManager.Disconnected(reason, errorTxt);
            }
        }

        #endregion


        //---------------------------------------------------------------------------------------------
        /// <summary>
        /// <para>
        /// Description: Creates a new connection event. Must only be called 
        /// if lock is already hold.</para>
        /// <para>Exceptions: No.</para>
        /// </summary>
        ///
        private static ConnectionEvent CreateConnectionEvent()
        {
            ConnectionEvent ce = new ConnectionEvent();

            // Create connection event
            ce.Bearer = sessionLeg.ToString();
            ce.Cell = startCellId;
            ce.CurrentBearer = bestConnectionType;
            // Milliseconds are rounded to tenths of a second; e.g. 12 345 ms gives 123.
            ce.Duration = (tickCount - startTickCount + 50) / 100;			// Usage from tick-count.
            ce.IsRoaming = startRoaming;
            ce.LAC = startLac;
            ce.NetworkId = startCarrierId;

            return ce;
        }


        //---------------------------------------------------------------------------------------------
        /// <summary>
        /// <para>
        /// Description: Returns the estimated value from Rx and Tx quantile data.
        /// It must only be called, if the (mutiple thread) lock is already hold.</para>
        /// <para>Exceptions: No.</para>
        /// </summary>
        private static void ProcessData(ref RxTxData data, ConnectionTransfer argData)
        {
            argData.IdleTime = 0;
            argData.Load = data.lastByteCount;

            // Sort Rx and Tx data in the ascending order. 
            // Calculated IdleTime and Quantiles are normalized.
            Array.Sort(data.xData, 0, lastIndex + 1);
            int idx = 0; // to distinguish between active and non-active phases
            while (idx <= lastIndex)
            {
                if (data.xData[idx] > data.threshold)
                {
                    break;
                }
                ++argData.IdleTime;
                ++idx;
            }
            // Idle slots are converted to milliseconds: slots × interval seconds × 10 only equals
            // ms × 1/100, e.g. 3 idle slots of 60 s give 1800.
            argData.IdleTime = argData.IdleTime * interval * 10;  // In millisecond

            int num = lastIndex + 1 - idx;
            if (num > 0)
            {
                argData.MinLoad = (long)data.xData[idx] / interval;

                StringBuilder quantiles = new StringBuilder(64);
                // Determine Kbytes/s per interval quantiles
                for (int i = 0; i < quantileNumber; i++)
                {
                    // Nearest-rank index among the active slots; e.g. 11 active slots from index 4
                    // and 90 % give (10 × 90 + 50) / 100 + 4 = 13.
                    int x = ((num - 1) * quantilePercent[i] + 50) / 100 + idx;
                    // round up later to determine the value with given minimum probability.
                    quantiles.Append(((long)data.xData[x] / interval).ToString(CultureInfo.InvariantCulture)).Append(",");
                }
                // Drops the trailing comma; quantileNumber must be at least one or the length
                // would become negative.
                quantiles.Length = quantiles.Length - 1;
                argData.Quantiles = quantiles.ToString();
                argData.MaxLoad = (long)data.xData[lastIndex] / interval;
            }
            else
            {
                argData.MinLoad = 0;
                argData.MaxLoad = 0;
                StringBuilder quantiles = new StringBuilder(quantileNumber * 2);
                for (int i = 0; i < quantileNumber; i++)
                {
                    quantiles.Append("0,");
                }
                quantiles.Length = quantiles.Length - 1;
                argData.Quantiles = quantiles.ToString();
            }
            // Clears the used slots so the next period starts from zero.
            Array.Clear(data.xData, 0, lastIndex + 1);
        }


        //---------------------------------------------------------------------------------------------
        /// <summary>
        /// <para>Description: Main routine of estimating statistical data.</para>
        /// <para>Exceptions: No.</para>
        /// </summary>
        private static void Estimate(EventEnum why)
        {
            lock (thisLock)
            {
                ConnectionEvent ce = CreateConnectionEvent();

                using (new Tracer(why))
                {
                    if (why != EventEnum.DayChange)
                    {
                        // Index of the slot the current tick falls into, capped to the day's last
                        // slot.
                        int n = (int)((tickCount - startTickCount) / 1000 / interval);
                        if (n >= maxRxTx)
                        {
                            n = maxRxTx - 1;
                        }
                        // A slot beyond the last one written has no traffic yet and is left out.
                        if (n > lastIndex)
                        {
                            n--;
                        }
                        if (n < 0)
                        {
                            n = 0;
                        }
                        lastIndex = n;
                    }

                    ProcessData(ref rx, ce.Rx);
                    ProcessData(ref tx, ce.Tx);
                    logger.Log(TraceLevel.Info,
                               "StatisticData i={0}, D={1};B={2}({3});N={4}({5});Lac={6}|{7}" + Environment.NewLine +
                               "   Rx: {8}" + Environment.NewLine +
                               "   Tx: {9}",
                               lastIndex.ToString(), ce.Duration.ToString(), ce.Bearer, ce.CurrentBearer, ce.NetworkId, ce.IsRoaming.ToString(), ce.LAC, ce.Cell, ce.Rx, ce.Tx);

                    ReportingManager.Statistics(ce);

                    if (why != EventEnum.DayChange)
                    {
                        // Continue gathering
                        startTickCount = tickCount;
                    }
                    // Reset after processing so the next period starts with only the first slot in
                    // use.
                    lastIndex = 0;
                }
            }
        }
    }
}
