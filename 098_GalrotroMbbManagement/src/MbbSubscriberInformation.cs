/*
 * Copies the SIM's subscriber id, ICCID and own telephone numbers out of the mobile broadband API
 * into plain strings and a string array.
 */
using System;
using MbnApi;

namespace Galrotro.MbbManagement
{
    /// <summary>
    /// Subscriber data of the SIM: IMSI (SubscriberId), ICCID and own numbers.
    /// </summary>
    public class MbbSubscriberInformation
    {
        public MbbSubscriberInformation()
        {
            this.SubscriberId = string.Empty;
            this.SimIccId = string.Empty;
            this.TelephoneNumbers = new string[0];
        }

        internal void SetSubscriberInformation(IMbnSubscriberInformation info)
        {
            this.SubscriberId = info.SubscriberID;
            this.SimIccId = info.SimIccID;
            // The numbers arrive as an untyped Array. A null array gives an empty list, and each
            // element is cast to string, so an element of any other type makes the cast throw.
            Array numbers = info.TelephoneNumbers;
            this.TelephoneNumbers = new string[numbers == null ? 0 : numbers.Length];
            for (int i = 0; i < this.TelephoneNumbers.Length; i++)
            {
                this.TelephoneNumbers[i] = (string)numbers.GetValue(i);
            }
        }

        public string SubscriberId { get; private set; }
        public string SimIccId { get; private set; }
        public string[] TelephoneNumbers { get; private set; }
    }
}
