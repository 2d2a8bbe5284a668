namespace Galrotro.Jalnetia.Mbnsdk {
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Linq;
	using System.Text;

	using MbnHelper;
	using MbnsdkWinRtWrapper;
	using Galrotro.Jalnetia.Contracts;

	/// <summary>
	/// Class which interfaces with an external adapter or with the inbuilt modem
	/// </summary>
	internal class JalnetiaDevice : IJalnetiaGsmDevice, IDisposable
	{
		private JalnetiaDeviceDescription m_description;        //Description of the external adapter
        private JalnetiaDeviceStatus m_Status;                  //The status of the external adapter
        private readonly MbbDevice m_mbbDevice;
        private MbnWrapper m_mbnWrapper;
        private RadioAccessPreference rap;
        private IDeviceBehaviour deviceBehaviour;
        private readonly MbnCallsManager mbnCallsManager;
        private JalnetiaSim internalSim;
        private bool m_disposed;                            //Flag for Idisposable
		/// <summary>
		/// Cached value to detect a change in connection state
		/// </summary>
		private JalnetiaConnectionState m_old_ConnectionState;
        private DevServWrapper devServWrapper;
		private WinRtApisWrapper winRtApisWrapper;
		private ConnectRetry connectRetry;
		/// <summary>
		/// Event handler for the selected radio access preference has changed
		/// </summary>		
		public event JalnetiaActionWithResult<JalnetiaRadioAccessPreference> OnSelectedRadioAccessPreference;

		/// <summary>
		/// Event handler for the network selection mode has changed Automatic/manual
		/// </summary>		
		public event Action<IJalnetiaRequestResult> OnOperatorSelection;

		/// <summary>
		/// Event handler for the sim change notifications
		/// </summary>
		public event Action<IJalnetiaSim> OnSim;

		/// <summary>
		/// Event handler for connection notifications
		/// Could be called after Connect action by user
		/// or by System itself
		/// </summary>
		public event Action<IJalnetiaRequestResult> OnConnect;

		/// <summary>
		/// Event handler for disconnection notifications
		/// Could be called after Disconnect action by user
		/// or by System itself
		/// </summary>
		public event Action<IJalnetiaRequestResult> OnDisconnect;

		/// <summary>
		/// Even handler for software enable notifications
		/// </summary>
		public event Action<IJalnetiaRequestResult> OnSetSoftwareEnabled;

		/// <summary>
		/// Event handler for available network notifications
		/// </summary>
		public event JalnetiaActionWithResult<IList<IJalnetiaNetworkDescription>> OnQueryAvailableNetworks;

		/// <summary>
		/// Event handler for a new network notification
		/// </summary>
		public event Action<IJalnetiaNetwork> OnNetwork;

		/// <summary>
		/// Event handler for device status notifications
		/// </summary>
		public event Action<JalnetiaDeviceStatus> OnStatusChange;

		/// <summary>
		/// Event handler for network registration status notifications
		/// </summary>
		public event Action<JalnetiaNetworkRegistrationStatus> OnNetworkRegistrationStatus;

		/// <summary>
		/// Setup up the requestId of Setting Operator selection to true while Default setting to false to identify the events fired are due to setting of Operator
		/// selection or setting of Default selection
		/// </summary>
        private readonly Dictionary<int,bool> m_IsSetOperatorCall = new Dictionary<int, bool>(); 

        /// <summary>
        /// List of SMS received on the phone
        /// </summary>
        private List<WinRtSmsText> smsIn = new List<WinRtSmsText>();

        /// <summary>
		/// Constructor to be used by the wrapper class
		/// </summary>
		/// <param name="mbbDevice"></param>
		internal JalnetiaDevice(MbbDevice mbbDevice, MbnWrapper wrapper, WinRtApisWrapper winRtWrapper, ConnectRetry connectRetry)
        {
            m_mbbDevice = mbbDevice;
            m_mbnWrapper = wrapper;
            winRtApisWrapper = winRtWrapper;
            this.connectRetry = connectRetry;
            mbnCallsManager = MbnCallsManager.GetObject();
            Init();

        }

        /// <summary>
        /// Sets the selected RadioAccessPreference
        /// </summary>
        /// <param name="ratPreference">preference</param>
        public void SetSelectedRadioAccessPreference(JalnetiaRadioAccessPreference ratPreference, object state)
        {
            if (m_mbbDevice == null)
            {
                JalnetiaLogger.Log(TraceLevel.Error, "SetSelectedRadioAccessPreference:Internal device is null");
                return;
            }

            if (string.IsNullOrEmpty(m_mbbDevice.DeviceId))
            {
                JalnetiaLogger.Log(TraceLevel.Error, "SetSelectedRadioAccessPreference:Internal deviceId is nullOrEmpty");
                return;
            }

            if (rap == null)
            {
                JalnetiaLogger.Log(TraceLevel.Error, "SetSelectdRadioAccessPreference:this.rap is null");
                return;
            }
            JalnetiaLogger.Log(TraceLevel.Info, "JALNETIA IN:SetSelectedRadioAccessPreference({0});DeviceId={1}", ratPreference.ToString(), m_mbbDevice.DeviceId);

            //save current selection
            rap.SetSelectedRadioAccessPreference(ratPreference, state, m_mbbDevice);

        }

		/// <summary>
		/// Sets the network operator selection mode
		/// </summary>
		/// <param name="mode">The operator selection mode</param>
		/// <param name="plmn">Mobile country code for desired operator, only applies when mode is set in manual mode, when in automatic mode set this parameter to NULL</param>
		public void SelectOperator(JalnetiaOperatorSelectionMode mode, string plmn, object state)
		{
			// plmn is required only in Manual mode, where callers must pass a valid numeric PLMN.
			if (state == null || (mode == JalnetiaOperatorSelectionMode.Manual && plmn == null))
			{
				throw new ArgumentNullException("pkmn or state");
			}

			if (mode == JalnetiaOperatorSelectionMode.Manual && string.IsNullOrEmpty(plmn))
			{
				throw new ArgumentException("plmn-1");
			}

			if (mode == JalnetiaOperatorSelectionMode.Manual && !IsplmnValid(plmn))
			{
				throw new ArgumentException("plmn-2");
			}

			if (!(mode == JalnetiaOperatorSelectionMode.Automatic || mode == JalnetiaOperatorSelectionMode.Manual))
			{
				throw new ArgumentException("mode=" + mode);
			}

            using (MbnTracer tracer = new MbnTracer("mode=" + mode + ", plmn=" + plmn)) 
            {
                if (m_mbbDevice == null)
                {
                    tracer.Verbose("m_mbbDevice=null");
                    return;
                }

                if (m_mbbDevice.Registration == null)
                {
                    tracer.Verbose("m_mbbDevice.Registration=null");
                    return;
                }

                MbbRegisterMode registerMode = MbbRegisterMode.None;
                string operatorPlmn = null;
                MbnApiDataClass dataClass = MbnApiDataClass.Unknown;
                //default dataclass value for automatic
                if (mode == JalnetiaOperatorSelectionMode.Automatic)
                {
                    registerMode = MbbRegisterMode.Automatic;
                    operatorPlmn = null;
                    // Automatic mode passes no PLMN and allows Edge, Umts and Lte together. Manual
                    // mode leaves the data class Unknown.
                    dataClass = MbnApiDataClass.Edge | MbnApiDataClass.Umts | MbnApiDataClass.Lte;
                }
                else
                {
                    registerMode = MbbRegisterMode.Manual;
                    operatorPlmn = plmn;
                }

                // A non-zero return is the request id for the asynchronous call, and zero means
                // the call failed at once. The id is registered with the calls manager and marked
                // true in m_IsSetOperatorCall so FireOnSetRegisterModeComplete reports it as an
                // operator selection.
                ulong rc = m_mbbDevice.Registration.SetRegisterMode(registerMode, operatorPlmn, dataClass, m_mbbDevice.DeviceId);
                if (rc != 0)
                {
                    //set the mbn call assuming the caller never wants radio access preference
                    mbnCallsManager.mbnCall((int)rc, MbnCallsManager.RequestName.Unknown, state);
                    // Dictionary.Add throws if the same request id is still pending from an
                    // earlier call.
                    m_IsSetOperatorCall.Add((int)rc, true);
                }
                else
                {
                    tracer.Info("SetRegisterMode failed");
                    //send event asynchronously that is failed
                    JalnetiaRequestResult res = new JalnetiaRequestResult(state, JalnetiaError.Internal);
                    FireOnSelectOperator(res);
                }
            }
        }

		/// <summary>
		/// Get the supported RadioAccessPreferences
		/// </summary>
		/// <returns>Collection of JalnetiaRadioAccessPreference</returns>
		public JalnetiaRadioAccessPreference SupportedRadioAccessPreferences
		{
			get
			{
				if (rap == null)
				{
					//No Radio Access Preference object then do default
					JalnetiaLogger.Log(TraceLevel.Error, "RadioAccessPreference null");
					return JalnetiaRadioAccessPreference.Automatic;
				}
				JalnetiaRadioAccessPreference rat = rap.SupportedRadioAccessPreferences;
				JalnetiaLogger.Log(TraceLevel.Info, "JALNETIA OUT: SupportedRadioAccessPreferences.get={0}",rat.ToString());
				return rat;
			}
		}
		/// <summary>
		/// Gets the selected RadioAccessPreference
		/// Ideally can only select from the SupportedRadioAccessPreferences.
		/// it will return use the first element from this list if the user tries to set a 
		/// preference that is not supported.
		/// </summary>
		public JalnetiaRadioAccessPreference SelectedRadioAccessPreference
		{
			get
			{
				if (rap == null)
				{
					//No Radio Access Preference object then do default
					JalnetiaLogger.Log(TraceLevel.Error, "RadioAccessPreference null");
					return JalnetiaRadioAccessPreference.Automatic;
				}
				JalnetiaRadioAccessPreference pref = rap.SelectedRadioAccessPreference;
				JalnetiaLogger.Log(TraceLevel.Info, "JALNETIA OUT:SelectedRadioAccessPreference.get={0}", pref.ToString());
				return pref;
			}
		}
		/// <summary>
		/// Get the SIM of this device or null if no SIM is present
		/// </summary>
		public IJalnetiaSim Sim
		{
			get
			{
                JalnetiaSim sim = InternalSim;
                JalnetiaLogger.Log(TraceLevel.Info, "JALNETIA OUT:Sim={0}", sim == null ? "NULL" : sim.ToString());
				return sim;
			}
		}

        /// <summary>
        /// The SimNotInserted state drops the cached SIM on every read, so a SIM removed after Init
        /// is no longer returned. Once cleared, it is not recreated here.
        /// </summary>
        internal JalnetiaSim InternalSim
        {
            get
            {
                if (m_mbbDevice.State == MbnApiReadyState.SimNotInserted)
                {
                    JalnetiaLogger.Log(TraceLevel.Info, "State is SimNotInserted, return null for InternalSIM");
                    internalSim = null;
                }

                if (internalSim != null)
                {
                    // Each read refreshes the remaining PIN attempts from the device.
                    internalSim.UpdateAttemptsFromPinInfo();
                }

                return internalSim;
            }
        }

		/// <summary>
		/// Get the phonebook for the device that was used to create this object
		/// </summary>
		public IJalnetiaPhonebook Phonebook { get; internal set; }

        /// <summary>
        /// Get the SIM Toolkit for the device that was used to create this object
        /// </summary>
        public IJalnetiaSimToolkit SimToolKit { get; internal set; }

        /// <summary>
        /// Event handler for the phonebook has been refreshed
        /// </summary>		
        public event Action<IJalnetiaPhonebook> OnPhonebook;

		/// <summary>
		/// Get OperatorSelectionMode
		/// </summary>
		public JalnetiaOperatorSelectionMode OperatorSelectionMode
		{
			get
			{
				JalnetiaOperatorSelectionMode ret = JalnetiaOperatorSelectionMode.Automatic;

				if (m_mbbDevice != null && m_mbbDevice.Registration != null 
					&& m_mbbDevice.Registration.RegisterMode == MbbRegisterMode.Manual)
				{
					ret = JalnetiaOperatorSelectionMode.Manual;
				}

				JalnetiaLogger.Log(TraceLevel.Info, "JALNETIA OUT: OperatorSelectionMode={0}", ret);
				return ret;		
			}
		}

		/// <summary>
		/// Get the physical location this device is attached to
		/// </summary>
		public IJalnetiaLocation Location { get; private set; }

		/// <summary>
		/// Get the device description of this adapter
		/// </summary>
		public IJalnetiaDeviceDescription Description
		{
			get
			{
                JalnetiaLogger.Log(TraceLevel.Info, "JALNETIA OUT:DeviceDescription={0}", m_description);
                return m_description;
			}
		}

		/// <summary>
		/// Get the hardware status of the adapter
		/// </summary>
		public JalnetiaDeviceStatus Status
		{
			get
			{
                GetJalnetiaStatus();
                JalnetiaLogger.Log(TraceLevel.Info, "JALNETIA OUT:DeviceStatus={0}", m_Status);
                return m_Status;            
            }
		}

		/// <summary>
		/// What type of connectivity Module does this device support
		/// </summary>
		public JalnetiaDeviceConnectivity ConnectivityType { get; private set; }

		/// <summary>
		/// Any elevated rights required
		/// </summary>
		public IList<IJalnetiaFunctionDescription> ElevatedRightsRequired { get; internal set; }

		/// <summary>
		/// Get the driver information of the adapter
		/// </summary>
		public IList<IJalnetiaDriverInfo> DriverInfoList { get; internal set; }

		/// <summary>
		/// Description of the firmware
		/// </summary>
		public string FirmwareVersion
		{
			get 
			{
                string firmwarwVersion = string.Empty;

				if (m_mbbDevice != null && m_mbbDevice.Capabilities != null)
				{
					firmwarwVersion = m_mbbDevice.Capabilities.FirmwareInfo;
				}
				return firmwarwVersion;
			}			
		}

		/// <summary>
		/// Get the current network this adapter is connected to
		/// </summary>
		public IJalnetiaNetwork Network
		{
			get 
			{                
                // Returns null instead of a network object that is not valid.
                if (InternalNetwork.IsValid())
                {
                    return InternalNetwork;
                }

                // if there is no internet->no ssid
                JalnetiaLogger.Log(TraceLevel.Info, "IJalnetiaDevice.Network.get(): return NULL");
                return null;			
			}			
		}

        internal JalnetiaNetwork InternalNetwork { get; private set; }

        private JalnetiaSmsHandler internalSmsHandler;

        internal JalnetiaSmsHandler InternalSmsHandler
        {
            get { return internalSmsHandler; }
            private set { internalSmsHandler = value; }
        }

        private JalnetiaSmsHandlerWinRt internalRtSmsHandler;

        internal JalnetiaSmsHandlerWinRt InternalRtSmsHandler
        {
            get { return internalRtSmsHandler; }
            private set { internalRtSmsHandler = value; }
        }

        internal List<WinRtSmsText> SmsIn
        {
            get { return smsIn; }
            set { smsIn = value; }
        }

        internal bool HasNewSmsIn()
        {
            foreach (WinRtSmsText smsText in smsIn)
            {
                if (smsText.MsgStatus == WinRtSmsStatus.NEW)
                {
                    return true;
                }
            }
            return false;
        }

        public IJalnetiaSmsHandler SmsHandler
        {
            get
            {
                //WinRT SmsHandler takes priority over the sms handler unless it doesn't exist
                if (internalRtSmsHandler != null)
                {
                    return internalRtSmsHandler;
                }
                return internalSmsHandler;
            }
        }

        /// <summary>
        /// Get AT Command Service provider
        /// </summary>
        public IJalnetiaAtCommands AtPassThrough { get; internal set; }

        /// <summary>
        /// Get USSD Command provider
        /// </summary>
        public IJalnetiaUssdCommands UssdPassThrough { get; internal set; }

        internal bool IsDevServInitialised
        {
            get { return devServWrapper != null && devServWrapper.DevServInitialised; }
        }

        /// <summary>
        /// Creation order matters. An existing AT port wrapper gives AT based Phonebook and USSD
        /// and stops here. Otherwise device services may supply the phonebook, and WinRT supplies
        /// USSD only if none exists yet. Nothing is created until the SIM is accessible.
        /// </summary>
        internal void CreateJalnetiaObjects()
        {
            JalnetiaLogger.Log(TraceLevel.Info, "JalnetiaDevice.CreateJalnetiaObjects Ussd={0};Phonebook={1}",  UssdPassThrough==null?"NULL":"NOT NULL", Phonebook == null ? "NULL" : "NOT NULL");
            // Returns early only when both objects already exist, so a missing phonebook is
            // retried on a later SIM accessible event.
            if (UssdPassThrough != null && Phonebook != null)
            {
                JalnetiaLogger.Log(TraceLevel.Info, "Ussd & Pb objects already exist");
                return;
            }

            //If port/AT wrapper is not started, try to start it
            if (AtPassThrough == null)
            {
                JalnetiaLogger.Log(TraceLevel.Info, "AtPassThrough is null, try StartPortWrapper");
                // Failure to start the port wrapper is logged and ignored, and creation continues
                // with the other providers.
                try
                {
                    DeviceRecognition.StartPortWrapper(this);
                }
                catch (Exception ex)
                {
                    JalnetiaLogger.Log(TraceLevel.Info, ex.ToString());
                }
            }

            JalnetiaLogger.Log(TraceLevel.Info, "Passed attempt to start PortWrapper; AtPassThrough=" + (AtPassThrough == null ? "NULL" : "NOT NULL"));

            if (InternalSim == null)
            {
                JalnetiaLogger.Log(TraceLevel.Info, "InternalSIM null, quit CreateJalnetiaObjects");
                return;
            }

            if (internalSim.Status != JalnetiaSimStatus.Accessible)
            {
                //Wait till the SIM is accessible
                JalnetiaLogger.Log(TraceLevel.Info, "Wait for SIMAccessible, no Pbk, STK or USSD yet");
                return;
            }

            if (AtPassThrough != null)
            {
                Phonebook = new JalnetiaPhonebook();
                UssdPassThrough = new JalnetiaUssdCommands();
                JalnetiaLogger.Log(TraceLevel.Info, "Created AT command Phonebook+USSD");
                return;
            }

            if (IsDevServInitialised)
            {
                CreateJalnetiaDSObjects();
            }

            // Create JalnetiaUssdWinRt object from winRT wrapper via DCT if possible- see http://msdn.microsoft.com/en-us/library/windows/desktop/dn280437%28v=vs.85%29.aspx
            // Make sure the Ussd Command objects doesn't exist yet
            if (WinRtApisWrapper.AreWinRtApisAvailable() && UssdPassThrough == null)
            {
                UssdPassThrough = new JalnetiaUssdWinRt(winRtApisWrapper);
                JalnetiaLogger.Log(TraceLevel.Info, "Created JalnetiaUssdWinRt object & wrapper");
            }
        }

        internal void CreateJalnetiaDSObjects()
        {
            JalnetiaLogger.Log(TraceLevel.Info, "JalnetiaDevice.CreateJalnetiaDSObjects");
            try
            {
                if (this.devServWrapper == null || !this.devServWrapper.DevServInitialised)
                {
                    return;
                }

                JalnetiaLogger.Log(TraceLevel.Info, "Phonebook=" + (Phonebook == null ? "NULL" : "NOT NULL")
                    + ";SimToolkit=" + (SimToolKit == null ? "NULL" : "NOT NULL"));

                string created = string.Empty;

                // The phonebook is created only when device services report phonebook support. Its
                // configuration is requested right after creation.
                if (Phonebook == null && m_mbbDevice.IsPhonebookDevServAvailable())
                {
                    Phonebook = new JalnetiaDSPhonebook(this.devServWrapper, m_mbbDevice.Capabilities.DeviceId);
                    created += "JalnetiaDSPhonebook+";
                    this.devServWrapper.GetPbConfigInfo();
                }

                // Only a name is recorded here, and SimToolKit is not assigned.
                if (SimToolKit == null && m_mbbDevice.IsSimTKDevServAvailable())
                {
                    created += "JalnetiaDSSimToolkit";
                }

                JalnetiaLogger.Log(TraceLevel.Info, "Created:" + created);
            }
            catch(Exception e)
            {
                JalnetiaLogger.Log(TraceLevel.Error, e.ToString());
            }

        }

		/// <summary>
		/// Connect to the internet
		/// </summary>
		/// <returns></returns>
		public void Connect(object state)
		{
			if (state == null)
			{
				throw new ArgumentNullException("state", "JalnetiaDevice.Connect");
			}

			using (MbnTracer tracer = new MbnTracer()) 
            {
                if (m_mbbDevice == null)
                {
                    tracer.Verbose("m_mbbDevice=null");
                    return;
                }

                if (m_mbnWrapper == null)
				{
					JalnetiaLogger.Log(TraceLevel.Error, "MbnWrapper is null, many problems will follow");
					return;					
				}
                // When the device ids do not match, a failure is reported and no connection is
                // attempted.
                if (!m_mbnWrapper.IsSelectedDevice(m_mbbDevice.DeviceId))
                {
                    JalnetiaLogger.Log(TraceLevel.Error, "Connect fails,DeviceIds don't match");
                    FireOnConnectFail(state);
                    return;
                }

                MbbProfile profile = m_mbbDevice.DefaultProfile;
                // A non-zero rc is the request id, and the result arrives later through the calls
                // manager. Zero means the request failed immediately, and the failure is reported
                // asynchronously.
                ulong rc = m_mbbDevice.Connection.Connect(profile);
                if (rc != 0)
                {
                    mbnCallsManager.mbnCall((int)rc, MbnCallsManager.RequestName.Unknown, state);
                }
                else
                {
                    JalnetiaLogger.Log(TraceLevel.Info, "Connect failed");
                    FireOnConnectFail(state);
                }
            }
		}
		private void FireOnConnectFail(object state)
		{
			//send event asynchronously that is failed
			JalnetiaRequestResult jalnetiaRequestResult = new JalnetiaRequestResult(state, JalnetiaError.ConnectFailed);
			JalnetiaLogger.Log(TraceLevel.Info, "JALNETIA OUT:OnConnect:result:{0}", jalnetiaRequestResult.ToString());

			DelegateHandler.AsyncInvoke<IJalnetiaRequestResult>(OnConnect, jalnetiaRequestResult);

		}

        /// <summary>
        /// Connect to the internet using apn-only
        /// </summary>
        /// <returns></returns>
        public void Connect(string apn,object state)
        {
            if (state == null || apn == null)
			{
				throw new ArgumentNullException("state or apn");
			}

			if (string.IsNullOrEmpty(apn))
			{
				throw new ArgumentException("apn");
			}

            using (MbnTracer tracer = new MbnTracer("apn=" + apn))
            {
                if (m_mbbDevice == null)
                {
                    tracer.Verbose("m_mbbDevice=null");
                    return;
                }

                // Connecting by APN overwrites the default profile with that APN and empty
                // credentials, and creates the profile if none exists.
                MbbProfile profile = m_mbbDevice.DefaultProfile;
                if (profile == null)
                {
                    profile = m_mbbDevice.CreateProfile(apn, string.Empty, string.Empty, MbbSecurityType.Unknown, true);
                }
                else
                {
                    profile.Update(apn, string.Empty, string.Empty, MbbSecurityType.Unknown, true);
                }

                ulong rc = m_mbbDevice.Connection.Connect(profile);

                if (rc != 0)
                {
                    mbnCallsManager.mbnCall((int)rc, MbnCallsManager.RequestName.Unknown, state);
                }
                else
                {
                    tracer.Warning("Connect failed");
                    JalnetiaRequestResult jalnetiaRequestResult = new JalnetiaRequestResult(state, JalnetiaError.ConnectFailed);

                    //Log out bound event
                    JalnetiaLogger.Log(TraceLevel.Info, "JALNETIA OUT:OnConnect:result:{0}",jalnetiaRequestResult.ToString());

                    //send event asynchronously that is failed
                    DelegateHandler.AsyncInvoke<IJalnetiaRequestResult>(OnConnect, jalnetiaRequestResult);
                }
            }
        }

        public void Connect(IJalnetiaProfile profile, object state)
        {
            if (state == null || profile == null)
            {
                throw new ArgumentNullException("state or profile");
            }

            if (string.IsNullOrEmpty(profile.Apn))
            {
                throw new ArgumentException("profile.Apn");
            }

            using (MbnTracer tracer = new MbnTracer("profile=" + profile.ToString()))
            {
                if (m_mbbDevice == null)
                {
                    tracer.Verbose("m_mbbDevice=null");
                    return;
                }

                MbbProfile mbnProfile = m_mbbDevice.DefaultProfile;
                if (mbnProfile == null)
                {
                    mbnProfile = m_mbbDevice.CreateProfile(profile.Apn, profile.User, profile.Password, TranslateProfileSecurity(profile.Security), true);
                }
                else
                {
                    // Updating an existing profile passes the caller's Security value as well.
                    mbnProfile.Update(profile.Apn, profile.User, profile.Password, TranslateProfileSecurity(profile.Security), true);
                }

                ulong rc;
                // If Connection is null, execution falls through to the failure path below, so
                // OnConnect still reports ConnectFailed.
                if (m_mbbDevice.Connection != null)
                {
                    rc = m_mbbDevice.Connection.Connect(mbnProfile);
                    if (rc != 0)
                    {
                        mbnCallsManager.mbnCall((int)rc, MbnCallsManager.RequestName.Unknown, state);
                        return;
                    }
                }
                else
                {
                    tracer.Warning("Connection is null");
                }

                tracer.Warning("Connect failed");
                JalnetiaRequestResult jalnetiaRequestResult = new JalnetiaRequestResult(state, JalnetiaError.ConnectFailed);

                //Log out bound event
                JalnetiaLogger.Log(TraceLevel.Info, "JALNETIA OUT:OnConnect:result:{0}", jalnetiaRequestResult.ToString());

                //send event asynchronously that is failed
                DelegateHandler.AsyncInvoke<IJalnetiaRequestResult>(OnConnect, jalnetiaRequestResult);
            }
        }

		/// <summary>
		/// Disconnect from the internet
		/// </summary>
		/// <returns></returns>
		public void Disconnect(object state)
		{
			if (state == null)
			{
				throw new ArgumentNullException("state", "JalnetiaDevice.Disconnect");
			}

            using (MbnTracer tracer = new MbnTracer()) 
            {
                if (m_mbbDevice == null)
                {
                    tracer.Verbose("m_mbbDevice=null");
                    return;
                }

                ulong rc = m_mbbDevice.Connection.Disconnect();
                if (rc != 0)
                {
                    mbnCallsManager.mbnCall((int)rc, MbnCallsManager.RequestName.Unknown, state);
                }
                else
                {
                    tracer.Warning("Disconnect failed");
                    // A failed disconnect is reported with the ConnectFailed error code.
                    JalnetiaRequestResult jalnetiaRequestResult = new JalnetiaRequestResult(state, JalnetiaError.ConnectFailed);
                    //Log out bound event
                    JalnetiaLogger.Log(TraceLevel.Info, "JALNETIA OUT:OnDisconnect:result:{0}", jalnetiaRequestResult.ToString());

                    //send event OnDisconnect failed
                    DelegateHandler.AsyncInvoke<IJalnetiaRequestResult>(OnDisconnect, jalnetiaRequestResult);
                }
            }
		}       

		/// <summary>
		/// This method is usually called after disabling hardware radio (for example before going to
		/// flight mode. It switches software on or off.
		/// </summary>
		/// <param name="enable"></param>
		/// <returns></returns>
		public void SetSoftwareEnabled(bool enable, object state)
		{
            using (MbnTracer tracer = new MbnTracer("enable=" + enable))
            {
                if (m_mbbDevice == null)
                {
                    tracer.Info("m_mbbDevice=null");
                    return;
                }

                // Zero means failure for either radio direction. The enable and disable requests
                // are registered under different request names so their completions can be told
                // apart. On failure only a warning is traced and OnSetSoftwareEnabled is not
                // raised.
                ulong rc = 0;
                if (enable)
                {
                    rc = m_mbbDevice.Radio.SetSoftwareRadioState(MbnApiRadio.On);
                    if (rc != 0)
                    {
                        mbnCallsManager.mbnCall((int)rc, MbnCallsManager.RequestName.SetSoftwareRadioStateEnable, state);
                    }
                }
                else
                {
                    rc = m_mbbDevice.Radio.SetSoftwareRadioState(MbnApiRadio.Off);
                    if (rc != 0)
                    {
                        mbnCallsManager.mbnCall((int)rc, MbnCallsManager.RequestName.SetSoftwareRadioStateDisable, state);
                    }
                }

                if (rc == 0)
                {
                    tracer.Warning("SetSoftwareRadioState failed");
                }
            }
		}

		/// <summary>
		/// Method to scan for available networks
		/// </summary>
		/// <returns></returns>
		public void QueryAvailableNetworks(object state)
		{
			if (state == null)
			{
				throw new ArgumentNullException("state", "JalnetiaDevice.QueryAvailableNetworks");
			}

            using (MbnTracer tracer = new MbnTracer())
            {
                if (m_mbbDevice == null)
                {
                    tracer.Verbose("m_mbbDevice=null");
                    return;
                }


                // When the scan fails immediately only a warning is traced, and
                // OnQueryAvailableNetworks is not raised for this state.
                ulong rc = 0;
                rc = m_mbbDevice.ScanNetwork();

                if (rc != 0)
                {
                    mbnCallsManager.mbnCall((int)rc, MbnCallsManager.RequestName.Unknown, state);
                }
                else
                {
                    tracer.Warning("ScanNetwork failed");
                }
            }
		}	
		/// <summary>
		/// Get the network registration status- home, roaming, etc.
		/// </summary>
		/// <returns>JalnetiaNetworkRegistrationStatus of the network</returns>
		public JalnetiaNetworkRegistrationStatus NetworkRegistrationStatus
        {
			get
			{
				JalnetiaNetworkRegistrationStatus ret = JalnetiaNetworkRegistrationStatus.Unknown;
				if (m_mbbDevice == null)
				{
					JalnetiaLogger.Log(TraceLevel.Info, "NetworkRegistrationStatus: m_mbbDevice=null");
				}
				else if (m_mbbDevice.Registration == null)
				{
					JalnetiaLogger.Log(TraceLevel.Info, "NetworkRegistrationStatus: m_mbbDevice.Registration=null");
				}
				else
				{
					// Partner and Roaming are both reported as Home, and None and Deregistered
					// both map to NotSearching. Any unlisted state stays None.
					switch (m_mbbDevice.Registration.RegisterState)
					{
						case MbnApiRegisterState.Denied:
							ret = JalnetiaNetworkRegistrationStatus.Denied;
							break;
						case MbnApiRegisterState.Deregistered:
							ret = JalnetiaNetworkRegistrationStatus.NotSearching;
							break;
						case MbnApiRegisterState.Home:
							ret = JalnetiaNetworkRegistrationStatus.Registered;
							break;
						case MbnApiRegisterState.None:
							ret = JalnetiaNetworkRegistrationStatus.NotSearching;
							break;
						case MbnApiRegisterState.Partner:
							ret = JalnetiaNetworkRegistrationStatus.Registered;
							break;
						case MbnApiRegisterState.Roaming:
							ret = JalnetiaNetworkRegistrationStatus.Registered;
							break;
						case MbnApiRegisterState.Searching:
							ret = JalnetiaNetworkRegistrationStatus.Searching;
							break;
						default:
							break;
					}
				}
				return ret;
			}
		}
		/// <summary>
		/// Cleanup internal Jalnetia objects that 
		/// use COM or unmanaged resources
		/// </summary>
		public void Dispose()
		{
			if (!m_disposed)
			{
				m_disposed = true;

				if (InternalNetwork != null)
				{
					InternalNetwork.Dispose();
				}

                if (devServWrapper != null)
                {
                    devServWrapper.Dispose();
                }
                
                if (internalSim != null)
                {
                    internalSim.DetachEvent(SimAccessibleEventHandler);
                    internalSim.Dispose();
                }
			}
		}

        private void Init()
        {
            m_description = new JalnetiaDeviceDescription(m_mbbDevice);
            InternalNetwork = new JalnetiaNetwork(m_mbbDevice);
            
            //Logging added to investigate a null-reference exception everything Pin object 
            if (m_mbbDevice.Pin == null)
            {
                MbnHelperLogger.Log(TraceLevel.Error, "JalnetiaDevice Init: Pin is null");
            }
            else
            {
                // A Pin error of SIM not inserted overrides the device state, so no JalnetiaSim is
                // created below and InternalSim returns null.
                if (m_mbbDevice.Pin.Error == MbnError.E_MBN_SIM_NOT_INSERTED)
                {
                    //override the state
                    m_mbbDevice.State = MbnApiReadyState.SimNotInserted;
                }
            }

            MbnHelperLogger.Log(TraceLevel.Info, "JalnetiaDevice Init:State={0};Id={1}",
                m_mbbDevice.State, m_mbbDevice.DeviceId);

            // The SIM object is created only when a SIM is present. Its accessible callback drives
            // CreateJalnetiaObjects.
            if (m_mbbDevice.State != MbnApiReadyState.SimNotInserted)
            {

                internalSim = new JalnetiaSim(m_mbbDevice, m_mbnWrapper, new JalnetiaSim.SimAccessibleHandler(SimAccessibleEventHandler));
            }

            //GTR7b (sms part) Initialising the Sms handler - we have to be able to receive SMS if there is anything to receive
            //Even if no Sim Have Been Inserted or the SIM is invalid / in locked state, so this is not placed in the check above
            internalSmsHandler = new JalnetiaSmsHandler(m_mbbDevice, m_mbnWrapper);
            m_mbbDevice.UseMbbSms = true;
            JalnetiaLogger.Log(TraceLevel.Info, "Created JalnetiaSmsHandler via MBN");

            // Set device connectivity type
            ConnectivityType = JalnetiaDeviceConnectivity.MbnNdis;
        }

        /// <summary>
        /// Used when the device is removed to clear internal Jalnetia objects
        /// </summary>
        internal void ClearOnRemoval()
        {
            JalnetiaLogger.Log(TraceLevel.Info, "ClearOnRemoval");
            internalSim = null;
            InternalNetwork = null;
            Location = null;
        }

        /// <summary>
        /// The child objects are detached first, then the wrapper reference is cleared, so later
        /// calls that check m_mbnWrapper return early.
        /// </summary>
        internal void DetachFromMbnWrapper()
        {

            if (internalSim != null)
            {
                internalSim.DetachMbnWrapper();
            }
            if (InternalSmsHandler != null)
            {
                InternalSmsHandler.DetachMbnWrapper();
            }

            m_mbnWrapper = null;

        }

        /// <summary>
        /// internalSim is null when no SIM was inserted, and is then skipped.
        /// </summary>
        internal void AttachToMbnWrapper(MbnWrapper m_mbnWrapper)
        {
            if (internalSim != null)
            {
                internalSim.AttachMbnWrapper(m_mbnWrapper);
            }
            InternalSmsHandler.AttachMbnWrapper(m_mbnWrapper);
            this.m_mbnWrapper = m_mbnWrapper;
        }

        /// <summary>
        /// Runs when the SIM becomes accessible. Services that need the SIM are created, and the
        /// stored radio access preference is read back from the device.
        /// </summary>
        internal void SimAccessibleEventHandler(object sender, EventArgs args)
        {
            JalnetiaLogger.Log(TraceLevel.Info, "JalnetiaDevice Handler for SimAccessible");
            if (m_mbbDevice == null)
            {
                JalnetiaLogger.Log(TraceLevel.Error, "mbbDevice null after SIM accessible");
                return;
            }

            CreateJalnetiaObjects();

			if (rap == null)
			{
				//No Radio Access Preference object
				JalnetiaLogger.Log(TraceLevel.Error, "RadioAccessPreference null");
			}
			else
			{
				rap.ReadAndStoreSelectedPreference();
			}

            // Added functionality to assist lack of WinRT generation of SIM URC's
            if(internalRtSmsHandler != null)
            {
                // SIM accessible, try to update SelectedDevice for WinRT wrapper, if there is no SelectedDevice yet
                winRtApisWrapper.UpdateSelectedDevIfNull(this.GetDeviceId());
            }
            // End New Functionality
        }

        private void FireOnSim()
        {
            IJalnetiaSim sim = Sim;
            // Only a SIM with a known status and a non-empty IccId is announced.
            if (sim == null || sim.Status == JalnetiaSimStatus.Unknown || string.IsNullOrEmpty(sim.IccId))
            {
                JalnetiaLogger.Log(TraceLevel.Error, "JalnetiaDevice.FireOnSim:don't send invalid sim");
                return;
            }

            JalnetiaLogger.Log(TraceLevel.Info, "JALNETIA OUT:OnSim");
            DelegateHandler.AsyncInvoke<IJalnetiaSim>(OnSim,Sim);
        }
       
        internal void FireOnSetSoftwareEnabled(IJalnetiaRequestResult result)
        {
            JalnetiaLogger.Log(TraceLevel.Info, "JALNETIA OUT:OnSetSoftwareEnabled {0}", result.Error);
            DelegateHandler.AsyncInvoke<IJalnetiaRequestResult>(OnSetSoftwareEnabled, result);
         }

        /// <summary>
        /// OnConnect is raised only when the connection state has actually changed since the last
        /// call. OldConnectionState is updated in every case, so a repeated notification for the
        /// same state is swallowed.
        /// </summary>
        internal void FireOnConnect(IJalnetiaRequestResult result)
        {
            JalnetiaConnectionState newConnectionState = ConnectionState;
            JalnetiaLogger.Log(TraceLevel.Info, "FireOnConnect:Error:{0};oldState:{1};newState:{2}", result.Error, OldConnectionState.ToString(), newConnectionState.ToString());
			if (OldConnectionState != newConnectionState)
			{
                // known case when this flow could be run with error
                if (result.Error == JalnetiaError.ConnectFailed && 
                    newConnectionState == JalnetiaConnectionState.Connected)
                {
                    result = new JalnetiaRequestResult(result.State, JalnetiaError.None);
                }

                // A null State marks a change the system started itself. Subscribers are not given
                // a request result for it, but the network state change is still raised.
                if (result.State != null)
                {
                    JalnetiaLogger.Log(TraceLevel.Info, "JALNETIA OUT:OnConnect:result:{0}", result.ToString());
                    DelegateHandler.AsyncInvoke<IJalnetiaRequestResult>(OnConnect, result);
                }
				//Fire Network Change event here
				InternalNetwork.InternalConnection.FireOnStateChange();
			}
            OldConnectionState = newConnectionState;
        }

        /// <summary>
        /// This mirrors FireOnConnect: only a real state change is reported, and a duplicate
        /// disconnect that ends Disconnected counts as success.
        /// </summary>
        internal void FireOnDisconnect(IJalnetiaRequestResult result)
        {
            JalnetiaLogger.Log(TraceLevel.Info, "JALNETIA OUT:FireOnDisconnect:Error:{0}", result.Error);
            JalnetiaConnectionState newConnectionState = ConnectionState;
			if (OldConnectionState != newConnectionState)
			{
                // known case when this flow could be run with error
                if (result.Error == JalnetiaError.DisconnectFailed && 
                    newConnectionState == JalnetiaConnectionState.Disconnected)
                {
                    result = new JalnetiaRequestResult(result.State, JalnetiaError.None);
                }

                if (result.State != null)
                {
                    JalnetiaLogger.Log(TraceLevel.Info, "JALNETIA OUT:OnDisconnect:result:{0}", result.ToString());
                    DelegateHandler.AsyncInvoke<IJalnetiaRequestResult>(OnDisconnect, result);
                }
				//Fire Network Change event here
				InternalNetwork.InternalConnection.FireOnStateChange();

			}
            OldConnectionState = newConnectionState;
        }

        internal void FireOnQueryAvailableNetworks(IList<IJalnetiaNetworkDescription> networkDescriptions, IJalnetiaRequestResult result)
        {
            JalnetiaLogger.Log(TraceLevel.Info, "JALNETIA OUT:OnQueryAvailableNetworks {0}", result.Error);
            DelegateHandler.AsyncInvoke<IList<IJalnetiaNetworkDescription>>(OnQueryAvailableNetworks, networkDescriptions, result);
        }

        internal void FireOnStatusChange()
        {
            JalnetiaLogger.Log(TraceLevel.Info, "JALNETIA OUT:OnStatusChange({0})", Status.ToString());
            DelegateHandler.AsyncInvoke<JalnetiaDeviceStatus>(OnStatusChange, Status);
        }

        /// <summary>
        /// Completion of a register mode request is routed by its request id: true means
        /// SelectOperator started it, false means a radio access preference change did. Ids that
        /// were never recorded are ignored, and a result with null State is dropped and its id
        /// stays in the dictionary.
        /// </summary>
        internal void FireOnSetRegisterModeComplete(IJalnetiaRequestResult result, int mbbRequestId)
        {
            JalnetiaLogger.Log(TraceLevel.Info, "JALNETIA OUT:OnSetRegisterModeComplete {0}", result);
         
            if (result != null && result.State != null)
            {
                int requestId = mbbRequestId;
                if (m_IsSetOperatorCall.ContainsKey(requestId))
                {
                    if (m_IsSetOperatorCall[requestId])
                    {
                        FireOnSelectOperator(result);
                    }
                    else
                    {
                        // On failure the stored preference is reset before it is reported, so
                        // subscribers get the preference that is still in effect, not the one that
                        // was refused.
                        if (result.Error != JalnetiaError.None)
                        {
                            if (rap == null)
                            {
                                JalnetiaLogger.Log(TraceLevel.Error, "RadioAccessPreference null");
                            }
                            else
                            {
                                rap.ResetSelectedPreference();
                            }
                        }
                        // This dereferences rap even when the null check just above found it null.
                        FireOnSelectedRadioAccessPreference(rap.SelectedRadioAccessPreference, result);
                    }
                    // The id is removed once handled, so a second completion with the same id is
                    // ignored.
                    m_IsSetOperatorCall.Remove(requestId);
                }
            }
        }
        public void FireOnSelectedRadioAccessPreference(JalnetiaRadioAccessPreference rat, IJalnetiaRequestResult result)
        {
            JalnetiaLogger.Log(TraceLevel.Info, "JALNETIA OUT:OnSelectedRadioAccessPreference:Error:{0};RAT:{1}",result.Error, rat.ToString());
            DelegateHandler.AsyncInvoke<JalnetiaRadioAccessPreference>(OnSelectedRadioAccessPreference, rat, result);
        }

        private void FireOnSelectOperator(IJalnetiaRequestResult result)
        {
            JalnetiaLogger.Log(TraceLevel.Info, "JALNETIA OUT:OnSelectOperator {0}", result.ToString());
            DelegateHandler.AsyncInvoke<IJalnetiaRequestResult>(OnOperatorSelection, result);
        }

        internal void FireOnNetwork()
        {
            if (InternalNetwork.IsValid())
            {
                JalnetiaLogger.Log(TraceLevel.Info, "JALNETIA OUT:FireOnNetwork: {0}", InternalNetwork.ToString());
                DelegateHandler.AsyncInvoke<IJalnetiaNetwork>(OnNetwork, InternalNetwork);
            }
            else
            {
                JalnetiaLogger.Log(TraceLevel.Info, "InternalNetwork invalid, RegisterState=={0};don't send OnNetwork", m_mbbDevice.Registration.RegisterState.ToString());
            }
        }
        
        internal void FireOnNetworkRegistrationStatus()
        {
            JalnetiaLogger.Log(TraceLevel.Info, "JALNETIA OUT:OnNetworkRegistrationStatus:status:{0}", NetworkRegistrationStatus.ToString());
            DelegateHandler.AsyncInvoke<JalnetiaNetworkRegistrationStatus>(OnNetworkRegistrationStatus, NetworkRegistrationStatus);
        }        

        /// <summary>
        /// m_Status becomes Unknown when the device is Off. Checks run in priority order:
        /// hardware radio off gives HwDisabled, then software radio off gives SwDisabled. Only the ready
        /// states listed below count as Active; anything else stays NotReady.
        /// </summary>
        private void GetJalnetiaStatus()
        {
            JalnetiaLogger.Log(TraceLevel.Info, "GetJalnetiaStatus: this.m_mbbDevice.State=" + m_mbbDevice.State.ToString()
                + ";this.m_mbbDevice.Radio.SoftwareRadioState=" + m_mbbDevice.Radio.SoftwareRadioState.ToString()
                + ";this.m_mbbDevice.Radio.HardwareRadioState=" + m_mbbDevice.Radio.HardwareRadioState.ToString());

            if (m_mbbDevice.State == MbnApiReadyState.Off)
            {
                // status is unknown
                m_Status = JalnetiaDeviceStatus.Unknown;
                return;
            }

           m_Status = JalnetiaDeviceStatus.NotReady;
           
            if (m_mbbDevice.Radio.HardwareRadioState == MbnApiRadio.Off)
            {
                m_Status = JalnetiaDeviceStatus.HwDisabled;
                return;
            }

            if (m_mbbDevice.Radio.SoftwareRadioState == MbnApiRadio.Off)
            {
                m_Status = JalnetiaDeviceStatus.SwDisabled;
                return;
            }
            if ((m_mbbDevice.State == MbnApiReadyState.Initialized)
                || (m_mbbDevice.State == MbnApiReadyState.SimNotInserted)
                || (m_mbbDevice.State == MbnApiReadyState.DeviceLocked)
                || (m_mbbDevice.State == MbnApiReadyState.DeviceBlocked))
            {
                m_Status = JalnetiaDeviceStatus.Active;
            }
            
        }

        internal void AssignDeviceBehaviour()
        {
            //assign new behaviour
            Manufacturer mfr = m_mbbDevice.GetMfr();
            string model = (m_mbbDevice.Capabilities == null) ? string.Empty : m_mbbDevice.Capabilities.Model;
            // Only these two Sierra models get SierraSBehaviour; every other Sierra model falls
            // back to GenericBehaviour, just like an unknown manufacturer.
            JalnetiaLogger.Log(TraceLevel.Info, "AssignDeviceBehaviour:model={0};mfr={1}", model, mfr.ToString());
            switch (mfr)
            {
                case Manufacturer.Sierra:
                    if (model.Contains("MC7710") || model.Contains("EM7345"))
                    {
                        deviceBehaviour = new SierraSBehaviour();
                    }
                    else
                    {
                        deviceBehaviour = new GenericBehaviour();
                    }
                    break;
                case Manufacturer.Ericsson:
                    deviceBehaviour = new EricssonBehaviour();
                    break;
                case Manufacturer.Unknown:
                default:
                    deviceBehaviour = new GenericBehaviour();
                    break;

            }
            //add event IsSetOperator
            deviceBehaviour.AddToIsSetOperator += OnAddToIsSetOperator;

            //assign new RadioAccessPreference
            rap = new RadioAccessPreference(m_mbbDevice, deviceBehaviour);


            //assign an event on AT-thread 
            AtCmdThread.OnSetBearerPreference += rap.OnSetBearerPreference;

            //assign an event on MBN-thread
            deviceBehaviour.OnSetBearerPreference += rap.OnSetBearerPreference;

            rap.OnSelectedRadioAccessPreference += FireOnSelectedRadioAccessPreference;
        }

        /// <summary>
        /// Device services are created only once, and later calls keep the first wrapper.
        /// </summary>
        internal void StartDeviceServices(MbbDevServicesManager mbbDevServManager)
        {
            if (devServWrapper == null)
            {
                devServWrapper = new DevServWrapper(mbbDevServManager, m_mbbDevice.DeviceId);
            }
        }

        internal void FilterAvailableNetworks(ref IList<IJalnetiaNetworkDescription> availableNets)
        {
            JalnetiaLogger.Log(TraceLevel.Info, "Before filtering {0} networks", availableNets.Count);
            deviceBehaviour.FilterAvailableNetworks(ref availableNets);
            JalnetiaLogger.Log(TraceLevel.Info, "After filtering, {0} networks", availableNets.Count);
        }

        internal Manufacturer GetMfr()
        {
            return m_mbbDevice.GetMfr();
        }

        internal void OnAddToIsSetOperator(object sender, AddToIsSetOperatorArgs args)
        {
            m_IsSetOperatorCall.Add(args.mbbReqId, false);
        }

        internal JalnetiaConnectionState ConnectionState
        {
            get
            {
                if (InternalNetwork.Connection != null)
                {
                    return InternalNetwork.Connection.State;
                }
                // Unknown stands for the state when no connection object exists.
                return JalnetiaConnectionState.Unknown;
            }
        }

		/// <summary>
		/// Cached value to detect a change in connection state
		/// </summary>
		internal JalnetiaConnectionState OldConnectionState
		{
			get
			{
				return m_old_ConnectionState;
			}
			set
			{
				m_old_ConnectionState = value;
			}
		}

        /// <summary>
        /// Print out DeviceID, because of hi thread mbn device can be disposed
        /// </summary>
        /// <returns></returns>
        internal string GetDeviceId()
        {
            if (m_mbbDevice.DeviceId == null)
                return "NULL";
            return m_mbbDevice.DeviceId;
        }

        internal bool IsSimNotInserted()
        {
            if (m_mbbDevice.State != MbnApiReadyState.SimNotInserted)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Check if Attempts is updated after successful enter PIN
        /// </summary>
        internal bool OnEnterPinSuccess
        {
            get
            {
                return m_mbbDevice.OnEnterPinSuccess;
            }
            // Any assigned value stores true.
            set
            {
                m_mbbDevice.OnEnterPinSuccess = true;
            }
        }

        internal void UpdateReadyState()
        {
            bool bDone;
            m_mbbDevice.UpdateReadyState(GetDeviceId(), out bDone);
        }

        /// <summary>
        /// Both Pap and Spap map to Pap, and both Chap and Mschap map to Chap. Unlisted values map to
        /// Unknown.
        /// </summary>
        private MbbSecurityType TranslateProfileSecurity(JalnetiaSecurity jalnetiaSecurity)
        {
            switch (jalnetiaSecurity)
            {
                case JalnetiaSecurity.None:
                    return MbbSecurityType.None;
                case JalnetiaSecurity.Pap:
                    return MbbSecurityType.Pap;
                case JalnetiaSecurity.Spap:
                    return MbbSecurityType.Pap;
                case JalnetiaSecurity.Chap:
                    return MbbSecurityType.Chap;
                case JalnetiaSecurity.Mschap:
                    return MbbSecurityType.Chap;
                case JalnetiaSecurity.Mschapv2:
                    return MbbSecurityType.MsChapV2;
                default:
                    return MbbSecurityType.Unknown;
            }
        }

        /// <summary>
        /// Accepts strings of 5 or more characters that Int32.TryParse can read. For example
        /// "26201" passes, "2620" is too short, and "2620A" is not numeric. A leading sign or
        /// surrounding whitespace is also accepted by TryParse, and values above Int32.MaxValue are
        /// rejected.
        /// </summary>
        private bool IsplmnValid(string plmn)
        {
            if (plmn.Length < 5)
            {
                return false;
            }

            int n;
            bool isNumeric = Int32.TryParse(plmn, out n);
            return isNumeric;
        }

		#region Not Implemented
        /// <summary>
		/// Not implemented yet
		/// </summary>
		/// <returns></returns>
		public IJalnetiaProfiles ConnectionProfiles
		{
			get { return null; }
		}

		#endregion Not Implemented

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder(480);
            IJalnetiaDeviceDescription description = Description;

            builder.Append("Name:").Append((description.FriendlyName != null) ? description.FriendlyName : "NULL");
            builder.Append(";Mfr:").Append((description.Manufacturer != null) ? description.Manufacturer : "NULL");
            builder.Append(";Model:").Append((description.Model != null) ? description.Model : "NULL");
            builder.Append(";Caps:").Append((m_mbbDevice.Capabilities == null)?"NULL":"NOT NULL");
            builder.Append(";IfaceId:").Append(GetDeviceId());

            return builder.ToString();
        }

    }
}
