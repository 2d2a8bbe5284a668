using System;
using System.Globalization;
using System.Text;

namespace Galrotro.MbbManagement.Sms
{
    /// <summary>
    /// Common part of a PDU read from the device: the service centre address in front of the
    /// TPDU, the data coding scheme and the user data, and the GSM 7-bit and UCS2 text decoders.
    /// </summary>
    public class MbbPduSmsBase
    {
        /// <summary> The GSM 7-bit default alphabet; a character's septet is its index. </summary>
        protected const string GsmAlphabet =
            "@£$¥èéùìòÇ\nØø\rÅåΔ_ΦΓΛΩΠΨΣΘΞ\u001BÆæßÉ !\"#¤%&'()*+,-./0123456789:;<=>?" +
            "¡ABCDEFGHIJKLMNOPQRSTUVWXYZÄÖÑÜ§¿abcdefghijklmnopqrstuvwxyzäöñüà";

        /// <summary> Septets of the default extension table (after the escape 0x1B) and their characters. </summary>
        protected static readonly int[] ExtensionCodes = { 0x0A, 0x14, 0x28, 0x29, 0x2F, 0x3C, 0x3D, 0x3E, 0x40, 0x65 };
        protected const string ExtensionChars = "\f^{}\\[~]|€";

        /// <summary> Position in the PDU text where the TPDU (first octet) starts. </summary>
        protected int m_position;

        protected MbbPduSmsBase(string pduCode)
        {
            this.PduCode = pduCode;
            // The service centre address: a length octet counting the octets after it.
            int scLength = ReadOctet(pduCode, 0);
            if (scLength > 0)
            {
                this.ScAddressType = ReadOctet(pduCode, 2);
                this.ScAddressValue = DecodeSemiOctets(pduCode.Substring(4, (scLength - 1) * 2));
            }
            else
            {
                this.ScAddressValue = string.Empty;
            }

            this.m_position = 2 + (scLength * 2);
            this.FirstOctet = ReadOctet(pduCode, this.m_position);
        }

        public string PduCode { get; private set; }
        public string ScAddressValue { get; protected set; }
        public int ScAddressType { get; protected set; }
        public int FirstOctet { get; protected set; }
        public int TpPid { get; protected set; }
        public int TpDcs { get; protected set; }
        /// <summary> User data length: septets for 7-bit text, else octets. </summary>
        public int TpUdl { get; protected set; }
        /// <summary> User data as hex text, user data header included. </summary>
        public string TpUd { get; protected set; }

        /// <summary>
        /// The type from the first octet of the TPDU: the message type indicator and the user data
        /// header indicator (0x40) give the values of MbbSmsType; other combinations are Unknown.
        /// </summary>
        public static MbbSmsType GetSmsType(string pduCode)
        {
            int scLength = ReadOctet(pduCode, 0);
            int firstOctet = ReadOctet(pduCode, 2 + (scLength * 2));
            MbbSmsType type = (MbbSmsType)(firstOctet & 0x43);
            if (!Enum.IsDefined(typeof(MbbSmsType), type))
            {
                return MbbSmsType.Unknown;
            }

            return type;
        }

        /// <summary> Decodes tpUdl septets of GSM 7-bit text packed in tpUd. </summary>
        public static string Decode7Bit(string tpUd, int tpUdl)
        {
            int[] septets = UnpackSeptets(tpUd);
            int count = Math.Min(tpUdl, septets.Length);
            return SeptetsToText(septets, 0, count, MbbSmsLanguageId.Reserved);
        }

        /// <summary> Decodes UCS2 (big endian) text. </summary>
        public static string DecodeUnicode(string tpUd)
        {
            byte[] octets = HexToBytes(tpUd);
            return Encoding.BigEndianUnicode.GetString(octets, 0, octets.Length - (octets.Length % 2));
        }

        /// <summary> Unpacks all septets of the packed octets, low bits first. </summary>
        protected static int[] UnpackSeptets(string hex)
        {
            byte[] octets = HexToBytes(hex);
            int count = (octets.Length * 8) / 7;
            int[] septets = new int[count];
            for (int i = 0; i < count; i++)
            {
                int bit = i * 7;
                int value = octets[bit / 8] >> (bit % 8);
                if ((bit % 8) > 1)
                {
                    value |= octets[(bit / 8) + 1] << (8 - (bit % 8));
                }

                septets[i] = value & 0x7F;
            }

            return septets;
        }

        /// <summary>
        /// Maps septets to text; a septet after the escape is taken from the single shift table of
        /// the language (Turkish, Spanish) or from the default extension table.
        /// </summary>
        protected static string SeptetsToText(int[] septets, int start, int count, MbbSmsLanguageId languageId)
        {
            StringBuilder text = new StringBuilder();
            for (int i = start; i < start + count; i++)
            {
                if (septets[i] == 0x1B && i + 1 < start + count)
                {
                    i++;
                    text.Append(ShiftChar(septets[i], languageId));
                    continue;
                }

                text.Append(GsmAlphabet[septets[i]]);
            }

            return text.ToString();
        }

        private static char ShiftChar(int septet, MbbSmsLanguageId languageId)
        {
            switch (languageId)
            {
                case MbbSmsLanguageId.Turkish:
                    switch (septet)
                    {
                        case 0x47: return 'Ğ';
                        case 0x49: return 'İ';
                        case 0x53: return 'Ş';
                        case 0x63: return 'ç';
                        case 0x67: return 'ğ';
                        case 0x69: return 'ı';
                        case 0x73: return 'ş';
                    }
                    break;
                case MbbSmsLanguageId.Spanish:
                    switch (septet)
                    {
                        case 0x09: return 'ç';
                        case 0x41: return 'Á';
                        case 0x49: return 'Í';
                        case 0x4F: return 'Ó';
                        case 0x55: return 'Ú';
                        case 0x61: return 'á';
                        case 0x69: return 'í';
                        case 0x6F: return 'ó';
                        case 0x75: return 'ú';
                    }
                    break;
            }

            int index = Array.IndexOf(ExtensionCodes, septet);
            // A septet the table does not hold stands for the default alphabet's character.
            return index >= 0 ? ExtensionChars[index] : GsmAlphabet[septet];
        }

        /// <summary> Semi-octets (digit pairs swapped, F as filler) to digits. </summary>
        protected static string DecodeSemiOctets(string hex)
        {
            StringBuilder digits = new StringBuilder();
            for (int i = 0; i + 1 < hex.Length; i += 2)
            {
                digits.Append(hex[i + 1]);
                if (hex[i] != 'F' && hex[i] != 'f')
                {
                    digits.Append(hex[i]);
                }
            }

            return digits.ToString();
        }

        protected static int ReadOctet(string hex, int position)
        {
            return int.Parse(hex.Substring(position, 2), NumberStyles.HexNumber);
        }

        protected static byte[] HexToBytes(string hex)
        {
            byte[] octets = new byte[hex.Length / 2];
            for (int i = 0; i < octets.Length; i++)
            {
                octets[i] = (byte)ReadOctet(hex, i * 2);
            }

            return octets;
        }
    }
}
