/*
 * Turns the hex PDU string of a received SMS into a flat SmsBaseInfo record holding sender,
 * timestamp, service centre number, text and, for EMS parts, concatenation data. Decode asks
 * PduSmsBase for the message type, builds the matching PDU parser and copies its header fields.
 * For EMS parts it then reads the information elements, and finally it picks a text decoder from
 * the data coding scheme. Any exception is turned into an error text instead of being thrown.
 */
namespace Galrotro.DeviceAccess.Internals
{
   using System;
   using Galrotro.LogEngine;

   internal static class PduDecoder
   {
      /// <summary>
      /// Plain result record; fields that a message type does not fill keep their defaults, such as
      /// null strings and zero part counts.
      /// </summary>
      internal struct SmsBaseInfo
      {
         internal string SourceNumber;
         internal string DestinationNumber;
         internal DateTime ReceivedDate;
         internal string ServiceCenterNumber;
         internal string Text;
         internal SmsGenericType Type;
         internal int EmsTotalParts;
         internal int EmsCurrentPart;
         internal string EmsClusterId;
         internal DateTime DestinationReceivedDate;
      }

      internal static SmsBaseInfo Decode(string pduCode)
      {
         SmsBaseInfo result = new SmsBaseInfo();
         using (Tracer t = new Tracer())
         {
            try
            {
               PduSmsBase pdu = null;
               SmsGenericType smsType = PduSmsBase.GetSmsType(pduCode);
               result.Type = smsType;
               switch (smsType)
               {
                  case SmsGenericType.EmsReceived:
                     pdu = new PduEmsReceived(pduCode);
                     result.SourceNumber = ((PduEmsReceived)pdu).SrcAddressValue;
                     // Type-of-address 145 (0x91 in GSM 03.40) marks an international number,
                     // which gets a leading plus, so a source of 4912345 becomes +4912345.
                     if (((PduEmsReceived)pdu).SrcAddressType == 145)
                     {
                        result.SourceNumber = "+" + result.SourceNumber;
                     }

                     result.ReceivedDate = ((PduEmsReceived)pdu).TpScts;

                     // The information elements must be read before the text is decoded below,
                     // because the single-shift language id stored on the parser here feeds the
                     // EMS GSM7 decoder.
                     if (((PduEmsReceived)pdu).Ie != null)
                     {
                        foreach (var infoElem in ((PduEmsReceived)pdu).Ie)
                        {
                           string val = string.Empty;
                           switch (infoElem.Identifier)
                           {
                              case SmsGenericIeType.ConcatenatedShortMessage08:
                              {
                                 val = infoElem.Data;
                                 // The element data is hex text of reference, total and part, two
                                 // characters each; for "A40302" the cluster id is "A4", total
                                 // parts 3 and current part 2.
                                 result.EmsClusterId = val.Substring(0, 2);
                                 result.EmsTotalParts = Convert.ToInt16(val.Substring(2, 2), 16);
                                 result.EmsCurrentPart = Convert.ToInt16(val.Substring(4, 2), 16);
                              }

                              break;

                              case SmsGenericIeType.ConcatenatedShortMessage16:
                              {
                                 val = infoElem.Data;
                                 // A 16-bit reference needs eight hex characters; any other length
                                 // leaves the cluster fields unset and breaks out of this inner
                                 // switch only, so the loop goes on with the next element.
                                 if (val.Length != 8)
                                 {
                                    break;
                                 }

                                 result.EmsClusterId = val.Substring(0, 4);
                                 result.EmsTotalParts = Convert.ToInt16(val.Substring(4, 2), 16);
                                 result.EmsCurrentPart = Convert.ToInt16(val.Substring(6, 2), 16);
                              }

                              break;

                              case SmsGenericIeType.NationalLanguageSingleShift:
                                 {
                                    // The whole element data is read as one hex number and stored
                                    // on the parser as the national language for the EMS 7-bit
                                    // decoder.
                                    val = infoElem.Data;
                                    ((PduEmsReceived)pdu).NationalLanguageId = (SmsGenericLanguageId)(Convert.ToInt16(val, 16));
                                 }

                                 break;

                              default:
                                 break;
                           }
                        }
                     }

                     break;

                  case SmsGenericType.SmsReceived:
                     pdu = new PduSmsReceived(pduCode);
                     result.SourceNumber = ((PduSmsReceived)pdu).SrcAddressValue;
                     if (((PduSmsReceived)pdu).SrcAddressType == 145)
                     {
                        result.SourceNumber = "+" + result.SourceNumber;
                     }

                     result.ReceivedDate = ((PduSmsReceived)pdu).TpScts;
                     result.ServiceCenterNumber = ((PduSmsReceived)pdu).ScAddressValue;
                     result.ReceivedDate = ((PduSmsReceived)pdu).TpScts;
                     break;

                  case SmsGenericType.Unknown:
                     t.WriteTraceLine("UnKnown SMSType received: " + smsType.ToString());
                     break;

                  case SmsGenericType.SmsStatusReport:
                     break;

                  default:
                     t.WriteTraceLine("UnHandled SMSType received: " + smsType.ToString());
                     break;
               }

               PduSmsBase s = pdu;

               //// Handling of reserved value "code" data coding schema
               byte dataCodingScheme = (byte)(s.TpDcs & 0x0C);
               // Bits 2 and 3 of the data coding scheme select the alphabet: TpDcs 0x11 masks to
               // 0x00 and is decoded as GSM7, 0x08 as Unicode, while 0x04 leaves Text null and
               // 0x0C gives an empty string.
               switch (dataCodingScheme)
               {
                  // GSM7
                  case 0x00:
                     if (smsType == SmsGenericType.SmsReceived || smsType == SmsGenericType.SmsStatusReport || smsType == SmsGenericType.SmsSubmit)
                     {
                        result.Text = PduSmsBase.Decode7Bit(s.TpUd, s.TpUdl);
                     }

                     if (smsType == SmsGenericType.EmsReceived || smsType == SmsGenericType.EmsSubmit)
                     {
                        // The EMS decoder is given the header length TpUdhl and the language id
                        // found in the element loop above.
                        result.Text = PduEmsReceived.Decode7Bit(s.TpUd, ((PduEmsReceived)s).TpUdhl, ((PduEmsReceived)s).NationalLanguageId);
                     }

                     break;

                  // 8Bit
                  case 0x04:
                     // NotSupported
                     break;

                  // Unicode
                  case 0x08:
                     result.Text = PduSmsBase.DecodeUnicode(s.TpUd);
                     break;

                  default:
                     result.Text = string.Empty;
                     break;
               }
            }
            catch (Exception ex)
            {
               ex.GetBaseException();
               // Failures are reported in Text together with the original PDU; the other fields
               // keep whatever was filled before the exception.
               result.Text = "Error: " + ex.Message + " +++ PDU: " + pduCode;
            }
         }

         return result;
      }
   }
}
