/*
 * Holds the USSD strings and response patterns for the Ultra Card feature and classifies a USSD
 * response against them. The Option property records which request is outstanding, either a status
 * request or a request, and IsResponse reads the reply only in that state. A decisive match writes
 * True or False to the current SIM's UltraCard flag and resets Option to None, so each reply is
 * consumed once. Unmatched replies leave Option unchanged and return null.
 */
using System;
using Galrotro.LogEngine;
using System.Xml.Serialization;
using System.ComponentModel;
using Galrotro.Common;
using Galrotro.Base.Win32;

namespace Galrotro.Data
{
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [Serializable]
    public class UltraCardDef
    {
        /// <summary>
        /// Ultra Card feature enabled
        /// </summary>
        [XmlAttribute]
        public bool Enabled { get; set; }

        /// <summary>
        /// USSD to activate Ultra Card feature
        /// </summary>
        [XmlAttribute]
        public string Activate { get; set; }

        /// <summary>
        /// USSD to get status of Ultra Card feature
        /// </summary>
        [XmlAttribute]
        public string Status { get; set; }

        /// <summary>
        /// Timeout to wait until master response is available
        /// </summary>
        [XmlAttribute]
        public int Timeout { get; set; }

        /// <summary>
        /// Pattern to request (e82) master response is available
        /// </summary>
        [XmlAttribute]
        public string RequestMaster { get; set; }

        /// <summary>
        /// Pattern to request (e90) master response is not available
        /// </summary>
        [XmlAttribute]
        public string RequestSlave { get; set; }

        /// <summary>
        /// Pattern to set card as master (ok)
        /// </summary>
        [XmlAttribute]
        public string SetMaster { get; set; }

        /// <summary>
        /// Pattern to set card as master but ussd handling as slave card (fail)
        /// </summary>
        [XmlAttribute]
        public string ActivateForSmsError { get; set; }

        /// <summary>
        /// info to do only one ussd
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public USSD Option { get; set; }

        /// <summary>
        /// Pattern and USSD strings default to empty, and Option starts as None, so IsResponse
        /// returns null until a caller sets a request option.
        /// </summary>
        public UltraCardDef()
        {
            Activate = string.Empty;
            Status = string.Empty;
            RequestMaster = string.Empty;
            RequestSlave = string.Empty;
            SetMaster = string.Empty;
            ActivateForSmsError = string.Empty;
            Timeout = 30;
            Option = USSD.None;
        }

        /// <summary>
        /// This gives two lines: the feature state, USSD strings and Option first, then the four
        /// patterns and the Timeout.
        /// </summary>
        public override string ToString()
        {
            string r = string.Format("UltraCard  {0} Activate={1} Status={2} Option={3}",
                FormatHandler.TF(Enabled),
                Activate,
                Status,
                Option);
            r += Environment.NewLine +
                string.Format("Pattern Master|Slave|Set={0}|{1}|{2}{3} Timeout={4}",
                RequestMaster, RequestSlave, SetMaster, ActivateForSmsError, Timeout.ToString());
            return r;
        }

        /// <returns>null if not a response otherwise InUssdDef</returns>
        /// <exception cref="ArgumentNullException">message is empty or null</exception>
        /// <exception cref="ArgumentNullException">mcp is null</exception>
        public InUssdDef IsResponse(string message, MobileConnectProfile mcp)
        {
            if (mcp == null)
            {
                throw new ArgumentNullException("mcp");
            }
            if (string.IsNullOrEmpty(message))
            {
                throw new ArgumentNullException("message");
            }
            using (Tracer tracer = new Tracer(Option))
            {
                try
                {
                    // Without a current SIM there is nowhere to store the result, so the reply is
                    // ignored and Option keeps its value.
                    SimCard sc = mcp.Sims.Current;
                    if (sc == null)
                    {
                        tracer.WriteTraceLine("No current SIM!");
                        return null;
                    }
                    // Only the two request states are evaluated. With Option None or any other
                    // value, the method falls through and returns null.
                    switch (Option)
                    {
                        case USSD.UltraCardStatusRequest:
                            // For a status request, a SetMaster match marks the SIM True and an
                            // ActivateForSmsError match marks it False.
                            switch (IsSetMaster(message))
                            {
                                // An unmatched reply returns null and keeps Option, so a later
                                // reply can still complete the status request.
                                case TFU.Undefined:									
									break;
                                case TFU.False:
                                    sc.UltraCard = TFU.False;
                                    return SetUltraCardFound(tracer, "Status: UltraCard=False");
                                case TFU.True:
                                    sc.UltraCard = TFU.True;
                                    return SetUltraCardFound(tracer, "Status: UltraCard=True");
                            }
                            break;

                        case USSD.UltraCardRequest:
                            switch (IsRequestMaster(message))
                            {
                                case TFU.Undefined:									
									break;
                                case TFU.False:
                                     // The raw reply is shown to the user with the
                                     // RequestNoUltraCard message before the SIM is marked False.
                                     Utilities.ShowMessage(Galrotro.Base.Contracts.MessageID.RequestNoUltraCard, message);
                                    sc.UltraCard = TFU.False;
                                    return SetUltraCardFound(tracer, "Status: UltraCard=False");
                                case TFU.True:                                    
                                    sc.UltraCard = TFU.True;
                                    return SetUltraCardFound(tracer, "Status: UltraCard=True");
                            }
                            break;
                    }
                    return null;
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex);
                    return null;
                }
            }
        }

        /// <summary>
        /// Resetting Option to None ends the pending request, so later replies are ignored. The
        /// returned InUssdDef is default-constructed and only signals that the reply was handled.
        /// The id is used just for the trace.
        /// </summary>
        private InUssdDef SetUltraCardFound(Tracer tracer, string id)
        {
            tracer.WriteTraceLine("SetUltraCardFound: " + id);
            Option = USSD.None;
            InUssdDef i = new InUssdDef();
            return i;
        }
        /// <summary>
        /// RequestMaster is tested before RequestSlave, so a reply matching both counts as True. A
        /// reply matching neither gives Undefined.
        /// </summary>
        private TFU IsRequestMaster(string result)
        {
            TFU _tFU = TFU.Undefined;
            using (Tracer tracer = new Tracer())
            {
                try
                {
                    if (Utilities.Match(RequestMaster, result))
                    {
                        _tFU = TFU.True;
                    }
                    else if (Utilities.Match(RequestSlave, result))
                    {
                        _tFU = TFU.False;
                    }
                    tracer.WriteTraceLine("IsRequestMaster returns:" + _tFU);
                    return _tFU;
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex);
                    return TFU.Undefined;
                }
            }
        }

        /// <summary>
        /// SetMaster takes priority over ActivateForSmsError. Only the False outcome shows the
        /// NoUltraCardSlave message, and it does so even though this is called while classifying a
        /// status reply.
        /// </summary>
        private TFU IsSetMaster(string result)
        {
            TFU _tFU = TFU.Undefined;
            using (Tracer tracer = new Tracer(result))
            {

                try
                {
					if (Utilities.Match(SetMaster, result))
					{
						_tFU = TFU.True;
					}
					else if (Utilities.Match(ActivateForSmsError, result))
					{
						//*there is no ultra card slave
						Utilities.ShowMessage(Galrotro.Base.Contracts.MessageID.NoUltraCardSlave, string.Empty);
						_tFU = TFU.False;
					}
					
					tracer.WriteTraceLine("IsSetMaster returns:" + _tFU);
					return _tFU;
				}
				catch (Exception ex)
				{
					tracer.WriteErrorLine(ex);
					return TFU.Undefined;
				}				                
            }
        }		
        
    }
}
