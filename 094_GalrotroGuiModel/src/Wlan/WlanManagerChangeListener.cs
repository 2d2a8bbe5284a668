/*
 * Waits for WLAN manager changes until the model reports a connection with a profile for the
 * stored profile's SSID, then connects to it once. AttachListener must be called after
 * construction to subscribe, and the handler detaches itself before connecting.
 */
using System;
using System.Diagnostics;
using Galrotro.Core.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.Gui.Model.Wlan
{
	internal class WlanManagerChangeListener
	{
		private readonly WlanLogicModel wlanModel;
		private readonly WlanSystemProfile wlanSystemProfile;

		internal void AttachListener()
		{
			wlanModel.Changed += WlanConnectionManager_WlanManagerChanged;
		}

		private bool GetConnectionName(out string connectionName)
		{
			connectionName = null;
			var connection = wlanModel.GetConnection(wlanSystemProfile.Ssid);
			// No connection yet, or one without a profile, means keep listening for the next
			// change.
			if (connection == null || !connection.HasProfile)
			{
				return false;
			}

			connectionName = connection.Name;
			return true;
		}

		private void WlanConnectionManager_WlanManagerChanged(L2WlanManagerChange change)
		{
			try
			{
				string connectionName;
				bool foundConnectionName = GetConnectionName(out connectionName);
				if (!foundConnectionName)
				{
					return;
				}

				// Unsubscribing first makes the connect one-shot; the handler stays detached even
				// if ConnectWlan throws.
				wlanModel.Changed -= WlanConnectionManager_WlanManagerChanged;
				wlanModel.ConnectWlan(connectionName);
			}
			catch (Exception ex)
			{
				LoggerProvider.GetKnownLogger(KnownLoggerType.Default)
				              .Log(TraceLevel.Error, ex, "Error while waiting for wlan updates");
			}
		}

		internal WlanManagerChangeListener(WlanLogicModel wlanModel, WlanSystemProfile wlanSystemProfile)
		{
			this.wlanModel = wlanModel;
			this.wlanSystemProfile = wlanSystemProfile;
		}
	}
}
