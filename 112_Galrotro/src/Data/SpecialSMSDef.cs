/*
 * Holds the lists of special incoming and outgoing SMS definitions, serialized as repeated
 * Incoming and Outgoing XML elements. An arriving SMS is tested against the enabled incoming
 * definitions in list order, and the first non-null result from IsSpecial is returned. When a
 * hotspot fires, every enabled outgoing definition registered for it is sent. Its text is expanded
 * and it is handed to a thread-pool worker, which either sends it or only writes it to the outbox
 * through the connection services.
 */
using System;
using System.Collections.Generic;
using Galrotro.LogEngine;
using System.Text;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Diagnostics;

namespace Galrotro.Data
{
    /// <summary>
    /// The expandable converter lets property grids open this object and show both lists as nested
    /// properties.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [Serializable]
    public class SpecialSMSDef
    {
        private List<InSMSDef> incoming;
        /// <summary>
        /// Spezielle SMSs, die nach dem empfang etwas auslöst
        /// </summary>
        [XmlElement("Incoming", typeof(InSMSDef))]
        public List<InSMSDef> Incoming
        {
            get { return incoming; }
            set { incoming = value; }
        }

        private List<OutSMSDef> outgoing;
        /// <summary>
        /// Spezielle SMS die in best. Szenarien versendet werden
        /// </summary>
        [XmlElement("Outgoing", typeof(OutSMSDef))]
        public List<OutSMSDef> Outgoing
        {
            get { return outgoing; }
            set { outgoing = value; }
        }

        /// <summary>
        /// Both lists start empty, so a definition read with no elements still iterates without
        /// null checks.
        /// </summary>
        public SpecialSMSDef()
        {
            incoming = new List<InSMSDef>();
            outgoing = new List<OutSMSDef>();
        }

        /// <summary>
        /// Incoming entries are listed first, then outgoing, one line each. A list set to null
        /// through its property is skipped rather than failing.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder(400);
            if (incoming != null)
            {
                foreach (InSMSDef sms in incoming)
                {
                    sb.AppendLine(sms.ToString());
                }
            }
            if (outgoing != null)
            {
                foreach (OutSMSDef sms in outgoing)
                {
                    sb.AppendLine(sms.ToString());
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Null and disabled entries are skipped. The loop stops at the first definition whose
        /// IsSpecial returns non-null, so list order decides priority when several could match. It
        /// returns null if none match.
        /// </summary>
        public InSMSDef IncomingSms(string phone, string message, DateTime timeSent, MobileConnectProfile mcp, Galrotro.Base.Contracts.MessageClass isClass)
        {
            InSMSDef inSMS = null;
            foreach (InSMSDef sms in incoming)
            {
                if (sms != null && sms.Enabled)
                {
                    inSMS = sms.IsSpecial( phone, message, timeSent, mcp, isClass);
                    if (inSMS != null)
                    {
                        break;
                    }
                }
            }
            return inSMS;
        }

        /// <summary>
        /// Die spezielle SMS wird asynchron versendet, so dass hier keine Rückmeldung zum versand kommt.
        /// </summary>
        /// <param name="sendWhen"></param>
        /// <param name="callingParam"></param>
        /// <param name="mcp"></param>
        public void Send(Hotspot sendWhen, object callingParam, MobileConnectProfile mcp, Galrotro.MobileBroadband.CallbackHandler.IConnectionServices iCS)
        {
            try
            {
                // Every matching definition is sent, not just the first, so two entries with the
                // same SendWhen both go out.
                foreach (OutSMSDef outs in outgoing)
                {
                    if (outs.Enabled && outs.SendWhen == sendWhen)
                    {
                        // Special variables are expanded before %PARAM% is replaced. For example,
                        // Msg "Code %PARAM%" with callingParam 42 becomes "Code 42".
                        string msg = Utilities.ReplaceSpecialVars(outs.Msg, mcp);
                        if (callingParam != null)
                        {
                            msg = msg.Replace("%PARAM%", callingParam.ToString());
                        }
                        Utilities.Logger.Log(TraceLevel.Info, "Send: " + outs.Number + ":" + msg);
                        // Sending runs later on a pool thread, so Send returns at once. Errors
                        // from the send itself are only traced inside SendSMS, while the catch
                        // below covers only the loop and text building.
                        System.Threading.ThreadPool.QueueUserWorkItem(delegate { SendSMS(outs, msg, iCS); });
                    }
                }
            }
            catch (Exception ex)
            {
                Utilities.Logger.Log(TraceLevel.Error, ex, "Send");
            }
        }

        private static void SendSMS(OutSMSDef sms, string msg, Galrotro.MobileBroadband.CallbackHandler.IConnectionServices iCS)
        {
            using (Tracer tracer = new Tracer())
            {
                try
                {
                    SendSmsMode mode = SendSmsMode.SendSms;
                    // OutBox selects WriteSmsOnly instead of SendSms for this definition.
                    if (sms.OutBox)
                    {
                        mode = SendSmsMode.WriteSmsOnly;
                    }
                    // Each message gets a fresh Guid as its identifier, and the timestamp is taken
                    // when the worker runs, not when Send queued it.
                    iCS.SendSms(Guid.NewGuid(), sms.Number, msg, DateTime.Now, mode);
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex);
                }                
            }
        }
    }
}
