#region Using Directives

using System.Xml.Serialization;
using Galrotro.Jalnetia.Quickstartsdk.Internal;
using Galrotro.Jalnetia.Contracts;

#endregion

namespace Galrotro.Jalnetia.Quickstartsdk.Galvorio
{
    /// <summary> This class corresponds to the class SIMStatus.
    /// </summary>
    [XmlRootAttribute(ElementName="response")]
    public class SimState
    {
        /// <summary>
        /// Not part of the XML payload; the caller must set it before Convert, which reads ICCID,
        /// IMSI and MSISDN from it and throws if it is null.
        /// </summary>
        internal QuickStartDeviceData deviceData{get;set;}

        /// <summary> The state of the sim card, a string representing the corresponding Hello enum JalnetiaSimStatus
        /// </summary>
        [XmlElementAttribute(ElementName="SimState")] public string State{get;set;}

        /// <summary>
        /// Element names default to the property names, so renaming any of these properties changes
        /// the XML they bind to.
        /// </summary>
        [XmlElementAttribute] public string PinOptState{get;set;}
        [XmlElementAttribute] public string SimPinTimes{get;set;}
        [XmlElementAttribute] public string SimPukTimes{get;set;}

        /// <summary> Maps the information relating to a SIM card in the format recommended by the SDK Object. 
        /// </summary>
        /// <returns>QuickStartSimStatus with the info relating to a SIM card.</returns>
        internal QsSimData Convert()
        {
            QsSimData qsSimData = new QsSimData();

            // PinState keeps its default unless the status is PinRequired, so every other status
            // reports the default (PinDisabled when that is the enum's zero value).
            qsSimData.State = GetSimStatus(State);

            // If sim card is PIN locked
            if (qsSimData.State == JalnetiaSimStatus.PinRequired)
            {
                // this is the only case where we can assume "PinEnabled" state. All the others will end up in "PinDisabled".

                qsSimData.PinState = QsPinOperationalState.PinEnabled;
            }
            
            // SimPinTimes.
            qsSimData.PinAttemptsRemaining = CommonFunctions.ConvertToInt(this.SimPinTimes);

            // SimPukTimes.
            qsSimData.PukAttemptsRemaining = CommonFunctions.ConvertToInt(this.SimPukTimes);

            // RequiresPin.
            qsSimData.RequiresPin = GetReqiresPin(State);

            // Iccid.
            qsSimData.Iccid = this.deviceData.ICCID;

            // Imsi.
            qsSimData.Imsi = this.deviceData.IMSI;

            // HomeOperatorID. 
            if (!string.IsNullOrEmpty(this.deviceData.IMSI))
            {
                // Takes the first five IMSI digits as the home operator ID, so "21407..." gives
                // "21407". An IMSI shorter than five characters throws
                // ArgumentOutOfRangeException.
                qsSimData.HomeOperatorID = this.deviceData.IMSI.Substring(0, 5);
            }

            // PhoneNumber.
            qsSimData.MSISDN = this.deviceData.Msisdn;

            // Return the correctly setted QuickStartSimStatus.
            return qsSimData;
        }

        /// <summary>
        /// Maps the raw PIN operation code to PinOpState; any value other than 256, 258 or 259,
        /// null included, gives Unknown.
        /// </summary>
        private static PinOpState GetPinOpState(string p)
        {
            PinOpState state = PinOpState.Unknown;

            switch (p)
            {
                case "256":
                    state = PinOpState.PinFailed;
                    break;
                case "258":
                    state = PinOpState.PinDisabled;
                    break;
                case "259":
                    state = PinOpState.PinValidate;
                    break;
            }

            return state;
        }
        /// <summary> Gets if is required authentication to operate with SIM card.
        /// </summary>
        private static bool GetReqiresPin(string data)
        {
            bool retVal;

            // Throws NullReferenceException when the response has no SimState element. Every code
            // except "257" counts as requiring a PIN, so an unknown or missing state is treated as
            // requiring one.
            if (data.Equals("257"))
            {
                retVal = false;
            }
            else
            {
                retVal = true;
            }

            return retVal;
        }

        /// <summary> Gets the status of sim card a Hello enum JalnetiaSimStatus representing its current status. .
        /// </summary>
        /// <returns>Gets the status of sim card in the format recommended by the Hello API</returns>
        private static JalnetiaSimStatus GetSimStatus(string statStr)
        {
            // Codes not listed here, null included, give Unknown.
            JalnetiaSimStatus retVal = 0;

            switch (statStr)
            {
                case "257":
                    retVal = JalnetiaSimStatus.Accessible;
                    break;
                case "260":
                    retVal = JalnetiaSimStatus.PinRequired;
                    break;
                case "261":
                    retVal = JalnetiaSimStatus.NotInserted;
                    break;
                default:
                retVal = JalnetiaSimStatus.Unknown;
                    break;
            }

            return retVal;
        }
    }
}
