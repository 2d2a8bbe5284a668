using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Galrotro.Data
{
    /// <summary>
    /// Implements SIM (mobile broadband subscriber identity module) specific data.
    /// </summary>
    [Serializable]
    [ComVisible(false)]
    public sealed class SimCard
    {
        /// <summary>
        /// Guards the fields written through SetValue, IsCurrent and ToString. Each SIM has its own
        /// lock object, separate from the static reader/writer lock in SimCards, so holding one
        /// never means holding the other.
        /// </summary>
        private readonly Object LockMe = new object();
        private string ownNumber;
        private string homeOpId;
        private bool isCurrent = false;

        #region C'tor

        /// <summary>
        /// Empty constructor, needed for XML serialization.
        /// </summary>
        public SimCard() : this(String.Empty, "?", String.Empty, String.Empty, String.Empty) { }

        /// <summary>
        /// Compact constructor.
        /// </summary>
        /// <param name="imsi">IMSI (international mobile subscriber identity).</param>
        /// <param name="iccId">ICC-ID (integrated circuit card identity), aka U(S)IM SN</param>
        /// <param name="homeOpId">The home operator ID.</param>
        internal SimCard(String imsi, String iccId, String homeOpId) : this(imsi, "?", iccId, homeOpId, String.Empty) { }

        /// <summary>
        /// This is the standard constructor, used by most other implementations. Specifying all parameters.
        /// </summary>
        /// <param name="imsi">International mobile subscriber identity</param>
        /// <param name="marketSegment">Registered market segment for this Sim</param>
        /// <param name="iccId">ICC Id</param>
        /// <param name="homeOpId">The operator ID for the home network.</param>
        /// <param name="ownNumber">The mobile owner's phone number.</param>
        internal SimCard(String imsi, String marketSegment, String iccId, String homeOpId, String ownNumber)
        {
            // All five values are required, but empty strings are allowed. The parameterless
            // constructor passes "?" as the market segment, matching SimCards.NoMarketSegment, and
            // the compact one also passes "?" and an empty own number.
            if (imsi == null) { throw new ArgumentNullException("imsi"); }
            if (marketSegment == null) { throw new ArgumentNullException("marketSegment"); }
            if (iccId == null) { throw new ArgumentNullException("iccId"); }
            if (homeOpId == null) { throw new ArgumentNullException("homeOpId"); }
            if (ownNumber == null) { throw new ArgumentNullException("ownNumber"); }

            IMSI = imsi;
            MarketSegment = marketSegment;
            IccId = iccId;
            this.homeOpId = homeOpId;
            this.ownNumber = ownNumber;
            // No constructor parameter sets SimSecurity or UltraCard, so both start as Unknown.
            this.SimSecurity = SimSecurity.Unknown;
            this.UltraCard = TFU.Unknown;
        }

        /// <summary>
        /// Simple cloning constructor.
        /// </summary>
        internal SimCard(SimCard right)
        {
            // Parent is not copied, so a clone is detached. Setting IsCurrent, HomeOpId or
            // OwnNumber on it never touches the list, never clears other SIMs and never raises
            // PropertyChanged.
            this.homeOpId = right.homeOpId;
            this.IccId = right.IccId;
            this.IMSI = right.IMSI;
            this.isCurrent = right.isCurrent;
            this.MarketSegment = right.MarketSegment;
            this.ownNumber = right.ownNumber;
            this.SimSecurity = right.SimSecurity;
            this.UltraCard = right.UltraCard;
        }

        #endregion

        /// <summary>
        /// Null is rejected before locking. The field is compared and written under LockMe. The
        /// notification is raised after the lock is released, and only when the value really
        /// changed and the SIM belongs to a list.
        /// </summary>
        private void SetValue<T>(string propertyName, T newValue, ref T field)
        {
            if (null == newValue)
            {
                throw new ArgumentNullException("newValue");
            }

            Boolean changed = false;

            lock (LockMe)
            {
                // A null field counts as a change, so the first non-null assignment is reported.
                if ((null == field) || !field.Equals(newValue))
                {
                    field = newValue;
                    changed = true;
                }
            }

            if (Parent != null)
            {
                if (changed)
                {
                    Parent.NotifyPropertyChanged(this, propertyName);
                }
            }
        }

        /// <summary>
        /// Compares the provided IMSI and ICC-ID with what we have stored.
        /// </summary>
        /// <param name="imsi">The IMSI to check.</param>
        /// <param name="iccId">The ICC-ID to check.</param>
        /// <returns><c>true</c> if there is a match.</returns>
        public Boolean Equals(String imsi, String iccId)
        {
            // Match order: if both IMSIs are numeric and non-zero, the IMSI alone decides.
            // Otherwise the ICC-IDs decide, unless the home operator ID starts with "40". As a
            // last resort, either identifier matching is enough.
            Boolean unknownIccIdType = false;

            // ParseUlong leaves zero when a value is null, empty or not a number, so zero here
            // means "not usable" as well as a literal zero.
            UInt64 myIMSI = 0, theIMSI = 0;
            ParseUlong("Sim.Equals-MyIMSI", IMSI, ref myIMSI);
            ParseUlong("Sim.Equals-TheIMSI", imsi, ref theIMSI);
            if ((myIMSI != 0) && (theIMSI != 0))
            {
                // This compares the strings exactly, so "001" and "1" do not match even though
                // both parse to 1.
                return (IMSI == imsi);
            }

            // For home operator IDs with this prefix the ICC-ID is never compared; only the IMSI
            // decides below.
            if (!String.IsNullOrEmpty(this.homeOpId) && this.homeOpId.StartsWith("40", StringComparison.Ordinal))
            {
                unknownIccIdType = true;
            }
            if (!String.IsNullOrEmpty(this.IccId) && !String.IsNullOrEmpty(iccId) && !unknownIccIdType)
            {
                // The given ICC-ID is also accepted with each pair of adjacent characters swapped.
                // For example, given "89413" the pairs "89" and "41" become "98" and "14", the odd
                // last "3" is kept, and "98143" is compared with the stored value.
                if (IccId != iccId)
                {
                    StringBuilder sb = new StringBuilder(iccId.Length);
                    for (int i = 0; i < iccId.Length - 1; i += 2)
                    {
                        sb.Append(iccId.Substring(i + 1, 1));
                        sb.Append(iccId.Substring(i, 1));
                    }
                    // True only for odd lengths, where the loop leaves the last character
                    // unpaired.
                    if (sb.Length != iccId.Length)
                    {
                        sb.Append(iccId.Substring(iccId.Length - 1, 1));
                    }

                    if (IccId != sb.ToString())
                    {
                        return false;
                    }
                }
                return true;
            }
            else if (unknownIccIdType)
            {
                return (IMSI == imsi);
            }
            // Reached when either ICC-ID is empty; a match on either identifier is then enough.
            return ((IMSI == imsi) || (IccId == iccId));
        }

        private static Boolean ParseUlong(string logText, String toParse, ref UInt64 ul)
        {
            UInt64 value;
            // TryParse sets value to 0 on failure, so ul is overwritten in every case.
            Boolean ok = UInt64.TryParse(toParse, out value);

            ul = value;
            return ok;
        }

        #region XmlSerialize

        /// <summary>
        /// Integrated circuit card identity of this SIM.
        /// </summary>
        [XmlAttribute("IccId")]
        public String IccId
        {
            get;
            set;
        }

        /// <summary>
        /// Represents the Market Segment, from which the Sim was bought from. May be "?" to represent an unknown market segment.
        /// </summary>
        [XmlAttribute("MarketSegment")]
        public String MarketSegment { get; set; }

        /// <summary>
        /// Home operator ID (MCC/MNC).
        /// </summary>
        [XmlAttribute("HomeOpId")]
        public String HomeOpId
        {
            get
            {
                return this.homeOpId;
            }
            set
            {
                // HomeOpId goes through SetValue, so it rejects null and raises PropertyChanged.
                // IccId, IMSI and MarketSegment are plain auto-properties and do neither.
                this.SetValue<String>("HomeOpId", value, ref this.homeOpId);
            }
        }

        /// <summary>
        /// International mobile subscriber identity; standard length is 15 straight digits.
        /// </summary>
        [XmlAttribute("IMSI")]
        public String IMSI { get; set; }

        /// <summary>
        /// Whether the SIM was found subscribed to the operator's offer, and when that was tested (the API, 132, reads them).
        /// </summary>
        [XmlAttribute("Subscribed")]
        public Boolean Subscribed { get; set; }

        [XmlAttribute("SubscriptionTested")]
        public DateTime SubscriptionTested { get; set; }

        /// <summary>
        /// The mobile owner's phone number.
        /// </summary>
        [XmlAttribute("OwnNumber")]
        public String OwnNumber
        {
            get
            {
                return this.ownNumber;
            }
            set
            {
                this.SetValue<String>("OwnNumber", value, ref this.ownNumber);
            }
        }

        #endregion

        /// <summary>
        /// The list this sim belongs to.
        /// </summary>
        [XmlIgnore]
        internal SimCards Parent
        {
            get;
            set;
        }

        /// <summary>
        /// Tells whether this sim is (suspected) to be the current active one.<br/>
        /// With more than one sim there can only be one active. Should this sim be set from true to false, then it also 
        /// implies that <see cref="SimCards.CurrentIsVerified"/> is set to false.
        /// </summary>
        [XmlIgnore]
        public Boolean IsCurrent
        {
            get
            {
                return isCurrent;
            }
            set
            {
                // Setting true clears isCurrent on every other SIM of the same list and copies
                // this IMSI into the list's IMSI. The other SIMs are changed through their fields,
                // so only this SIM raises PropertyChanged.
                Boolean changed;

                lock (LockMe)
                {
                    changed = (isCurrent != value);
                    if (Parent != null)
                    {
                        if (value)
                        {
                            List<SimCard> sims = new List<SimCard>();
                            Parent.GetSims(false, sims);
                            foreach (SimCard sim in sims)
                            {
                                if (sim != this)
                                {
                                    sim.isCurrent = false;
                                }
                            }
                            // Done only when becoming current; setting false leaves the list's
                            // IMSI unchanged.
                            Parent.IMSI = this.IMSI;
                        }
                    }
                    isCurrent = value;
                }
                
                if (Parent != null)
                {
                    if (changed)
                    {
                        // Any real change, in either direction, drops the verification flag before
                        // the change is announced.
                        Parent.CurrentIsVerified = false;
                        Parent.NotifyPropertyChanged(this, "IsCurrent");
                    }
                }
            }
        }

        /// <summary>
        /// Holds an instance of the SIM Security class.
        /// </summary>
        [XmlIgnore]
        internal SimSecurity SimSecurity
        {
            get;
            set;
        }

        /// <summary>
        /// Holds the UltraCard service value.
        /// </summary>
        [XmlIgnore]
        internal TFU UltraCard
        {
            get;
            set;
        }

        /// <summary>
        /// Just shows the content for debugging purposes ...
        /// </summary>
        public override String ToString()
        {
            String log;
            lock (LockMe)
            {
                log = String.Empty;
                // The UltraCard part is built first and added at the end, and only when it is
                // known.
                if (this.UltraCard != TFU.Unknown)
                {
                    log += "; UltraCard=" + this.UltraCard;
                }
                log = "IccId=" + IccId + ";IMSI=" + IMSI + ";Op=" + homeOpId + ";Curr=" + Utilities.TF(isCurrent) + ";OwnNb=" + ownNumber + ";Sec=" + this.SimSecurity + ";MS=" + this.MarketSegment + log;
            }
            return log;
        }
    }
}
