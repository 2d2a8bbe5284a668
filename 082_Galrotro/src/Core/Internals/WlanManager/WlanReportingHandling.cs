/*
 * Turns the WLAN manager's connection lifecycle into WlanUsage reporting calls. Connecting records
 * the start tick unless a connection string already exists. Connected raises a static connected
 * flag, stores a timestamp in the registry and reports whether the network counts as WISPr. Update
 * forwards traffic counters only while that flag is up. Disconnected and DisconnectedUsage pick a
 * disconnect reason, combine it with a hostility flag and pass it to
 * SetWlanUsageToDisconnectedState, which clears the flag and the registry entry. Disconnecting
 * reports at any time, without checking the flag.
 */
using System;
using System.Diagnostics;

using Galrotro.Base.Contracts;
using Galrotro.Data;
using Galrotro.LogEngine;
using Galrotro.Platform;
using Galrotro.ReportingManager;

using L0DisconnectReason = Galrotro.Base.Contracts.L0DisconnectReason;
using Utilities = Galrotro.Platform.Utilities;


namespace Galrotro.Core.Internals.WlanManager
{
	internal class WlanReportingHandling
	{
        /// <summary>
        /// Tick count from the last Connecting call that found no existing connection, read by
        /// Connected. It stays 0 if Connecting never got that far.
        /// </summary>
        private long ticksWhenConnectingIsStarted = 0;

        /// <summary>
        /// Static, so every instance shares one flag. Connected sets it and only
        /// SetWlanUsageToDisconnectedState clears it. It gates Update, Disconnected and
        /// DisconnectedUsage.
        /// </summary>
        private static bool WlanUsageConnected
        {
            get;
            set;
        }

        /// <summary>
        /// The parent argument is not stored or used.
        /// </summary>
        internal WlanReportingHandling(WlanManager parent)
        {
        }

        internal void Connecting()
        {
            DateTime curDate = DateTime.Now;
			long curTicks = TickProvider.GetTickCount();

			string connectionString;
			connectionString = WlanUsage.GetConnectionString();

			//There is already a connection -> Do nothing!
			if (!String.IsNullOrEmpty(connectionString))
			{
				WlanManager.LogMessage(TraceLevel.Warning, "REPORTING Connecting: there is already a connection!{0}{1}", Environment.NewLine, connectionString);
				return;
			}

            // Reached only when the connection string is null or empty.
            ReportingManager.WlanUsage.ConnectingIsStarted(curDate, curTicks);

			ticksWhenConnectingIsStarted = curTicks;
        }

        internal void Connected(string networkName)
        {
			if (networkName == null)
				throw new ArgumentNullException("networkName");
				
			// The flag is raised before reporting, so it stays true even if the reporting inside
			// the try block throws.
			WlanUsageConnected = true;

			DateTime curDate = DateTime.Now;
			long curTicks = TickProvider.GetTickCount();

			// Records local time as 14 digits, from year down to second.
			// SetWlanUsageToDisconnectedState later overwrites it with an empty string.
			RegistryData.WriteLastRecentlyUsedConnected(curDate.ToString("yyyyMMddHHmmss"));

			using (Tracer my_tracer = new Tracer("*WlanUsage* B=WLAN"))
			{
				// Any exception from the WISPr check or the reporting is written to the tracer and
				// swallowed, so the caller never sees it.
				try
				{
					bool wisprInfrastructure = IsWispr(networkName);

					// determine connecting duration
					Utilities.Duration100Millisecond(ticksWhenConnectingIsStarted, curTicks);
					
					WlanUsage.Connected(curDate, curTicks, wisprInfrastructure, my_tracer, Guid.Empty);
				}
				catch (Exception e)
				{
					my_tracer.WriteErrorLine(e);
				}
			}
        }

		internal void Update(long currentReceivedData, long currentSentData, long duration, long minimumReceivedSpeed, long maximumReceivedSpeed, long minimumSentSpeed, long maximumSentSpeed)
		{
			if (!WlanUsageConnected)
				return;

			// Negative counters are logged and the whole update is dropped, including the duration
			// and speeds.
			if (currentReceivedData < 0 || currentSentData < 0)
			{
					WlanManager.LogMessage(TraceLevel.Error, "*WlanUsage* UpdateCurrentUsage Down={0};Up={1}!", 
						currentReceivedData.ToString(), 
						currentSentData.ToString());
				return;
			}
			
			// WlanUsage asks for ms, keep sure we have that here
			duration = duration /1000;

			// The duration was divided by 1000 with integer division, so 2500 arrives as 2 and
			// anything below 1000 arrives as 0.
			ReportingManager.WlanUsage.Update(currentReceivedData, currentSentData, duration, maximumReceivedSpeed, maximumSentSpeed,
				minimumReceivedSpeed, minimumSentSpeed);
		}

        internal void Disconnecting()
        {
			DateTime curDate = DateTime.Now;
			long curTicks = TickProvider.GetTickCount();
			
			// Unlike the other reporting paths, this call is not gated by the connected flag.
			WlanUsage.Disconnecting(curDate, curTicks);
        }

		internal void Disconnected(L0DisconnectReason reason)
		{
			if (!WlanUsageConnected)
				return;

			// For example, AuthenticationFailed gains WisprHostile, while a reason outside both
			// lists gains WifiRadioHostile.
			L0DisconnectReason reportReason = GetDisconnectReasonForReporting(reason);

			SetWlanUsageToDisconnectedState(reportReason);
        }

		internal void DisconnectedUsage(WlanConnection currentConnection, State state)
		{
            using (var my_tracer = new Tracer())
            {
			if (!WlanUsageConnected)
				return;

            // A Windows shutdown takes precedence over both the connection and the state.
            if (ReportingManager.ReportingManager.WindowsShutDown)
            {
                SetWlanUsageToDisconnectedState(L0DisconnectReason.WindowsShutdown | L0DisconnectReason.WifiRadioHostile);
                my_tracer.WriteTraceLine("Disconnect WLAN Usage. Reason - Windows shutdown");

                return;
            }

			L0DisconnectReason l0DisconnectReason = L0DisconnectReason.Unknown;
			if (currentConnection != null)
			{
				QualaliaStatus qualaliaStatus = QualaliaStatus.GetQualaliaStatus();
				// A NormalExit or Unexpected exit mode counts as a user disconnection, whatever
				// reason the connection itself holds.
				if (qualaliaStatus.ExitMode == QualaliaExitMode.NormalExit || qualaliaStatus.ExitMode == QualaliaExitMode.Unexpected)
				{
					l0DisconnectReason = L0DisconnectReason.UserDisconnection | L0DisconnectReason.WifiRadioHostile;
                    my_tracer.WriteTraceLine("Disconnect WLAN Usage. Reason - "
                        + L0DisconnectReason.UserDisconnection);
				}
				else
				{
					L0DisconnectReason wlanDisconnectReason = currentConnection.DisconnectReason;
					if (IsWisprReason(wlanDisconnectReason))
						l0DisconnectReason = wlanDisconnectReason | L0DisconnectReason.WisprHostile;
					else
						l0DisconnectReason = wlanDisconnectReason | L0DisconnectReason.WifiRadioHostile;

                    my_tracer.WriteTraceLine("Disconnect WLAN Usage. Reason - " + l0DisconnectReason);
                }
			}
			else
			{
				// With no connection, only the listed states set Timeout. Any other state leaves
				// Unknown, which is still reported below but without a trace line.
				switch (state)
				{
					case State.cConnectingUnauthenticated:	case State.cDisconnecting:
					case State.cInactiveInfrastructure:		case State.cProfileJoining:
					case State.cProfileScanning:			case State.cRadioOff:			case State.cWISPrNoUserSession:
					case State.cConnectingAuthenticating:	case State.cWISPrLoggingIn:
						l0DisconnectReason = L0DisconnectReason.Timeout | L0DisconnectReason.WifiRadioHostile;
                        my_tracer.WriteTraceLine("Disconnect WLAN Usage. Reason - " + L0DisconnectReason.Timeout);
						break;
				}
			}

			SetWlanUsageToDisconnectedState(l0DisconnectReason);
            }
		}

		private bool IsWispr(string networkId)
		{
			// Exact, case-sensitive match against two fixed names. Any other name, including an
			// empty one, is not WISPr.
			if (networkId == "BTOpenzone" || networkId == @"Neuf WiFi")
				return true;

			return false;
		}

		private L0DisconnectReason GetDisconnectReasonForReporting(L0DisconnectReason reason)
		{
			if (IsConnectingReason(reason))
				return reason | L0DisconnectReason.WisprHostile;
			else
				return reason | L0DisconnectReason.WifiRadioHostile;
		}

		/// <summary>
		/// True for every WISPr reason plus four connect or authentication failures.
		/// </summary>
		private bool IsConnectingReason(L0DisconnectReason reason)
		{
			if (IsWisprReason(reason))
				return true;

			// The switch matches whole values only, so a reason already combined with other flags
			// matches no case and returns false.
			switch(reason)
			{
				case L0DisconnectReason.InfrastructureTimeout:
				case L0DisconnectReason.AuthenticationTimeout:
				case L0DisconnectReason.AuthenticationFailed:
				case L0DisconnectReason.ConnectionFailed:
					return true;

				default:
					return false;
			}
		}

		private bool IsWisprReason(L0DisconnectReason reason)
		{
			switch (reason)
			{
				case L0DisconnectReason.InitializationTimeout:
				case L0DisconnectReason.LoginTimeout:
				case L0DisconnectReason.NetworkAuthorization:
				case L0DisconnectReason.UserNotRecognised:
				case L0DisconnectReason.ValidFrom:
				case L0DisconnectReason.ValidTo:
				case L0DisconnectReason.ValidTime:
				case L0DisconnectReason.StationUsage:
				case L0DisconnectReason.TrafficVolume:
                case L0DisconnectReason.ConcurentUser:
                case L0DisconnectReason.SessionTimeout:
                case L0DisconnectReason.IdleTimeout:
                case L0DisconnectReason.SessionTerminated:
                case L0DisconnectReason.Proxy:
                case L0DisconnectReason.LogoffTimeout:
                case L0DisconnectReason.AccessNetworkAccessPreferences:
					return true;
			}

			return false;
		}
		
		/// <summary>
		/// The flag is cleared first, so Update calls from here on are ignored until the next
		/// Connected.
		/// </summary>
		private void SetWlanUsageToDisconnectedState(L0DisconnectReason disconnectReason)
		{
			WlanUsageConnected = false;

			RegistryData.WriteLastRecentlyUsedConnected(String.Empty);
			DateTime curDate = DateTime.Now;
			long curTicks = TickProvider.GetTickCount();

			WlanUsage.Disconnected(disconnectReason, curDate, curTicks);
		}
	}
}
