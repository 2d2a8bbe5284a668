using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Galrotro.Data
{
    #region Service Types
    /// <summary>
    /// Root element "ConnectionMan". The device and SIM collections and MarketSegmentEx are
    /// excluded from XML.
    /// </summary>
    [Serializable, TypeConverter(typeof(ExpandableObjectConverter))]
    [System.Xml.Serialization.XmlRoot(ElementName="ConnectionMan")]
    public sealed class ConnectivityManagerData
    {
        [XmlAttribute("DialSuppressed")]
        public bool DialSuppressed { get; set; }

        /// <summary>
        /// Public field, serialized as an element; a null value is left out.
        /// </summary>
        public RankingTable Rankings;

        public int MaxConnectionRetries { get; set; }

        /// <summary>
        /// Similar Connection service code looser than strict MSISDN, race with each others arrival to be checked
        /// </summary>
        public bool IsIssp { get; set; }

        /// <summary>
        /// Overrides the specialMarketSegment -> Reconfirmed = true <--> RTM
        /// </summary>
        public bool IsReSIM { get; set; }

        /// <summary>
        /// The APK are software clients questionable ... version shift bit can not be established
        /// </summary>
        public bool ReconfirmAPK { get; set; }

        public bool ServiceModeUltraCard;

        public AlertStatusLevel AlertID = new AlertStatusLevel();

        public int ProfileFdbGUID { get; set; }

        /// <summary>
        /// When the value equals ReSim, XmlSerializer does not write it. DefaultValue does not set
        /// the value, so a new instance holds the enum's zero value.
        /// </summary>
        [DefaultValue(ServiceCms.ReSim)]
        public ServiceCms SpecialMarketSegment { get; set; }

        [DefaultValue(MarketSegment.Unreconfirmed)]
        [XmlIgnore()]
        public MarketSegment MarketSegmentEx { get; set; }

        [DefaultValue(SmsSwitch.AccountBySystem)]
        public SmsSwitch SmsSwitchSupport { get; set; }

        /// <summary>
        /// wanDevicesEx
        /// </summary>
        private WanDevices wanDevicesEx;
        [XmlIgnore()]
        public WanDevices WanDevicesEx
        {
            get 
            {
                return this.wanDevicesEx;
            }
            set
            {
                this.wanDevicesEx = value;
            }
        }

        private SimCards simCardsEx;
        [XmlIgnore()]
        public SimCards SimCardsEx
        {
            get
            {
                return simCardsEx;
            }
            set
            {
                this.simCardsEx = value;
            }
        }

        public ConnectivityManagerData()
        {
        }
    }
    #endregion

}
