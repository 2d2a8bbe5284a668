/*
 * Works out warning thresholds for a data and time usage limit and records which group of limits
 * the user has changed. SetLimits copies a Limit into this object, and Initialize then turns Data
 * and Time into LimitKB and LimitMinutes and into thresholds at a fixed percentage of each. The
 * derived values are marked XmlIgnore, so they must be rebuilt by calling Initialize after loading
 * or after SetLimits. Changed only raises flags on Usage and computes nothing.
 */
using System;
using System.Xml.Serialization;
using System.Diagnostics;
using Galrotro.Common;
using Galrotro.Base.Contracts;
using Galrotro.Data;

namespace Galrotro.Platform
{
    /// <summary>
    /// Implements the IUsageLimit interface
    /// And other helper methods
    /// </summary>
    [Serializable]
    public class UsageLimit : Limit, IL0UsageLimit
    {
        private double threshold;
        /// <summary>
        /// Umts and Gprs both set the WWAN flag and Wlan sets the WLAN flag. Any other ServiceType
        /// matches no case, so no flag is set.
        /// </summary>
        public void Changed(ServiceType serviceType)
        {
            switch(serviceType)
            {
                case ServiceType.Umts:
                case ServiceType.Gprs:
                    Usage.WwanLimitsChangedByUser = true;
                    break;

                case ServiceType.Wlan:
                    Usage.WlanLimitsChangedByUser = true;
                    break;
            }
        }

        /// <summary>
        /// The form the core calls: true for the mobile (WWAN) limits, false for the WLAN ones.
        /// </summary>
        public void Changed(bool forMobile)
        {
            // Umts is one of the two WWAN cases, so true sets the WWAN flag through the same
            // switch.
            Changed(forMobile ? ServiceType.Umts : ServiceType.Wlan);
        }

        #region Private copmutation
        /// <summary>
        /// Returns threshold percent of the given maximum, truncated toward zero and held at a
        /// minimum of 1. For example, 1000 at 85 gives 850, while 1 at 85 gives 0.85, which
        /// truncates to 0 and so becomes 1. Initialize also uses it for minutes, so the parameter
        /// need not be kilobytes.
        /// </summary>
        private long ComputeThreshold(long maxKB)
        {
            double d = maxKB;

            double dPercent = d / 100 * threshold;

            long l = (long)dPercent;

            if (l <= 0)
                l = 1;

            return l;
        }
        #endregion

        #region Helper Methods - Public
        public void Initialize()
        {
            // Initialize overwrites any Threshold value read from the "TH" attribute, so every
            // derived threshold uses 85 percent.
            threshold = 85;

            // The thresholds are computed from these two limits, so the limits must be set before
            // ComputeThreshold is called.
            LimitKB = this.Data * Utilities.ByteConvertionFactor;
            ThresholdKB = ComputeThreshold(LimitKB);
            LimitMinutes = this.Time;
            ThresholdMinutes = ComputeThreshold(LimitMinutes);
        }
        #endregion

        #region IxL0Usage Members - not serialized
        [XmlIgnore]
        public long LimitKB { get; set; }
        [XmlIgnore]
        public long ThresholdKB { get; set; }
        [XmlIgnore]
        public long LimitMinutes { get; set; }
        [XmlIgnore]
        public long ThresholdMinutes { get; set; }
        #endregion

        #region IL0UsageLimit Members
        [XmlAttribute("TH")]
        public double Threshold
        {
            get { return threshold; }
            set { threshold = value; }
        }

        [XmlAttribute("HH")]
        public bool ShowHours { get; set; }
        [XmlAttribute("MB")]
        public bool ShowMB { get; set; }
        // Dont save these:
        [XmlIgnore]
        public bool WarnBeforeDone { get; set; }
        [XmlIgnore]
        public bool WarnWhenDoneAfterConnecting { get; set; }
        [XmlIgnore]
        public bool WarnWhenDoneBeforeConnecting{get;set;}

        #endregion

        #region IxL0UsageLimit Members
        /// <summary>
        /// Copies the limit fields from the given Limit. A Data or Time of 0 is logged as an error
        /// and stored as 1, so later threshold maths never works from a zero limit. LimitKB and the
        /// other derived values keep their old values until Initialize runs again.
        /// </summary>
        public void SetLimits(Limit limit)
        {
            if(limit==null)
                throw new ArgumentNullException("limit");
            this.Data=limit.Data;
            if(this.Data==0)
            {
                Utilities.Logger.Log(TraceLevel.Error, "SetLimits-Data: " + limit.Data.ToString());
                this.Data=1;
            }
            Time=limit.Time;
            if(Time==0)
            {
                Utilities.Logger.Log(TraceLevel.Error, "SetLimit-Time: " + limit.Time.ToString());
                Time=1;
            }
            WarnBefore=limit.WarnBefore;
            WarnWhen=limit.WarnWhen;
            UseData=limit.UseData;

            // ShowMB is always forced on here, whatever it was before.
            ShowMB = true;

            Prevent = limit.Prevent;
            StartDay = limit.StartDay;
        }
        #endregion

        public UsageLimit()
        {
        }

        public override string ToString()
        {
            string s;

            // Any exception thrown while building the text is turned into the returned string, so
            // ToString never throws.
            try
            {
                s = "UsageLimit: " + base.ToString()
                    + System.Environment.NewLine
                    + " WarnBeforeDone=" + WarnBeforeDone.ToString()
                    + ";WarnWhenDoneBeforeConnecting=" + WarnWhenDoneBeforeConnecting.ToString()
                    + ";UseData=" + UseData.ToString()
                    + ";Threshold=" + Threshold.ToString()
                    + ";ShowHours=" + ShowHours.ToString()
                    + ";ShowMB=" + ShowMB.ToString()
                    ;
            }
            catch (Exception ex)
            {
                s = "UsageLimit(ToString): " + ex.ToString();
            }

            return s;
        }

        /// <summary>
        /// Unlike ToString, this text includes the derived limits and thresholds as
        /// "limit|threshold" pairs, and it has no exception guard.
        /// </summary>
        public string LogLimits()
        {
            return "Usage: Limits="
                + base.ToString()
                + " WarnBeforeDone=" + WarnBeforeDone.ToString()
                + ";WarnWhenDonBeforeConnectinge=" + WarnWhenDoneBeforeConnecting.ToString()
                + ";WarnWhenDoneAfterConnecting=" + WarnWhenDoneAfterConnecting.ToString()
                + ";UseData=" + UseData.ToString()
                + ";Threshold=" + Threshold.ToString()
                + ";ShowHours=" + ShowHours.ToString()
                + ";ShowMB=" + ShowMB.ToString()
                + ";Data/T=" + LimitKB.ToString() + "|" + ThresholdKB.ToString()
                + ";Time/T=" + LimitMinutes.ToString() + "|" + ThresholdMinutes.ToString()
                ;
        }
    }
}
