/*
 * Holds the user's persisted connection-manager profile as one object graph that XmlSerializer
 * reads and writes, with nested setting classes for the GUI, locks, notifications, registration,
 * subscription licensing, updates, VPN/proxy and WLAN. The constructor gives every section a fresh
 * default object, and ToString walks all sections in a fixed order to build one diagnostic text.
 * Only the National and International service-module references go through a lock, and that lock
 * is static, so it is shared by every profile instance. The subscription class decides when to
 * re-check a licence from the age of the SIM's last test, and writes the result and a normalized
 * test time back to the SIM.
 */
using System;
using System.Text;
using System.Xml.Serialization;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using Galrotro.Base.Contracts;
using Galrotro.Common;

namespace Galrotro.Data
{
    /// <summary>
    /// Root settings object; nested types below each describe one section, and properties without
    /// XmlAttribute are written as child elements by XmlSerializer.
    /// </summary>
    [Serializable]
    public sealed class MobileConnectProfile
    {
        /// <summary>
        /// Static, so one lock object serializes access to National and International across all
        /// profiles in the process, not per instance.
        /// </summary>
        private static object lockABC = new object();

        /// <summary>
        /// Exposes the same lock so callers can hold it around several reads or writes of the
        /// service-module properties as one step.
        /// </summary>
        public static object LockABC
        {
            get
            {
                return lockABC;
            }
        }

        /// <summary>
        /// Fills every section with a new default object, so a freshly built profile has no null
        /// sections; ToString relies on this because it calls ToString on each section without null
        /// checks.
        /// </summary>
        public MobileConnectProfile ()
        {
            BuildVersionInfo = new BuildVersion ();
            UserButtons = new QualaliaPrograms ();
            Wans = new WanDevices ();
            Sims = new SimCards ();
            ConnectionData = new ConnectionPreferences ();
            WLANs = new WlanDevices ();
            VPN = new VpnDef ();
            UpdateMobileConnect = new Updates ();
            Locks = new LockSettings ();
            Notification = new Notifications ();
            Gui = new GuiSettings ();
            national = new OPCO.ServiceModules ();
            international = new OPCO.ServiceModules ();
            SwitchingBehaviour = new OPCO.SwitchingBehaviourDef ();
            ABC = new AbcDef ();
            WlanSettings = new WlanData ();
            // An empty string rather than null, so ToString appends nothing after the label
            // instead of relying on null handling.
            ConflictManagerType = string.Empty;
            UsageData = new Usage ();
            WindowsLocs = new WindowsSettings ();
            Registration = new RegistrationDef ();
        }
        /// <summary>
        /// Only the WAN, SIM and connection-preference collections take part; the call is passed
        /// down to each of these three in turn.
        /// </summary>
        public void SetParents ()
        {
            Wans.SetParents ();
            Sims.SetParents ();
            ConnectionData.SetParents ();
        }

        /// <summary>
        /// Mirror of SetParents over the same three collections, in the same order.
        /// </summary>
        public void ResetParents ()
        {
            Wans.ResetParents ();
            Sims.ResetParents ();
            ConnectionData.ResetParents ();
        }


        public ConnectionPreferences ConnectionData
        {
            get;
            set;
        }
        public WanDevices Wans
        {
            get;
            set;
        }
        public SimCards Sims
        {
            get;
            set;
        }
        public WlanDevices WLANs
        {
            get;
            set;
        }
        public BuildVersion BuildVersionInfo
        {
            get;
            set;
        }
        public QualaliaPrograms UserButtons
        {
            get;
            set;
        }

        public VpnDef VPN
        {
            get;
            set;
        }

        public Updates UpdateMobileConnect
        {
            get;
            set;
        }
    
        public LockSettings Locks
        {
            get;
            set;
        }

        public Notifications Notification
        {
            get;
            set;
        }

        public GuiSettings Gui
        {
            get;
            set;
        }

        /// <summary>
        /// Backing field read and written only under the static lock when accessed through the
        /// property.
        /// </summary>
        private OPCO.ServiceModules national;
        /// <summary>
        /// The lock guards just the swap of the reference; the returned ServiceModules object
        /// itself is then used without the lock.
        /// </summary>
        public OPCO.ServiceModules National
        {
            get {
                lock (lockABC) {
                    return national;
                }
            }
            set {
                lock (lockABC) {
                    national = value;
                }
            }
        }

        /// <summary>
        /// Same locking scheme as National, using the same shared lock object.
        /// </summary>
        private OPCO.ServiceModules international;
        public OPCO.ServiceModules International
        {
            get {
                lock (lockABC) {
                    return international;
                }
            }
            set {
                lock (lockABC) {
                    international = value;
                }
            }
        }

        public OPCO.SwitchingBehaviourDef SwitchingBehaviour
        {
            get;
            set;
        }

        public AbcDef ABC
        {
            get;
            set;
        }
        public WlanData WlanSettings
        {
            get;
            set;
        }
        public Usage UsageData
        {
            get;
            set;
        }
        public WindowsSettings WindowsLocs
        {
            get;
            set;
        }
        public RegistrationDef Registration
        {
            get;
            set;
        }
        public string ConflictManagerType
        {
            get;
            set;
        }

        /// <summary>
        /// The initial capacity of 4000 characters only avoids early buffer growth; the output can
        /// be longer, and the builder grows as needed.
        /// </summary>
        public override string ToString ()
        {
            StringBuilder sb = new StringBuilder (4000);
            sb.AppendLine (BuildVersionInfo.ToString ());
            sb.AppendLine ("WLANs:");
            sb.AppendLine (WLANs.ToString ());
            sb.AppendLine ("WANs:");
            sb.AppendLine (Wans.ToString ());
            sb.Append ("SIMs: ").AppendLine (Sims.ToString ());
            sb.AppendLine ("CPs:");
            sb.AppendLine (ConnectionData.ToString ());
            sb.AppendLine ("Progs:");
            sb.AppendLine (UserButtons.ToString ());
            sb.AppendLine (Notification.ToString ());
            sb.AppendLine (VPN.ToString ());
            sb.AppendLine (UpdateMobileConnect.ToString ());
            sb.AppendLine (Gui.ToString ());
            sb.AppendLine (Locks.ToString ());
            sb.Append ("ConflictManagerType=").AppendLine (ConflictManagerType);
            sb.Append ("National\t\t ").AppendLine (national.ToString ());
            sb.Append ("International ").AppendLine (international.ToString ());
            // The label is written with AppendLine, so the switching-behaviour text starts on its
            // own line, unlike the "Label=value" lines around it.
            sb.AppendLine ("SwitchingBehaviour=").AppendLine (SwitchingBehaviour.ToString ());
            sb.Append ("ABC=").AppendLine (ABC.ToString ());
            sb.Append ("Usage=").AppendLine (UsageData.ToString ());
            sb.Append ("WindowsSettings").AppendLine (WindowsLocs.ToString ());
            sb.Append ("Registration").AppendLine (Registration.ToString ());
            return sb.ToString ();
        }
    
        /// <summary>
        /// GUI section; it extends the common OPCO GUI settings and adds device-event, account,
        /// home-zone and alerts state.
        /// </summary>
        [Serializable]
        public class GuiSettings : OPCO.CommonGuiSettings
        {
            private bool forceGuiVisible;

            /// <summary>
            /// Visibility is forced by default, the account starts as personal, and the alerts
            /// timestamp uses DateTime.MinValue to mean the window was never opened.
            /// </summary>
            public GuiSettings ()
                : base ()
            {
                forceGuiVisible = true;
                
                // Not serialized, so after a profile is loaded this stays false, the value set
                // here.
                DeviceEventRecd = false;
                CurrentAccount = AccountType.PERSONAL;

                AlertsLastOpenedTimestamp = DateTime.MinValue;
            }

            /// <summary>
            /// Flag that tells us that something happened on the device and thus the host should open and show the device control to the user
            /// </summary>
            [XmlIgnore]
            public bool DeviceEventRecd
            {
                get;
                set;
            }
            /// <summary>
            /// The getter checks the product edition on every read: for the professional edition it
            /// returns false whatever was stored, while the setter still records the value, so it
            /// takes effect again if the edition check changes.
            /// </summary>
            public bool ForceGuiVisible
            {
                get
                {
                    if (EnvironmentData.GetInstance().Product.IsQualaliaProfessional)
                    {
                        return false;
                    }
                    else
                    {
                        return forceGuiVisible;
                    }
                }
                set
                {
                    forceGuiVisible = value;
                }
            }
            public AccountType CurrentAccount
            {
                get;
                set;
            }
            public bool HomeZone
            {
                get;
                set;
            }

            /// <summary>
            /// The timestamp when the user has last opened the BBA message window 
            /// </summary>
            public DateTime AlertsLastOpenedTimestamp
            {
                get;
                set;
            }

            /// <summary>
            /// Base-class text is appended directly after the HomeZone value without a separator.
            /// </summary>
            public override string ToString ()
            {
                return "CurrAcc=" + CurrentAccount +
                    ";HomeZone=" + FormatHandler.TF (HomeZone) +
                    base.ToString ();
            }

            /// <summary>
            /// Copies six GUI settings from OPCO misc data into this object; the caller must pass a
            /// non-null misc with non-null RibbonSettings.
            /// </summary>
            public void CopyValuesFromMiscData (OPCO.MiscData misc)
            {
                Start = misc.Start;
                Exit = misc.Exit;
                // Only the minimized flag is copied into the existing RibbonSettings object; the
                // object itself is not replaced.
                RibbonSettings.IsMinimized = misc.RibbonSettings.IsMinimized;
                ShowWelcomeScreen = misc.ShowWelcomeScreen;
                ToolTipLocation = misc.ToolTipLocation;
                GlobalWiFi = misc.GlobalWiFi;
            }
        }

        /// <summary>
        /// Wraps a single LockMode flags value so it can be serialized and edited as its own
        /// section.
        /// </summary>
        [Serializable]
        public class LockSettings
        {
            private LockMode locks;

            /// <summary>
            /// XmlSerializer leaves out a value equal to DefaultValue, so LockMode.None is not
            /// written and loads back as None from the constructor; the converter lets flag
            /// combinations be edited in a property grid.
            /// </summary>
            [DefaultValue (LockMode.None)]
            [TypeConverter (typeof (FlagsEnumConverter))]
            public LockMode Locks
            {
                get
                {
                    return locks;
                }
                set
                {
                    locks = value;
                }
            }

            public LockSettings ()
            {
                locks = LockMode.None;
            }
            public override string ToString ()
            {
                return "Locks=" + locks;
            }
        }
        /// <summary>
        /// Notification and prompt preferences: fixed boolean flags plus an open-ended name/value
        /// store for further prompts.
        /// </summary>
        [Serializable]
        public sealed class Notifications
        {
            public bool AskDisconnectUnnecessary
            {
                get;
                set;
            }
            public bool AskBeforeExitingMobileConnection
            {
                get;
                set;
            }
            public bool AskBeforeConnectRoaming
            {
                get;
                set;
            }
            public bool AskBeforeShowingUsageDisclaimer
            {
                get;
                set;
            }
            public bool ShowHomeZoneNotification
            {
                get;
                set;
            }
            public bool ShowUltraCardNotification
            {
                get;
                set;
            }
            /// <summary>
            /// Set the value to true if the landing page after connect should be enabled
            /// </summary>
            public bool ShowLandingPageAfterConnect
            {
                get;
                set;
            }
            public bool ShowLandingPageAfterConnectVisible
            {
                get;
                set;
            }
            public bool ShowLandingPageAfterConnectWebpage
            {
                get;
                set;
            }
            public bool WlanNotPresent
            {
                get;
                set;
            }
            public bool AskBeforeSwitchingAbcBehaviour
            {
                get;
                set;
            }
            /// <summary>
            /// Genericproperties are basically serializeble and hence start/show/usage/roaming should use it instead of thier own implementation 
            /// Anyway we need to keep the old ones working so they are there a bit longer. 
            /// </summary>
            public GenericProperties Properties
            {
                get;
                set;
            }

            /// <summary>
            /// Stores the flag as the text from bool.ToString ("True" or "False"), updating an
            /// existing entry in place or adding a new one, so a name never gets a duplicate entry
            /// through this method.
            /// </summary>
            public void WriteProperty (string name, bool ask)
            {
                // An empty name is rejected with ArgumentNullException, the same as a null name.
                if (string.IsNullOrEmpty (name))
                {
                    throw new ArgumentNullException ("name");
                }

                if (Properties.Exists (name))
                {
                    Properties [name].Val = ask.ToString ();
                }
                else
                {
                    Properties.Add (name, ask.ToString ());
                }
            }

            /// <summary>
            /// Reads a flag and creates it on first use: if the name is missing, the given default
            /// is stored and returned. For example, ReadProperty("x", true) on a new profile adds
            /// "True", and a later ReadProperty("x", false) returns true because the stored entry
            /// now wins over the default.
            /// </summary>
            public bool ReadProperty (string name, bool askUser)
            {
                if (string.IsNullOrEmpty (name))
                {
                    throw new ArgumentNullException ("name");
                }

                bool ask = askUser;

                if (Properties.Exists (name))
                {
                    // bool.Parse accepts only "True"/"False" text (case-insensitive, surrounding
                    // whitespace allowed) and throws FormatException for any other stored value.
                    ask = bool.Parse (Properties [name].Val);
                }
                else
                {
                    Properties.Add (name, ask.ToString ());
                }
                return ask;
            }

            /// <summary>
            /// Do not auto create if the property is missing 
            /// </summary>
            /// <param name="name">the name of the property </param>
            /// <returns></returns>
            public bool IsProperty (string name)
            {
                if (string.IsNullOrEmpty (name))
                {
                    throw new ArgumentNullException ("name");
                }

                // Unlike ReadProperty, this only looks the name up and never adds an entry.
                if (Properties.Exists (name))
                {
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Most prompts start enabled; roaming-connect confirmation and the landing-page
            /// visibility flag start disabled.
            /// </summary>
            public Notifications ()
            {
                AskDisconnectUnnecessary = true;

				AskBeforeExitingMobileConnection = true;
                AskBeforeConnectRoaming = false;
                AskBeforeShowingUsageDisclaimer = true;
                ShowHomeZoneNotification = true;
                ShowUltraCardNotification = true;
                ShowLandingPageAfterConnect = true;
                ShowLandingPageAfterConnectVisible = false;
                ShowLandingPageAfterConnectWebpage = true;
                WlanNotPresent = true;
                AskBeforeSwitchingAbcBehaviour=true;
		
		// Must be non-null for WriteProperty, ReadProperty and IsProperty, which use it without
		// checks; ToString alone handles null.
		Properties=new GenericProperties();
            }

            /// <summary>
            /// Both branches print the same fixed flags; the first also appends the generic
            /// properties' own text directly after them. The landing-page flags are not included.
            /// </summary>
            public override string ToString ()
            {
                if (Properties != null)
                {
                    return "NotEx=" + FormatHandler.TF (AskBeforeExitingMobileConnection) + ";Unnecessary=" + FormatHandler.TF (AskDisconnectUnnecessary) +
                        ";Roam=" + FormatHandler.TF (AskBeforeConnectRoaming) + ";Usage=" + FormatHandler.TF (AskBeforeShowingUsageDisclaimer) +
                        ";HomeZone=" + FormatHandler.TF (ShowHomeZoneNotification) + ";UltraCard=" + FormatHandler.TF (ShowUltraCardNotification) + ";WlanNotPresent=" + FormatHandler.TF (WlanNotPresent) + ";AskBeforeSwitchingAbcBehaviour=" + FormatHandler.TF (AskBeforeSwitchingAbcBehaviour) + Properties.ToString ();
                }
                else
                {
                    return "NotEx=" + FormatHandler.TF (AskBeforeExitingMobileConnection) + ";Unnecessary=" + FormatHandler.TF (AskDisconnectUnnecessary) +
                      ";Roam=" + FormatHandler.TF (AskBeforeConnectRoaming) + ";Usage=" + FormatHandler.TF (AskBeforeShowingUsageDisclaimer) +
                      ";HomeZone=" + FormatHandler.TF (ShowHomeZoneNotification) + ";UltraCard=" + FormatHandler.TF (ShowUltraCardNotification) + ";WlanNotPresent=" + FormatHandler.TF (WlanNotPresent) + ";AskBeforeSwitchingAbcBehaviour=" + FormatHandler.TF (AskBeforeSwitchingAbcBehaviour);
                }
            }
        }

        /// <summary>
        /// Registration state, kept as XML attributes of one element.
        /// </summary>
        [Serializable]
        public sealed class RegistrationDef
        {
            [XmlAttribute ("State")]
            public RegistrationState State
            {
                get;
                set;
            }

            /// <summary>
            /// Time when the USer submitted the phone no
            /// </summary>
            [XmlAttribute ("SubmissionDate")]
            public DateTime SubmissionDate
            {
                get;
                set;
            }

            /// <summary>
            /// Time when the MK (= GUI) registered with MH
            /// </summary>
            [XmlAttribute ("RegistrationDate")]
            public DateTime RegistrationDate
            {
                get;
                set;
            }

            /// <summary>
            /// DateTime.MinValue stands for a submission or registration time that has not happened
            /// yet.
            /// </summary>
            public RegistrationDef ()
            {
                State = RegistrationState.NotRegistered;
                SubmissionDate = DateTime.MinValue;
                RegistrationDate = DateTime.MinValue;
            }

            /// <summary>
            /// Each field ends with a newline and the next starts with ';', so the text spans three
            /// lines.
            /// </summary>
            public override string ToString ()
            {
                return
                    "State=" + State + Environment.NewLine +
                    ";SubmissionDate=" + SubmissionDate + Environment.NewLine +
                    ";RegistrationDate=" + RegistrationDate + Environment.NewLine;
            }
        }

        /// <summary>
        /// Per-profile subscription cache for the best-connected feature, keyed to the network PLMN
        /// it was obtained for, plus corporate anchor-point settings.
        /// </summary>
        [Serializable]
        public class AbcDef
        {
            [XmlAttribute ("SubscriptionPlmn")]
            public string SubscriptionPlmn
            {
                get;
                set;
            }
            /// <summary>
            /// Used to store the subscription result
            /// </summary>
            [XmlAttribute ("Subscribed")]
            public bool Subscribed
            {
                get;
                set;
            }

                /// <summary>
                /// corporate
                /// </summary>
                [XmlAttribute ("InCorporateScenario")]
                public bool InCorporateScenario
                {
                    get;
                    set;
                }
                [XmlElement ("CorporateAnchorPoint", typeof (OPCO.AnchorPointDef))]
                public OPCO.AnchorPointDef CorporateAnchorPoint
                {
                    get;
                    set;
                }
                /// <summary>
                /// Derived from the anchor point's server name, hidden from property grids and not
                /// serialized; it needs CorporateAnchorPoint to be non-null, which the constructor
                /// guarantees.
                /// </summary>
                [Browsable (false)]
                [XmlIgnore]
                public bool HasCorporateAnchorPoint
                {
                    get
                    {
                        return !string.IsNullOrEmpty (CorporateAnchorPoint.Server);
                    }
                }
            /// <summary>
            /// A null PLMN differs from any non-null network PLMN, so the first licence call on a
            /// new object resets and records the PLMN.
            /// </summary>
            public AbcDef ()
            {
                SubscriptionPlmn = null;
                Subscribed = false;
                CorporateAnchorPoint = new OPCO.AnchorPointDef ();
            }

            /// <summary>
            /// Refreshes Subscribed for the operator and SIM. A PLMN change drops the cached
            /// result, the SIM's stored result is then taken over, and the check policy decides
            /// whether the cached value is still fresh enough or a real licence check must run.
            /// </summary>
            public void CheckLicence (OPCO opco, SimCard sim)
            {
                // When the network changes, the old result is not trusted; Subscribed becomes
                // false until the SIM or a new check says otherwise.
                string plmn = opco.OpcoData.PLMN;
                if (plmn != SubscriptionPlmn)
                {
                    Subscribed = false;
                    SubscriptionPlmn = plmn;
                }
                TimeSpan timedelta;

                // The age of the last test comes from the SIM's stored test time, so with a SIM it
                // is measured against the normalized time written below.
                if (sim != null)
                {
                    Subscribed = sim.Subscribed;
                    timedelta = DateTime.Now - sim.SubscriptionTested;
                }
                else
                {
                    // A zero age counts as just tested, so without a SIM the Daily, Weekly and
                    // Monthly policies return early and never run a real check.
                    timedelta = TimeSpan.Zero;
                }

                // LicenceCheck values not listed here skip the age test and always fall through to
                // a real check.
                switch (opco.AlwaysBestConnected.Subscription.Check)
                {
                    // With no checking, the subscription is treated as active and nothing is
                    // stored on the SIM.
                    case LicenceCheck.Never:
                        Subscribed = true;
                        return;
                    // For example, with a stored test time of 03:00 on one day, a call at 02:59
                    // the next day gives an age of 23h59m and returns; a call at 03:00 or later
                    // runs the check.
                    case LicenceCheck.Daily:
                        if (timedelta.TotalDays < 1.0) return;
                        break;
                    case LicenceCheck.Weekly:
                        if (timedelta.TotalDays < 7.0) return;
                        break;
                    case LicenceCheck.Monthly:
                        if (timedelta.TotalDays < 31.0) return;
                        break;
                }

                // The check returns a three-way result; only True or False replace the cached
                // value.
                TFU results = opco.AlwaysBestConnected.Subscription.CheckLicence ();
                // An Unknown result leaves Subscribed as it was, whether from the SIM or from the
                // PLMN reset, and leaves the SIM's stored test time untouched.
                if (results != TFU.Unknown)
                {
                    Subscribed = results == TFU.True;

                    if (sim != null)
                    {
                        // Test times are rounded to 03:00 of a "day" that starts at 03:00, so
                        // repeated checks line up on that hour instead of drifting with the moment
                        // of each call.
                        TimeSpan offset = new TimeSpan(3, 0, 0);
                        DateTime t = DateTime.Now;
                        // For example, a check at 14:20 stores 03:00 of the same day, while a
                        // check at 01:30 subtracts three hours to reach the previous date and
                        // stores 03:00 of the previous day.
                        DateTime date = t.Hour >= 3 ? DateTime.Today : (t - offset).Date;
                        //Store results in config.xml.
                        sim.Subscribed = Subscribed;
                        sim.SubscriptionTested = date + offset;
                    }
                }

            }

            /// <summary>
            /// Reads the cached state without running any licence check: the PLMN reset applies as
            /// in CheckLicence, Never forces true, otherwise the SIM's stored result is used.
            /// </summary>
            public bool IsLicenceOK (OPCO opco, SimCard sim)
            {
                string plmn = opco.OpcoData.PLMN;
                if (plmn != SubscriptionPlmn)
                {
                    Subscribed = false;
                    SubscriptionPlmn = plmn;
                }
                if (opco.AlwaysBestConnected.Subscription.Check == LicenceCheck.Never)
                {
                    Subscribed = true;
                }
                else
                {
                    // Without a SIM, the current value is returned unchanged, which is false right
                    // after a PLMN change.
                    if (sim != null)
                    {
                        Subscribed = sim.Subscribed;
                    }
                }
                return Subscribed;
            }

            public override string ToString ()
            {
                return "ABC SubscriptionPlmn=" + SubscriptionPlmn + ";Subscribed=" + FormatHandler.TF (Subscribed) + ";CorporateAnchorPoint=" + CorporateAnchorPoint;
            }
        }

        /// <summary>
        /// Update-schedule state: the chosen interval plus the last access, last update and last
        /// sync-service update times.
        /// </summary>
        [Serializable]
        public class Updates
        {
            private UpdateMode update;
            private DateTime lastAccessDate;
            private DateTime lastUpdateDate;
            /// <summary>
            /// The last update time stays DateTime.MinValue, so a new object sees a very large gap
            /// and reports an update as due for the daily, weekly and monthly modes.
            /// </summary>
            public Updates ()
            {
                update = UpdateMode.EveryWeek;
                // XmlSerializer sets properties after running the constructor, so a saved
                // LastAccessDate replaces this current time when a profile is loaded.
                lastAccessDate = DateTime.Now;
                DynamicUpdate = DateTime.MinValue;
            }

            /// <summary>
            /// Compares the last access time with the last update time, not with the current clock,
            /// so the result changes only when callers update LastAccessDate.
            /// </summary>
            public bool IsUpdateRequired ()
            {
                // For example, with an access eight days after the last update, EveryDay and
                // EveryWeek return true, while EveryMonth, which needs 31 days, returns false.
                TimeSpan diff = (lastAccessDate - lastUpdateDate);
                switch (update)
                {
                    case UpdateMode.EveryDay:
                        if (diff.TotalDays >= 1)
                        {
                            return true;
                        }

                        return false;
                    case UpdateMode.EveryWeek:
                        if (diff.TotalDays >= 7)
                        {
                            return true;
                        }

                        return false;
                    case UpdateMode.EveryMonth:
                        if (diff.TotalDays >= 31)
                        {
                            return true;
                        }

                        return false;
                    // Never and any mode value not listed here both report no update required.
                    case UpdateMode.Never:
                        return false;
                    default:
                        return false;
                }
            }

            public UpdateMode Update
            {
                get
                {
                    return update;
                }
                set
                {
                    update = value;
                }
            }

            public DateTime LastAccessDate
            {
                get
                {
                    return lastAccessDate;
                }
                set
                {
                    lastAccessDate = value;
                }
            }

            public DateTime LastUpdateDate
            {
                get
                {
                    return lastUpdateDate;
                }
                set
                {
                    lastUpdateDate = value;
                }
            }
            /// <summary>
            /// time of last updated (successfull or manual) via the SYNC service
            /// </summary>
            public DateTime DynamicUpdate
            {
                get;
                set;
            }
            public override string ToString ()
            {
                return "Update=" + update + ";Acc=" + lastAccessDate + ";Upd=" + lastUpdateDate + ";Dyn=" + DynamicUpdate;
            }
        }

        /// <summary>
        /// VPN client choices, connection names and executable paths, plus proxy configuration;
        /// strings without a constructor value stay null and Port starts at 0.
        /// </summary>
        [Serializable]
        public class VpnDef
        {
            public string Location
            {
                get;
                set;
            }

            public string VpnParam
            {
                get;
                set;
            }

            //CiscoVPN executable path
            public string CiscoExec
            {
                get;
                set;
            }

            //Checkpoint executable path
            public string CheckpointExec
            {
                get;
                set;
            }

            public bool UseMsVPN
            {
                get;
                set;
            }

            public bool UseCiscoVPN
            {
                get;
                set;
            }
            public bool UseCiscoAnyConnectVPN
            {
                get;
                set;
            }

            public bool UseF5NetworksVPN
            {
                get;
                set;
            }

            public bool UseNcpVPN
            {
                get;
                set;
            }

            public bool UseNortelVPN
            {
                get;
                set;
            }

            public bool UseSonicWallAventailVPN
            {
                get;
                set;
            }

            public bool UseOtherVPN
            {
                get;
                set;
            }

            public bool UseCheckpointVPN
            {
                get;
                set;
            }

            public bool UseFortinetVPN
            {
                get;
                set;
            }

            public string MsVpnName
            {
                get;
                set;
            }

            public string CheckpointVpnName
            {
                get;
                set;
            }

            public string FortinetVpnName
            {
                get;
                set;
            }

            public string CiscoAnyConnectVpnName
            {
                get;
                set;
            }

            public string F5NetworksVpnName
            {
                get;
                set;
            }

            public string NcpVpnName
            {
                get;
                set;
            }

            public string NortelVpnName
            {
                get;
                set;
            }

            public string SonicWallAventailVpnName
            {
                get;
                set;
            }

            public bool VpnAutoDisconnect
            {
                get;
                set;
            }

            public bool VpnShortcut
            {
                get;
                set;
            }

            #region Proxy Config

            /// <summary>
            /// The proxy settings are written as XML attributes of the VPN element, while the VPN
            /// fields above are written as child elements.
            /// </summary>
            [XmlAttribute ("ManualProxy")]
            public bool ManualProxy
            {
                get;
                set;
            }

            [XmlAttribute ("Proxy")]
            public string Proxy
            {
                get;
                set;
            }

            [XmlAttribute ("Port")]
            public int Port
            {
                get;
                set;
            }

            [XmlAttribute ("Bypass")]
            public bool Bypass
            {
                get;
                set;
            }

            [XmlAttribute ("Script")]
            public string Script
            {
                get;
                set;
            }

            [XmlAttribute ("NoProxyWhenNoVPN")]
            public bool NoProxyWhenNoVPN
            {
                get;
                set;
            }

            /// <summary>
            /// Only the proxy and script strings get empty defaults, and auto-disconnect starts on;
            /// every other flag starts false.
            /// </summary>
            public VpnDef ()
            {
                Proxy = string.Empty;
                Script = string.Empty;
                VpnAutoDisconnect = true;
            }

            /// <summary>
            /// Reports only the location, the Microsoft VPN choice, the parameter and the proxy
            /// fields; the other VPN clients are not included. The port is printed in parentheses
            /// after the proxy host.
            /// </summary>
            public override string ToString ()
            {
                return "VPN " + Location + ";MS=" + FormatHandler.TF (UseMsVPN) + "-" + MsVpnName + ";Param=" + VpnParam +
                    ";ManualProxy=" + FormatHandler.TF (ManualProxy) + ";Proxy=" + Proxy + "(" + Port + ");Bypass=" + FormatHandler.TF (Bypass) + ";Script=" + Script + ";NoProxyWhenNoVPN=" + FormatHandler.TF (NoProxyWhenNoVPN);
            }

            #endregion Proxy Config
        }

        /// <summary>
        /// WLAN connection settings, written as short-named XML attributes; FullSupport is set at
        /// run time and not saved.
        /// </summary>
        [Serializable]
        public class WlanData
        {
            /// <summary>
            /// The attribute names differ from the property names, so renaming a property keeps the
            /// saved XML compatible, but changing the attribute string breaks reading existing
            /// files.
            /// </summary>
            [XmlAttribute ("MSC")]
            public string MsConnection
            {
                get;
                set;
            }
            [XmlAttribute ("Par")]
            public string Param
            {
                get;
                set;
            }

            [XmlAttribute ("Path")]
            public string Path
            {
                get;
                set;
            }

            [XmlAttribute ("MS")]
            public bool UseMS
            {
                get;
                set;
            }

            [XmlAttribute ("Other")]
            public bool UseOther
            {
                get;
                set;
            }

            /// <summary>
            /// This flag is set from IA.dll and basic explorer is the WLAN profile parser. 
            /// </summary>
            [XmlIgnore]
            public bool FullSupport
            {
                get;
                set;
            }

            /// <summary>
            /// The three strings start empty, so ToString never prints null for them; FullSupport
            /// is false until it is set at run time.
            /// </summary>
            public WlanData ()
            {
                MsConnection = string.Empty;
                Param = string.Empty;
                Path = string.Empty;
            }

            /// <summary>
            /// The Path value is printed under the label "Other".
            /// </summary>
            public override string ToString ()
            {
                return "WLAN Other=" + Path + ";UseMS=" + FormatHandler.TF (UseMS) +
                    ";UseOther=" + FormatHandler.TF (UseOther) + ";MS=" + MsConnection + ";FullSupport=" + FormatHandler.TF (FullSupport);
            }
        }
    }
}
