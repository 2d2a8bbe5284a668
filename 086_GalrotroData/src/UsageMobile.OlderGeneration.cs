using System;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Galrotro.Data
{
    /// <summary>
    /// Usage counters. Session values marked XmlIgnore are not persisted, so they reset after a
    /// reload.
    /// </summary>
    [Serializable, TypeConverter(typeof(ExpandableObjectConverter))]
    [System.Runtime.InteropServices.ComVisible(false)]
    [XmlInclude(typeof(DateTime))]
    [XmlInclude(typeof(TimeSpan))]
    public sealed class UsageMobile : ICloneable
    {
        #region Session
        /// <summary>
        /// Session fields below marked XmlIgnore are runtime-only.
        /// </summary>
        [XmlIgnore()]
        public int SessionDBConnectionId { get; set; }

        public decimal SessionPacketsSent { get; set; }

        public decimal SessionPacketsReceived { get; set; }
        
        [XmlIgnore()]
        public decimal SessionBytesSent { get; set; } = 0;

        [XmlIgnore()]
        public decimal SessionBytesReceived { get; set; } = 0;

        [XmlIgnore()]
        public DateTime SessionLastStartTime { get; set; }

        [XmlIgnore()]
        public DateTime SessionLastDurationStart { get; set; }

        [XmlIgnore()]
        public bool SessionIsRunning { get; set; }

        /// <summary>
        /// TimeSpent
        /// </summary>
        [XmlIgnore()]
        public TimeSpan SessionTimeSpent { get; set; }
        #endregion

        /// <summary>
        /// Total number of bytes transmitted during the last session.
        /// </summary>
        [XmlAttribute(DataType = "decimal")]
        public decimal TotalBytesTransmitted { get; set; }

        #region Service
        /// <summary>
        /// Amount of data, in the units specified in <see cref="TransferUnit"/>, that can be transfered
        /// on the service before a warning is triggered.
        /// </summary>
        public decimal LimitAmount { get; set; }

        /// <summary>
        /// The unit specifier for the data limit.
        /// </summary>
        public TransferUnit LimitUnits { get; set; }

        /// <summary>
        /// Limit is either soft or hard.
        /// </summary>
        public bool LimitIsSoft { get; set; }

        /// <summary>
        /// Amount of data, in the units specified in <see cref="TransferUnit"/>, that can be transfered
        /// on the service before a warning is triggered.
        /// </summary>
        public decimal ThresholdAmount { get; set; }

        /// <summary>
        /// The unit specifier for the data threshold.
        /// </summary>
        public TransferUnit ThresholdUnits { get; set; }

        /// <summary>
        /// Threshold is either soft or hard.
        /// </summary>
        public bool ThresholdIsSoft { get; set; }

        /// <summary>
        /// Last time the usage statistics were updated.
        /// </summary>
        public DateTime LastUpdate { get; set; }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public UsageMobile()
        {
            this.TotalBytesTransmitted = 0;
            this.LimitIsSoft = false;
            this.LimitUnits = (TransferUnit)0;
            this.ThresholdIsSoft = false;
            this.ThresholdUnits = (TransferUnit)0;
            // Local time of construction, not UTC.
            this.LastUpdate = DateTime.Now;
        }
        #endregion

        #region Service
        /// <summary>
        /// Shallow copy. Every member is a value type (numbers, enums, DateTime, TimeSpan, bool),
        /// so the clone is fully independent.
        /// </summary>
        public object Clone() 
        {
            return this.MemberwiseClone();
        }
        #endregion
    }
}
