/*
 * Holds the lists of special incoming and outgoing USSD definitions, serialized as repeated
 * Incoming and Outgoing XML elements. A USSD response is checked against the enabled incoming
 * definitions in order, and the first non-null IsSpecial result is returned. Sending expands each
 * enabled outgoing definition registered for the given hotspot and prefixes its number. It then
 * queues the command on the thread pool, where it goes out as a raw USSD command through the
 * connection services.
 */
using System;
using System.Collections.Generic;
using Galrotro.LogEngine;
using System.Text;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Threading;
using Galrotro.Common;

namespace Galrotro.Data
{
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [Serializable]
    public class SpecialUssdDef
    {
        #region properties
        private List<InUssdDef> incoming;
        /// <summary>
        /// Speziell Ussd Befehle, die nach dem empfang etwas auslöst
        /// </summary>
        [XmlElement("Incoming", typeof(InUssdDef))]
        public List<InUssdDef> Incoming
        {
            get { return incoming; }
            set { incoming = value; }
        }

        private List<OutUssdDef> outgoing;
        /// <summary>
        /// Spezielle Ussd Befehle die in best. Szenarien versendet werden.
        /// Die Antwort kann in einem  InSMSDef möglich.
        /// </summary>
        [XmlElement("Outgoing", typeof(OutUssdDef))]
        public List<OutUssdDef> Outgoing
        {
            get { return outgoing; }
            set { outgoing = value; }
        }

        #endregion

        #region ctor
        /// <summary>
        /// Both lists start empty, so Send and ToString can iterate a definition that had no
        /// elements.
        /// </summary>
        public SpecialUssdDef()
        {
            incoming = new List<InUssdDef>();
            outgoing = new List<OutUssdDef>();
        }
        #endregion

        #region methods
        /// <summary>
        /// Incoming definitions are written first, then outgoing ones, one per line. Null lists
        /// contribute nothing.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder(400);
            if (incoming != null)
            {
                foreach (InUssdDef ussd in incoming)
                {
                    sb.AppendLine(ussd.ToString());
                }
            }
            if (outgoing != null)
            {
                foreach (OutUssdDef ussd in outgoing)
                {
                    sb.AppendLine(ussd.ToString());
                }
            }
            return sb.ToString();
        }
        /// <summary>
        /// ist die Antwort speziell?
        /// </summary>
        /// <param name="message"></param>
        /// <param name="mcp"></param>
        /// <returns></returns>
        public InUssdDef IncomingUssd(string message, MobileConnectProfile mcp)
        {
            InUssdDef ussd = null;
            if (Incoming != null)
            {
                foreach (InUssdDef d in Incoming)
                {
                    if (d != null && d.Enabled)
                    {
                        ussd = d.IsSpecial(message, mcp);
                        if (ussd != null)
                        {
                            break;
                        }
                    }
                }
            }
            return ussd;
        }
        /// <summary>
        /// Speziellen USSD versenden
        /// </summary>
        /// <param name="sendWhen"></param>
        /// <param name="callingParam"></param>
        /// <param name="mcp"></param>
        public void Send(Hotspot sendWhen, object callingParam, MobileConnectProfile mcp, Galrotro.MobileBroadband.CallbackHandler.IConnectionServices iCS)
        {
            try
            {
                // All enabled definitions for this hotspot are queued, each on its own worker.
                foreach (OutUssdDef outs in outgoing)
                {
                    if (outs.Enabled && outs.SendWhen == sendWhen)
                    {
                        // Variables are expanded first, then %PARAM% is replaced with the caller's
                        // value when one is given.
                        string msg = Utilities.ReplaceSpecialVars(outs.Msg, mcp);
                        if (callingParam != null)
                        {
                            msg = msg.Replace("%PARAM%", callingParam.ToString());
                        }
                        // Number is prepended with no separator after expansion. For example,
                        // Number "*1" and expanded Msg "23#" give the command "*123#".
                        msg = outs.Number + msg;
                        // The command is sent asynchronously, so the caller gets no result.
                        // Failures are traced by the worker only.
                        System.Threading.ThreadPool.QueueUserWorkItem(delegate { Send(outs, msg, iCS); });
                    }
                }
            }
            catch (Exception ex)
            {
                Utilities.Logger.Log(System.Diagnostics.TraceLevel.Error, ex, "Send");
            }
        }

        /// <summary>
        /// Only msg and iCS are used to build the call. Every command goes out in USSD.Raw mode
        /// with the fixed timeout value 5.
        /// </summary>
        private static void Send(OutUssdDef ussd, string msg, Galrotro.MobileBroadband.CallbackHandler.IConnectionServices iCS)
        {
            using (Tracer tracer = new Tracer())
            {
                try
                {
                    int timeout = 5;
                    iCS.SendUssdCommand(USSD.Raw, msg, timeout);
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex);
                }                
            }
        }
        #endregion
    }
}
