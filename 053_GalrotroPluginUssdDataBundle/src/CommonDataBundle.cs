/*
 * Base form for the data bundle dialogs, holding the USSD codes, texts and settings they share.
 * Plugin.Execute fills Number, Message, Simu, Plugin and the error-handling settings. It then
 * calls SetUssdNumber, which replaces the three built-in USSD codes with values taken from Number.
 * ReadPaymentType maps the Param of the BuyDataBundle button in the operator profile to a
 * PaymentType. Plugin uses that type to decide whether to buy at once or to poll for the account
 * type first.
 */
using System;
using System.Windows.Forms;
using Galrotro.Data;
using Galrotro.Base.Contracts;
using Galrotro.LogEngine;
using Galrotro.DataAccessor;

namespace Galrotro.Plugin.UssdDataBundle
{
    public class CommonDataBundle : Form
    {
        #region Members
        /// <summary>
        /// These defaults are used until SetUssdNumber overwrites them; PrepaidNumber and
        /// PostpaidNumber have no setter, so SetUssdNumber is the only way to change them.
        /// </summary>
        private string prepaidNumber = "*911*4451#";
        private string postpaidNumber = "*911*4453#";

        #endregion

        #region Properties

        public string PrepaidNumber
            {
            get { return prepaidNumber; }
            }

        public string PostpaidNumber
            {
            get { return postpaidNumber; }
            }

        private string paymentNumber = "*111*504#";
        public string PaymentNumber
            {
            get { return paymentNumber; }
            set{paymentNumber=value;}
            }

        /// <summary>
        /// Pipe-separated list of the prepaid, postpaid and payment USSD codes, in that order, read
        /// by SetUssdNumber; it must be set before that call.
        /// </summary>
        public string Number { get; set; }

        public string Message { get; set; }

        public IL0Plugin Plugin { get; set; }
        
        /// <summary>
        /// <remarks>Only to Ghana USSD data Bundle. For Ghana Testing</remarks>
        /// </summary>
        public bool ReadFromXml { get; set; }

        public string PostpaidAccount
        {
            get { return "Postpaid"; }
        }
        /// <summary>
        /// ReadPaymentType does not test for this value, so a Hybrid param comes back as
        /// PaymentType.Unknown.
        /// </summary>
        public string HybridAccount
        {
            get { return "Hybrid"; }
        }

        public string PrepaidAccount
        {
            get { return "Prepaid"; }
        }

        public string AccountError
        {
            get { return "ERROR"; }
        }

        /// <summary>
        /// The param value that ReadPaymentType maps to PaymentType.Waiting, which makes Plugin
        /// start its polling thread instead of buying.
        /// </summary>
        public string AskForAccount
        {
            get { return "Waiting"; }
        }

        public PaymentType CurrentPaymentType { get; set; }
        #endregion

        public bool SpecialErrrorHandlingRequired { get; set; }
        public string UssdErrorConfigFile { get; set; }
        public string ElementName { get; set; }

        public Simulation Simu { get; set; }

        public String Title
            {
            get { return "Select once-off data bundle"; }
            }

        public String ErrorMessage
            {
            get { return "Data bundle could not be processed properly. \r\nIf this error persists, please contact Support at your mobile network operator.\r\n\r\nSupport information:"; }
            }

        public String ShortErrorMessage
            {
            get { return "Support information:"; }
            }

        public String Link
            {
            get { return "https://www.operator.example/personal/main/login"; }
            }

        public Int32 Timeout
            {
            get { return 30; }
            }

        /// <summary>
        /// Splits Number at '|' and needs exactly three parts, in the order prepaid, postpaid,
        /// payment: "A|B|C" sets prepaidNumber to A, postpaidNumber to B and paymentNumber to C.
        /// Two or four parts, or an empty Number (which gives one part), throw ApplicationException
        /// and leave all three codes unchanged.
        /// </summary>
        public void SetUssdNumber()
        {
            Tracer myTracer = new Tracer();
            string numbers = this.Number;
            string[] tokens = numbers.Split('|');
            if (tokens.Length == 3)
                {
                prepaidNumber = tokens[0];
                postpaidNumber = tokens[1];
                paymentNumber = tokens[2];
                myTracer.WriteTraceLine("*DaBdlU* Phone-prepaid=" + prepaidNumber + ";Phone-postpaid=" + postpaidNumber + ";PaymentType=" + paymentNumber);
                }
            else
                {
                throw new ApplicationException("Invalid number of UssdNumbers in OpcoFile! tokenLength= " + tokens.Length.ToString());
                }
        }

        /// <summary>
        /// Compares the button's Param with ==, which is ordinal and case-sensitive, against the
        /// account strings above; any other value, including "Hybrid", "ERROR" or "prepaid" in
        /// lower case, yields PaymentType.Unknown. The profile is reread on every call, which is
        /// what lets Plugin.Run poll it for a change.
        /// </summary>
        public PaymentType ReadPaymentType()
            {
            const string myName = "BuyDataBundle";
            var currentPaymentType = PaymentType.Unknown;
            if (OpcoSettings.Profile.OpcoButtons[myName].Plugin.Param == PrepaidAccount)
                {
                currentPaymentType = PaymentType.Prepaid;
                }
            else if (OpcoSettings.Profile.OpcoButtons[myName].Plugin.Param == PostpaidAccount)
                {
                currentPaymentType = PaymentType.Postpaid;
                }
            else if (OpcoSettings.Profile.OpcoButtons[myName].Plugin.Param == AskForAccount)
                {
                currentPaymentType = PaymentType.Waiting;
                }
            return currentPaymentType;
            }

        }
}
