/*
 * Fills the byte totals and speeds in ConnectionData on each update while connected. It picks
 * between counters reported by the device and the IPv4 statistics of the matching Windows network
 * interface. The WAN PropertyChanged handler finds that interface by matching adapter GUIDs. On
 * the first connected update, OnIsConnected sets the baselines. Offsets rxDiff and txDiff keep the
 * reported totals continuous when the source changes. Any non-connected update resets both
 * calculators, and the next connection starts again.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Net.NetworkInformation;

using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Core.Interfaces;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.LogEngine;
using Galrotro.Platform;


namespace Galrotro.Core.Internals.RemotingDataManager
{
    internal class TransferAndThroughputUpdater
    {
        #region Fields

        /// <summary>
        /// Guards currentDevice and the interface search; Monitor locks are reentrant, so the
        /// properties can lock again while the handler already holds it.
        /// </summary>
        readonly object updateLocker;
        readonly DeviceSpeedCalculator deviceSpeedCalculator;
        readonly AdapterSpeedCalculator adapterSpeedCalculator;
        readonly IVpnHandler vpnHandler;
        readonly Logger logger;

        /// <summary>
        /// Source currently reported; OnIsConnected sets it on the first connected update, before
        /// it is compared or read.
        /// </summary>
        SpeedCalculator speedCalculator;
        NetworkInterface currentNetworkInterface;
        /// <summary>
        /// Added to the active source's totals so a switch between sources does not make the totals
        /// jump.
        /// </summary>
        long rxDiff;
        long txDiff;
        /// <summary>
        /// True until the first connected update after a reset, which then sets the baselines once.
        /// </summary>
        bool determineThroughputBaseAfterConnect;

        #endregion Fields

        #region Constructor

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

            adapterSpeedCalculator = new AdapterSpeedCalculator();
            deviceSpeedCalculator = new DeviceSpeedCalculator();
            speedCalculator = null;
            this.vpnHandler = vpnHandler;

            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.GeneralAndDeviceMonitoring);
            currentNetworkInterface = null;
            rxDiff = 0L;
            txDiff = 0L;
            determineThroughputBaseAfterConnect = true;
            updateLocker = new object();

            // Interface lookup is driven by this event, plus the catch-up check in OnIsConnected.
            MisaliaSettings.Profile.Wans.PropertyChanged += Wans_PropertyChanged;
        }

        #endregion Constructor

        #region Properties

        WanDevice currentDevice;

        /// <summary>
        /// True only for a current device whose NetworkAdapterId is not Guid.Empty.
        /// </summary>
        bool DeviceHasAdapter
        {
            get
            {
                bool hasAdapter = false;
                lock (updateLocker)
                {
                    if (currentDevice != null)
                    {
                        // ReSharper disable UnusedVariable
                        Guid adapterId = currentDevice.NetworkAdapterId;
                        // ReSharper restore UnusedVariable
                        if (!currentDevice.NetworkAdapterId.Equals(Guid.Empty))
                        {
                            hasAdapter = true;
                        }
                    }
                }
                return hasAdapter;
            }
        }

        bool DeviceIsQuickstart
        {
            get
            {
                bool isQuickstart;
                lock (updateLocker)
                {
                    // Library name is compared ignoring case, so "QuickStartSDK" also matches.
                    isQuickstart = currentDevice != null
                                   && !string.IsNullOrEmpty(currentDevice.LibraryName)
                                   && currentDevice.LibraryName.Equals("quickstartsdk", StringComparison.OrdinalIgnoreCase);
                }
                return isQuickstart;
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// The device calculator is always fed; the adapter calculator is fed only once an
        /// interface is found. The adapter is used unless none was found or the VPN reports Online.
        /// </summary>
        internal void UpdateThroughputValues(ConnectionData data)
        {
            if (data.ConnectionState != State.Connected)
            {
                adapterSpeedCalculator.ResetMeasurement();
                deviceSpeedCalculator.ResetMeasurement();

                rxDiff = 0;
                txDiff = 0;
                determineThroughputBaseAfterConnect = true;
                return;
            }

            if (determineThroughputBaseAfterConnect)
            {
                determineThroughputBaseAfterConnect = false;
                OnIsConnected(data.DataDownload, data.DataUpload);
            }

            deviceSpeedCalculator.Calculate(data.DataDownload, data.DataUpload);
            if (currentNetworkInterface != null)
            {
                // Only use adapter speed when netwrokInterface is found & analyzed
                long rxBytes, txBytes;
                GetThroughputFromNic(out rxBytes, out txBytes);
                adapterSpeedCalculator.Calculate(rxBytes, txBytes);
            }

            bool isQuickstartVpn = vpnHandler.VpnStatus == VpnIndicator.Online;
            SpeedCalculator calc;
            if (currentNetworkInterface != null
                && !isQuickstartVpn)
            {
                // Only use device speed when adapter not found OR Manual QS (not MISALIA) VPN
                calc = adapterSpeedCalculator;
            }
            else
            {
                calc = deviceSpeedCalculator;
            }

            // Example: device at RxBytes 1000 and adapter at 400 when switching gives rxDiff 600,
            // so the reported total stays 1000 and then grows with the adapter.
            if (calc != speedCalculator)
            {
                rxDiff += speedCalculator.RxBytes - calc.RxBytes;
                txDiff += speedCalculator.TxBytes - calc.TxBytes;
                logger.Log(TraceLevel.Verbose, "UpdateThroughputValues: change to {0} RxDiff={1}, TxDiff={2}", calc.LogPrefix, rxDiff, txDiff);
                speedCalculator = calc;
            }

            data.DataDownload = speedCalculator.RxBytes + rxDiff;
            data.DataUpload = speedCalculator.TxBytes + txDiff;
            data.DownlinkSpeed = speedCalculator.RxSpeed;
            data.UplinkSpeed = speedCalculator.TxSpeed;
            logger.Log(TraceLevel.Verbose, "{0} UpdateThroughputValues: Bytes=({1}, {2}) Speed=({3}, {4})",
                       speedCalculator.LogPrefix, data.DataDownload, data.DataUpload, data.DownlinkSpeed, data.UplinkSpeed);

            // Negative values are only logged; the data keeps them.
            if (data.DataDownload < 0
                || data.DataUpload < 0
                || data.DownlinkSpeed < 0
                || data.UplinkSpeed < 0)
            {
                logger.Log(TraceLevel.Error, "Negative values ({0} {1} {2} {3})", data.DataDownload, data.DataUpload, data.DownlinkSpeed, data.UplinkSpeed);
            }
        }

        /// <summary>
        /// Both outputs start at zero, so any failure reading the statistics, such as an interface
        /// gone after disconnect, yields zeros plus a warning rather than an exception.
        /// </summary>
        void GetThroughputFromNic(out long bytesReceived, out long bytesTransmitted)
        {
            bytesReceived = 0;
            bytesTransmitted = 0;

            try
            {
                IPv4InterfaceStatistics stats = currentNetworkInterface.GetIPv4Statistics();
                bytesReceived = stats.BytesReceived;
                bytesTransmitted = stats.BytesSent;
            }
            catch
            {
                logger.Log(TraceLevel.Warning, "No access to NIC, connection probably gone");
            }
        }

        void Wans_PropertyChanged(object notUsed, PropertyChangedEventArgs e)
        {
            try
            {
                // Ignores every property but IsCurrent.
                if (e == null || string.IsNullOrEmpty(e.PropertyName) || e.PropertyName != "IsCurrent")
                {
                    // We only want to continue if there was a change of IsCurrent...
                    return;
                }
                lock (updateLocker)
                {
                    currentDevice = Galrotro.DataAccessor.MisaliaSettings.Profile.Wans.Current;
                    // Cleared before the search, so an unmatched or skipped device leaves the
                    // device counters as the only source.
                    currentNetworkInterface = null;
                    if (!DeviceHasAdapter
                        || DeviceIsQuickstart)
                    {
                        // Only use adapter in order to get total throughput...
                        return;
                    }

                    NetworkInterface[] adapterRecords = NetworkInterface.GetAllNetworkInterfaces();
                    foreach (NetworkInterface adapterRecord in adapterRecords)
                    {
                        // An Id that is not a GUID stays Guid.Empty, which cannot match because
                        // DeviceHasAdapter already ruled out an empty adapter id.
                        Guid adapterId = Guid.Empty;
                        try
                        {
                            adapterId = new Guid(adapterRecord.Id);
                        }
                        catch(Exception ex)
                        {
                            logger.Log(TraceLevel.Error, ex);
                        }

                        if (adapterId.Equals(currentDevice.NetworkAdapterId))
                        {
                            currentNetworkInterface = adapterRecord;
                            logger.Log(TraceLevel.Info, "Using Windows throughput");
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Receives the device totals at connect time and uses them as the baseline.
        /// </summary>
        void OnIsConnected(
            long dataDownload,
            long dataUpload)
        {
            try
            {
                // Update current wan device...
                if (!ReferenceEquals(currentDevice, Galrotro.DataAccessor.MisaliaSettings.Profile.Wans.Current))
                {
                    PropertyChangedEventArgs e = new PropertyChangedEventArgs("IsCurrent");
                    Wans_PropertyChanged(new object(), e);
                }

                // Use download from device...
                speedCalculator = deviceSpeedCalculator;
                speedCalculator.Init(dataDownload, dataUpload);

                // If a network interface exist? Continue initalization with Windows...
                if (currentNetworkInterface != null)
                {
                    // Overwrites the parameters with NIC totals, so the adapter calculator gets
                    // its own baseline and becomes the active source.
                    GetThroughputFromNic(out dataDownload, out dataUpload);
                    speedCalculator = adapterSpeedCalculator;
                    speedCalculator.Init(dataDownload, dataUpload);
                }
            }
            catch(Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
                // After a failure, later updates fall back to the device calculator.
                currentNetworkInterface = null;
            }
        }

        #endregion Methods
    }
}
