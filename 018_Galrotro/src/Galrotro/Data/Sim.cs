namespace Galrotro.Data
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Where Device is the HW characteristics of a Mobile Broadband device, Sim represents the current SIM
    /// </summary>
    [Serializable]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    public sealed class Sim
    {
        /// <summary>
        /// ICCID uniquely identifies the SIM
        /// </summary>
        public string IccId { get; set; }
        /// <summary>
        /// Home operator identification (MCC/MNC)
        /// </summary>
        public string HomeOpId { get; set; }
        /// <summary>
        /// International Mobile Subscriber Identification
        /// </summary>
        public string IMSI { get; set; }
        /// <summary>
        /// The SIM's own phone number (MSISDN)
        /// </summary>
        public string OwnNumber { get; set; }
        /// <summary>
        /// Whether this SIM is the one currently in use
        /// </summary>
        public bool IsCurrent { get; set; }
        /// <summary>
        /// Identity of the UltraCard connected to SIM
        /// </summary>
        public TFU UltraCard { get; set; }

        /// <summary>
        /// Standard default constructor
        /// </summary>
        public Sim() : this(String.Empty, String.Empty, String.Empty, String.Empty)
        {
        }

        /// <summary>
        /// Creates a SIM from its identifiers
        /// </summary>
        /// <param name="imsi">
        /// International Mobile Subscriber Identity
        /// </param>
        /// <param name="iccId">
        /// Integrated Circuit Card Identity
        /// </param>
        /// <param name="homeOpId">Home operator identification</param>
        /// <param name="ownNumber">The SIM's own phone number</param>
        public Sim(string imsi, string iccId, string homeOpId, string ownNumber)
        {
            // Arguments are checked in order imsi, iccId, homeOpId, ownNumber. If several are
            // null, the exception names only the first of them. An empty string is accepted for
            // any of the four.
            if (imsi == null)
            {
                throw new ArgumentNullException("imsi");
            }

            if (iccId == null)
            {
                throw new ArgumentNullException("iccId");
            }

            if (homeOpId == null)
            {
                throw new ArgumentNullException("homeOpId");
            }

            if (ownNumber == null)
            {
                throw new ArgumentNullException("ownNumber");
            }

            // These properties are assigned only after all four checks pass, so a rejected call
            // leaves no partly filled object. The setters stay public and accept null afterwards,
            // so the non-null rule holds only right after construction.
            IMSI = imsi;
            IccId = iccId;
            HomeOpId = homeOpId;
            OwnNumber = ownNumber;
        }

        /// <summary>
        /// Prints all available information about the current SIM
        /// </summary>
        /// <returns>Compact printout of SIM</returns>
        public override string ToString()
        {
            // The fields print in a different order from the constructor parameters: IccId first,
            // then IMSI, OpID, Curr and OwnNb, with UltraCard last. A null string field prints as
            // nothing after its label. The whole printout is a single line with no line breaks.
            return "SIM:IccId="
                + IccId + ";IMSI=" + IMSI + ";OpID=" + HomeOpId + ";Curr=" + IsCurrent.ToString()
                + ";OwnNb=" + OwnNumber + ";UltraCard=" + UltraCard.ToString();
        }
    }
}
