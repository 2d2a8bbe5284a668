/*
 * Turns a PDU hex string into an MbbSmsBaseInfo holding sender, service centre, timestamp, text
 * and concatenation details. Decode asks MbbPduSmsBase for the message type, builds the matching
 * parsed PDU object and copies its address and time fields. It then decodes the user data as 7-bit
 * or Unicode, depending on the data coding scheme. Any exception inside is caught and turned into
 * an error text, so Decode returns a value instead of throwing.
 */
using System;

namespace Galrotro.MbbManagement.Sms
{
    internal class MbbPduDecoder
    {
        /// <summary>
        /// Simple constructor
        /// </summary>
        public MbbPduDecoder(string pduCode)
        {
            Decode(pduCode);
        }

        /// <summary>
        /// Gets a structured object with all data codified on the Pdu string
        /// </summary>
        public static MbbSmsBaseInfo Decode(string pduCode)
        {
            MbbSmsBaseInfo ret = new MbbSmsBaseInfo();
            try
            {
                object pduSms = null;

                // Type is set before parsing, so it survives in the result even when a later step
                // throws.
                MbbSmsType smsType = MbbPduSmsBase.GetSmsType(pduCode);
                ret.Type = smsType;

                switch (smsType)
                {
                    case MbbSmsType.EMS_RECEIVED:
                        pduSms = new Sms.MbbPduEmsReceived(pduCode);
                        ret.SourceNumber = ((Sms.MbbPduEmsReceived)pduSms).SrcAddressValue;
                        // When the source address type is 145, the number is given a leading '+';
                        // e.g. value "123456" with type 145 becomes "+123456".
                        if (((Sms.MbbPduEmsReceived)pduSms).SrcAddressType == 145)
                        {
                            ret.SourceNumber = "+" + ret.SourceNumber;
                        }
                        ret.ReceivedDate = ((Sms.MbbPduEmsReceived)pduSms).TpScts;

                        // The information elements are read before the text is decoded, because
                        // the single-shift language id stored here is passed to the EMS 7-bit
                        // decoder below.
                        if (((Sms.MbbPduEmsReceived)pduSms).Ie != null)
                        {
                            foreach (Sms.MbbPduEmsReceived.InfoElem information in ((Sms.MbbPduEmsReceived)pduSms).Ie)
                            {
                                string data = string.Empty;

                                switch (information.Identifier)
                                {
                                    case MbbSmsIeType.NationalLanguageSingleShift:
                                        // The element data is read as hex; e.g. "0A" gives
                                        // language id 10.
                                        data = information.Data;
                                        ((Sms.MbbPduEmsReceived)pduSms).NationalLanguageId = (MbbSmsLanguageId)Convert.ToInt16(data, 16);
                                        break;

                                    case MbbSmsIeType.NationalLanguageLockingShift:
                                        break;

                                    case MbbSmsIeType.ConcatenatedShortMessage08:
                                        data = information.Data;
                                        // The data is three hex bytes: cluster reference, total
                                        // parts, current part. For example, "A30302" gives cluster
                                        // "A3", 3 parts, part 2. Shorter data makes Substring
                                        // throw, which ends in the error text.
                                        ret.EmsClusterId = data.Substring(0, 2);
                                        ret.EmsTotalParts = Convert.ToInt16(data.Substring(2, 2), 16);
                                        ret.EmsCurrentPart = Convert.ToInt16(data.Substring(4, 2), 16);
                                        break;

                                    case MbbSmsIeType.ConcatenatedShortMessage16:
                                        data = information.Data;
                                        // The 16-bit form needs exactly eight hex characters: a
                                        // two-byte reference, then total and current part. For
                                        // example, "12340302" gives cluster "1234", 3 parts, part
                                        // 2. Any other length is skipped, leaving the
                                        // concatenation fields unset.
                                        if (data.Length == 8)
                                        {
                                            ret.EmsClusterId = data.Substring(0, 4);
                                            ret.EmsTotalParts = Convert.ToInt16(data.Substring(4, 2), 16);
                                            ret.EmsCurrentPart = Convert.ToInt16(data.Substring(6, 2), 16);
                                        }
                                        break;
                                }
                            }
                        }
                        break;

                    case MbbSmsType.SMS_RECEIVED:
                        pduSms = new Sms.MbbPduSmsReceived(pduCode);
                        ret.SourceNumber = ((Sms.MbbPduSmsReceived)pduSms).SrcAddressValue;
                        if (((Sms.MbbPduSmsReceived)pduSms).SrcAddressType == 145)
                        {
                            ret.SourceNumber = "+" + ret.SourceNumber;
                        }
                        ret.ReceivedDate = ((Sms.MbbPduSmsReceived)pduSms).TpScts;
                        // Only a plain received SMS fills the service centre number; EMS results
                        // leave it null.
                        ret.ServiceCenterNumber = ((Sms.MbbPduSmsReceived)pduSms).ScAddressValue;
                        ret.ReceivedDate = ((Sms.MbbPduSmsReceived)pduSms).TpScts;
                        break;

                    case MbbSmsType.SMS_SUBMIT:
                        break;

                    case MbbSmsType.SMS_STATUS_REPORT:
                        break;

                    case MbbSmsType.EMS_SUBMIT:
                        break;

                    case MbbSmsType.Unknown:

                        break;
                }

                MbbPduSmsBase sms = (Sms.MbbPduSmsBase)pduSms;

                // A data coding scheme of 0 selects the 7-bit decoders; any other value goes to
                // DecodeUnicode.
                if (sms.TpDcs == 0)
                {
                    if (smsType == MbbSmsType.SMS_RECEIVED || smsType == MbbSmsType.SMS_STATUS_REPORT || smsType == MbbSmsType.SMS_SUBMIT)
                    {
                        ret.Text = MbbPduSmsBase.Decode7Bit(sms.TpUd, sms.TpUdl);
                    }
                    if (smsType == MbbSmsType.EMS_RECEIVED || smsType == MbbSmsType.EMS_SUBMIT)
                    {
                        Sms.MbbPduEmsReceived subSms = (Sms.MbbPduEmsReceived)sms;
                        // The EMS decoder also gets the header length and the language id taken
                        // from the information elements above.
                        ret.Text = MbbPduEmsReceived.Decode7Bit(sms.TpUd, subSms.TpUdhl, subSms.NationalLanguageId);
                    }
                }
                else
                {
                    // UNICODE or 8 BIT 
                    ret.Text = MbbPduSmsBase.DecodeUnicode(sms.TpUd);
                }
            }
            catch (Exception ex)
            {
                Exception baseEx = ex.GetBaseException();
                // The exception message and the full PDU go into Text, so the caller sees the
                // failure in the result. Fields set before the failure are kept.
                ret.Text = "Error: " + ex.Message + " +++ PDU: " + pduCode;
            }

            return ret;
        }

        /// <summary>
        /// Result value returned by Decode. Fields not reached for a given type keep their
        /// defaults, such as null strings and zero part counts.
        /// </summary>
        public struct MbbSmsBaseInfo
        {
            public string SourceNumber;
            public string DestinationNumber;
            public DateTime ReceivedDate;
            public string ServiceCenterNumber;
            public string Text;

            public MbbSmsType Type;
            /// <summary>
            /// Part counts stay zero and EmsClusterId null unless a concatenation element was
            /// decoded.
            /// </summary>
            public int EmsTotalParts;
            public int EmsCurrentPart;
            public string EmsClusterId;
        }
    }
}
