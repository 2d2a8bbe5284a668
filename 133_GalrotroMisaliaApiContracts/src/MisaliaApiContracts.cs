using System;
using System.Runtime.Serialization;

namespace Galrotro.MisaliaApi.Contracts
{
    /// <summary>
    /// Plain holder for the email, phone and URL that a SIM activation prompt can offer. Any of
    /// them may be null.
    /// </summary>
    public class SimActivation
    {
        public string Email { get; set; }
        public string Phone { get; set; }
        public string Url { get; set; }
    }

    /// <summary>
    /// Carries how many PIN and PUK attempts remain, so a caller can prompt for the right code
    /// before the SIM locks further.
    /// </summary>
    public class PinPukRequiredException : Exception
    {
        public PinPukRequiredException() { }
        /// <summary>
        /// The counts are stored as given; nothing here checks that they are zero or more.
        /// </summary>
        public PinPukRequiredException(string message, Exception inner, int remainingPin, int remainingPuk)
            : base(message, inner)
        {
            this.RemainingPin = remainingPin;
            this.RemainingPuk = remainingPuk;
        }
        /// <summary>
        /// Restores the attempt counts from the keys written in GetObjectData. A key renamed in one
        /// place and not the other makes GetInt32 throw during deserialization.
        /// </summary>
        protected PinPukRequiredException(
          SerializationInfo info,
          StreamingContext context)
            : base(info, context)
        {
            RemainingPin = info.GetInt32("RemainingPin");
            RemainingPuk = info.GetInt32("RemainingPuk");
        }

        /// <summary>
        /// The counts are added before the base data. Each key is unique within the info, so order
        /// only matters for readability, but the names must stay in step with the serialization
        /// constructor.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("RemainingPin", RemainingPin, typeof(int));
            info.AddValue("RemainingPuk", RemainingPuk, typeof(int));
            base.GetObjectData(info, context);
        }

        public int RemainingPin { get; set; }
        public int RemainingPuk { get; set; }
    }

    /// <summary>
    /// Raised when the SIM must be activated first. Htmlfile names a page to show, and
    /// SimActivation holds the contact details for completing activation.
    /// </summary>
    public class SimActivationRequiredException : Exception
    {
        public SimActivationRequiredException() { }
        public SimActivationRequiredException(string message, Exception inner, string htmlFile, SimActivation simActivation)
            : base(message, inner)
        {
            this.Htmlfile = htmlFile;
            this.SimActivation = simActivation;
        }
        /// <summary>
        /// Restores Htmlfile from the "Htmlfile" key. That key must match the one written in
        /// GetObjectData.
        /// </summary>
        protected SimActivationRequiredException(
          SerializationInfo info,
          StreamingContext context)
            : base(info, context)
        {
            Htmlfile = info.GetString("Htmlfile");
        }

        /// <summary>
        /// Writes both properties under fixed key names that the serialization constructor reads
        /// back by the same strings.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Htmlfile", Htmlfile, typeof(string));
            info.AddValue("SimActivation", SimActivation, typeof(SimActivation));
            base.GetObjectData(info, context);
        }

        /// <summary>
        /// Eg. disconnect.htm
        /// </summary>
        public string Htmlfile { get; set; }
        public SimActivation SimActivation { get; set; }
    }

    /// <summary>
    /// Implicit values StepDown = 0, Manual = 1, SpecialManual = 2. A switching behaviour left
    /// unset therefore reads as StepDown.
    /// </summary>
    public enum AbcSuspendMethod
    {
        /// <summary>
        /// Not used
        /// </summary>
        StepDown,

        /// <summary>
        /// User controlled suspend
        /// </summary>
        Manual,

        /// <summary>
        /// Same as above but allows a Suspend in all levels (even 1 .. 3)
        /// </summary>
        SpecialManual,
    }

    /// <summary>
    /// Powers of two with gaps (8 is unused). Keep the numbers, since the enum is serializable and
    /// the values can be stored.
    /// </summary>
    [Serializable]
    public enum AccountType
    {
        Unknown = 0,
        Contract = 1,
        Prepaid = 2,
        WebSession = 4,
        Custom = 16,
        CustomWebSession = 32,

        // Names the API (132) uses
        A0 = Unknown,
    }

    /// <summary>
    /// Implicit values start at Unknown = 0, so a default ActivityMode means Unknown. Insert new
    /// members only at the end to keep stored values stable.
    /// </summary>
    [Serializable]
    public enum ActivityMode
    {
        Unknown,
        NoDevice,
        HwDisabled,
        SwDisabled,
        Active,
        SwUnknown,

        // Names the API (132) uses
        On = Active,
    }

    public enum Allowed
    {
        NotSet = 0,
        OwnNetworkOnly = 1,
        OtherNetworksOnly = 2,
        AllNetworks = 3,

        // Names the API (132) uses
        All = AllNetworks,
    }

    public enum ApplicationType
    {
        User = 0,
        OpCo = 1,
        SmsApplication = 2,
        VpnClient = 3,
        VoiceClient = 4,
        WlanClient = 9
    }

    /// <summary>
    /// WS is 0x03, not a new bit, so these channels are single choices and cannot be combined.
    /// </summary>
    public enum ChannelType
    {
        None = 0x0,
        SMS = 0x01,
        USSD = 0x02,
        WS = 0x03,
        MIG = 0x04,
    }

    /// <summary>
    /// Manual is 3, which is Automatic 1 | Confirmed 2. Treat the members as exclusive choices.
    /// </summary>
    public enum ConnectionBehaviour
    {
        NotSet = 0,
        Automatic = 0x1,
        Confirmed = 0x2,
        Manual = 0x3,

        // Names the API (132) uses
        AllDataOverVpn = 0x4,
    }

    /// <summary>
    /// These are identifiers, not flags. HSDPA 3 equals GPRS 1 | G3 2, so OR-ing bearers together
    /// gives ambiguous results.
    /// </summary>
    [Serializable]
    public enum ConnectionType
    {
        Unknown = 0,
        GPRS = 0x1,
        G3 = 0x2,
        HSDPA = 0x3,
        EDGE = 0x4,
        HSUPA = 0x10,
        HSPAPLUS = 0x20,
        HSPADC = 0x40,
        CSD = 0x80,
        WLAN = 0x100,
        HSCSD = 0x200,
        GSM = 0x400,
        NoService = 0x800,
        LTE1 = 0x1000,
        LTE2 = 0x2000,
        LTE3 = 0x4000,
        LTE4 = 0x10000,
        LTE5 = 0x20000,
        LTE6 = 0x40000,
        /// <summary>
        /// LTE takes 0x8000, between LTE3 0x4000 and LTE4 0x10000. Numeric order therefore does not
        /// follow member order, so range comparisons over the LTE members do not work.
        /// </summary>
        LTE = 0x8000,
        HSPA = 0x80000,

        // Names the API (132) uses
        IP = 0x100000,
    }

    public enum DataBaseRequestState
    {
        NotStarted = 0,
        Initiated = 1,
        CompletedOk = 2,
        Failed = 3,

        // Names the core/GUI use (MyLocation, 061)
        RequestStart = Initiated,
        RequestEndOk = CompletedOk,
        RequestEndFail = Failed,

        // Names the API (132) uses
        NotRequested = NotStarted,
        PerformingRequest = Initiated,
        Ok = CompletedOk,
        Fail = Failed,
    }

    /// <summary>
    /// Flags enum, so a shortcut can be placed in several destinations at once. None is 0x0001, not
    /// 0, so it is a real bit: combining it with another value keeps that bit set, and
    /// HasFlag(None) is only true when bit 0x0001 is present.
    /// </summary>
    [Serializable(), Flags]
    public enum Destination
    {
        None = 0x0001,
        InformationMenu = 0x0002,
        MyAccountMenu = 0x0004,
        ApplicationButtonMenu = 0x0008,
        ShortcutBar = 0x0010,
        /// <summary>
        /// Values jump from 0x0010 to 0x0100 and from 0x0400 to 0x1000. The unused bits are free,
        /// but the existing values must keep their numbers for stored settings to stay valid.
        /// </summary>
        CustomRibbonTabGroup1 = 0x0100,
        CustomRibbonTabGroup2 = 0x0200,
        CustomRibbonTabGroup3 = 0x0400,
        Desktop = 0x1000,
        AllProgramsMenu = 0x2000,
        Favorites = 0x4000,
        CustomView = 0x8000,
        CustomViewGroup1 = 0x10000,
        CustomViewGroup2 = 0x20000,
        CustomViewGroup3 = 0x40000,
        ShortcutView = 0x80000
    }

    [Serializable]
    public enum DeviceType
    {
        None = 0,
        PCdatacard = 1,
        MobilePhone = 2,
        Embedded = 4,
        Wlan = 8,
        Modem = 0x10,
        ISDN = 0x20,
        DialUp = 0x40,

        // Names the API (132) uses
        Mobile = PCdatacard,
    }

    /// <summary>
    /// GpsNotPresent is 0 and is therefore the default state before any report arrives.
    /// </summary>
    public enum GpsDeviceState
    {
        GpsNotPresent,
        GpsOff,
        GpsOnNoFix,
        GpsOnFix,
        GpsOnNotResponding,

        // Names the core/GUI use (MyLocation, 061)
        GpsDeviceNotPresent = GpsNotPresent,
        GpsDeviceOff = GpsOff,
        GpsDevicePresentAndTurnedOff = GpsOff,
        GpsDeviceHasNoFix = GpsOnNoFix,
        GpsDeviceHasFix = GpsOnFix,
        GpsDeviceNotResponding = GpsOnNotResponding,

        // Names the API (132) uses
        NotFound = GpsNotPresent,
        Disabled = GpsOff,
        Starting = GpsOnNoFix,
        NoData = GpsOnNoFix,
        Warning = GpsOnNoFix,
        Operational = GpsOnFix,
        Ok = GpsOnFix,
        Fault = GpsOnNotResponding,
    }

    /// <summary>
    /// Settings and control for automatic best-connection switching. International, National and
    /// NoAbc each hold a ranked set of service modules.
    /// </summary>
    public interface IAlwaysBestConnected : IMisaliaApi
    {
        IAutoVpn AutoVpn { get; }
        bool Feature { get; }
        IServiceModules International { get; }
        IServiceModules National { get; }
        IServiceModules NoAbc { get; }
        bool Subscribed { get; }
        bool InCorporateScenario { get; }
        IAnchorPoint CorporateAnchorPoint { get; set; }


        string SubscriptionPlmn { get; }
        ISwitchingBehaviour SwitchingBehaviour { get; set; }

        /// <summary>
        /// Pause and Resume suspend and restart switching. Update re-applies the current settings.
        /// </summary>
        void Pause();
        void Resume();
        void Update();
    }

    public interface IAnchorPoint
    {
        /// <summary>
        /// Default 80 Wi-Fi 200 LAN
        /// </summary>
		int Latency { get; set; }
		string ResponsePattern { get; set; }
		string Server { get; set; }

        ///<see cref="Object.ToString"/>
        string ToString();
    }

    public interface IAutoVpn
    {
        /// <summary>
        /// Allow Vpn for other WLAN
        /// </summary>
        bool OtherWlan { get; set; }
        /// <summary>
        /// Allow Vpn for preferred WLAN
        /// </summary>
        bool PreferredWlan { get; set; }
        /// <summary>
        /// Allow Vpn for all services = VPN Global
        /// </summary>
        bool VpnGlobal { get; set; }
        /// <summary>
        /// Allow Vpn for web sessions
        /// </summary>
        bool WebSessions { get; set; }
        /// <summary>
        /// Allow Vpn for wide wan
        /// </summary>
        bool WWAN { get; set; }

    }

    public interface IContact
    {
        string Name { get; set; }
        string Phone { get; set; }

    }

    public interface IContactDatabase
    {
        /// <summary>
        /// Single insert keyed by number. Use the list overload for many contacts.
        /// </summary>
        void Add(string number, string name);

        /// <summary>
        /// Bulk insert of contacts. Handles duplicates. Fastest method when a lot of contacts are used
        /// </summary>
        void Add(System.Collections.Generic.List<IContact> contacts);

        /// <summary>
        /// Looks up the display name stored for a phone number.
        /// </summary>
        string ContactName(string phone);

        /// <summary>
        /// Reads all contacts from the MasContacts database
        /// </summary>
        System.Collections.Generic.List<IContact> Read();

        /// <summary>
        /// Gets a list of contacts that match the phone number of name.
        /// </summary>
        /// <param name="number">It will ignore spaces - ie. it will match 46123456 and 4612345 6</param>
        System.Collections.Generic.List<IContact> Read(string number);

        void Remove(string number, string name);

        void Remove(IContact contact);

        /// <summary>
        /// The number is a key. You can not update the number.
        /// </summary>
        void Update(IContact contact);
    }

    public interface IContactManager : IMisaliaApi
    {
        IContactDatabase ContactDatabase { get; }

        IContactalvoZo ContactSim { get; }

        IContactalvoZo ContactDevice { get; }
    }

    /// <summary>
    /// Base for Sim and Device contact handling
    /// </summary>
    public interface IContactalvoZo
    {
        /// <summary>
        /// Write one or, more contact(s) to ContactalvoZo. !! Without checking for duplicates.!!
        /// </summary>
        void Add(string number, string name);

        /// <summary>
        /// Bulk insert of contacts. !! Without checking for duplicates.!!
        /// </summary>
        void Add(System.Collections.Generic.List<IContact> contacts);

        System.Collections.Generic.List<IContact> Read();

        /// <summary>
        /// Remove all contacts from the mobile contact database
        /// </summary>
        void RemoveAll();

        /// <summary>
        /// Update the contacts in the memory
        /// </summary>
        void Refresh();

        /// <summary>
        /// True if the mobile device support this contact source.
        /// </summary>
        bool Supported { get; set; }

        /// <summary>
        /// Number of contact capable of being stored in this mobile device (ie. SIM)
        /// </summary>
        int Capacity { get; set; }

        /// <summary>
        /// Number of contacts in storage
        /// </summary>
        int Count { get; set; }

        /// <summary>
        /// Max number of characters in name
        /// </summary>
        int MaxNameLength { get; set; }

        /// <summary>
        /// Max number of character in number
        /// </summary>
        int MaxNumberLength { get; set; }

        /// <summary>
        /// Supports unicode (2 byte or more)
        /// </summary>
        bool Unicode { get; set; }
    }

    public interface IGpsPositionData : IPositionData
    {
        /// <summary>
        /// Altitude in meters above or below sea level
        /// </summary>
        double Altitude { get; }
        /// <summary>
        /// Nr of active Satellites
        /// </summary>
        int NumberOfSatellites { get; }

    }

    public interface ILocation : IMisaliaApi
    {

        /// <summary>
        /// Current position, as provided by the Gps or Cell DB. Value is null if there isn't any value yet
        /// </summary>
        IPositionData Position { get; }
        /// <summary>
        /// Enabled/Disabled/NotPresent/NotResponding/HasFix
        /// </summary>
        GpsDeviceState GpsState { get; }
        int NumberOfUsers { get; }
        DataBaseRequestState RequestState { get; }

        /// <summary>
        /// useGps chooses between the GPS and the cell database as the position source.
        /// </summary>
        void StartPositioning(bool useGps);
        void StopPositioning();
        void EnableGps();
        void DisableGps(bool force);
        event Action<IPositionData> OnPosition;
        event Action<GpsDeviceState> OnGpsState;
        event Action<bool> OnStartPositioning;
        event Action<bool> OnStopPositioning;
        event Action<bool> OnEnableGps;
        event Action<bool> OnDisableGps;
        event Action<int> OnNumberOfUsers;
        event Action<DataBaseRequestState> OnRequestState;
    }

    public interface IMobile : IMisaliaApi
    {
		System.Collections.ObjectModel.ReadOnlyCollection<IMobileNetwork> Networks { get; }
        System.Collections.ObjectModel.ReadOnlyCollection<IMobileDevice> Devices { get; }
        IMobileDevice CurrentDevice { get; }
        System.Collections.ObjectModel.ReadOnlyCollection<ISim> Sims { get; }
        ISim CurrentSim { get; }
        System.Collections.ObjectModel.ReadOnlyCollection<IMobileProfile> Profiles { get; }
        IMobileProfile CurrentProfile { get; }
        IMobileNetwork CurrentNetwork { get; }

    }

    public interface IMobileDevice
    {
        ActivityMode ActivityStatus { get; }
        bool DisableOnExit { get; set; }
        string DriverVersion { get; }
        bool EnableOnStart { get; set; }
        string FirmwareVersion { get; }
        string HardwareID { get; }
        System.Guid Id { get; }
        /// <summary>
        /// International Mobile Equipment Identity (wiki)
        /// </summary>
        string IMEI { get; }
        /// <summary>
        /// Position of the device within IMobile.Devices.
        /// </summary>
        int Index { get; set; }
        bool IsCurrent { get; set; }
        bool IsDefault { get; set; }
        string Manufacturer { get; }
        string Model { get; }
        string Name { get; }
		/// <summary>
		/// Read-only here. It is set through ISim.SetPin, and SavePin controls whether it is kept.
		/// </summary>
		string PinCode { get; }
        PreferredWanConnection PreferredConnection { get; set; }
        bool SavePin { get; }
        PreferredWanConnection SuppConnPrefs { get; }
        DeviceType Type { get; }

        void Update();
    }

    public interface IMobileNetwork
    {
        int OperatorID { get; }
        string Name { get; }
        ConnectionType Bearer { get; }
        NetworkStatus Status { get; }

        void Select();
    }

    public interface IMobileProfile
    {
        AccountType Account { get; set; }
        string ApnName { get; set; }
        bool AutoConnectToVPN { get; set; }
        ConnectionBehaviour ConnectionBehaviour { get; set; }
        string HomeOpId { get; set; }
        string IpAddress { get; set; }
        string Name { get; set; }
        string Pass { get; set; }
        string DNS { get; set; }
        string WINS { get; set; }
        bool RememberPassword { get; set; }
        bool RequestAuthentDetails { get; set; }
        string DNS2 { get; set; }
        string WINS2 { get; set; }
        Security Security { get; set; }
        int SortOrder { get; set; }
        bool UseAuthentication { get; set; }
        bool UseManualDNS { get; set; }
        bool UseManualIpAddress { get; set; }
        bool UseManualWINS { get; set; }
        string User { get; set; }
        Allowed Network { get; set; }
    }

    public interface IPositionData
    {
        double Latitude { get; }
        double Longitude { get; }
        double Accuracy { get; }
        PositionDataType Type { get; }

    }

    public interface IServiceModule
    {
        bool AutoConnect { get; set; }
        bool AutoDisconnect { get; set; }
        bool Enabled { get; set; }
        bool Expanded { get; set; }
        int Index { get; set; }
        RankModuleType ModuleType { get; set; }
        ModuleVisibility Visible { get; set; }

        ///<see cref="Object.ToString"/>
        string ToString();
    }

    public interface IServiceModules
    {
        IServiceModule Add(IServiceModule sm);

        /// <summary>
        /// Add a service module.
        /// </summary>
        /// <param name="bearer"></param>
        /// <param name="enabled">Enable the selection of the service module bearer for the connection</param>
        /// <param name="visible">Show the archived logo when the device is disconnected.</param>
        /// <param name="autoConnect">Connect automatically to the service module </param>
        /// <param name="autoDisconnect">Disconnect when the service module disappears</param>
        /// <param name="index">The ranking</param>
        IServiceModule Add(RankModuleType bearer, bool enabled, ModuleVisibility visible, bool autoConnect, bool autoDisconnect, int index);

        /// <summary>
        /// Return a list of all bearers that should be used for Always Best Connected.
        /// </summary>
        /// <returns>A list of all bearers</returns>
        System.Collections.Generic.List<RankModuleType> BearerTypes();

        /// <summary>
        /// Clear all service modules
        /// </summary>
        void Clear();

        /// <summary>
        /// Number of service modules in the collection
        /// </summary>
        int Count { get; }

        System.Collections.Generic.IEnumerator<IServiceModule> GetEnumerator();

        System.Collections.Generic.List<IServiceModule> Modules { get; }

        /// <summary>
        /// Return the service module with this index
        /// </summary>
        /// <param name="index"></param>
        /// <returns>The service module</returns>
        IServiceModule this[int index] { get; }

        /// <summary>
        /// Return the service module with this bearer
        /// </summary>
        /// <param name="bearer"></param>
        /// <returns>The service module</returns>
        IServiceModule this[string bearer] { get; }

        /// <summary>
        /// Return the service module with this bearer
        /// </summary>
        /// <param name="bearer"></param>
        /// <returns>The service module</returns>
        IServiceModule this[RankModuleType bearer] { get; }

        ///<see cref="Object.ToString"/>
        string ToString();
    }

    /// <summary>
    /// Internal, so only this assembly can implement or use shortcuts. The add-in surface does not
    /// expose them.
    /// </summary>
    internal interface IShortcut
    {
        ChannelType Channel { get; }
        Reminder ConnectivityReminder { get; }
        Destination CreateIn { get; set; }
        string Image { get; set; }
        int Index { get; set; }
        bool IsRunning();
        bool Minimize { get; set; }
        bool MinimizeProgram();

        StartModus Mode { get; set; }
        string Name { get; set; }
        string Param { get; set; }
        string Path { get; set; }
        ApplicationType ProgramType { get; set; }
        void Start();
        string Text { get; set; }
        string Tooltip { get; set; }

        ///<see cref="Object.ToString"/>
        string ToString();
        Guid UniqueId { get; }

    }

    /// <summary>
    /// One SIM as reported by the device. The PIN methods act on the card itself, so wrong codes
    /// use up the attempts reported in PinPukRequiredException.
    /// </summary>
    public interface ISim
    {
        string HomeOpId { get; }

        string IccId { get; }

        string IMSI { get; }

        bool IsCurrent { get; }

        string MarketSegment { get; }

        string OwnNumber { get; }

        SimSecurity SimSecurity { get; }

        bool Subscribed { get; }

        DateTime SubscriptionTested { get; }
        TFU UltraCard { get; }


        /// <summary>
        /// Prove the pin. Note that pin protection must be applied first.
        /// </summary>
        void SetPin(string pin);

        /// <summary>
        /// Prove both puk and pin. Throws if one (or both) is wrong.
        /// </summary>
        void SetPuk(string puk, string pn);

        /// <summary>
        /// Enabling/Disabling of pin protection. Must be sent with the current pin code.
        /// </summary>
        /// <returns>Success returns true</returns>
        bool SetIsPinRequested(string pin, bool request);

        /// <summary>
        /// Returns false rather than throwing when the change is refused.
        /// </summary>
        bool ChangePin(string oldPin, string newPin);

        void SetSavePin(bool savePin);

        ///<see cref="Object.ToString"/>
        string ToString();
    }

    public interface ISms
    {
        SmsFolder Folder { get; set; }
        string FromTo { get; set; }
        Guid Id { get; set; }
        bool IsRead { get; set; }
        string Message { get; set; }
        DateTime Time { get; set; }

    }

    public interface ISmsDatabase
    {
        void Add(ISms sms);
        void Add(string from, string message, SmsFolder folder, DateTime arrived);
        /// <summary>
        /// The from and to times bound the Time of the returned messages within the folder.
        /// </summary>
        System.Collections.Generic.List<ISms> Read(SmsFolder folder, DateTime from, DateTime to);
        void Remove(ISms sms);
        void SetIsRead(ISms sms, bool isRead);
        void Update(ISms sms);
    }

    public interface ISmsManager : IMisaliaApi
    {
        ISmsDatabase Database { get; }
        ISmsMobile SmsSim { get; }
        ISmsMobile SmsDevice { get; }
    }

    public interface ISmsMobile
    {
        void Refresh();
        /// <summary>
        /// When toOutbox is true, the message goes to the outbox rather than straight out.
        /// </summary>
        void Send(string to, string message, bool toOutbox);
        bool Supported { get; set; }
        bool SendAllowed { get; set; }
        int Capacity { get; set; }
        bool Unicode { get; set; }
    }

    public interface ISwitchingBehaviour
    {
        bool AutoDisconnectManual { get; set; }
        bool ConnectionSpecific { get; set; }
        bool HasSpecialModeChange { get; set; }
        SwitchingBehaviourMode OnButtonSwitchingMode { get; set; }
        bool PreventWhenBusy { get; set; }
        /// <summary>
        /// Unlike the other Prevent settings this is a number, not a flag.
        /// </summary>
        int PreventWhenNew { get; set; }
        bool PreventWhenRoaming { get; set; }
        bool PreventWhenVpn { get; set; }
        bool PreventWhenWebSessions { get; set; }
        bool PromptWhenBusy { get; set; }
        bool PromptWhenRoaming { get; set; }
        bool PromptWhenVpn { get; set; }
        bool PromptWhenWebSessions { get; set; }
        bool RememberOnButtonMode { get; set; }
        bool RequestDecisionInManualMode { get; set; }
        bool RestrictToNewWwan { get; set; }
        /// <summary>
        /// A period value, used by the step-down suspend behaviour.
        /// </summary>
        int StepDownPeriod { get; set; }
        AbcSuspendMethod SuspendMethod { get; set; }
        SwitchingBehaviourMode SwitchingMode { get; set; }
    }

    /// <summary>
    /// Generic MisaliaApi interface. All APIs inherite from this interface.
    /// </summary>
    public interface IMisaliaApi
    {
        MisaliaApiType Type { get; }
    }

    public interface IMisaliaUI : IMisaliaApi
    {
        void ExitMISALIA(MisaliaExitMode exitMode);
        void StartSMS();
        void ExitSMS();
        void Log(string message);
        void Log(string msg, params object[] args);
        void Invoke(MisaliaAction action);
        void ShowMessage(Exception ex);
        string UiCulture();
        string GetLocalizedString(string id);
        string GetLocalizedMessage(string messageId);
    }

    public enum LicenceCheck
    {
        Never = 0,
        Daily = 1,
        Weekly = 2,
        Monthly = 3
    }

    public enum ModuleVisibility
    {
        Inherit = 0,
        WhenConnected = 1,

        // Names the API (132) uses
        AlwaysVisible = 2,
    }

    public enum NetworkStatus
    {
        Home = 0,
        Available = 1,
        Unknown = 2,
        Current = 3,
        NotAllowed = 4,

        // Names the API (132) uses
        Exit = 5,
    }

    public enum PositionDataType
    {
        DataBase = 0,
        Gps = 1,

        // Names the core/GUI use (MyLocation, 061: a cell-database position, a GPS position)
        CellId = DataBase,
        GalrotroCellId = DataBase,
        GpsPosition = Gps,
        Location = Gps,

        // Names the API (132) uses
        Cell = DataBase,
    }

    /// <summary>
    /// The numeric order differs from the member order: the 4G values 0x100 to 0x400 sit above the
    /// 2G/3G preferences 8 and 0x10. Compare members by name, not by value.
    /// </summary>
    public enum PreferredWanConnection
    {
        NotSupported = 0,
        Default = 1,
        GPRSonly = 2,
        G3only = 4,
        G4only = 0x100,
        G4G3only = 0x200,
        GPRSpreferred = 8,
        G3preferred = 0x10,
        G4preferred = 0x400,

        // Names the API (132) uses
        Ask = Default,
    }

    /// <summary>
    /// Each bearer has its own bit. Order within IServiceModules comes from the module Index, not
    /// from these values.
    /// </summary>
    public enum RankModuleType
    {
        None = 0,
        LAN = 1,
        PreferredWLAN = 2,
        WWAN = 4,
        WebSessions = 8,
        OtherWLAN = 0x10,
        DialUp = 0x20,
    }

    public enum Reminder
    {
        None = 0,
        Attached = 1,
        Connected = 2,
    }

    /// <summary>
    /// Single values are powers of two, so a profile can hold several methods combined with bitwise
    /// OR, as the Default members do.
    /// </summary>
    public enum Security
    {
        None = 0,
        PAP = 1,
        SPAP = 2,
        CHAP = 4,
        MSCHAP = 8,
        OldMSCHAP = 0x10,
        MSCHAPv2 = 0x20,
        UseMyWindowsName = 0x40,
        /// <summary>
        /// Default is a bit union: 0x2f = PAP 1 + SPAP 2 + CHAP 4 + MSCHAP 8 + MSCHAPv2 0x20.
        /// OldMSCHAP and UseMyWindowsName are left out.
        /// </summary>
        Default = 0x2f,
        /// <summary>
        /// 0x25 = PAP 1 + CHAP 4 + MSCHAPv2 0x20.
        /// </summary>
        DefaultVista = 0x25,
        /// <summary>
        /// DefaultWin7 has the same value, 0, as None. Enum parsing and ToString cannot tell the
        /// two apart, so code that tests for one also matches the other.
        /// </summary>
        DefaultWin7 = 0x00,
    }

    [Serializable()]
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum SimSecurity
    {
        Unknown = 0,
        NotEquip = 1,
        NotSupported = 2,
        Secure = 3,
        Unsecure = 4,

        // Names the API (132) uses
        PIN = Secure,
    }

    public enum SmsFolder
    {
        None = 0,
        Inbox = 1,
        Drafts = 2,
        Outbox = 3,
        Sent = 4,
        Deleted = 5,
    }

    public enum StartModus
    {
        Never = 0,
        Manual = 1,
        BeforeConnect = 2,
        OnConnected = 3,
        OnConnectFailed = 4,
        BeforeDisconnect = 5,
        OnDisconnected = 6,
        /// <summary>
        /// OnStart is 118 while its neighbours run 6, 8, 9. Values 7, 14 and 15 are unused. Keep
        /// each number as it is, because the value, not the position, identifies the mode.
        /// </summary>
        OnStart = 118,
        OnExit = 8,
        ManualPluginSync = 9,
        ManualPluginAsync = 10,
        OnMisaliaError = 11,
        OnAccountChanged = 12,
        OnOpcoChanged = 13,
        OnRegistryChanged = 16,
        OnSmsReceived = 17,
        OnUssdReceived = 18,
    }

    public enum SwitchingBehaviourMode
    {
        Prompt = 0,
        Manual = 1,
        Auto = 2
    }

    /// <summary>
    /// Three-state boolean. Unknown = 0 is the default, so an unread value is never mistaken for
    /// False.
    /// </summary>
    [Serializable()]
    public enum TFU
    {
        Unknown = 0,
        False = 1,
        True = 2,

        // Names the API (132) uses
        None = Unknown,
    }

    /// <summary>
    /// Values are distinct bits, though the enum has no Flags attribute. Combined values print as
    /// numbers rather than names.
    /// </summary>
    [Serializable]
    public enum MisaliaAction
    {
        None = 0,

        RefreshGUI = 0x01,

        RefreshData = 0x02,

        Show = 0x04,

        Hide = 0x08,

    }

    /// <summary>
    /// No explicit values, so each member's number is its position (Abc = 0 ... Wlan = 10). Adding
    /// or reordering members changes the numbers of the ones after it.
    /// </summary>
    public enum MisaliaApiType
    {
        /// <summary>
        /// AlwaysBestConnected
        /// </summary>
        Abc,

        /// <summary>
        /// ContactAPI
        /// </summary>
        Contacts,

        /// <summary>
        /// DialUp API
        /// </summary>
        Dialup,

        /// <summary>
        /// LAN API
        /// </summary>
        Lan,

        /// <summary>
        /// Location-Based service API
        /// </summary>
        Location,

        /// <summary>
        /// Mobile device API
        /// </summary>
        Mobile,

        /// <summary>
        /// Operator Configuration Package API
        /// </summary>
        OpCo,

        /// <summary>
        /// Programs API
        /// </summary>
        Shortcuts,

        /// <summary>
        /// Short messaging API
        /// </summary>
        Sms,

        /// <summary>
        /// Selects the user-interface API, IMisaliaUI.
        /// </summary>
        MisaliaUi,

        /// <summary>
        /// WLAN API
        /// </summary>
        Wlan,

        // Names the API (132) uses
        ABC = Abc,
        LocationApi = Location,
        AlwaysBestConnection = Abc,
    }

    /// <summary> 
    /// When exiting the MisaliaUi application (ExitMisalia), a enum is specified
    /// </summary>
    [Serializable]
    public enum MisaliaExitMode
    {
        /// <summary>
        /// the standard mode. Stop and shutdown UI
        /// </summary>
        ApplicationExit,

        /// <summary>
        /// Value 1, positioned between ApplicationExit 0 and InBackground 2. Reordering would
        /// change what a stored or passed number means.
        /// </summary>
        Restart,

        /// <summary>
        /// The MISALIA GUI application stops. MISALIA service will remain running)
        /// </summary>
        InBackground,

        /// <summary>
        /// Cmd.NoInstance. Used at update after STD Install. 
        /// Do not start a new instance of the process.
        /// </summary>
        DoNotStartNewInstance
    }
}
