using System;
using System.Linq;

namespace Galrotro.DeviceAccess.Legacy
{
    /// <summary>
    /// Class to wrap the data retrieved from the L1 for sms functionality.
    /// </summary>
    internal class SmsData : Galrotro.DeviceAccess.Contracts.IL1SmsData
    {
        /// <summary>
        /// Indicates if sending sms supports unicode.
        /// </summary>
        public Boolean SendSmsSupportsUnicode { get; internal set; }

        /// <summary>
        /// Indicates if the Mobile Equipment supports SMS.
        /// </summary>
        public Boolean SupportsSms { get; internal set; }

        /// <summary>
        /// Indicates if the Mobile Equipment may send a Short
        /// Message.
        /// </summary>
        public Boolean SendSmsAllowed { get; internal set; }

        /// <summary>
        /// Indicates if the free capacity is valid.
        /// </summary>
        public Boolean FreeSlotsInvalid { get; internal set; }

        /// <summary>
        /// Free capacity of the message storage area.
        /// </summary>
        public Int32 FreeSmsCapacity { get; internal set; }

        /// <summary>
        /// Status indicator info.
        /// </summary>
        public Galrotro.DeviceAccess.Contracts.L1SmsStatus Status { get; internal set; }

        /// <summary>
        /// Error information.
        /// </summary>
        public String ErrorInfo { get; internal set; }

        /// <summary>
        /// Default constructor for the sms data.
        /// </summary>
        internal SmsData() : base()
        {
            // All capability flags start false, so until the L1 fills them in the device is
            // treated as unable to send or handle messages.
            SendSmsSupportsUnicode = false;
            SupportsSms = false;
            SendSmsAllowed = false;
            FreeSlotsInvalid = false;
            // Int32.MinValue is a negative sentinel that no real free-slot count can take, so an
            // unfilled capacity stays distinguishable from a true zero.
            FreeSmsCapacity = Int32.MinValue;
            // Unknown marks that no status has been reported yet.
            Status = Galrotro.DeviceAccess.Contracts.L1SmsStatus.Unknown;
            // Empty rather than null, so readers can use ErrorInfo without a null check.
            ErrorInfo = String.Empty;
        }
    }
}
