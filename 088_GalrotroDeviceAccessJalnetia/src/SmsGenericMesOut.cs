/*
 * Builds one outgoing plain-text SMS: the constructor stores the SMSC, recipient and text, then
 * immediately serializes them into a single encoded record in PduData. Encoding errors are logged
 * rather than thrown.
 */
using System;
using System.Diagnostics;
using Galrotro.LogEngine;

namespace Galrotro.DeviceAccess.Jalnetia
{
    internal class SmsGenericMesOut : ISmsGenericOut
    {
        private readonly Logger logger;

        #region Constructors

        internal SmsGenericMesOut(string smsc, string recipient, string messageText)
        {
            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Jalnetia, "SmsGenericMesOut");
            SmscNumber = smsc;
            RecipientNumber = recipient;
            MessageText = messageText;
            // Exactly one slot, whatever the text length; EncodeSms fills it, so the array must
            // exist first.
            PduData = new ISmsGenericPduData[1];
            EncodeSms();
        }

        #endregion

        #region ISmsGeneric members

        public ISmsGenericPduData[] PduData { get; private set; }

        #endregion

        #region Private methods

        private string RecipientNumber { get; set; }

        private string MessageText { get; set; }

        private string SmscNumber { get; set; }

        private void EncodeSms()
        {
            try
            {
                // Date is today's date at midnight, formatted with the current culture.
                FakePdu fakePdu = new FakePdu
                {
                    Date = DateTime.Today.ToString(),
                    Content = MessageText,
                    Smsc = SmscNumber,
                    Phone = RecipientNumber
                };

                // Length counts the characters of the message text, not of the encoded string.
                SmsGenericPduData pdudata = new SmsGenericPduData
                {
                    Length = MessageText.Length,
                    PduString = FakePdu.ConvertToString(fakePdu)
                };
                PduData[0] = pdudata;
            }
            catch (Exception e)
            {
                // After a failure, such as a null MessageText, PduData[0] stays null and the
                // object is still returned.
                logger.Log(TraceLevel.Error, e, "EncodeSms");
            }
        }

        #endregion
    }
}
