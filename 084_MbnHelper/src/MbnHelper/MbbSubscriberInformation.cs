using System;
using MbnApi;

namespace MbnHelper
{
    /// <summary>
    /// Subscriber data of the SIM as read from IMbnSubscriberInformation.
    /// </summary>
    internal class MbbSubscriberInformation
    {
        internal void SetSubscriberInformation(IMbnSubscriberInformation subscriberInformation)
        {
            this.SubscriberId = subscriberInformation.SubscriberID;
            this.SimIccId = subscriberInformation.SimIccID;

            // The numbers come as an array of strings, which may be empty.
            Array numbers = subscriberInformation.TelephoneNumbers;
            if (numbers == null)
            {
                this.TelephoneNumbers = null;
            }
            else
            {
                this.TelephoneNumbers = new string[numbers.Length];
                numbers.CopyTo(this.TelephoneNumbers, 0);
            }
        }

        public string SubscriberId
        {
            get;
            private set;
        }

        public string SimIccId
        {
            get;
            private set;
        }

        public string[] TelephoneNumbers
        {
            get;
            private set;
        }
    }
}
