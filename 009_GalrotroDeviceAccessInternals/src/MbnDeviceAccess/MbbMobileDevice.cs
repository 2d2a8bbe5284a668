/*
 * Wraps one mobile broadband device behind the application's mobile-device interface. It turns
 * radio, capability, registration, PIN and subscriber data into application values, and forwards
 * connect, disconnect, scan and operator-selection requests. Most members first check that the
 * device and the sub-object they need exist, and otherwise return an empty or default value. PIN
 * entry and change go through per-call helpers that are given the manager and this wrapper. The
 * SIM view is rebuilt from the device on each read, and the previous one is kept only to log ICCID
 * changes.
 */
using System;
using System.Diagnostics;
using Galrotro.Data;
using Galrotro.DeviceAccess.Interfaces;
using Galrotro.LogEngine;
using Galrotro.MbbManagement;
using Galrotro.Platform;

namespace Galrotro.DeviceAccess.Internals.MbnDeviceAccess
{
	/// <summary>
	/// Provides methods and properties for accessing features of the
	/// mobile (MBB) module.
	/// </summary>
	internal class MbbMobileDevice : IMobileDevice
	{
		private readonly Logger logger = LoggerProvider.GetKnownLogger(
		                                                               KnownLoggerType.AccessLayer, "MBN Mde");

		/// <summary>
		/// Previous result of Sim, compared by ICCID so that a log line is written only when the
		/// SIM changes, not on every read.
		/// </summary>
		private ISim lastSim;
		private MbbDevice m_MbbDevice;
		private MbbManager mbbManager;

		/// <summary>
		/// Bit mask tested against the registration's current data class to decide whether a
		/// 3G-only link is in use.
		/// </summary>
		private readonly MbbDataClass g3Only =
			MbbDataClass.HsdpaUmtsFdd;


		/// <summary>
		/// Initializes a new instance of the MbbMobileDevice class.
		/// </summary>
		/// <param name="MbbDevice">The MBB device to access.</param>
		/// <param name="mbbManager">The MBB manager.</param>
		public MbbMobileDevice(
			IMbbDevice MbbDevice,
			MbbManager mbbManager
			)
		{
			// The explicit cast throws InvalidCastException for any other IMbbDevice
			// implementation. A null argument is stored as null, which the null checks below treat
			// as no device.
			m_MbbDevice = (MbbDevice) MbbDevice;
			this.mbbManager = mbbManager;
		}

		public MbbDevice MbbDevice
		{
			get
			{
				return m_MbbDevice;
			}
		}

		#region IMobileDevice Members

		public ActivityMode ActivityStatus
		{
			get
			{
				if (m_MbbDevice == null || m_MbbDevice.Radio == null)
					return ActivityMode.NoDevice;

				ActivityMode retVal = ActivityMode.Active;

				if (m_MbbDevice.Radio.SoftwareRadioState == MbbRadioState.Off)
					retVal = ActivityMode.SwDisabled;

				// Checked after the software state so that it wins: with both radios off the
				// result is HwDisabled, and with only the software radio off it is SwDisabled.
				if (m_MbbDevice.Radio.HardwareRadioState == MbbRadioState.Off)
					retVal = ActivityMode.HwDisabled;

				return retVal;
			}
		}

		public bool RequestPin(
			string pinValue,
			bool enterPIN
			)
		{
			// A new helper is created for each call, so this wrapper keeps no request state
			// between PIN operations.
			RequestPinSync s = new RequestPinSync(mbbManager, this);
			return s.RequestPin(pinValue, enterPIN);
		}


		public bool ChangePin(string oldValue, string newValue)
		{
			ChangePinSync s = new ChangePinSync(mbbManager, this);
			return s.ChangePin(oldValue, newValue);
		}


		public void SetSwEnabled(bool enable, bool signalEnableDisableSuccess)
		{
			// The last test parses as (state == On) == enable, so the call returns early when the
			// radio is already in the requested state. For example, enable true with the radio On
			// does nothing and leaves the flag below unchanged.
			if (m_MbbDevice == null ||
			    m_MbbDevice.Radio == null ||
			    m_MbbDevice.Radio.SoftwareRadioState == MbbRadioState.On == enable)
				return;

			MbbRadioState radioState = enable ? MbbRadioState.On : MbbRadioState.Off;

			// Stored before the radio call, and only when a change is actually requested.
			this.SignalEnableDisableSuccess = signalEnableDisableSuccess;
			m_MbbDevice.Radio.SetSoftwareRadioState(radioState);
		}

		public string FirmwareVersion
		{
			get
			{
				if (m_MbbDevice == null ||
				    m_MbbDevice.Capabilities == null)
					return String.Empty;
				else
					return m_MbbDevice.Capabilities.FirmwareInfo;
			}
		}

		public string Manufacturer
		{
			get
			{
				if (m_MbbDevice == null ||
				    m_MbbDevice.Capabilities == null)
					return String.Empty;
				else
					return m_MbbDevice.Capabilities.Manufacturer;
			}
		}

		public string Model
		{
			get
			{
				if (m_MbbDevice == null ||
				    m_MbbDevice.Capabilities == null)
					return String.Empty;
				else
					return m_MbbDevice.Capabilities.Model;
			}
		}

		public string Imei
		{
			get
			{
				if (m_MbbDevice == null)
					return String.Empty;

				if (m_MbbDevice == null ||
				    m_MbbDevice.Capabilities == null ||
				    String.IsNullOrEmpty(m_MbbDevice.Capabilities.DeviceId))
				{
					logger.Log(TraceLevel.Error, "no IMEI: " + m_MbbDevice.ToString());
					// Fallback when capabilities give no device id: "1" followed by each character
					// of DeviceId that parses as an integer on its own, in order. A DeviceId of
					// "ab12-3" gives "1123".
					string imei = "1";
					foreach (char c in m_MbbDevice.DeviceId)
					{
						string s = new string(c, 1);
						int res;
						if(Int32.TryParse(s, out res))
							imei += s;
					}

					logger.Log(TraceLevel.Info, "created IMEI: " + imei);
					return imei;
				}
				return m_MbbDevice.Capabilities.DeviceId;
			}
		}

		public PreferredWanConnection SupportedRadioAccessTechnology
		{
			get
			{
				// No access technology is reported as supported, so the G3only branch in
				// SelectedRadioAccessTechnology is never taken and that getter returns Default.
				PreferredWanConnection retVal = PreferredWanConnection.NotSupported;
				return retVal;
			}
		}

		public PreferredWanConnection SelectedRadioAccessTechnology
		{
			get
			{
				PreferredWanConnection retVal = PreferredWanConnection.Default;
				if (m_MbbDevice == null ||
				    m_MbbDevice.Registration == null)
					return retVal;

				// G3only is reported only when G3only is supported, UMTS is not, and the current
				// data class has the HSDPA/UMTS FDD bit set; otherwise it stays Default.
				PreferredWanConnection supported = SupportedRadioAccessTechnology;

				MbbDataClass currentDataClass = m_MbbDevice.Registration.CurrentDataClass;

				if ((supported & PreferredWanConnection.G3only) != 0			//supports hsdp
				    && (supported & PreferredWanConnection.UMTS) == 0
				    && (currentDataClass & g3Only) != 0)						//seems to uses 3g
				{
					retVal = PreferredWanConnection.G3only;
				}
				return retVal;
			}
			set
			{
			}
		}


		public ulong Connect(
			string apn,
			string homeOpId,
			string user,
			string pass,
			string name,
			Security security)
		{
			logger.Log(TraceLevel.Verbose, "Connect MobileDevice:{0}", ToString());

			// Stays 0 on every failure: no profile could be created, the update failed, the
			// profile is invalid, or there is no connection object.
			ulong connectionId = 0;
			MbbSecurityType s = SecurityToMbbSecurityType(security);

			// An existing default profile is overwritten with the given settings. A new one, with
			// an icon path in the binary directory, is created only when none exists.
			IMbbProfile Profile = m_MbbDevice.DefaultProfile;
			if (Profile == null)
			{
				logger.Log(TraceLevel.Info, "no default Profile exist create one");
				string logo = EnvironmentData.GetInstance().FileSystem.BinDirectory + "VAN_Logo.ico";
				Profile = m_MbbDevice.CreateProfile(apn, user, pass, s, true, logo);
				if (Profile == null)
				{
					return connectionId;
				}
			}
			else
			{
				if (!Profile.Update(apn, user, pass, s, true))
				{
					return connectionId;
				}
			}

			if (Profile.IsValid)
			{
				if (m_MbbDevice.Connection == null)
				{
					logger.Log(TraceLevel.Error, "Connection == null");
					return connectionId;
				}

				connectionId = m_MbbDevice.Connection.Connect(Profile);
				logger.Log(TraceLevel.Info, "Connect: Id={0}", connectionId);
			}
			return connectionId;
		}

		public ulong Disconnect()
		{
			logger.Log(TraceLevel.Verbose, "Disconnect MobileDevice:{0}", ToString());

			if (m_MbbDevice == null ||
			    m_MbbDevice.Connection == null)
				return 0;

			return m_MbbDevice.Connection.Disconnect();
		}

		#region Network Functionality

		public void QueryAvailableNetworks()
		{
			if (m_MbbDevice != null)
				m_MbbDevice.ScanNetwork();
		}

		public bool SelectOperator(
			string plmn,
			PreferredWanConnection preferredRadioAccessType)
		{
			if (m_MbbDevice == null ||
			    m_MbbDevice.Registration == null)
				return false;

			MbbDataClass dataClass = 0;
			// Any value other than UMTS or G3only, including Default, maps to automatic data class
			// selection.
			switch (preferredRadioAccessType)
			{
				case PreferredWanConnection.UMTS:
					dataClass = MbbDataClass.UmtsFdd;
					break;
				case PreferredWanConnection.G3only:
					dataClass = MbbDataClass.HsdpaUmtsFdd;
					break;
				default:
					dataClass = MbbDataClass.Automatic;
					break;
			}

			// True means nothing had to change, because the device is already registered manually
			// on this PLMN with a data class sharing a bit with the requested one. Otherwise
			// manual registration is requested and false is returned, so false also covers the
			// no-device case.
			if (m_MbbDevice.Registration.ProviderId.Equals(plmn) &&
			    m_MbbDevice.Registration.RegisterMode == MbbRegisterMode.Manual &&
			    (m_MbbDevice.Registration.CurrentDataClass & dataClass) != 0)
				return true;

			m_MbbDevice.Registration.SetRegisterMode(MbbRegisterMode.Manual, plmn, dataClass);
			return false;
		}

		internal bool SignalEnableDisableSuccess { get; private set; }

		#endregion

		public string Id
		{
			get
			{
				if (m_MbbDevice == null)
					return String.Empty;
				return m_MbbDevice.DeviceId;
			}
		}

		public string Name
		{
			get
			{
				if (m_MbbDevice == null)
					return String.Empty;

				string ret = m_MbbDevice.GetNetwork().Description;

				return ret;
			}
		}

		public ISim Sim
		{
			get
			{
				// GetSimData builds a new object on every read. A missing SIM counts as an empty
				// ICCID, so none-to-none logs nothing, while an insertion or removal logs once.
				ISim sim = GetSimData();
				string lastId = lastSim != null ? lastSim.IccId : String.Empty;
				string newId = sim != null ? sim.IccId : String.Empty;

				if (!lastId.Equals(newId))
				{
					logger.Log(TraceLevel.Verbose, "GetSimData: {0}", sim);
					lastSim = sim;
				}

				return sim;
			}
		}

		/// <summary>
		/// Maps the application security setting onto the device authentication type. The mapping
		/// is not one to one: CHAP and MSCHAP both give Chap.
		/// Unlisted values give Unknown.
		/// </summary>
		private MbbSecurityType SecurityToMbbSecurityType(Security security)
		{
			switch (security)
			{
				case Security.None:
					return MbbSecurityType.None;
				case Security.PAP:
					return MbbSecurityType.Pap;
				case Security.CHAP:
				case Security.MSCHAP:
					return MbbSecurityType.Chap;
				case Security.MSCHAPv2:
					return MbbSecurityType.MsChap;
				default:
					return MbbSecurityType.Unknown;
			}
		}

		private ISim GetSimData()
		{
			if (m_MbbDevice == null)
				return null;


			// With no home provider id, a Sim is still built when the device is locked or blocked,
			// so its PIN state can be shown, but with an empty home operator id. Every other state
			// gives null.
			bool haveHomeProvider = m_MbbDevice.HomeProvider != null &&
			                        !m_MbbDevice.HomeProvider.ProviderId.Equals(String.Empty);
			string homeOpId = String.Empty;

			if (!haveHomeProvider)
			{
				if (m_MbbDevice.State != MbbDeviceState.Locked &&
				    m_MbbDevice.State != MbbDeviceState.Deviceblocked)
					return null;
				logger.Log(TraceLevel.Verbose, "SIM locked or blocked!");
			}
			else
			{
				homeOpId = m_MbbDevice.HomeProvider.ProviderId;
				logger.Log(TraceLevel.Verbose, "homeOpId: {0}", homeOpId);
			}


			Sim sim = new Sim(string.Empty, homeOpId, string.Empty, string.Empty);

			if (m_MbbDevice.Pin != null)
			{
				if (m_MbbDevice.Pin.PinType != MbbPinType.Pin1)
					logger.Log(TraceLevel.Warning, "PinType={0} not supported", m_MbbDevice.Pin.PinType);
				// Set from the PIN mode first, and may be forced to true below by an enabled or
				// blocked PIN state.
				sim.RequiresPin = (m_MbbDevice.Pin.PinMode == MbbPinMode.Disabled) ? false : true;
			}

			if (m_MbbDevice.PinInfo != null)
			{
				// Enabled gives the device's count as PIN attempts and a fixed PUK count of 9.
				// Blocked gives 0 PIN attempts and the device's count as PUK attempts. Disabled
				// sets the PUK count to -1, and other states leave both counts unset here.
				if (m_MbbDevice.PinInfo.PinState == MbbPinState.Enabled)
				{
					sim.PinAttemptsRemaining = (int) m_MbbDevice.PinInfo.AttemptsRemaining;
					sim.PukAttemptsRemaining = 9;
					sim.RequiresPin = (true);
				}
				else if (m_MbbDevice.PinInfo.PinState == MbbPinState.Blocked)
				{
					sim.PinAttemptsRemaining = (0);
					sim.PukAttemptsRemaining = (int) m_MbbDevice.PinInfo.AttemptsRemaining;
					sim.RequiresPin = (true);
				}
				else if (m_MbbDevice.PinInfo.PinState == MbbPinState.Disabled)
				{
					sim.PinAttemptsRemaining = (int) m_MbbDevice.PinInfo.AttemptsRemaining;
					sim.PukAttemptsRemaining = -1;
				}
			}

			if (m_MbbDevice.SubscriberInformation != null)
			{
				sim.IccId = m_MbbDevice.SubscriberInformation.SimIccId;
				sim.Imsi = m_MbbDevice.SubscriberInformation.SubscriberId;
				// Only the first telephone number becomes the MSISDN, and an empty list leaves it
				// unset.
				if (m_MbbDevice.SubscriberInformation.TelephoneNumbers.Length > 0)
				{
					sim.Msisdn = m_MbbDevice.SubscriberInformation.TelephoneNumbers[0];
				}
			}

			return sim;
		}

		/// <summary>
		/// Reads every public property, so building the string can write log lines (IMEI fallback,
		/// SIM change) and queries the SIM twice. Connect and Disconnect call it for their verbose
		/// log lines.
		/// </summary>
		public override string ToString()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.Append("Name:");
			sb.Append(Name);
			sb.Append(";Id:");
			sb.Append(Id);
			sb.Append(";ActivityStatus:");
			sb.Append(ActivityStatus);
			sb.Append(";FirmwareVersion:");
			sb.Append(FirmwareVersion);
			sb.Append(";Manufacturer:");
			sb.Append(Manufacturer);
			sb.Append(";Model:");
			sb.Append(Model);
			sb.Append(";Imei:");
			sb.Append(Imei);
			sb.AppendLine();

			sb.Append("Sim => ");
			if (Sim != null) sb.Append(Sim.ToString());
			else sb.Append("null");
			sb.AppendLine();

			if (m_MbbDevice != null)
			{
				sb.Append("PIN => ");
				if (m_MbbDevice.PinInfo != null) sb.Append(m_MbbDevice.PinInfo.ToString());
				else sb.Append("null");
				sb.AppendLine();

				sb.Append("Nif => ");
				if (m_MbbDevice.GetNetwork() != null) sb.Append(m_MbbDevice.GetNetwork().ToString());
				else sb.Append("null");
			}
			else
				sb.Append("m_MbbDevice => null");

			return sb.ToString();
		}

		#endregion
	}
}
