/*
 * Turns the device's answer to a SIM select into the library's Sim object. The reply is
 * deserialized into VfQuickStartSIMResponseSelect, rooted at QuickStart. Its SIM.Response.Select
 * holds the identifiers, SIM state, PIN operational state and remaining attempt counts. Convert
 * copies those values and maps them onto CommonObjects.Level0.Sim, translating device states into
 * contract statuses.
 */
using System.Xml.Serialization;
using Quickstartsdk.Level1.Galrotro;

namespace Galrotro.Jalnetia.Quickstartsdk.QuickStartGalrotroApi
{
    [XmlRoot(ElementName = "QuickStart")]
    public class VfQuickStartSIMResponseSelect
    {

        public QuickStartSIM SIM { get; set; }

        [XmlElement]
        public QuickStartError Error { get; set; }

        /// <summary>
        /// Reads SIM.Response.Select without null checks, so the SIM, Response and Select elements
        /// must all be present in the reply.
        /// </summary>
        internal CommonObjects.Level0.Sim Convert()
        {
            // Checked first, so a removed SIM yields null instead of a Sim with empty identifiers
            // and a status.
            if (SIM.Response.Select.SIMstate == QsSimStatus.SimRemoved)
                return null;
            CommonObjects.Level0.Sim res = new CommonObjects.Level0.Sim();
            res.Imsi = SIM.Response.Select.Imsi;
            res.IccId = SIM.Response.Select.Iccid;
            res.Msisdn = SIM.Response.Select.MSISDN;
            res.HomeOpId = SIM.Response.Select.HomeOperatorID;

            QsSimStatus simStatus = SIM.Response.Select.SIMstate;
            // Four device states map to contract statuses. Every other state falls to None;
            // SimRemoved has already returned above.
            switch (simStatus)
            {
                case QsSimStatus.Accessable:
                    {
                        res.Status = Galrotro.Jalnetia.Contracts.JalnetiaSimStatus.Ok;
                        break;
                    }
                case QsSimStatus.PinRequired:
                    {
                        res.Status = Galrotro.Jalnetia.Contracts.JalnetiaSimStatus.Pin;
                        break;
                    }
                case QsSimStatus.PukRequired:
                    {
                        res.Status = Galrotro.Jalnetia.Contracts.JalnetiaSimStatus.Puk;
                        break;
                    }
                case QsSimStatus.SimBlocked:
                    {
                        res.Status = Galrotro.Jalnetia.Contracts.JalnetiaSimStatus.Blocked;
                        break;
                    }
                default:
                    {
                        res.Status = Galrotro.Jalnetia.Contracts.JalnetiaSimStatus.None;
                        break;
                    }
            }
            QsPinOperationalState pinOpenationalState = SIM.Response.Select.PinOperationalState;
            // Only PinEnabled sets RequiresPin; every other operational state clears it.
            if (pinOpenationalState == QsPinOperationalState.PinEnabled)
                res.RequiresPin = true;
            else
                res.RequiresPin = false;
            // Attempt counts are copied as sent; a missing element leaves the int at 0.
            res.PinAttemptsRemaining = SIM.Response.Select.PinRemainingTimes;
            res.PukAttemptsRemaining = SIM.Response.Select.PukRemainingTimes;
            return res;

        }
    }



    public class QuickStartSIMResponseSelect
    {
        [XmlElement]
        public string Imsi { get; set; }

        [XmlElement]
        public string Iccid { get; set; }

        [XmlElement]
        public string MSISDN { get; set; }

        [XmlElement]
        public string HomeOperatorID { get; set; }

        [XmlElement]
        public QsSimStatus SIMstate { get; set; }

        [XmlElement]
        public QsPinOperationalState PinOperationalState { get; set; }

        [XmlElement]
        public int PinRemainingTimes { get; set; }

        [XmlElement]
        public int PukRemainingTimes { get; set; }

        [XmlElement]
        public int UnlockNetworkRemainingTimes { get; set; }

        [XmlElement]
        public int UnlockNetworkMaxTimes { get; set; }
    }
}
