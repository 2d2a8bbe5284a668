/*
 * Holds one APN connection setting: account type, APN name, credentials, manual IP, DNS and WINS
 * addresses with the flags that turn them on, and connection behaviour options, in a form suited
 * to XML serialization and property grids. All public setters except SortOrder go through
 * SetValue. Under the shared ConnectionPreferences.LockMe lock, SetValue stores a changed value
 * and marks the owning Parent as modified. After the lock is released it asks Parent to raise a
 * change notification. Some setters check their input first: ApnName through CheckRequired, the
 * two address properties through CheckIpAddress, and Name through SetName, which fixes the name of
 * built-in account types. Equals matches Account and Name and then compares the remaining
 * settings. Copy makes a custom-account copy still tied to the same Parent, while ReadCloned makes
 * a clone detached from Parent.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace Galrotro.Data
{
    /// <summary>
    /// Contains the infomation about one APN setting. Supports serialization
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [ComVisible(false)]
    [Serializable]

    public sealed class ConnectionPreference 
    {
        #region Fields

        /// <summary>
        /// Longest name that CheckName accepts for Custom and CustomWebSession accounts; exactly
        /// 256 characters passes, 257 throws.
        /// </summary>
        public const int MaxNameLength = 256;
        private AccountType account;
        private string apnName;
        private bool autoConnectToVPN;
        private ConnectionBehaviour connectionBehaviour;
        private string homeOpId;
        private string interactivePass;
        private string interactiveUser;
        private string ipAddress;
        private string ipv6Address;
        private bool enableIpv6;
        private string name;
        private string pass;
        
        private string primaryDNS;
        private string primaryDNSv6;
        
        private string primaryWINS;
        private bool rememberPassword;
        private bool requestAuthentDetails;
        private string secondaryDNS;
        private string secondaryDNSv6;
        private string secondaryWINS;
        private Security security;
        private bool useAuthentication;
        private bool useManualDNS;
        private bool useManualDNSv6;
        private bool useManualIpAddress;
        private bool useManualIpv6Address;
        private bool useManualWINS;
        private string user;
        /// <summary>
        /// Starts as Allowed.NotSet in every constructor, so a preference that was never configured
        /// can be told apart from an explicit yes or no.
        /// </summary>
        private Allowed useWebSession;
        #endregion

        /// <summary>
        /// Settings for a Contract account with empty values.
        /// </summary>
        public ConnectionPreference()
            : this(string.Empty, AccountType.Contract, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty)
        {
        }
        /// <summary>
        /// Shorthand for a preference with every string empty. Because the user is empty,
        /// UseAuthentication starts false, and the name comes from the account type.
        /// </summary>
        public ConnectionPreference(string homeOpId, AccountType ac)
            : this(homeOpId, ac, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty)
        {

        }
        /// <summary>
        /// Constructs a ConnectionPreference class with all parameters. Used when initializing engine.
        /// </summary>
        public ConnectionPreference(string homeOpId, AccountType ac, string apnName, string user, string pass, string primaryDNS, string secondaryDNS, string primaryDNSv6, string secondaryDNSv6)
        {
            // Only these six arguments are checked for null; primaryDNSv6 and secondaryDNSv6 are
            // stored as given, even when null.
            if (homeOpId == null)
            {
                throw new ArgumentNullException("homeOpId");
            }
            if (apnName == null)
            {
                throw new ArgumentNullException("apnName");
            }

            if (user == null)
            {
                throw new ArgumentNullException("user");
            }
            if (pass == null)
            {
                throw new ArgumentNullException("pass");
            }
            if (primaryDNS == null)
            {
                throw new ArgumentNullException("primaryDNS");
            }
            if (secondaryDNS == null)
            {
                throw new ArgumentNullException("secondaryDNS");
            }
            

            // Fields are assigned directly, not through the properties, so construction does no
            // address or name checks and raises no notifications.
            this.homeOpId = homeOpId;
            this.account = ac;
            this.user = user;
            this.pass = pass;
            rememberPassword = false;
            // Authentication is switched on just when a user name is supplied: "abc" gives true,
            // and an empty string gives false.
            useAuthentication = !String.IsNullOrEmpty(this.user);
            
            this.apnName = apnName;

            this.primaryDNS = primaryDNS;
            this.secondaryDNS = secondaryDNS;

            this.primaryDNSv6 = primaryDNSv6;
            this.secondaryDNSv6 = secondaryDNSv6;


            primaryWINS = string.Empty;
            secondaryWINS = string.Empty;
            ipAddress = string.Empty;
            ipv6Address = string.Empty;
            // IPv6 starts enabled. The boolean fields not set here (autoConnectToVPN,
            // requestAuthentDetails and all the useManual flags) keep their default of false.
            enableIpv6 = true;
            security = Security.None;
            interactivePass = string.Empty;
            interactiveUser = string.Empty;
            // Confirmed is also the value HasDefaultValues expects, so a newly built preference
            // passes that part of its check.
            connectionBehaviour = ConnectionBehaviour.Confirmed;
            // The initial name depends only on the account type. An AccountType value outside the
            // five handled cases makes the constructor throw InvalidEnumArgumentException.
            name = SetDefaultName(ac);
            useWebSession = Allowed.NotSet;
        }

        /// <summary>
        /// Back-reference to the owning collection that SetValue marks modified and notifies. While
        /// it is null, setters still check and store values but report nothing. XmlIgnore keeps it
        /// out of serialized XML, and ReadCloned clears it on clones.
        /// </summary>
        [XmlIgnore]
        internal ConnectionPreferences Parent { get; set; }

        /// <summary>
        /// Override.
        /// </summary>
        public override bool Equals(object obj)
        {
            // Anything that is not a ConnectionPreference, including null, gives false without
            // reaching IsEqual.
            ConnectionPreference c = obj as ConnectionPreference;
            if (c != null)
            {
                // Account and Name are checked here, because IsEqual does not look at them; two
                // preferences that differ only in name are never equal.
                if (c.Account == Account && c.Name == Name)
                {
                    return IsEqual(c);
                }
            }
            return false;
        }
        /// <summary>
        /// Compares the contents of two ConnectionPreference instances.
        /// </summary>
        public bool IsEqual(ConnectionPreference cp)
        {
            // Compares the settings field by field. cp is dereferenced at once, so it must not be
            // null. SortOrder and Parent take no part, so preferences that differ only in list
            // position still compare equal.
            return
                cp.ApnName == ApnName &&
                cp.AutoConnectToVPN == AutoConnectToVPN &&
                cp.ConnectionBehaviour == ConnectionBehaviour &&
                cp.HomeOpId == homeOpId &&
                cp.InteractivePass == InteractivePass &&
                cp.InteractiveUser == InteractiveUser &&
                cp.IpAddress == IpAddress &&
                cp.Ipv6Address == Ipv6Address &&
                cp.EnableIpv6 == EnableIpv6 &&
                cp.Pass == Pass &&
                cp.PrimaryDNS == PrimaryDNS &&
                cp.PrimaryDNSv6 == PrimaryDNSv6 &&
                cp.PrimaryWINS == PrimaryWINS && 
                cp.RememberPassword == RememberPassword && 
                cp.RequestAuthentDetails == RequestAuthentDetails &&
                cp.SecondaryDNS == SecondaryDNS &&
                cp.SecondaryDNSv6 == SecondaryDNSv6 &&
                cp.SecondaryWINS == SecondaryWINS && 
                cp.Security == Security &&
                cp.UseAuthentication == UseAuthentication && 
                cp.UseManualDNS == UseManualDNS &&
                cp.UseManualDNSv6 == useManualDNSv6 &&
                cp.UseManualIpAddress == UseManualIpAddress &&
                cp.UseManualIpv6Address == UseManualIpv6Address &&
                cp.UseManualWINS == UseManualWINS &&
                cp.User == User;


        }
        public override int GetHashCode()
        {
            // XOR of each part's hash, so the order of the terms does not change the result.
            return
                 Account.GetHashCode() ^
                 ApnName.GetHashCode() ^
                 AutoConnectToVPN.GetHashCode() ^
                 ConnectionBehaviour.GetHashCode() ^
                 HomeOpId.GetHashCode() ^
                 InteractivePass.GetHashCode() ^
                 InteractiveUser.GetHashCode() ^
                 IpAddress.GetHashCode() ^
                 Ipv6Address.GetHashCode() ^
                 EnableIpv6.GetHashCode() ^
                 Name.GetHashCode() ^
                 Pass.GetHashCode() ^
                 PrimaryDNS.GetHashCode() ^
                 PrimaryDNSv6.GetHashCode() ^
                 PrimaryWINS.GetHashCode() ^
                 RememberPassword.GetHashCode() ^

                 RequestAuthentDetails.GetHashCode() ^

                 SecondaryDNS.GetHashCode() ^
                 SecondaryDNSv6.GetHashCode() ^
                 SecondaryWINS.GetHashCode() ^
                 Security.GetHashCode() ^
                 UseAuthentication.GetHashCode() ^
                 UseManualDNS.GetHashCode() ^
                 UseManualIpAddress.GetHashCode() ^
                 UseManualIpv6Address.GetHashCode() ^
                 UseManualWINS.GetHashCode() ^
                 User.GetHashCode();
        }
        /// <summary>
        /// Overload operator ==
        /// </summary>
        public static bool operator ==(ConnectionPreference cp1, ConnectionPreference cp2)
        {
            // Two nulls are equal. If only the left side is null, control reaches
            // cp2.Equals(null), which returns false.
            if (ReferenceEquals(cp1, null) && ReferenceEquals(cp2, null))
            {
                return true;
            }
            if (!ReferenceEquals(cp1, null))
            {
                return (cp1.Equals(cp2));
            }
            return (cp2.Equals(cp1));
        }
        /// <summary>
        /// Overload operator !=
        /// </summary>
        public static bool operator !=(ConnectionPreference cp1, ConnectionPreference cp2)
        {
            // Defined through ==, so the null handling above also holds here.
            return !(cp1 == cp2);
        }


        /// <summary>
        /// Creates a deep copy of this ConnectionPreference.
        /// </summary>
        public ConnectionPreference Copy()
        {
            // The parameterless constructor gives a Contract preference with empty strings; every
            // field is then overwritten below.
            ConnectionPreference cp = new ConnectionPreference();
            cp.account = account;
            // A copy of a built-in account becomes editable: Contract and Prepaid become Custom,
            // WebSession becomes CustomWebSession, and custom types stay as they are.
            switch (account)
            {
                case AccountType.Contract:
                case AccountType.Prepaid:
                    cp.account = AccountType.Custom;
                    break;
                case AccountType.WebSession:
                    cp.account = AccountType.CustomWebSession;
                    break;
                default:
                    break;
            }
            // Fields are written directly, bypassing SetName and SetValue. A copy of a Contract
            // preference is therefore a Custom account that is still named "Contract", and no
            // validation or notification takes place.
            cp.apnName = apnName.Substring(0);
            cp.autoConnectToVPN = autoConnectToVPN;
            cp.connectionBehaviour = connectionBehaviour;
            cp.homeOpId = homeOpId.Substring(0);
            cp.interactivePass = interactivePass.Substring(0);
            cp.interactiveUser = interactiveUser.Substring(0);
            cp.ipAddress = ipAddress.Substring(0);
            cp.ipv6Address = ipv6Address;
            cp.enableIpv6 = enableIpv6;
            cp.name = name.Substring(0);
            // Unlike ReadCloned, the copy keeps the same Parent, so later changes made through its
            // setters mark that collection modified and notify it.
            cp.Parent = Parent;
            cp.pass = pass.Substring(0);
            cp.primaryDNS = primaryDNS.Substring(0);
            cp.primaryDNSv6 = primaryDNSv6;
            cp.primaryWINS = primaryWINS.Substring(0);
            cp.rememberPassword = rememberPassword;
            cp.requestAuthentDetails = requestAuthentDetails;
            cp.secondaryDNS = secondaryDNS.Substring(0);
            cp.secondaryDNSv6 = secondaryDNSv6;
            cp.secondaryWINS = secondaryWINS.Substring(0);
            cp.security = security;
            cp.SortOrder = SortOrder;
            cp.useAuthentication = useAuthentication;
            cp.useManualDNS = useManualDNS;
            cp.useManualDNSv6 = useManualDNSv6;
            cp.useManualIpAddress = useManualIpAddress;
            cp.useManualIpv6Address = useManualIpv6Address;
            cp.useManualWINS = useManualWINS;
            cp.user = user.Substring(0);
            cp.useWebSession = useWebSession;
            return cp;
        }
        /// <summary>
        /// Returns a deep copy of the current instance.
        /// </summary>
        public ConnectionPreference ReadCloned()
        {
            // Holding the same lock that SetValue takes means no setter can change a field while
            // the clone is being made. SortOrder is set without the lock, so this does not cover
            // it.
            lock (ConnectionPreferences.LockMe)
            {
                ConnectionPreference cp = Utilities.Clone<ConnectionPreference>(this);

                // Detaching the clone means edits to it neither set Parent.Modified nor raise
                // notifications on the original collection.
                cp.Parent = null;
                return cp;
            }
        }
        /// <summary>
        /// Returns true if evey field has the respective default value. homeOpId is not evaluated.
        /// </summary>
        public bool HasDefaultValues()
        {
            // Only these flags, together with SortOrder, Security and ConnectionBehaviour, are
            // examined; the strings and the remaining flags are not. A new preference built with a
            // non-empty user already fails here, because the constructor switches
            // useAuthentication on.
            if (rememberPassword)
            {
                return false;
            }
            if (requestAuthentDetails)
            {
                return false;
            }
            if (useAuthentication)
            {
                return false;
            }
            if (useManualIpAddress)
            {
                return false;
            }
            if (useManualWINS)
            {
                return false;
            }
            if (SortOrder != 0)
            {
                return false;
            }
            if (security != Security.None)
            {
                return false;
            }
            if (connectionBehaviour != ConnectionBehaviour.Confirmed)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Implement a overload.
        /// </summary>
        public override string ToString()
        {
            // Reads the fields under the same lock as SetValue, so the text is not built from a
            // half-applied change made on another thread.
            lock (ConnectionPreferences.LockMe)
            {
                // The account name is padded to 12 characters so that lines line up. After "Pass="
                // comes the rememberPassword flag as formatted by Utilities.TF, not the password
                // text.
                return
                    "*" + account.ToString().PadRight(12) + " " + SortOrder.ToString() + " APN=" + apnName + ";VPN=" + Utilities.TF(autoConnectToVPN) +
                    ";N=" + name + ";Bhv=" + connectionBehaviour.ToString() + ";RequAut=" + Utilities.TF(requestAuthentDetails) +
                    ";UseAut=" + Utilities.TF(useAuthentication) + ";User=" + user + ";Pass=" + Utilities.TF(rememberPassword) +
                        System.Environment.NewLine +
                    "  DNS1|2=" + primaryDNS + "|" + secondaryDNS + ";UseDNS=" + Utilities.TF(useManualDNS) +
                    ";WINS1|2=" + primaryWINS + "|" + secondaryWINS + ";UseWINS=" + Utilities.TF(useManualWINS) +
                    "  IP=" + ipAddress + ";UseIP=" + Utilities.TF(useManualIpAddress) +
                    ";Sec=" + security.ToString() +
                    ";IUser=" + interactiveUser + ";WS=" + useWebSession.ToString();
            }
        }
        public string Print()
        {
            lock (ConnectionPreferences.LockMe)
            {
                // A one-line summary with fewer fields than ToString, also read under the lock.
                return "*" + account.ToString().PadRight(12) + "APN=" + apnName + ";VPN=" + Utilities.TF(autoConnectToVPN) +
                    ";N=" + name + ";Bhv=" + connectionBehaviour.ToString() +
                    ";WS=" + useWebSession.ToString() +
                    ";Sec=" + security.ToString();
            }
        }
        public string Print2()
        {
            // Reads the fields without taking LockMe; the number after "I=" is SortOrder.
            return string.Format("I={0} APN={1} Account={2} Name={3} HomeOpId={4}", SortOrder.ToString(), apnName, account.ToString(), name, homeOpId);
        }

        /// <summary>
        /// Built-in types get their fixed names, and the custom types get names that start with
        /// "*". Any other AccountType value throws.
        /// </summary>
        private static string SetDefaultName(AccountType ac)
        {
            switch (ac)
            {
                case AccountType.Contract:
                    return "Contract";
                case AccountType.Prepaid:
                    return "Prepaid";
                case AccountType.WebSession:
                    return "WebSession";
                case AccountType.Custom:
                    return "*Custom";
                case AccountType.CustomWebSession:
                    return "*CustomWebSession";
                default:
                    throw new InvalidEnumArgumentException("Invalid AccountType");
            }
        }
        private static string SetName(AccountType ac, string name)
        {
            // For built-in account types the name passed in is ignored: setting Name to "Office"
            // while Account is Contract stores "Contract". The result depends on the current
            // account, so to keep a custom name, Account must be set to a custom type first.
            switch (ac)
            {
                case AccountType.Contract:
                    return "Contract";
                case AccountType.Prepaid:
                    return "Prepaid";
                case AccountType.WebSession:
                    return "WebSession";
                case AccountType.Custom:
                case AccountType.CustomWebSession:
                    // Only custom account types keep the caller's name, and only after CheckName
                    // has accepted it.
                    return CheckName(name);
                default:
                    throw new InvalidEnumArgumentException("Invalid AccountType");
            }
        }
        private static string CheckName(string name)
        {
            // null and "" both throw here, so a custom account can never get an empty name through
            // the Name setter.
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }
            if (name.Length > MaxNameLength)
            {
                throw new ArgumentException("Name too long:" + name);
            }
            return name;
        }
        /// <summary>
        /// Common path for every checked property change. The field is passed by ref so that one
        /// routine can compare, assign, flag and notify for any field type.
        /// </summary>
        private void SetValue<T>(string propertyName, T newValue, ref T field)
        {
            // Rejects null for string properties. For bool and enum types this test is never true,
            // so those values always get through.
            if (newValue == null)
            {
                throw new ArgumentNullException("newValue");
            }
            bool modified = false;
            lock (ConnectionPreferences.LockMe)
            {
                // A null field, for example a DNSv6 value that was null from the constructor,
                // always counts as changed. Setting a value equal to the current one changes
                // nothing and raises no notification.
                if (field == null || !(field.Equals(newValue)))
                {
                    field = newValue;
                    modified = true;
                    if (Parent != null)
                    {
                        Parent.Modified = true;
                    }
                }
            }
            // The notification is raised after the lock is released, so handlers run without
            // holding LockMe.
            if (Parent != null)
            {
                if (modified)
                {
                    Parent.NotifyPropertyChanged(this, propertyName);
                }
            }
        }

        /// <summary>
        /// Checks that the param is a valid IP address
        /// </summary>
        private static string CheckIpAddress(string v, bool emptyAllowed)
        {
            // With emptyAllowed, both "" and null are returned unchanged. A null then reaches
            // SetValue, which throws ArgumentNullException, so only "" actually clears an address.
            if (emptyAllowed && String.IsNullOrEmpty(v) == true)
            {
                return v;
            }
            IPAddress unused;
            if (IPAddress.TryParse(v, out unused) == false)
            {
                string s = "Check: Value " + v + " is not a valid IpAddress";

                throw new FormatException(s);
            }
            return v;
        }
        /// <summary>
        /// With emptyAllowed, null and "" are returned unchanged; without it, they throw.
        /// </summary>
        private static string CheckRequired(string v, bool emptyAllowed)
        {
            if (emptyAllowed && string.IsNullOrEmpty(v))
            {
                return v;
            }
            if (string.IsNullOrEmpty(v))
            {
                throw new ArgumentNullException("v");
            }
            // Text made only of white space is rejected even when emptyAllowed is true, because it
            // is not empty. ApnName therefore accepts "" but throws for "   ".
            if (v.Trim().Length == 0)
            {
                throw new ArgumentNullException("v");
            }
            return v;

        }
        #region Public properties
        /// <summary>
        /// The account type.
        /// </summary>
        public AccountType Account
        {
            get { return this.account; }
            // Changing the account type does not rename the preference; the stored name stays
            // until Name is set again.
            set { SetValue<AccountType>("Account", value, ref this.account); }
        }
        /// <summary>
        /// The name of the APN configured.
        /// </summary>
        [XmlAttribute("APN")]
        public string ApnName
        {
            get { return this.apnName; }
            // The APN may be cleared to "" but cannot be set to text made only of white space; a
            // null passes CheckRequired but is then rejected by SetValue.
            set { SetValue<string>("ApnName",ConnectionPreference.CheckRequired(value,true), ref this.apnName); }
        }

        /// <summary>
        /// Auto connect to VPN if mobile connection is available.
        /// </summary>
        public bool AutoConnectToVPN
        {
            get { return this.autoConnectToVPN; }
            set { SetValue<bool>("AutoConnectToVPN", value, ref this.autoConnectToVPN); }
        }
        /// <summary>
        /// What should happen to rules that control the connections
        /// </summary>
        [Browsable(false)]
        public ConnectionBehaviour ConnectionBehaviour
        {
            get { return this.connectionBehaviour; }
            set { SetValue<ConnectionBehaviour>("ConnectionBehaviour", value, ref this.connectionBehaviour); }
        }
        /// <summary>
        /// The home operator id for this ApnName.
        /// </summary>
        public string HomeOpId
        {
            get { return this.homeOpId; }
            set { SetValue<string>("HomeOpId", value, ref this.homeOpId); }
        }
        /// <summary>
        /// Name of ID that is used if a APN uses dynamic user/pass.
        /// </summary>
        public string InteractivePass
        {
            get { return this.interactivePass; }
            set { SetValue<string>("InteractivePass", value, ref this.interactivePass); }
        }
        /// <summary>
        /// Name of Password identifier if a APN uses dynamic user/pass.
        /// </summary>
        public string InteractiveUser
        {
            get { return this.interactiveUser; }
            set { SetValue<string>("InteractiveUser", value, ref this.interactiveUser); }
        }
        /// <summary>
        /// The IP to connect to if UseManualIpAddress is set.
        /// </summary>
        public string IpAddress
        {
            get { return this.ipAddress; }
            // An empty address is allowed, to clear it. Any other value must parse as an IP
            // address, or FormatException is thrown before anything is stored.
            set { SetValue<string>("IpAddress", ConnectionPreference.CheckIpAddress(value, true), ref this.ipAddress); }
        }
        public string Ipv6Address
        {
            get { return this.ipv6Address; }
            // Goes through the same check as IpAddress, so an IPv4 address is accepted here as
            // well.
            set { SetValue<string>("Ipv6Address", ConnectionPreference.CheckIpAddress(value, true), ref this.ipv6Address); }
        }
        public bool EnableIpv6
        {
            get { return this.enableIpv6; }
            set { SetValue<bool>("EnableIpv6", value, ref this.enableIpv6); }
        }
        /// <summary>
        /// Name of the preference to connect to.
        /// </summary>
        public string Name
        {
            get { return this.name; }
            // The name is passed through SetName with the current account type, so for built-in
            // accounts the stored value is the fixed name whatever was given.
            set { SetValue<string>("Name",ConnectionPreference.SetName(account, value), ref this.name); }

        }
        /// <summary>
        /// The user password (for authentication).
        /// </summary>
        [XmlAttribute("Pass")]
        public string Pass
        {
            get
            {
                return this.pass;
            }
            set { SetValue<string>("Pass", value, ref this.pass); }
        }
        /// <summary>
        /// The primary DNS address to use if UseManualDNS is set.
        /// </summary>
        public string PrimaryDNS
        {
            get { return this.primaryDNS; }
            // Unlike IpAddress, the DNS and WINS setters do not check the address format; SetValue
            // only rejects null.
            set { SetValue<string>("PrimaryDNS", value, ref this.primaryDNS); }
        }

        public string PrimaryDNSv6
        {
            get { return this.primaryDNSv6; }
            set { SetValue<string>("PrimaryDNSv6", value, ref this.primaryDNSv6); }
        }

        /// <summary>
        /// The primary Windows Internet Name System address of the APN.
        /// </summary>
        public string PrimaryWINS
        {
            get { return this.primaryWINS; }
            set { SetValue<string>("PrimaryWINS", value, ref this.primaryWINS); }
        }
        /// <summary>
        /// If true user can save their password.
        /// </summary>
        public bool RememberPassword
        {
            get { return this.rememberPassword; }
            set 
            { 
                SetValue<bool>("RememberPassword", value, ref this.rememberPassword); }
        }
        /// <summary>
        /// Requests authentication details when needed.
        /// </summary>
        public bool RequestAuthentDetails
        {
            get { return this.requestAuthentDetails; }
            set { SetValue<bool>("RequestAuthentDetails", value, ref this.requestAuthentDetails); }
        }
        /// <summary>
        /// The secondary DNS address to use if UseManualDNS is set.
        /// </summary>
        public string SecondaryDNS
        {
            get { return this.secondaryDNS; }
            set { SetValue<string>("SecondaryDNS", value, ref this.secondaryDNS); }
        }

        public string SecondaryDNSv6
        {
            get { return this.secondaryDNSv6; }
            set { SetValue<string>("SecondaryDNSv6", value, ref this.secondaryDNSv6); }
        }


        /// <summary>
        /// The secondary Windows Internet Name System address of the APN.
        /// </summary>
        [Browsable(false)]
        public string SecondaryWINS
        {
            get { return this.secondaryWINS; }
            set { SetValue<string>("SecondaryWINS", value, ref this.secondaryWINS); }
        }


        /// <summary>
        /// Choose between EAP CHAP PAP none. Is not visible to the user (always none).
        /// </summary>
        public Security Security
        {
            get { return this.security; }
            set { SetValue<Security>("Security", value, ref this.security); }
        }
        /// <summary>
        /// A plain property outside SetValue: changing it does not set Parent.Modified or raise a
        /// notification, and it is written without LockMe. HasDefaultValues expects 0, and Copy
        /// carries it over.
        /// </summary>
        public int SortOrder { get; set; }
        /// <summary>
        /// If set the user name and password are used for authentication.
        /// </summary>
        public bool UseAuthentication
        {
            get { return this.useAuthentication; }
            // Only this setter and the constructor change the flag; later changes to User do not
            // turn authentication on or off.
            set { SetValue<bool>("UseAuthentication", value, ref this.useAuthentication); }
        }
        /// <summary>
        /// If set use the user manual defined primary and secondary DNS instead of the network provided values.
        /// </summary>
        public bool UseManualDNS
        {
            get { return this.useManualDNS; }
            set { SetValue<bool>("UseManualDNS", value, ref this.useManualDNS); }
        }

        public bool UseManualDNSv6
        {
            get { return this.useManualDNSv6; }
            set { SetValue<bool>("UseManualDNSv6", value, ref this.useManualDNSv6); }
        }


        /// <summary>
        /// If set use the user provided ip address for the connection.
        /// </summary>
        public bool UseManualIpAddress
        {
            get { return this.useManualIpAddress; }
            set { SetValue<bool>("UseManualIpAddress", value, ref this.useManualIpAddress); }
        }
        public bool UseManualIpv6Address
        {
            get { return this.useManualIpv6Address; }
            set { SetValue<bool>("UseManualIpv6Address", value, ref this.useManualIpv6Address); }
        }

        /// <summary>
        /// If set use the user manual defined primary and secondary WINS instead of the network provided values.
        /// </summary>
        public bool UseManualWINS
        {
            get { return this.useManualWINS; }
            set { SetValue<bool>("UseManualWINS", value, ref this.useManualWINS); }
        }
        /// <summary>
        /// The user name (for authentication).
        /// </summary>
        [XmlAttribute("User")]
        public string User
        {
            get { return this.user; }
            set { SetValue<string>("User", value, ref this.user); }
        }
        /// <summary>
        /// Allow <see cref="Preference"/> connections to be in using a WebSession = true, else not allowed = false.
        /// </summary>
        public Allowed UseWebSession
        {
            get { return this.useWebSession; }
            // Not compared by IsEqual or hashed by GetHashCode, but Copy carries it over and
            // ToString and Print show it.
            set { SetValue<Allowed>("UseWebSession", value, ref this.useWebSession); }
        }


        #endregion
    }
}
