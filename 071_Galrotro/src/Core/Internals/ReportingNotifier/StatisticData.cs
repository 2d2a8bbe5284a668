/*
 * Accumulates per-connection traffic statistics and hands them to ReportingManager as connection
 * events. A state machine (init, connected, disconnecting, disconnected) guarded by one lock
 * decides which reports are accepted. ReportConnected starts a session, and ReportRxTx spreads
 * byte deltas over fixed-width time buckets covering one day. Session-leg changes, location
 * changes, day rollover and disconnects call Estimate, which sorts the buckets, derives idle time
 * and min, max and quantile loads, and emits a ConnectionEvent. Ticks are milliseconds, and bucket
 * width, quantile percentages and idle thresholds are read once from the reporting settings in the
 * static constructor.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using Galrotro.Data;
using Galrotro.LogEngine;
using Galrotro.ReportingManager;
using Galrotro.DataAccessor;

namespace Galrotro.Core.Internals.ReportingNotifier
{
	internal static class StatisticData
	{
		private const int SecondsPerDay = 24 * 60 * 60;

		private enum EventEnum
		{
			Connected = 0,
			RxTx,
			BearerChange,
			DayChange,
			Roaming,
			LocationChange,
			Disconnect,
			Disconnected,
		}

		private enum StateEnum
		{
			init = 0,
			connected,
			disconnecting,
			disconnected
		}

		/// <summary>
		/// Per-direction accumulator: xData holds bytes moved in each interval-long bucket,
		/// lastByteCount is the last cumulative counter accepted, and threshold is the bucket byte
		/// count at or below which a bucket counts as idle.
		/// </summary>
		private struct RxTxData
		{
			internal uint threshold;
			internal ulong lastByteCount;
			internal uint[] xData;
		}

		/// <summary>
		/// Set from SampleInterval divided by 10 with integer division; for example, 600 gives
		/// 60-second buckets.
		/// </summary>
		private static int interval; //seconds
		private static int quantileNumber;
		private static int[] quantilePercent;
        private static int maxRxTx;

        /// <summary>
        /// Only ReportConnected sets connected, ReportDisconnect sets disconnecting,
        /// ReportDisconnected sets disconnected, and RollbackDisconnect returns disconnecting to
        /// connected.
        /// </summary>
        private static StateEnum state = StateEnum.init;
        private static SessionLeg sessionLeg;
		private static ConnectionType bestConnectionType;
		private static bool startRoaming;
		private static int startCarrierId;
		private static string startLac;
		private static string startCellId;
		/// <summary>
		/// tickCount is the latest accepted event tick; startTickCount marks the start of the
		/// current statistics period; lastTickCount is the tick of the previous accepted RxTx
		/// sample.
		/// </summary>
		private static ulong tickCount;
		private static ulong startTickCount;
        private static ulong lastTickCount;

	    private static RxTxData rx;
        private static RxTxData tx;
        /// <summary>
        /// Highest bucket index written in the current period; ProcessData sorts and clears buckets
        /// 0..lastIndex only.
        /// </summary>
        private static int lastIndex;
		
		private static readonly Logger logger;
		private static readonly object thisLock = new object();

        static StatisticData()
        {
            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Device, "REPORTING");
            InitializeStatisticData();
        }
        
        private static void InitializeStatisticData()
        {
            InitFromDataStore();
            // One day's worth of buckets; for example, interval 60 gives 86400 / 60 = 1440 buckets
            // per direction.
            maxRxTx = SecondsPerDay / interval;      
            rx.xData = new uint[maxRxTx];
            tx.xData = new uint[maxRxTx];
        }

        private static void InitFromDataStore()
        {
            interval = (int)ReportingManager.ReportingManager.ReportingSettings.ReportingInfo.Product.DefQuantiles.SampleInterval/10;
            quantileNumber = ReportingManager.ReportingManager.ReportingSettings.ReportingInfo.Product.DefQuantiles.NumberQuantiles;          
            quantilePercent = new int[quantileNumber];
            for (int i = 0; i < quantileNumber; i++)
            {
                // Quantile percentages are fetched with 1-based indices and stored 0-based.
                quantilePercent[i] = ReportingManager.ReportingManager.ReportingSettings.ReportingInfo.Product.DefQuantiles.Quantile(i + 1);
            }
            rx.threshold = (uint)ReportingManager.ReportingManager.ReportingSettings.ReportingInfo.Product.DefQuantiles.IdleThreshold;
            tx.threshold = (uint)ReportingManager.ReportingManager.ReportingSettings.ReportingInfo.Product.DefQuantiles.IdleThreshold;
        }

	    private static void InitializeConnectionData()
        {          
            rx.lastByteCount = 0;
            tx.lastByteCount = 0;
            lastIndex = 0;
        }

        /// <summary>
        /// When the operator profile disallows LAC reporting, the value is replaced by
        /// Reporting.NotAvailable; CheckCellId does the same for cell IDs.
        /// </summary>
        private static string CheckLac(string lac)
        {
            if (OpcoSettings.Profile.ReportingData.LAC)
            {
                return lac;
            }
            return Reporting.NotAvailable;
        }

        private static string CheckCellId(string cellId)
        {
            if (OpcoSettings.Profile.ReportingData.Cell)
            {
                return cellId;
            }
            return Reporting.NotAvailable;
        }

        /// <summary>
        /// Keeps ticks monotonic: a tick earlier than the last accepted one is logged and replaced
        /// by that tick, so durations and bucket indices are never computed from a backwards step.
        /// oldTick starts at 0, so any non-negative first tick is accepted.
        /// </summary>
        private static ulong CheckTick(long tick, EventEnum action)
        {
            if (tick < oldTick)
            {
                logger.Log(TraceLevel.Warning, "CheckTick: negative time delta, old={0}({1}), new={2}({3})",
                    oldTick.ToString(), oldAction, tick.ToString(), action);

                return (ulong)oldTick;
            }
            oldTick = tick;
            oldAction = action;
            return (ulong)tick;
        }
        
	    private static long oldTick;
	    private static EventEnum oldAction;

	    public static void ReportConnected(long tick, ConnectionType bearer, bool roaming, int carrierId, string lac,
            string cellId)
        {
            lock (thisLock)
            {
                tickCount = CheckTick(tick, EventEnum.Connected);
                // A connect in an unexpected state is only logged; the session is still restarted.
                if (state != StateEnum.init && state != StateEnum.disconnected)
                {
                    logger.Log(TraceLevel.Error, "ReportConnected: wrong state " + state);
                }
                SessionLeg newLeg = ReportingManager.ReportingManager.GetSessionLeg(bearer);
                InitializeConnectionData();
				startTickCount = tickCount;
                bestConnectionType = bearer;
				startRoaming = roaming;
				startCarrierId = carrierId;
				startLac = CheckLac(lac);
				startCellId = CheckCellId(cellId);
                sessionLeg = newLeg;
                ReportingManager.ReportingManager.Connected(bearer, roaming, carrierId, startLac, startCellId);
                state = StateEnum.connected;
            }
        }

        public static void ReportChange(long tick, ConnectionType bearer)
        {
            lock (thisLock)
            {
                // Outside a session, the bearer only primes sessionLeg and bestConnectionType, and
                // ReportConnected later overwrites both.
                if (state == StateEnum.init || state == StateEnum.disconnected)
                {
                    sessionLeg = ReportingManager.ReportingManager.GetSessionLeg(bearer);
                    bestConnectionType = bearer;
                    return;
                }
                if (state != StateEnum.connected)
                {
                    TraceLevel severity = state == StateEnum.disconnecting ? TraceLevel.Warning : TraceLevel.Error;
                    logger.Log(severity, "ReportChange_Bearer: wrong state " + state);
                    return;
                }
                tickCount = CheckTick(tick, EventEnum.BearerChange);
                SessionLeg newLeg = ReportingManager.ReportingManager.GetSessionLeg(bearer);
                // Moving to a different session leg closes the current period with Estimate and
                // reports the change. Within the same leg, only the best bearer seen is updated
                // through HighestBearer, falling back to Unknown if that call throws.
                if (newLeg != sessionLeg)
                {
                    Estimate(EventEnum.BearerChange);
                    ReportingManager.ReportingManager.ConnectionChanged(bearer, startLac, startCellId, (long)rx.lastByteCount, (long)tx.lastByteCount);
                    sessionLeg = newLeg;
                    bestConnectionType = bearer;
                }
                else
                {
                    try
                    {
                        bestConnectionType = ReportingManager.ReportingManager.HighestBearer(sessionLeg, bearer, bestConnectionType);
                    }
                    catch (Exception e)
                    {
                        bestConnectionType = ConnectionType.Unknown;
                        logger.Log(TraceLevel.Warning, e, "ReportChange(): HighestBearer()");
                    }
                }
            }
        }

        /// <summary>
        /// Only updates the roaming flag; unlike bearer and location changes, it never closes a
        /// statistics period.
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
                    TraceLevel severity = state == StateEnum.disconnecting ? TraceLevel.Warning : TraceLevel.Error;
                    logger.Log(severity, "ReportChange_Roaming: wrong state " + state);
                    return;
                }
                tickCount = CheckTick(tick, EventEnum.Roaming);
                startRoaming = roaming;
            }
        }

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
                    TraceLevel severity = state == StateEnum.disconnecting ? TraceLevel.Warning : TraceLevel.Error;
                    logger.Log(severity, "ReportChange_LacCellId: wrong state {0}", state);
                    return;
                }
                tickCount = CheckTick(tick, EventEnum.LocationChange);
                // The comparison uses the masked values, so when reporting of both LAC and cell is
                // disabled, both sides are NotAvailable and no location change is emitted.
                if (CheckLac(lac) != startLac || CheckCellId(cellId) != startCellId)
                {
                    // Estimate runs before startLac and startCellId change, so the closed period
                    // is reported with the old location.
                    Estimate(EventEnum.LocationChange);
                    startLac = CheckLac(lac);
                    startCellId = CheckCellId(cellId);
                    ReportingManager.ReportingManager.ConnectionChanged(bestConnectionType, startLac, startCellId, (long)rx.lastByteCount, (long)tx.lastByteCount);
                }
            }
        }

        public static void RollbackDisconnect()
        {
            lock (thisLock)
            {
                // Only the state is reverted; statistics emitted by ReportDisconnect's Estimate
                // are not withdrawn, and the new period counts from the disconnect tick.
                if (state == StateEnum.disconnecting)
                {
                    logger.Log(TraceLevel.Verbose, "It seems that disconnect was not successfull. We have to roll back!");
                    state = StateEnum.connected;
                }
            }
        }

        public static void ReportRxTx(long tick, ulong argRx, ulong argTx)
        {
			// Unchanged counters return here, before the lock and before CheckTick, so an idle
			// sample records no tick.
			if(argRx == rx.lastByteCount && argTx == tx.lastByteCount)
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
                // A counter going backwards is logged and the sample dropped, so the unsigned
                // deltas below are never negative.
                if(argRx < rx.lastByteCount || argTx < tx.lastByteCount)
                {
                    logger.Log(TraceLevel.Verbose, "ReportRxTx: Rx=" + rx.lastByteCount.ToString(CultureInfo.InvariantCulture) + "/" + argRx.ToString(CultureInfo.InvariantCulture)
                        + ", Tx=" + tx.lastByteCount.ToString(CultureInfo.InvariantCulture) + "/" + argTx.ToString(CultureInfo.InvariantCulture));
                    return;
                }
                tickCount = CheckTick(tick, EventEnum.RxTx);
                // Bucket index from elapsed milliseconds: 125000 ms after the period start with
                // interval 60 gives 125000 / 1000 / 60 = 2.
                int i = (int)((tickCount - startTickCount) / 1000 / (ulong)interval);
                if(i < 0)
                {
                    i = 0;
                }
                // Samples past one day close a day-long period: all buckets are summarised,
                // ConnectionChanged is reported, and startTickCount is advanced by one day here,
                // because Estimate leaves it alone on DayChange. With 1440 buckets, an index of
                // 1500 becomes 60 after one pass.
                while (i >= maxRxTx)
                {
                    lastIndex = maxRxTx - 1;
                    Estimate(EventEnum.DayChange);
                    ReportingManager.ReportingManager.ConnectionChanged((long)rx.lastByteCount, (long)tx.lastByteCount);
                    i -= maxRxTx;
                    startTickCount += SecondsPerDay * 1000;
                }
                ulong deltaRx = argRx - rx.lastByteCount;
                ulong deltaTx = argTx - tx.lastByteCount;
                ulong endCurrentTick = (ulong)i * 1000 * (ulong)interval + startTickCount;
                // At bucket 0, or when the previous sample already lies at or after the start of
                // bucket i, the whole delta goes into bucket i.
                if (i == 0 || lastTickCount >= endCurrentTick)
                {
                    rx.xData[i] += (uint)deltaRx;
                    tx.xData[i] += (uint)deltaTx;
                }
                else
                {
                    // Otherwise the delta is split by time at the start of bucket i. For example,
                    // a previous sample at 50 s, a current one at 70 s and a boundary at 60 s with
                    // 1000 bytes give 1000 * 10 / 20 = 500 to bucket i-1 and 500 to bucket i.
                    ulong deltaRxLast = (deltaRx * (endCurrentTick - lastTickCount)) / (tickCount - lastTickCount);
                    ulong deltaRxCurrent = deltaRx - deltaRxLast;
                    ulong deltaTxLast = (deltaTx * (endCurrentTick - lastTickCount)) / (tickCount - lastTickCount);
                    ulong deltaTxCurrent = deltaTx - deltaTxLast;
                    rx.xData[i - 1] += (uint)deltaRxLast;
                    tx.xData[i - 1] += (uint)deltaTxLast;
                    rx.xData[i] += (uint)deltaRxCurrent;
                    tx.xData[i] += (uint)deltaTxCurrent;
                }
                rx.lastByteCount = argRx;
                tx.lastByteCount = argTx;
                lastIndex = i;
                lastTickCount = tickCount;
				try
				{
					ReportingManager.ReportingManager.UpdateCurrentUsage((long)argRx, (long)argTx);
				}
				catch(UsageException)
				{
					// no ad data so max data reached
				}
            }
        }

        public static void ReportDisconnect(long tick, DisconnectReason reason)
        {
            lock (thisLock)
            {
                // A disconnect is accepted only while connected; init is expected and only warned
                // about.
                if (state != StateEnum.connected)
                {
                    TraceLevel severity = state == StateEnum.init ? TraceLevel.Warning : TraceLevel.Error;
                    logger.Log(severity, "ReportDisconnect: wrong state " + state);
                    return;
                }
                tickCount = CheckTick(tick, EventEnum.Disconnect);
                // The period is closed and reported here, which is why ReportDisconnected skips
                // its own Estimate when coming from disconnecting.
                Estimate(EventEnum.Disconnect);
                state = StateEnum.disconnecting;
				ReportingManager.ReportingManager.Disconnect(reason);
            }
        }

        public static void ReportDisconnected(long tick, DisconnectReason reason, string errorTxt)
        {
            lock (thisLock)
            {
                // An unexpected state is only logged; init returns, but an already disconnected
                // state runs Estimate and reports Disconnected again.
                if (state != StateEnum.disconnecting && state != StateEnum.connected)
                {
                    logger.Log(TraceLevel.Error, "ReportDisconnected: wrong state " + state);
                }
                if (state == StateEnum.init)
                {
                    return;
                }
                tickCount = CheckTick(tick, EventEnum.Disconnected);
                if (state != StateEnum.disconnecting)
                {
                    Estimate(EventEnum.Disconnected);
                }
                state = StateEnum.disconnected;
                ReportingManager.ReportingManager.Disconnected(reason, errorTxt);
            }
        }

        /// <summary>
        /// Duration converts milliseconds to tenths of a second, rounded to nearest: 12345 ms gives
        /// (12345 + 50) / 100 = 123.
        /// </summary>
        private static ReportingUsage.ConnectionEvent CreateConnectionEvent()
        {
            return new ReportingUsage.ConnectionEvent()
            {
                Bearer = sessionLeg.ToString(),
                Cell = startCellId,
                CurrentBearer = bestConnectionType,
                Duration = (long)((tickCount - startTickCount + 50) / 100), //in tenth of seconds
                IsRoaming = startRoaming,
                LAC = startLac,
                NetworkId = startCarrierId
            };
        }

        /// <summary>
        /// Sorts buckets 0..lastIndex ascending, so leading buckets at or below threshold are the
        /// idle ones. Their count times interval * 10 gives idle time in tenths of a second. The
        /// remaining buckets yield MinLoad, MaxLoad and quantiles as bucket bytes divided by
        /// interval. The buckets are cleared afterwards for the next period.
        /// </summary>
        private static void ProcessData(ref RxTxData data, ReportingUsage.ConnectionTransfer argData)
	    {
            argData.IdleTime = 0;
            argData.Load = (long)data.lastByteCount;
            Array.Sort(data.xData, 0, lastIndex + 1);
            int lIdleTime;
            for (lIdleTime = 0; lIdleTime <= lastIndex; lIdleTime++)
            {
                if (data.xData[lIdleTime] > data.threshold)
                {
                    break;
                }
                argData.IdleTime += 1;
            }
            argData.IdleTime *= interval * 10; //in tenth of a second
            int lNumData = lastIndex - lIdleTime + 1;
            if (lNumData > 0)
            {
                argData.MinLoad = (long)data.xData[lIdleTime] / interval; //in bytes
                StringBuilder xListQuantiles = new StringBuilder(64); //in bytes
                for (int i = 0; i < quantileNumber; i++)
                {
                    // Rounded position within the busy part of the sorted buckets: with 4 idle and
                    // 11 busy buckets at 90 percent, ((10 * 90) + 50) / 100 + 4 = 9 + 4 = 13.
                    int index = (((lNumData - 1) * quantilePercent[i]) + 50) / 100 + lIdleTime;
                    xListQuantiles.Append(((long)data.xData[index] / interval).ToString(CultureInfo.InvariantCulture)).Append(",");
                }
                // Drops the trailing comma.
                xListQuantiles.Length -= 1;
                argData.Quantiles = xListQuantiles.ToString();
                argData.MaxLoad = (long)data.xData[lastIndex] / interval; //in bytes
            }
            else
            {
                argData.MinLoad = 0;
                argData.MaxLoad = 0;
                // With no busy buckets, both loads are 0 and the quantile list is one zero per
                // configured quantile.
                StringBuilder xListQuantiles = new StringBuilder(quantileNumber * 2);
                for (int i = 0; i < quantileNumber; i++)
                {
                    xListQuantiles.Append("0,");
                }
                xListQuantiles.Length -= 1;
                argData.Quantiles = xListQuantiles.ToString();
            }
            Array.Clear(data.xData, 0, lastIndex + 1);
	    }

        /// <summary>
        /// Closes the current period. For each reason except DayChange, lastIndex is recomputed
        /// from elapsed time, capped at the last bucket, and reduced by one when it runs past the
        /// last written bucket; DayChange relies on ReportRxTx having set lastIndex to the last
        /// bucket. Afterwards startTickCount moves to tickCount (except on day change) and
        /// lastIndex resets to 0. The lock is re-entrant, so callers already holding thisLock can
        /// call this method.
        /// </summary>
        private static void Estimate(EventEnum why)
        {
            lock (thisLock)
            {
                // The event captures the duration from startTickCount to tickCount before
                // ProcessData fills its Rx and Tx transfers.
                ReportingUsage.ConnectionEvent connectionEvent = CreateConnectionEvent();
                using (Tracer tr = new Tracer(why))
                {
                    if (why != EventEnum.DayChange)
                    {
                        int i = (int)((tickCount - startTickCount) / 1000 / (ulong)interval);
                        if (i >= maxRxTx)
                        {
                            i = maxRxTx - 1;
                        }
                        if (i > lastIndex)
                        {
                            i--;
                        }
                        if (i < 0)
                        {
                            i = 0;
                        }
                        lastIndex = i;
                    }
                    ProcessData(ref rx, connectionEvent.Rx);
                    ProcessData(ref tx, connectionEvent.Tx);

                    logger.Log(TraceLevel.Info,
                        "StatisticData i={0}, D={1};B={2}({3});N={4}({5});Lac={6}|{7}" + Environment.NewLine +
                        "   Rx: {8}" + Environment.NewLine +
                        "   Tx: {9}"
                        , lastIndex.ToString(), connectionEvent.Duration.ToString()
                        , connectionEvent.Bearer, connectionEvent.CurrentBearer, connectionEvent.NetworkId, connectionEvent.IsRoaming.ToString(), connectionEvent.LAC, connectionEvent.Cell
                        , connectionEvent.Rx, connectionEvent.Tx);
                    ReportingManager.ReportingManager.Statistics(connectionEvent);
                    if (why != EventEnum.DayChange)
                    {
                        startTickCount = tickCount;
                    }
                    lastIndex = 0;
                }
            }
        }
	}
}
