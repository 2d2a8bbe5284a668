/*
 * Wraps the Windows mobile broadband COM API (MbnApi) in a process-wide singleton. It keeps a list
 * of device objects, fills their state through a function library, and raises COM notifications
 * again as .NET events. init creates the three COM managers and hands their connection point
 * containers to an event handler. Each COM callback only queues its arguments under m_EventLock
 * and starts a 10 ms timer, whose tick drains the queue one event at a time. Each event goes, by
 * its argument type, to a Handle method that refreshes the affected device through the Set/Get
 * helpers and then raises the matching public event. The current device is tied to the SMS
 * manager, which is told when a device leaves the list or stops being current.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using MbnApi;
using TraceLevel = System.Diagnostics.TraceLevel;

namespace Galrotro.MbbManagement
{
	/// <summary>
	/// This class represents the main interface to the mobile broadband management library
	/// </summary>
	public class MbbManager
	{
		#region Private members
		/// <summary>
		/// COM managers created in init. They stay null when the OS check in the constructor fails,
		/// and the members below that use them rely on that check having passed.
		/// </summary>
		IMbnInterfaceManager m_MbnInterfaceManager;
		IMbnConnectionManager m_MbnConnectionManager;
		IMbnConnectionProfileManager m_MbnConnectionProfileManager;
		/// <summary>
		/// The same COM objects as above, cast to IConnectionPointContainer so that MbbEventHandler
		/// can subscribe to their notifications.
		/// </summary>
		IConnectionPointContainer m_InterfaceManagerCPC;
		IConnectionPointContainer m_ConnectionManagerCPC;
		IConnectionPointContainer m_ConnectionProfilManagerCPC;
		MbbEventHandler m_mbbEventHandler;
		/// <summary>
		/// Runs the per-device queries that the Set/Get helpers below copy into MbbDevice objects,
		/// and the PIN operations.
		/// </summary>
		MbbFunctionLib m_mbbFunctionLib;
		MbbProfileHelper m_mbbProfileHelper;
		MbbSmsManager m_mbbSmsManager;
		/// <summary>
		/// The device the client works with. Its SMS messages are read when it becomes current
		/// while Initialized. ReadDevices moves this field to the new instance with the same id
		/// when it rebuilds the list.
		/// </summary>
		IMbbDevice m_CurrentDevice;
		/// <summary>
		/// Devices known by interface id. ReadDevices rebuilds it as a whole, and interface arrival
		/// and removal events add or remove one entry at a time.
		/// </summary>
		IList<IMbbDevice> m_listDevices = new List<IMbbDevice>();
		/// <summary>
		/// Polls m_EventStack every 10 ms while enabled. A tick that leaves the queue empty
		/// switches it off again.
		/// </summary>
		System.Threading.Timer m_EventTimer;
		/// <summary>
		/// First-in first-out queue of COM event arguments. The COM callbacks enqueue and
		/// EventTimer_Tick dequeues, both under m_EventLock.
		/// </summary>
		Queue<EventArgs> m_EventStack = new Queue<EventArgs>();
		/// <summary>
		/// Guards the event queue, m_EventTimerEnabled and m_EventTickIsActive.
		/// </summary>
		readonly object m_EventLock = new object();
		/// <summary>
		/// Last COM error code seen by ReadDevices, so the same code is not reported twice in a
		/// row. An interface removal resets it to E_MBN_OK, so a later failure is reported again.
		/// </summary>
		MbnError m_LastReportedError;

		/// <summary>
		/// Result of the most recent CheckOS call.
		/// </summary>
		bool m_OSOK;
		/// <summary>
		/// Tracks whether m_EventTimer is running, so EventTimerEnable only calls Change on a real
		/// switch between on and off.
		/// </summary>
		bool m_EventTimerEnabled;
		/// <summary>
		/// True while one tick is draining the queue; EventTimer_Tick uses it to turn away
		/// overlapping ticks.
		/// </summary>
		bool m_EventTickIsActive;

		#endregion
		#region Public properties
		/// <summary>
		/// Runs the OS version check again on each read, which also updates m_OSOK.
		/// </summary>
		public bool IsExecutable
		{
			get { return CheckOS(); }
		}
		/// <summary>
		/// Wraps the live list rather than a copy, so later ReadDevices calls and arrival or
		/// removal events show through an instance a caller already holds.
		/// </summary>
		public ReadOnlyCollection<IMbbDevice> Devices
		{
			get { return new ReadOnlyCollection<IMbbDevice>(m_listDevices); }
		}
		public IMbbDevice CurrentDevice
		{
			get
			{
				return m_CurrentDevice;
			}
			set
			{
				if (value != null)
				{
					MbbLogger.LogMessage(TraceLevel.Verbose, "CurrentDevice(set): " + value.DeviceId + " / " + value.Capabilities.Model);
				}
				else
				{
					MbbLogger.LogMessage(TraceLevel.Verbose, "CurrentDevice(set): value = null");
				}

				// Assigning the same object again does nothing, so its messages are not read a
				// second time. On a change, the old device is first detached from the SMS manager.
				// Messages are read on the new device only if it is already Initialized; otherwise
				// the ready-state handler reads them once the device reaches Initialized.
				if (!ReferenceEquals(value, m_CurrentDevice))
				{
					if (m_CurrentDevice != null)
					{
						m_mbbSmsManager.OnDeviceRemoval(m_CurrentDevice.DeviceId);
					}
					m_CurrentDevice = value;
					if (m_CurrentDevice != null && m_CurrentDevice.State == MbbDeviceState.Initialized)
					{
						m_CurrentDevice.ReadSmsMsgs();
					}
				}
			}
		}
		
		#endregion
		#region Public events
		/// <summary>
		/// Handler for device events
		/// </summary>
		/// <param name="Device">Device for which the event occured</param>
		public delegate void DeviceEventHandler(object sender, IMbbDevice Device);

		/// <summary>
		/// Some operations return an event args object with some additional information
		/// </summary>
		/// <param name="Device"></param>
		/// <param name="EventExArgs"></param>
		public delegate void DeviceEventHandlerEx(object sender, IMbbDevice Device, IMbbEventExArgs EventExArgs);

		/// <summary>
		/// Handler for Connection events
		/// </summary>
		/// <param name="Connection">Connection object for which the event occured</param>
		public delegate void ConnectionEventHandler(object sender, IMbbConnection Connection);

		/// <summary>
		/// Connection event that also carries the completion arguments; used for connect and
		/// disconnect completion.
		/// </summary>
		public delegate void ConnectionEventHandlerEx(object sender, IMbbConnection Connection, IMbbEventExArgs EventExArgs);

		/// <summary>
		/// Profile event; the profile passed on is the library's MbbProfile wrapper built from the
		/// COM profile's XML.
		/// </summary>
		public delegate void ConnectionProfileEventHandler(object sender, IMbbProfile Profile);

		/// <summary>
		/// Event handler for PIN operations 
		/// </summary>
		/// <param name="PinInfo"></param>
		/// <param name="EventExArgs"></param>
		public delegate void PINEventhandlerEx(object sender, MbbPinInfo PinInfo, IMbbEventExArgs EventExArgs);

		/// <summary>
		/// PIN manager event that names the device explicitly, unlike PINEventhandlerEx, whose
		/// events pass the device as sender.
		/// </summary>
		public delegate void PINManagerEventHandlerEx(object sender, IMbbDevice Device, MbbPinInfo PINInfo, IMbbEventExArgs EventExArgs);
		
		/// <summary>
		/// Delegate event handler for SMS related events
		/// </summary>
		/// <param name="Device">device for which the event occured</param>
		public delegate void SMSEventHandler(object sender, IMbbDevice Device);

		/// <summary>
		/// Sms related events with additional event data
		/// </summary>
		/// <param name="Device"></param>
		/// <param name="EventExArgs"></param>
		/// <param name="SMSEventExArgs"></param>
		public delegate void SMSEventHandlerEx(object sender, IMbbDevice Device, IMbbEventExArgs EventExArgs, IMbbSmsEventExArgs SMSEventExArgs);

		/// <summary>
		/// Vendor-specific event that passes the raw vendor data array unchanged from the COM
		/// event.
		/// </summary>
		public delegate void VendorSpecificEventHandler(object sender, IMbbDevice Device, Array vendorSpecificData, IMbbEventExArgs EventExArgs);


        /// <summary>
        /// All public events from here down are raised from EventTimer_Tick on the timer's thread
        /// pool thread, one event at a time. OnConnectingFailure and OnDisconnectingFailure are the
        /// exceptions: they are raised on whatever thread calls their internal Handle methods.
        /// </summary>
        public event DeviceEventHandler OnDeviceArrival;
        public event DeviceEventHandler OnDeviceRemoval;
        public event DeviceEventHandler OnDeviceReadyStateChanged;
        public event DeviceEventHandler OnDeviceHomeProviderAvailable;
        public event DeviceEventHandler OnDeviceCapsAvailable;
        public event DeviceEventHandler OnDeviceEmergencyModeChange;
        public event DeviceEventHandler OnPreferredProvidersChange;
        /// <summary>
        /// Raised with the completion arguments only; the device's network data is not refreshed
        /// before this event.
        /// </summary>
        public event DeviceEventHandlerEx OnScanNetworkComplete;
        public event DeviceEventHandler OnSetPreferredProvidersComplete;
        public event DeviceEventHandlerEx OnSubscriberInformationChange;

        /// <summary>
        /// Raised after the device's network has been reset and its connection object refreshed.
        /// </summary>
        public event ConnectionEventHandlerEx OnConnectionComplete;
        public event ConnectionEventHandler OnConnectionStateChanged;
        public event ConnectionEventHandlerEx OnDisconnectComplete;
        public event ConnectionEventHandler OnVoiceCallStateChange;
        public event ConnectionEventHandler OnConnectionArrival;
        /// <summary>
        /// Subscribers receive a connection whose IsValid is false.
        /// </summary>
        public event ConnectionEventHandler OnConnectionRemoval;


        /// <summary>
        /// Both profile events pass a wrapper built anew from the profile's XML, not a cached
        /// object.
        /// </summary>
        public event ConnectionProfileEventHandler OnConnectionProfileArrival;
        public event ConnectionProfileEventHandler OnConnectionProfileRemoval;


        public event DeviceEventHandler OnPacketServiceStateChange;
        public event DeviceEventHandler OnRegisterModeAvailable;
        public event DeviceEventHandler OnRegisterStateChange;
        public event DeviceEventHandlerEx OnSetRegisterModeComplete;


        public event DeviceEventHandler OnSignalStateChanged;


        /// <summary>
        /// These five PIN events pass the MbbDevice as sender instead of this manager.
        /// </summary>
        public event PINEventhandlerEx OnPINChangeComplete;
        public event PINEventhandlerEx OnPINDisableComplete;
        public event PINEventhandlerEx OnPINEnableComplete;
        public event PINEventhandlerEx OnPINEnterComplete;
        public event PINEventhandlerEx OnPINUnblockComplete;
        /// <summary>
        /// Passes the PinInfo just stored on the device from the event's data.
        /// </summary>
        public event PINManagerEventHandlerEx OnGetPinStateComplete;


        public event DeviceEventHandler OnRadioStateChange;
        public event DeviceEventHandlerEx OnSetSoftwareRadioStateComplete;


        public event SMSEventHandler OnSetSmsConfigurationComplete;
        public event SMSEventHandler OnSmsConfigurationChange;
        public event SMSEventHandlerEx OnSmsDeleteComplete;
        public event SMSEventHandler OnSmsNewClass0Message;
        public event SMSEventHandlerEx OnSmsReadComplete;
        public event SMSEventHandlerEx OnSmsSendComplete;
        public event SMSEventHandler OnSmsStatusChange;

        public event VendorSpecificEventHandler OnEventNotification;
        public event VendorSpecificEventHandler OnSetVendorSpecificComplete;

        /// <summary>
        /// Raised straight from HandleOnConnectingFailure, outside the event queue.
        /// </summary>
        public event ConnectionEventHandler OnConnectingFailure;
        public event ConnectionEventHandler OnDisconnectingFailure;

		#endregion

		#region class specific stuff: singleton ctor, instance props and methods
		/// <summary>
		/// Guards the creation of the single instance.
		/// </summary>
		static readonly object singletonLock = new object();
		static MbbManager singleton = null;
		/// <exception cref="System.Runtime.InteropServices.COMException"></exception>
		public static MbbManager GetObject(IMbbLogger mbbLogger)
		{
			// The lock ensures concurrent first calls create only one instance. Only the first
			// call's logger is used; logger arguments in later calls are ignored.
			lock (singletonLock)
			{
                if (singleton == null)
                {
                    singleton = new MbbManager(mbbLogger);
                }

                return singleton;
			}
		}
		#endregion

		#region Private methods

        /// <summary>
        /// Private ctor, since MbbManager is a singleton class
        /// </summary>
        private MbbManager(IMbbLogger mbbLogger)
		{
            // On Windows versions before 6.1 init is skipped, and the instance exists with every
            // manager null; IsExecutable reports the same check to callers.
            if (CheckOS())
            {
                init(mbbLogger);
            }
        }

        private void init(IMbbLogger mbbLogger)
        {
            // Set before anything else logs, including the constructor calls below.
            MbbLogger.SetLogger(mbbLogger);
            MbbLogger.LogMessage(TraceLevel.Verbose, "Start MbbManager");
            m_MbnInterfaceManager = new MbnInterfaceManagerClass();
            m_MbnConnectionManager = new MbnConnectionManagerClass();
            m_MbnConnectionProfileManager = new MbnConnectionProfileManagerClass();
            m_InterfaceManagerCPC = (IConnectionPointContainer)m_MbnInterfaceManager;
            m_ConnectionManagerCPC = (IConnectionPointContainer)m_MbnConnectionManager;
            m_ConnectionProfilManagerCPC = (IConnectionPointContainer)m_MbnConnectionProfileManager;
            // The event handler receives only the connection point containers, not the manager
            // interfaces.
            m_mbbEventHandler = new MbbEventHandler(m_InterfaceManagerCPC, m_ConnectionManagerCPC, m_ConnectionProfilManagerCPC);
            // The function library gets this manager as well as the interface manager.
            m_mbbFunctionLib = new MbbFunctionLib(m_MbnInterfaceManager, this);

            m_mbbProfileHelper = new MbbProfileHelper(this, m_MbnConnectionProfileManager);
            m_mbbSmsManager = new MbbSmsManager(this);
            // ReadDevices uses m_mbbSmsManager and, through FeedDevice, m_mbbFunctionLib, so it
            // has to run after both are created.
            ReadDevices();
            // The timer is built without a due time, so it stays idle until EventTimerEnable calls
            // Change.
            tmrCallback = new System.Threading.TimerCallback(EventTimer_Tick);
            m_EventTimer = new System.Threading.Timer(tmrCallback);
            // Starts ticking at once; the first tick finds the queue empty and switches the timer
            // off again.
            EventTimerEnable(true);

            // Only after these subscriptions do COM notifications reach the queue; each handler
            // just enqueues.
            m_mbbEventHandler.MbnInterfaceEvent += new MbbEventHandler.MbnInterfaceEventHandler(m_mbbEventHandler_MbnInterfaceEvent);
            m_mbbEventHandler.MbnConnectionEvent += new MbbEventHandler.MbnConnectionEventHandler(m_mbbEventHandler_MbnConnectionEvent);
            m_mbbEventHandler.MbnConnectionProfileEvent += new MbbEventHandler.MbnConnectionProfileEventHandler(m_mbbEventHandler_MbnConnectionProfileEvent);
            m_mbbEventHandler.MbnRegistrationEvent += new MbbEventHandler.MbnRegistrationEventHandler(m_mbbEventHandler_MbnRegistrationEvent);
            m_mbbEventHandler.MbnSignalEvent += new MbbEventHandler.MbnSignalEventHandler(m_mbbEventHandler_MbnSignalEvent);
            m_mbbEventHandler.MbnPINEvent += new MbbEventHandler.MbnPINEventHandler(m_mbbEventHandler_MbnPINEvent);
            m_mbbEventHandler.MbnPINManagerEvent += new MbbEventHandler.MbnPINManagerEventHandler(m_mbbEventHandler_MbnPINManagerEvent);
            m_mbbEventHandler.MbnRadioEvent += new MbbEventHandler.MbnRadioEventHandler(m_mbbEventHandler_MbnRadioEvent);
            m_mbbEventHandler.MbnSmsEvent += new MbbEventHandler.MbnSmsEventHandler(m_mbbEventHandler_MbnSmsEvent);
            m_mbbEventHandler.MbnVendorSpecificEvent += new MbbEventHandler.MbnVendorSpecificEventHandler(m_mbbEventHandler_MbnVendorSpecificEvent);
        }

        /// <summary>
        /// Direct Initialization for UnitTesting
        /// </summary>
        private void initDirect()
        {
            // Builds only the COM managers, the function library and the profile helper, then
            // reads devices. No event handler, SMS manager or timer exists afterwards, so COM
            // notifications are not forwarded.
            m_MbnInterfaceManager = new MbnInterfaceManagerClass();
            m_MbnConnectionManager = new MbnConnectionManagerClass();
            m_MbnConnectionProfileManager = new MbnConnectionProfileManagerClass();
            m_mbbFunctionLib = new MbbFunctionLib(m_MbnInterfaceManager, this);
            m_mbbProfileHelper = new MbbProfileHelper(this, m_MbnConnectionProfileManager);
            ReadDevices();
        }

		#region PIN-related
		/// <summary>
		/// Each PIN method passes its arguments to MbbFunctionLib and returns its ulong result
		/// unchanged. Completion is reported through the OnPIN…Complete events raised from
		/// HandlePINEvents.
		/// </summary>
		public ulong PINEnter(string PIN, string DeviceID)
		{
            return m_mbbFunctionLib.PinEnter(PIN, DeviceID);
		}
		public ulong PINChange(string PINCurrent, string PINNew, string DeviceID)
		{
            return m_mbbFunctionLib.PinChange(PINCurrent, PINNew, DeviceID);
		}
		public ulong PINEnable(string PINCurrent, string DeviceID)
		{
            return m_mbbFunctionLib.PinEnable(PINCurrent, DeviceID);
		}
		public ulong PINDisable(string PINCurrent, string DeviceID)
		{
            return m_mbbFunctionLib.PinDisable(PINCurrent, DeviceID);
		}
		public ulong PINUnblock(string PUK, string PINNew, string DeviceID)
		{
            return m_mbbFunctionLib.PinUnblock(PUK, PINNew, DeviceID);
		}
		public void PINUnblockAdmin(string PUK, string PINNew, string DeviceID)
		{
			
		}
		#endregion

		/// <summary>
		/// Does a complete refresh of the device list and its attributes \n
		/// so the SetXXX can be left out
		/// </summary>
		public void ReadDevices()
		{
			// Recreates the list if it is null, so the loop and Clear below always have a list to
			// work on.
			if(m_listDevices == null) {
				m_listDevices = new List<IMbbDevice>();
			}
			// Each old device is detached from the SMS manager before the list is cleared, because
			// the list is rebuilt from new MbbDevice objects.
			foreach (IMbbDevice item in m_listDevices) {
				m_mbbSmsManager.OnDeviceRemoval(item.DeviceId);
			}
			m_listDevices.Clear();

			IMbnInterface[] mbnDevicesInf = null;
			try {
				MbbLogger.LogMessage(System.Diagnostics.TraceLevel.Verbose, "Call GetInterfaces");
				// A COMException from this call is treated as "no device found"; see the catch
				// below. Devices added before an exception stay in the list.
				mbnDevicesInf = (IMbnInterface[])m_MbnInterfaceManager.GetInterfaces();
                foreach (IMbnInterface device in mbnDevicesInf)
				{
					MbbDevice dev = new MbbDevice(device.InterfaceID, this);
					m_listDevices.Add(dev);
					// Runs after Add because every helper FeedDevice calls finds the device
					// through GetMbbDevice; before Add they would all do nothing.
					FeedDevice(dev.DeviceId);
					// A device made here is always a new object, so the current device is matched
					// by id, moved to the fresh instance, and its messages are read again.
					if (m_CurrentDevice != null && dev.DeviceId == m_CurrentDevice.DeviceId) { 
						// Assigning the field directly skips the CurrentDevice setter. The old
						// instance was already detached from the SMS manager in the loop above.
						m_CurrentDevice = dev;
						dev.ReadSmsMsgs();
					}
				}
			} catch (COMException exc) {
				// The double cast turns the stored enum back into the signed HRESULT form that
				// ErrorCode uses; any code with the high bit set compares as a negative int.
				// Repeated calls that fail with the same code return here without logging again.
				if ((int)(uint)m_LastReportedError == exc.ErrorCode) {
					// only one error visualization per error type
					return;
				} else {
					m_LastReportedError = (MbnError)(uint)(exc.ErrorCode);
				}

				// Fehlerbehandlung, wenn keine Geräte gefunden wurden
				MbbLogger.LogMessage(TraceLevel.Warning, "ReadDevices(): " + m_LastReportedError + " No device found");
				// Other codes are logged as a warning only, without the exception.
				if (m_LastReportedError == MbnError.ERROR_SERVICE_NOT_ACTIVE) {
					// print stack trace only in the case of service not active
					MbbLogger.LogException(exc);
				}
			} catch (Exception exc) {
				MbbLogger.LogException(exc);
			}	
		}

		/// <summary>
		/// Passes for major version 6 with minor version 1 or more, and for any major version above
		/// 6. For example, 6.0 fails, while 6.1 and 10.0 pass.
		/// </summary>
		private bool CheckOS()
		{
			OperatingSystem os = Environment.OSVersion;
			StringBuilder sb = new StringBuilder();

            // Minimum version: Windows 7 (6.1) or later
            if (os.Version.Major > 6 || os.Version.Major == 6 && os.Version.Minor > 0)
            {
                m_OSOK = true;
            }
            else
            {
                m_OSOK = false;
            }
			

			return m_OSOK;
		}

		/// <summary>
		/// Pulls each group of state for one device from the function library. SetConnection comes
		/// last because it checks the State that SetReadyState stores first; moved earlier, it
		/// would decide on stale state.
		/// </summary>
		private void FeedDevice(string DeviceID)
		{
			SetReadyState(DeviceID);
			SetHomeProvider(DeviceID);
			SetDeviceCapabilities(DeviceID);
			SetSMSConfiguration(DeviceID);
			GetPin(DeviceID);
			GetPinInfo(DeviceID);
			SetRadio(DeviceID);
			SetRegistration(DeviceID);
			SetSignal(DeviceID);
			SetSubscriberInformation(DeviceID);
			SetPreferredProviders(DeviceID);
			SetConnection(DeviceID);
		}

		private bool ListContainsDevice(string DeviceID)
		{
			// The foreach casts each item to MbbDevice. This class only ever adds MbbDevice
			// instances to the list.
			foreach (MbbDevice device in m_listDevices) {
				if (device.DeviceId == DeviceID) { 
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Change(0, 10) fires at once and then every 10 ms, and Change(-1, -1) stops the timer.
		/// The flag stops repeated enables, one per queued event, from restarting the period each
		/// time.
		/// </summary>
		private void EventTimerEnable(bool Enable)
		{
			if (Enable) {
				if (!m_EventTimerEnabled) {
					m_EventTimerEnabled = true;
                    m_EventTimer.Change(0, 10);
				}
			} else {
				if (m_EventTimerEnabled) {
					m_EventTimerEnabled = false;
                    m_EventTimer.Change(-1, -1);
				}
			}
		}

		internal IMbnInterface GetMbnInterface(string InterfaceID)
		{
			return m_mbbFunctionLib.GetMbnInterface(InterfaceID);
		}

		/// <summary>
		/// Returns the first device whose DeviceId equals the given id, or null. Callers here pass
		/// COM interface ids, which are what MbbDevice is constructed from.
		/// </summary>
		internal IMbbDevice GetMbbDevice(string deviceId)
		{
			if (m_listDevices != null) {
                foreach (MbbDevice device in m_listDevices)
				{
					if (device.DeviceId == deviceId)
					{
						return device;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Like the other Set/Get helpers below, this looks the device up by id, does nothing for
		/// an unknown id, and otherwise copies one group of values from the function library into
		/// the device.
		/// </summary>
		private void SetReadyState(string DeviceID)
		{
			MbbDevice device = (MbbDevice)GetMbbDevice(DeviceID);
			if (device != null) {
				device.State = m_mbbFunctionLib.GetReadyState(DeviceID);
				device.InEmergencyMode = m_mbbFunctionLib.InEmergencyMode(DeviceID);
			}
		}

        private void SetHomeProvider(string deviceId)
		{
            MbbDevice dev = (MbbDevice)GetMbbDevice(deviceId);
			if (dev != null) { 
                var provider = m_mbbFunctionLib.GetHomeProvider(deviceId);
                dev.SetHomeProvider(provider);
			}
		}

        private void SetDeviceCapabilities(string deviceId)
		{
            MbbDevice dev = (MbbDevice)GetMbbDevice(deviceId);
			if (dev != null) { 
                var caps = m_mbbFunctionLib.GetDeviceCapabilities(deviceId);
                dev.SetCapabilities(caps);
			}
		}

        private void SetSMSConfiguration(string deviceId)
		{
            MbbDevice dev = (MbbDevice)GetMbbDevice(deviceId);
			if (dev != null) { 
                var config = m_mbbFunctionLib.GetSmsConfiguration(deviceId);
                dev.SetSmsConfiguration(config);
			}
		}

        /// <summary>
        /// Stores the PIN read from the function library. Called from FeedDevice and again after
        /// home-provider, preferred-provider, ready-state, registration and PIN events.
        /// </summary>
        private void GetPin(string deviceId)
		{
            MbbDevice dev = (MbbDevice)GetMbbDevice(deviceId);
		    if (dev == null) 
            {
                return;
            }
            var pin = m_mbbFunctionLib.GetPin(deviceId);
		    dev.SetPin(pin);
		}

		/// <summary>
		/// The result of GetPinState is not used here. In this class the device's PinInfo is set
		/// only when a PIN or PIN manager event is handled.
		/// </summary>
		private void GetPinInfo(string DeviceID)
		{
			MbbDevice device = (MbbDevice)GetMbbDevice(DeviceID);
			if (device != null) {
				m_mbbFunctionLib.GetPinState(DeviceID);
			}
		}

        private void SetRadio(string deviceId)
		{
            MbbDevice dev = (MbbDevice)GetMbbDevice(deviceId);
		    if (dev == null) 
            {
                return;
            }

            var radio = m_mbbFunctionLib.GetRadio(deviceId);
            dev.SetRadio(radio);
		}

        private void SetRegistration(string deviceId)
		{
            MbbDevice dev = (MbbDevice)GetMbbDevice(deviceId);
		    if (dev == null) 
            {
                return;
            }

            var regState = m_mbbFunctionLib.GetRegistration(deviceId);
            dev.SetRegistration(regState);
		}

        private void SetSignal(string deviceId)
		{
            MbbDevice dev = (MbbDevice)GetMbbDevice(deviceId);
		    if (dev == null) 
            {
                return;
            }
            var signal = m_mbbFunctionLib.GetSignal(deviceId);
            dev.SetSignal(signal);
		}

        private void SetSubscriberInformation(string deviceId)
		{
            MbbDevice dev = (MbbDevice)GetMbbDevice(deviceId);
		    if (dev == null) 
            {
                return;
            }

            var subInfo = m_mbbFunctionLib.GetSubscriberInformation(deviceId);
            dev.SetSubscriberInformation(subInfo);
		}

		/// <summary>
		/// Unlike the other helpers, this needs the COM interface as well as the device, and does
		/// nothing if either lookup fails.
		/// </summary>
		private void SetPreferredProviders(string DeviceID)
		{
            IMbnInterface mbnIntf = GetMbnInterface(DeviceID);
            if (mbnIntf != null)
            {
                MbbDevice dev = (MbbDevice)GetMbbDevice(DeviceID);
                if (dev != null)
                {
                    dev.ReadPreferredProviders(mbnIntf);
                }
            }
		}

        /// <summary>
        /// Only Initialized devices get a connection object; a device in any other state keeps
        /// whatever connection it already had.
        /// </summary>
        private void SetConnection(string deviceId)
		{
            MbbDevice device = (MbbDevice)GetMbbDevice(deviceId);
			if (device != null) {
				if (device.State == MbbDeviceState.Initialized) {
                    MbbConnection connection = m_mbbFunctionLib.GetConnection(deviceId);
                    device.SetConnection(connection);
				}
			}
		}

		/// <summary>
		/// Each COM callback in this group only queues its arguments and makes sure the timer is
		/// running. The handling then happens on the timer thread in arrival order, through
		/// EventTimer_Tick.
		/// </summary>
		private void m_mbbEventHandler_MbnInterfaceEvent(object sender, MbnInterfaceEventArgs args)
		{
			lock (m_EventLock) {
				m_EventStack.Enqueue(args);
				// Enable EventTimer
				EventTimerEnable(true);
			}
		}

		private void m_mbbEventHandler_MbnConnectionEvent(object sender, MbnConnectionEventArgs args)
		{
			lock (m_EventLock) {
				m_EventStack.Enqueue(args);
				// Enable EventTimer
				EventTimerEnable(true);
			}
		}

		private void m_mbbEventHandler_MbnConnectionProfileEvent(object sender, MbnConnectionProfileEventArgs args)
		{
			lock (m_EventLock) {
				m_EventStack.Enqueue(args);
				// Enable EventTimer
				EventTimerEnable(true);
			}
		}

		private void m_mbbEventHandler_MbnRegistrationEvent(object sender, MbnRegistrationEventArgs args)
		{
			lock (m_EventLock) {
				m_EventStack.Enqueue(args);
				// Enable EventTimer
				EventTimerEnable(true);
			}
		}

		private void m_mbbEventHandler_MbnSignalEvent(object sender, MbnSignalEventArgs args)
		{
			lock (m_EventLock) {
				m_EventStack.Enqueue(args);
				// Enable EventTimer
				EventTimerEnable(true);
			}
		}

		private void m_mbbEventHandler_MbnPINEvent(object sender, MbnPinEventArgs args)
		{
			lock (m_EventLock) {
				m_EventStack.Enqueue(args);
				// Enable EventTimer
				EventTimerEnable(true);
			}
		}

		private void m_mbbEventHandler_MbnPINManagerEvent(object sender, MbnPinManagerEventArgs args)
		{
			lock (m_EventLock) {
				m_EventStack.Enqueue(args);
				// Enable EventTimer
				EventTimerEnable(true);
			}
		}

		private void m_mbbEventHandler_MbnRadioEvent(object sender, MbnRadioEventArgs args)
		{
			lock (m_EventLock) {
				m_EventStack.Enqueue(args);
				// Enable EventTimer
				EventTimerEnable(true);
			}
		}

		private void m_mbbEventHandler_MbnSmsEvent(object sender, MbnSmsEventArgs args)
		{
			lock (m_EventLock) {
				m_EventStack.Enqueue(args);
				// Enable EventTimer
				EventTimerEnable(true);
			}
		}

		private void m_mbbEventHandler_MbnVendorSpecificEvent(object sender, MbnVendorSpecificEventArgs args)
		{
			lock (m_EventLock) {
				m_EventStack.Enqueue(args);
				// Enable EventTimer
				EventTimerEnable(true);
			}
		}





		private void EventTimer_Tick(object state)
		{
			// Reentrancy guard: a tick that fires while an earlier one is still draining the queue
			// returns at once, so events are handled one at a time and in arrival order. The flag
			// is checked and set under the event lock, so only one tick can pass this check.
			lock (m_EventLock) {
				if (m_EventTickIsActive) {
					return;
				} else {
					m_EventTickIsActive = true;
				}
			}
			try {

			while (m_EventStack.Count > 0) {
				
				EventArgs args;
				lock (m_EventLock) {
					// The dequeue is locked because the COM callbacks may enqueue at the same
					// time.
					args = m_EventStack.Dequeue();
				}
				// Each event has its own try, so an exception from a handler or a subscriber is
				// logged and the rest of the queue is still processed.
				try {
				// Dispatch goes by the runtime type of the arguments; a type not listed here is
				// dequeued and dropped.
				if(args is MbnInterfaceEventArgs) {
					HandleInterfaceEvent((MbnInterfaceEventArgs)args);
				} else if(args is MbnConnectionEventArgs) {
					HandleConnectionEvent((MbnConnectionEventArgs)args);
				} else if(args is MbnConnectionProfileEventArgs) {
					HandleConnectionProfileEvents((MbnConnectionProfileEventArgs)args);
				} else if(args is MbnRegistrationEventArgs) {
					HandleRegistrationEvents((MbnRegistrationEventArgs)args);
				} else if(args is MbnSignalEventArgs) {
					HandleSignalEvents((MbnSignalEventArgs)args);
				} else if(args is MbnPinEventArgs) {
					HandlePINEvents((MbnPinEventArgs)args);
				} else if(args is MbnPinManagerEventArgs) {
					HandlePINManagerEvents((MbnPinManagerEventArgs)args);
				} else if(args is MbnRadioEventArgs) {
					HandleRadioEvent((MbnRadioEventArgs)args);
				} else if(args is MbnSmsEventArgs) {
					HandleSmsEvent((MbnSmsEventArgs)args);
				} else if(args is MbnVendorSpecificEventArgs) {
					HandleVendorSpecificEvent((MbnVendorSpecificEventArgs)args);
				}
				} catch (Exception exc) {
					MbbLogger.LogException(exc);
				}
			}

			// An event queued after the loop's last check is not lost. Either this check sees it
			// and leaves the timer on, or its own enqueue switches the timer on again after it was
			// turned off.
			lock (m_EventLock) {
				if(m_EventStack.Count == 0) {
					EventTimerEnable(false); 
				}
			}

			} finally {
				// Cleared in finally, so an exception escaping the loop cannot block every later
				// tick.
				lock (m_EventLock) {
					m_EventTickIsActive = false;
				}
			}
		}

		private void HandleInterfaceEvent(MbnInterfaceEventArgs args)
		{
            MbbDevice mbbDevice;
			
			switch (args.Event) {
				case MbnInterfaceEventType.OnInterfaceArrival:
                    // A new MbbDevice is built first only to get its id. When that id is already
                    // listed, the listed instance is used and the new one dropped, so a repeated
                    // arrival adds no duplicate.
                    mbbDevice = new MbbDevice(args.Interface.InterfaceID, this);
					if (!ListContainsDevice(mbbDevice.DeviceId)) {
						m_listDevices.Add(mbbDevice);
					} else {
						mbbDevice = (MbbDevice)GetMbbDevice(mbbDevice.DeviceId);
					}
					// Refreshes whichever instance is listed, before subscribers see it.
					FeedDevice(args.Interface.InterfaceID);
					if (OnDeviceArrival != null) {
                        OnDeviceArrival(this, mbbDevice); 
					}
					break;
				case MbnInterfaceEventType.OnInterfaceRemoval:
					// The device is detached from the SMS manager before removal. If it was
					// current, clearing CurrentDevice through the property calls the SMS manager's
					// OnDeviceRemoval for the same id again.
					mbbDevice = (MbbDevice)GetMbbDevice(args.Interface.InterfaceID);
					if (mbbDevice != null) { 
						m_mbbSmsManager.OnDeviceRemoval(mbbDevice.DeviceId);
						m_listDevices.Remove(mbbDevice);
						if (mbbDevice == m_CurrentDevice) {
							CurrentDevice = null; 
						}
						if(OnDeviceRemoval != null) {
							OnDeviceRemoval(this, mbbDevice); 
						}
					}
					// Runs even when the device was unknown, so ReadDevices reports a later
					// failure again even if it has the same code.
					m_LastReportedError = MbnError.E_MBN_OK;
					break;
				case MbnInterfaceEventType.OnEmergencyModeChange:
					SetReadyState(args.Interface.InterfaceID);
					mbbDevice = (MbbDevice)GetMbbDevice(args.Interface.InterfaceID);
					if (mbbDevice != null && OnDeviceEmergencyModeChange != null) {
                        OnDeviceEmergencyModeChange(this, mbbDevice); 
					}
					break;
				case MbnInterfaceEventType.OnHomeProviderAvailable:
					SetHomeProvider(args.Interface.InterfaceID);
					GetPin(args.Interface.InterfaceID);
					mbbDevice = (MbbDevice)GetMbbDevice(args.Interface.InterfaceID);
					if (mbbDevice != null && OnDeviceHomeProviderAvailable != null) {
                        OnDeviceHomeProviderAvailable(this, mbbDevice); 
					}
					break;
				case MbnInterfaceEventType.OnInterfaceCapabilityAvailable:
					SetDeviceCapabilities(args.Interface.InterfaceID);
					mbbDevice = (MbbDevice)GetMbbDevice(args.Interface.InterfaceID);
					if (mbbDevice != null && OnDeviceCapsAvailable != null) {
                        OnDeviceCapsAvailable(this, mbbDevice); 
					}
					break;
				case MbnInterfaceEventType.OnPreferredProvidersChange:
					SetPreferredProviders(args.Interface.InterfaceID);
					GetPin(args.Interface.InterfaceID);
					mbbDevice = (MbbDevice)GetMbbDevice(args.Interface.InterfaceID);
					if (mbbDevice != null && OnPreferredProvidersChange != null) {
                        OnPreferredProvidersChange(this, mbbDevice);
					}
					break;
				// Ready state is refreshed first because the SMS read below needs State to be
				// Initialized. A device chosen as current before it was Initialized gets its
				// messages read here.
				case MbnInterfaceEventType.OnReadyStateChange:
					SetReadyState(args.Interface.InterfaceID);
					SetSubscriberInformation(args.Interface.InterfaceID);
					SetPreferredProviders(args.Interface.InterfaceID);
					SetSMSConfiguration(args.Interface.InterfaceID);
					GetPin(args.Interface.InterfaceID);
					mbbDevice = (MbbDevice)GetMbbDevice(args.Interface.InterfaceID);
					if (mbbDevice != null) {
						if (OnDeviceReadyStateChanged != null) {
							OnDeviceReadyStateChanged(this, mbbDevice);
						}
						if (m_CurrentDevice != null) {
                            if (ReferenceEquals(m_CurrentDevice, mbbDevice) && m_CurrentDevice.State == MbbDeviceState.Initialized)
                            {
                                m_CurrentDevice.ReadSmsMsgs();
                            }
						}
					}
					break;
				case MbnInterfaceEventType.OnScanNetworkComplete:
					mbbDevice = (MbbDevice)GetMbbDevice(args.Interface.InterfaceID);
					if (mbbDevice != null && OnScanNetworkComplete != null) {
						OnScanNetworkComplete(this, mbbDevice, args.EventExArgs);
					}
					break;
				case MbnInterfaceEventType.OnSetPreferredProvidersComplete:
					SetPreferredProviders(args.Interface.InterfaceID);
					mbbDevice = (MbbDevice)GetMbbDevice(args.Interface.InterfaceID);
					if (mbbDevice != null && OnSetPreferredProvidersComplete != null) {
                        OnSetPreferredProvidersComplete(this, mbbDevice);
					}
					break;
				case MbnInterfaceEventType.OnSubscriberInformationChange:
					SetSubscriberInformation(args.Interface.InterfaceID);
					mbbDevice = (MbbDevice)GetMbbDevice(args.Interface.InterfaceID);
					if (mbbDevice != null && OnSubscriberInformationChange != null) {
                        OnSubscriberInformationChange(this, mbbDevice, args.EventExArgs);
					}
					break;
		    }
		}

        /// <summary>
        /// Refreshes the device's connection before the event is raised, so subscribers see the new
        /// connection. Returns false only when no device matches and the event is not a removal. A
        /// removal with no device returns true with mbbdev null, and the removal case handles that.
        /// </summary>
        private bool SetUp4ConnectionEvent(MbnConnectionEventArgs args, out MbbDevice mbbdev)
        {
            mbbdev = (MbbDevice)GetMbbDevice(args.Connection.InterfaceID);
            if (mbbdev != null)
            {
                //mark rescan network as pending, safe some time in the GUI
                ((MbbNetwork)mbbdev.GetNetwork()).IsObsolete = true;

                MbbConnection mbbConn = m_mbbFunctionLib.GetConnection(mbbdev.DeviceId);
                mbbdev.SetConnection(mbbConn);
            }
            else if (args.Event != MbnConnectionEventType.OnConnectionRemoval)
            {
                MbbLogger.LogMessage(TraceLevel.Error, "HandleConnectionEvent() mbbdev = null");
                return false;
            }
            return true;
        }

		private void HandleConnectionEvent(MbnConnectionEventArgs args)
		{
            MbbDevice mbbDeviceFromConnectionEventArgs = null;
            if (!SetUp4ConnectionEvent(args, out mbbDeviceFromConnectionEventArgs))
            {
                return;
            }
			
			switch (args.Event) {
				case MbnConnectionEventType.OnConnectionComplete:
                    // Clears the device's network data after a connect attempt completes, before
                    // subscribers run.
                    mbbDeviceFromConnectionEventArgs.GetNetwork().Reset();
                    var status = args.EventExArgs.Status;
					if (OnConnectionComplete != null) {
                        OnConnectionComplete(this, mbbDeviceFromConnectionEventArgs.Connection, args.EventExArgs);
					}
					break;
				case MbnConnectionEventType.OnConnectionStateChanged:
					if (OnConnectionStateChanged != null) {
                        OnConnectionStateChanged(this, mbbDeviceFromConnectionEventArgs.Connection);
					}
					break;
				case MbnConnectionEventType.OnDisconnectComplete:
					if (OnDisconnectComplete != null) {
                        OnDisconnectComplete(this, mbbDeviceFromConnectionEventArgs.Connection, args.EventExArgs);
					}
					break;
				case MbnConnectionEventType.OnVoiceCallStateChange:
					if (OnVoiceCallStateChange != null) {
                        OnVoiceCallStateChange(this, mbbDeviceFromConnectionEventArgs.Connection);
					}
					break;
				case MbnConnectionEventType.OnConnectionArrival:
					if (mbbDeviceFromConnectionEventArgs != null && OnConnectionArrival != null) {
                        OnConnectionArrival(this, mbbDeviceFromConnectionEventArgs.Connection);
					}
					break;
				case MbnConnectionEventType.OnConnectionRemoval:
					MbbConnection mbbConnection = null;
					// The device's Connection here is the object SetUp4ConnectionEvent just
					// stored. That object is marked invalid, the device's connection is refreshed
					// once more, and the invalidated object is reported with its ConnectionId set
					// to the device id.
					if (mbbDeviceFromConnectionEventArgs != null && mbbDeviceFromConnectionEventArgs.Connection != null) {
                        mbbConnection = (MbbConnection)mbbDeviceFromConnectionEventArgs.Connection;
                        string connectionId = mbbDeviceFromConnectionEventArgs.DeviceId;
						mbbConnection.IsValid = false;
						SetConnection(args.Connection.InterfaceID);
						mbbConnection.ConnectionId = connectionId;
						if (OnConnectionRemoval != null) {
							OnConnectionRemoval(this, mbbConnection);
						}
					} else {
						// With no known device, a standalone connection wraps the COM connection
						// from the event, so subscribers still learn of the removal.
						mbbConnection = new MbbConnection(this);
						mbbConnection.SetMbnConnection(args.Connection);
						mbbConnection.IsValid = false;
						if (OnConnectionRemoval != null) {
							OnConnectionRemoval(this, mbbConnection);
						}
					}
					break;
		    }
		}

		private void HandleConnectionProfileEvents(MbnConnectionProfileEventArgs args)
		{
			
			MbnConnectionProfileEventType evtType = args.Event;
			switch (evtType) {
				// Both cases build an MbbProfile from the profile's XML. Malformed XML throws from
				// LoadXml and is logged by the per-event catch in EventTimer_Tick.
				case MbnConnectionProfileEventType.OnConnectionProfileArrival:
					XmlDocument xmlDoc = new XmlDocument();
					xmlDoc.LoadXml(args.Profile.GetProfileXmlData());
					XmlElement xmlProfileNode = xmlDoc.DocumentElement;
					MbbProfile evtProfile = new MbbProfile(xmlProfileNode, m_mbbProfileHelper, args.Profile);
					if (OnConnectionProfileArrival != null) {
                        OnConnectionProfileArrival(this, evtProfile);
					}
					break;
				case MbnConnectionProfileEventType.OnConnectionProfileRemoval:
					XmlDocument xmlDoc2 = new XmlDocument();
					xmlDoc2.LoadXml(args.Profile.GetProfileXmlData());
					XmlElement xmlProfileNode2 = xmlDoc2.DocumentElement;
					MbbProfile evtProfile2 = new MbbProfile(xmlProfileNode2, m_mbbProfileHelper, args.Profile);
					// On removal the wrapper's Delete runs and every listed device reads its
					// profiles again before subscribers are told.
					evtProfile2.Delete();
					foreach (MbbDevice dev in m_listDevices) {
						dev.GetProfiles();
					}
					if (OnConnectionProfileRemoval != null) {
                        OnConnectionProfileRemoval(this, evtProfile2);
					}
					break;
		    }
		}

		private void HandleRegistrationEvents(MbnRegistrationEventArgs args)
		{
            MbbDevice dev = (MbbDevice)GetMbbDevice(args.Interface.InterfaceID);
			if (dev != null) {
				// The PIN is refreshed for every registration event of a known device, before the
				// case-specific registration refresh.
				GetPin(args.Interface.InterfaceID);
				switch (args.Event) {
					case MbnRegistrationEventType.OnPacketServiceStateChange:
						SetRegistration(args.Interface.InterfaceID);
						if (OnPacketServiceStateChange != null) {
                            OnPacketServiceStateChange(this, dev);
						}
						break;
					case MbnRegistrationEventType.OnRegisterModeAvailable:
						SetRegistration(args.Interface.InterfaceID);
						if (OnRegisterModeAvailable != null) {
                            OnRegisterModeAvailable(this, dev);
						}
						break;
					case MbnRegistrationEventType.OnRegisterStateChange:
						SetRegistration(args.Interface.InterfaceID);
						if (OnRegisterStateChange != null) {
                            OnRegisterStateChange(this, dev);
						}
						break;
					case MbnRegistrationEventType.OnSetRegisterModeComplete:
						SetRegistration(args.Interface.InterfaceID);
						if (OnSetRegisterModeComplete != null) {
                            OnSetRegisterModeComplete(this, dev, args.EventExArgs);
						}
						break;
				}
			}
		}

		private void HandleSignalEvents(MbnSignalEventArgs args)
		{
            MbbDevice dev = (MbbDevice)GetMbbDevice(args.Interface.InterfaceID);
			if (dev != null) {
				switch (args.Event) {
					// Only this state is defined as valid Event for MBN_SIGNAL_EVENTS
					case MbnSignalEventType.OnSignalStateChanged:
                        SetSignal(dev.DeviceId);
						if (OnSignalStateChanged != null) {
                            OnSignalStateChanged(this, dev);
						}
						break;
				}
			}
		}

		private void HandlePINEvents(MbnPinEventArgs args)
		{
			// Built from the event for subscribers. GetMbbDeviceWithCurrentPinInfo builds a second
			// copy from the same data and stores it on the device.
			MbbPinInfo mbbPINInfo = new MbbPinInfo();
			mbbPINInfo.SetPINInfo(args.PinInfo);
			

			// Looking up the device also stores the event's PIN info on it, so the device is up to
			// date before any subscriber runs. If no device matches, the event is dropped.
			MbbDevice dev = GetMbbDeviceWithCurrentPinInfo(args.Pin.GetPinManager(), args.PinInfo);
			if (dev == null) {
				return;
			}
			switch (args.Event) {
				case MbnPinEventType.OnChangeComplete:
					if (OnPINChangeComplete != null) {
                        OnPINChangeComplete(dev, mbbPINInfo, args.EventExArgs);
					}
					break;
				case MbnPinEventType.OnDisableComplete:
					if (OnPINDisableComplete != null) {
						// The PIN is refreshed here only when a subscriber exists; the block after
						// the switch refreshes it in every case anyway.
						IMbnInterface devInf = (IMbnInterface)args.Pin.GetPinManager();
						if (devInf != null) {
							GetPin(devInf.InterfaceID);
						}
                        OnPINDisableComplete(dev, mbbPINInfo, args.EventExArgs);
					}
					break;
				case MbnPinEventType.OnEnableComplete:
					if (OnPINEnableComplete != null) {
						IMbnInterface enableInf = (IMbnInterface)args.Pin.GetPinManager();
						if (enableInf != null) {
							GetPin(enableInf.InterfaceID);
						}
                        OnPINEnableComplete(dev, mbbPINInfo, args.EventExArgs);
					}
					break;
				case MbnPinEventType.OnEnterComplete:

					if (OnPINEnterComplete != null) {
                        OnPINEnterComplete(dev, mbbPINInfo, args.EventExArgs);
					}
					break;
				case MbnPinEventType.OnUnblockComplete:
					if (OnPINUnblockComplete != null) {
                        OnPINUnblockComplete(dev, mbbPINInfo, args.EventExArgs);
					}
					break;
			}
			// After dispatch, for each event whose device was found, PIN state is requested again
			// and the PIN is read again. Failures here are only logged.
			try {
				MbbLogger.LogMessage(System.Diagnostics.TraceLevel.Verbose, "GetPinManager");
                var intf = (IMbnInterface)args.Pin.GetPinManager();
                if (intf != null)
                {
                    m_mbbFunctionLib.GetPinState(intf.InterfaceID);
                    GetPin(intf.InterfaceID);
                }
			} catch (Exception exc) {
			    MbbLogger.LogException(exc);
			    exc.GetBaseException();
			}
		}

		/// <summary>
		/// Resolves a PIN manager to its device by trying it as an IMbnInterface and looking up
		/// that interface id. Each failing step logs and returns null, and callers then drop the
		/// event. On success, the PIN info from the event is stored on the device.
		/// </summary>
		private MbbDevice GetMbbDeviceWithCurrentPinInfo(IMbnPinManager pinManager, MBN_PIN_INFO mbnPinInfo)
		{
		    if (pinManager == null)
		    {
		        MbbLogger.LogMessage(TraceLevel.Verbose, "GetMbbDeviceWithCurrentPinInfo: pinManager == null");
                return null;
		    }
			
            
            var mbnIntf = pinManager as IMbnInterface;
		    if (mbnIntf == null)
		    {
		        MbbLogger.LogMessage(TraceLevel.Verbose, "GetMbbDeviceWithCurrentPinInfo: mbnIntf == null");
				return null;
			}
            var mbbDevice = (MbbDevice)GetMbbDevice(mbnIntf.InterfaceID);
            if (mbbDevice == null)
            {
                MbbLogger.LogMessage(TraceLevel.Verbose, "GetMbbDeviceWithCurrentPinInfo: mbbDevice == null");
                return null;
            }

            var mbbPINInfo = new MbbPinInfo();
            mbbPINInfo.SetPINInfo(mbnPinInfo);

            mbbDevice.SetPinInfo(mbbPINInfo);

            MbbLogger.LogMessage(TraceLevel.Verbose, "GetMbbDeviceWithCurrentPinInfo: mbbPINInfo = " + mbbPINInfo.ToString());


            return mbbDevice;


		}

        private void HandlePINManagerEvents(MbnPinManagerEventArgs args)
		{
			// OnPinListAvailable is accepted but raises nothing.
			switch (args.Event) {
				case MbnPinManagerEventType.OnGetPinStateComplete:
					MbbDevice dev = GetMbbDeviceWithCurrentPinInfo(args.PinManager, args.PinInfo);
                    if (dev == null)
                    {
                        return;
                    }

				    if (OnGetPinStateComplete != null) {
                        // The PinInfo passed on is the one GetMbbDeviceWithCurrentPinInfo has just
                        // stored, so it matches the event's data.
                        OnGetPinStateComplete(this, dev, (MbbPinInfo)dev.PinInfo, args.EventExArgs);
					}
					break;
				case MbnPinManagerEventType.OnPinListAvailable:
					break;
			}
		}

        /// <summary>
        /// Both radio events refresh the stored radio state before their public event is raised.
        /// </summary>
        private void HandleRadioEvent(MbnRadioEventArgs args)
		{
            MbbDevice dev = (MbbDevice)GetMbbDevice(args.Interface.InterfaceID);
			if (dev != null) {
				switch (args.Event) {
					case MbnRadioEventType.OnRadioStateChange:
						SetRadio(args.Interface.InterfaceID);
						if (OnRadioStateChange != null) {
                            OnRadioStateChange(this, dev);
						}
						break;
					case MbnRadioEventType.OnSetSoftwareRadioStateComplete:
						SetRadio(args.Interface.InterfaceID);
						if (OnSetSoftwareRadioStateComplete != null) {
                            OnSetSoftwareRadioStateComplete(this, dev, args.EventExArgs);
						}
						break;
				}
			}
		}

        private void HandleSmsEvent(MbnSmsEventArgs args)
		{
			// The SMS object is cast to IMbnInterface to find the device. For each event the SMS
			// manager updates its own state first, and the public event follows. Events for a
			// device other than the current one are logged as unhandled but still processed.
			IMbnInterface mbnIntf = (IMbnInterface)args.Sms;
            MbbDevice dev = (MbbDevice)GetMbbDevice(mbnIntf.InterfaceID);
			if (dev != null) {
				if (dev != m_CurrentDevice) {
					MbbLogger.LogMessage(TraceLevel.Verbose, "Unhandled SMS-Event: " + args.Event.ToString());
				}
				MbbLogger.LogMessage(TraceLevel.Verbose, "SMS-Event: " + args.Event.ToString());
				switch (args.Event) {
					case MbnSmsEventType.OnSetSmsConfigurationComplete:
                        m_mbbSmsManager.OnSetSmsConfigurationComplete(args, dev);
						if (OnSetSmsConfigurationComplete != null) {
                            OnSetSmsConfigurationComplete(this, dev);
						}
						break;
					case MbnSmsEventType.OnSmsConfigurationChange:
                        m_mbbSmsManager.OnSmsConfigurationChange(args, dev);
						// The device's stored SMS configuration is read again after the SMS
						// manager has handled the change.
						SetSMSConfiguration(dev.DeviceId);
						if (OnSmsConfigurationChange != null) {
                            OnSmsConfigurationChange(this, dev);
						}
						break;
					case MbnSmsEventType.OnSmsDeleteComplete:
                        m_mbbSmsManager.OnSmsDeleteComplete(args, dev);
						if (OnSmsDeleteComplete != null) {
                            OnSmsDeleteComplete(this, dev, args.EventExArgs, args.SmsEventExArgs);
						}
						break;
					case MbnSmsEventType.OnSmsNewClass0Message:
                        m_mbbSmsManager.OnSmsNewClass0Message(args, dev);
						if (OnSmsNewClass0Message != null) {
                            OnSmsNewClass0Message(this, dev);
						}
						break;
					case MbnSmsEventType.OnSmsReadComplete:
                        m_mbbSmsManager.OnSmsReadComplete(args, dev);
						if (OnSmsReadComplete != null) {
                            OnSmsReadComplete(this, dev, args.EventExArgs, args.SmsEventExArgs);
						}
						break;
					case MbnSmsEventType.OnSmsSendComplete:
                        m_mbbSmsManager.OnSmsSendComplete(args, dev);
						if (OnSmsSendComplete != null) {
                            OnSmsSendComplete(this, dev, args.EventExArgs, args.SmsEventExArgs);
						}
						break;
					case MbnSmsEventType.OnSmsStatusChange:
                        m_mbbSmsManager.OnSmsStatusChange(args, dev);
						if (OnSmsStatusChange != null) { 
                            OnSmsStatusChange(this, dev);
						}
						break;
				}
			}
		}

        private void HandleVendorSpecificEvent(MbnVendorSpecificEventArgs args)
		{
            // Vendor events arrive with the vendor operation object, which is treated as the
            // interface to find the device.
            var mbnIntf = (IMbnInterface)args.VendorOperation;
		    if (mbnIntf == null)
		    {
		        return;
		    }
            MbbDevice dev = (MbbDevice)GetMbbDevice(mbnIntf.InterfaceID);
			if (dev != null) {
				switch (args.Event) {
					case MbnVendorSpecificEventType.OnEventNotification:
						if (OnEventNotification != null) {
                            OnEventNotification(this, dev, args.VendorSpecificData, args.EventExArgs);
						}
						break;
					case MbnVendorSpecificEventType.OnSetVendorSpecificComplete:
						if (OnSetVendorSpecificComplete != null) {
                            OnSetVendorSpecificComplete(this, dev, args.VendorSpecificData, args.EventExArgs);
						}
						break;
				}
			}
		}

		/// <summary>
		/// Internal entry point. The event is raised straight on the calling thread rather than
		/// through the event queue, and is skipped for a null connection.
		/// </summary>
		internal void HandleOnConnectingFailure(IMbbConnection connection)
		{
			if (connection != null && OnConnectingFailure != null) {
				OnConnectingFailure(this, connection);
			}
		}

		internal void HandleOnDisconnectingFailure(IMbbConnection connection)
		{
			if (connection != null && OnDisconnectingFailure != null) {
				OnDisconnectingFailure(this, connection);
			}
		}
		#endregion

        #region public methods


        /// <summary>
        /// Goes through the CurrentDevice setter, so its SMS detach and read rules apply.
        /// </summary>
        public void SetCurrentDevice(IMbbDevice Device)
        {
            CurrentDevice = Device;
        }

        /// <summary>
        /// An unknown id gives null, which clears the current device.
        /// </summary>
        public void SetCurrentDevice(string DeviceID)
        {
            IMbbDevice device = GetMbbDevice(DeviceID);
            SetCurrentDevice(device);
        }

        #endregion

        /// <summary>
        /// Shared with other library classes; null if init did not run.
        /// </summary>
        internal MbbFunctionLib FunctionLib
        {
            get { return m_mbbFunctionLib; }
        }
        internal MbbProfileHelper ProfileHelper
        {
            get { return m_mbbProfileHelper; }
        }

        /// <summary>
        /// Null when the OS check failed and init was skipped.
        /// </summary>
        public MbbSmsManager SmsManager
        {
            get { return m_mbbSmsManager; }
        }

        // let us introduce a local delegate here for the Opaque Callback-Member that is neede for the ctor of the timer
        System.Threading.TimerCallback tmrCallback;
    }
}
