/*
 * Holds a SIM card's identifiers, own number, current flag and a TFU value. The four string
 * identifiers are set through the constructor, which refuses null, while the parameterless
 * constructor fills them with empty strings. The attributes make the class serializable and
 * late-bound from COM.
 */
namespace Galrotro.Data
{
    using System;
    using System.Runtime.InteropServices;

    [Serializable]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    public sealed class Sim
    {
        public string IccId { get; set; }

        public string HomeOpId { get; set; }

        public string IMSI { get; set; }

        public string OwnNumber { get; set; }

        public bool IsCurrent { get; set; }

        public TFU UltraCard { get; set; }

        public Sim() : this(string.Empty, string.Empty, string.Empty, string.Empty)
        {
        }

        /// <summary>
        /// Nulls are checked in parameter order, so the first null argument is the one named in the
        /// exception; the public setters can still assign null afterwards.
        /// </summary>
        public Sim(string imsi, string iccId, string homeOpId, string ownNumber)
        {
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
            this.IMSI = imsi;
            this.IccId = iccId;
            this.HomeOpId = homeOpId;
            this.OwnNumber = ownNumber;
        }

        public override string ToString()
        {
            // Concat treats a null UltraCard as empty text and otherwise prints its own ToString
            // output.
            return string.Concat(new object[] { "SIM:IccId=", this.IccId, ";IMSI=", this.IMSI, ";OpID=", this.HomeOpId, ";Curr=", this.IsCurrent, ";OwnNb=", this.OwnNumber, ";UltraCard=", this.UltraCard });
        }
    }
}
