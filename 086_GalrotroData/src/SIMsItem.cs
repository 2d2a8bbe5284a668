/*
 * Holds one SIM card's identifiers and subscription state, optionally attached to a parent SIMs
 * collection. Most setters pass through SetValue, which lets a detached SIM change freely. On an
 * attached SIM, SetValue marks the parent Modified and raises its property notification, but only
 * when the value really changes. IsCurrent also clears the flag on every other SIM in the parent's
 * SimList and copies this card's IMSI to the parent. ReadCloned and ToString read under the same
 * per-instance lock that guards these changes.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

using Galrotro.Common;

namespace Galrotro.Data
{
    /// <summary>
    /// Holds data about the SIM card;
    /// Carefully named IccId as per GSM 11.11 specs.
    /// </summary>
    [Serializable]
    [ComVisible(false)]
    public sealed class SIM
    {
        /// <summary>
        /// Per-instance lock; the change check and the field write happen under it, but parent
        /// notifications are raised only after it is released.
        /// </summary>
        readonly object LockMe = new object();

        private string imsi;
        private string ownNumber;
        private string homeOpId;
        private bool isCurrent;
        private SimSecurity simSecurity;
        private string iccId;
        private SIMs parent;
        private TFU ultraCard;
        private bool subscribed;
        private DateTime subscriptionTested;
        private string accountType;

        /// <summary>
        /// Reference to parent collection; For internal use only
        /// </summary>
        [XmlIgnore]
        internal SIMs Parent
        {
            get { return parent; }
            set { parent = value; }
        }
        
        /// <summary>
        /// SIM card serial number
        /// </summary>
        [XmlAttribute("IccId")]
        public string IccId
        {
            get { return iccId; }
            // Passing null throws, because SetValue rejects null before assigning.
            set { iccId = SetValue("IccId", ref iccId, ref value); }
        }

        /// <summary>
        /// Post Paid/Pay as you go account type
        /// </summary>
        [XmlAttribute("AccountType")]
        public string AccountType
        {
            get { return accountType; }
            // Bypasses SetValue, so changing the account type neither marks the parent Modified
            // nor raises a notification, and null is accepted.
            set { accountType = value;}
        }
       
        /// <summary>
        /// Primary operator SIM is registered with 
        /// </summary>
        [XmlAttribute("HomeOpId")]
        public string HomeOpId
        {
            get { return homeOpId; }
            set { homeOpId = SetValue("HomeOpId", ref homeOpId, ref value); }
        }
       
        /// <summary>
        /// International Mobile Subscriber Identity
        /// </summary>
        [XmlAttribute("IMSI")]
        public string IMSI
        {
            get { return imsi; }
            set
            {
                imsi = SetValue("IMSI", ref imsi, ref value);
            }
        }
        
        /// <summary>
        /// Mobile phone number assigned to GPRS subscription
        /// </summary>
        [XmlAttribute("OwnNumber")]
        public string OwnNumber
        {
            get { return ownNumber; }
            set { ownNumber = SetValue("OwnNumber", ref ownNumber, ref value); }
        }
        
        /// <summary>
        /// True if card is currently inserted
        /// </summary>
        [XmlIgnore]
        public bool IsCurrent
        {
            get { return isCurrent; }
            set
            {
                bool modified = false;
                lock (LockMe)
                {
                    // Captured before the write so that only a real change resets verification and
                    // notifies.
                    modified = (isCurrent != value);
                    if (parent != null)
                    {
                        if (value)
                        {
                            // make sure all others are false as there can be only one
                            foreach (SIM _sim in parent.SimList)
                                _sim.isCurrent = false;

                            // The parent's IMSI follows whichever SIM was made current; setting
                            // false leaves it unchanged.
                            parent.IMSI = imsi;
                        }
                    }
                    isCurrent = value;
                }
                if (parent != null)
                {
                    if (modified)
                    {
                        // A new or removed current card means the parent's earlier verification no
                        // longer applies.
                        parent.CurrentIsVerified = false;
                        parent.NotifyPropertyChanged(this, "IsCurrent");
                    }
                }
            }
        }

        /// <summary>
        /// Returns a copy of this SIM detached from its parent collection
        /// </summary>
        /// <returns></returns>
        public SIM ReadCloned()
        {
            SIM sim;
            lock (LockMe)
            {
                sim = DeepClone<SIM>.Clone(this);
                // Clearing the link means setters on the copy never mark or notify the original
                // collection.
                sim.parent = null;
            }
            return sim;
        }

        [XmlIgnore]
        public SimSecurity SimSecurity
        {
            get { return simSecurity; }
            set { simSecurity = SetValue("SimSecurity", ref simSecurity, ref value); }
        }
        
        /// <summary>
        /// GSM Ultra Card identification
        /// </summary>
        [XmlIgnore]
        public TFU UltraCard
        {
            get { return ultraCard; }
            set { ultraCard = value; }
        }

        /// <summary>
        /// GPRS Subscription flag
        /// </summary>
        [XmlAttribute("Subscribed")]
        public bool Subscribed
        {
            get { return subscribed; }
            set { subscribed = SetValue("Subscribed", ref subscribed, ref value); }
        }

        /// <summary>
        /// Date and time of subscription process
        /// </summary>
        [XmlAttribute("SubscriptionTested")]
        public DateTime SubscriptionTested
        {
            get { return subscriptionTested; }
            set { subscriptionTested = SetValue("SubscriptionTested", ref subscriptionTested, ref value); }
        }

        /// <summary>
        /// Action to be perfomed on SIM collection by Plug and Play
        /// </summary>
        [XmlIgnore]
        public CUD Action {
            get;
            set;
        }

        /// <summary>
        /// Starts every string as empty rather than null, which keeps the oldValue.Equals call in
        /// SetValue from running on a null receiver.
        /// </summary>
        public SIM()
            :
            this(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty)
        {
        }

        internal SIM(string imsi)
            : 
            this(imsi, string.Empty, string.Empty, string.Empty, string.Empty)
        {
        }
        
        /// <summary>
        /// Forwards with accountType and ownNumber set to empty, so the arguments land in different
        /// positions of the five-argument constructor.
        /// </summary>
        internal SIM(string imsi, string iccId, string homeOpId)
            : 
            this(imsi, string.Empty, iccId, homeOpId, string.Empty)
        {
        }

        internal SIM(string imsi, string accountType, string iccId, string homeOpId, string ownNumber)
        {
            if (imsi == null) throw new ArgumentNullException("imsi");
            if (accountType == null) throw new ArgumentNullException("accountType");
            if (iccId == null) throw new ArgumentNullException("iccId");
            if (homeOpId == null) throw new ArgumentNullException("homeOpId");
            if (ownNumber == null) throw new ArgumentNullException("ownNumber");

            this.imsi = imsi;
            this.accountType = accountType;
            this.iccId = iccId;
            this.homeOpId = homeOpId;
            this.ownNumber = ownNumber;
            // New cards start with unknown security, unknown UltraCard status, no subscription and
            // MinValue as the "never tested" marker.
            simSecurity = SimSecurity.Unknown;
            ultraCard = TFU.Unknown;
            subscribed = false;
            subscriptionTested = DateTime.MinValue;
            Action = CUD.Unknown;
        }

        public override string ToString()
        {
            string retVal;
            lock (LockMe)
            {
                string subscription_tested = ";Subscribed=" + FormatHandler.TF(subscribed);
                // MinValue means the subscription was never tested, so no timestamp is appended.
                if (subscriptionTested != DateTime.MinValue)
                    subscription_tested += " at " + subscriptionTested;

                // For example, a card with ultraCard Unknown and subscriptionTested MinValue ends
                // with just the ";Subscribed=" part.
                if (ultraCard != TFU.Unknown)
                    subscription_tested += "; UltraCard=" + ultraCard;

                retVal = string.Concat("IccId=" + iccId, ";IMSI=" + imsi, ";Op=" + homeOpId, ";Curr=" + FormatHandler.TF(isCurrent), ";OwnNb=" + ownNumber, ";Sec=" + simSecurity, 
                    subscription_tested);
            }
            return retVal;
        }
        
        /// <summary>
        /// Always returns newValue, and the caller assigns it to its field. For bool and DateTime,
        /// the null check can never fire. Equals compares boxed values, so a repeated true or the
        /// same instant counts as no change.
        /// </summary>
        private T SetValue<T>(string propertyName, ref T oldValue, ref T newValue)
        {
            if (newValue == null) throw new ArgumentNullException("newValue");
            bool modified = false;
            
            lock (LockMe)
            {
                // if value is changed
                if (parent != null)
                    if (!oldValue.Equals(newValue))
                    {
                        // Modified stays set once any tracked property differs; this method never
                        // resets it.
                        parent.Modified = true;
                        modified = true;
                    }
            }
            if (parent != null)
                if (modified)
                    parent.NotifyPropertyChanged(this, propertyName);

            return newValue;
        }
    }

    /// <summary>
    /// Create, update or delete intent for Plug and Play on the SIM collection; new SIMs start as
    /// Unknown.
    /// </summary>
    [Serializable]
    public enum CUD { Unknown, Create, Update, Delete }
}
