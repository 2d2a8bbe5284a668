/*
 * A read-only snapshot of one SIM card, built by Mobile's mapper. The PIN and PUK methods forward
 * to Mobile.QualaliaApi.ICS, so they need a successful Mobile.GetApi first, and they leave this
 * object's fields as they were. Read Mobile.Sims again to see the new state.
 */
using System;
using QUALALIA;
using Galrotro.MisaliaApi.Contracts;


namespace Galrotro.MisaliaApi
{
    public class Sim : Contracts.ISim
    {
        public Sim() { }

        public Sim(
            string homeOpId,
            string iccId,
            string imsi,
            bool isCurrent,
            string marketSegment,
            string ownNumber,
            SimSecurity simSecurity,
            bool subscribed,
            DateTime subscriptionTested,
            TFU ultraCard )
        {
            HomeOpId = homeOpId;
            IccId = iccId;
            IMSI = imsi;
            IsCurrent = isCurrent;
            MarketSegment = marketSegment;
            OwnNumber = ownNumber;
            SimSecurity = simSecurity;
            Subscribed = subscribed;
            SubscriptionTested = subscriptionTested;
            UltraCard = ultraCard;
        }

        #region ISim Members

        /// <summary>
        /// Private setters: values are fixed at construction, and only the constructor sets them.
        /// </summary>
        public string HomeOpId { get; private set; }
        public string IccId { get; private set; }
        public string IMSI { get; private set; }
        public bool IsCurrent { get; private set; }
        public string MarketSegment { get; private set; }
        public string OwnNumber { get; private set; }
        public SimSecurity SimSecurity { get; private set; }
        public bool Subscribed { get; private set; }
        public DateTime SubscriptionTested { get; private set; }
        public TFU UltraCard { get; private set; }

        public void SetPin(string pin)
        {
            Mobile.QualaliaApi.ICS.EnterPin(pin);
        }
        public void SetPuk(string puk, string pin)
        {
            Mobile.QualaliaApi.ICS.EnterPuk(puk, pin);
        }
        public bool SetIsPinRequested(string pin, bool request)
        {
            // Returns the backend's own result and does not change this object's state.
            return Mobile.QualaliaApi.ICS.SetIsPinRequested(pin, request);
        }
        public bool ChangePin(string oldPin,string newPin)
        {
            return Mobile.QualaliaApi.ICS.ChangePin(oldPin, newPin);
        }
        public void SetSavePin(bool savePin)
        {
            Mobile.QualaliaApi.ICS.SetSavePin(savePin);
        }
        
        public override string ToString()
        {
            string sub = ";Subscribed=" + Subscribed;
            // The time is added only when SubscriptionTested was set, i.e. is not
            // DateTime.MinValue.
            if (SubscriptionTested != DateTime.MinValue) sub += " at " + SubscriptionTested;
            // The mapper always supplies TFU.Unknown, so mapped SIMs always show the UltraCard
            // part.
            if (UltraCard != Contracts.TFU.None) sub += "; UltraCard=" + UltraCard;
            // For example: "IccId=1;IMSI=2;Op=3;Curr=True;OwnNb=4;Sec=PIN;MS=5;Subscribed=False;
            // UltraCard=Unknown".
            return "IccId=" + IccId +
                ";IMSI=" + IMSI +
                ";Op=" + HomeOpId +
                ";Curr=" + IsCurrent +
                ";OwnNb=" + OwnNumber +
                ";Sec=" + SimSecurity +
                ";MS=" + MarketSegment +
                sub;
        }

        #endregion

    }
}
