using System;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace Galrotro.Data
{
    /// <summary>
    /// Usage detail entry - extended <see cref="RankModuleType.Mobile"/>.
    /// </summary>
    [Serializable]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    public sealed class UsageMobile : UsageCommon
    {
        /// <summary>
        /// Empty constructor, needed for serialization.
        /// </summary>
        public UsageMobile() { }

        /// <summary>
        /// Ctor, containing all information (needed for mobile entries only)
        /// </summary>
        /// <param name="bearer">Bearer type, zero bit set (0)</param>
        /// <param name="isRoaming">For mobile entries only: Shows that this call is out of the HOP's homezone.</param>
        public UsageMobile(RankModuleType bearer, Boolean isRoaming) : base (bearer)
        {
            // Only this constructor fills the strings. The parameterless one, used by
            // deserialization, leaves IMEI, IMSI and HomeOpId null and Account at its zero value
            // unless the XML supplies them.
            this.IsRoaming = isRoaming;
            this.IMEI = String.Empty;
            this.IMSI = String.Empty;
            this.HomeOpId = String.Empty;
            this.Account = AccountType.Contract;
        }

        #region Members (serialized)

        /// <summary>
        /// This is only valid for Mobile bearer - provides the roaming flag.
        /// </summary>
        [XmlAttribute("R")]
        public Boolean IsRoaming { get; set; }

        /// <summary>
        /// International mobile equipment identity; standard length is 14-15 straight digits plus zero'ish check bit.
        /// </summary>
        [XmlAttribute("IMEI")]
        public String IMEI { get; set; }

        /// <summary>
        /// International mobile subscriber identity; standard length is 15 straight digits.
        /// </summary>
        [XmlAttribute("IMSI")]
        public String IMSI { get; set; }

        /// <summary>
        /// Home operator ID (MCC/MNC).
        /// </summary>
        [XmlAttribute("Op")]
        public String HomeOpId { get; set; }

        /// <summary>
        /// Account type - prepaid or contract
        /// </summary>
        [XmlAttribute("Acc")]
        public AccountType Account { get; set; }

        #endregion

        /// <summary>
        /// Provides a line for text file logging.
        /// </summary>
        public String Print()
        {
            try
            {
                // "D5" pads to at least five digits without truncating: 42 gives "00042", 1234567
                // stays "1234567" and -42 gives "-00042". Bearer and Account are padded to eight
                // characters for column alignment. Roaming is written as "Y" or "N".
                return Bearer.ToString().PadRight(8) + Start + "|" +
                    Duration.ToString("D5") + "|" + Down.ToString("D5") + "|" + Up.ToString("D5") +
                    (IsRoaming ? "|Y|" : "|N|") + IMSI + "|" + IMEI + "|" + HomeOpId + "|" +
                    Account.ToString().PadRight(8) + "|" + DisconnectReason;
            }
            catch (Exception e)
            {
                return "UsageMobile(Print): " + e.ToString();
            }
        }

        /// <summary>
        /// The usual <see cref="Object.ToString"/> override.
        /// </summary>
        public override String ToString()
        {
            try
            {
                // Null strings concatenate as empty, so a deserialized entry that lacks them still
                // prints.
                return base.ToString() + ";R=" + IsRoaming + ";IMEI=" + IMEI + ";IMSI=" + IMSI +
                    ";OpId=" + HomeOpId + ";Acc=" + Account;
            }
            catch (Exception e)
            {
                return "UsageMobile(ToString): " + e.ToString();
            }
        }
    }
}
