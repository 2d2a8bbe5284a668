using System;
using System.Diagnostics;
using Galrotro.Base.Contracts;
using Galrotro.Core.Interfaces;
using Galrotro.Data;
using Galrotro.LogEngine;
using Galrotro.ReportingManager;

namespace Galrotro.Core.Internals.MobileCore
{
	/// <summary>
	/// ReportingNotifier class.
	/// </summary>
	internal class ReportingNotifier
	{
		/// <summary>
		/// Logger.
		/// </summary>
		private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Mobile, "MOBILE");

		/// <summary>
		/// Mobile core instance.
		/// </summary>
		private readonly IMobileCore mobileCore;

		/// <summary>
		/// Notifies the reporting about ROAMING change.
		/// </summary>
		/// <param name="roaming">Roaming status.</param>
		/// <param name="roamingTicks">Ticks when roaming changed.</param>
		internal static void NotifyReportingAboutRoamingChange(bool roaming, long roamingTicks)
		{
			StatisticData.ReportChange(roamingTicks, roaming);
		}

		/// <summary>
		/// Notifies the reporting about LOCATION change.
		/// </summary>
		/// <param name="cellId">Cell id.</param>
		/// <param name="lac">Lac.</param>
		/// <param name="locationTicks">Ticks when location changed.</param>
		internal static void NotifyReportingAboutLocationChange(string cellId, string lac, long locationTicks)
		{
			StatisticData.ReportChange(locationTicks, lac, cellId);
		}

		/// <summary>
		/// Notifies the reporting about throughput changed.
		/// </summary>
		/// <param name="download">Download speed.</param>
		/// <param name="upload">Upload speed.</param>
		/// <param name="throughputTicks">Ticks when throughput changed.</param>
		internal static void NotifyReportingAboutThroughputChange(long download, long upload, long throughputTicks)
		{
			StatisticData.ReportRxTx(throughputTicks, download, upload);
		}

		/// <summary>
		/// Notifies the reporting about bearer changed.
		/// </summary>
		/// <param name="bearer">Bearer.</param>
		/// <param name="bearerTicks">Bearer time.</param>
		internal static void NotifyReportingAboutBearerChange(ConnectionType bearer, long bearerTicks)
		{
			StatisticData.ReportChange(bearerTicks, bearer);
		}

		/// <summary>
		/// Notifies the reporting about disconnecting.
		/// </summary>
		/// <param name="ticks">Ticks.</param>
		/// <param name="reason">Reason.</param>
		internal static void NotifyReportingAboutDisconnecting(long ticks, L0DisconnectReason reason)
		{
			// A failure in statistics is logged and swallowed here, so the disconnect flow that
			// called in is never interrupted by reporting.
			try
			{
				logger.Log(TraceLevel.Info, "NotifyReportingAboutDisconnecting");
				StatisticData.ReportDisconnect(ticks, reason);
			}
			catch (Exception ex)
			{
				logger.Log(TraceLevel.Error, ex);
			}
		}

		/// <summary>
		/// Notifies the reporting about disconnecting failed.
		/// </summary>
		internal static void NotifyReportingAboutDisconnectingFailed()
		{
			try
			{
				logger.Log(TraceLevel.Info, "NotifyReportingAboutDisconnectingFailed");
				// This returns StatisticData from disconnecting to connected, so later RxTx and
				// change events are accepted again. It has no effect in any other state.
				StatisticData.RollbackDisconnect();
			}
			catch (Exception ex)
			{
				logger.Log(TraceLevel.Error, ex);
			}
		}

		/// <summary>
		/// Notifies the reporting about disconnected.
		/// </summary>
		/// <param name="ticks">Ticks.</param>
		/// <param name="reason">Reason.</param>
		internal static void NotifyReportingAboutDisconnected(long ticks, L0DisconnectReason reason)
		{
			try
			{
				logger.Log(TraceLevel.Info, "NotifyReportingAboutDisconnected");
				// An empty error text is passed on. Callers of this path have no last error
				// message to attach.
				StatisticData.ReportDisconnected(ticks, reason, string.Empty);
			}
			catch (Exception ex)
			{
				logger.Log(TraceLevel.Error, ex);
			}
		}

		/// <summary>
		/// Notifies the reporting about connected.
		/// </summary>
		/// <param name="info">Connection established info.</param>
		internal static void NotifyReportingAboutConnected(ConnectionEstablishedInfo info)
		{
			try
			{
				logger.Log(TraceLevel.Info, "NotifyReportingAboutConnected");
				// A null info is silently ignored after logging, and no connected state is
				// recorded.
				if (info == null)
				{
					return;
				}
				StatisticData.ReportConnected(info.TickCount, info.ConnectionType, info.Roaming, info.CarrierId, info.Lac, info.Cell);
			}
			catch (Exception ex)
			{
				logger.Log(TraceLevel.Error, ex);
			}
		}

		/// <summary>
		/// Called on network available.
		/// </summary>
		/// <param name="args">NetworkAvailableData.</param>
		private void OnNetworkAvailable(NetworkAvailableData args)
		{
			try
			{
				// This handler is subscribed in the constructor. It appends one network-available
				// record made of the SIM-accessible time and ticks and the first-network-found
				// ticks.
				if (args == null)
				{
					return;
				}
				logger.Log(TraceLevel.Info, "OnNetworkAvailable");
				var dataStore = ReportingManager.ReportingManager.ReportingSettings;
				// Any missing link in the settings chain drops the record with an error log,
				// rather than throwing.
				if (dataStore == null || dataStore.ReportingUsage == null || dataStore.ReportingUsage.NetworkAvailables == null)
				{
					logger.Log(TraceLevel.Error, "Reporting manager cannot be notified about available network!");
					return;
				}
				dataStore.ReportingUsage.NetworkAvailables.Add(args.TimeWhenSimIsChangedToAccessible, args.TicksWhenSimIsChangedToAccessible, args.TicksWhenNetworkIsFoundFirstTime);
			}
			catch (Exception ex)
			{
				logger.Log(TraceLevel.Error, ex);
			}
		}

		/// <summary>
		/// Notifies reporting about finished network connection.
		/// </summary>
		/// <param name="info">Connecting failed information</param>
		internal static void NotifyReportingAboutConnectingFailed(ConnectingFailedInfo info)
		{
			try
			{
				logger.Log(TraceLevel.Info, "NotifyReportingAboutConnectingFailed");
				if (info == null)
				{
					return;
				}
				ReportingManager.ReportingManager.ConnectFailed(info.Reason, info.ErrorCode, info.Bearer, info.Roaming, info.NetworkId, info.Lac, info.Cell);
			}
			catch (Exception ex)
			{
				logger.Log(TraceLevel.Error, ex);
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ReportingNotifier"/> class.
		/// </summary>
		/// <param name="mobileCore">Mobile core.</param>
		internal ReportingNotifier(IMobileCore mobileCore)
		{
			// The instance exists only to hold the NetworkAvailable subscription, so a null core
			// is rejected at once.
			if (mobileCore == null)
			{
				throw new ArgumentNullException("mobileCore");
			}
			this.mobileCore = mobileCore;
			// The handler is never unsubscribed here, so the core keeps this notifier alive.
			this.mobileCore.NetworkAvailable += OnNetworkAvailable;
		}
	}
}
