using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Xml.Serialization;
using Galrotro.Base.Contracts;
using Galrotro.Common;
using Galrotro.LogEngine;

namespace Galrotro.Platform
{
    /// <summary>
    /// The is an mechanism to send an OutUssd in order to rise the Network Input Limit.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class OutUssdDef
    {
        /// <summary>
        /// Enable the use of OutUssd - allow send OutUssd and process incoming ussd response for such request
        /// </summary>
        [XmlAttribute("Enabled")]
        public bool Enabled { get; set; }

        /// <summary>
        /// Define in which situation to use OutUssd
        /// </summary>
        [XmlAttribute("SendWhen")]
        public L0Hotspot SendWhen { get; set; }

        /// <summary>
        /// The number to which the OutUssd is sent
        /// </summary>
        [XmlAttribute("Number")]
        public string Number { get; set; }
        
        /// <summary>
        /// Specify whether to send Error Notification to the number specify in case did not receive Success
        /// or Failure notification after sending OutUssd
        /// </summary>
        [XmlAttribute("ReportError")]
        public bool ReportError { get; set; }

        /// <summary>
        /// The message sent using OutUssd
        /// </summary>
        [XmlAttribute("Msg")]
        public string Msg { get; set; }

        /// <summary>
        /// Defaults keep the message switched off until it is configured. Number and Msg start
        /// empty rather than null, so ToString never prints null for them.
        /// </summary>
        public OutUssdDef()
        {
            Enabled = false;
            Msg = string.Empty;
            Number = string.Empty;
            // Error reporting is on by default, so enabling the message alone also reports a
            // missing Success or Failure notification.
            ReportError = true;
            SendWhen = L0Hotspot.Registered;
        }

        public override string ToString()
        {
            // Number and Msg are joined by a hyphen, so Number "100" with Msg "x" shows as
            // To=100-x.
            return
                string.Format("OutUssd Enabled={0};SendWhen={1};To={2}-{3};RepErr={4}",
                              FormatHandler.TF(Enabled), SendWhen, Number, Msg, FormatHandler.TF(ReportError));
        }
    }
}
