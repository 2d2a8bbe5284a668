using System;
using System.Diagnostics;
using System.Globalization;
using System.Net.NetworkInformation;
using System.Text;
using Galrotro.Base.Contracts;
using Galrotro.Common;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.LogEngine;
using Galrotro.Platform;
using Galrotro.ReportingManager;

namespace Galrotro.Core.Internals.MobileCore
{
	/// <summary>
	/// Statistic data.
	/// </summary>
	internal static class StatisticData
	{
		/// <summary>
		/// A day spans 86400 s of connection time. The sample buffers cover exactly one day, after
		/// which a DayChange report is produced.
		/// </summary>
		private const int SecondsPerDay = 86400;
		private static int interval;
		private static int quantileNumber;
		private static int[] quantilePercent;
		private static int maxRxTx;

		/// <summary>
		/// Data load information.
		/// </summary>
		private struct RxTxData
		{
			internal uint threshold;
			internal long lastByteCount;
			internal uint[] xData;
		}

		/// <summary>
		/// Statistic event.
		/// </summary>
		private enum EventEnum
		{
			/// <summary>
			/// Connected event.
			/// </summary>
			Connected,

			/// <summary>
			/// Rx/Tx changed event.
			/// </summary>
			RxTx,

			/// <summary>
			/// Bearer changed event.
			/// </summary>
			BearerChange,

			/// <summary>
			/// Day changed event.
			/// </summary>
			DayChange,

			/// <summary>
			/// Roaming changed event.
			/// </summary>
			Roaming,

			/// <summary>
			/// Location changed event.
			/// </summary>
			LocationChange,

			/// <summary>
			/// Disconnect started event.
			/// </summary>
			Disconnect,

			/// <summary>
			/// Disconnected event.
			/// </summary>
			Disconnected
		}

		/// <summary>
		/// Connection state.
		/// </summary>
		private enum StateEnum
		{
			/// <summary>
			/// Initial state.
			/// </summary>
			init = 0,

			/// <summary>
			/// Connected state.
			/// </summary>
			connected,

			/// <summary>
			/// Disconnecting state.
			/// </summary>
			disconnecting,

			/// <summary>
			/// Disconnected state.
			/// </summary>
			disconnected
		}

		/// <summary>
		/// Transitions: init or disconnected go to connected on connect, connected goes to
		/// disconnecting, and connected or disconnecting go to disconnected. A rollback takes
		/// disconnecting back to connected.
		/// </summary>
		private static StateEnum state;
		private static SessionLeg sessionLeg;
		private static ConnectionType bestConnectionType;
		private static bool startRoaming;
		private static int startCarrierId;
		private static string startLac;
		private static string startCellId;
		private static long tickCount;
		private static long startTickCount;
		private static long lastTickCount;
		private static RxTxData rx;
		private static RxTxData tx;
		private static int lastIndex;
		private static readonly Logger logger;
		private static readonly object thisLock;
		private static long oldTick;
		private static EventEnum oldAction;

		/// <summary>
		/// Initializes static members of the <see cref="StatisticData"/> class.
		/// </summary>
		static StatisticData()
		{
			state = StateEnum.init;
			logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Mobile, "MOBILE");
			thisLock = new object();
			InitFromDataStore();
			// This gives the slots per day. For example, an interval of 6 s gives 14400 slots. An
			// interval of zero would throw DivideByZeroException from the static constructor.
			maxRxTx = SecondsPerDay / interval;
			rx.xData = new uint[maxRxTx];
			tx.xData = new uint[maxRxTx];
		}

		/// <summary>
		/// Checks if Lac fit opco specific logging policy.
		/// </summary>
		/// <param name="lac">Lac.</param>
		/// <returns>If Lac shouldn't be logged then returns unset value,
		/// otherwise returns argument.</returns>
		private static string CheckLac(string lac)
		{
			return OpcoSettings.Profile.ReportingData.LAC ? lac : Reporting.NotAvailable;
		}

		/// <summary>
		/// Checks cell id.
		/// </summary>
		/// <param name="cellId">Cell id</param>
		/// <returns>If Cell Id shouldn't be logged then returns unset value,
		/// otherwise returns argument.</returns>
		private static string CheckCellId(string cellId)
		{
			return OpcoSettings.Profile.ReportingData.Cell ? cellId : Reporting.NotAvailable;
		}

		/// <summary>
		/// Internals the init from data store.
		/// </summary>
		private static void InitFromDataStore()
		{
			var qdef = ReportingManager.ReportingManager.ReportingSettings.ReportingInfo.Product.DefQuantiles;
			// The interval used by this class is SampleInterval / 10, in seconds. For example, 60
			// gives 6 s. Durations elsewhere are reported in deciseconds.
			interval = qdef.SampleInterval / 10;
			quantileNumber = qdef.NumberQuantiles;
			quantilePercent = new int[quantileNumber];
			for (var i = 0; i < quantileNumber; i++)
			{
				// Quantile indices are 1-based on the settings side.
				quantilePercent[i] = qdef.Quantile(i + 1);
			}
			rx.threshold = (uint)qdef.IdleThreshold;
			tx.threshold = (uint)qdef.IdleThreshold;
		}

		/// <summary>
		/// Internals the init connection data.
		/// </summary>
		private static void InitializeConnectionData()
		{
			rx.lastByteCount = 0;
			tx.lastByteCount = 0;
			lastIndex = 0;
		}

		/// <summary>
		/// Checks the tick.
		/// </summary>
		/// <param name="tick">Tick.</param>
		/// <param name="action">Event action.</param>
		/// <returns>Tick.</returns>
		private static long CheckTick(long tick, EventEnum action)
		{
			// Ticks that go backwards are replaced by the last accepted tick, so durations and
			// slot indices never go negative from clock jitter.
			if (tick < oldTick)
			{
				logger.Log(TraceLevel.Warning, "CheckTick: negative time delta, old={0}({1}), new={2}({3})",
					oldTick.ToString(), oldAction, tick.ToString(), action);
				return oldTick;
			}
			oldTick = tick;
			oldAction = action;
			return tick;
		}

		/// <summary>
		/// Reports the connected.
		/// </summary>
		/// <param name="tick">Tick.</param>
		/// <param name="bearer">Bearer.</param>
		/// <param name="roaming">Roaming value.</param>
		/// <param name="carrierId">Current operator mcc/mnc.</param>
		/// <param name="lac">Lac.</param>
		/// <param name="cellId">Cell id.</param>
		public static void ReportConnected(long tick, ConnectionType bearer, bool roaming, int carrierId, string lac, string cellId)
		{
			lock (thisLock)
			{
				tickCount = CheckTick(tick, EventEnum.Connected);
				if (state != StateEnum.init && state != StateEnum.disconnected)
				{
					logger.Log(TraceLevel.Error, "ReportConnected: wrong state " + state);
				}

				// A connect while already connected first closes the previous session, so its
				// statistics are emitted before the buffers are reused.
				if (state == StateEnum.connected)
				{
					ReportDisconnected(tick, (L0DisconnectReason)0x2001, string.Empty);
				}
				var bestSessionLeg = ReportingManager.ReportingManager.GetSessionLeg(bearer);
				InitializeConnectionData();
				startTickCount = tickCount;
				bestConnectionType = bearer;
				startRoaming = roaming;
				startCarrierId = carrierId;
				startLac = CheckLac(lac);
				startCellId = CheckCellId(cellId);
				sessionLeg = bestSessionLeg;
				ReportingManager.ReportingManager.Connected(bearer, roaming, carrierId, startLac, startCellId);
				state = StateEnum.connected;
			}
		}

		/// <summary>
		/// Reports the bearer changed.
		/// </summary>
		/// <param name="tick">Tick.</param>
		/// <param name="bearer">New bearer.</param>
		public static void ReportChange(long tick, ConnectionType bearer)
		{
			lock (thisLock)
			{
				// While not connected, changes only seed the start values for the next session and
				// produce no report.
				if (state == StateEnum.init || state == StateEnum.disconnected)
				{
					sessionLeg = ReportingManager.ReportingManager.GetSessionLeg(bearer);
					bestConnectionType = bearer;
					return;
				}
				if (state != StateEnum.connected)
				{
					logger.Log(state == StateEnum.disconnecting ? TraceLevel.Warning : TraceLevel.Error, "ReportChange_Bearer: wrong state " + state);
					return;
				}
				tickCount = CheckTick(tick, EventEnum.BearerChange);

				var bestSessionLeg = ReportingManager.ReportingManager.GetSessionLeg(bearer);
				// A change of session leg ends the current leg's statistics and starts a new leg.
				// Within the same leg, only the best bearer is tracked.
				if (bestSessionLeg != sessionLeg)
				{
					Estimate(EventEnum.BearerChange);
					ReportingManager.ReportingManager.ConnectionChanged(bearer, startLac, startCellId, rx.lastByteCount, tx.lastByteCount);
					sessionLeg = bestSessionLeg;
					bestConnectionType = bearer;
					return;
				}
				try
				{
					bestConnectionType = ReportingManager.ReportingManager.HighestBearer(sessionLeg, bearer, bestConnectionType);
				}
				catch (Exception ex)
				{
					// If HighestBearer fails, the best bearer falls back to Unknown instead of
					// keeping a stale value.
					bestConnectionType = ConnectionType.Unknown;
					logger.Log(TraceLevel.Warning, ex, "ReportChange(): HighestBearer()");
				}
			}
		}

		/// <summary>
		/// Reports the change.
		/// </summary>
		/// <param name="tick">Tick.</param>
		/// <param name="roaming">if set to <c>true</c> [roaming].</param>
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
					logger.Log(state == StateEnum.disconnecting ? TraceLevel.Warning : TraceLevel.Error, "ReportChange_Roaming: wrong state " + state);
					return;
				}
				tickCount = CheckTick(tick, EventEnum.Roaming);

				// No need to process event, because final statistic report message will have start and end time
				startRoaming = roaming;
			}
		}

		/// <summary>
		/// Reports the change.
		/// </summary>
		/// <param name="tick">Tick.</param>
		/// <param name="lac">Lac.</param>
		/// <param name="cellId">Cell Id.</param>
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
					logger.Log(state == StateEnum.disconnecting ? TraceLevel.Warning : TraceLevel.Error, "ReportChange_LacCellId: wrong state {0}", state);
					return;
				}
				tickCount = CheckTick(tick, EventEnum.LocationChange);
				if (CheckLac(lac) != startLac || CheckCellId(cellId) != startCellId)
				{
					Estimate(EventEnum.LocationChange);
					startLac = CheckLac(lac);
					startCellId = CheckCellId(cellId);
					ReportingManager.ReportingManager.ConnectionChanged(bestConnectionType, startLac, startCellId, rx.lastByteCount, tx.lastByteCount);
				}
			}
		}

		/// <summary>
		/// Rollbacks the disconnect.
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

		/// <summary>
		/// Reports the RxTx.
		/// </summary>
		/// <param name="tick">Tick.</param>
		/// <param name="argRx">Rx.</param>
		/// <param name="argTx">Tx.</param>
		public static void ReportRxTx(long tick, long argRx, long argTx)
		{
			logger.Log(TraceLevel.Verbose, "StatisticData.ReportRxTx {0} + {1}  from {2}", argRx, argTx, StackHandler.GetCaller());

			// This check is done without the lock as a fast path for unchanged counters. The
			// authoritative checks happen under the lock.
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
				// Counters that go backwards, such as after a counter reset, are ignored. This
				// keeps the uint deltas below from wrapping.
				if (argRx < rx.lastByteCount || argTx < tx.lastByteCount)
				{
					logger.Log(TraceLevel.Verbose, "ReportRxTx:"
						+ " Rx=" + rx.lastByteCount.ToString(CultureInfo.InvariantCulture) + "/" + argRx.ToString(CultureInfo.InvariantCulture)
						+ ", Tx=" + tx.lastByteCount.ToString(CultureInfo.InvariantCulture) + "/" + argTx.ToString(CultureInfo.InvariantCulture));
					return;
				}
				tickCount = CheckTick(tick, EventEnum.RxTx);

				// This is the slot index of the sample. For example, 13000 ms into the session
				// with a 6 s interval gives slot 2.
				var i = (int)((tickCount - startTickCount) / 1000 / interval);
				if (i < 0)
				{
					i = 0;
				}
				// When a session runs past a day, a DayChange statistic is emitted with the full
				// buffer and the start moves forward by 86400000 ms.
				while (i >= maxRxTx)
				{
					lastIndex = maxRxTx - 1;
					Estimate(EventEnum.DayChange);
					ReportingManager.ReportingManager.ConnectionChanged(rx.lastByteCount, tx.lastByteCount);
					i -= maxRxTx;
					startTickCount += SecondsPerDay * 1000L;
				}
				var dRx = (uint)(argRx - rx.lastByteCount);
				var dTx = (uint)(argTx - tx.lastByteCount);

				// This is the start time of slot i. When the sample straddles that boundary, the
				// delta is split in proportion to time. For example, 1000 bytes over 4000 ms, with
				// 1000 ms before the boundary, puts 250 bytes in slot i-1 and 750 in slot i.
				var newTs = i * 1000 * (long)interval + startTickCount;
				if (i == 0 || lastTickCount >= newTs)
				{
					rx.xData[i] += dRx;
					tx.xData[i] += dTx;
				}
				else
				{
					var r1 = (uint)(dRx * (newTs - lastTickCount) / (tickCount - lastTickCount));
					var r2 = dRx - r1;
					var t1 = (uint)(dTx * (newTs - lastTickCount) / (tickCount - lastTickCount));
					var t2 = dTx - t1;
					rx.xData[i - 1] += r1;
					tx.xData[i - 1] += t1;
					rx.xData[i] += r2;
					tx.xData[i] += t2;
				}
				rx.lastByteCount = argRx;
				tx.lastByteCount = argTx;
				lastIndex = i;
				lastTickCount = tickCount;

				try
				{
					ReportingManager.ReportingManager.UpdateCurrentUsage(argRx, argTx);
				}
				catch (UsageException)
				{
				}
			}
		}

		/// <summary>
		/// Reports the disconnect.
		/// </summary>
		/// <param name="tick">Tick.</param>
		/// <param name="reason">Reason.</param>
		public static void ReportDisconnect(long tick, L0DisconnectReason reason)
		{
			lock (thisLock)
			{
				if (state != StateEnum.connected)
				{
					logger.Log(state == StateEnum.init ? TraceLevel.Warning : TraceLevel.Error, "ReportDisconnect: wrong state " + state);
					return;
				}
				tickCount = CheckTick(tick, EventEnum.Disconnect);
				Estimate(EventEnum.Disconnect);
				state = StateEnum.disconnecting;
				ReportingManager.ReportingManager.Disconnect(reason);
			}
		}

		/// <summary>
		/// Reports the disconnected.
		/// </summary>
		/// <param name="tick">Tick.</param>
		/// <param name="reason">Reason.</param>
		/// <param name="errorTxt">Last error message.</param>
		public static void ReportDisconnected(long tick, L0DisconnectReason reason, string errorTxt)
		{
			lock (thisLock)
			{
				if (state != StateEnum.disconnecting && state != StateEnum.connected)
				{
					logger.Log(TraceLevel.Error, "ReportDisconnected: wrong state " + state);
				}
				// state=0, if we didn't start yet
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
		/// Creates the connection event.
		/// </summary>
		/// <returns>New connection event.</returns>
		private static ReportingUsage.ConnectionEvent CreateConnectionEvent()
		{
			// The duration is rounded to deciseconds. For example, 12345 ms gives 123.
			return new ReportingUsage.ConnectionEvent
			{
				Bearer = sessionLeg.ToString(),
				Cell = startCellId,
				CurrentBearer = bestConnectionType,
				Duration = (tickCount - startTickCount + 50) / 100, // ms -> deciseconds
				IsRoaming = startRoaming,
				LAC = startLac,
				NetworkId = startCarrierId
			};
		}

		/// <summary>
		/// Processes the data.
		/// </summary>
		/// <param name="data">Data.</param>
		/// <param name="argData">ConnectionTransfer object.</param>
		private static void ProcessData(ref RxTxData data, ReportingUsage.ConnectionTransfer argData)
		{
			argData.IdleTime = 0;
			argData.Load = data.lastByteCount;
			// Sorting destroys the time order of the slots. This is acceptable only because the
			// buffer is cleared at the end for the next period.
			Array.Sort(data.xData, 0, lastIndex + 1);
			var ind = 0;
			// sorted ascending, count idle intervals before the first 'on' interval
			for (; ind <= lastIndex; ind++)
			{
				if (data.xData[ind] > data.threshold)
				{
					break;
				}
				argData.IdleTime++;
			}
			// This converts idle slot counts to deciseconds. For example, 3 idle slots of 6 s give
			// 180.
			argData.IdleTime *= interval * 10; // in deciseconds
			var n = lastIndex - ind + 1; // number of 'on' intervals

			if (n > 0)
			{
				argData.MinLoad = data.xData[ind] / interval;
				var sb = new StringBuilder(64);
				for (var i = 0; i < quantileNumber; i++) // xData[lastIndex] must be max value
				{
					// This is nearest-rank over the active slots. For example, 5 active slots and
					// 50% give index 2 past the idle ones. Values are per-second bytes, because
					// they are divided by the interval.
					var idx = ((n - 1) * quantilePercent[i] + 50) / 100 + ind;
					sb.Append((data.xData[idx] / interval).ToString(CultureInfo.InvariantCulture)).Append(",");
				}
				// This drops the trailing comma. It assumes at least one quantile is configured.
				sb.Length--;
				argData.Quantiles = sb.ToString();
				argData.MaxLoad = data.xData[lastIndex] / interval;
			}
			else
			{
				argData.MinLoad = 0;
				argData.MaxLoad = 0;
				var sb = new StringBuilder(quantileNumber * 2);
				for (var i = 0; i < quantileNumber; i++)
				{
					sb.Append("0,");
				}
				sb.Length--;
				argData.Quantiles = sb.ToString();
			}
			Array.Clear(data.xData, 0, lastIndex + 1);
		}

		/// <summary>
		/// Estimates the specified action.
		/// </summary>
		/// <param name="why">The why.</param>
		private static void Estimate(EventEnum why)
		{
			lock (thisLock)
			{
				var ce = CreateConnectionEvent();
				using (var tracer = new Tracer(why))
				{
					if (why != EventEnum.DayChange)
					{
						// This is the last slot touched by the session. A slot after lastIndex has
						// no data yet and is excluded, and the value is clamped to the buffer
						// bounds.
						var lastTick = (int)((tickCount - startTickCount) / 1000 / interval);
						if (lastTick >= maxRxTx)
						{
							lastTick = maxRxTx - 1;
						}
						if (lastTick > lastIndex)
						{
							lastTick--;
						}
						if (lastTick < 0)
						{
							lastTick = 0;
						}
						lastIndex = lastTick;
					}

					ProcessData(ref rx, ce.Rx);
					ProcessData(ref tx, ce.Tx);

					logger.Log(TraceLevel.Info
						   , "StatisticData i={0}, D={1};B={2}({3});N={4}({5});Lac={6}|{7}" + Environment.NewLine
						   + "   Rx: {8}" + Environment.NewLine
						   + "   Tx: {9}"
						   , lastIndex.ToString()
						   , ce.Duration.ToString()
						   , ce.Bearer
						   , ce.CurrentBearer
						   , ce.NetworkId
						   , ce.IsRoaming.ToString()
						   , ce.LAC
						   , ce.Cell
						   , ce.Rx
						   , ce.Tx);

					ReportingManager.ReportingManager.Statistics(ce);

					// After a day change, startTickCount was already advanced by ReportRxTx, so it
					// is not reset here.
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
