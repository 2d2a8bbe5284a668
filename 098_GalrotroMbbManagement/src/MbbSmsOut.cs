using System;
using System.Text;

namespace Galrotro.MbbManagement
{
    /// <summary>
    /// An SMS to send, encoded at construction as one SMS-SUBMIT PDU: in the GSM 7-bit default
    /// alphabet when every character has a place in it (or in its extension table), else in UCS2.
    /// </summary>
    public class MbbSmsOut
    {
        /// <summary> Type of address octet of an international number ("+" prefix). </summary>
        private const byte InternationalFormat = 0x91;
        /// <summary> Type of address octet of any other number. </summary>
        private const byte UnknownFormat = 0x81;
        /// <summary> SMS-SUBMIT with a relative validity period. </summary>
        private const byte FirstOctet = 0x11;
        /// <summary> Relative validity period: 167 = one day. </summary>
        private const byte ValidityPeriod = 0xA7;
        /// <summary> Escape to the GSM extension table. </summary>
        private const char Escape = '\u001B';

        /// <summary> The GSM 7-bit default alphabet; a character's index is its septet. </summary>
        private const string GsmAlphabet =
            "@£$¥èéùìòÇ\nØø\rÅåΔ_ΦΓΛΩΠΨΣΘΞ\u001BÆæßÉ !\"#¤%&'()*+,-./0123456789:;<=>?" +
            "¡ABCDEFGHIJKLMNOPQRSTUVWXYZÄÖÑÜ§¿abcdefghijklmnopqrstuvwxyzäöñüà";

        /// <summary> Characters of the extension table and their septets (sent after Escape). </summary>
        private const string GsmExtension = "\f^{}\\[~]|€";
        private static readonly byte[] GsmExtensionCodes = { 0x0A, 0x14, 0x28, 0x29, 0x2F, 0x3C, 0x3D, 0x3E, 0x40, 0x65 };

        public MbbSmsOut(string smsc, string recipient, string message)
        {
            this.SmscNumber = smsc ?? string.Empty;
            this.RecipientNumber = recipient ?? string.Empty;
            this.MessageText = message ?? string.Empty;

            string sc = EncodeAddress(this.SmscNumber, true);
            StringBuilder pdu = new StringBuilder();
            pdu.Append(sc);
            pdu.Append(FirstOctet.ToString("X2"));
            pdu.Append("00");                                        // TP-MR: set by the device
            pdu.Append(EncodeAddress(this.RecipientNumber, false));
            pdu.Append("00");                                        // TP-PID
            string septets = ToSeptets(this.MessageText);
            if (septets != null)
            {
                pdu.Append("00");                                    // TP-DCS: 7-bit default alphabet
                pdu.Append(ValidityPeriod.ToString("X2"));
                pdu.Append(septets.Length.ToString("X2"));           // TP-UDL in septets
                pdu.Append(PackSeptets(septets));
            }
            else
            {
                pdu.Append("08");                                    // TP-DCS: UCS2
                pdu.Append(ValidityPeriod.ToString("X2"));
                byte[] ucs2 = Encoding.BigEndianUnicode.GetBytes(this.MessageText);
                pdu.Append(ucs2.Length.ToString("X2"));              // TP-UDL in octets
                pdu.Append(BitConverter.ToString(ucs2).Replace("-", string.Empty));
            }

            this.PduData = pdu.ToString();
            // The send call takes the length of the PDU without the SMSC part, in octets.
            this.Length = (this.PduData.Length - sc.Length) / 2;
            this.SendStatus = MbbSmsSendStatus.ReadyToSend;
        }

        public string SmscNumber { get; private set; }
        public string RecipientNumber { get; private set; }
        public string MessageText { get; private set; }

        /// <summary> The PDU as hex text, SMSC part included. </summary>
        public string PduData { get; private set; }

        /// <summary> Length of the PDU in octets without the SMSC part. </summary>
        public int Length { get; private set; }

        /// <summary> Request id of the send call, 0 until it is sent. </summary>
        public int RequestId { get; internal set; }

        public MbbSmsSendStatus SendStatus { get; internal set; }

        /// <summary>
        /// Encodes an address: for the SMSC the length counts octets (type octet included) and an
        /// empty number gives "00"; for the recipient the length counts digits.
        /// </summary>
        private static string EncodeAddress(string number, bool isSmsc)
        {
            byte format = UnknownFormat;
            if (number.StartsWith("+", StringComparison.Ordinal))
            {
                format = InternationalFormat;
                number = number.Substring(1);
            }

            if (isSmsc && number.Length == 0)
            {
                return "00";
            }

            StringBuilder digits = new StringBuilder();
            // Semi-octets: digits swapped in pairs, an odd count padded with F.
            string padded = (number.Length % 2 == 1) ? number + "F" : number;
            for (int i = 0; i < padded.Length; i += 2)
            {
                digits.Append(padded[i + 1]);
                digits.Append(padded[i]);
            }

            int length = isSmsc ? (padded.Length / 2) + 1 : number.Length;
            return length.ToString("X2") + format.ToString("X2") + digits.ToString();
        }

        /// <summary>
        /// The text as septet values (one char per septet), or null when a character has no place
        /// in the GSM alphabet.
        /// </summary>
        private static string ToSeptets(string text)
        {
            StringBuilder septets = new StringBuilder();
            foreach (char c in text)
            {
                int index = GsmAlphabet.IndexOf(c);
                if (index >= 0 && c != Escape)
                {
                    septets.Append((char)index);
                    continue;
                }

                index = GsmExtension.IndexOf(c);
                if (index < 0)
                {
                    return null;
                }

                septets.Append(Escape);
                septets.Append((char)GsmExtensionCodes[index]);
            }

            return septets.ToString();
        }

        /// <summary> Packs septets into octets, low bits first, as hex text. </summary>
        private static string PackSeptets(string septets)
        {
            StringBuilder octets = new StringBuilder();
            int buffer = 0;
            int bits = 0;
            foreach (char septet in septets)
            {
                buffer |= (septet & 0x7F) << bits;
                bits += 7;
                while (bits >= 8)
                {
                    octets.Append((buffer & 0xFF).ToString("X2"));
                    buffer >>= 8;
                    bits -= 8;
                }
            }

            if (bits > 0)
            {
                octets.Append((buffer & 0xFF).ToString("X2"));
            }

            return octets.ToString();
        }
    }
}
