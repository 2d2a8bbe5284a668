/*
 * Builds SMS-SUBMIT PDUs as uppercase hex strings from a service-centre number, a recipient
 * number, a text and a message class, and exposes them through PduData, one entry per message
 * part. Each private setter stores its input, re-encodes the address where needed and reruns
 * CalculateSms, so the constructor's last call sees all inputs. CalculateSms lets
 * Utilities.CheckGSM choose the alphabet, part count and language shift, derives the header flag
 * and data coding scheme, then calls CreatePduData. CreatePduData shares one random reference
 * across all parts and, through EncodeMessageText, cuts each part off the front of the stored
 * text, so later parts see only the rest.
 */
using System;
using System.Collections;
using System.Security.Cryptography;
using System.Text;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.MbbManagement.Sms;
using Galrotro.Platform;


namespace Galrotro.DeviceAccess.Jalnetia
{
    //********************************************************************
    internal interface ISmsGenericOut
    {
        ISmsGenericPduData[] PduData
        {
            get;
        }
    }


    //********************************************************************
    internal class SmsGenericPduOut : ISmsGenericOut
    {
        //*******************************************************
        // CONSTANTS

        private const byte m_TP_MTI = 1;
        /// <summary>
        /// Added into the first octet together with m_TP_MTI (1, SMS-SUBMIT); 16 sets the
        /// validity-period-format bits to "relative", so the one-octet TP_VP follows the coding
        /// scheme.
        /// </summary>
        private const byte m_TP_VPF = 16;
        private const int m_TP_MR = 0;
        private const byte m_TP_PID = 0;
        /// <summary>
        /// Relative validity period octet.
        /// </summary>
        private const byte m_TP_VP = 167;
        /// <summary>
        /// Type-of-address octets, written as "91" when the number starts with '+' and as "81"
        /// otherwise.
        /// </summary>
        private const byte internationalFormat = 145;
        private const byte unknownFormat = 129;


        //*******************************************************
        // MEMBER VARIABLES

        private SmsGenericPduData[] pduData;
        /// <summary>
        /// Part count from the last CheckGSM result; CreatePduData does nothing while it is below 1
        /// and otherwise resizes pduData to it.
        /// </summary>
        private int numberOfMsgs = 1;
        private string messageText = string.Empty;
        private string recipientNumber = string.Empty;
        private string smscNumber = string.Empty;
        private string m_SC_Number = string.Empty;
        /// <summary>
        /// Starts as Reserved (0); CalculateSms only ever sets it to Turkish or Spanish.
        /// </summary>
        private SmsGenericLanguageId languageId;
        /// <summary>
        /// Text still to be encoded; EncodeMessageText trims each part off the front of whichever
        /// of these two fields matches the alphabet.
        /// </summary>
        private string m_MessageText7bit;
        private string m_MessageText16bit;
        /// <summary>
        /// Either 0 or 64 (bit 6 of the first octet); when it is 64, every part carries a user data
        /// header.
        /// </summary>
        private byte m_TP_UDHI;
        /// <summary>
        /// Stays 0 in this class, so it adds nothing to the first octet.
        /// </summary>
        private byte m_TP_SRR;
        private string m_TP_DA;
        /// <summary>
        /// Bit 3 (8) selects 16-bit text, and bits 4 and 0-1 carry the message class; the rest of
        /// the class treats bits 2-3 both clear (mask 0x0c) as the 7-bit alphabet.
        /// </summary>
        private byte m_TP_DCS;
        private L1SmsMessageClass msgClass;
        /// <summary>
        /// Counts septets for 7-bit text and octets for 16-bit text, including the header when
        /// there is one.
        /// </summary>
        private int m_TP_UDL;
        private string m_TP_UD;


        //*******************************************************
        // CONSTRUCTOR / DESTRUCTOR

        #region Constructors
        internal SmsGenericPduOut()
        {
            Init();
        }

        internal SmsGenericPduOut(string smsc, string recipient, string messageText, L1SmsMessageClass msgClass)
        {
            Init();
            SmscNumber = smsc;
            RecipientNumber = recipient;
            this.MessageText = messageText;
            this.msgClass = msgClass;

            // Runs once more after all four inputs are stored, including msgClass, which has no
            // setter.
            CalculateSms();
        }
        #endregion


        //*******************************************************
        // PROPERTIES

        #region Properties
        public ISmsGenericPduData[] PduData
        {
            get
            {
                return pduData;
            }
        }

        private string RecipientNumber
        {
            set
            {
                this.recipientNumber = value;
                // Encoded once here and copied unchanged into every part.
                m_TP_DA = EncodeRecipientNumber(recipientNumber);

                CalculateSms();
            }
        }

        private string MessageText
        {
            set
            {
                this.messageText = value;

                CalculateSms();
            }
        }

        private string SmscNumber
        {
            set
            {
                this.smscNumber = value;
                // Its hex length is subtracted later when each PDU's Length is computed.
                m_SC_Number = EncodeSmscNumber(smscNumber);

                CalculateSms();
            }
        }
        #endregion


        //*******************************************************
        // METHODS

        #region Public Methods
        #endregion


        #region Internal Methods
        #endregion


        #region Private Methods

        /// <summary>
        /// Initialize member variables.
        /// </summary>
        private void Init()
        {
            // Gives pduData one slot, so PduData is not null before any calculation has run.
            Array.Resize(ref this.pduData, 1);
        }


        /// <summary>
        /// Returns one random byte as two hex digits, for example "3F"; CreatePduData uses it as
        /// the reference shared by all parts of one message.
        /// </summary>
        private string GetRandom08Bit()
        {
            byte[] data = new byte[1];
            RNGCryptoServiceProvider crypto = new RNGCryptoServiceProvider();
            crypto.GetBytes(data);

            return string.Format("{0}", data[0].ToString("X2"));
        }


        private void CalculateSms()
        {
            Utilities.SmsCharSubstitution subscriptionValue;

            // Greek substitution is passed to CheckGSM only when the environment's country setting
            // equals "Greece" exactly.
            if (EnvironmentData.GetInstance().Opco.VF_COUNTRY == "Greece")
            {
                subscriptionValue = Utilities.SmsCharSubstitution.Greek;
            }
            else
            {
                subscriptionValue = Utilities.SmsCharSubstitution.None;
            }
            
            Utilities.SmsData sms;
            // CheckGSM fills sms with the part count, the language and Unicode flags and the
            // prepared texts that the rest of this method copies into fields.
            Utilities.CheckGSM(this.messageText, subscriptionValue, false, out sms);

            this.numberOfMsgs = sms.MsgParts;

            // Turkish takes precedence if both flags are set; if neither is set, languageId keeps
            // its previous value.
            if (sms.UseTurkish)
            {
                this.languageId = SmsGenericLanguageId.Turkish;
            }
            else if (sms.UseSpanish)
            {
                this.languageId = SmsGenericLanguageId.Spanish;
            }

            // m_TP_UDHI is part of the first octet
            if ((languageId != SmsGenericLanguageId.Reserved) || (numberOfMsgs > 1))
            {
                // A header is needed for a language shift element, a concatenation element or
                // both.
                m_TP_UDHI = 64;
            }
            else
            {
                m_TP_UDHI = 0;
            }

            // Reset before OR-ing so that a rerun does not keep bits from the previous run.
            this.m_TP_DCS = 0;

            if (sms.UseUnicode)
            {
                // Only the 16-bit text is refreshed here; the 7-bit field keeps whatever it held,
                // and the other branch does the reverse.
                this.m_TP_DCS |= 8;
                this.m_MessageText16bit = sms.SmsMessage;
            }
            else
            {
                this.m_MessageText7bit = sms.GsmMessage;
            }

            // Each class ORs a class-present bit (16) with the class number 0-3; for example,
            // Class1 with 16-bit text gives 8|17 = 25, written "19". None leaves the class bits
            // clear.
            switch (msgClass)
            {
                case L1SmsMessageClass.Class0:
                    this.m_TP_DCS |= 16;
                    break;
                case L1SmsMessageClass.Class1:
                    this.m_TP_DCS |= 17;
                    break;
                case L1SmsMessageClass.Class2:
                    this.m_TP_DCS |= 18;
                    break;
                case L1SmsMessageClass.Class3:
                    this.m_TP_DCS |= 19;
                    break;
                case L1SmsMessageClass.None:
                default:
                    break;
            }

            CreatePduData();
        }


        private void CreatePduData()
        {
            // With no parts there is nothing to build, and the previous pduData stays as it is.
            if (numberOfMsgs < 1)
            {
                return;
            }

            Array.Resize(ref this.pduData, numberOfMsgs);

            // Drawn once per build, so every part of the message carries the same reference.
            string theMsgRef = GetRandom08Bit();

            for (int msg = 0; msg < numberOfMsgs; msg++)
            {
                MbbPduEmsReceived.InfoElem iE;
                MbbPduEmsReceived.InfoElem iEi;
                StringBuilder pdu;
                int pduUdhLength;
                string upHeader = string.Empty;
                int fillBits = 0;

                // Starting length for a part without a header; the header cases recompute it
                // below.
                if ((m_TP_DCS & 0x0c) == 0)
                {
                    m_TP_UDL = m_MessageText7bit.Length;
                }
                else
                {
                    m_TP_UDL = m_MessageText16bit.Length * 2;
                }

                if (m_TP_UDHI != 0)
                {
                    if (languageId != SmsGenericLanguageId.Reserved)
                    {
                        // Language element: identifier, length 1 and the language id as two hex
                        // digits; Turkish gives data "01".
                        iE.Identifier = MbbSmsIeType.NationalLanguageSingleShift;
                        iE.Length = 1;
                        iE.Data = Convert.ToInt16(languageId).ToString("X2");
                        upHeader += Convert.ToInt16(iE.Identifier).ToString("X2");
                        upHeader += iE.Length.ToString("X2");
                        upHeader += iE.Data;
                    }

                    if (numberOfMsgs > 1)
                    {
                        // Concatenation element with 3 data octets: reference, total parts and
                        // this part's 1-based number; part 2 of 3 with reference "3F" gives data
                        // "3F0302".
                        iEi.Identifier = MbbSmsIeType.ConcatenatedShortMessage08;
                        iEi.Length = 3;
                        iEi.Data = theMsgRef;
                        iEi.Data += numberOfMsgs.ToString("X2");
                        iEi.Data += (msg + 1).ToString("X2");
                        upHeader += Convert.ToInt16(iEi.Identifier).ToString("X2");
                        upHeader += iEi.Length.ToString("X2");
                        upHeader += iEi.Data;
                    }
                    // for the original message text we need to fill the rest of the last byte
                    // before the user data header
                    fillBits = 7 - ((((1 + upHeader.Length / 2) * 8) % 7));
                    // A remainder of 0 yields 7, which would waste a whole septet, so it becomes
                    // 0.
                    if (fillBits == 7)
                    {
                        fillBits = 0;
                    }
                    // Header bits plus fill plus the remaining text's septets, rounded up and
                    // capped at 160: with 200 characters left and the header above,
                    // (48+1+1400+6)/7 = 207 becomes 160, which is 7 header septets plus the 153
                    // characters EncodeMessageText takes. For 16-bit text the else branch below
                    // replaces this value.
                    m_TP_UDL = Math.Min(160, (((1 + upHeader.Length / 2) * 8) + fillBits + (this.m_MessageText7bit.Length * 7) + 6) / 7);
                }

                if ((m_TP_DCS & 0x0c) == 0)
                {
                    // Passed by ref, so the part is cut from the front of m_MessageText7bit and
                    // the next loop pass encodes the rest.
                    m_TP_UD = EncodeMessageText(ref m_MessageText7bit, fillBits, upHeader.Length / 2);
                }
                else
                {
                    // Length octet plus header plus 2 octets per remaining character, capped at
                    // 140; 5 header octets and 100 characters left give 206, capped to 140 = 6 +
                    // 67*2.
                    this.m_TP_UDL = Math.Min(140, 1 + upHeader.Length / 2 + (this.m_MessageText16bit.Length * 2));
                    this.m_TP_UD = EncodeMessageText(ref this.m_MessageText16bit, 0, upHeader.Length / 2);

                    // Without a header the text is encoded whole, and the length is taken from the
                    // hex result.
                    if (upHeader.Length == 0)
                    {
                        this.m_TP_UDL = this.m_TP_UD.Length / 2;
                    }
                }

                // Field order: SMSC address, first octet, message reference, destination, protocol
                // id, coding scheme, validity period, user data length, then header length, header
                // and encoded text.
                pdu = new StringBuilder(48);
                pdu.Append(m_SC_Number);
                pdu.Append(FirstOctet());
                pdu.Append(m_TP_MR.ToString("X2"));                 // TP_MR
                pdu.Append(m_TP_DA);
                pdu.Append(m_TP_PID.ToString("X2"));   // TP_PID: Short message type 0
                pdu.Append(m_TP_DCS.ToString("X2"));
                pdu.Append(m_TP_VP.ToString("X2"));   // TP_VP

                pdu.Append(this.m_TP_UDL.ToString("X2"));                 // TP_UDL

                if (m_TP_UDHI != 0)
                {
                    // This length octet counts the header octets only, not itself.
                    pdu.Append((upHeader.Length / 2).ToString("X2"));
                    pdu.Append(upHeader);
                }

                pdu.Append(m_TP_UD);

                this.pduData[msg] = new SmsGenericPduData();

                this.pduData[msg].PduString = pdu.ToString();

                // Counts the octets after the SMSC address; for example, 60 hex characters with an
                // 8-character SMSC field give (60-8)/2 = 26.
                int length = (this.pduData[msg].PduString.Length - this.m_SC_Number.Length) / 2;
                if (length < 1)
                {
                    throw new FormatException("pduData.Length is less than 1");
                }

                this.pduData[msg].Length = length;
                this.pduData[msg].SendStatus = SmsGenericSendStatus.ReadyToSend;
            }
        }


        /// <summary>
        /// The length octet counts octets, including the type octet: "+4912" gives semi-octets
        /// "9421", length 2+1 = 3, and the result "03919421". An empty number gives just "00".
        /// </summary>
        string EncodeSmscNumber(string smscNumber)
        {
            byte format;
            string smsc;

            if (smscNumber.StartsWith("+", StringComparison.Ordinal))
            {
                format = internationalFormat;
                smsc = smscNumber.Substring(1);
            }
            else
            {
                format = unknownFormat;
                smsc = smscNumber;
            }

            if (smsc.Length == 0)
            {
                return IntToHex(0);
            }

            var es = EncodeSemiOctets(smsc);
            byte length = (byte)((es.Length / 2) + 1);

            return IntToHex(length) + IntToHex(format) + es;
        }

        /// <summary>
        /// Unlike the SMSC field, the length here counts digits: "+12345" gives "05", "91", then
        /// "2143F5". An empty number still emits the type octet, as "0081", or "0091" for a lone
        /// '+'.
        /// </summary>
        string EncodeRecipientNumber(string recipientNumber)
        {
            byte format;
            string number;

            if (recipientNumber.StartsWith("+", StringComparison.Ordinal))
            {
                format = internationalFormat;
                number = recipientNumber.Substring(1);
            }
            else
            {
                format = unknownFormat;
                number = recipientNumber;
            }

            if (number.Length == 0)
            {
                return (IntToHex(0) + IntToHex(format));
            }

            var digitCount = (byte)(number.Length);
            var encodedNumber = EncodeSemiOctets(number);

            return IntToHex(digitCount) + IntToHex(format) + encodedNumber;
        }

        /// <summary>
        /// Takes the next part from messageText and returns it as hex: packed septets (shifted by
        /// fillBits when there is a header) or four hex digits per character. The text is split
        /// only when there is a header; without one it is encoded whole and messageText is left
        /// unchanged.
        /// </summary>
        string EncodeMessageText(ref string messageText, int fillBits, int tpUdhLength)
        {
            string encodedText;

            string partText;

            int numberOf7Bit = 0;
            int numberOf16Bit = 0;

            if (tpUdhLength > 0)
            {
                if ((m_TP_DCS & 0x0c) == 0)
                {
                    // Characters that fit after the header in 160 septets: with a 5-octet header,
                    // 160 - (6*8+6)/7 = 160 - 7 = 153.
                    numberOf7Bit = 160 - (((tpUdhLength + 1) * 8) + 6) / 7;
                    numberOf7Bit = Math.Min(numberOf7Bit, messageText.Length);

                    partText = messageText.Substring(0, numberOf7Bit);

                    // When the remainder fits in this part, messageText is left as it is.
                    if (messageText.Length > numberOf7Bit)
                    {
                        messageText = messageText.Substring(numberOf7Bit);
                    }
                }
                else
                {
                    // 16-bit characters that fit in 140 octets: with a 5-octet header, 70 - 6/2 =
                    // 67.
                    numberOf16Bit = 70 - ((tpUdhLength + 1) / 2);
                    numberOf16Bit = Math.Min(numberOf16Bit, messageText.Length);

                    partText = messageText.Substring(0, numberOf16Bit);

                    if (messageText.Length > numberOf16Bit)
                    {
                        messageText = messageText.Substring(numberOf16Bit);
                    }
                }
            }
            else
            {
                partText = messageText;
            }

            // if 7 bit encoding: pdu 7 bit, else pdu 16 bit
            if ((m_TP_DCS & 0x0c) == 0)
            {
                byte[] septetsToOctetInt = SeptetsToOctetsInt(partText);

                // The header's fill bits are inserted by shifting the packed octets, and only when
                // a header is present.
                if (m_TP_UDHI != 0)
                {
                    septetsToOctetInt = FillGsmBits(septetsToOctetInt, fillBits);
                }

                encodedText = IntToHex(septetsToOctetInt);
            }
            else
            {
                encodedText = StringTo16Bit(partText);
            }

            return encodedText;
        }

        /// <summary>
        /// Writes each UTF-16 code unit as four hex digits, high byte first; 'é' gives "00E9".
        /// </summary>
        string StringTo16Bit(string unicode)
        {
            var theString = new StringBuilder(unicode.Length * 4);

            foreach (char c in unicode)
            {
                theString.Append(Convert.ToUInt16(c).ToString("X4"));
            }

            return theString.ToString();
        }

        /// <summary>
        /// Sum of the bit fields; for a message with a header this is 1 + 16 + 0 + 64 = 81, written
        /// "51".
        /// </summary>
        string FirstOctet()
        {
            return IntToHex((byte)(m_TP_MTI + m_TP_VPF + m_TP_SRR + m_TP_UDHI));
        }

        private static string IntToHex(byte b)
        {
            return b.ToString("X2");
        }

        private static string IntToHex(byte[] bytes)
        {
            var res = new StringBuilder(bytes.Length * 2);
            for (int i = 0; i < bytes.Length; i++)
            {
                res.Append(IntToHex(bytes[i]));
            }
            return res.ToString();
        }

        /// <summary>
        /// Packs 7-bit characters into octets, low bits first: each character's low bits complete
        /// the previous octet and its high bits carry over. "AB" (1000001, 1000010) gives 0x41 and
        /// then 0x21, and 8 characters give 7 octets.
        /// </summary>
        private static byte[] SeptetsToOctetsInt(string data)
        {
            var stringArray = new ArrayList();
            string previousBits = string.Empty;

            // calculate pos
            for (int pos = 0; pos < data.Length; pos++)
            {
                // Only the low byte of each char is used.
                string entryBin = IntToBin((byte)data[pos], 7);


                if ((pos != 0) && ((pos % 8) != 0))
                {
                    string bits1 = entryBin.Substring(7 - (pos % 8));
                    string bits = bits1 + previousBits;

                    stringArray.Add(BinToInt(bits));
                }
                // The carry shrinks by one bit per position and is empty after the eighth
                // character of each group.
                previousBits = entryBin.Substring(0, 7 - (pos % 8));


                // Flushes the last character's leftover high bits as a final, partly filled octet.
                if ((pos == (data.Length - 1)) && (previousBits != string.Empty))
                {
                    stringArray.Add(BinToInt(previousBits));
                }
            }

            var byteArray = new byte[stringArray.Count];
            stringArray.CopyTo(byteArray);

            return byteArray;
        }

        /// <summary>
        /// Pads an odd-length digit string with 'F' and swaps each pair, so "123" becomes "21F3".
        /// </summary>
        private static string EncodeSemiOctets(string data)
        {
            if ((data.Length % 2) != 0)
            {
                data = data + "F";
            }

            string swappedDigits = string.Empty;
            for (int i = 0; i < data.Length; i += 2)
            {
                swappedDigits = (swappedDigits + data.Substring(i + 1, 1)) + data.Substring(i, 1);
            }
            return swappedDigits;
        }

        private static byte BinToInt(string s)
        {
            return Convert.ToByte(s, 2);
        }

        private static string IntToBin(byte b, byte size)
        {
            return Convert.ToString(b, 2).PadLeft(size, '0');
        }

        /// <summary>
        /// Shifts the packed septets left by fillBits across octet boundaries; the top fillBits of
        /// each octet move into the low bits of the next octet. With 7 octets (8 septets) and 1
        /// fill bit, targetLen is (56+1+7)/8 = 8, so one extra octet holds the last carry.
        /// </summary>
        private static byte[] FillGsmBits(byte[] src, int fillBits)
        {
            int targetLen = (((((src.Length * 8) / 7) * 7) + fillBits) + 7) / 8;

            var dst = new byte[targetLen];

            int leftShift = fillBits;
            int rightShift = 8 - leftShift;
            byte mask1 = 0;
            byte mask2 = 0;
            byte mask = 0x80;

            // mask1 selects the top fillBits bits of an octet, and mask2 selects the bottom
            // fillBits bits.
            for (int i = 0; i < fillBits; i++)
            {
                mask1 |= mask;
                mask >>= 1;
            }

            mask = 0x01;

            for (int i = 0; i < fillBits; i++)
            {
                mask2 |= mask;
                mask <<= 1;
            }

            byte old = 0;
            byte newold = 0;

            for (int i = 0; i < src.Length; i++)
            {
                newold = (byte)(src[i] & mask1);
                dst[i] = (byte)((src[i] << leftShift) | old);
                old = (byte)((newold >> rightShift) & mask2);
            }

            // The final carry is stored only when the shift needs an extra octet.
            if (src.Length < targetLen)
            {
                old = (byte)((newold >> rightShift) & mask2);
                dst[targetLen - 1] = old;
            }

            return dst;
        }
        #endregion
    }
}
