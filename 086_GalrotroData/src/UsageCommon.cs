using System;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace Galrotro.Data
{
    /// <summary>
    /// Simple DataUsage entry type - containing the basic usage info.
    /// </summary>
    [Serializable]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    public class UsageCommon
    {
        /// <summary>
        /// Standard c'tor - initializes all member variables to default values. Does not initialize ReSetV and 
        /// ReSetT with 0, just when calling the other ctor only!
        /// </summary>
        public UsageCommon()
        {
            // Used by XML deserialization. Bearer and ShowEntry keep their defaults, so an entry
            // read without a "Show" attribute stays hidden, while the other constructor makes new
            // entries visible.
            this.Start = DateTime.Now;
            this.DisconnectReason = String.Empty;
        }

        /// <summary>
        /// Ctor, initializes all member variables with useful values.
        /// </summary>
        /// <param name="bearer">Bearer type, zero bit set (0)</param>
        public UsageCommon(RankModuleType bearer)
        {
            // Start is taken as local time at construction.
            this.Bearer = bearer;
            this.Start = DateTime.Now;
            this.DisconnectReason = String.Empty;
            this.ShowEntry = true;
            this.VolumeAtReset = 0;
            this.DurationAtReset = 0;
        }

        #region Members (serialized)

        /// <summary>
        /// Whether this is a mobile or WLAN bound entry.
        /// </summary>
        [XmlAttribute("T")]
        public RankModuleType Bearer { get; set; }

        /// <summary>
        /// Start date + time of this Data usage entry.
        /// </summary>
        [XmlAttribute("ST")]
        public DateTime Start { get; set; }

        /// <summary>
        /// Downstream transfer since session start - excluding the share of pre-resets.
        /// </summary>
        [XmlAttribute("Dn")]
        public Int64 Down { get; set; }

        /// <summary>
        /// Upstream transfer since session start - excluding the share of pre-resets.
        /// </summary>
        [XmlAttribute("Up")]
        public Int64 Up { get; set; }

        /// <summary>
        /// This member will be used to indicate the range to which qualalia service's responsibility has been reset to - very important
        /// for data counters online and offline.
        /// </summary>
        [XmlAttribute("ReVo")]
        public Int64 VolumeAtReset
        {
            // The short attribute names such as "ReVo" are the stored XML format. Renaming one
            // makes existing files load with zero for that member, because unknown attributes are
            // ignored.
            get;
            set;
        }

        /// <summary>
        /// This member will be used to indicate the range to which qualalia service's responsibility has been reset to - very important
        /// for data counters online and offline.
        /// </summary>
        [XmlAttribute("ReDu")]
        public Int64 DurationAtReset
        {
            get;
            set;
        }

        /// <summary>
        /// Provides a true value when the entry should be visible in the list view; false otherwise (when created by a shut down
        /// during an active session).
        /// </summary>
        [XmlAttribute("Show")]
        public Boolean ShowEntry { get; set; }

        /// <summary>
        /// Provides an additional error line, when an invocation error occurred.
        /// </summary>
        [XmlAttribute("Err")]
        public String DisconnectReason { get; set; }

        /// <summary>
        /// Time up (and RAS connected); this is only the QUALALIA-Service's responsibility! Reported by the service directly.
        /// </summary>
        [XmlAttribute("Dur")]
        public Int64 Duration { get; set; }

        #endregion

        /// <summary>
        /// The usual <see cref="Object.ToString"/> override.
        /// </summary>
        public override String ToString()
        {
            try
            {
                // Start uses the current culture's default format, so the text can differ between
                // machines. Exceptions from formatting are returned as text.
                return Bearer + " " + Start + ";Dur=" + Duration + ";D=" + Down + ";U=" + Up + ";ReVo=" + VolumeAtReset + ";ReDu=" + DurationAtReset + ";Reason=" + DisconnectReason + "Sh=" + ShowEntry;
            }
            catch (Exception e)
            {
                return "UsageCommon(ToString)" + e.ToString();
            }
        }
    }
}
