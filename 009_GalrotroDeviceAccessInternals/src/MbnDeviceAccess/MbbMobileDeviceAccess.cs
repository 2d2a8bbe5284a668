using System;
using System.Collections.Generic;
using System.Diagnostics;
using Galrotro.Base.Contracts;
using Galrotro.Data;
using Galrotro.DeviceAccess.Interfaces;
using Galrotro.LogEngine;
using Galrotro.MbbManagement;
using Galrotro.Platform;

namespace Galrotro.DeviceAccess.Internals.MbnDeviceAccess
{
    /// <summary>
    /// Device access over the Windows mobile broadband (MBN) API: keeps one MbbMobileDevice per
    /// device of the MbbManager, selects the current one, unlocks its SIM and reads its connection
    /// data. One instance per process, created by GetObject and linked to the notifier by
    /// MbnDependencyInjector.
    /// </summary>
    internal class MbbMobileDeviceAccess : IMobileDeviceAccess
    {
        private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.MbnDeviceAccess, "MBN Mda");
        private static readonly object singletonLock = new object();
        private static MbbMobileDeviceAccess singleton = null;

        /// <summary>
        /// Guards the device list and the current device; MBN events arrive on their own threads.
        /// </summary>
        private readonly object devicesLock = new object();

        private readonly IOpcoIdCorrector opcoIdCorrector;
        private readonly ISpeedCalculator speedCalculator;
        private readonly MbbManager mbbManager;
        private readonly List<MbbMobileDevice> devices = new List<MbbMobileDevice>();
        private MbbMobileDevice currentDevice;

        /// <summary>
        /// Tick count of the start of the current connection; 0 while not connected.
        /// </summary>
        private long connectionStartTick;

        /// <summary>
        /// Time of the start of the current connection.
        /// </summary>
        private DateTime connectionStarted;

        /// <summary>
        /// Set once the first network registration has been reported.
        /// </summary>
        private bool firstNetworkReported;

        /// <summary>
        /// Only the first call's corrector and calculator are used; later calls return the same
        /// instance.
        /// </summary>
        internal static MbbMobileDeviceAccess GetObject(IOpcoIdCorrector opcoIdCorrector, ISpeedCalculator speedCalculator)
        {
            lock (singletonLock)
            {
                if (singleton == null)
                {
                    singleton = new MbbMobileDeviceAccess(opcoIdCorrector, speedCalculator);
                }

                return singleton;
            }
        }

        /// <summary>
        /// Creates the MbbManager, which activates the MBN COM API (and throws where it is absent).
        /// </summary>
        private MbbMobileDeviceAccess(IOpcoIdCorrector opcoIdCorrector, ISpeedCalculator speedCalculator)
        {
            this.opcoIdCorrector = opcoIdCorrector;
            this.speedCalculator = speedCalculator;
            mbbManager = MbbManager.GetObject(CommonMbbLogger.GetObject());
        }

        /// <summary>
        /// The notifier that follows the current device; it is told whenever the current device
        /// changes.
        /// </summary>
        internal MbbNotifier Notifier { private get; set; }

        #region IMobileDeviceAccess Members

        public event Action<EventArgs> DeviceOrSimGone;

        public event Action<EventArgs> FirstNetworkAvailable;

        public event EventHandler SimUpdated;

        public IDeviceCollection Devices
        {
            get
            {
                DeviceCollection collection = new DeviceCollection();
                collection.SetDevices(new List<IDevice>(GetDevicesList()));
                return collection;
            }
        }

        /// <summary>
        /// Setting the current device also makes its MBB device the manager's current one and
        /// brings the notifier up to date.
        /// </summary>
        public IMobileDevice CurrentDevice
        {
            get
            {
                lock (devicesLock)
                {
                    return currentDevice;
                }
            }

            set
            {
                MbbMobileDevice device = value as MbbMobileDevice;
                lock (devicesLock)
                {
                    if (ReferenceEquals(device, currentDevice))
                    {
                        return;
                    }

                    currentDevice = device;
                    logger.Log(TraceLevel.Info, "CurrentDevice: {0}", device == null ? "null" : device.Id);
                    mbbManager.SetCurrentDevice(device == null ? null : device.MbbDevice);
                    speedCalculator.ResetMeasurement();
                }

                if (Notifier != null)
                {
                    Notifier.UpdateState();
                }
            }
        }

        public void SetPin(string pin)
        {
            MbbMobileDevice device = (MbbMobileDevice)CurrentDevice;
            if (device == null)
            {
                logger.Log(TraceLevel.Error, "SetPin: no current device");
                return;
            }

            // The result arrives with OnPINEnterComplete, which updates the SIM data.
            mbbManager.PINEnter(pin, device.Id);
        }

        public void SetPuk(string puk, string newPin)
        {
            MbbMobileDevice device = (MbbMobileDevice)CurrentDevice;
            if (device == null)
            {
                logger.Log(TraceLevel.Error, "SetPuk: no current device");
                return;
            }

            mbbManager.PINUnblock(puk, newPin, device.Id);
        }

        /// <summary>
        /// Reads the manager's devices again. Devices already known keep their MbbMobileDevice;
        /// when the current device has gone, there is no current device and DeviceOrSimGone is
        /// raised.
        /// </summary>
        public void CheckDevices()
        {
            mbbManager.ReadDevices();

            bool currentGone;
            lock (devicesLock)
            {
                List<MbbMobileDevice> known = new List<MbbMobileDevice>(devices);
                devices.Clear();
                foreach (IMbbDevice mbbDevice in mbbManager.Devices)
                {
                    MbbMobileDevice device = known.Find(d => d.Id == mbbDevice.DeviceId);
                    devices.Add(device ?? new MbbMobileDevice(mbbDevice, mbbManager));
                }

                currentGone = currentDevice != null && !devices.Contains(currentDevice);
                logger.Log(TraceLevel.Verbose, "CheckDevices: {0} device(s), current gone: {1}", devices.Count, currentGone);
            }

            if (currentGone)
            {
                CurrentDevice = null;
                OnDeviceOrSimGone();
            }
        }

        public void SetCurrentFromImei(string imei)
        {
            CurrentDevice = GetDeviceFromImei(imei);
        }

        public IMobileDevice GetDeviceFromImei(string imei)
        {
            if (string.IsNullOrEmpty(imei))
            {
                return null;
            }

            lock (devicesLock)
            {
                return devices.Find(d => imei.Equals(d.Imei));
            }
        }

        /// <summary>
        /// Listens to the manager's device and SIM events and reads the devices. Call once.
        /// </summary>
        public void Start()
        {
            logger.Log(TraceLevel.Info, "Start MbbMobileDeviceAccess");

            mbbManager.OnDeviceArrival += DevicesChanged;
            mbbManager.OnDeviceRemoval += DevicesChanged;

            mbbManager.OnDeviceReadyStateChanged += SimChanged;
            mbbManager.OnSubscriberInformationChange += SimChangedEx;
            mbbManager.OnPINEnterComplete += PinCallComplete;
            mbbManager.OnPINUnblockComplete += PinCallComplete;

            mbbManager.OnRegisterStateChange += RegisterStateChanged;

            CheckDevices();
        }

        /// <summary>
        /// After a resume, restart or reload: the devices are read again.
        /// </summary>
        public void SetUp()
        {
            CheckDevices();
        }

        public IList<IMobileDevice> GetDevicesList()
        {
            lock (devicesLock)
            {
                return new List<IMobileDevice>(devices.ToArray());
            }
        }

        #endregion

        /// <summary>
        /// The MBB device of the current device, or null.
        /// </summary>
        internal MbbDevice GetCurrentMbbDevice()
        {
            MbbMobileDevice device = (MbbMobileDevice)CurrentDevice;
            return device == null ? null : device.MbbDevice;
        }

        /// <summary>
        /// The MBB device of the current device, else the manager's first device, or null.
        /// </summary>
        internal IMbbDevice GetDefaultDevice()
        {
            IMbbDevice device = GetCurrentMbbDevice();
            if (device == null && mbbManager.Devices.Count > 0)
            {
                device = mbbManager.Devices[0];
            }

            return device;
        }

        /// <summary>
        /// The name of the operator for a provider id: the partner name of the OPCO list when the
        /// id is one of its operators, else the name the network gives.
        /// </summary>
        internal static string GetOpcoProviderName(string providerName, string providerId)
        {
            int plmn;
            if (!string.IsNullOrEmpty(providerId) && int.TryParse(providerId, out plmn))
            {
                string partnerName = Opcos.List.GetPartnerName(plmn);
                if (!string.IsNullOrEmpty(partnerName))
                {
                    return partnerName;
                }
            }

            return providerName;
        }

        /// <summary>
        /// The data class of a registration as connection type; Unknown when it names none of the
        /// 3GPP bearers (no bearer).
        /// </summary>
        internal ConnectionType Convert2ConnectionType(MbbDataClass dataClass)
        {
            if ((dataClass & MbbDataClass.Lte) != 0)
            {
                return ConnectionType.LTE;
            }

            if ((dataClass & MbbDataClass.Hsupa) != 0)
            {
                return ConnectionType.HSUPA;
            }

            if ((dataClass & MbbDataClass.HsdpaUmtsFdd) != 0)
            {
                return ConnectionType.HSDPA;
            }

            if ((dataClass & MbbDataClass.UmtsFdd) != 0)
            {
                return ConnectionType.G3;
            }

            if ((dataClass & MbbDataClass.Edge) != 0)
            {
                return ConnectionType.EDGE;
            }

            if ((dataClass & MbbDataClass.Gprs) != 0)
            {
                return ConnectionType.GPRS;
            }

            return ConnectionType.Unknown;
        }

        /// <summary>
        /// A fresh snapshot of the current device: state, network, bearer, signal, counters and
        /// speeds. Without a current device the state is NoDevice.
        /// </summary>
        internal ConnectionData ReadMobileConnectionData()
        {
            ConnectionData data = new ConnectionData();
            MbbMobileDevice device = (MbbMobileDevice)CurrentDevice;
            MbbDevice mbbDevice = device == null ? null : device.MbbDevice;
            if (mbbDevice == null)
            {
                data.ConnectionState = State.NoDevice;
                connectionStartTick = 0;
                return data;
            }

            data.DeviceName = device.Name;
            data.ConnectionState = GetState(mbbDevice);

            IMbbRegistration registration = mbbDevice.Registration;
            if (registration != null)
            {
                data.Network = GetOpcoProviderName(registration.ProviderName, registration.ProviderId);
                data.Bearer = Convert2ConnectionType(registration.CurrentDataClass);
                data.Roaming = registration.RegisterState == MbbRegisterState.Roaming;
                data.CarrierID = GetCarrierId(registration.ProviderId, device.Sim);
            }

            if (mbbDevice.Signal != null)
            {
                data.SetMsSignalStrength(mbbDevice.Signal.GetSignalStrength());
            }

            IMbbNetwork network = mbbDevice.GetNetwork();
            if (network != null)
            {
                data.DataDownload = network.ReceivedBytes;
                data.DataUpload = network.SentBytes;
            }

            if (data.ConnectionState == State.Connected)
            {
                if (connectionStartTick == 0)
                {
                    connectionStartTick = TickProvider.GetTickCount();
                    connectionStarted = DateTime.Now;
                    speedCalculator.ResetMeasurement();
                }

                data.ConnectionStarted = connectionStarted;
                data.Duration = Utilities.DurationInSeconds(connectionStartTick);

                long downlinkSpeed;
                long uplinkSpeed;
                speedCalculator.CalculateSpeed(data.DataDownload, data.DataUpload, out downlinkSpeed, out uplinkSpeed);
                data.DownlinkSpeed = downlinkSpeed;
                data.UplinkSpeed = uplinkSpeed;
            }
            else
            {
                connectionStartTick = 0;
            }

            return data;
        }

        /// <summary>
        /// Device state first (SIM, PIN, radio), then the connection, then the registration.
        /// </summary>
        private static State GetState(MbbDevice mbbDevice)
        {
            switch (mbbDevice.State)
            {
                case MbbDeviceState.Off:
                    return State.DeviceDisabled;
                case MbbDeviceState.SimNotInserted:
                    return State.NoSim;
                case MbbDeviceState.BadSim:
                    return State.InvalidSim;
                case MbbDeviceState.Locked:
                    return State.PinRequired;
                case MbbDeviceState.Deviceblocked:
                    return State.SimBlocked;
                case MbbDeviceState.Failure:
                case MbbDeviceState.NotActivated:
                    return State.Unknown;
            }

            if (mbbDevice.Radio != null)
            {
                if (mbbDevice.Radio.HardwareRadioState == MbbRadioState.Off)
                {
                    return State.HardwareDisabled;
                }

                if (mbbDevice.Radio.SoftwareRadioState == MbbRadioState.Off)
                {
                    return State.DeviceDisabled;
                }
            }

            if (mbbDevice.Connection != null)
            {
                switch (mbbDevice.Connection.State)
                {
                    case MbbConnectionState.Activated:
                        return State.Connected;
                    case MbbConnectionState.Activating:
                        return State.Connecting;
                    case MbbConnectionState.Deactivating:
                        return State.Disconnecting;
                }
            }

            if (mbbDevice.Registration == null)
            {
                return State.NoNetwork;
            }

            switch (mbbDevice.Registration.RegisterState)
            {
                case MbbRegisterState.Home:
                case MbbRegisterState.Roaming:
                case MbbRegisterState.Partner:
                    return State.NotConnected;
                case MbbRegisterState.Searching:
                    return State.SearchingForNetwork;
                default:
                    return State.NoNetwork;
            }
        }

        /// <summary>
        /// The provider id as number, corrected to the operator that the SIM belongs to; 0 when the
        /// id is no number.
        /// </summary>
        private int GetCarrierId(string providerId, ISim sim)
        {
            if (string.IsNullOrEmpty(providerId))
            {
                return 0;
            }

            string carrierId = providerId;
            if (sim != null && !string.IsNullOrEmpty(sim.Imsi))
            {
                carrierId = opcoIdCorrector.CorrectLongerOpCos(providerId, sim.Imsi);
            }

            int result;
            int.TryParse(carrierId, out result);
            return result;
        }

        private void DevicesChanged(object sender, IMbbDevice device)
        {
            CheckDevices();
            OnSimUpdated();
        }

        private void SimChanged(object sender, IMbbDevice device)
        {
            if (IsCurrent(device))
            {
                OnSimUpdated();
            }
        }

        private void SimChangedEx(object sender, IMbbDevice device, IMbbEventExArgs eventExArgs)
        {
            SimChanged(sender, device);
        }

        private void PinCallComplete(object sender, MbbPinInfo pinInfo, IMbbEventExArgs eventExArgs)
        {
            logger.Log(TraceLevel.Verbose, "PinCallComplete: status {0}", eventExArgs.Status);
            OnSimUpdated();
        }

        /// <summary>
        /// FirstNetworkAvailable is raised once, when the current device first registers on a
        /// network.
        /// </summary>
        private void RegisterStateChanged(object sender, IMbbDevice device)
        {
            if (firstNetworkReported || !IsCurrent(device) || device.Registration == null)
            {
                return;
            }

            MbbRegisterState state = device.Registration.RegisterState;
            if (state == MbbRegisterState.Home || state == MbbRegisterState.Roaming || state == MbbRegisterState.Partner)
            {
                firstNetworkReported = true;
                Action<EventArgs> handler = FirstNetworkAvailable;
                if (handler != null)
                {
                    handler(EventArgs.Empty);
                }
            }
        }

        private bool IsCurrent(IMbbDevice device)
        {
            MbbDevice current = GetCurrentMbbDevice();
            return device != null && current != null && current.DeviceId == device.DeviceId;
        }

        private void OnSimUpdated()
        {
            EventHandler handler = SimUpdated;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void OnDeviceOrSimGone()
        {
            Action<EventArgs> handler = DeviceOrSimGone;
            if (handler != null)
            {
                handler(EventArgs.Empty);
            }
        }
    }
}
