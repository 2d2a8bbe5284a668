/*
 * Extends Limit with the values used for checking usage. Initialize fixes an 85 percent threshold,
 * sets LimitKB from Data and LimitMinutes from Time, and derives ThresholdKB and ThresholdMinutes
 * from them. The derived values and the three warning flags are XmlIgnore, so after loading they
 * stay at defaults until Usage calls Initialize, on a new session or after Changed has flagged an
 * edit.
 */
using System;
using System.Diagnostics;
using System.Xml.Serialization;



namespace Galrotro.Data
{    
    [System.Serializable()]
    public class UsageLimit : Limit
    {
        private double threshold;

        /// <summary>
        /// Raises Usage's static flag for the bearer so the next limit check re-initializes; any
        /// other service type changes nothing.
        /// </summary>
        public void Changed(ServiceType serviceType)
        {
            switch (serviceType)
            {
                case ServiceType.Wan:
                case ServiceType.Wwan:
                    Usage.WwanLimitsChangedByUser = true;
                    break;
                case ServiceType.Wlan:
                    Usage.WlanLimitsChangedByUser = true;
                    break;
            }
        }

        /// <summary>
        /// Takes the threshold percentage of the value, truncated, and never returns less than 1;
        /// e.g. 85 percent of 30 is 25.5, giving 25, and a value of 0 gives 1.
        /// </summary>
        private long ComputeThreshold(long maxKB)
        {
            const double HundredPercent = 100;

            double max = maxKB * 1.0;
            double percent = max / HundredPercent * threshold;

            long res = (long)percent;
            if (res <= 0x0)
                res = 1;

            return res;
        }

        public void Initialize()
        {
            // Every call overwrites any Threshold loaded from the TH attribute with 85.
            threshold = 85.0;
            // compute thresholds and dependent parameters
            LimitKB = Data * Utilities.ByteConvertionFactor;
            ThresholdKB = ComputeThreshold(LimitKB);

            LimitMinutes = Time;
            ThresholdMinutes = ComputeThreshold(LimitMinutes);
        }

        [XmlIgnore]
        public long LimitKB { get; set; }

        [XmlIgnore]
        public long ThresholdKB { get; set; }

        [XmlIgnore]
        public long LimitMinutes { get; set; }

        [XmlIgnore]
        public long ThresholdMinutes { get; set; }         

        [XmlAttribute("TH")]
        public double Threshold
        {
            get { return threshold; }
            set
            {
                    threshold = value;
            }
        }

        [XmlAttribute("HH")]
        public bool ShowHours { get; set; }

        [XmlAttribute("MB")]
        public bool ShowMB { get; set; }

        /// <summary>
        /// Runtime-only flags: Usage's checks set them when a warning is given and Initialize
        /// clears them, so each warning fires once per session.
        /// </summary>
        [XmlIgnore]
        public bool WarnBeforeDone { get; set; }

        [XmlIgnore]
        public bool WarnWhenDoneAfterConnecting { get; set; }

        [XmlIgnore]
        public bool WarnWhenDoneBeforeConnecting { get; set; }
        
        /// <summary>
        /// Zero Data or Time is logged as an error and replaced with 1, which keeps the derived
        /// limits above zero; ShowMB is always forced on. Derived values are not recomputed here;
        /// that waits for the next Initialize.
        /// </summary>
        public void SetLimits(Limit limit)
        {
            if (limit == null)
                throw new ArgumentNullException("limit");

            Data = limit.Data;

            if (this.Data == 0)
            {
                Utilities.Logger.Log(TraceLevel.Error, "SetLimits-Data: " + limit.Data);
                Data = 1;
            }

            Time = limit.Time;
            if (Time == 0)
            {
                Utilities.Logger.Log(TraceLevel.Error, "SetLimit-Time: " + limit.Time);
                Time = 1;
            }

            WarnBefore = limit.WarnBefore;
            WarnWhen = limit.WarnWhen;
            UseData = limit.UseData;
            ShowMB = true;
            Prevent = limit.Prevent;
            StartDay = limit.StartDay;
        }

        public UsageLimit()
        {
        }


        /// <summary>
        /// Formatting errors are returned as text instead of thrown.
        /// </summary>
        public override string ToString()
        {
            try
            {
                return "UsageLimit: " + base.ToString() +
                    Environment.NewLine +
                    " WarnBeforeDone=" + WarnBeforeDone +
                    ";WarnWhenDoneBeforeConnecting=" + WarnWhenDoneBeforeConnecting +
                    ";UseData=" + UseData +
                    ";Threshold=" + Threshold +
                    ";ShowHours=" + ShowHours +
                    ";ShowMB=" + ShowMB;
            }
            catch (Exception ee)
            {
                return "UsageLimit(ToString): " + ee.ToString();
            }
        }

        public string LogLimits()
        {
            return "Usage: Limits=" + base.ToString() +
                " WarnBeforeDone=" + WarnBeforeDone +
                ";WarnWhenDonBeforeConnectinge=" + WarnWhenDoneBeforeConnecting +
                ";WarnWhenDoneAfterConnecting=" + WarnWhenDoneAfterConnecting +
                ";UseData=" + UseData +
                ";Threshold=" + Threshold +
                ";ShowHours=" + ShowHours +
                ";ShowMB=" + ShowMB +
                ";Data/T=" + LimitKB + "|" + ThresholdKB +
                ";Time/T=" + LimitMinutes + "|" + ThresholdMinutes;
        }
    }
}
