using System;
using System.Runtime.InteropServices;

namespace Galrotro.Data
{
    /// <summary>
    /// This class provides information about the mobile phone's Sms status.
    /// </summary>
    [Serializable]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    public sealed class SmsData
    {
        /// <summary>
        /// Returns, wether the Gsm Sms functionality is ready - or not.
        /// </summary>
        public InfoMode IsReady
        {
            get;
            set;
        }

        /// <summary>
        /// Tells whether the device supports SMS and CBS in general.
        /// </summary>
        public Boolean SupportsSms
        {
            get;
            set;
        }

        /// <summary>
        /// Tells whether the device may be used to send SMS.
        /// </summary>
        public Boolean SendSmsAllowed
        {
            get;
            set;
        }

        /// <summary>
        /// Return the amount of SMS slots, the device has free.
        /// </summary>
        public Int32 FreeSmsCapacity
        {
            get;
            set;
        }

        /// <summary>
        /// Returns, wether the Gsm device supports unicode in Sms - or not.
        /// </summary>
        public Boolean SendSmsSupportsUnicode
        {
            get;
            set;
        }

        /// <summary>
        /// More info when something went wrong.
        /// </summary>
        public String AdditionalInfo
        {
            get;
            set;
        }

        /// <summary>
        /// Gives the time, when this data entry has lastly been updated (for refresh cycles).
        /// </summary>
        public DateTime Timestamp
        {
            get;
            set;
        }

        /// <summary>
        /// Indicates, that the free SMS capacity value is outdated (and should be re-read in a moment)
        /// </summary>
        public Boolean FreeSlotsInvalid
        {
            get;
            set;
        }

        /// <summary>
        /// Resets the object
        /// </summary>
        public void Reset()
        {
            // Reset sets FreeSmsCapacity to Int32.MinValue instead of zero, so after a reset it
            // differs from a device that reports no free slots.
            this.IsReady = InfoMode.Unknown;
            this.FreeSmsCapacity = Int32.MinValue;
            this.SendSmsAllowed = false;
            this.SupportsSms = false;
            this.SendSmsSupportsUnicode = false;
            this.AdditionalInfo = String.Empty;
            // DateTime.MinValue shows as "00:00:00.000" in ToString.
            this.Timestamp = DateTime.MinValue;
            this.FreeSlotsInvalid = false;
        }

        /// <summary>
        /// Standard c'tor
        /// </summary>
        public SmsData()
        {
            // Only AdditionalInfo is set. Until Reset is called, FreeSmsCapacity is 0, IsReady
            // holds the enum's zero value and Timestamp is DateTime.MinValue.
            AdditionalInfo = String.Empty;
        }

        /// <summary>
        /// Standard ToString() override.
        /// </summary>
        public override string ToString()
        {
            // Timestamp shows the time of day only; FormatHHmmssfff drops the date.
            return "SmsData Status=" + this.IsReady + "; Sms=" + SupportsSms + ";Send=" + this.SendSmsAllowed +
                "; Free= " + this.FreeSmsCapacity + "; Unicode=" + SendSmsSupportsUnicode +
                "; FreeSlotsInvalid=" + this.FreeSlotsInvalid + "; Time=" + Utilities.FormatHHmmssfff(Timestamp) +
                "; Inf=" + this.AdditionalInfo;
        }
    }
}
