using System;
using System.Collections.Generic;

namespace Galrotro.MbbManagement.Sms
{
    /// <summary>
    /// A received message with a user data header (parts of a concatenated message, national
    /// language shift): the header's information elements and the text after it.
    /// </summary>
    public class MbbPduEmsReceived : MbbPduSmsReceived
    {
        /// <summary> One information element of the user data header; Data is hex text. </summary>
        public struct InfoElem
        {
            public MbbSmsIeType Identifier;
            public int Length;
            public string Data;
        }

        public MbbPduEmsReceived(string pduCode)
            : base(pduCode)
        {
            this.NationalLanguageId = MbbSmsLanguageId.Reserved;
            this.TpUdhl = ReadOctet(this.TpUd, 0);
            List<InfoElem> elements = new List<InfoElem>();
            int position = 2;
            while (position < 2 + (this.TpUdhl * 2))
            {
                InfoElem element;
                element.Identifier = (MbbSmsIeType)ReadOctet(this.TpUd, position);
                element.Length = ReadOctet(this.TpUd, position + 2);
                element.Data = this.TpUd.Substring(position + 4, element.Length * 2);
                elements.Add(element);
                position += 4 + (element.Length * 2);
            }

            this.Ie = elements.ToArray();
        }

        /// <summary> Length of the user data header in octets, without its length octet. </summary>
        public int TpUdhl { get; private set; }

        public InfoElem[] Ie { get; private set; }

        /// <summary> Language of the single shift table, set from the header by the decoder. </summary>
        public MbbSmsLanguageId NationalLanguageId { get; set; }

        /// <summary>
        /// Decodes the GSM 7-bit text after the user data header (header and fill bits take whole
        /// septets). A last septet 0 that exactly fills the octets is the padding of the last
        /// octet, not a character.
        /// </summary>
        public static string Decode7Bit(string tpUd, int tpUdhl, MbbSmsLanguageId languageId)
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
