using System;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.MbbManagement.Sms;

namespace Galrotro.DeviceAccess.Jalnetia
{
    /// <summary>
    /// Decodes a received PDU into an SmsBaseInfo; a PDU that cannot be read gives an error text
    /// instead of an exception.
    /// </summary>
    internal static class PduDecoder
    {
        /// <summary>
        /// Address type 145 marks an international number, which gets a "+" prefix.
        /// </summary>
        private const int InternationalFormat = 145;

        internal static SmsBaseInfo Decode(string pduCode)
        {
            SmsBaseInfo result = new SmsBaseInfo();

            try
            {
                MbbPduSmsReceived pdu = null;
                SmsGenericType smsType = (SmsGenericType)MbbPduSmsBase.GetSmsType(pduCode);
                result.Type = smsType;

                switch (smsType)
                {
                    case SmsGenericType.EmsReceived:
                        MbbPduEmsReceived ems = new MbbPduEmsReceived(pduCode);
                        pdu = ems;

                        foreach (MbbPduEmsReceived.InfoElem infoElem in ems.Ie)
                        {
                            switch (infoElem.Identifier)
                            {
                                // Reference, total and part: "0A0302" gives cluster "0A", 3 parts, part 2.
                                case MbbSmsIeType.ConcatenatedShortMessage08:
                                    result.EmsClusterId = infoElem.Data.Substring(0, 2);
                                    result.EmsTotalParts = Convert.ToInt16(infoElem.Data.Substring(2, 2), 16);
                                    result.EmsCurrentPart = Convert.ToInt16(infoElem.Data.Substring(4, 2), 16);
                                    break;

                                // The 16-bit reference takes four hex digits; other lengths are skipped.
                                case MbbSmsIeType.ConcatenatedShortMessage16:
                                    if (infoElem.Data.Length == 8)
                                    {
                                        result.EmsClusterId = infoElem.Data.Substring(0, 4);
                                        result.EmsTotalParts = Convert.ToInt16(infoElem.Data.Substring(4, 2), 16);
                                        result.EmsCurrentPart = Convert.ToInt16(infoElem.Data.Substring(6, 2), 16);
                                    }
                                    break;

                                case MbbSmsIeType.NationalLanguageSingleShift:
                                    ems.NationalLanguageId = (MbbSmsLanguageId)Convert.ToInt16(infoElem.Data, 16);
                                    break;
                            }
                        }
                        break;

                    case SmsGenericType.SmsReceived:
                        pdu = new MbbPduSmsReceived(pduCode);
                        break;
                }

                // Submit, status report and unknown types carry no received message, so the
                // reads below throw and the catch fills in the text.
                result.SourceNumber = pdu.SrcAddressValue;
                if (pdu.SrcAddressType == InternationalFormat)
                {
                    result.SourceNumber = "+" + result.SourceNumber;
                }

                result.ReceivedDate = pdu.TpScts;
                result.ServiceCenterNumber = pdu.ScAddressValue;
                result.MessageClass = ToMessageClass(pdu.TpDcs);

                MbbPduEmsReceived emsPdu = pdu as MbbPduEmsReceived;
                switch (pdu.TpDcs & 0x0C)
                {
                    // GSM 7-bit: a concatenated part skips its header and uses the language shift.
                    case 0x00:
                        result.Text = (emsPdu == null)
                            ? MbbPduSmsBase.Decode7Bit(pdu.TpUd, pdu.TpUdl)
                            : MbbPduEmsReceived.Decode7Bit(pdu.TpUd, emsPdu.TpUdhl, emsPdu.NationalLanguageId);
                        break;

                    // UCS2, after the header of a concatenated part.
                    case 0x08:
                        result.Text = (emsPdu == null)
                            ? MbbPduSmsBase.DecodeUnicode(pdu.TpUd)
                            : MbbPduSmsBase.DecodeUnicode(pdu.TpUd.Substring((emsPdu.TpUdhl + 1) * 2));
                        break;

                    // 8-bit data is not shown as text.
                    default:
                        result.Text = string.Empty;
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any failure is put into the text together with the raw data.
                result.Text = "Error: " + ex.Message + " +++ PDU: " + pduCode;
            }

            return result;
        }

        /// <summary>
        /// The class of the data coding scheme: bits 1-0 when bit 4 marks it present (general
        /// coding group) or in the 0xF0 group; None otherwise.
        /// </summary>
        private static L1SmsMessageClass ToMessageClass(int dataCodingScheme)
        {
            bool classPresent = ((dataCodingScheme & 0xC0) == 0x00 && (dataCodingScheme & 0x10) != 0)
                || ((dataCodingScheme & 0xF0) == 0xF0);
            if (!classPresent)
            {
                return L1SmsMessageClass.None;
            }

            switch (dataCodingScheme & 0x03)
            {
                case 0:
                    return L1SmsMessageClass.Class0;
                case 1:
                    return L1SmsMessageClass.Class1;
                case 2:
                    return L1SmsMessageClass.Class2;
                default:
                    return L1SmsMessageClass.Class3;
            }
        }
    }
}
