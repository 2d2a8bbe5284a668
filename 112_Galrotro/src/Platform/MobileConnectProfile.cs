/*
 * Holds the persisted settings for a mobile connection client and the records that describe
 * loadable plugins. MobileConnectProfile is the root, and its nested classes hold one settings
 * area each. Every nested object is created in the constructor, so a fresh profile and one filled
 * by XmlSerializer both start from the same defaults. Elements missing from the XML keep those
 * defaults. QualaliaPlugin resolves a plugin path and loads the assembly in Activate, creating the
 * first type that implements IL0Plugin. Execute then runs that instance after CheckAttribute has
 * tested the assembly's RequiredAttribute against the current network, SIM and connection states.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml.Serialization;

using Galrotro.Base.Contracts;
using Galrotro.Common;
using Galrotro.Data;
using Galrotro.LogEngine;
using AccountType = Galrotro.Data.AccountType;

namespace Galrotro.Platform
{
    /// <summary>
    /// Root of the profile tree. XmlSerializer uses the public parameterless constructor and the
    /// public read/write properties to load and save it.
    /// </summary>
    [Serializable()]
    public sealed class MobileConnectProfile
    {

        /// <summary>
        /// Creates every member object and sets ConflictManagerType to an empty string instead of
        /// null. Without this, ToString and the other members would throw on a new profile.
        /// XmlSerializer runs this constructor first and then replaces only the members present in
        /// the XML, so an older file that lacks an element still gets a usable default object.
        /// </summary>
        public MobileConnectProfile()
        {
            this.BuildVersionInfo = new BuildVersion();
            this.UserButtons = new QualaliaPrograms();
            this.Wans = new WanDevices();
            this.Sims = new SimCards();
            this.ConnectionData = new ConnectionPreferences();
            this.Wlans = new WlanDevices();
            this.VPN = new VpnDef();
            this.UpdateMobileConnect = new Updates();
            this.Locks = new LockSettings();
            this.Notification = new Notifications();
            this.Gui = new GuiSettings();
            this.national = new OPCO.ServiceModules();
            this.international = new OPCO.ServiceModules();
            this.SwitchingBehaviour = new OPCO.SwitchingBehaviourDef();
            this.ABC = new AbcDef();
            this.ConflictManagerType = String.Empty;
            this.UsageData = new Usage();
            this.WindowsLocs = new WindowsSettings();
            this.Registration = new RegistrationDef();
        }

        /// <summary>
        /// Leider wird das Parents besetzen nur bei Deserialize-Ereignis aufgerufen, also muss hier von außen aufgerufen werden.
        /// Bitte auch nach einer Exit-Frame setzen!
        /// </summary>
        public void SetParents()
        {
            // Only Sims and ConnectionData have parent links here. Any other child that later gets
            // such links must be added both here and in ResetParents.
            this.Sims.SetParents();
            this.ConnectionData.SetParents();
        }

        /// <summary>
        /// Counterpart of SetParents, delegating to the same two children in the same order.
        /// </summary>
        public void ResetParents()
        {
            this.Sims.ResetParents();
            this.ConnectionData.ResetParents();
        }

        /// <summary>
        /// Plain auto-properties with no null guard. Assigning null is accepted, and ToString would
        /// then throw a NullReferenceException.
        /// </summary>
        public ConnectionPreferences ConnectionData { get; set; }
        public WanDevices Wans { get; set; }
        public SimCards Sims { get; set; }

        [XmlElement("WLANs")]
        public WlanDevices Wlans { get; set; }

        public BuildVersion BuildVersionInfo { get; set; }
        public QualaliaPrograms UserButtons { get; set; }

        /// <summary>
        /// Environment settings for vpn
        /// </summary>
        public VpnDef VPN { get; set; }

        /// <summary>
        /// Updatestrategy of mc.
        /// </summary>
        public Updates UpdateMobileConnect { get; set; }

        public LockSettings Locks { get; set; }

        public Notifications Notification { get; set; }

        public GuiSettings Gui { get; set; }

        /// <summary>
        /// Static, so a single monitor covers National and International on every profile instance,
        /// not just one.
        /// </summary>
        private static readonly object lockABC = new object();

        /// <summary>
        /// Exposes the monitor so that callers can hold it across several reads or writes. Each
        /// accessor below only locks one field access, so a read-modify-write sequence needs an
        /// outer lock(MobileConnectProfile.LockABC).
        /// </summary>
        public static object LockABC
        {
            get
            {
                return lockABC;
            }
        }

        /// <summary>
        /// Backing field for National. Inside this class it is read without the lock, in ToString
        /// and the constructor.
        /// </summary>
        private OPCO.ServiceModules national;
        public OPCO.ServiceModules National
        {
            get
            {
                // The lock only orders the reference read or write. It does not protect the
                // ServiceModules object that is returned, which callers can change after the lock
                // is released.
                lock(lockABC)
                    return this.national;
            }
            set
            {
                lock(lockABC)
                    this.national = value;
            }
        }

        private OPCO.ServiceModules international;
        public OPCO.ServiceModules International
        {
            get
            {
                lock (lockABC)
                    return this.international;
            }
            set
            {
                lock (lockABC)
                    this.international = value;
            }
        }

        public OPCO.SwitchingBehaviourDef SwitchingBehaviour { get; set; }

        public AbcDef ABC { get; set; }

        public Usage UsageData { get; set; }
        public WindowsSettings WindowsLocs { get; set; }
        public RegistrationDef Registration { get; set; }

        public string ConflictManagerType { get; set; }

        /// <summary>
        /// Builds a multi-line dump for tracing. It calls ToString on every member without null
        /// checks, so a member set to null by a caller makes this throw. National and International
        /// are read through their fields, bypassing LockABC. The initial capacity of 4000 only
        /// presizes the builder and is not a limit.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder(4000);
            sb.AppendLine(this.BuildVersionInfo.ToString());
            sb.AppendLine("Wlans:");
            sb.AppendLine(this.Wlans.ToString());
            sb.AppendLine("WANs:");
            sb.AppendLine(this.Wans.ToString());
            sb.Append("SIMs: ").AppendLine(this.Sims.ToString());
            sb.AppendLine("CPs:");
            sb.AppendLine(this.ConnectionData.ToString());
            sb.AppendLine("Progs:");
            sb.AppendLine(this.UserButtons.ToString());
            sb.AppendLine(this.Notification.ToString());
            sb.AppendLine(this.VPN.ToString());
            sb.AppendLine(this.UpdateMobileConnect.ToString());
            sb.AppendLine(this.Gui.ToString());
            sb.AppendLine(this.Locks.ToString());
            sb.Append("ConflictManagerType=").AppendLine(this.ConflictManagerType);
            sb.Append("National\t\t ").AppendLine(this.national.ToString());
            sb.Append("International ").AppendLine(this.international.ToString());
            sb.AppendLine("SwitchingBehaviour=").AppendLine(this.SwitchingBehaviour.ToString());
            sb.Append("ABC=").AppendLine(this.ABC.ToString());
            sb.Append("Usage=").AppendLine(this.UsageData.ToString());
            sb.Append("WindowsSettings").AppendLine(this.WindowsLocs.ToString());
            sb.Append("Registration").AppendLine(this.Registration.ToString());
            return sb.ToString();
        }

        /// <summary>
        /// Flags for which prompts and popups the user wants. Named extra flags go into Properties
        /// through WriteProperty and ReadProperty.
        /// </summary>
        [Serializable()]
        public sealed class Notifications
        {

            public Notifications()
            {
                this.AskDisconnectUnnecessary = true;
                this.AskBeforeExitingMobileConnection = false;
                this.AskBeforeConnectRoaming = false;
                this.AskBeforeShowingUsageDisclaimer = true;
                this.ShowHomeZoneNotification = true;
                this.ShowUltraCardNotification = true;
                this.ShowLandingPageAfterConnect = true;
                this.ShowLandingPageAfterConnectVisible = false;
                this.ShowLandingPageAfterConnectWebpage = true;
                this.WlanNotPresent = true;
                this.AskBeforeSwitchingAbcBehaviour = true;
                this.Properties = new GenericProperties();
            }

            /// <summary>
            /// True if the user will be noticed to disconnect unnecessary services.
            /// </summary>
            public bool AskDisconnectUnnecessary { get; set; }

            public bool AskBeforeExitingMobileConnection { get; set; }

            public bool AskBeforeConnectRoaming { get; set; }

            public bool AskBeforeShowingUsageDisclaimer { get; set; }

            public bool ShowHomeZoneNotification { get; set; }

            public bool ShowUltraCardNotification { get; set; }

            public bool ShowLandingPageAfterConnect { get; set; }

            public bool ShowLandingPageAfterConnectVisible { get; set; }

            /// <summary>
            /// true, wenn internet explorer geöffnet wird. false, wen Popup im LandingPage erscheinen soll.
            /// </summary>
            public bool ShowLandingPageAfterConnectWebpage { get; set; }

            /// <summary>
            /// Please not here is a not true. The application shows a popup if no wlan device or wlan is disabled
            /// </summary>
            public bool WlanNotPresent { get; set; }

            public bool AskBeforeSwitchingAbcBehaviour { get; set; }

            public GenericProperties Properties { get; set; }

            /// <summary>
            /// Stores the flag as bool.ToString(), which gives "True" or "False", so ReadProperty
            /// can parse it back with Boolean.Parse. An existing entry is overwritten in place, so
            /// a name is never added twice. A null or empty name throws ArgumentNullException.
            /// </summary>
            public void WriteProperty(string name, bool ask)
            {
                if (String.IsNullOrEmpty(name))
                    throw new ArgumentNullException("name");

                if (this.Properties.Exists(name))
                    this.Properties[name].Val = ask.ToString();
                else
                    this.Properties.Add(name, ask.ToString());
            }


            /// <summary>
            /// Returns the stored value if the name exists. Otherwise it returns askUser and also
            /// saves it, so reading has a side effect: calling ReadProperty("X", true) on a profile
            /// without X adds X="True", and a later call with false still returns true.
            /// </summary>
            public bool ReadProperty(string name, bool askUser)
            {
                if (String.IsNullOrEmpty(name))
                    throw new ArgumentNullException("name");

                bool ret = askUser;

                // Boolean.Parse accepts only "True" or "False", ignoring case and surrounding
                // whitespace. Any other stored text throws FormatException, which propagates to
                // the caller.
                if (this.Properties.Exists(name))
                    ret = Boolean.Parse(this.Properties[name].Val);
                else
                    this.Properties.Add(name, ret.ToString());

                return ret;
            }

            /// <summary>
            /// Checks for the name only, without reading or adding a value, so unlike ReadProperty
            /// it leaves Properties unchanged.
            /// </summary>
            public bool IsProperty(string name)
            {
                if (String.IsNullOrEmpty(name))
                    throw new ArgumentNullException("name");

                if (this.Properties.Exists(name))
                    return true;

                return false;
            }

            /// <summary>
            /// Both branches print the same eight flags. The Properties dump is appended only when
            /// Properties is not null. The three landing-page flags are never included in this
            /// text.
            /// </summary>
            public override string ToString()
            {
                if (Properties != null)
                    return new StringBuilder(4000)
                     .Append("NotEx=").Append(FormatHandler.TF(this.AskBeforeExitingMobileConnection))
                    .Append(";Unnecessary=").Append(FormatHandler.TF(this.AskDisconnectUnnecessary))
                    .Append(";Roam=").Append(FormatHandler.TF(this.AskBeforeConnectRoaming))
                    .Append(";Usage=").Append(FormatHandler.TF(this.AskBeforeShowingUsageDisclaimer))
                    .Append(";HomeZone=").Append(FormatHandler.TF(this.ShowHomeZoneNotification))
                    .Append(";UltraCard=").Append(FormatHandler.TF(this.ShowUltraCardNotification))
                    .Append(";WlanNotPresent=").Append(FormatHandler.TF(this.WlanNotPresent))
                    .Append(";AskBeforeSwitchingAbcBehaviour=").Append(FormatHandler.TF(this.AskBeforeSwitchingAbcBehaviour))
                    .Append(this.Properties.ToString()).ToString();
                else
                    return new StringBuilder(4000)
                     .Append("NotEx=").Append(FormatHandler.TF(this.AskBeforeExitingMobileConnection))
                    .Append(";Unnecessary=").Append(FormatHandler.TF(this.AskDisconnectUnnecessary))
                    .Append(";Roam=").Append(FormatHandler.TF(this.AskBeforeConnectRoaming))
                    .Append(";Usage=").Append(FormatHandler.TF(this.AskBeforeShowingUsageDisclaimer))
                    .Append(";HomeZone=").Append(FormatHandler.TF(this.ShowHomeZoneNotification))
                    .Append(";UltraCard=").Append(FormatHandler.TF(this.ShowUltraCardNotification))
                    .Append(";WlanNotPresent=").Append(FormatHandler.TF(this.WlanNotPresent))
                    .Append(";AskBeforeSwitchingAbcBehaviour=").Append(FormatHandler.TF(this.AskBeforeSwitchingAbcBehaviour))
                    .ToString();
            }
        }
        
        /// <summary>
        /// Registration status. DateTime.MinValue in either date is the constructor's value and
        /// means the date has not been set.
        /// </summary>
        [Serializable()]
        public sealed class RegistrationDef
        {
            /// <summary>
            /// A new profile starts as Unregistered with both dates unset.
            /// </summary>
            public RegistrationDef()
            {
                this.State = L0RegistrationState.Unregistered;
                this.SubmissionDate = DateTime.MinValue;
                this.RegistrationDate = DateTime.MinValue;
            }

            [XmlAttribute("State")]
            public L0RegistrationState State { get; set; }

            [XmlAttribute("SubmissionDate")]
            public DateTime SubmissionDate { get; set; }

            [XmlAttribute("RegistrationDate")]
            public DateTime RegistrationDate { get; set; }

            /// <summary>
            /// Dates use DateTime.ToString() with the current culture, so the text differs between
            /// machines and is meant for reading, not parsing.
            /// </summary>
            public override string ToString()
            {
                return "State=" + this.State.ToString() + Environment.NewLine + ";SubmissionDate=" + this.SubmissionDate.ToString() + Environment.NewLine + ";RegistrationDate=" + this.RegistrationDate.ToString() + Environment.NewLine;
            }

        }

        /// <summary>
        /// Lock flags kept in a single L0LockMode value.
        /// </summary>
        [Serializable()]
        public class LockSettings
        {
            public LockSettings()
            {
                this.Locks = L0LockMode.DisabledNone;
            }

            /// <summary>
            /// XmlSerializer leaves the element out when the value equals DefaultValue, so
            /// DisabledNone is not written. On load, the constructor's DisabledNone then applies,
            /// so that case round-trips correctly.
            /// </summary>
            [DefaultValue(L0LockMode.DisabledNone)]
            [TypeConverter(typeof(FlagsEnumConverter))]
            public L0LockMode Locks { get; set; }

            public override string ToString()
            {
                return "Locks=" + this.Locks.ToString();
            }
        }
    

        /// <summary>
        /// Window and account state of the GUI. It extends CommonGuiSettings, whose ToString is
        /// appended by this class's ToString.
        /// </summary>
        [Serializable()]
        public class GuiSettings : OPCO.CommonGuiSettings
        {

            public GuiSettings()
            {
                forceGuiVisible = true;
                this.DeviceEventRecd = false;
                this.CurrentAccount = AccountType.Galrotro;
                this.AlertsLastOpenedTimestamp = DateTime.MinValue;
            }

            [XmlIgnore]
            public bool DeviceEventRecd { get; set; }

            private bool forceGuiVisible;
            /// <summary>
            /// The getter always returns false when the product is QualaliaProfessional, whatever
            /// was stored. XmlSerializer reads this getter when saving, so on that product the file
            /// gets false even if true was set.
            /// </summary>
            public bool ForceGuiVisible
            {
                get
                {
                    // Consults the EnvironmentData singleton on every read, so the result follows
                    // the product currently reported there.
                    if (EnvironmentData.GetInstance().Product.IsQualaliaProfessional)
                        return false; //force always to false on QualaliaProfessional
                    return forceGuiVisible;
                }
                set
                {
                    forceGuiVisible = value;
                }
            }

            public AccountType CurrentAccount { get; set; }

            public bool HomeZone { get; set; }

            public DateTime AlertsLastOpenedTimestamp { get; set; }

            /// <summary>
            /// Copies five values from the misc data. misc, misc.RibbonSettings and
            /// this.RibbonSettings are all dereferenced, so if any of them is null a
            /// NullReferenceException is thrown partway, after Start and Exit have already been
            /// copied.
            /// </summary>
            public void CopyValuesFromMiscData(OPCO.MiscData misc)
            {
                this.Start = misc.Start;
                this.Exit = misc.Exit;
                this.RibbonSettings.IsMinimized = misc.RibbonSettings.IsMinimized;   //copy set the remembered value for the next Start
                this.ShowWelcomeScreen = misc.ShowWelcomeScreen;
                this.ToolTipLocation = misc.ToolTipLocation;
            }

            public override string ToString()
            {
                return "CurrAcc=" + this.CurrentAccount + ";HomeZone=" + FormatHandler.TF(this.HomeZone) + base.ToString();
            }
        }
    

        /// <summary>
        /// VPN client choice, connection names per client, and proxy settings. Properties marked
        /// XmlAttribute are written as attributes of the VPN element, and the rest as child
        /// elements.
        /// </summary>
        [Serializable()]
        public class VpnDef
        {
            public string Location { get; set; }
            public string VpnParam { get; set; }
            public string CiscoExec { get; set; }
            public string CheckpointExec { get; set; }
            public bool UseMsVPN { get; set; }
            public bool UseCiscoVPN { get; set; }
            public bool UseCiscoAnyConnectVPN { get; set; }
            public bool UseF5NetworksVPN { get; set; }
            public bool UseNcpVPN { get; set; }
            public bool UseNortelVPN { get; set; }
            public bool UseSonicWallAventailVPN { get; set; }
            public bool UseOtherVPN { get; set; }
            public bool UseCheckpointVPN { get; set; }
            public bool UseFortinetVPN { get; set; }
            public string MsVpnName { get; set; }
            public string CheckpointVpnName { get; set; }
            public string FortinetVpnName { get; set; }
            public string CiscoAnyConnectVpnName { get; set; }
            public string F5NetworksVpnName { get; set; }
            public string NcpVpnName { get; set; }
            public string NortelVpnName { get; set; }
            public string SonicWallAventailVpnName { get; set; }
            public bool VpnAutoDisconnect { get; set; }
            public bool VpnShortcut { get; set; }

            /// <summary>
            /// The proxy values are stored as attributes. Port defaults to 0 because the
            /// constructor does not set it.
            /// </summary>
            [XmlAttribute("ManualProxy")]
            public bool ManualProxy { get; set; }

            /// <summary>
            /// Proxy is also used to avoid LAN connections to be 'Default'
            /// </summary>
            [XmlAttribute("Proxy")]
            public string Proxy { get; set; }

            [XmlAttribute("Port")]
            public int Port { get; set; }

            [XmlAttribute("Bypass")]
            public bool Bypass { get; set; }

            [XmlAttribute("Script")]
            public string Script { get; set; }

            [XmlAttribute("NoProxyWhenNoVPN")]
            public bool NoProxyWhenNoVPN { get; set; }

            /// <summary>
            /// Proxy and Script start as empty strings, so XmlSerializer writes empty attributes
            /// instead of leaving them out. VpnAutoDisconnect starts true, so a file without that
            /// element loads it as true.
            /// </summary>
            public VpnDef()
            {
                this.Proxy = String.Empty;
                this.Script = String.Empty;
                this.VpnAutoDisconnect = true; //default ON
            }

            public override string ToString()
            {
                return "VPN " + Location + ";MS=" + FormatHandler.TF(UseMsVPN) + "-" + MsVpnName +
                    ";Param=" + VpnParam +
                    ";ManualProxy=" + FormatHandler.TF(ManualProxy) + ";Proxy=" + Proxy + "(" + Port + ");Bypass=" + FormatHandler.TF(Bypass) + ";Script=" + Script +
                    ";NoProxyWhenNoVPN=" + FormatHandler.TF(NoProxyWhenNoVPN);
            }
        }
    

        /// <summary>
        /// Update timing. DynamicUpdate at DateTime.MinValue is the unset value.
        /// </summary>
        [Serializable()]
        public class Updates
        {
            public Updates()
            {
                this.DynamicUpdate = DateTime.MinValue;
                this.Update = UpdateMode.Weekly;
            }

            public DateTime DynamicUpdate { get; set; }

            public UpdateMode Update { get; set; }

            /// <summary>
            /// Only DynamicUpdate is printed. The Update mode, which starts as Weekly, does not
            /// appear in this text.
            /// </summary>
            public override string ToString()
            {
                return "Dyn=" + this.DynamicUpdate.ToString();
            }
        }

        /// <summary>
        /// Settings for the ABC switching feature, mainly the corporate anchor point.
        /// </summary>
        [Serializable()]
        public class AbcDef
        {
            [XmlAttribute("InCorporateScenario")]
            public bool InCorporateScenario { get; set; }

            [XmlElement("CorporateAnchorPoint", typeof(OPCO.AnchorPointDef))]
            public OPCO.AnchorPointDef CorporateAnchorPoint { get; set; }

            /// <summary>
            /// Derived rather than stored: it is true when the anchor point has a non-empty Server.
            /// XmlIgnore keeps it out of the file. It dereferences CorporateAnchorPoint, so it
            /// relies on the instance created in the constructor not being replaced by null.
            /// </summary>
            [XmlIgnore, Browsable(false)]
            public bool HasCorporateAnchorPoint
            {
                get
                {
                    return !String.IsNullOrEmpty(this.CorporateAnchorPoint.Server);
                }
            }

            public AbcDef()
            {
                this.CorporateAnchorPoint = new OPCO.AnchorPointDef();
            }

            public override string ToString()
            {
                return "ABC " + "CorporateAnchorPoint=" + this.CorporateAnchorPoint;
            }

        }
    }

    /// <summary>
    /// Describes a single plugin: where its assembly lives, how it starts, and the event it listens
    /// for. The loaded instance and its assembly exist only at runtime and are never written to
    /// XML.
    /// </summary>
    [Serializable()]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class QualaliaPlugin
    {

        /// <summary>
        /// NonSerialized keeps the live plugin and the Assembly out of binary serialization.
        /// XmlSerializer ignores these private fields anyway, so a loaded profile always starts
        /// with no instance.
        /// </summary>
        [NonSerialized()]
        private IL0Plugin plugin;
        [NonSerialized()]
        private Assembly ass;

        /// <summary>
        /// The default record uses NoStart, so calling Activate on it only logs an error and marks
        /// it Invalid.
        /// </summary>
        public QualaliaPlugin()
            : this(string.Empty, String.Empty, String.Empty, L0StartPlugin.NoStart, false)
        {
        }

        /// <summary>
        /// Maintains a plugin profile. Executes a function within a plugin assembly
        /// </summary>
        /// <param name="name">Name of plugin</param>
        /// <param name="path">Path of plugin dll</param>
        /// <param name="param">User parameter</param>
        /// <param name="startMode">Plugin start behaviour</param>
        /// <param name="hasUserinterface">Has user interface</param>
        public QualaliaPlugin(string name, string path, string param, L0StartPlugin startMode, bool hasUserinterface)
        {
            this.Name = name;
            this.Path = path;
            this.Param = param;
            this.StartMode = startMode;
            this.State = L0PluginState.Unknown;
            this.HasUI = hasUserinterface;
            this.ActivateIn = Host.None;
            this.Plugin = null;
            this.EventID = String.Empty;
        }


        /// <summary>
        /// The try/catch turns any formatting failure into text, so tracing a plugin never throws
        /// from here.
        /// </summary>
        public override string ToString()
        {
            try
            {
                return String.Format("Plugin={0} in '{1}'{2}- Start={3} State={4} Param='{5}' EventId='{6}'{7}", Name, Path, Environment.NewLine, StartMode.ToString(), State.ToString(), Param, EventID, Plugin != null ? " is loaded!" : string.Empty);
            }
            catch (Exception ex)
            {
                return String.Format("Error: {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Short form used in the Activate trace. It shows ActivateIn and EventID and ends with "
        /// is loaded!" once Plugin is set.
        /// </summary>
        public string Print()
        {
            string ret = String.Format("Name={0} In={1} Param={2} EventID={3}", Name, ActivateIn, Param, EventID);

            if (Plugin != null)
                ret += " is loaded!";

            return ret;
        }

        #region Plugin properties
        /// <summary>
        /// Unique Name of the plugin
        /// </summary>
        [XmlAttribute("Name")]
        public string Name { get; set; }

        /// <summary>
        /// Full path of the plugin assembly
        /// </summary>
        public String Path { get; set; }

        /// <summary>
        /// Free parameter dsite for plugin use
        /// </summary>
        public string Param { get; set; }

        /// <summary>
        /// Behaviour when the messageloop is started. See definition of L0StartPlugin.
        /// </summary>
        [XmlAttribute("StartMode")]
        public L0StartPlugin StartMode { get; set; }

        /// <summary>
        /// Plugins wich has set this true is shows in the Tools menu
        /// </summary>
        [XmlAttribute("UI")]
        public bool HasUI { get; set; }
        #endregion

        #region Plugin state properties
        /// <summary>
        /// Plugin has her own activation state
        /// </summary>
        [XmlAttribute("ActivateIn")]
        public string ActivateInString
        {
            // Maps ActivateIn to the attribute text. Any value not listed, including the
            // constructor's Host.None, is written as "Never". A new record therefore loads back as
            // Host.Never, not Host.None.
            get
            {
                switch (ActivateIn)
                {
                    case Host.Both:
                        return "Both";

                    case Host.MobileConnect:
                        return "MobileConnect";

                    case Host.Never:
                        return "Never";

                    case Host.SMS:
                        return "SMS";

                    default:
                        return "Never";
                }
            }
            // Reverses the mapping with an ordinal, case-sensitive string switch. "both", an empty
            // string or null all fall into the default and become Host.Never.
            set
            {
                switch (value)
                {
                    case "Both":
                        ActivateIn = Host.Both;
                        break;
                    case "MobileConnect":
                        ActivateIn = Host.MobileConnect;
                        break;
                    case "Never":
                        ActivateIn = Host.Never;
                        break;
                    case "SMS":
                        ActivateIn = Host.SMS;
                        break;
                    default:
                        ActivateIn = Host.Never;
                        break;
                }
            }
        }

        /// <summary>
        /// Plugin has her own activation state
        /// </summary>
        [XmlIgnore]
        public Host ActivateIn { get; set; }

        /// <summary>
        /// Event-ID where the plugin is registred
        /// </summary>
        [XmlAttribute("EventID")]
        public string EventID { get; set; }

        /// <summary>
        /// Internal system set. The plugin has not other choice
        /// </summary>
        [XmlIgnore, Browsable(false)]
        public L0PluginState State { get; set; }

        /// <summary>
        /// Non persistent set by the system. Pointer to instanciated plugin. Set only at state loaded
        /// </summary>
        [XmlIgnore, Browsable(false)]
        public IL0Plugin Plugin
        {
            get
            {
                return this.plugin;
            }
            set
            {
                this.plugin = value;
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Loads a plugin assembly in the current application domain and try to create a instance
        /// </summary>
        public void Activate()
        {
            // Filled either by SpecialFolder or from the registry. It stays empty only if neither
            // of them assigns it.
            string pluginPath = string.Empty;

            using (Tracer tracer = new Tracer(string.Concat(new object[] { "StartMode=", StartMode, " State=", State, " Caller=", StackHandler.GetCaller() })))
            {
                try
                {
                    string text = string.Empty;
                    // NoStart is the only start mode rejected here. It is marked Invalid without
                    // touching the file system.
                    if (StartMode != L0StartPlugin.NoStart)
                    {
                        switch (State)
                        {
                            // A record that is Loaded or Invalid is not loaded again. Only Unknown
                            // goes on to load, so repeated calls after success do nothing except
                            // log an error.
                            case L0PluginState.Loaded:
                            case L0PluginState.Invalid:

                                tracer.WriteErrorLine("Invalid State:{0}", State);
                                break;

                            case L0PluginState.Unknown:
                                
                                // SpecialFolder tries to resolve Path into pluginPath. When it
                                // returns false, Path is treated as a registry entry whose value
                                // is the assembly path.
                                if (!EnvironmentData.GetInstance().FileSystem.SpecialFolder(this.Path, ref pluginPath))
                                {
                                    pluginPath = RegistryData.ReadRegistryEntry(Path, true);
                                }
                                
                                // Assembly.LoadFrom loads into the current application domain, and
                                // the assembly cannot be unloaded later. If it throws, the catch
                                // below only logs, and State stays Unknown so a later call tries
                                // again.
                                this.ass = Assembly.LoadFrom(pluginPath);

                                // Returns null both when no type implements IL0Plugin and when
                                // reflection fails. Either way the record is marked Invalid below.
                                IL0Plugin plugin = CreatePlugin(tracer, this.ass);

                                // Parameter is set before Initialize, so the plugin sees its
                                // configured Param during initialization. The record counts as
                                // Loaded only after Initialize returns without throwing.
                                if (plugin != null)
                                {
                                    plugin.Parameter = Param;
                                    plugin.Initialize();
                                    State = L0PluginState.Loaded;

                                    if (!string.IsNullOrEmpty(EventID))
                                    {
                                        // These are static events, so the subscription keeps this
                                        // QualaliaPlugin reachable for as long as the events exist.
                                        InSMSDef.OnArrived += this.InSMSDef_OnArrived;
                                        InUssdDef.OnArrived += this.InUssdDef_OnArrived;
                                    }
                                    FileInfo fi = new FileInfo(pluginPath);
                                    string modificationDate = fi.LastWriteTime.ToString();
                                    text = String.Format("Plugin={0} Version={1} ModificationDate={2}", pluginPath, ass.GetName().Version, modificationDate);
                                }
                                else
                                {
                                    tracer.WriteErrorLine("create plugin {0} returns null!", pluginPath);
                                    State = L0PluginState.Invalid;
                                }

                                // Assigned after both branches, so in the failure branch Plugin is
                                // set to null and the trace prints no " is loaded!".
                                Plugin = plugin;
                                tracer.WriteTraceLine(Print() + text);
                                break;
                        }
                    }
                    else
                    {
                        tracer.WriteErrorLine("Invalid StartMode!");
                        State = L0PluginState.Invalid;
                    }
                }
                catch (Exception exc)
                {
                    // Exceptions are logged and not rethrown, so callers cannot tell from the
                    // return value whether loading worked. They must check State or Plugin.
                    tracer.WriteErrorLine(exc.ToString());
                }
            }
        }

        /// <summary>
        /// Marks a run in progress. DateTime.MinValue means idle. NonSerialized keeps it out of
        /// binary serialization.
        /// </summary>
        [NonSerialized()]
        private DateTime executeStartedAt = DateTime.MinValue;

        /// <summary>
        /// Runs the loaded plugin. Activate must have succeeded first, because Plugin is used
        /// without a null check. Failures are logged and rethrown, including the QualaliaException from
        /// CheckAttribute.
        /// </summary>
        public object Execute(object param, MobileConnectProfile mcp)
        {
            using (Tracer tracer = new Tracer(string.Format("{0} Caller={1}", Name, StackHandler.GetCaller())))
            {
                bool started = false;
                try
                {
                    // Rejects a second run while one is in progress, for example a call from
                    // inside the plugin's own Execute. The rejected call returns null and logs the
                    // start time of the run already going.
                    if (this.executeStartedAt > DateTime.MinValue)
                    {
                        tracer.WriteErrorLine("QualaliaPlugin: running " + executeStartedAt);
                        return null;
                    }
                    this.executeStartedAt = DateTime.Now;
                    // Only the call that set the marker may clear it in the finally block.
                    // Otherwise a rejected nested call would reset the marker while the first run
                    // was still executing.
                    started = true;

                    object ret = null;

                    // A false result means a failed requirement with Byepass set, and the run is
                    // skipped with null. With ShowMessage set, the QualaliaException leaves
                    // through the catch below and is rethrown.
                    if (!CheckAttribute(tracer))
                        return ret;

                    // Special variables in the stored Param are expanded against this profile on
                    // each run. Param itself stays unchanged, so the next run expands them again.
                    string parameter = Utilities.ReplaceSpecialVars(this.Param, mcp);

                    Plugin.Parameter = parameter;

                    tracer.WriteTraceLine(String.Format("Param={0} Prop={1} ExecPar={2}", Param, parameter, param));

                    // A special case for the plugin named "CallBrowser" when the expanded
                    // parameter starts with "ShowMessageBox;". The comparison is ordinal and
                    // case-sensitive. In this branch the caller's param argument is not passed on,
                    // and the method always returns null.
                    if (Plugin.Name == "CallBrowser" &&
                        Plugin.Parameter.StartsWith("ShowMessageBox;", StringComparison.Ordinal))
                    {
                        mcp.Notification.ShowLandingPageAfterConnectVisible = true;

                        if (mcp.Notification.ShowLandingPageAfterConnectWebpage || mcp.Notification.ShowLandingPageAfterConnect)
                        {
                            // The plugin receives the ShowLandingPageAfterConnect flag instead of
                            // param. A result that is not a string, or is null, ends the run with
                            // null and leaves the notification flags unchanged.
                            ret = this.Plugin.Execute(mcp.Notification.ShowLandingPageAfterConnect);

                            string resultText = ret as string;
                            if (resultText == null)
                            {
                                tracer.WriteErrorLine("CallBrowser plugin: Return object of execute method is null!");
                                return null;
                            }

                            tracer.WriteTraceLine("CallBrowser plugin: Return object of execute method is '{0}'", resultText);

                            /////////////////////////////////////////////////
                            //Reset user requests
                            if (mcp.Notification.ShowLandingPageAfterConnect)
                            {
                                // The result text is read as the user's checkbox choices. For
                                // example, the text "Checkbox1" sets ShowLandingPageAfterConnect
                                // to false and, because "Checkbox2" is absent,
                                // ShowLandingPageAfterConnectWebpage to true. These flags are only
                                // reset when ShowLandingPageAfterConnect was true before the call.
                                if (resultText.Contains("Checkbox1"))
                                    mcp.Notification.ShowLandingPageAfterConnect = false;
                                else
                                    mcp.Notification.ShowLandingPageAfterConnect = true;

                                if (resultText.Contains("Checkbox2"))
                                    mcp.Notification.ShowLandingPageAfterConnectWebpage = false;
                                else
                                    mcp.Notification.ShowLandingPageAfterConnectWebpage = true;
                            }
                        }
                        return null;
                    }
                    else
                    {
                        // For every other plugin, the caller's param is passed through and the
                        // plugin's return value is returned unchanged.
                        ret = Plugin.Execute(param);
                        return ret;
                    }
                }
                catch (Exception e)
                {
                    tracer.WriteErrorLine(e);
                    throw;
                }
                finally
                {
                    // Runs on every exit path of a started call, including early returns and
                    // rethrown exceptions, so a failed run does not block later runs.
                    if (started)
                        this.executeStartedAt = DateTime.MinValue;
                }
            }
        }
        #endregion

        #region Private member functions
        /// <summary>
        /// Reads the RequiredAttribute from the plugin assembly. It returns true when all checked
        /// conditions hold, when none of them is required, or when every failure is only logged.
        /// </summary>
        private bool CheckAttribute(Tracer tracer)
        {
            RequiredAttribute attr = Attributes.GetAttribute(this.ass);

            // An assembly without the attribute has no requirements and always passes.
            if (attr == null)
                return true;

            tracer.WriteTraceLine(attr.ToString());

            // For each failed condition: ShowMessage throws a QualaliaException with that message,
            // otherwise Byepass cancels the run by returning false, otherwise the failure is only
            // logged and the next check runs.
            if (attr.Any)
            {
                // The Any requirement only asks whether the operating system reports any network
                // interface as up. It does not ask the remoting interface.
                if (!System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable())
                {
                    tracer.WriteTraceLine(MessageID.PluginInvokeAttributeAnyFailed);
                    if (attr.ShowMessage)
                        throw new QualaliaException(MessageID.PluginInvokeAttributeAnyFailed);

                    if (attr.Byepass)
                        return false;
                }
            }

            if (attr.SMS || attr.WWAN || attr.NetworkAvailable)
            {
                // A single ReadStates result serves both the SMS and the NetworkAvailable checks.
                States states = Utilities.RemotingInterface.ReadStates();

                if (attr.SMS && !states.SimAccessible)
                {
                    tracer.WriteTraceLine(MessageID.PluginInvokeAttributeSMSFailed);
                    if (attr.ShowMessage)
                        throw new QualaliaException(MessageID.PluginInvokeAttributeSMSFailed);

                    if (attr.Byepass)
                        return false;
                }

                // A plugin started with NewArrivedUMTSWANUp is never blocked by the
                // NetworkAvailable requirement.
                if (attr.NetworkAvailable && !states.NetworkAvailable && this.StartMode != L0StartPlugin.NewArrivedUMTSWANUp)
                {
                    tracer.WriteTraceLine(MessageID.AttributeNetworkNotAvailable);
                    if (attr.ShowMessage)
                        throw new QualaliaException(MessageID.AttributeNetworkNotAvailable);

                    if (attr.Byepass)
                        return false;
                }
            }

            if (attr.WWAN)
            {
                // The WWAN check reads the states again, together with the current connection
                // data, separately from the block above.
                States states = Utilities.RemotingInterface.ReadStates();
                Data.ConnectionData condat = Utilities.RemotingInterface.ReadCurrentConnectionData();

                // The WWAN requirement fails only while the service type is WAN or GPRS and the
                // connection is not Connected. With any other service type it passes.
                if (states.ServiceType == ServiceType.WAN || states.ServiceType == ServiceType.GPRS)
                {
                    if (condat.ConnectionState != Galrotro.Data.State.Connected)
                    {
                        tracer.WriteTraceLine(MessageID.PluginInvokeAttributeWWANFailed);
                        if (attr.ShowMessage)
                            throw new QualaliaException(MessageID.PluginInvokeAttributeWWANFailed);

                        if (attr.Byepass)
                            return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Handles the static USSD event. It only acts once a plugin instance exists and the
        /// event's EventID equals this record's EventID. In that case the message becomes the
        /// plugin's Parameter for its next use.
        /// </summary>
        private void InUssdDef_OnArrived(object sender, UssdArrivedEventArgs e)
        {
            using (Tracer tracer = new Tracer(e))
            {
                try
                {
                    // Records that are not loaded ignore the event. Exceptions are logged and not
                    // passed back into the event source.
                    if (this.Plugin != null)
                    {
                        if (e.EventID == this.EventID)
                            Plugin.Parameter = e.Message;
                    }
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex);
                }
            }
        }

        /// <summary>
        /// Same pattern as the USSD handler, but the Parameter receives the ToString text of the
        /// arrived SMS object.
        /// </summary>
        private void InSMSDef_OnArrived(object sender, SmsArrivedEventArgs e)
        {
            using (Tracer tracer = new Tracer(e))
            {
                try
                {
                    if (this.Plugin != null)
                    {
                        if (e.EventID == this.EventID)
                            Plugin.Parameter = e.SMSArrived.ToString();
                    }
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex);
                }
            }
        }

        /// <summary>
        /// Returns the first type in the assembly that implements IL0Plugin, or null. Every failure
        /// is logged and reported as null instead of thrown.
        /// </summary>
        private static IL0Plugin CreatePlugin(Tracer tracer, Assembly ass)
        {
            try
            {
                Type pt = typeof(IL0Plugin);

                // GetTypes can throw when some types of the assembly fail to load. The catch below
                // then returns null, and no type is created.
                Type[] types = ass.GetTypes();

                foreach (Type t in types)
                {
                    Type[] pis = t.GetInterfaces();

                    // Interfaces are compared by Type identity. A type implementing an IL0Plugin
                    // loaded from a different copy of the contract assembly does not match.
                    foreach (Type pi in pis)
                        if (pi == pt)
                        {
                            // Activator.CreateInstance needs a public parameterless constructor.
                            // If the first matching type is abstract or lacks one, the exception
                            // ends the whole scan with null, and later types are not tried.
                            IL0Plugin plugin = (IL0Plugin)(Activator.CreateInstance(t));

                            return plugin;
                        }
                }

                // Reached only when no type in the assembly lists IL0Plugin among its interfaces.
                tracer.WriteErrorLine("Interface not found!");

                return null;
            }
            catch (Exception e)
            {
                tracer.WriteErrorLine(e.ToString());
                return null;
            }
        }
        #endregion
    }
}
