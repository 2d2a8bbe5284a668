/*
 * Adapts a mobile broadband device from the MbbManagement library to the IMobileDevice interface.
 * When the wrapped device or one of its sub-objects is null, property reads fall back to an empty
 * string, None, Any, 0 or null. Radio, connection and registration requests go straight to the
 * device's Radio, Connection and Registration objects. PIN enable and disable go through the
 * MbbManager given at construction, and a PIN change goes through a ChangePinSync helper. Each
 * read of Sim rebuilds SIM data from the device through GetSimData and ReadProfiles, and keeps the
 * last result only to log when the ICC ID changes.
 */
using System;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.DeviceAccess.Interfaces;
using Galrotro.Base.Contracts;
using System.Collections.ObjectModel;
using System.Text;
using Galrotro.Data;
using System.Diagnostics;
using Galrotro.LogEngine;
using Galrotro.MbbManagement;

namespace Galrotro.DeviceAccess.Internals
{
    internal class MobileDevice : Galrotro.DeviceAccess.Interfaces.IMobileDevice
    {
        /// <summary>
        /// Set only by the constructor, and checked for null by the members before they use it.
        /// </summary>
        private Galrotro.MbbManagement.MbbDevice m_MbbDevice;
        public MbbDevice MbbDevice { get { return m_MbbDevice; } }
        /// <summary>
        /// Last SIM returned by Sim; it is used only to detect and log an ICC ID change between
        /// reads.
        /// </summary>
        private ISim lastSim;
        private MbbManager mbbManager;
        /// <summary>
        /// Holds the signalEnableDisableSuccess argument of the most recent SetSwEnabled call that
        /// actually requested a radio state change.
        /// </summary>
        internal bool SignalEnableDisableSuccess { get; private set; }
        /// <summary>
        /// Writes to the connection-services logger, not the connection-management logger that
        /// DeviceAccessLogger uses.
        /// </summary>
        private readonly Logger logger = Logger.GetLogger(CommonStrings.ConnectionServicesLoggerName, CommonStrings.ConnectionServicesLoggerId);
        private readonly MbbDataClass g3Only = MbbDataClass.UMTS | MbbDataClass.HSDPA | MbbDataClass.HSUPA;
        private readonly MbbDataClass gprsOnly = MbbDataClass.GSM | MbbDataClass.CDMA1x;

        /// <summary>
        /// This is a direct cast, so an IMbbDevice that is not an MbbDevice throws
        /// InvalidCastException, while null passes through and leaves the wrapper reporting its
        /// fallback values.
        /// </summary>
        public MobileDevice(IMbbDevice MbbDevice, MbbManager mbbManager)
        {
            m_MbbDevice = (MbbDevice)MbbDevice;
            this.mbbManager = mbbManager;
        }

        public ActivityMode ActivityStatus
        {
            get
            {
                // Without a device or radio there is no state to report, so None is returned
                // instead of Online.
                if (m_MbbDevice == null || m_MbbDevice.Radio == null)
                    return ActivityMode.None;
                ActivityMode mode = ActivityMode.None;
                mode = ActivityMode.Online;
                if (m_MbbDevice.Radio.SoftwareRadioState == MbbRadioState.Off)
                    mode = ActivityMode.SoftwareOff;
                // This check runs after the software check, so a hardware switch-off wins: with
                // both radios off the result is HardwareOff.
                if (m_MbbDevice.Radio.HardwareRadioState == MbbRadioState.Off)
                    mode = ActivityMode.HardwareOff;
                return mode;
            }
        }

        public bool RequestPin(string pinValue, bool enterPIN)
        {
            // enterPIN chooses between enabling and disabling PIN protection for this device's Id;
            // the same pinValue is passed either way.
            if (enterPIN)
                mbbManager.PINEnable(pinValue, Id);
            else
                mbbManager.PINDisable(pinValue, Id);
            // true only means the request was handed to the manager; the results of PINEnable and
            // PINDisable are not inspected here.
            return true;


        }

        public bool ChangePin(string oldValue, string newValue)
        {
            // A new ChangePinSync is built on each call from the manager and this device, and its
            // result is returned unchanged.
            ChangePinSync ch = new ChangePinSync(this.mbbManager, this);
            return ch.ChangePin(oldValue, newValue); 
        }

        public void SetSwEnabled(bool enable, bool signalEnableDisableSuccess)
        {
            // Equality is left-associative, so this reads (SoftwareRadioState == On) == enable:
            // with enable true and the radio already On the test is true and nothing is sent. The
            // flag below is therefore updated only when a change is actually requested.
            if (m_MbbDevice == null || m_MbbDevice.Radio == null || m_MbbDevice.Radio.SoftwareRadioState == MbbRadioState.On  == enable)
                return;
            MbbRadioState newState = enable ? MbbRadioState.On : MbbRadioState.Off;
            // Stored before the radio call, so the value is already in place when the state change
            // is issued.
            this.SignalEnableDisableSuccess = signalEnableDisableSuccess;
            this.m_MbbDevice.Radio.SetSoftwareRadioState(newState );
        }

        /// <summary>
        /// Like Manufacturer, Model and Imei, this yields an empty string rather than null when the
        /// device or its capabilities are missing.
        /// </summary>
        public string FirmwareVersion 
        {
            get
            {
                if (m_MbbDevice == null || m_MbbDevice.Capabilities == null)
                    return String.Empty;
                return m_MbbDevice.Capabilities.FirmwareInfo; 
            }
        }

        public string Manufacturer 
        {
            get
            {
                if (m_MbbDevice == null || m_MbbDevice.Capabilities == null)
                    return String.Empty;
                return m_MbbDevice.Capabilities.Manufacturer;
            }
        }

        public string Model 
        {
            get
            {
                if (m_MbbDevice == null || m_MbbDevice.Capabilities == null)
                    return String.Empty;
                return m_MbbDevice.Capabilities.Model; 
            }
        }

        public string Imei
        {
            get
            {
                if (m_MbbDevice == null || m_MbbDevice.Capabilities == null)
                    return String.Empty;
                // The IMEI comes from Capabilities.DeviceID, while Id reads the DeviceID of the
                // device object itself.
                return m_MbbDevice.Capabilities.DeviceID; 
            }
        }

        public PreferredWanConnection SupportedRadioAccessTechnology
        {
            get
            {
                PreferredWanConnection pwc = PreferredWanConnection.NoRaTech;
                return pwc;
            }
        }

        public PreferredWanConnection SelectedRadioAccessTechnology
        {
            get
            {
                PreferredWanConnection connection = PreferredWanConnection.Any;
                // Without registration data the default Any is returned.
                if (m_MbbDevice == null || m_MbbDevice.Registration == null)
                    return connection;
                PreferredWanConnection suppRat = SupportedRadioAccessTechnology;
                MbbDataClass mbbPref = m_MbbDevice.Registration.CurrentDataClass;
                // GprsOnly is reported only when the supported technology includes GprsOnly but
                // not Network3G and the current data class has any UMTS, HSDPA or HSUPA bit; every
                // other case keeps Any.
                if ((suppRat & PreferredWanConnection.GprsOnly) != 0
                    && (suppRat & PreferredWanConnection.Network3G) == 0)
                {
                    if ((mbbPref & g3Only) != 0)
                    {
                        connection = PreferredWanConnection.GprsOnly;
                    }
                }
                return connection;
            }
            set
            {
            }
        }

        public ulong Connect()
        {
            if (m_MbbDevice == null || m_MbbDevice.Connection == null)
            {
                // 0 is returned when there is no connection object to ask; otherwise the value is
                // whatever Connection.Connect returns.
                return 0;
            }
            return m_MbbDevice.Connection.Connect();
        }

        public ulong Connect(string apn, string homeOpId, string user, string pass, string name, Security security)
        {
            logger.Log(TraceLevel.Verbose,"Connect MobileDevice:{0}", this.Name);
            ulong result = 0;

            // Like the other members, this overload returns 0 when the device or its connection is
            // null.
            if (m_MbbDevice == null || m_MbbDevice.Connection == null)
                return result;
            // Existing device profiles are searched first: CheckAndUpdate is given apn, user, pass
            // and security, and the first profile for which it returns true ends the search.
            ReadOnlyCollection<IMbbProfile> pros = m_MbbDevice.GetProfiles();
            IMbbProfile mbbProf = null;
            this.logger.Log(TraceLevel.Verbose,"Search profiles: {0}", pros.Count);
            foreach(IMbbProfile profile in pros)
            {
                this.logger.Log(TraceLevel.Verbose, profile.ToString());
                bool found = profile.CheckAndUpdate(apn, user, pass, security);
                if (found)
                {
                    this.logger.Log(TraceLevel.Verbose,"Found to connect: {0}", profile.ToString());
                    mbbProf = profile;
                    break;
                }
            }
            if (mbbProf == null)
            {
                // With no match, a new profile is created from the same credentials; name is used
                // only in this log message and is not passed to CreateProfile.
                this.logger.Log(TraceLevel.Verbose,"No matching profile found create new {0}", name);
                mbbProf = m_MbbDevice.CreateProfile(apn, user, pass, security);
                this.logger.Log(TraceLevel.Verbose,"*MBB MD.Connect: {0}", mbbProf.ToString());
            }
            if (mbbProf != null )
            {
                // The profile is connected only if the IMBbObject view reports it valid; an
                // invalid or null profile leaves the result at 0.
                if(((IMbbObject)mbbProf).IsValid)
                {
                    result = m_MbbDevice.Connection.Connect(mbbProf);
                    this.logger.Log(TraceLevel.Verbose,"*MBB MD.Connect: Id={0}", result);
                }
            }
            return result;
        }

        public ulong Connect(IMobileProfile profile)
        {
            return 0;
        }

        public ulong Disconnect()
        {
            if (m_MbbDevice == null || m_MbbDevice.Connection==null)
                return 0;
            return m_MbbDevice.Connection.Disconnect();
        }

        public void QueryAvailableNetworks()
        {
            // Only starts a network scan on the device; no scan result is returned here.
            if (m_MbbDevice != null)
                m_MbbDevice.ScanNetwork();
        }

        public bool SelectOperator(string plmn, ConnectionType connectionType)
        {
            if (m_MbbDevice == null || m_MbbDevice.Registration == null)
                return false;
            // NotSpecified is kept for connection types the switch does not map, and the test
            // below treats it as accepting any data class.
            MbbDataClass mbbDataClass = MbbDataClass.NotSpecified;
            
            switch(connectionType)
            {
                case ConnectionType.GPRS:
                    mbbDataClass = MbbDataClass.GSM;
                    break;
                case ConnectionType.CDMA:
                    mbbDataClass = MbbDataClass.CDMA1x;
                    break;
                case ConnectionType.HSPA:
                    mbbDataClass = MbbDataClass.UMTS;
                    break;
                case ConnectionType.HSDPA:
                    mbbDataClass = MbbDataClass.HSDPA;
                    break;
                case ConnectionType.HSUPA:
                    mbbDataClass = MbbDataClass.HSUPA;
                    break;
            }

            // Nothing is sent when the device is already manually registered on plmn with an
            // acceptable data class. For example, with HSDPA the current data class must contain
            // the HSDPA bit, and then true is returned.
            if (m_MbbDevice.Registration.ProviderID.Equals(plmn) && m_MbbDevice.Registration.RegisterMode == MbbRegisterMode.Manual
                && (mbbDataClass == MbbDataClass.NotSpecified || (m_MbbDevice.Registration.CurrentDataClass & mbbDataClass) != MbbDataClass.NotSpecified))
                return true;
            // Otherwise manual registration is requested and false is returned, so false here
            // means a registration change was started.
            m_MbbDevice.Registration.SetRegisterMode(MbbRegisterMode.Manual , plmn, mbbDataClass);
            return false;
        }

        public string Id 
        {
            get 
            {
                if (m_MbbDevice == null)
                    return String.Empty;
                return m_MbbDevice.DeviceID;
            }
        }

        public string Name 
        {
            get 
            {
                if (m_MbbDevice == null )
                    return String.Empty;
                // The name is the description of the network returned by GetNetwork, not a
                // capability field.
                string retVal = m_MbbDevice.GetNetwork().Description;
                return retVal;
            }
        }

        public ISim Sim
        {
            get
            {
                // Each read queries the device again, so ToString, which reads Sim twice, builds
                // the SIM data twice.
                ISim tmpSim = this.GetSimData();

                string lastSimId;
                if (lastSim != null)
                    lastSimId = lastSim.IccId;
                else
                    lastSimId = String.Empty;
                string newSimId;
                if (tmpSim != null) 
                    newSimId = tmpSim.IccId ;
                else
                    newSimId = String.Empty;
                // A null SIM counts as an empty ICC ID, so a SIM appearing or disappearing counts
                // as a change; only on a change is the new value logged and remembered.
                if(!lastSimId.Equals(newSimId))
                    {
                        this.logger.Log(TraceLevel.Verbose,"MBB* MobileDevice.GetSimData: {0}", tmpSim );

                        lastSim = tmpSim;
                    }
                return tmpSim;
            }
        }

        private ISim GetSimData()
        {
            if (m_MbbDevice == null)
                return null;
            // A SIM counts as detected when the home provider exists and has a non-empty provider
            // ID.
            bool simDetected = !(this.m_MbbDevice.HomeProvider == null || ( this.m_MbbDevice.HomeProvider.ProviderID.Equals(String.Empty)));


            string imsi = String.Empty;
            if (!simDetected  )
            {
                // Without a detected SIM, data is still built for a PIN- or PUK-locked device so
                // its lock state and attempt counts can be reported; any other state yields null.
                if(m_MbbDevice.State != MbbDeviceState.PINLocked 
                    && m_MbbDevice.State != MbbDeviceState.PUKLocked)
                    return null;
                this.logger.Log(TraceLevel.Verbose,"SIM locked or blocked!");
            }
            else
            {
                // The home provider ID becomes the initial IMSI; subscriber information further
                // down replaces it when available.
                imsi = m_MbbDevice.HomeProvider.ProviderID;
                this.logger.Log(TraceLevel.Verbose,"homeOpId: {0}", imsi);
            }
            Sim s = new Sim(String.Empty, imsi, String.Empty, String.Empty);
            if (m_MbbDevice.PIN != null)
            {
                // A PIN type other than Legacy is only logged as unsupported, and RequiresPin is
                // still taken from the PIN mode.
                if (m_MbbDevice.PIN.PinType != MbbPINType.Legacy)
                    this.logger.Log(TraceLevel.Warning,"PinType={0} not supported", m_MbbDevice.PIN.PinType);
                s.RequiresPin = (m_MbbDevice.PIN.PinMode == MbbPINMode.Enabled);
            }
            if (m_MbbDevice.PINInfo != null)
            {
                this.logger.Log(TraceLevel.Verbose, "PinState={0}", m_MbbDevice.PINInfo.pinState);
                // The PINInfo state overrides these values. Disabled reports the attempts as PIN
                // attempts with a fixed 9 PUK attempts, and Enabled reports them as PUK attempts
                // with 0 PIN attempts; both set RequiresPin. NotInitialized reports PIN attempts
                // and -1 PUK attempts without touching RequiresPin.
                if (m_MbbDevice.PINInfo.pinState == MbbPINState.Disabled)
                {
                    s.PinAttempsRemaining = (int)m_MbbDevice.PINInfo.AttemptsRemaining;
                    s.PukAttempsRemaining = 9;
                    s.RequiresPin = true;
                }
                else if (m_MbbDevice.PINInfo.pinState == MbbPINState.Enabled)
                {
                    s.PinAttempsRemaining = 0;
                    s.PukAttempsRemaining = (int)m_MbbDevice.PINInfo.AttemptsRemaining;
                    s.RequiresPin = true;
                }
                else if (m_MbbDevice.PINInfo.pinState == MbbPINState.NotInitialized)
                {
                    s.PinAttempsRemaining = (int)m_MbbDevice.PINInfo.AttemptsRemaining;
                    s.PukAttempsRemaining = -1;
                }
            }
            if (m_MbbDevice.SubscriberInformation != null )
            {
                s.IccId = m_MbbDevice.SubscriberInformation.SimIccID;
                s.IMSI = m_MbbDevice.SubscriberInformation.SubscriberID;
                // Only the first telephone number becomes the MSISDN; with none, the value set by
                // the constructor stays.
                if (m_MbbDevice.SubscriberInformation.TelephoneNumbers.Length > 0)
                    s.Msisdn = m_MbbDevice.SubscriberInformation.TelephoneNumbers[0];
            }
            // Profiles are read last and attached to this SIM object.
            this.ReadProfiles(s);

            return s;
        }

        private void ReadProfiles(ISim simData)
        {
            if (m_MbbDevice == null || simData == null)
                return;
            try
            {
                ReadOnlyCollection<IMbbProfile> profiles =  m_MbbDevice.GetProfiles();
                IMobileProfile mProf;
                foreach (IMbbProfile prof in profiles)
                {
                    // Every device profile is added to the SIM with its name, access string and
                    // home provider name, and its default flag is copied. The cast holds because
                    // GetSimData passes its own Sim here.
                    mProf = ((Sim)simData).AddProfile(prof.Name, prof.AccessString, prof.HomeProviderName);
                    mProf.IsDefault = prof.IsDefault;
                }
            }
            catch (System.Exception e)
            {
                // Any failure is logged and swallowed, so the SIM is still returned with the
                // profiles added before the failure.
                this.logger.Log(TraceLevel.Error,e);
            }
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            // Builds one semicolon-separated line of device fields; a non-null SIM is appended on
            // its own line, and a null one as ";Sim: null".
            sb.Append("Name:");
            sb.Append(this.Name);
            sb.Append(";ActivityStatus:");
            sb.Append(this.ActivityStatus);
            sb.Append(";FirmwareVersion:");
            sb.Append(this.FirmwareVersion);
            sb.Append(";Id:");
            sb.Append(Id);
            sb.Append(";Imei:");
            sb.Append(Imei);

            if (this.Sim != null)
            {
                sb.AppendLine();
                sb.Append("Sim:");
                sb.Append(this.Sim.ToString ());
            }
            else
            {
                sb.Append(";Sim: null");
            }
            
            return sb.ToString();
        }
    }
}
