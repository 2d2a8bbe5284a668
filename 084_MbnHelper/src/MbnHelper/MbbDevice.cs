/*
 * Holds the cached state of one mobile broadband device, keyed by a device id, and forwards
 * requests for it to the owning MbbManager and its function library. The manager pushes values in
 * through the internal Set methods, and callers read them through the getters, so most getters
 * return whatever was last pushed, possibly null. Ready-state changes flow through
 * UpdateReadyState into the State setter, which re-reads connection profiles whenever subscriber
 * information with an id is present. The device-service list is the only member guarded by a lock;
 * profiles and preferred providers are rebuilt in place by clearing and refilling their lists.
 */
namespace MbnHelper {
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Collections.ObjectModel;
	using System.Xml;
	using System.Text;

	/* Contains all the Relevant data for a MBB device */
	internal class MbbDevice {
		/// <summary>
		/// Starts as Unknown, so the first UpdateReadyState neither suppresses a change nor reports
		/// a move out of Off.
		/// </summary>
		private MbnApiReadyState m_State = MbnApiReadyState.Unknown;
		private List<MbbProvider> m_listPreferredProviders = new List<MbbProvider>();
		private List<MbbProfile> m_listProfiles = new List<MbbProfile>();
		private MbbProvider m_HomeProvider = null;
		private MbbDeviceCapabilities m_Capabilities = null;
		private MbbSmsConfiguration m_SmsConfiguration = null;
		private MbbRadio m_Radio = null;
		private MbbRegistration m_Registration = null;
		private MbbConnection m_Connection = null;
		/// <summary>
		/// Replaced as a whole by GetVisibleProviders rather than cleared and refilled.
		/// </summary>
		private IList<MbbProvider> m_listVisibleProviders = new List<MbbProvider>();
		private MbbPin m_PIN = null;
		private MbbPinInfo m_PINInfo = null;
		private MbbSignal m_Signal = null;
		private MbbSubscriberInformation m_SubscriberInformation = null;
		private MbbNetwork m_Network = null;
		/// <summary>
		/// Gates SmsStatus writes and ReadSmsMsgs; it is false by default, so both do nothing until
		/// UseMbbSms is set.
		/// </summary>
		private bool useMbbSms = false;
		private MbbSmsStorageStatus smsStatus;
		private MbbProfileHelper m_mbbProfileHelper;
		private MbbManager m_mbbManager;
		private List<MbbDeviceService> availableServices;
		private SmsCallManager smsCallManager;
		private bool onEnterPinSuccess;
		/// <summary>
		/// Guards availableServices in AddDeviceService and in the three availability checks.
		/// </summary>
		private object locks;

		/// <summary>
		/// Registration, PIN info and the SMS call manager are created here, so Registration and
		/// PinInfo are non-null until a setter replaces them; the other device data stays null
		/// until the manager pushes it.
		/// </summary>
		public MbbDevice(string deviceId, MbbManager manager) {
			locks = new object();
			DeviceId = deviceId;
			InEmergencyMode = false;
			m_State = MbnApiReadyState.Unknown;
			m_PIN = null;
			m_PINInfo = new MbbPinInfo();
			m_mbbManager = manager;
			// The profile helper is taken from the manager once and reused by CreateProfile and
			// ReadProfiles.
			m_mbbProfileHelper = manager.ProfileHelper;
			m_Registration = new MbbRegistration(manager);
			smsStatus = MbbSmsStorageStatus.NONE;
			availableServices = new List<MbbDeviceService>();
			smsCallManager = new SmsCallManager(manager);
		}

		/// <summary>
		/// Passes the data to the function library for this device id and returns its numeric
		/// result unchanged.
		/// </summary>
		public ulong SetVendorSpecific(Array vendorSpecificData) {
			ulong retVal = m_mbbManager.FunctionLib.SetVendorSpecific(this.DeviceId, vendorSpecificData);
			return retVal;
		}

		public MbbSmsStorageStatus SmsStatus {
			get { return smsStatus; }
			// Writes are dropped while UseMbbSms is false; for example, assigning a status with
			// the flag off leaves the NONE set in the constructor.
			set {
				if (useMbbSms) {
					smsStatus = value;
				}
			}
		}

		public string DeviceId {
			get;
			private set;
		}

		public List<MbbDeviceService> AvailableServices {
			get {
				return availableServices;
			}
		}

		/// <summary>
		/// Adds a Device Service to the list of available services.
		/// </summary>
		public void AddDeviceService(MbbDeviceService newService) {
			MbnHelperLogger.Log(TraceLevel.Info, "Adding devservice:" + newService.ToString());
			// devService list is thread safe via lock
			lock (locks) {
				availableServices.Add(newService);
			}
		}

		/// <summary>
		/// Scans the whole list even after a match, so every matching entry is logged; the result
		/// is true if any service carries the toolkit name.
		/// </summary>
		public bool IsSimTKDevServAvailable() {
			bool bAvailable = false;
			// devService list is thread safe via lock
			lock (locks) {
				foreach (MbbDeviceService devService in availableServices) {
					// to be very sure do our own STK device service check here as its availability is compulsory
					if (devService.DevServName == MbbAvailableServices.Stk) {
						MbnHelperLogger.Log(TraceLevel.Info, "SIM Toolkit DevServ supported####");
						bAvailable = true;
					}
				}
			}
			return bAvailable;
		}

		public bool IsPhonebookDevServAvailable() {
			bool bAvailable = false;
			// devService list is thread safe via lock
			lock (locks) {
				MbnHelperLogger.Log(TraceLevel.Info, "DeviceServices available: "+availableServices.Count.ToString());
				foreach (MbbDeviceService devService in availableServices) {
					MbnHelperLogger.Log(TraceLevel.Info, "IsPbDevServAvailable:id= "+devService.DeviceServiceID+"name="+devService.DevServName.ToString());
					if (devService.DevServName == MbbAvailableServices.Phonebook) {
						MbnHelperLogger.Log(TraceLevel.Info, "Phonebook DevServ available####");
						bAvailable = true;
					}
				}
			}
			return bAvailable;
		}

		/// <summary>
		/// Returns on the first match; leaving the lock block early still releases the lock.
		/// </summary>
		public bool IsUssdDevServAvailable() {
			// devService list is thread safe via lock
			lock (locks) {
				foreach (MbbDeviceService devService in availableServices) {
					if (devService.DevServName == MbbAvailableServices.Ussd) {
						MbnHelperLogger.Log(TraceLevel.Info, "Ussd DevServ supported####");
						return true;
					}
				}
			}

			return false;
		}

		internal bool InEmergencyMode {
			get;
			set;
		}

		public MbnApiReadyState State {
			get { return m_State; }
			// Every assignment, even of an unchanged value, re-reads the profile list when a
			// subscriber id is known, so setting State can trigger reads from the profile store.
			internal set {
				MbnHelperLogger.Log(TraceLevel.Info, "mbbDevice:oldState={0},newState={1}", m_State.ToString(), value.ToString());
				m_State = value;
				if (this.SubscriberInformation != null && this.SubscriberInformation.SubscriberId != null) {
					ReadProfiles();
				}
			}
		}

		public MbbPin Pin {
			get { return m_PIN; }
		}

		public MbbPinInfo PinInfo {
			get { return m_PINInfo; }
		}

		/// <summary>
		/// Returns the same object as PinInfo.
		/// </summary>
		public MbbPinInfo PinInfo_ChangePin {
			get {
				return m_PINInfo;
			}
		}

		public MbbConnection Connection {
			get { return m_Connection; }
		}

		/// <summary>
		/// Calls the manager's SetConnection for this device and then reports whether m_Connection
		/// is non-null, whatever that call did.
		/// </summary>
		public bool UpdateConnection() {
			m_mbbManager.SetConnection(this.DeviceId);
			if (m_Connection != null)
				return true;
			return false;
		}

		public MbbProvider HomeProvider {
			get { return m_HomeProvider; }
		}

		public MbbDeviceCapabilities Capabilities {
			get { return m_Capabilities; }
		}

		public bool UseMbbSms {
			get { return useMbbSms; }
			set { this.useMbbSms = value; }
		}

		public MbbSmsConfiguration SmsConfiguration {
			get { return m_SmsConfiguration; }
		}

		public MbbRadio Radio {
			get { return m_Radio; }
		}

		public MbbRegistration Registration {
			get { return m_Registration; }
		}

		public MbbSignal Signal {
			get { return m_Signal; }
		}

		public MbbSubscriberInformation SubscriberInformation {
			get { return m_SubscriberInformation; }
		}

		/// <summary>
		/// Also resets OnEnterPinSuccess, so both return to their unset state together.
		/// </summary>
		public void ClearSubscriberInformation() {
			m_SubscriberInformation = null;
			OnEnterPinSuccess = false;
		}

		#region Internal Methods

		internal void SetPin(MbbPin pin) {
			m_PIN = pin;
		}

		internal void SetPinInfo(MbbPinInfo pinInfo) {
			// PIN2 info is taken only while the device is DeviceLocked; otherwise the current PIN
			// info is kept and the argument is discarded.
			if (pinInfo.PinType == MbbPinType.PIN2 && this.State != MbnApiReadyState.DeviceLocked)
				return;
			m_PINInfo = pinInfo;
		}

		/*
		 * Update the PIN type of the pin info field to show which PIN we are currently entering
		 */
		internal void UpdatePinType(MbbPinType pinType) {
			// Changes the type on the existing PIN info object in place, so any reference handed
			// out earlier through PinInfo sees the new type.
			if (m_PINInfo != null)
				m_PINInfo.UpdatePinType(pinType);
		}

		internal void SetConnection(MbbConnection connection) {
			m_Connection = connection;
		}

		internal void SetHomeProvider(MbbProvider homeProvider) {
			m_HomeProvider = homeProvider;
		}

		internal void SetCapabilities(MbbDeviceCapabilities capabilities) {
			m_Capabilities = capabilities;
		}

		internal void SetSmsConfiguration(MbbSmsConfiguration smsConfiguration) {
			MbnHelperLogger.Log(TraceLevel.Verbose, "Setting the SmsConfiguration");
			m_SmsConfiguration = smsConfiguration;
		}

		// Special: We need to make use of the devID here to check the m_State as we might encounter a HW/SW Radio state "off" while the modem is not powered
		internal void SetRadio(MbbRadio radio, String deviceId) {
			m_Radio = radio;
			// A null radio is stored without refreshing the ready state; a non-null one triggers
			// UpdateReadyState, which may ask the manager to re-read radio states, and its
			// from-off result is discarded.
			if (radio != null) {
				MbnHelperLogger.Log(TraceLevel.Info, "Set new Radio value: HwState=" + radio.HardwareRadioState.ToString() + ";SwState=" + radio.SoftwareRadioState.ToString());
				Boolean some;
				UpdateReadyState(deviceId, out some);
			}
		}

		internal void SetRegistration(MbbRegistration registration) {
			m_Registration = registration;
		}

		internal void SetSignal(MbbSignal signal) {
			m_Signal = signal;
		}

		internal void SetSubscriberInformation(MbbSubscriberInformation subscriberInformation) {
			m_SubscriberInformation = subscriberInformation;
		}

		internal bool OnEnterPinSuccess { get { return onEnterPinSuccess; } set { onEnterPinSuccess = value; } }

		#endregion


		/// <summary>
		/// Builds a profile from the arguments and adds the subscriber id, SIM ICC id and home
		/// provider name when those are known. It then tries to attach an icon, calls Create and
		/// returns the profile.
		/// </summary>
		public MbbProfile CreateProfile(string apn, string user, string password, MbbSecurityType security, bool isDefault) {
			MbbProfile profile = new MbbProfile(this.m_mbbProfileHelper);
			profile.AccessString = apn;
			profile.UserName = user;
			profile.Password = password;
			profile.Set(security);
			profile.IsDefault = isDefault;
			if (this.SubscriberInformation != null) {
				profile.SubscriberId = this.SubscriberInformation.SubscriberId;
				profile.SimIccId = this.SubscriberInformation.SimIccId;
			}
			if (this.HomeProvider != null) {
				profile.HomeProviderName = this.HomeProvider.ProviderName;
			}
			try {
				// CreateSubKey opens the key or creates it if missing; any registry or file error
				// is logged, and the profile is still created, just without an icon path.
				Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.LocalMachine.CreateSubKey("SOFTWARE\\Galrotro\\MISALIA", Microsoft.Win32.RegistryKeyPermissionCheck.ReadSubTree);
				String icoPath = (String)rk.GetValue("SetupDirectory");
				if (!String.IsNullOrEmpty(icoPath)) {
					// The icon path is the registry directory string with a fixed relative path
					// appended, and it is used only if that file exists.
					icoPath += @"bin\VAN_Logo.ico";
					if (System.IO.File.Exists(icoPath))
						profile.IconFilePath = icoPath;
				}

			} catch (Exception e) {
				MbnHelperLogger.Log(TraceLevel.Error, e.ToString());
			}
			profile.Create();
			return profile;
		}

		/// <summary>
		/// One MbbNetwork instance is created lazily and reused, and each call refreshes it for
		/// this device id before returning it.
		/// </summary>
		public MbbNetwork GetNetwork() {
			if (m_Network == null) {
				m_Network = new MbbNetwork();
			}
			m_Network.ReadInformation(this.DeviceId);
			return m_Network;
		}

		/// <summary>
		/// Each read reloads all profiles before searching, so it reflects the current profile
		/// store at the cost of a full reload.
		/// </summary>
		public MbbProfile DefaultProfile {
			get {
				ReadProfiles();
				return GetDefaultProfile();
			}
		}

		#region Read-only Collections
		/// <summary>
		/// The wrapper is a live view of the internal list, so a later ReadProfiles clears and
		/// refills what earlier callers see.
		/// </summary>
		internal ReadOnlyCollection<MbbProfile> GetProfiles() {
			ReadProfiles();
			return new ReadOnlyCollection<MbbProfile>(m_listProfiles);
		}

		/// <summary>
		/// Also a live view; ReadPreferredProviders changes what it shows.
		/// </summary>
		internal ReadOnlyCollection<MbbProvider> GetPreferredProviders() {
			return new ReadOnlyCollection<MbbProvider>(m_listPreferredProviders);
		}

		public ulong ScanNetwork() {
			ulong retVal = m_mbbManager.FunctionLib.ScanNetwork(this.DeviceId);
			return retVal;
		}

		/// <summary>
		/// age is preset to 0 and then set by the function library; the stored list is replaced by
		/// the one it returns.
		/// </summary>
		public ReadOnlyCollection<MbbProvider> GetVisibleProviders(out int age) {
			age = 0;
			this.m_listVisibleProviders = m_mbbManager.FunctionLib.GetVisibleProviders(this.DeviceId, out age);
			return new ReadOnlyCollection<MbbProvider>(this.m_listVisibleProviders);
		}

		public ReadOnlyCollection<MbbSmsIn> GetSmsMsgs(MbbSmsMessageFilter messageFilter) {
			IList<MbbSmsIn> list = this.m_mbbManager.SmsManager.GetSmsMsgs(this, messageFilter, 0);
			return new ReadOnlyCollection<MbbSmsIn>(list);
		}

		/// <summary>
		/// Returns the SMS call manager's request id, or 0 when MBB SMS is off, so 0 means no read
		/// was started.
		/// </summary>
		public ulong ReadSmsMsgs() {
			if (this.useMbbSms) {
				uint requestId = this.smsCallManager.ReadSms(this.DeviceId);
				return requestId;
			} else {
				return 0;
			}
		}

		/// <summary>
		/// Forwards completion of a read started by ReadSmsMsgs, together with this device id.
		/// </summary>
		internal void OnReadSmsComplete(UInt32 requestId) {
			this.smsCallManager.OnReadSmsComplete(requestId, this.DeviceId);
		}

		/// <summary>
		/// Any exception is logged and turned into 0, matching the 0 that ReadSmsMsgs returns for
		/// no request.
		/// </summary>
		public ulong SendSmsMsg(MbbSmsOut smsOut) {
			try {
				ulong requestId = this.m_mbbManager.SmsManager.SendSmsMsg(this, MbbSmsCaps.PDU_SEND, smsOut);
				return requestId;
			} catch (Exception ex) {
				MbnHelperLogger.Log(TraceLevel.Error, ex.ToString());
				return 0;
			}
		}
		#endregion

		/// <summary>
		/// Matches the upper-cased manufacturer text against fixed substrings in order, and the
		/// first match wins. If none matches, it falls back to model substrings. It returns Unknown
		/// when capabilities are missing, nothing matches or an exception occurs.
		/// </summary>
		internal Manufacturer GetMfr() {
			Manufacturer mfr = Manufacturer.Unknown;
			try {
				if (this.Capabilities == null) {
					MbnHelperLogger.Log(TraceLevel.Info, "GetMrfString:Capabilities is null");
				} else {
					string mfrString = this.Capabilities.Manufacturer.ToUpperInvariant();
					if (mfrString.Contains("GALVORIO")) {
						mfr = Manufacturer.Galvorio;
					} else if (mfrString.Contains("ZTE")) {
						mfr = Manufacturer.Zte;
					} else if (mfrString.Contains("ERICSSON")) {
						mfr = Manufacturer.Ericsson;
					} else if (mfrString.Contains("SIERRA")) {
						mfr = Manufacturer.Sierra;
					}
					// The model check runs only when the manufacturer text gave no result, and a
					// match maps to one of the values already used above.
					if (mfr == Manufacturer.Unknown) {
						if (this.Capabilities.Model.Contains("5321") ||
							 this.Capabilities.Model.Contains("5521") ||
							 this.Capabilities.Model.Contains("5621")) {
							mfr = Manufacturer.Ericsson;
						}
					}
					MbnHelperLogger.Log(TraceLevel.Info, "GetMfr:mfr=" + mfr.ToString() + ";mfrString=" + this.Capabilities.Manufacturer);
				}

			} catch (Exception ex) {
				MbnHelperLogger.Log(TraceLevel.Error, ex.ToString());
			}
			return mfr;
		}

		/// <summary>
		/// Includes only registration and home provider, each on its own line, and skips either one
		/// when it is null.
		/// </summary>
		public override String ToString() {
			StringBuilder sb = new StringBuilder();
			sb.Append("MbbDevice => ");

			if (m_Registration != null) {
				sb.AppendLine();
				sb.Append(m_Registration.ToString());
			}

			if (m_HomeProvider != null) {
				sb.AppendLine();
				sb.Append(m_HomeProvider.ToString());
			}

			return sb.ToString();
		}

		#region Private methods
		/// <summary>
		/// The first profile flagged as default wins; the result is null when the list is empty or
		/// no profile is flagged.
		/// </summary>
		private MbbProfile GetDefaultProfile() {
			if (m_listProfiles != null)
				foreach (MbbProfile profile in m_listProfiles) {
					if (profile.IsDefault)
						return profile;
				}
			return null;
		}

		/// <summary>
		/// Rebuilds m_listProfiles from scratch by parsing each profile's XML and wrapping it with
		/// the helper and the original profile object; a null result from the helper leaves the
		/// list empty.
		/// </summary>
		private void ReadProfiles() {
			// clean array first
			m_listProfiles.Clear();

			// get profiles as XML and re-create MbbProfile object
			MbnHelperLogger.Log(TraceLevel.Info, "ReadProfiles for: {0}", DeviceId);
			MbnApi.IMbnConnectionProfile[] profiles = m_mbbProfileHelper.GetConnectionProfiles(DeviceId);
			if (profiles != null) {
				foreach (MbnApi.IMbnConnectionProfile profile in profiles) {
					XmlDocument xmlDoc = new XmlDocument();
					xmlDoc.LoadXml(profile.GetProfileXmlData());
					XmlElement root = xmlDoc.DocumentElement;
					MbbProfile mbbProfile = new MbbProfile(root, m_mbbProfileHelper, profile);
					m_listProfiles.Add(mbbProfile);
					MbnHelperLogger.Log(TraceLevel.Info, "ReadProfiles: {0}; {1}; IsDefault={2}", mbbProfile.Name, mbbProfile.AccessString, mbbProfile.IsDefault);
				}
			}
		}

		/// <summary>
		/// Because the list is cleared first and every exception is caught, a failed call leaves
		/// only the providers added before the failure, and nothing propagates to the caller.
		/// </summary>
		internal void ReadPreferredProviders(MbnApi.IMbnInterface mbnInterface) {
			m_listPreferredProviders.Clear();
			try {
				MbnHelperLogger.Log(TraceLevel.Info, "CALL:ReadPreferredProviders");
				MbnApi.MBN_PROVIDER[] preferredProviders = (MbnApi.MBN_PROVIDER[])mbnInterface.GetPreferredProviders();
				foreach (MbnApi.MBN_PROVIDER preferredProvider in preferredProviders) {
					MbbProvider provider = new MbbProvider();
					provider.SetMbnProvider(preferredProvider);
					m_listPreferredProviders.Add(provider);
				}
			} catch (Exception exeption) {
				exeption.GetBaseException();
			}
		}

		internal ulong GetPinState() {
			ulong retVal = m_mbbManager.FunctionLib.GetPinState(this.DeviceId);
			return retVal;
		}

		/// <summary>
		/// Reads the library's ready state for deviceId and applies it to State after two
		/// adjustments; fromOff is true only when the previous state was Off and the new one is
		/// not.
		/// </summary>
		internal void UpdateReadyState(String deviceId, out Boolean fromOff) {
			MbnHelperLogger.Log(TraceLevel.Info, "UpdateReadyState: deviceId=" + (deviceId == null ? "NULL" : deviceId));
			MbnApiReadyState readyState = m_mbbManager.FunctionLib.GetReadyState(deviceId);

			fromOff = false;
			switch (m_State) {
				case MbnApiReadyState.DeviceBlocked:
					// A move from Blocked to Locked is dropped before State is touched, so State
					// stays Blocked and emergency mode is not refreshed; for example, previous
					// DeviceBlocked with reported DeviceLocked returns with fromOff false.
					if (readyState == MbnApiReadyState.DeviceLocked) {
						MbnHelperLogger.Log(TraceLevel.Info, "Ignore invalid state change Blocked->Locked");
						return;
					}
					break;
				case MbnApiReadyState.Off:
					if (readyState != MbnApiReadyState.Off) {
						fromOff = true;
					}
					break;
				case MbnApiReadyState.Unknown:
					break;
				default:
					break;
			}
			if (State != readyState && // some notification and the state is changed ...
					readyState == MbnApiReadyState.Initialized && Radio != null && // and we move in to Initiailized state ...
						(Radio.HardwareRadioState != MbnApiRadio.On || Radio.SoftwareRadioState != MbnApiRadio.On)) { // and ... we might not have valid radio state - let's refresh
				// Only the radio halves that are not On are re-queried; for example, hardware On
				// and software Off on a move to Initialized refreshes just the software state.
				if (Radio.HardwareRadioState != MbnApiRadio.On) {
					MbnHelperLogger.Log(TraceLevel.Info, "UpdateReadyState:refresh inconsistent Hw radioState");
					m_mbbManager.GetHardwareRadioState(DeviceId);
				}
				if (Radio.SoftwareRadioState != MbnApiRadio.On) {
					MbnHelperLogger.Log(TraceLevel.Info, "UpdateReadyState:refresh inconsistent Sw radioState");
					m_mbbManager.GetSoftwareRadioState(DeviceId);
				}
			}
			// Assigns through the property rather than the field, so profiles may be re-read here.
			State = readyState;
			InEmergencyMode = m_mbbManager.FunctionLib.InEmergencyMode(deviceId);
		}

		/// <summary>
		/// Any other state counts as a valid SIM, including Unknown and Off.
		/// </summary>
		internal bool ValidSimPresent() {
			return (State != MbnApiReadyState.SimNotInserted && State != MbnApiReadyState.BadSim);
		}

		#endregion
	}
}
