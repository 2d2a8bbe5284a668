namespace Galrotro.Core.Internals.RemotingDataManager
{
	using System;
	using System.Diagnostics;
	using System.Net.NetworkInformation;

	using Galrotro.Data;
	using Galrotro.LogEngine;
	using Galrotro.Core.Contracts;
	using Galrotro.Core.Interfaces;

	/// <summary>
	/// Keeps track of the transferred data accumlated over several connection sessions and of the 
	/// transfer speed (which is calculated with smoothing/averaging over several samples).
	/// </summary>
	internal class TransferAndThroughputUpdater
	{
		#region Fields
		/// <summary>
		/// Synchornization object for access on currentNetworkInterface.
		/// </summary>
		private readonly object updateLocker;

		/// <summary>
		/// Calculates below actual hardware.
		/// </summary>
		private readonly DeviceSpeedCalculator deviceSpeedCalculator;

		/// <summary>
		/// Calculates the speed according to the NIC.
		/// </summary>
		private readonly AdapterSpeedCalculator adapterSpeedCalculator;

		/// <summary>
		/// Mobile core instance.
		/// </summary>
		private readonly IMobileCore mobileCore;

		/// <summary>
		/// Vpn handler.
		/// </summary>
		private readonly IVpnHandler vpnHandler;

		/// <summary>
		/// Logger instance.
		/// </summary>
		private readonly Logger logger;

		/// <summary>
		/// Indicates whether the throughput bases must be determined on the next update while connected.
		/// </summary>
		private bool determineThroughputBaseAfterConnect;

		/// <summary>
		/// The id of the device for which the current network interface was determined.
		/// </summary>
		private Guid currentDeviceId = Guid.Empty;

		/// <summary>
		/// The current network interface.
		/// </summary>
		private NetworkInterface currentNetworkInterface;

		/// <summary>
		/// The current speed.
		/// </summary>
		private SpeedCalculator speedCalculator;

		/// <summary>
		/// the final received difference value.
		/// </summary>
		private long rxDiff;

		/// <summary>
		/// The final transmitted difference value.
		/// </summary>
		private long txDiff;
		#endregion

		#region Methods

		/// <summary>
		/// Updates the speed and copus count in given connection data.
		/// It might reset the base count values for the speed calculators.
		/// </summary>
		/// <param name="data">The <see cref="ConnectionData"/> object to update.</param>
		internal void UpdateThroughputValues(ConnectionData data)
		{
			// Any state other than Connected clears both calculators and the carried differences,
			// so the next connection starts counting from zero.
			if (data.ConnectionState != State.Connected)
			{
				this.adapterSpeedCalculator.ResetMeasurement();
				this.deviceSpeedCalculator.ResetMeasurement();

				rxDiff = 0;
				txDiff = 0;

				// Set here so the bases are taken from the first Connected sample after this one.
				this.determineThroughputBaseAfterConnect = true;

				return;
			}

			// As soon as the data is increasing and > 0, ConnectionState should also be connected
			if (this.determineThroughputBaseAfterConnect)
			{
				determineThroughputBaseAfterConnect = false;
				this.OnIsConnected(data.DataDownload, data.DataUpload);
			}

			SpeedCalculator newCalculator;

			// The device calculator runs every time so its totals stay current even while the
			// adapter one is in use; switching to it later then needs no new start.
			this.deviceSpeedCalculator.Calculate(data.DataDownload, data.DataUpload);

			long adapterBytesReceived;
			long adapterBytesReceivedTransmitted;
			// The adapter counters are read only when an interface matching the device was found.
			if (this.currentNetworkInterface != null)
			{
				this.GetThroughputFromNic(out adapterBytesReceived, out adapterBytesReceivedTransmitted);
				this.adapterSpeedCalculator.Calculate(adapterBytesReceived, adapterBytesReceivedTransmitted);
			}

			// if the Windows counters are not available, the devices counters are used
			bool useDeviceCounters = this.currentNetworkInterface == null || vpnHandler.VpnStatus == VpnIndicator.Connected;

			// Under a VPN the adapter counters are not used, even when an interface is present.
			if (!useDeviceCounters)
			{
				newCalculator = this.adapterSpeedCalculator;
			}
			else
			{
				newCalculator = deviceSpeedCalculator; // directly via device counters (mangager not needed)
			}

			// change calculation and save diffs
			if (newCalculator != this.speedCalculator)
			{
				// On a switch, the difference between the two calculators' totals is added to the
				// carried amount, so the total shown does not jump. For example going from 900 to
				// 700 adds 200.
				this.rxDiff += this.speedCalculator.RxBytes - newCalculator.RxBytes;
				this.txDiff += this.speedCalculator.TxBytes - newCalculator.TxBytes;
				logger.Log(TraceLevel.Verbose, "UpdateThroughputValues: change to {0} RxDiff={1}, TxDiff={2}", newCalculator.LogPrefix, rxDiff, txDiff);
				this.speedCalculator = newCalculator;
			}

			// The total shown is the active calculator's count plus the sum of all gaps carried
			// over from earlier switches.
			data.DataDownload = this.speedCalculator.RxBytes + this.rxDiff;
			data.DataUpload = this.speedCalculator.TxBytes + this.txDiff;

			data.DownlinkSpeed = this.speedCalculator.RxSpeed;
			data.UplinkSpeed = this.speedCalculator.TxSpeed;

			logger.Log(TraceLevel.Verbose, "{0} UpdateThroughputValues: Bytes=({1}, {2}) Speed=({3}, {4})", this.speedCalculator.LogPrefix, data.DataDownload, data.DataUpload, data.DownlinkSpeed, data.UplinkSpeed);

			// Negative values are only logged; they are still sent on.
			if (data.DataDownload < 0 || data.DataUpload < 0 || data.DownlinkSpeed < 0 || data.UplinkSpeed < 0)
			{
				logger.Log(TraceLevel.Error, "Negative values ({0} {1} {2} {3})", data.DataDownload, data.DataUpload, data.DownlinkSpeed, data.UplinkSpeed);
			}
		}

		/// <summary>
		/// Gets the bytes received and transmitted, raw. From NIC, not corrected in any way.
		/// </summary>
		/// <param name="bytesReceived">The returned number of bytes received.</param>
		/// <param name="bytesTransmitted">The returned number of bytes transmitted.</param>
		private void GetThroughputFromNic(out long bytesReceived, out long bytesTransmitted)
		{
			bytesReceived = 0;
			bytesTransmitted = 0;

			try
			{
				// Can throw once the connection is gone; zeros are then returned, and Calculate
				// treats zero on both counters as no traffic.
				var throughput = this.currentNetworkInterface.GetIPv4Statistics();

				bytesReceived = throughput.BytesReceived;
				bytesTransmitted = throughput.BytesSent;
			}
			catch
			{
				logger.Log(TraceLevel.Warning, "No access to NIC, connection probably gone");
			}
		}

		/// <summary>
		/// Currents the device changed.
		/// </summary>
		private void CurrentDeviceChanged()
		{
			lock (this.updateLocker)
			{
				var deviceInfo = this.mobileCore.CurrentDeviceInfo;

				// The id is saved before the early return, so OnIsConnected does not look up the
				// same device again.
				this.currentDeviceId = Guid.Empty; 
				if (deviceInfo != null)
				{
					this.currentDeviceId = deviceInfo.UniqueId;
				}
				this.currentNetworkInterface = null;

				// With no device, no adapter id, or a Quickstart library, no interface is chosen
				// and the device counters are used.
				if (deviceInfo == null || deviceInfo.NetAdapterId == Guid.Empty || this.mobileCore.CurrentLibraryIsQuickstart)
				{
					return;
				}

				// get all network interfaces on this computer
				var networkInterfaceList = NetworkInterface.GetAllNetworkInterfaces();

				foreach (var networkInterface in networkInterfaceList)
				{
					Guid interfaceId = Guid.Empty;

					try
					{
						// An interface id that cannot be parsed as a Guid is logged and stays
						// empty, so it never matches.
						interfaceId = new Guid(networkInterface.Id);
					}
					catch (Exception exception)
					{
						logger.Log(TraceLevel.Error, exception);
					}

					// compare it to the id of currently installed device, 
					// and use Windows throughput if found
					if (interfaceId.Equals(deviceInfo.NetAdapterId))
					{
						this.currentNetworkInterface = networkInterface;
						logger.Log(TraceLevel.Info, "Using Windows throughput");
						break;
					}
				}
			}
		}

		/// <summary>
		/// Called when current device has changed.
		/// Responsible for initializing data.
		/// </summary>
		private void OnCurrentDeviceChanged()
		{
			try
			{
				this.CurrentDeviceChanged();
			}
			catch (Exception exception)
			{
				logger.Log(TraceLevel.Error, exception);
			}
		}

		/// <summary>
		/// Called when this client application has connected.
		/// </summary>
		/// <param name="dataDownload">Initial number of bytes received.</param>
		/// <param name="dataUpload">Initial number of bytes transmitted.</param>
		private void OnIsConnected(long dataDownload, long dataUpload)
		{
			try
			{
				var thisDeviceId = this.GetCurrentDeviceId();

				// The interface is looked up again only when the device has changed since the last
				// lookup.
				if (this.currentDeviceId != thisDeviceId)
				{
					try
					{
						this.CurrentDeviceChanged();
					}
					catch (Exception exception) // must not break OnIsConnected()
					{
						logger.Log(TraceLevel.Error, exception);
					}
				}

				// The device calculator is always started, because it keeps running even when the
				// adapter is the one used.
				this.speedCalculator = deviceSpeedCalculator;
				this.speedCalculator.Init(dataDownload, dataUpload);

				if (this.currentNetworkInterface != null)
				{
					// during connect it often happens that uplinkThroughput and downlinkThroughput
					// do not contain any values, so we have to use the base from device
					this.GetThroughputFromNic(out dataDownload, out dataUpload);
					this.speedCalculator = adapterSpeedCalculator;
					this.speedCalculator.Init(dataDownload, dataUpload);
				}
			}
			catch (Exception exception)
			{
				logger.Log(TraceLevel.Error, exception);
				// After any failure the interface is dropped, so only the device counters are
				// used.
				this.currentNetworkInterface = null;
			}
		}

		/// <summary>
		/// Gets the current device identifier.
		/// </summary>
		/// <returns>The active device id.</returns>
		private Guid GetCurrentDeviceId()
		{
			var deviceInfo = this.mobileCore.CurrentDeviceInfo;

			if (deviceInfo == null)
			{
				return Guid.Empty;
			}

			return deviceInfo.UniqueId;
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="TransferAndThroughputUpdater"/> class.
		/// </summary>
		/// <param name="mobileCore">The current mobile core.</param>
		/// <param name="vpnHandler">The VPN handler.</param>
		internal TransferAndThroughputUpdater(IMobileCore mobileCore, IVpnHandler vpnHandler)
		{
			if (mobileCore == null)
			{
				throw new ArgumentNullException("mobileCore");
			}

			if (vpnHandler == null)
			{
				throw new ArgumentNullException("vpnHandler");
			}

			this.adapterSpeedCalculator = new AdapterSpeedCalculator();
			this.deviceSpeedCalculator = new DeviceSpeedCalculator();
			this.speedCalculator = null;
			this.mobileCore = mobileCore;
			this.vpnHandler = vpnHandler;
			this.logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Core);
			this.currentNetworkInterface = null;
			this.rxDiff = 0;
			this.txDiff = 0;
			this.determineThroughputBaseAfterConnect = true;
			this.updateLocker = new object();

			// The handler catches its own errors, so a failed lookup cannot escape into the code
			// that raises the event.
			this.mobileCore.CurrentDeviceChanged += OnCurrentDeviceChanged;
		}

		#endregion
	}
}
