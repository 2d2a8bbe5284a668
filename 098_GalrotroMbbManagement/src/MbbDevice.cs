/*
 * Holds the last known state of one broadband device. MbbManager creates it with an ID and fills
 * the sub-objects through the internal Set methods, while callers read them through the interface
 * properties. Until set, those properties are null, except State, which starts Off, and PinInfo,
 * which starts as an empty MbbPinInfo. Profiles are read again from the manager's profile helper
 * on each request and parsed from their XML. Network, scan and SMS calls hand the device ID, or
 * the device itself, to helpers owned by the manager.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Xml;
using MbnApi;

namespace Galrotro.MbbManagement
{
    /// <summary>
    /// A mobile broadband device and what MbbManager last read from it. The values are set by
    /// MbbManager; profiles, network scan and SMS calls go through the manager's helpers.
    /// </summary>
    public class MbbDevice : IMbbDevice
    {
        private readonly MbbManager m_mbbManager;
        /// <summary>
        /// Refilled in place by ReadPreferredProviders. PreferredProviders wraps this same list
        /// without copying it, so a collection obtained earlier also shows later changes.
        /// </summary>
        private readonly List<IMbbProvider> m_listPreferredProviders = new List<IMbbProvider>();
        /// <summary>
        /// Cleared and refilled by every GetProfiles call, DefaultProfile included. Collections
        /// returned earlier wrap this list, so their contents change when profiles are read again.
        /// </summary>
        private readonly List<IMbbProfile> m_listProfiles = new List<IMbbProfile>();
        /// <summary>
        /// Created on the first GetNetwork call and reused after that.
        /// </summary>
        private MbbNetwork m_Network;

        internal MbbDevice(string deviceId, MbbManager manager)
        {
            this.DeviceId = deviceId;
            this.m_mbbManager = manager;
            this.State = MbbDeviceState.Off;
            this.PinInfo = new MbbPinInfo();
        }

        public string DeviceId { get; private set; }
        public MbbDeviceState State { get; internal set; }
        public bool InEmergencyMode { get; internal set; }
        public IMbbDeviceCapabilities Capabilities { get; private set; }
        public IMbbConnection Connection { get; private set; }
        public IMbbProvider HomeProvider { get; private set; }
        public IMbbRadio Radio { get; private set; }
        public IMbbRegistration Registration { get; private set; }
        public IMbbSignal Signal { get; private set; }
        public IMbbPin Pin { get; private set; }
        public IMbbPinInfo PinInfo { get; private set; }
        public MbbSubscriberInformation SubscriberInformation { get; private set; }
        internal MbbSmsConfiguration SmsConfiguration { get; private set; }

        public ReadOnlyCollection<IMbbProvider> PreferredProviders
        {
            get { return new ReadOnlyCollection<IMbbProvider>(this.m_listPreferredProviders); }
        }

        /// <summary> Reads the profiles again and gives the first default one, or null. </summary>
        public IMbbProfile DefaultProfile
        {
            get
            {
                // Each access runs a full GetProfiles read and so refreshes m_listProfiles as a
                // side effect. The cast to MbbProfile holds because GetProfiles adds only
                // MbbProfile items.
                foreach (MbbProfile profile in this.GetProfiles())
                {
                    if (profile.IsDefault)
                    {
                        return profile;
                    }
                }

                return null;
            }
        }

        internal void SetCapabilities(MbbDeviceCapabilities capabilities) { this.Capabilities = capabilities; }
        internal void SetConnection(MbbConnection connection) { this.Connection = connection; }
        internal void SetHomeProvider(MbbProvider homeProvider) { this.HomeProvider = homeProvider; }
        internal void SetRadio(MbbRadio radio) { this.Radio = radio; }
        internal void SetRegistration(MbbRegistration registration) { this.Registration = registration; }
        internal void SetSignal(MbbSignal signal) { this.Signal = signal; }
        internal void SetPin(MbbPin pin) { this.Pin = pin; }
        internal void SetPinInfo(MbbPinInfo pinInfo) { this.PinInfo = pinInfo; }
        internal void SetSubscriberInformation(MbbSubscriberInformation information) { this.SubscriberInformation = information; }
        internal void SetSmsConfiguration(MbbSmsConfiguration configuration) { this.SmsConfiguration = configuration; }

        /// <summary>
        /// Creates and stores a profile for the SIM and home provider of the device; the icon is
        /// taken only when its file exists. Check IsValid of the result.
        /// </summary>
        public IMbbProfile CreateProfile(string apn, string user, string password, MbbSecurityType security, bool isDefault, string iconFilePath)
        {
            MbbProfile profile = new MbbProfile(this.m_mbbManager.ProfileHelper);
            profile.AccessString = apn;
            profile.UserName = user;
            profile.Password = password;
            // The security type is translated into the profile's auth protocol by
            // MbbProfile.GetAuthProtocol.
            profile.AuthProtocol = MbbProfile.GetAuthProtocol(security);
            profile.IsDefault = isDefault;
            // Without subscriber information or a home provider, the profile is created with those
            // fields left unset.
            if (this.SubscriberInformation != null)
            {
                profile.SubscriberId = this.SubscriberInformation.SubscriberId;
            }

            if (this.HomeProvider != null)
            {
                profile.HomeProviderName = this.HomeProvider.ProviderName;
            }

            // File.Exists returns false for a null, empty or missing path, so such a path leaves
            // the profile without an icon and raises no error.
            if (File.Exists(iconFilePath))
            {
                profile.IconFilePath = iconFilePath;
            }

            profile.Create();
            return profile;
        }

        /// <summary> Reads the stored profiles of the device again. </summary>
        public ReadOnlyCollection<IMbbProfile> GetProfiles()
        {
            this.m_listProfiles.Clear();
            // A null array leaves the cleared list empty, so an empty collection is returned.
            IMbnConnectionProfile[] profiles = this.m_mbbManager.ProfileHelper.GetConnectionProfiles(this.DeviceId);
            if (profiles != null)
            {
                foreach (IMbnConnectionProfile profile in profiles)
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    // An XmlException from profile data that is not well-formed is not caught
                    // here. The call then ends with the list holding only the profiles added
                    // before it.
                    xmlDoc.LoadXml(profile.GetProfileXmlData());
                    this.m_listProfiles.Add(new MbbProfile(xmlDoc.DocumentElement, this.m_mbbManager.ProfileHelper, profile));
                }
            }

            return new ReadOnlyCollection<IMbbProfile>(this.m_listProfiles);
        }

        /// <summary> One network object per device, so its counter base survives the calls. </summary>
        public IMbbNetwork GetNetwork()
        {
            if (this.m_Network == null)
            {
                this.m_Network = new MbbNetwork();
            }

            // The information is read again on every call, including when the existing object is
            // reused.
            this.m_Network.ReadInformation(this.DeviceId);
            return this.m_Network;
        }

        /// <summary> Starts a network scan; the result comes with OnScanNetworkComplete. </summary>
        public ulong ScanNetwork()
        {
            return this.m_mbbManager.FunctionLib.ScanNetwork(this.DeviceId);
        }

        public ulong ReadSmsMsgs()
        {
            return this.m_mbbManager.SmsManager.ReadSms(this.DeviceId);
        }

        public ReadOnlyCollection<IMbbSmsIn> GetSmsMsgs(MbbSmsMessageFilter messageFilter)
        {
            return this.m_mbbManager.SmsManager.GetSmsMsgs(this, messageFilter, 0);
        }

        public ulong SendSmsMsg(MbbSmsOut smsOut)
        {
            return this.m_mbbManager.SmsManager.SendSmsMsg(this, smsOut);
        }

        /// <summary> Failures leave the list empty. </summary>
        internal void ReadPreferredProviders(IMbnInterface mbnInterface)
        {
            // The list is cleared before the try. If reading fails, it is therefore empty, or
            // holds only the providers added before the failure.
            this.m_listPreferredProviders.Clear();
            try
            {
                foreach (MBN_PROVIDER mbnProvider in mbnInterface.GetPreferredProviders())
                {
                    MbbProvider provider = new MbbProvider();
                    provider.SetMbnProvider(mbnProvider);
                    this.m_listPreferredProviders.Add(provider);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged at Verbose level and not rethrown, so a caller cannot
                // tell a failure from a device without preferred providers.
                MbbLogger.LogMessage(TraceLevel.Verbose, "ReadPreferredProviders: " + ex.Message);
            }
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // The first line always has the ID and state. Registration and home provider each add
            // a line only when they are set.
            sb.Append("MbbDevice => DeviceId: " + this.DeviceId + "; State: " + this.State);
            if (this.Registration != null)
            {
                sb.AppendLine();
                sb.Append(this.Registration.ToString());
            }

            if (this.HomeProvider != null)
            {
                sb.AppendLine();
                sb.Append(this.HomeProvider.ToString());
            }

            return sb.ToString();
        }
    }
}
