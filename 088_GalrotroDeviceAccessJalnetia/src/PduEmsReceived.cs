using System.Collections.Generic;

namespace Galrotro.DeviceAccess.Jalnetia
{
    /// <summary>
    /// A received message with a user data header (parts of a concatenated message, national
    /// language shift): the header's information elements and the text after it.
    /// </summary>
    internal class PduEmsReceived : PduSmsReceived
    {
        /// <summary> One information element of a user data header; Data is hex text. </summary>
        internal struct InfoElem
        {
            internal SmsGenericIeType Identifier;
            internal int Length;
            internal string Data;
        }

        public PduEmsReceived(string pduCode)
            : base(pduCode)
        {
            this.NationalLanguageId = SmsGenericLanguageId.Reserved;
            this.TpUdhl = ReadOctet(this.TpUd, 0);
            List<InfoElem> elements = new List<InfoElem>();
            int at = 2;
            while (at < 2 + (this.TpUdhl * 2))
            {
                InfoElem element;
                element.Identifier = (SmsGenericIeType)ReadOctet(this.TpUd, at);
                element.Length = ReadOctet(this.TpUd, at + 2);
                element.Data = this.TpUd.Substring(at + 4, element.Length * 2);
                elements.Add(element);
                at += 4 + (element.Length * 2);
            }

            this.Ie = elements.ToArray();
        }

        /// <summary> Length of the user data header in octets, without its length octet. </summary>
        public int TpUdhl { get; private set; }

        public InfoElem[] Ie { get; private set; }

        /// <summary> Language of the single shift table, set from the header by the decoder. </summary>
        public SmsGenericLanguageId NationalLanguageId { get; set; }

        /// <summary>
        /// Decodes the GSM 7-bit text after the user data header (header and fill bits take whole
        /// septets). A last septet 0 that exactly fills the octets is the padding of the last
        /// octet, not a character.
        /// </summary>
        public static string Decode7Bit(string tpUd, int tpUdhl, SmsGenericLanguageId languageId)
        {
            int[] septets = UnpackSeptets(tpUd);
            int skip = (((tpUdhl + 1) * 8) + 6) / 7;
            int count = septets.Length - skip;
            if (count > 0 && ((tpUd.Length / 2) * 8) % 7 == 0 && septets[septets.Length - 1] == 0)
            {
                count--;
            }

            return count > 0 ? SeptetsToText(septets, skip, count, languageId) : string.Empty;
        }
    }
}
