/*
 * Picks the inbound or outbound SMS implementation by the pdu flag: true gives the PDU-encoded
 * classes, and false gives the plain-text ones. Outbound objects encode in their constructors, and
 * inbound objects decode when PduData is assigned, so the returned object is already filled in.
 */
using Galrotro.DeviceAccess.Contracts;

namespace Galrotro.DeviceAccess.Jalnetia
{
    internal class SmsGenericFactory
    {
        #region Public Methods

        internal static ISmsGenericOut GetSmsOut(bool pdu, string smsc, string recipient, string messageText, L1SmsMessageClass msgClass)
        {
            ISmsGenericOut result;

            if (pdu)
            {
                result = new SmsGenericPduOut(smsc, recipient, messageText, msgClass);
            }
            else
            {
                // msgClass is not used on the plain-text path.
                result = new SmsGenericMesOut(smsc, recipient, messageText);
            }

            return result;
        }

        internal static ISmsGenericIn GetSmsIn(bool pdu, string encodedData, SmsGenericStatus status, int index)
        {
            ISmsGenericIn result;

            if (pdu)
            {
                // PduData is listed first, so decoding has run before Status and DeviceIndex are
                // assigned; neither decoder touches those two.
                result = new SmsGenericPduIn
                {
                    PduData = encodedData,
                    Status = status,
                    DeviceIndex = index
                };
            }
            else
            {
                result = new SmsGenericMesIn
                {
                    PduData = encodedData,
                    Status = status,
                    DeviceIndex = index
                };
            }

            return result;
        }

        #endregion
    }
}
