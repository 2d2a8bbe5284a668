/*
 * Encodes USSD set requests into a VsData buffer and turns the reply buffer into a comma-separated
 * text result. EncodeSet writes fixed little-endian 32-bit header fields followed by GSM 7-bit
 * packed text from CharCoding. DecodeSetResponse reads the matching reply header field by field
 * through VsData's sequential read cursor. It picks a character set from the data coding scheme
 * byte, then unpacks or decodes the payload. Both methods depend on field order, since VsData
 * reads strictly in sequence with no seeking.
 */
using System;
using System.Diagnostics;
using System.Text;

namespace MbnHelper
{
    internal class UssdCodecs
    {
        #region Encoding

        internal static VsData EncodeSet(UssdAction ussdAction, string str)
        {
            // The capacity is 180 bytes. VsData.Add throws OverflowException if the 16-byte header
            // plus the packed text would exceed it.
            VsData args = new VsData(180);
            args.Add((uint)ussdAction);

            // Supported: CharacterSet.GSM7
            uint codingScheme = 15;
            args.Add(codingScheme);

            // offset to the sending string field
            args.Add(16u);
            // The offset written above is 16 because the header is four 32-bit fields (action,
            // scheme, offset, length). For null or empty text, a zero length is written, followed
            // by four more zero bytes and no payload.
            if (string.IsNullOrEmpty(str))
            {
                args.Add(0u);
                args.Add(0u);
            }
            else
            {
                byte[] gsmCharArray = CharCoding.Gsm7BitPacking(str);
                // insert string length
                args.Add((uint)gsmCharArray.Length);
                // Passing false leaves the buffer length at exactly 16 plus the packed byte count,
                // with no padding to a 4-byte boundary.
                args.Add(gsmCharArray, false); // Not add boundary
            }

            return args;
        }

        #endregion

        #region Decoding

        internal static string DecodeSetResponse(VsData vsdata)
        {
            StringBuilder inputString = new StringBuilder();

            //read in ussdResponse
            UssdResponse response = (UssdResponse)vsdata.ReadUInt32();
            // The response code is appended as its decimal number. Unknown values are also
            // appended after an error log, so the caller still sees them.
            switch (response)
            {
                case UssdResponse.NoActionRequired:
                case UssdResponse.ActionRequired:
                case UssdResponse.TerminatedByNW:
                case UssdResponse.OtherLocalClient:
                case UssdResponse.OperationNotSupported:
                case UssdResponse.NetworkTimeOut:
                    inputString.Append((Int32)response);
                    break;
                default:
                    MbnHelperLogger.Log(TraceLevel.Error, "DecodeSetResponse: Invalid USSDResponse {0}", (Int32)response);
                    inputString.Append((Int32)response);
                    break;
            }

            //UssdSessionState
            UssdSessionState sessionState = (UssdSessionState)vsdata.ReadUInt32();
            MbnHelperLogger.Log(TraceLevel.Verbose, "DecodeSetResponse: UssdSessionState {0}", (Int32)sessionState);
            
            //Get data coding scheme
            uint usddatacoding = 0;
            Int32 charset = -1;

            uint codingScheme = vsdata.ReadUInt32() & 0xFF;
            MbnHelperLogger.Log(TraceLevel.Verbose, "DecodeSetResponse: CodingScheme 0x{0}", codingScheme.ToString("X8"));

            // The branches choose a charset from the low byte. A high nibble of 0 gives GSM 7-bit
            // with the low nibble as usddatacoding (0x0F gives 15). Bit 0x20 set gives GSM 7-bit
            // with 0x10 added (0x2F gives 31). A high nibble of 0x40 keeps the whole byte and uses
            // bits 2-3 to choose 8-bit (0x44) or UCS2 (0x48). Values such as 0x10 or 0x4C leave
            // charset at -1.
            if ((codingScheme & 0xf0) == 0x00)
            {
                usddatacoding = codingScheme & 0x0f;
                charset = 0;
            }
            else if ((codingScheme & 0x20) == 0x20)
            {
                usddatacoding = 0x10 + (codingScheme & 0x0f); //reserved coding group
                charset = 0;
            }
            else if ((codingScheme & 0xf0) == 0x40)
            {
                usddatacoding = codingScheme;
                if ((codingScheme & 0x0c) == 0x04)
                {
                    charset = 1;
                }
                else if ((codingScheme & 0x0c) == 0x08)
                {
                    charset = 2;
                }
            }

            // An unsupported scheme returns an empty string, dropping the response code already
            // appended.
            if (charset == -1)
            {
                MbnHelperLogger.Log(TraceLevel.Error, "DecodeSetResponse: unsupported USSDDataCodingScheme 0x{0}", codingScheme.ToString("X"));
                return string.Empty;
            }

            //Get USSD Payload
            uint ussdpayloadOffset = vsdata.ReadUInt32();

            // A zero offset means there is no payload. The result is then just the response code,
            // without quoted text or the trailing coding value.
            if (ussdpayloadOffset == 0)
            {
                //no payload information, just returns nothing.
                return inputString.ToString();
            }
            else if (ussdpayloadOffset != 20)
            {
                // 20 is where the payload starts, after the five 32-bit fields already read. The
                // offset is never used to seek, so reading continues from the current position
                // either way.
                MbnHelperLogger.Log(TraceLevel.Error, "DecodeSetResponse: wrong USSDPayloadOffset {0}", ussdpayloadOffset);
                //however, we continue to process here.
            }


            // length is a byte count for every charset; for UCS2 that means two bytes per
            // character.
            uint length = vsdata.ReadUInt32();
            MbnHelperLogger.Log(TraceLevel.Verbose, "DecodeSetResponse: length = {0}", length);

            switch (charset)
            {
                case 0://7-Bit GSM
                    {
                        MbnHelperLogger.Log(TraceLevel.Verbose, "Coding style: 7 bit GSM");
                        // ReadArray also moves the cursor on to the next 4-byte boundary after the
                        // payload.
                        byte[] payload = (byte[])vsdata.ReadArray((int)length);
                        inputString.Append(",\"");
                        inputString.Append(CharCoding.Gsm7BitUnpacking(payload));
                        inputString.Append("\"");
                        break;
                    }

                case 1://ASCII
                    {
                        MbnHelperLogger.Log(TraceLevel.Verbose, "Coding style: 8 bit ASCII");
                        inputString.Append(",\"");
                        inputString.Append(vsdata.ReadAsciiString((int)length));
                        inputString.Append("\"");
                        break;
                    }

                case 2://UCS2
                    {
                        MbnHelperLogger.Log(TraceLevel.Verbose, "Coding style: 16 bit UCS2");
                        inputString.Append(",\"");
                        inputString.Append(vsdata.ReadString((int)length));
                        inputString.Append("\"");
                        break;
                    }
            }

            //extra field for DCS
            inputString.Append(",");
            // Example: response 1, scheme 0x0F and payload "HI" give 1,"HI",15.
            inputString.Append(usddatacoding);

            return inputString.ToString();
        }

        #endregion

    }
}
