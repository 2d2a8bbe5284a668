using System;

namespace Galrotro.MbbManagement.Sms
{
    /// <summary>
    /// A received message (SMS-DELIVER): originating address, protocol id, coding scheme, the
    /// service centre time stamp and the user data.
    /// </summary>
    public class MbbPduSmsReceived : MbbPduSmsBase
    {
        public MbbPduSmsReceived(string pduCode)
            : base(pduCode)
        {
            int position = this.m_position + 2;
            // Originating address: its length counts digits (semi-octets).
            int addressLength = ReadOctet(pduCode, position);
            this.SrcAddressType = ReadOctet(pduCode, position + 2);
            int addressOctets = (addressLength + 1) / 2;
            string address = pduCode.Substring(position + 4, addressOctets * 2);
            if ((this.SrcAddressType & 0x70) == 0x50)
            {
                // An alphanumeric sender is GSM 7-bit text.
                this.SrcAddressValue = SeptetsToText(UnpackSeptets(address), 0, (addressLength * 4) / 7, MbbSmsLanguageId.Reserved);
            }
            else
            {
                this.SrcAddressValue = DecodeSemiOctets(address);
            }

            position += 4 + (addressOctets * 2);
            this.TpPid = ReadOctet(pduCode, position);
            this.TpDcs = ReadOctet(pduCode, position + 2);
            this.TpScts = DecodeTimeStamp(pduCode.Substring(position + 4, 14));
            this.TpUdl = ReadOctet(pduCode, position + 18);
            this.TpUd = pduCode.Substring(position + 20);
        }

        public string SrcAddressValue { get; private set; }
        public int SrcAddressType { get; private set; }

        /// <summary> Service centre time stamp, in the local time the service centre gave. </summary>
        public DateTime TpScts { get; private set; }

        /// <summary> YYMMDDhhmmss in semi-octets; the time zone octet is not applied. </summary>
        private static DateTime DecodeTimeStamp(string hex)
        {
            string digits = DecodeSemiOctets(hex.Substring(0, 12));
            return new DateTime(
                2000 + int.Parse(digits.Substring(0, 2)),
                int.Parse(digits.Substring(2, 2)),
                int.Parse(digits.Substring(4, 2)),
                int.Parse(digits.Substring(6, 2)),
                int.Parse(digits.Substring(8, 2)),
                int.Parse(digits.Substring(10, 2)));
        }
    }
}
