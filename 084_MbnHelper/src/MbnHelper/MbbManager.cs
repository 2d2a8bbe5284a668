/*
 * Keeps one shared view of the mobile broadband devices exposed by the Windows Mobile Broadband
 * COM API and turns its notifications into .NET events. When the OS version check passes,
 * construction creates the interface, connection and profile managers and the helper objects. It
 * then reads every present interface into a list of MbbDevice objects and starts a background
 * thread. COM callbacks arrive through MbbEventHandler and are put on a locked queue; the thread
 * takes them off in order and dispatches them by argument type. Each handler refreshes the cached
 * device through synchronous MbbFunctionLib queries, then raises the matching public event. A
 * current device id decides which device's SMS traffic is processed, and m_listDevicesLock guards
 * changes to the device list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Threading;


using MbnApi;


using TraceLevel = System.Diagnostics.TraceLevel;

namespace MbnHelper
{
    /// <summary>
    /// Only one instance exists, reached through GetObject; the constructor is private. Handlers
    /// for COM notifications run on the "MbbEvent" thread, while public query and PIN methods run
    /// on the caller's thread, so both can touch the same MbbDevice objects.
    /// </summary>
    internal class MbbManager
    {
        /// <summary>
        /// Runs CheckOS again on every read, which also overwrites m_OSOK. Callers can check it
        /// before using other members, because a failed check leaves every manager and helper null.
        /// </summary>
        public bool IsExecutable 
        {
            get { return CheckOS(); }
        }

        public delegate void AvailableRATChanged(MbbRegistration rat);

        public delegate void CapabilitiesArrived(string DeviceId);

        public delegate void ConnectionEventHandler(object sender, MbbConnection connection);
        /// <summary>
        /// The Ex variants also pass the MbbEventExArgs of the COM notification; the handlers here
        /// read its Status and RequestId.
        /// </summary>
        public delegate void ConnectionEventHandlerEx(object sender, MbbConnection connection, MbbEventExArgs eventExArgs);

        public delegate void ConnectionProfileEventHandler(object sender, MbbProfile profile); 

        public delegate void DeviceEventHandler(object sender, MbbDevice device);
        public delegate void DeviceEventHandlerEx(object sender, MbbDevice device, MbbEventExArgs eventExArgs);

        public delegate void PinEventHandlerEx(object sender, MbbPinInfo pinInfo, MbbEventExArgs eventExArgs);
        /// <summary>
        /// Raised from HandlePinManagerEvents, after GetMbbDeviceWithCurrentPinInfo has applied the
        /// reported PIN info to the device.
        /// </summary>
        public delegate void PinManagerEventHandlerEx(object sender, MbbDevice device, MbbPinInfo pinInfo, MbbEventExArgs eventExArgs);

        public delegate void SmsEventHandler(object sender, MbbDevice device);
        /// <summary>
        /// The extra MbbSmsEventExArgs comes straight from the SMS notification and is passed on
        /// unchanged to delete, read and send completion subscribers.
        /// </summary>
        public delegate void SmsEventHandlerEx(object sender, MbbDevice device, MbbEventExArgs eventExArgs, MbbSmsEventExArgs smsEventExArgs);

        /// <summary>
        /// iccIdChanged is true when SetSubscriberInformation found a SIM ICCID different from the
        /// one cached before the refresh.
        /// </summary>
        public delegate void SubscriberInfoChangeHandlerEx(object sender, MbbDevice device, bool iccIdChanged, MbbEventExArgs eventExArgs);

        /// <summary>
        /// Raised only through SendOnUpdateReadSmsHandler, which other classes call with a device
        /// id and request id.
        /// </summary>
        public delegate void UpdateReadSmsHandler(object sender, string deviceId, uint requestId);

        /// <summary>
        /// vendorSpecificData is the raw array taken from the vendor-specific notification; it is
        /// passed through without being read here.
        /// </summary>
        public delegate void VendorSpecificEventHandler(object sender, MbbDevice device, Array vendorSpecificData, MbbEventExArgs eventExArgs);


        /// <summary>
        /// Builds a new ReadOnlyCollection on each read. That wrapper is a live view of
        /// m_listDevices, not a copy, so later arrivals and removals show through it. Enumerating
        /// it does not take m_listDevicesLock.
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyCollection<MbbDevice> Devices
        {
            get { return new System.Collections.ObjectModel.ReadOnlyCollection<MbbDevice>(m_listDevices); }
        }

        /// <summary>
        /// Only the device id is stored, so the getter resolves it each time through GetMbbDevice.
        /// It returns null once that device has left the list, even while the id is still set.
        /// </summary>
        public MbbDevice CurrentDevice
        {
            get 
            {
                return GetMbbDevice(m_CurrentDevice);
            }
            set 
            {
                // A null value clears the stored id and returns at once, before the SMS manager or
                // any SMS reading is involved.
                if (value == null)
                {
                    MbnHelperLogger.Log(TraceLevel.Verbose, "CurrentDevice(set): value = null");
                    m_CurrentDevice = null;
                    return;
                }

                MbnHelperLogger.Log(TraceLevel.Verbose, "CurrentDevice(set): {0} / {1}", value.DeviceId,
                    value.Capabilities != null && value.Capabilities.Model != null ? value.Capabilities.Model : "NULL");
                // Assigning the device that is already current does nothing beyond logging. On a
                // real switch the SMS manager first drops the old device's state, then the new id
                // is stored. If that device is in the list and Initialized, its SMS messages are
                // read. For example, switching from a listed device to one in DeviceLocked state
                // stores the new id but reads no SMS; HandleOnReadyStateChange reads them once it
                // reaches Initialized.
                if(value.DeviceId != m_CurrentDevice)
                {
                    if (m_CurrentDevice != null)
                    {
                        m_mbbSmsManager.OnDeviceRemoval(m_CurrentDevice);
                    }

                    m_CurrentDevice = value.DeviceId;

                    // value.DeviceId can itself be null, so the new id is checked again before it
                    // is looked up.
                    if (m_CurrentDevice != null)
                    {
                        MbbDevice device = GetMbbDevice(m_CurrentDevice);

                        if (device != null)
                        {
                            if (device.State == MbnApiReadyState.Initialized)
                            {
                                device.ReadSmsMsgs();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Goes through the CurrentDevice setter, so the SMS manager notification and SMS read
        /// above apply, and then logs the selection.
        /// </summary>
        public void SetCurrentDevice(MbbDevice device)
        {
               CurrentDevice = device;
               MbnHelperLogger.Log(TraceLevel.Info, "Set MbbManager.CurrentDevice as " + (device == null ? "NULL" : device.DeviceId));
       }        
        /// <summary>
        /// An id that is not in the list resolves to null, which clears the current selection
        /// instead of keeping the old one.
        /// </summary>
        public void SetCurrentDevice(string deviceId)
        {
                MbbDevice device = GetMbbDevice(deviceId);
                SetCurrentDevice(device);
        }

        /// <summary>
        /// The stored id is only read in DoInterfaceArrivalActions: when a device with this id
        /// arrives again, it becomes current again.
        /// </summary>
        public void SetLastSelectedDevice(string id)
        {
            MbnHelperLogger.Log(TraceLevel.Info, "LastSelectedDevice set as " + id);
            lastSelectedDevice = id;
        }
       
        internal MbbFunctionLib FunctionLib
        {
            get { return m_mbbFunctionLib; }
        }

        public MbbSmsManager SmsManager 
        {
            get { return m_mbbSmsManager; }
        }

        /// <summary>
        /// The flag is kept locally and also pushed to the event handler when it exists. If init
        /// never ran, only the local field changes.
        /// </summary>
        public bool IgnoreSms 
        {
            get { return ignoreSms; } 
            set
            {
                ignoreSms = value;
                if (m_mbbEventHandler != null)
                {
                    m_mbbEventHandler.IgnoreSms = value;
                }
            }
        }

        internal MbbProfileHelper ProfileHelper
        {
            get { return m_mbbProfileHelper; }
        }

        /// <summary>
        /// Raised after DoInterfaceArrivalActions has added and queried the device. A repeated
        /// arrival of an already listed device raises it again, with the existing object.
        /// </summary>
        public event DeviceEventHandler OnDeviceArrival;

        public event DeviceEventHandler OnDeviceRemoval;

        /// <summary>
        /// Raised for every ready-state change of a listed device, after the state-specific refresh
        /// and after any ICCID or SIM-transition events.
        /// </summary>
        public event DeviceEventHandler OnDeviceReadyStateChanged;

        /// <summary>
        /// Raised only when a home-provider notification gets past both of its blocking checks in
        /// HandleInterfaceEvent.
        /// </summary>
        public event DeviceEventHandler OnDeviceHomeProviderAvailable;

        /// <summary>
        /// Raised from SetRegistration only when the cached provider id goes from null or empty to
        /// a non-empty value.
        /// </summary>
        public event DeviceEventHandler OnDeviceCurrentProviderIdAvailable;

        public event DeviceEventHandler OnDeviceCapsAvailable;

        public event DeviceEventHandler OnDeviceEmergencyModeChange;

        public event DeviceEventHandler OnPreferredProvidersChange;

        public event DeviceEventHandlerEx OnScanNetworkComplete;

        public event DeviceEventHandler OnSetPreferredProvidersComplete;

        /// <summary>
        /// Raised from the subscriber-information notification and from HandleOnReadyStateChange
        /// when the SIM ICCID changed.
        /// </summary>
        public event SubscriberInfoChangeHandlerEx OnSubscriberInformationChange;

        /// <summary>
        /// Raised after the connection was refreshed and, for an activated connection, after the
        /// device was forced into the Initialized state.
        /// </summary>
        public event ConnectionEventHandlerEx OnConnectionComplete;

        public event ConnectionEventHandler OnConnectionStateChanged;

        public event ConnectionEventHandlerEx OnDisconnectComplete;

        public event ConnectionEventHandler OnVoiceCallStateChange;

        public event ConnectionEventHandler OnConnectionArrival;

        public event ConnectionEventHandler OnConnectionRemoval;

        public event ConnectionProfileEventHandler OnConnectionProfileArrival;

        public event ConnectionProfileEventHandler OnConnectionProfileRemoval;

        public event DeviceEventHandler OnPacketServiceStateChange;

        public event DeviceEventHandler OnRegisterModeAvailable;

        public event DeviceEventHandler OnRegisterStateChange;

        public event DeviceEventHandlerEx OnSetRegisterModeComplete;

        public event DeviceEventHandler OnSignalStateChanged;

        /// <summary>
        /// The PIN completion events pass the MbbDevice itself as sender, not this manager,
        /// together with the device's PinInfo after it was updated.
        /// </summary>
        public event PinEventHandlerEx OnPinChangeComplete;

        public event PinEventHandlerEx OnPinDisableComplete;
        
        public event PinEventHandlerEx OnPinEnableComplete;

        public event PinEventHandlerEx OnPinEnterComplete;

        public event PinEventHandlerEx OnPinUnblockComplete;

        public event PinManagerEventHandlerEx OnGetPinStateComplete;

        public event DeviceEventHandler OnRadioStateChange;

        public event DeviceEventHandlerEx OnSetSoftwareRadioStateComplete;

        public event SmsEventHandler OnSetSmsConfigurationComplete;

        public event SmsEventHandler OnSmsConfigurationChange;

        public event SmsEventHandlerEx OnSmsDeleteComplete;

        public event SmsEventHandler OnSmsNewClass0Message;

        public event SmsEventHandlerEx OnSmsReadComplete;

        public event SmsEventHandlerEx OnSmsSendComplete;

        /// <summary>
        /// For a message received or sent. 
        /// </summary>
        public event SmsEventHandler OnSmsStatusChange;

        /// <summary>
        /// Raised by SendOnUpdateReadSmsHandler, which other classes call; it is not fed from the
        /// COM event queue.
        /// </summary>
        public event UpdateReadSmsHandler OnUpdateReadSmsHandler;

        public event VendorSpecificEventHandler OnEventNotification;

        public event VendorSpecificEventHandler OnSetVendorSpecificComplete;

        /// <summary>
        /// Raised by HandleOnConnectingFailure on the caller's thread, and only for a non-null
        /// connection.
        /// </summary>
        public event ConnectionEventHandler OnConnectingFailure;

        public event ConnectionEventHandler OnDisconnectingFailure;

        /// <summary>
        /// Raised from SetRegistration only when a registration was already cached and the new
        /// AvailableDataClasses differ from it.
        /// </summary>
        public event AvailableRATChanged OnAvailableRATChanged;

        /// <summary>
        /// Raised every time SetDeviceCapabilities finds the device, including inside FeedDevice,
        /// so during an arrival it comes before OnDeviceArrival.
        /// </summary>
        public event CapabilitiesArrived OnCapabilitiesArrived;

        /// <summary>
        /// Raised only when UpdateReadyState reports the device has left a SIM-not-inserted,
        /// unknown or off state, and the ICCID did not change at the same time.
        /// </summary>
        public event DeviceEventHandler SendDeviceReadyStateChanged;

        /// <summary>
        /// Raised right after SendDeviceReadyStateChanged and under the same condition.
        /// </summary>
        public event DeviceEventHandler SendOnSim;

        /// <summary>
        /// The list is changed only under m_listDevicesLock. The device objects in it are shared by
        /// the event thread and by callers of the public methods.
        /// </summary>
        private IList<MbbDevice> m_listDevices = new List<MbbDevice>();

        private readonly object m_listDevicesLock = new object();

        private static readonly object singletonLock = new object();
        
        private static MbbManager singleton = null;

        /// <summary>
        /// The instance is created lazily under a static lock, so concurrent first callers get the
        /// same object. The whole constructor, including device reading and thread start, runs
        /// while the lock is held, so later callers wait for it.
        /// </summary>
        public static MbbManager GetObject() 
        {
            lock (singletonLock)
            {
                if (singleton == null)
                    singleton = new MbbManager();
                return singleton;
            }
        }

        /// <summary>
        /// Compared against each arriving device id in DoInterfaceArrivalActions; it is set only by
        /// SetLastSelectedDevice.
        /// </summary>
        private string lastSelectedDevice = String.Empty;

        /// <summary>
        /// When CheckOS fails, init is skipped and every manager, helper and queue field stays at
        /// its null default.
        /// </summary>
        private MbbManager()
        {
            if (CheckOS())
            {
                init();
            }
        }

        /// <summary>
        /// Order matters here. The COM managers come first because the connection-point views and
        /// the helpers are built from them. The function library and SMS manager must exist before
        /// ReadDevices, because FeedDevice queries through one and clears state through the other.
        /// The queue, lock and thread are created before the handler subscriptions, so no callback
        /// can reach EventQueueAdd while they are still null.
        /// </summary>
        private void init()
        {
            MbnHelperLogger.Log(TraceLevel.Verbose, "Start MbbManager");
            m_MbnInterfaceManager = new MbnInterfaceManagerClass();
            m_MbnConnectionManager = new MbnConnectionManagerClass();
            m_MbnConnectionProfileManager = new MbnConnectionProfileManagerClass();
            m_mbbEventHandler = new MbbEventHandler();
            // The same COM objects are viewed as connection-point containers, which
            // MbbEventAttachDetach uses for RegisterEvents and DeregisterEvents.
            m_InterfaceManagerCPC = (IConnectionPointContainer)m_MbnInterfaceManager;
            m_ConnectionManagerCPC = (IConnectionPointContainer)m_MbnConnectionManager;
            m_ConnectionProfilManagerCPC = (IConnectionPointContainer)m_MbnConnectionProfileManager;
            m_mbbEventAttachDetach = new MbbEventAttachDetach(m_InterfaceManagerCPC, m_ConnectionManagerCPC, m_ConnectionProfilManagerCPC, m_mbbEventHandler);

            m_mbbFunctionLib = new MbbFunctionLib(m_MbnInterfaceManager, this);
            m_mbbProfileHelper = new MbbProfileHelper(this, m_MbnConnectionProfileManager);
            m_mbbSmsManager = new MbbSmsManager(this);
            mbbDevServicesManager = new MbbDevServicesManager(this);

            // Read the available devices
            ReadDevices();

            // Create thread for serving events
            m_EventQueue = new Queue<EventArgs>();
            // Auto-reset: one Set wakes one wait and then resets. Several Sets before the thread
            // waits merge into one wake-up, which is why the thread empties the whole queue each
            // time it runs.
            m_EventQueueEvent = new AutoResetEvent(false);
            m_EventQueueLock = new object();
            m_EventQueueThread = new Thread(EventQueueThread);
            m_EventQueueThread.Name = "MbbEvent";
            // A background thread does not keep the process alive; the loop never ends on its own.
            m_EventQueueThread.IsBackground = true;
            m_EventQueueThread.Start();

            // Every COM callback below only forwards its arguments to the queue. Only the SMS
            // callback filters before queuing.
            m_mbbEventHandler.MbnInterfaceEvent += m_mbbEventHandler_MbnInterfaceEvent;
            m_mbbEventHandler.MbnConnectionEvent += m_mbbEventHandler_MbnConnectionEvent;
            m_mbbEventHandler.MbnConnectionProfileEvent += m_mbbEventHandler_MbnConnectionProfileEvent;
            m_mbbEventHandler.MbnRegistrationEvent += m_mbbEventHandler_MbnRegistrationEvent;
            m_mbbEventHandler.MbnSignalEvent += m_mbbEventHandler_MbnSignalEvent;
            m_mbbEventHandler.MbnPinEvent += m_mbbEventHandler_MbnPinEvent;
            m_mbbEventHandler.MbnPinManagerEvent += m_mbbEventHandler_MbnPinManagerEvent;
            m_mbbEventHandler.MbnRadioEvent += m_mbbEventHandler_MbnRadioEvent;
            m_mbbEventHandler.MbnSmsEvent += m_mbbEventHandler_MbnSmsEvent;
            m_mbbEventHandler.MbnVendorSpecificEvent += m_mbbEventHandler_MbnVendorSpecificEvent;
        }

        
        /// <summary>
        /// Builds only the three COM managers, the function library and the profile helper, then
        /// reads devices. It creates no event handler, attach/detach helper, SMS manager, services
        /// manager or queue thread, so members that need those depend on init having run.
        /// </summary>
        private void initDirect()
        {
            m_MbnInterfaceManager = new MbnInterfaceManagerClass();
            m_MbnConnectionManager = new MbnConnectionManagerClass();
            m_MbnConnectionProfileManager = new MbnConnectionProfileManagerClass();
            

            m_mbbFunctionLib = new MbbFunctionLib(m_MbnInterfaceManager, this);
            m_mbbProfileHelper = new MbbProfileHelper(this, m_MbnConnectionProfileManager);
            

            // Read the available devices
            ReadDevices();
        }

        #region Methods

        /// <summary>
        /// The PIN operations forward to MbbFunctionLib and return its value unchanged; no device
        /// state is touched here.
        /// </summary>
        public ulong PinEnter(string pin, string deviceId)
        {
            return m_mbbFunctionLib.PinEnter(pin, deviceId);
        }

        public ulong PinChange(string pinCurrent, string pinNew, string deviceId)
        {
            return m_mbbFunctionLib.PinChange(pinCurrent,
                                                    pinNew,
                                                    deviceId);
        }

        public ulong PinEnable(string pinCurrent, string deviceId)
        {
            return m_mbbFunctionLib.PinEnable(pinCurrent, deviceId);
        }

        public ulong PinDisable(string pinCurrent, string deviceId)
        {
            return m_mbbFunctionLib.PinDisable(pinCurrent, deviceId);
        }

        public ulong PinUnblock(string puk, string pinNew, string deviceId)
        {
            return m_mbbFunctionLib.PinUnblock(puk, pinNew, deviceId);
        }


        /// <summary>
        /// Asks for the PIN state only when the device is listed and has a valid SIM. Nothing is
        /// returned or stored here; the PIN-manager completion handled in HandlePinManagerEvents
        /// updates the device.
        /// </summary>
        public void GetPinInfo(string deviceId)
        {
            MbbDevice device = GetMbbDevice(deviceId);
            if (device != null && device.ValidSimPresent())
            {
                m_mbbFunctionLib.GetPinState(deviceId);
            }
        }

        /// <summary>
        /// Rebuilds the list in two phases. Under the lock, the SMS manager is told that each old
        /// device is gone and the list is cleared. Then the interfaces are listed again and a new
        /// MbbDevice is built for each. Each one is added under the lock and filled by FeedDevice
        /// outside it. Existing MbbDevice objects are never reused, so references held elsewhere to
        /// old devices stop being updated.
        /// </summary>
        public void ReadDevices()
        {
            lock (m_listDevicesLock)
            {
                // A null list is replaced, so the later Clear and Add calls always have a list to
                // work on.
                if (m_listDevices == null)
                {
                    m_listDevices = new List<MbbDevice>();
                }

                foreach (MbbDevice device in m_listDevices)
                {
                    m_mbbSmsManager.OnDeviceRemoval(device.DeviceId);
                }

                m_listDevices.Clear();
            }

            try
            {
                MbnHelperLogger.Log(TraceLevel.Info, "ReadDevices:Call GetInterfaces()");

                // GetInterfaces returns a COM array that is cast to the typed interface array; a
                // failure here ends up in the catch blocks below.
                IMbnInterface[] interfaces = (IMbnInterface[])m_MbnInterfaceManager.GetInterfaces();


                // Create MbbDevice objects for all non null interface Ids
                foreach (IMbnInterface intf in interfaces)
                {
                    MbnHelperLogger.Log(TraceLevel.Info, "INC:intf.InterfaceID=" + intf.InterfaceID);
                    MBN_INTERFACE_CAPS caps = intf.GetInterfaceCapability();
                    MbnHelperLogger.Log(TraceLevel.Info, "INC:Model={0};Manufacturer={1};DeviceId={2}",
                        caps.model, caps.manufacturer, caps.deviceID);

                    MbbDevice m_mbbDev = new MbbDevice(intf.InterfaceID, this);
                    lock (m_listDevicesLock)
                    {
                        m_listDevices.Add(m_mbbDev);
                    }
                    // FeedDevice looks the device up by id in the list, so it has to run after the
                    // Add above.
                    FeedDevice(m_mbbDev.DeviceId);
                    // SMS is read only for the device that is already current; other devices are
                    // only listed and queried.
                    if (m_mbbDev.DeviceId == m_CurrentDevice)
                    {
                        m_mbbDev.ReadSmsMsgs(); //on session/stick arrival we must read SMS
                    }
                }
            }
            catch (System.Runtime.InteropServices.COMException comE)
            {
                // Handle feeding of COM exceptions; e.g. duplicate notifications
                if ((int)m_LastReportedError == comE.ErrorCode)
                {
                    return;
                }
    
                m_LastReportedError = (MbnError)comE.ErrorCode;
                MbnHelperLogger.Log(TraceLevel.Warning, "ReadDevices(): " + m_LastReportedError + " No device found");

                // Only a stopped service also gets the full exception text at Error level; other
                // COM codes log just the warning.
                if (m_LastReportedError == MbnError.ERROR_SERVICE_NOT_ACTIVE )
                {
                    MbnHelperLogger.Log(System.Diagnostics.TraceLevel.Error, comE.ToString());
                }
            }
            catch (Exception err)
            {
                MbnHelperLogger.Log(System.Diagnostics.TraceLevel.Error, err.ToString());
            }
        }

        /// <summary>
        /// Builds a separate list without clearing or changing m_listDevices and without telling
        /// the SMS manager. Each device is filled only with its capabilities. These objects are not
        /// listed, so later events never update them. On an exception the devices built so far are
        /// returned, which may be a partial list.
        /// </summary>
        public List<MbbDevice> ImmediateReadDevices()
        {
            List<MbbDevice> mbbDevices = new List<MbbDevice>();

            try
            {
                MbnHelperLogger.Log(TraceLevel.Verbose, "Call GetInterfaces");

                IMbnInterface[] interfaces = (IMbnInterface[]) m_MbnInterfaceManager.GetInterfaces();

                // Create MbbDevice objects for all non null interface Ids
                foreach (IMbnInterface intf in interfaces)
                {
                    MbnHelperLogger.Log(TraceLevel.Info, "INC:intf.InterfaceID=" + intf.InterfaceID);
                    MBN_INTERFACE_CAPS caps = intf.GetInterfaceCapability();
                    MbnHelperLogger.Log(TraceLevel.Info, "INC:Model={0};Manufacturer={1};DeviceId={2}",
                        caps.model, caps.manufacturer, caps.deviceID);
                    
                    MbbDevice m_mbbDev = new MbbDevice(intf.InterfaceID, this);
                    mbbDevices.Add(m_mbbDev);
                    // Capabilities are set directly from the library here, so
                    // OnCapabilitiesArrived is not raised as it is in SetDeviceCapabilities.
                    MbbDeviceCapabilities caps1 = m_mbbFunctionLib.GetDeviceCapabilities(m_mbbDev.DeviceId);
               		m_mbbDev.SetCapabilities(caps1);
                }

                return mbbDevices;
            }
            catch (System.Runtime.InteropServices.COMException comE)
            {
                // Handle feeding of COM exceptions; e.g. duplicate notifications
                if ((int)m_LastReportedError == comE.ErrorCode)
                {
                    return mbbDevices;
                }

                m_LastReportedError = (MbnError)comE.ErrorCode;
                MbnHelperLogger.Log(TraceLevel.Warning, "ReadDevices(): " + m_LastReportedError + " No device found");

                if (m_LastReportedError == MbnError.ERROR_SERVICE_NOT_ACTIVE)
                {
                    MbnHelperLogger.Log(System.Diagnostics.TraceLevel.Error, comE.ToString());
                }

                return mbbDevices;
            }
            catch (Exception err)
            {
                MbnHelperLogger.Log(System.Diagnostics.TraceLevel.Error, err.ToString());
                return mbbDevices;
            }
        }

        internal MbnApiRadio GetSoftwareRadioState(string deviceId)
        {
            return m_mbbFunctionLib.GetSoftwareRadioState(deviceId);
        }

        internal MbnApiRadio GetHardwareRadioState(string deviceId)
        {
            return m_mbbFunctionLib.GetHardwareRadioState(deviceId);
        }

        /// <summary>
        /// Both calls hand over to MbbEventAttachDetach, built in init from the three
        /// connection-point containers and the event handler.
        /// </summary>
        public void DeregisterEvents()
        {
            m_mbbEventAttachDetach.Detach();
        }

        public void RegisterEvents()
        {
            m_mbbEventAttachDetach.Attach();
        }

        internal MbbDevServicesManager MbbDevServicesManager
        {
            get { return mbbDevServicesManager; }
        }

        public bool SetSelectedRadioAccessPreference (MbnApiDataClass ratPreference)
        {
            return true;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Passes when the major version is above 6, or when it is above 5 with a minor version
        /// above 0. Traced: 6.0 gives false, 6.1 and 6.2 give true, 10.0 gives true through major
        /// &gt; 6, and 5.1 gives false because major is not above 5. The result is also cached in
        /// m_OSOK.
        /// </summary>
        private bool CheckOS()
        {
            OperatingSystem os = Environment.OSVersion;
            int major = os.Version.Major;
            int minor = os.Version.Minor;

            if ((major > 5 && minor > 0) || major > 6)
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
        /// Fills a device that is already listed, using synchronous queries. The ready state is
        /// read first because State decides the PIN placeholders and whether SMS is read.
        /// Capabilities and radio are always read. Provider, SMS configuration, PIN, registration,
        /// signal, subscriber, preferred-provider and connection data are read only when a valid
        /// SIM is present. An id that is not listed is logged and ignored.
        /// </summary>
        private void FeedDevice(String deviceId)
        {
            MbnHelperLogger.Log(TraceLevel.Info, "FeedDevice");

            MbbDevice mbbDevice = GetMbbDevice(deviceId);

            if (mbbDevice == null)
            {
                MbnHelperLogger.Log(TraceLevel.Error, "FeedDevice; device is null");
                return;
            }

            bool iccIdUpdated = new Boolean();
            // The ICCID flag from the ready-state update is not used here; only the new State
            // matters.
            mbbDevice.UpdateReadyState(deviceId, out iccIdUpdated);

            // fix for Jul-013 Unexpected Wrong SIM PIN Attempt
            mbbDevice.OnEnterPinSuccess = UpdateOnEnterPinSuccess(mbbDevice.State);

            // An Initialized device gets a Pin object and a PIN info whose state is None, so it
            // does not keep showing a locked PIN left over from earlier. A PinInfo still in state
            // Enter, for example, is replaced by a fresh MbbPinInfo.
            if (mbbDevice.State == MbnApiReadyState.Initialized)
            {
                if (mbbDevice.Pin == null)
                {
                    MbnHelperLogger.Log(TraceLevel.Info, "Pin object is null, create a dummy");
                    MbbPin mbbPin = new MbbPin();
                    mbbPin.DeviceId = mbbDevice.DeviceId;
                    mbbDevice.SetPin(mbbPin);
                }
            
            // Initialised <=> SIM unlocked
                if (mbbDevice.PinInfo == null || mbbDevice.PinInfo.PinState != MbnApiPinState.None)
                {
                    MbnHelperLogger.Log(TraceLevel.Info, "PinInfo is null or state is not None, create a dummy");
                    MbbPinInfo mbbPINInfo = new MbbPinInfo();
                    mbbDevice.SetPinInfo(mbbPINInfo);
                }
            }
            
            // Reading capabilities raises OnCapabilitiesArrived, so subscribers hear about a new
            // device here before OnDeviceArrival.
            SetDeviceCapabilities(deviceId);

            // De-coupled Radio and Registration
            SetRadio(deviceId);

            // This gate is checked again inside most of the called methods, which still protects
            // them when they are called from the event handlers.
            if (mbbDevice.ValidSimPresent())
            {
                SetHomeProvider(deviceId);
                SetSmsConfiguration(deviceId);
                GetPin(deviceId);
                GetPinInfo(deviceId);
                
                // De-coubled Radio and Registration
                 SetRegistration(deviceId);
                

                SetSignal(deviceId);
                bool bUpdated;
                // Both the ICCID flag and the return value are ignored here; the refresh is done
                // only for its effect on the device.
                SetSubscriberInformation(deviceId, out bUpdated);
                SetPreferredProviders(deviceId);
                SetConnection(deviceId);
            }
        }
        
        /// <summary>
        /// Takes no lock of its own; its only caller here, DoInterfaceArrivalActions, already holds
        /// m_listDevicesLock. A null list is replaced with an empty one and reported as not
        /// containing the id.
        /// </summary>
        private bool ListContainsDevice(String deviceId)
        {
            if (m_listDevices == null)
            {
                m_listDevices = new List<MbbDevice>();
                return false;
            }

            foreach (MbbDevice device in m_listDevices)
            {
                if (device.DeviceId == deviceId)
                    return true;
            }

            return false;
        }

        internal IMbnInterface GetMbnInterface(String id)
        {
            return m_mbbFunctionLib.GetMbnInterface(id);
        }

        /// <summary>
        /// pre-cond: id is a non-null mbn id
        /// post-cond: either a Mbb device with this id is returned or NULL
        /// </summary>
        /// <param name="deviceId"></param>
        /// <returns></returns>
        internal MbbDevice GetMbbDevice(String deviceId)
        {
            MbnHelperLogger.Log(TraceLevel.Verbose, "Inside GetMbbDevice");
            if (deviceId == null)
            {
                MbnHelperLogger.Log(TraceLevel.Info, "Can't select null device");
                return null;
            }

            lock (m_listDevicesLock)
            {
                if (m_listDevices != null) 
                {
                    foreach (MbbDevice device in m_listDevices)
                    {
                        MbnHelperLogger.Log(TraceLevel.Info, "m_listDevices:ID="+device.DeviceId);
                        if (device.DeviceId == deviceId)
                            return device;
                    }
                    MbnHelperLogger.Log(TraceLevel.Info, "Could not get MbbDevice from" + (m_listDevices.Count == 0 ?
                                                                                               " empty m_listDevices." :
                                                                                               ":"));
                }
                else
                {
                    MbnHelperLogger.Log(TraceLevel.Error, "Can't get device, m_listDevices is null)");
                }
            }
            return null;
        }

        /// <summary>
        /// Set the OnEnterPinSuccess property of the state
        /// machine depending on the current state.
        /// </summary>
        /// <param name="state">The current state of the state machine.</param>
        /// <returns>Whether entering a pin is a sign of it being the PIN1.</returns>
        private bool UpdateOnEnterPinSuccess(MbnApiReadyState state)
        {
            // Worked cases: DeviceLocked gives false. Every other state, including Initialized,
            // SimNotInserted, BadSim and DeviceBlocked, gives true.
            if (state == MbnApiReadyState.DeviceLocked)
            {
                // If the device was already locked we are "unlocking" the device
                // and the next state can be locked again.
                return false;
            }
            else
            {
                // The device was "unlocked" so after we click the submit
                // button the device is correctly unlocked.
                return true;
            }
        }

        /// <summary>
        /// errorCode is written only by GetHomeProvider, so a device that is not listed or has no
        /// valid SIM returns E_MBN_OK and leaves the cached provider as it was.
        /// </summary>
        private MbnError SetHomeProvider(String deviceId)
        {
            MbbDevice device = GetMbbDevice(deviceId);
            MbnError errorCode = MbnError.E_MBN_OK;

            if (device != null)
            {
                if (device.ValidSimPresent())
                {
                    MbbProvider provider = m_mbbFunctionLib.GetHomeProvider(deviceId, out errorCode);
                    device.SetHomeProvider(provider);
                }
            }
            return errorCode;
        }

        /// <summary>
        /// The capabilities are queried and OnCapabilitiesArrived is raised only for a listed
        /// device; no SIM is needed.
        /// </summary>
        private void SetDeviceCapabilities(String deviceId)
        {
            MbbDevice device = GetMbbDevice(deviceId);

            if (device != null)
            {
                MbbDeviceCapabilities caps =  m_mbbFunctionLib.GetDeviceCapabilities(deviceId);
                device.SetCapabilities(caps);
                if (OnCapabilitiesArrived != null)
                    OnCapabilitiesArrived(deviceId);
            }

        }

        /// <summary>
        /// The device's UseMbbSms flag must be set as well as a valid SIM being present; otherwise
        /// the cached configuration is left as it was.
        /// </summary>
        private void SetSmsConfiguration(String deviceId)
        {
            
          MbbDevice device = GetMbbDevice(deviceId);

          if (device != null)
          {
              if (device.UseMbbSms && device.ValidSimPresent())
              {
                  MbbSmsConfiguration smsConfig = m_mbbFunctionLib.GetSmsConfiguration(deviceId);
                  device.SetSmsConfiguration(smsConfig);
              }
          }
        }

        /// <summary>
        /// This function sync query the status of the PIN lock.
        /// </summary>
        private void GetPin(String deviceId)
        {
            // The queried object replaces the cached Pin as a whole, so an Error value set earlier
            // on the old object, as in the SimNotInserted case, does not carry over.
            MbbDevice device = GetMbbDevice(deviceId);
            if (device != null && device.ValidSimPresent())
            {   
                MbbPin pin = m_mbbFunctionLib.GetPin(deviceId);
                device.SetPin(pin);
            }
        }

        /// <summary>
        /// No SIM check, so radio state is tracked even for a device without a SIM.
        /// </summary>
        private void SetRadio(String deviceId)
        {
            MbbDevice device = GetMbbDevice(deviceId);
            if (device != null)
            {
                MbnHelperLogger.Log(TraceLevel.Info, "SetRadio:mbbDevice was not null");
                MbbRadio radio = m_mbbFunctionLib.GetRadio(deviceId);
                device.SetRadio(radio, deviceId);
            }
        }

        /// <summary>
        /// Works only on a device that already has a cached Registration; when it is null nothing
        /// is queried. A null query result also leaves the cached registration as it was.
        /// </summary>
        private void SetRegistration(String deviceId)
        {
            MbbDevice device = GetMbbDevice(deviceId);
            if (device != null && device.ValidSimPresent())
            {
                if (device.Registration != null)
                {
                   MbbRegistration registration = m_mbbFunctionLib.GetRegistration(deviceId);
                   if (registration != null)
                   {
                      // The old and new data classes are compared before SetRegistration
                      // overwrites the cached value, which is why this check comes first.
                      if ((registration.AvailableDataClasses != device.Registration.AvailableDataClasses)
                         && this.OnAvailableRATChanged != null)
                      {
                          this.OnAvailableRATChanged(registration);
                      }
                  
                     // For example, a cached provider id of null or empty and a new one that is
                     // non-empty stores the registration and then raises
                     // OnDeviceCurrentProviderIdAvailable. If the id was already known, or both
                     // are empty, the registration is stored without that event.
                     if (String.IsNullOrEmpty(device.Registration.ProviderId) &&
                          !String.IsNullOrEmpty(registration.ProviderId))
                     {
                         device.SetRegistration(registration);
                         if (this.OnDeviceCurrentProviderIdAvailable != null)
                         {
                             this.OnDeviceCurrentProviderIdAvailable.Invoke(this, device);
                         }
                     }
                     else
                     {
                        device.SetRegistration(registration);
                     }
                  }                         
               }
            }
        }

        /// <summary>
        /// Signal is refreshed only for a listed device with a valid SIM.
        /// </summary>
        private void SetSignal(String deviceId)
        {
            MbbDevice device = GetMbbDevice(deviceId);
            if (device != null && device.ValidSimPresent())
            {
                MbbSignal signal = m_mbbFunctionLib.GetSignal(deviceId);
                device.SetSignal(signal);
            }
        }

        /// <summary>
        /// Updates the subscriber information of the device.
        /// </summary>
        /// <returns> false when the subscriber information is missing or was lost,
        /// to stop caller processing, else true.
        /// </returns>
        internal bool SetSubscriberInformation(String deviceId, out bool iccIdUpdated)
        {
            // simIccId keeps the ICCID cached before the refresh, so that after
            // SetSubscriberInformation it can be compared with the new value.
            string simIccId = string.Empty;
            iccIdUpdated = false;

            MbbDevice device = GetMbbDevice(deviceId);
            // A device that is not listed, or has no valid SIM, falls through and returns true
            // with iccIdUpdated false.
            if (device != null && device.ValidSimPresent())
            {
                string deviceModel = device.Capabilities != null ? device.Capabilities.Model : "???";
                MbbSubscriberInformation subscriberInformation = m_mbbFunctionLib.GetSubscriberInformation(deviceId);
                if (subscriberInformation == null)
                {
                    MbnHelperLogger.Log(TraceLevel.Info, "DevId:" + deviceId + ";" + deviceModel + ";Subscriber info null"
                                                 + ", return");
                
                    return false;
                }

                // If the device already had an ICCID and the query returns none, the cached
                // information is kept and false is returned, so a brief loss of the value does not
                // wipe it.
                if (String.IsNullOrEmpty(subscriberInformation.SimIccId) &&
                    device.SubscriberInformation != null &&
                    !String.IsNullOrEmpty(device.SubscriberInformation.SimIccId))
                {
                    MbnHelperLogger.Log(TraceLevel.Info, "DevId:" + deviceId + ";" + deviceModel + ";Subscriber info lost"
                                                 + ", return");
                    
                    return false;
                }

                MbnHelperLogger.Log(TraceLevel.Info, "DevId:" + deviceId + ";" + deviceModel + ";Updating dev's subscriber info");   
                if (device.SubscriberInformation != null) 
                {
                    simIccId = device.SubscriberInformation.SimIccId;                 
                }

                device.SetSubscriberInformation(subscriberInformation);

                // The comparison uses the object just stored. If the old ICCID was one value and
                // the new query carries a different one, iccIdUpdated becomes true; the same ICCID
                // leaves it false.
                if (simIccId != device.SubscriberInformation.SimIccId)
                {
                    iccIdUpdated = true;
                }
            }
            return true;
        }

        private void SetPreferredProviders(String deviceId)
        {
            // The raw COM interface is resolved first because the device reads its preferred
            // providers straight from it.
            IMbnInterface mbnInterface = GetMbnInterface(deviceId);

            if (mbnInterface != null)
            {
                MbbDevice device = GetMbbDevice(deviceId);
                if (device != null && device.ValidSimPresent())
                {
                    device.ReadPreferredProviders(mbnInterface);
                }
            }
        }

        /// <summary>
        /// Stricter than the other refreshers: the device must also be Initialized. It is internal
        /// so other classes can ask for a connection refresh.
        /// </summary>
        internal void SetConnection(String deviceId)
        {
            MbbDevice device = GetMbbDevice(deviceId);
            if (device != null && device.ValidSimPresent() && device.State == MbnApiReadyState.Initialized)
            {
                MbbConnection connection = m_mbbFunctionLib.GetConnection(deviceId);
                device.SetConnection(connection);
            }
        }

        #endregion

        #region Event handling

        /// <summary>
        /// The COM callbacks only queue their arguments, so all handling runs on the MbbEvent
        /// thread, one event at a time and in arrival order.
        /// </summary>
        private void m_mbbEventHandler_MbnInterfaceEvent(MbnInterfaceEventArgs args)
        {
            // Add event to queue
            EventQueueAdd(args);
        }
        
        void m_mbbEventHandler_MbnConnectionEvent(MbnConnectionEventArgs args)
        {
            EventQueueAdd(args);
        }

        void m_mbbEventHandler_MbnConnectionProfileEvent(MbnConnectionProfileEventArgs args)
        {
            EventQueueAdd(args);
        }

        void m_mbbEventHandler_MbnRegistrationEvent(MbnRegistrationEventArgs args)
        {
            EventQueueAdd(args);
        }

        void m_mbbEventHandler_MbnSignalEvent(MbnSignalEventArgs args)
        {
            EventQueueAdd(args);
        }

        void m_mbbEventHandler_MbnPinEvent(MbnPinEventArgs args)
        {
            EventQueueAdd(args);
        }

        void m_mbbEventHandler_MbnPinManagerEvent(MbnPinManagerEventArgs args)
        {
            MbnHelperLogger.Log(TraceLevel.Info, "Arrived in m_mbbEventHandler_MbnPinManagerEvent");
            EventQueueAdd(args);
        }

        void m_mbbEventHandler_MbnRadioEvent(MbnRadioEventArgs args)
        {
            MbnHelperLogger.Log(TraceLevel.Verbose, "Arrived in m_mbbEventHandler_MbnRadioEvent");
            EventQueueAdd(args);
        }

        /// <summary>
        /// The SMS filter runs on the callback thread, before queuing. While a device is current,
        /// SMS events from any other or unknown interface are dropped; with no current device, all
        /// are queued. For example, with device X current, an event from an interface that is not
        /// listed is swallowed.
        /// </summary>
        void m_mbbEventHandler_MbnSmsEvent(MbnSmsEventArgs args)
        {

			IMbnInterface mbnInterface = (IMbnInterface)args.Sms;
			MbbDevice mbbDevice = GetMbbDevice(mbnInterface.InterfaceID);


			if (m_CurrentDevice != null && (mbbDevice == null || m_CurrentDevice != mbbDevice.DeviceId))
			{
                MbnHelperLogger.Log(TraceLevel.Info, "Swallow SMS event");
                return;
			}

			EventQueueAdd(args);		
        }

        void m_mbbEventHandler_MbnVendorSpecificEvent(MbnVendorSpecificEventArgs args)
        {
            EventQueueAdd(args);
        }

        /// <summary>
        /// Adds an event to the event queue.
        /// </summary>
        /// <param name="args">The event to add to the queue.</param>
        private void EventQueueAdd(EventArgs args)
        {
            // Enqueue and Set happen under the same lock that the consumer uses to check the
            // count, so an item is either seen by the current drain or wakes the next wait.
            lock (m_EventQueueLock)
            {
                m_EventQueue.Enqueue(args);
                m_EventQueueEvent.Set();
            }
        }

        /// <summary>
        /// Function that handles all events from the MBN Event SDK.
        /// </summary>
        private void EventQueueThread()
        {
            // The outer loop with its try keeps the thread alive after a handler exception: the
            // exception is logged and draining starts again at once, skipping the wait. Items are
            // dequeued under the lock but handled outside it, so a slow handler does not block the
            // COM callbacks that enqueue. Argument types not matched below are dropped without a
            // log.
            while (true)
            {
                try
                {
                    while (true)
                    {
                        // Take the next item to process
                        EventArgs mbbEvent;
                        lock (m_EventQueueLock)
                        {
                            if (m_EventQueue.Count == 0)
                            {
                                // No more items to handle exit
                                MbnHelperLogger.Log(TraceLevel.Verbose, "m_EventQueue is Empty");
                                break;
                            }

                            mbbEvent = m_EventQueue.Dequeue();
                        }
                        // Check which event it is and call the correct handle event default the Interface event handle
                        if (mbbEvent is MbnInterfaceEventArgs)
                        {
                            MbnHelperLogger.Log(TraceLevel.Verbose, "in the MbbManager event queue at Interface events");
                            HandleInterfaceEvent((MbnInterfaceEventArgs)mbbEvent);
                        }
						else if (mbbEvent is MbnConnectionEventArgs)
                        {
                            HandleConnectionEvent((MbnConnectionEventArgs)mbbEvent);
                        }
						else if (mbbEvent is MbnConnectionProfileEventArgs)
                        {
                            HandleConnectionProfileEvents((MbnConnectionProfileEventArgs)mbbEvent);
                        }
						else if (mbbEvent is MbnRegistrationEventArgs)
                        {
                            HandleRegistrationEvents((MbnRegistrationEventArgs)mbbEvent);
                        }
						else if (mbbEvent is MbnSignalEventArgs)
                        {
                            HandleSignalEvents((MbnSignalEventArgs)mbbEvent);
                        }
						else if (mbbEvent is MbnPinEventArgs)
                        {
                            HandlePinEvents((MbnPinEventArgs)mbbEvent);
                        }
						else if (mbbEvent is MbnPinManagerEventArgs)
                        {
                            MbnHelperLogger.Log(TraceLevel.Verbose, "in the MbbManager event queue at PinManager events");
                            HandlePinManagerEvents((MbnPinManagerEventArgs)mbbEvent);
                        }
						else if (mbbEvent is MbnRadioEventArgs)
                        {
                            MbnHelperLogger.Log(TraceLevel.Verbose, "in the MbbManager event queue at Radio events");

							HandleRadioEvent((MbnRadioEventArgs)mbbEvent);
						}
						else if (mbbEvent is MbnSmsEventArgs)
                        {
                            HandleSmsEvent((MbnSmsEventArgs)mbbEvent);
                        }
						else if (mbbEvent is MbnVendorSpecificEventArgs)
                        {
                            HandleVendorSpecificEvent((MbnVendorSpecificEventArgs)mbbEvent);
                        }
                    }
                    // No more items to process wait for the next one
                    m_EventQueueEvent.WaitOne(5000);
                }
                catch (Exception err)
                {
                    MbnHelperLogger.Log(TraceLevel.Error, "EventQueueThread " + err.ToString());
                }
            }
        }

        /// <summary>
        /// Processes an interface event
        /// </summary>
        /// <param name="args">The event to process</param>
        private void HandleInterfaceEvent(MbnInterfaceEventArgs args)
        {
            // Written only by the subscriber-information case of this switch.
            bool iccIdUpdated = new bool();

            MbnHelperLogger.Log(TraceLevel.Info, "INC: EventType:{0}", args.Event.ToString());

            // An event without an interface id is logged and dropped, whatever its type.
            if (args.Interface.InterfaceID == null)
            {
                MbnHelperLogger.Log(TraceLevel.Error, "Can't handle IF Event with null Id");
                return;
            }

            MbnInterfaceEventType i = args.Event;
            switch (i)
            {
                // DoInterfaceArrivalActions returns the existing object when the device is already
                // listed, so a repeated arrival re-queries it without adding a second list entry.
                case MbnInterfaceEventType.OnInterfaceArrival:
                    {
                        MbbDevice device = DoInterfaceArrivalActions(args.Interface.InterfaceID);

                        if (OnDeviceArrival != null)
                        {
                            OnDeviceArrival(this, device);
                        }
                        break;
                    }
                                           
                                           
                    // Cleanup order: the SMS manager drops the device, subscriber data is cleared,
                    // the device leaves the list, the selection is cleared if it was current, and
                    // only then do subscribers get OnDeviceRemoval. Removing a device that is not
                    // listed raises nothing but still resets the error.
                    case MbnInterfaceEventType.OnInterfaceRemoval:
                        {
                            MbnHelperLogger.Log(TraceLevel.Verbose, "Processing OnInterfaceRemoval in MbbManager");

                            // Get the corresponding device
                            MbbDevice device = GetMbbDevice(args.Interface.InterfaceID);

                            if (device != null)
                            {
                                // Remove the device from the list
                                m_mbbSmsManager.OnDeviceRemoval(device.DeviceId);
                                device.ClearSubscriberInformation();
                                lock (m_listDevicesLock)
                                {
                                    m_listDevices.Remove(device);
                                }

                                if (device.DeviceId == m_CurrentDevice)
                                {
                                    CurrentDevice = null;
                                }

                                if (OnDeviceRemoval != null)
                                {
                                    OnDeviceRemoval(this, device);
                                }
                            }

                            // Resetting the last error lets the next COM failure in ReadDevices or
                            // ImmediateReadDevices be logged again, instead of being taken for a
                            // repeat.
                            m_LastReportedError = MbnError.E_MBN_OK;

                            break;
                        }

                    // Only the ready state and the PIN-success flag are refreshed; an unknown
                    // device raises nothing.
                    case MbnInterfaceEventType.OnEmergencyModeChange:
                        {
                            MbbDevice mbbDevice = GetMbbDevice(args.Interface.InterfaceID);
                            if (mbbDevice != null)
                            {
                                bool iccIdUpdated1;
                                mbbDevice.UpdateReadyState(args.Interface.InterfaceID, out iccIdUpdated1);
                                
                                // fix for Jul-013 Unexpected Wrong SIM PIN Attempt
                                mbbDevice.OnEnterPinSuccess = UpdateOnEnterPinSuccess(mbbDevice.State);

                                if (OnDeviceEmergencyModeChange != null)
                                {
                                    OnDeviceEmergencyModeChange(this, mbbDevice);
                                }
                            }

                            break;
                        }

                    // A device that is not yet listed goes through the full arrival actions first.
                    // Subscriber and provider data are refreshed, then the home provider is
                    // queried once only to test for an error. Any error stops the event. Otherwise
                    // SMS configuration, home provider and PIN are read again. The event is also
                    // blocked when both the home-provider query and the refreshed Pin report no
                    // SIM inserted. If it gets through, the device is marked Initialized with PIN
                    // state None before subscribers are told.
                    case MbnInterfaceEventType.OnHomeProviderAvailable:
                        {   
                            if (args.Interface.InterfaceID == null)
                            {
                                MbnHelperLogger.Log(TraceLevel.Error, "Can't get mbbDevice with null Id");
                                break;
                            }

                            MbbDevice mbbDevice = GetMbbDevice(args.Interface.InterfaceID);
                            
                            // Note: this was revealed as a neat fix for empty provider ref our
                            // Bug#386 - no device arrival on Win7 for earlier installed Sim's
                            if (mbbDevice == null) // might be expected
                            {
                                mbbDevice = DoInterfaceArrivalActions(args.Interface.InterfaceID);
                            }
                            
                            bool bUpdated;
                            SetSubscriberInformation(args.Interface.InterfaceID, out bUpdated);
                            SetPreferredProviders(args.Interface.InterfaceID);

                        // NEW - added to stop Sim PIN hang
                            MbnError detectedError;
                            // The provider returned here is not stored; only the error code is
                            // used, and the stored copy comes from SetHomeProvider below.
                            m_mbbFunctionLib.GetHomeProvider(args.Interface.InterfaceID, out detectedError);
                            if (detectedError != 0)
                            {
                                MbnHelperLogger.Log(TraceLevel.Info, "no sucessful query, block homeProvider event");
                                break;
                            }

                            SetSmsConfiguration(args.Interface.InterfaceID);
                            
                            MbnHelperLogger.Log(TraceLevel.Info, "OnHomeProviderAvailable; just abt to call SetHomeProvider");
                            detectedError = SetHomeProvider(args.Interface.InterfaceID);

                // NEW Bug#1587
                        GetPin(args.Interface.InterfaceID);

                        // Both sources have to agree. A home-provider error of SIM-not-inserted
                        // with a Pin error of another kind does not block the event.
                        if (detectedError == MbnError.E_MBN_SIM_NOT_INSERTED && mbbDevice != null 
                            && mbbDevice.Pin != null && mbbDevice.Pin.Error == MbnError.E_MBN_SIM_NOT_INSERTED)
                        {
                            MbnHelperLogger.Log(TraceLevel.Info, "MBN SDK believes no SIM is present, block homeProvider event");
                            break;
                        }

                        // A home provider being available is taken to mean the SIM is usable, so
                        // the state and PIN state are set directly instead of waiting for a
                        // ready-state notification.
                        mbbDevice.State = MbnApiReadyState.Initialized;
                        mbbDevice.PinInfo.UpdatePinState(MbnApiPinState.None);

                        // End Bug #1585

                        if (mbbDevice != null)
                            {
                                if (OnDeviceHomeProviderAvailable != null)
                                {
                                    OnDeviceHomeProviderAvailable(this, mbbDevice);
                                }
                            }

                            break;
                        }

                // Capabilities are refreshed, which raises OnCapabilitiesArrived, and
                // OnDeviceCapsAvailable follows only for a listed device.
                case MbnInterfaceEventType.OnInterfaceCapabilityAvailable:
                {
                    SetDeviceCapabilities(args.Interface.InterfaceID);

                    MbbDevice device = GetMbbDevice(args.Interface.InterfaceID);
                    if (device != null)
                    {
                        if (OnDeviceCapsAvailable != null)
                        {
                            OnDeviceCapsAvailable(this, device);
                        }
                    }
                    break;
                }

                case MbnInterfaceEventType.OnPreferredProvidersChange:
                            // The provider list and the PIN lock status are refreshed before
                            // subscribers are told the preferred providers changed.
                            SetPreferredProviders(args.Interface.InterfaceID);
                            GetPin(args.Interface.InterfaceID);
                            MbbDevice mbbDev2 = GetMbbDevice(args.Interface.InterfaceID);
                            if (mbbDev2 != null)
                            {
                                if (OnPreferredProvidersChange != null)
                                {
                                    OnPreferredProvidersChange(this, mbbDev2);
                                }
                            }

                        break;

        // Ready-state handling has its own method because the refresh depends on the new state.
        case MbnInterfaceEventType.OnReadyStateChange:
            HandleOnReadyStateChange(args);
            break;

        // Only forwards the completion with its EventExArgs; no device data is refreshed.
        case MbnInterfaceEventType.OnScanNetworkComplete:
            MbbDevice mbbDev3 = GetMbbDevice(args.Interface.InterfaceID);
            if (mbbDev3 != null)
            {
                if (OnScanNetworkComplete != null)
                {
                    OnScanNetworkComplete(this, mbbDev3, args.EventExArgs);
                }
            }
            break;

        // The provider list is read again before subscribers are told the set completed, so they
        // see the new list.
        case MbnInterfaceEventType.OnSetPreferredProvidersComplete:

            // implemented to support registration via Network.
            SetPreferredProviders(args.Interface.InterfaceID);
            MbbDevice mbbDev4 = GetMbbDevice(args.Interface.InterfaceID);
            if (mbbDev4 != null)
            {
                if (OnSetPreferredProvidersComplete != null)
                {
                    OnSetPreferredProvidersComplete(this, mbbDev4);
                }
            }
            break;

        case MbnInterfaceEventType.OnSubscriberInformationChange:
            // A false return, meaning the information is missing or was lost, suppresses the
            // event. A true return raises it even when the ICCID is unchanged, with iccIdUpdated
            // false.
            if (SetSubscriberInformation(args.Interface.InterfaceID, out iccIdUpdated))
            {
                MbbDevice mbbDev5 = GetMbbDevice(args.Interface.InterfaceID);
                if (mbbDev5 != null)
                {
                    if (OnSubscriberInformationChange != null)
                    {
                        OnSubscriberInformationChange(this, mbbDev5, iccIdUpdated, args.EventExArgs);
                    }
                }
            }
            break;
        }
    }

    /// <summary>
    /// A new MbbDevice is always built, only to get the device id. If that id is already listed,
    /// the new object is discarded and the listed one is used, so duplicate arrivals never
    /// duplicate entries. The selection is restored by writing m_CurrentDevice directly, which
    /// skips the CurrentDevice setter, its SMS manager notification and its SMS read. FeedDevice
    /// then refreshes the device, whether it is new or existing.
    /// </summary>
    private MbbDevice DoInterfaceArrivalActions(String interfaceId)
    {
        MbnHelperLogger.Log(TraceLevel.Info, "DoInterfaceArrivalActions:Id=" + interfaceId);
        MbbDevice mbbDevice = new MbbDevice(interfaceId, this);

        lock (m_listDevicesLock)
        {
            // The check and the add happen under the same lock, so two racing arrivals for one id
            // cannot both add.
            if (!ListContainsDevice(mbbDevice.DeviceId))
            {
                m_listDevices.Add(mbbDevice);
            }
            else
            {
                mbbDevice = GetMbbDevice(mbbDevice.DeviceId);
            }
        }
        //jun14;bug390; if device added and it was the last device closed, set as current device
        if (lastSelectedDevice == mbbDevice.DeviceId)
        {
            m_CurrentDevice = mbbDevice.DeviceId;
            MbnHelperLogger.Log(TraceLevel.Info, "Selected device arrived, set as Current again");
        }
        // End bug 390

        FeedDevice(interfaceId);
        MbnHelperLogger.Log(TraceLevel.Info, "End DoInterfaceArrivalActions:Id=" + interfaceId);
        return mbbDevice;
    }

    /// <summary>
    /// The ready state is read first, and the state-specific refresh depends on the result. Only
    /// the BadSim, Unknown and Initialized branches can set iccIdUpdated. An ICCID change takes
    /// priority over the transition events. OnDeviceReadyStateChanged is raised in every case, and
    /// SMS is read last for the current device once it is Initialized. A device that is not listed
    /// is ignored completely.
    /// </summary>
    private void HandleOnReadyStateChange(MbnInterfaceEventArgs args)
    {
        bool iccIdUpdated = false;

        MbbDevice mbbDevice = GetMbbDevice(args.Interface.InterfaceID);

        if (mbbDevice != null)
        {
            bool fromSimNotInsertedUnknownOrOffToOn;
            // The out flag is true when the device has just left a SIM-not-inserted, unknown or
            // off state; it chooses the Send events below.
            mbbDevice.UpdateReadyState(args.Interface.InterfaceID, out fromSimNotInsertedUnknownOrOffToOn);
            
            // fix for Jul-013 Unexpected Wrong SIM PIN Attempt
            mbbDevice.OnEnterPinSuccess = UpdateOnEnterPinSuccess(mbbDevice.State);
            MbnHelperLogger.Log(TraceLevel.Info, "mbbDev.State=" + mbbDevice.State.ToString());

            switch (mbbDevice.State)
            {
                // The missing SIM is recorded on the cached Pin object, if there is one; a later
                // GetPin replaces that object.
                case MbnApiReadyState.SimNotInserted: 
                {
                    // Gobi Windows7 bug fix
                    if (mbbDevice.Pin != null)
                    {
                        mbbDevice.Pin.Error = MbnError.E_MBN_SIM_NOT_INSERTED;
                    }
                    break;
                }

                // PIN2 blocked
                case MbnApiReadyState.BadSim:
                {
                    SetSubscriberInformation(args.Interface.InterfaceID, out iccIdUpdated);
                    GetPin(args.Interface.InterfaceID);
                    break;
                }

                // For a blocked device both the Pin object and the PIN state are refreshed.
                case MbnApiReadyState.DeviceBlocked:
                {
                    GetPin(args.Interface.InterfaceID);
                    GetPinInfo(args.Interface.InterfaceID);
                    break;
                }
                
                // Unknown gets the same full refresh as Initialized: subscriber information,
                // preferred providers, SMS configuration and PIN.
                case MbnApiReadyState.Unknown:
                case MbnApiReadyState.Initialized:
                {
                    SetSubscriberInformation(args.Interface.InterfaceID, out iccIdUpdated);
                    SetPreferredProviders(args.Interface.InterfaceID);
                    SetSmsConfiguration(args.Interface.InterfaceID);
                            
                    GetPin(args.Interface.InterfaceID);
                    break;
                }

                // A locked device only needs its PIN state; the other data needs the SIM to be
                // unlocked.
                case MbnApiReadyState.DeviceLocked:
                {
                    GetPinInfo(args.Interface.InterfaceID);
                    break;
                }
            }

            // For example, Initialized with a new ICCID raises OnSubscriberInformationChange only.
            // Leaving the off state with the same ICCID raises SendDeviceReadyStateChanged and
            // SendOnSim instead.
            if (iccIdUpdated)
            {
                if (OnSubscriberInformationChange != null)
                {
                    MbnHelperLogger.Log(TraceLevel.Info, "MbbManager OUT: SubscriberInformationChange as IccId changed");
                    OnSubscriberInformationChange(this, mbbDevice, iccIdUpdated, args.EventExArgs);
                }
            }
            else if (fromSimNotInsertedUnknownOrOffToOn)
            {
                if(SendDeviceReadyStateChanged != null)
                {
                    MbnHelperLogger.Log(TraceLevel.Info, "MbbManager OUT:SendReadyStateChanged as exit from ready_state OFF");
                    SendDeviceReadyStateChanged(this, mbbDevice);
                }
                if(SendOnSim != null)
                {
                    MbnHelperLogger.Log(TraceLevel.Info, "MbbManager OUT:SendOnSim");
                    SendOnSim(this, mbbDevice);
                }
            }
			
            if (OnDeviceReadyStateChanged != null)
            {
                MbnHelperLogger.Log(TraceLevel.Info, "MbbManager OUT: OnDeviceReadyStateChanged");
                OnDeviceReadyStateChanged(this, mbbDevice);
            }

            // only read sms when device is initialised
            if (m_CurrentDevice != null && m_CurrentDevice == mbbDevice.DeviceId && 
                mbbDevice.State == MbnApiReadyState.Initialized)
            {
                mbbDevice.ReadSmsMsgs();
            }
        }
    }

    /// <summary>
    /// Returns false for a null interface id, or for a removal event whose device is not listed.
    /// For any other event an unlisted device goes through the arrival actions and the method
    /// returns true. With a valid SIM, the network selection is marked obsolete and the connection
    /// is queried again, so the handlers read a fresh mbbdev.Connection. Without one, the cached
    /// connection is kept.
    /// </summary>
    private bool SetUp4ConnectionEvent(MbnConnectionEventArgs args, ref MbbDevice mbbdev)
    {
            if (args.Connection.InterfaceID == null)
            {
                MbnHelperLogger.Log(TraceLevel.Error, "HandleConnectionEvent() Id = null");
                return false;
            }


            mbbdev = GetMbbDevice(args.Connection.InterfaceID);
            if (mbbdev == null )
            {
                if ( args.Event != MbnConnectionEventType.OnConnectionRemoval)
                {
                    mbbdev = DoInterfaceArrivalActions(args.Connection.InterfaceID);
                }
            }

            if (mbbdev != null)
            {
                if (mbbdev.ValidSimPresent())
                {
                    mbbdev.GetNetwork().IsObsolete = true; // update network selection in Auto mode

                    MbbConnection connection = m_mbbFunctionLib.GetConnection(mbbdev.DeviceId);
                    mbbdev.SetConnection(connection);

                }
				return true;
			}
			return false;
    }

        /// <summary>
        /// All connection events run SetUp4ConnectionEvent first, so every case below sees a device
        /// that is listed and, when a SIM is present, already refreshed.
        /// </summary>
        private void HandleConnectionEvent(MbnConnectionEventArgs args)
        {
            
            MbbDevice mbbdev = null;
            if (SetUp4ConnectionEvent(args, ref mbbdev) != true)
            {
                return;
            }
            MbnConnectionEventType i = args.Event;
            switch(i)
            {
                // The network data is reset on every completion. A nonzero status or a deactivated
                // connection makes the activation error be queried and stored in LastError as a
                // decimal number string. A successful activation leaves the previous LastError in
                // place.
                case MbnConnectionEventType.OnConnectionComplete:

                //AR-24
                    mbbdev.GetNetwork().Reset();

                    if (args.EventExArgs.Status != 0 || mbbdev.Connection.State == MbnApiActivationState.Deactivated)
                    {
                        MbnHelperLogger.Log(TraceLevel.Info, "Calling GetActivationNetworkError");
                        uint hrResult = m_mbbFunctionLib.GetActivationNetworkError(mbbdev.DeviceId);
                        mbbdev.Connection.LastError = hrResult.ToString();
                    }

                    MbnHelperLogger.Log(TraceLevel.Info, "args.EventExArgs.Status={0};lastError={1}",
                        (MbnError)args.EventExArgs.Status, mbbdev.Connection.LastError);

                    // NEW - fall back alternative to verify Gemtek isn't connected.
                    if (mbbdev.Connection.State == MbnApiActivationState.Activated)
                    {
                        if (mbbdev.Pin == null)
                        {
                            MbnHelperLogger.Log(TraceLevel.Info, "Pin object is null, create a dummy");
                            MbbPin mbbPin = new MbbPin();
                            mbbPin.DeviceId = mbbdev.DeviceId;
                            mbbdev.SetPin(mbbPin);
                        }
                        if (mbbdev.PinInfo == null || mbbdev.PinInfo.PinState != MbnApiPinState.None)
                        {
                            MbnHelperLogger.Log(TraceLevel.Info, "PinInfo is null or state is not None, create a dummy");
                            MbbPinInfo mbbPINInfo = new MbbPinInfo();
                            mbbdev.SetPinInfo(mbbPINInfo);
                        }
                        if (mbbdev.State != MbnApiReadyState.Initialized)
                        {
                            MbnHelperLogger.Log(TraceLevel.Info, "mbbdev.State is {0}, changing to Initialised", mbbdev.State.ToString());
                            mbbdev.State = MbnApiReadyState.Initialized;
                        }
                    }
                    
                    if (this.OnConnectionComplete != null)
                    {
                        this.OnConnectionComplete(this, mbbdev.Connection, args.EventExArgs);
                    }
                break;

                // State changes, disconnects and voice-call changes only forward the connection
                // refreshed during setup.
                case MbnConnectionEventType.OnConnectionStateChanged:
                    if (this.OnConnectionStateChanged != null)
                    {
                        this.OnConnectionStateChanged(this, mbbdev.Connection);
                    }
                break;

                case MbnConnectionEventType.OnDisconnectComplete:
                    if (this.OnDisconnectComplete != null)
                    {
                        this.OnDisconnectComplete(this, mbbdev.Connection, args.EventExArgs);
                    }
                break;

                case MbnConnectionEventType.OnVoiceCallStateChange:
                    if (this.OnVoiceCallStateChange != null)
                    {
                        this.OnVoiceCallStateChange(this, mbbdev.Connection);
                    }
                break;

                case MbnConnectionEventType.OnConnectionArrival:

                    if(mbbdev == null && args.Connection.InterfaceID != null && m_listDevices != null )
                    {
                        MbnHelperLogger.Log(TraceLevel.Error, "Can't get mbbDevice from non-empty device list");
                        break;
                    }
                    if(mbbdev != null)
                    {
                        if (this.OnConnectionArrival != null)
                        {
                            this.OnConnectionArrival(this, mbbdev.Connection);
                        }
                    }
                break;

                case MbnConnectionEventType.OnConnectionRemoval:
                    break;
            }
        }

        /// <summary>
        /// Each profile's XML is loaded with XmlResolver set to null, so external resources it
        /// references are not fetched. Malformed XML throws from LoadXml; the queue thread logs the
        /// exception and the event is lost.
        /// </summary>
        private void HandleConnectionProfileEvents(MbnConnectionProfileEventArgs args)
        {
            MbnConnectionProfileEventType i = args.Event;
            switch(i)
            {
			    case MbnConnectionProfileEventType.OnConnectionProfileArrival:
					XmlDocument doc = new XmlDocument();
					doc.XmlResolver = null;
					doc.LoadXml(args.Profile.GetProfileXmlData());
	                XmlElement elem = doc.DocumentElement;
	
					// The profile is wrapped with the profile helper and the original COM profile
					// object, so subscribers can work on it through MbbProfile.
					MbbProfile mbbprofile = new MbbProfile(elem, m_mbbProfileHelper, args.Profile);

	                if (this.OnConnectionProfileArrival != null)
	                {
	                    this.OnConnectionProfileArrival(this, mbbprofile);
	                } 
                    break;

				case MbnConnectionProfileEventType.OnConnectionProfileRemoval:

			        XmlDocument doc2 = new XmlDocument();
					doc2.XmlResolver = null;
					doc2.LoadXml(args.Profile.GetProfileXmlData());
	                XmlElement elem2 = doc2.DocumentElement;
	
					MbbProfile mbbprofile2 = new MbbProfile(elem2, m_mbbProfileHelper, args.Profile);
					// On removal the wrapper deletes the profile, each listed device re-reads its
					// profiles, and only then is OnConnectionProfileRemoval raised with the
					// deleted profile.
					mbbprofile2.Delete();


                    foreach (MbbDevice device in m_listDevices)
                    {
                        device.GetProfiles();
                    }

	                if (this.OnConnectionProfileRemoval != null)
	                {
	                    this.OnConnectionProfileRemoval(this, mbbprofile2);
	                }    
					break;
			}
        }

        void HandleRegistrationEvents(MbnRegistrationEventArgs args)
        {
            // Registration events for a device that is not listed are ignored; unlike connection
            // events, they do not cause arrival actions.
            MbbDevice mbbDevice = GetMbbDevice(args.Interface.InterfaceID);

            if (mbbDevice != null)
            {
                // The SIM in this stick may have been changed, so check what the IccId is right now
                // in case the registration changed (we don't want to do this in most registration cases as at
                // startup registration events get fired before subscriber info is updated)
                GetPin(args.Interface.InterfaceID);
                MbnRegistrationEventType i = args.Event;
                switch(i)
                {
                    // Each of the four registration events refreshes the cached registration
                    // before raising its event. That refresh can also raise OnAvailableRATChanged
                    // and OnDeviceCurrentProviderIdAvailable first.
                    case MbnRegistrationEventType.OnPacketServiceStateChange:
                        SetRegistration(args.Interface.InterfaceID);
                        if (this.OnPacketServiceStateChange != null)
                        {
                            this.OnPacketServiceStateChange(this, mbbDevice);
                        }
                	break;
		
                    case MbnRegistrationEventType.OnRegisterModeAvailable:
                        SetRegistration(args.Interface.InterfaceID);
                        if (this.OnRegisterModeAvailable != null)
                        {
                            this.OnRegisterModeAvailable(this, mbbDevice);
                        }
                    break;
		
                    case MbnRegistrationEventType.OnRegisterStateChange:
                        SetRegistration(args.Interface.InterfaceID);
                        if (this.OnRegisterStateChange != null)
                        {
                            this.OnRegisterStateChange(this, mbbDevice);
                        }
                    break;

                    case MbnRegistrationEventType.OnSetRegisterModeComplete:
                        SetRegistration(args.Interface.InterfaceID);
                        if (this.OnSetRegisterModeComplete != null)
                        {
                            this.OnSetRegisterModeComplete(this, mbbDevice, args.EventExArgs);
                        }
                    break;
                }
            }
        }

        private void HandleSignalEvents(MbnSignalEventArgs args)
        {
            // The signal is refreshed through SetSignal, which skips devices without a valid SIM,
            // but the event is still raised with whatever signal is cached.
            MbbDevice mbbDevice = GetMbbDevice(args.Interface.InterfaceID);
            if (mbbDevice != null)
            {
                MbnSignalEventType i = args.Event;
                switch(i)
                {
                    case MbnSignalEventType.OnSignalStateChanged:   // only event for MbnSignalEventType
                        SetSignal(mbbDevice.DeviceId);
                        if (this.OnSignalStateChanged != null)
                        {
                            this.OnSignalStateChanged(this, mbbDevice);
                        }
                    break;
                }
            }
        }

        /// <summary>
        /// The reported PIN info is copied, except when a PIN2 operation succeeded: then the type
        /// and state are set to None, so a finished PIN2 action does not leave the device looking
        /// locked. The device is found from the pin manager and its PIN info updated. Its ready
        /// state and PIN-success flag are then read again before the matching completion event is
        /// raised.
        /// </summary>
        private void HandlePinEvents(MbnPinEventArgs args)
        {
            MbbPinInfo newPINInfo = new MbbPinInfo();
            // Example: status 0 with PIN type PIN2 gives None/None. Status 0 with PIN1, or any
            // nonzero status, keeps the reported type and state.
            if ((args.EventExArgs.Status == 0) && (MbnApi.MBN_PIN_TYPE.MBN_PIN_TYPE_PIN2 == args.PinInfo.pinType))
            {
                newPINInfo.UpdatePinType(MbbPinType.None);
                newPINInfo.UpdatePinState(MbnApiPinState.None);
            }
            else
            {
                newPINInfo.SetPINInfo(args.PinInfo);
            }

            MbbDevice mbbDevice = GetMbbDeviceWithCurrentPinInfo(true,args.Pin.GetPinManager(), newPINInfo, args.EventExArgs.Status);
            if (mbbDevice == null)
            {
                return;
            }

            bool fromSimNotInsertedOrUnknownOrOffToOn;
            mbbDevice.UpdateReadyState(mbbDevice.DeviceId, out fromSimNotInsertedOrUnknownOrOffToOn);
            mbbDevice.OnEnterPinSuccess = UpdateOnEnterPinSuccess(mbbDevice.State);

            MbnPinEventType i = args.Event;
            switch(i)
            {
                case MbnPinEventType.OnChangeComplete:
                    if (this.OnPinChangeComplete != null)
                    {
                        this.OnPinChangeComplete(mbbDevice, mbbDevice.PinInfo, args.EventExArgs);
                    }
                    break;

                case MbnPinEventType.OnDisableComplete:
                    if (this.OnPinDisableComplete != null)
                    {
                        // The pin manager is the same COM object as the interface, so the cast
                        // gives the interface id needed for GetPin. The Pin object is refreshed
                        // only when someone subscribes to the event.
                        IMbnInterface mbnInterface = (IMbnInterface)args.Pin.GetPinManager();
                        if (mbnInterface != null)
                        {
                            GetPin(mbnInterface.InterfaceID);
                        }
                        this.OnPinDisableComplete(mbbDevice, mbbDevice.PinInfo, args.EventExArgs);
                    }
                    break;

                case MbnPinEventType.OnEnableComplete:
                    if (this.OnPinEnableComplete != null)
                    {
                        IMbnInterface mbnInterface = (IMbnInterface)args.Pin.GetPinManager();
                        
                        if (mbnInterface != null)
                        {
                            GetPin(mbnInterface.InterfaceID);
                        }

                        this.OnPinEnableComplete(mbbDevice, mbbDevice.PinInfo, args.EventExArgs);
                    }
                    break;

                case MbnPinEventType.OnEnterComplete:
                    if (this.OnPinEnterComplete != null)
                    {
                        this.OnPinEnterComplete(mbbDevice, mbbDevice.PinInfo, args.EventExArgs);
                    }
                    break;

                case MbnPinEventType.OnUnblockComplete:
                    if (this.OnPinUnblockComplete != null)
                    {
                        this.OnPinUnblockComplete(mbbDevice, mbbDevice.PinInfo, args.EventExArgs);
                    }
                    break;
            }

             try
                {
                MbnHelperLogger.Log(TraceLevel.Verbose, "GetPinManager");
                IMbnInterface mbnInterface = (IMbnInterface)args.Pin.GetPinManager();
                }
                catch (Exception ex)
                 {
                MbnHelperLogger.Log(TraceLevel.Error, ex.ToString());
                    ex.GetBaseException();
                 }
        }

        /// <summary>
        /// Finds the device of the pin manager and updates its pin info and ready state.
        /// </summary>
        /// <param name="isPinEvent"></param>
        /// <param name="pinManager"></param>
        /// <returns></returns>
        private MbbDevice GetMbbDeviceWithCurrentPinInfo(bool isPinEvent, IMbnPinManager pinManager, MbbPinInfo mbnPinInfo, int status)
        {
            MbnHelperLogger.Log(TraceLevel.Verbose, "MbbManager:GetMbbDeviceWithCurrentPinInfo:isPinEvent={0};ustatus={1};mbnPinInfo.pinType={2}",
                isPinEvent.ToString(),((uint)status).ToString(),mbnPinInfo.PinType.ToString());

            if (pinManager == null)
            {
                MbnHelperLogger.Log(TraceLevel.Info, "GetMbbDeviceWithCurrentPinInfo: pinManager == null");
                return null;
            }

			IMbnInterface mbnIntf = pinManager as IMbnInterface;
			if (mbnIntf == null) 
			{
                MbnHelperLogger.Log(TraceLevel.Info, "GetMbbDeviceWithCurrentPinInfo: mbnIntf == null");
				return null;
			}

            MbbDevice mbbDevice = GetMbbDevice(mbnIntf.InterfaceID);
            if (mbbDevice == null)
            {
                MbnHelperLogger.Log(TraceLevel.Info, "GetMbbDeviceWithCurrentPinInfo: mbbDevice == null");
                return null;
            }

            // The signed status is read as unsigned so it can be compared with MbnError codes cast
            // to uint.
            uint iUstatus = (uint)status;
            if (mbbDevice.State == MbnApiReadyState.Initialized && mbnPinInfo.PinType == MbbPinType.PIN2)
            {
                MbbPinInfo newPinInfo = new MbbPinInfo();
                newPinInfo.UpdatePinState(MbnApiPinState.None);
                mbbDevice.SetPinInfo(newPinInfo);
                MbnHelperLogger.Log(TraceLevel.Info, "Ignored PIN2 as SIM Accessible");
                return mbbDevice;
            }

            if(iUstatus == (uint)MbnError.E_MBN_SIM_NOT_INSERTED)
            {
                mbbDevice.State = MbnApiReadyState.SimNotInserted;
                return mbbDevice;
            }
            else if (isPinEvent && iUstatus == 0 && (int)mbnPinInfo.PinType == (int)MbnApi.MBN_PIN_TYPE.MBN_PIN_TYPE_NONE) 
            {
                        MbbPinInfo mbbPINInfo = new MbbPinInfo();
						mbbDevice.SetPinInfo(mbbPINInfo);
                        MbnHelperLogger.Log(TraceLevel.Info, "M37216:GetMbbDeviceWithCurrentPinInfo: mbbPINInfo = " + mbbPINInfo.ToString());
						return mbbDevice;
            }


            // PinType is compared with the COM enum's NONE value through int casts, so this test
            // relies on the two enums sharing that numeric value.
            if (mbnPinInfo.PinType == MbbPinType.PIN1 || 
                // NV37216 work around: Nothing in our SDK yet for PIN1
                (int)mbnPinInfo.PinType == (int)MbnApi.MBN_PIN_TYPE.MBN_PIN_TYPE_NONE ||
                // temporarily for R2 to work around Sierra bug, to avoid double PIN Prompt
                (mbbDevice.GetMfr() == Manufacturer.Sierra && mbnPinInfo.PinType ==  MbbPinType.PIN2 &&
                 mbnPinInfo.PinState == MbnApiPinState.Enter))    
            {

                // Gobi spots PUK2 which of course isn't valid
                if (mbnPinInfo.PinState == MbnApiPinState.Enter)
                {
                    mbbDevice.State = MbnApiReadyState.DeviceLocked;
                }
                else if (mbnPinInfo.PinState == MbnApiPinState.Unblock)
                {
                    mbbDevice.State = MbnApiReadyState.DeviceBlocked;
                }
                mbbDevice.SetPinInfo(mbnPinInfo);
                MbnHelperLogger.Log(TraceLevel.Info, "GetMbbDeviceWithCurrentPinInfo: mbbPINInfo = " + mbnPinInfo.ToString());
            }
            else if (mbnPinInfo.PinType == MbbPinType.NetworkPIN && mbnPinInfo.PinState == MbnApiPinState.Enter)
            {
                mbbDevice.State = MbnApiReadyState.DeviceLocked;
            }
				MbnHelperLogger.Log(TraceLevel.Info, "GetMbbDeviceWithCurrentPinInfo NEW:Attempts Remaining=" + mbbDevice.PinInfo.AttemptsRemaining);
            return mbbDevice;
        }

        /// <summary>
        /// A completed PIN-state query updates the device through GetMbbDeviceWithCurrentPinInfo as
        /// a non-PIN event and then raises OnGetPinStateComplete. A new PIN list only starts
        /// another state query; its request id is logged and nothing waits for it here.
        /// </summary>
        private void HandlePinManagerEvents(MbnPinManagerEventArgs args)
        {
            MbnHelperLogger.Log(TraceLevel.Info, "xHandlePINManagerEvents:{0};serialNo={1}", args.Event, args.SerialNo.ToString());

            MbnPinManagerEventType i = args.Event;
            switch(i)
            {
                case MbnPinManagerEventType.OnGetPinStateComplete:

                    MbbPinInfo newPINInfo = new MbbPinInfo();
                    newPINInfo.SetPINInfo(args.PinInfo);

                    MbbDevice mbbDevice = GetMbbDeviceWithCurrentPinInfo(false,
                        args.PinManager,
                        newPINInfo, args.EventExArgs.Status);

                    if (mbbDevice == null)
                    {
                        MbnHelperLogger.Log(TraceLevel.Error, "device was null");
                        break;
                    }

                    if(this.OnGetPinStateComplete != null)
                    {
                        OnGetPinStateComplete(this, mbbDevice, mbbDevice.PinInfo, args.EventExArgs);
                    }
                break;

                case MbnPinManagerEventType.OnPinListAvailable:
                    uint reqId;
                    args.PinManager.GetPinState(out reqId);
                    MbnHelperLogger.Log(TraceLevel.Info, "GetPinState ReqId={0}", reqId.ToString());
                break;
            }
        }

        /// <summary>
        /// Both radio events refresh the cached radio through SetRadio before their public event,
        /// so subscribers read the new state. Events for a device that is not listed are logged and
        /// dropped.
        /// </summary>
        private void HandleRadioEvent(MbnRadioEventArgs args)
        {

            MbnHelperLogger.Log(TraceLevel.Info, "Arrived in HandleRadioEvent");

            MbbDevice mbbDevice = GetMbbDevice(args.Interface.InterfaceID);

            if (mbbDevice == null)
            {
                MbnHelperLogger.Log(TraceLevel.Error, "No MbbDevice when Radio event received");
                return;
            }

            MbnRadioEventType i = args.Event;
            switch (i)
            {
                case MbnRadioEventType.OnRadioStateChange:

                        MbnHelperLogger.Log(TraceLevel.Info, "HandleRadioEvent:OnRadioStateChange");
                        SetRadio(args.Interface.InterfaceID);
                        MbnHelperLogger.Log(TraceLevel.Info, "Called SetRadio");

                        if(OnRadioStateChange != null)
                        {
                            OnRadioStateChange(this, mbbDevice);
                        }
					    MbnHelperLogger.Log(TraceLevel.Info, "Sent Event1");
                    break;

                case MbnRadioEventType.OnSetSoftwareRadioStateComplete:

                        MbnHelperLogger.Log(TraceLevel.Info, "HandleRadioEvent:OnSetSoftwareRadioStateComplete");
                        SetRadio(args.Interface.InterfaceID);
                        MbnHelperLogger.Log(TraceLevel.Info, "Called SetRadio");

                        if(OnSetSoftwareRadioStateComplete != null)
                        {
                            OnSetSoftwareRadioStateComplete(this, mbbDevice, args.EventExArgs);
                        }
					    MbnHelperLogger.Log(TraceLevel.Info, "Sent Event2");
                    break;

                default:
                    MbnHelperLogger.Log(TraceLevel.Info, "HandleRadioEvent:unknown event");
                    break;

            }
        }

		/// <summary>
		/// Events for a device that is not current are logged as unhandled but still dispatched.
		/// This happens when no device was selected at queuing time or the selection changed while
		/// the event waited in the queue. Events from a device that is not listed are dropped.
		/// </summary>
		private void HandleSmsEvent(MbnSmsEventArgs args)
		{
			IMbnInterface mbnInterface = (IMbnInterface)args.Sms;
			MbbDevice mbbDevice = GetMbbDevice(mbnInterface.InterfaceID);

			if (mbbDevice != null)
			{
			    if (mbbDevice.DeviceId != m_CurrentDevice)
			    {
			        MbnHelperLogger.Log(TraceLevel.Info, "Unhandled SMS-Event: " + args.Event.ToString());	
			    }
			    
					
				MbnHelperLogger.Log(TraceLevel.Verbose, "SMS-Event: " + args.Event.ToString());

				MbnSmsEventType i = args.Event;
				switch(i)
				{
					// The SMS manager is always told before the public event is raised, so
					// subscribers see its updated state.
					case MbnSmsEventType.OnSetSmsConfigurationComplete:
						m_mbbSmsManager.OnSetSmsConfigurationComplete(args, mbbDevice);
						if(OnSetSmsConfigurationComplete != null)
						{
							OnSetSmsConfigurationComplete(this, mbbDevice);
						}
					break;

					// After the SMS manager is told about the change, the configuration is queried
					// again through SetSmsConfiguration before subscribers hear of it.
					case MbnSmsEventType.OnSmsConfigurationChange:
						m_mbbSmsManager.OnSmsConfigurationChange(args, mbbDevice);
                        m_mbbSmsManager.OnSmsConfigurationChange(args, mbbDevice);

					    // register/ deregister from storage notifications
                        SetSmsConfiguration(mbbDevice.DeviceId);

						if(OnSmsConfigurationChange != null)
						{
							OnSmsConfigurationChange(this, mbbDevice);
						}
					break;

					case MbnSmsEventType.OnSmsDeleteComplete:
						m_mbbSmsManager.OnSmsDeleteComplete(args, mbbDevice); 
						if(OnSmsDeleteComplete != null)
						{
							OnSmsDeleteComplete(this, mbbDevice, args.EventExArgs, args.SmsEventExArgs);
						}
					break;

					case MbnSmsEventType.OnSmsNewClass0Message:
						m_mbbSmsManager.OnSmsNewClass0Message(args, mbbDevice);
						if(OnSmsNewClass0Message != null)
						{
							OnSmsNewClass0Message(this, mbbDevice);
						}
					break;

					case MbnSmsEventType.OnSmsReadComplete:
                        
                        // depends on device instance for completion flag
                        mbbDevice.OnReadSmsComplete(args.EventExArgs.RequestId);   
                        // The device's read-completion flag is set before the SMS manager
                        // processes the result, which matches the existing note about its
                        // dependence on the device.
                        m_mbbSmsManager.OnSmsReadComplete(args, mbbDevice);
						if(OnSmsReadComplete != null)
						{
							OnSmsReadComplete(this, mbbDevice, args.EventExArgs, args.SmsEventExArgs);
						}
					break;

					case MbnSmsEventType.OnSmsSendComplete:
						m_mbbSmsManager.OnSmsSendComplete(args, mbbDevice); 
						if(OnSmsSendComplete != null)
						{
							OnSmsSendComplete(this, mbbDevice, args.EventExArgs, args.SmsEventExArgs);
						}
					break;

					// Status changes only raise the public event; the SMS manager is not involved.
					case MbnSmsEventType.OnSmsStatusChange:
						if(OnSmsStatusChange != null)
						{
							OnSmsStatusChange(this, mbbDevice);
						}
					break;
				} 
			}
		}

        /// <summary>
        /// The vendor operation is the same COM object as the interface and gives the device id. A
        /// null object or a device that is not listed ends the handling without a log.
        /// </summary>
        private void HandleVendorSpecificEvent(MbnVendorSpecificEventArgs args)
        {
            IMbnInterface mbnInterface = (IMbnInterface)args.VendorOperation;
            if (mbnInterface == null)
            {
                return;
            }

            MbbDevice mbbDevice = GetMbbDevice(mbnInterface.InterfaceID);
            if (mbbDevice == null)
            {
                return;
            }

            MbnVendorSpecificEventType i = args.Event;
            switch(i)
            {
                case MbnVendorSpecificEventType.OnEventNotification:
                    if (OnEventNotification != null)
                    {
                        OnEventNotification(this, mbbDevice, args.VendorSpecificData, args.EventExArgs);
                    }
                    break;

                case MbnVendorSpecificEventType.OnSetVendorSpecificComplete:
                    if (OnSetVendorSpecificComplete != null)
                    {
                        OnSetVendorSpecificComplete(this, mbbDevice, args.VendorSpecificData, args.EventExArgs);
                    }
                    break;
            }
        }

    #endregion

        #region Send / Update Events

        /// <summary>
        /// Called by other classes on their own thread, not on the event thread. A null connection
        /// raises nothing.
        /// </summary>
        internal void HandleOnConnectingFailure(MbbConnection connection)
        {
            if (connection != null)
            {
                if (this.OnConnectingFailure != null)
                {
                    this.OnConnectingFailure(this, connection);
                }
            }
        }

        internal void HandleOnDisconnectingFailure(MbbConnection connection)
        {
            if (connection != null)
            {
                if (this.OnDisconnectingFailure != null)
                {
                    this.OnDisconnectingFailure(this, connection);
                }
            }
        }

        /// <summary>
        /// Logs and forwards the device id and request id unchanged; called by other classes on
        /// their own thread.
        /// </summary>
        internal void SendOnUpdateReadSmsHandler(string deviceId, uint requestId)
        {
            MbnHelperLogger.Log(TraceLevel.Info, "MbbManager OUT:OnUpdateReadSmsHandler:DevId={0};ReqId={1}", deviceId, requestId.ToString());
            if(OnUpdateReadSmsHandler != null)
            {
                OnUpdateReadSmsHandler(this, deviceId, requestId);
            }
        }

        #endregion

    #region Member fields

        // Modem interface manager
        private IMbnInterfaceManager m_MbnInterfaceManager = null;

        // Modem connection manager
        private IMbnConnectionManager m_MbnConnectionManager = null;

        // Connection profile manager
        private IMbnConnectionProfileManager m_MbnConnectionProfileManager = null;

        /// <summary>
        /// These three are the COM managers viewed as connection-point containers; they are passed
        /// only to MbbEventAttachDetach.
        /// </summary>
        private IConnectionPointContainer m_InterfaceManagerCPC = null;

        private IConnectionPointContainer m_ConnectionManagerCPC = null;

        private IConnectionPointContainer m_ConnectionProfilManagerCPC = null;

        // Mbb Helpers
        private MbbEventHandler m_mbbEventHandler = null;

        private MbbEventAttachDetach m_mbbEventAttachDetach = null;

        /// <summary>
        /// All synchronous device queries in this class go through this library; it is built with
        /// the interface manager and this instance.
        /// </summary>
        private MbbFunctionLib m_mbbFunctionLib = null;

        private MbbProfileHelper m_mbbProfileHelper = null;

        private MbbSmsManager m_mbbSmsManager = null;

        private MbbDevServicesManager mbbDevServicesManager = null; 

        // Device selection
        private String m_CurrentDevice = null;


        // Event related
        private Queue<EventArgs> m_EventQueue = null;
        /// <summary>
        /// Signalled by EventQueueAdd and waited on by the queue thread with a 5000 ms timeout.
        /// </summary>
        private AutoResetEvent m_EventQueueEvent = null;
        /// <summary>
        /// Guards every access to m_EventQueue, both by COM callbacks and by the queue thread.
        /// </summary>
        private object m_EventQueueLock = null;
        /// <summary>
        /// Started once in init and never stopped; the reference is only kept.
        /// </summary>
        private Thread m_EventQueueThread = null;


        /// <summary>
        /// Holds the raw COM error code, cast from the exception's ErrorCode; device removal sets
        /// it back to E_MBN_OK.
        /// </summary>
        private MbnError m_LastReportedError = MbnError.E_MBN_OK;


        // If the OS is Windows 7 or later, we can deploy
        private bool m_OSOK = false;

        // Ignore SMS events equals true
        private bool ignoreSms = false;

    #endregion

    }
}
