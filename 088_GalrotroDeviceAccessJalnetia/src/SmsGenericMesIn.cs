/*
 * Represents one received plain-text SMS: assigning PduData stores the string and immediately
 * parses it into text, sender and service-centre time. The parsed properties hold the last
 * successful parse, and Status starts as New until the caller assigns it. The device index list it
 * reports holds only the single slot this message occupies.
 */
using System;
using System.Collections.Generic;
using Galrotro.DeviceAccess.Contracts;

namespace Galrotro.DeviceAccess.Jalnetia
{
    internal class SmsGenericMesIn : ISmsGenericIn, IL1ReceivedSmsInfo
    {
        private string encodedData;

        #region Constructors

        internal SmsGenericMesIn()
        {
            Status = SmsGenericStatus.New;
        }

        #endregion

        #region ISmsGeneric members + aditionals

        public string PduData
        {
            get
            {
                return encodedData;
            }
            internal set
            {
                encodedData = value;
                // Decoding runs on every assignment, so reassigning PduData refreshes the parsed
                // properties.
                PduDecode();
            }
        }

        public DateTime TpServiceCentreTimeStamp { get; private set; }

        public bool Delivered { get; set; }

        public int DeviceIndex { get; internal set; }

        /// <summary>
        /// Plain-text messages carry no class, so this is always None.
        /// </summary>
        public L1SmsMessageClass MsgClass {
            get
            {
                return L1SmsMessageClass.None;
            }
        }

        public void GetDeviceIndexes(IList<int> deviceIndexes)
        {
            if (deviceIndexes == null)
            {
                throw new ArgumentNullException("deviceIndexes");
            }

            // The caller's list is emptied first, so after the call it holds exactly one entry.
            deviceIndexes.Clear();
            deviceIndexes.Add(DeviceIndex);
        }

        #endregion

        #region IL1ReceivedSmsInfo

        public string MessageText { get; private set; }

        public string SenderNumber { get; private set; }

        public SmsGenericStatus Status { get; internal set; }

        #endregion

        private void PduDecode()
        {
            FakePdu fakePdu = FakePdu.ConvertFromString(encodedData);

            // When the string can't be converted, the earlier parsed values stay; on a first
            // assignment they remain null and DateTime.MinValue.
            if (fakePdu == null)
            {
                return;
            }

            MessageText = fakePdu.Content;
            SenderNumber = fakePdu.Phone;
            DateTime date;
            // An unparseable date falls back to the local time at decoding, not the service-centre
            // time.
            if (!DateTime.TryParse(fakePdu.Date, out date))
            {
                date = DateTime.Now;
            }
            TpServiceCentreTimeStamp = date;
        }
    }
}
