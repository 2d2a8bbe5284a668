/*
 * Defines configured dynamic updates and the code that triggers them and applies their replies.
 * Each Update pairs an outgoing SMS or USSD request with an incoming definition that recognises
 * the reply, plus frequency and roaming rules. UpdatesDef.Send checks those rules, marks the
 * update Busy and stamps TimeSent, then queues the request on a worker that waits for SMS
 * permission or network availability. When IncomingSms or IncomingUssd matches a reply, the raw
 * text is stored in ReceivedMessage and scanned for tagged sections. These sections add APN
 * profiles, change the market segment or add a program button to the profile. Busy is cleared only
 * when a section is recognized.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Galrotro.LogEngine;
using System.Text;
using System.Xml.Serialization;
using System.ComponentModel;
using Galrotro.Common;
using Galrotro.Data;
using Galrotro.MobileBroadband.CallbackHandler;
using System.Threading;
using Galrotro.Base.Contracts;

namespace Galrotro.Data
{
    /// <summary>
    /// The expandable converter lets a property grid open the nested SMS, USSD and web-service
    /// definitions.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [Serializable]
    public class Update
    {
        #region Update


        /// <summary>
        /// Every sub-definition is created up front, so ToString and Send can dereference them
        /// whichever Type is configured. DateTime.MinValue marks a time that has not been set yet.
        /// </summary>
        public Update()
        {
            Roaming = UpdateRoaming.No;
            Type = UpdateType.SMS;
            Frequency = UpdateFrequency.Daily;
            Timeout = 30;            
            OutSms = new OutSMSDef();
            InSms = new InSMSDef();
            OutUssd = new OutUssdDef();
            InUssd = new InUssdDef();
            WsCall = new WsCallDef();
            TimeSent = DateTime.MinValue;
            TimeReceived = DateTime.MinValue;
        }
        /// <summary>
        /// type of update
        /// </summary>
        [XmlAttribute]
        public UpdateType Type { get; set; }

        /// <summary>
        /// update should run when roaming
        /// </summary>
        [XmlAttribute]
        public UpdateRoaming Roaming { get; set; }

        /// <summary>
        /// update frequency
        /// </summary>
        [XmlAttribute]
        public UpdateFrequency Frequency { get; set; }

        /// <summary>
        /// timeout to wait
        /// </summary>
        [XmlAttribute]
        public int Timeout { get; set; }

        /// <summary>
        /// Out going SMS definition
        /// </summary>
        private OutSMSDef outSms;
        [XmlElement("OutSMS", typeof(OutSMSDef))]
        public OutSMSDef OutSms
        {
            get { return outSms; }
            set { outSms = value; }
        }

        /// <summary>
        /// Message to response SMS definition
        /// </summary>
        private InSMSDef inSms;
        [XmlElement("InSMS", typeof(InSMSDef))]
        public InSMSDef InSms
        {
            get { return inSms; }
            set { inSms = value; }
        }

        /// <summary>
        /// Out going USSD definition
        /// </summary>
        private OutUssdDef outUssd;
        [XmlElement("OutUssd", typeof(OutUssdDef))]
        public OutUssdDef OutUssd
        {
            get { return outUssd; }
            set  {  outUssd = value;  }

        }

        /// <summary>
        /// Message to response USSD definition
        /// </summary>
        private InUssdDef inUssd;
        [XmlElement("InUssd", typeof(InUssdDef))]
        public InUssdDef InUssd
        {
            get { return inUssd;  }
            set { inUssd = value; }

        }

        /// <summary>
        /// WebService call definiton
        /// </summary>
        private WsCallDef wsCall;

        [XmlElement("WsCall", typeof(WsCallDef))]
        public WsCallDef WsCall
        {
            get { return wsCall; }
            set { wsCall = value; }
        }


        /// <summary>
        /// Runtime state is excluded from XML and the property grid. It is stamped by
        /// UpdatesDef.Send when the update passes IsEnabled.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        internal DateTime TimeSent { get; set; }

        /// <summary>
        /// This is stamped only when a reply produced at least one recognized section. It stays
        /// MinValue otherwise.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        internal DateTime TimeReceived { get; set; }

        /// <summary>
        /// during update in progress
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        internal bool Busy { get; set; }

        /// <summary>
        /// last received SMS or USSD message
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        internal string ReceivedMessage { get; set; }


        /// <summary>
        /// Unset times print as "-", and set times print with millisecond precision in
        /// day/month/year order.
        /// </summary>
        public string PrintBusy()
        {
            string s = "Busy=" + FormatHandler.TF(Busy);
            if (TimeSent == DateTime.MinValue)
            {
                s += " Sent:-";
            }
            else
            {
                s += " Sent:" + TimeSent.ToString("dd/MM/yyyy HH:mm:ss.fff");
            }
            if (TimeReceived == DateTime.MinValue)
            {
                s += " Rcvd:-";
            }
            else
            {
                s += " Rcvd=" + TimeReceived.ToString("dd/MM/yyyy HH:mm:ss.fff");
            }
            return s;
        }

        /// <summary>
        /// Only the sub-definitions for the configured Type are printed. Any Type other than SMS or
        /// USSD prints the WsCall definition.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder(400);
            sb.AppendLine("Update: Type=" + Type + ";Roaming=" + Roaming + ";Frequency=" + Frequency + ";Timeout=" + Timeout);           
            if (Type == UpdateType.SMS)
            {
                sb.AppendLine(OutSms.ToString());
                sb.Append(InSms.ToString());
            }
            else if (Type == UpdateType.USSD)
            {
                sb.AppendLine(OutUssd.ToString());
                sb.Append(InUssd.ToString());
            }
            else
            {
                sb.Append(WsCall.ToString());
            }
            return sb.ToString();
        }
        #endregion
    }

    [TypeConverter(typeof(ExpandableObjectConverter))]
    [Serializable]
    public class UpdatesDef
    {
        /// <summary>
        /// Updates starts empty, so a configuration without Update elements iterates cleanly.
        /// </summary>
        public UpdatesDef()
        {
            Updates = new List<Update>();
        }

        [XmlElement("Update", typeof(Update))]
        public List<Update> Updates { get; set; }

        

        /// <summary>
        /// Each update appends its own multi-line text followed by a line break.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder(400);
            foreach (Update i in Updates)
            {
                sb.AppendLine(i.ToString());
            }
            return sb.ToString();
        }

        /// <summary>
        /// sent out going message if definition fit's the requirement
        /// </summary>
        /// <param name="sendWhen"></param>
        /// <param name="callingParam"></param>
        /// <param name="mcp"></param>
        public void Send(Hotspot sendWhen, object callingParam, MobileConnectProfile mcp, IConnectionServices iCS)
        {
            try
            {
                foreach (Update update in Updates)
                {
                  
                    Utilities.Logger.Log(TraceLevel.Verbose, "UpdatesDef-Send {0} Frequency={1} Roaming={2}",
                            sendWhen, update.Frequency, update.Roaming);

                    if (IsEnabled(update, mcp))
                    {
                        //*** all setting fit's to the needs to trigger an update                                                
                        update.Busy = true;
                        update.TimeSent = DateTime.Now;
                        
                        // Types other than SMS and USSD queue nothing here.
                        switch (update.Type)
                        {
                            case UpdateType.SMS:
                                {
                                    if (update.OutSms.Enabled && update.OutSms.SendWhen == sendWhen)
                                    {
                                        // Variables are expanded first, then %PARAM% is replaced.
                                        // For example, "Id %PARAM%" with callingParam 7 becomes
                                        // "Id 7".
                                        string msg = Utilities.ReplaceSpecialVars(update.OutSms.Msg, mcp);
                                        if (callingParam != null)
                                        {
                                            msg = msg.Replace("%PARAM%", callingParam.ToString());
                                        }
                                        Utilities.Logger.Log(TraceLevel.Info, "UpdatesDef-Send to {0} '{1}'",
                                            update.OutSms.Number, msg);
                                        // CallSms runs on a pool thread, so the caller returns
                                        // before the permission wait and the send. Results appear
                                        // only in the trace.
                                        System.Threading.ThreadPool.QueueUserWorkItem(delegate { CallSms(update.OutSms, msg, iCS); });
                                    }
                                }
                                break;
                            case UpdateType.USSD:
                                {
                                    if (update.OutUssd.Enabled && update.OutUssd.SendWhen == sendWhen)
                                    {
                                        // Here the number is prefixed before %PARAM% is replaced,
                                        // so a %PARAM% written inside Number is also substituted.
                                        string msg = update.OutUssd.Number + Utilities.ReplaceSpecialVars(update.OutUssd.Msg, mcp);
                                        if (callingParam != null)
                                        {
                                            msg = msg.Replace("%PARAM%", callingParam.ToString());
                                        }
                                        // Only the USSD number is logged, not the full command
                                        // text.
                                        Utilities.Logger.Log(TraceLevel.Info, "UpdatesDef-Send to {0}",
                                            update.OutUssd.Number);
                                        System.Threading.ThreadPool.QueueUserWorkItem(delegate { CallUssd(update.OutUssd, msg, iCS); });
                                    }
                                }
                                break;
                            default:
                                break;
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                Utilities.Logger.Log(TraceLevel.Error, ex, "Send");
            }
        }
        /// <summary>
        /// Updates with Frequency Never, a null InUssd or a disabled InUssd are skipped. On the
        /// first match, the raw reply is stored and parsed synchronously before returning, and
        /// later updates are not checked. Parsing follows update.Type, not the channel that
        /// matched.
        /// </summary>
        public InUssdDef IncomingUssd(string message, MobileConnectProfile mcp)
        {
            InUssdDef msg = null;
            foreach (Update update in Updates)
            {
                if (update != null
                    && (update.Frequency != UpdateFrequency.Never)
                    && (update.InUssd != null)
                    && (update.InUssd.Enabled))
                {
                    msg = update.InUssd.IsSpecial(message, mcp);
                    if (msg != null)
                    {
                        update.ReceivedMessage = message;
                        GetDynamicUpdates(update, mcp);
                        break;
                    }
                }
            }
            return msg;
        }
        /// <summary>
        /// This mirrors IncomingUssd for SMS replies. The first update whose enabled InSms
        /// recognises the message stores it, applies its sections, and stops the search.
        /// </summary>
        public InSMSDef IncomingSms(string phone, string message, DateTime timeSent, MobileConnectProfile mcp, MessageClass isClass)
        {
            InSMSDef inSMS = null;
            foreach (Update update in Updates)
            {
                if (update != null
                    && (update.Frequency != UpdateFrequency.Never)
                    && (update.InSms != null)
                    && (update.InSms.Enabled))
                {
                    inSMS = update.InSms.IsSpecial(phone, message, timeSent, mcp, isClass);
                    if (inSMS != null)
                    {
                        update.ReceivedMessage = message;
                        GetDynamicUpdates(update, mcp);
                        break;
                    }
                }
            }
            return inSMS;
        }

        /// <summary>
        /// The sections are tested independently without short-circuiting, so one reply carrying
        /// both APNs and MarketSegment sections applies both. saveMcp only decides whether
        /// TimeReceived is stamped and Busy is cleared. Nothing is written to storage here.
        /// </summary>
        private static void GetDynamicUpdates(Update update, MobileConnectProfile mcp)
        {
            bool saveMcp = false;
            using (Tracer tracer = new Tracer(update.ReceivedMessage))
            {
                try
                {
                    // An empty reply is logged as an error and leaves Busy set.
                    if (string.IsNullOrEmpty(update.ReceivedMessage))
                    {
                        tracer.WriteErrorLine("Message is empty!");
                        return;
                    }
                    switch (update.Type)
                    {
                        case UpdateType.SMS:
                            // SMS replies may carry APN profiles, a market segment and program
                            // buttons.
                            if (IsAPN(tracer, update, mcp))
                            {
                                saveMcp = true;
                            }
                            if (IsChangeMarketSegment(tracer, update, mcp))
                            {
                                saveMcp = true;
                            }

                            if (IsOpCoProgram(tracer, update, mcp))
                            {
                                saveMcp = true;
                            }

                            break;
                        // USSD replies go through IsShortAPN and the market segment check only.
                        case UpdateType.USSD:
                            if (IsShortAPN(tracer, update, mcp))
                            {
                                saveMcp = true;
                            }
                            if (IsChangeMarketSegment(tracer, update, mcp))
                            {
                                saveMcp = true;
                            }

                            break;
                        default:
                            break;
                    }

                    // When no section is recognized, the update keeps Busy true and TimeReceived
                    // unchanged.
                    if (saveMcp)
                    {
                        update.TimeReceived = DateTime.Now;                        
                        update.Busy = false;
                        tracer.WriteTraceLine(update.PrintBusy());
                    }
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex);
                }
            }
        }

        /// <summary>
        /// This takes the text between the first &lt;APNs&gt; and the first &lt;/APNs&gt;. For
        /// example, "x&lt;APNs&gt;abc&lt;/APNs&gt;" gives start 1 and end 10, the start moves to 7,
        /// and 3 characters "abc" are read. That inner text is deserialized as OPCO.Apns, and its
        /// accounts go to AddMobileProfiles with false. It returns true whenever the opening tag
        /// exists, even if the closing tag is missing or misplaced.
        /// </summary>
        private static bool IsAPN(Tracer tracer, Update update, MobileConnectProfile mcp)
        {
            string msg = update.ReceivedMessage;
            int apnStart = msg.IndexOf("<APNs>");
            if (apnStart >= 0)
            {
                int apnEnd = msg.IndexOf("</APNs>");
                if (apnEnd > apnStart)
                {
                    apnStart += "<APNs>".Length;
                    string apns = msg.Substring(apnStart, apnEnd - apnStart);
                    tracer.WriteTraceLine("APNs='{0}'", apns);
                    OPCO.Apns aps = new OPCO.Apns();
                    aps = (OPCO.Apns)Tools.XmlString2Object(aps.GetType(), apns);
                    Utilities.RemotingInterface.AddMobileProfiles(aps.ApnAccounts, false);
                }
                else
                {
                    tracer.WriteErrorLine("APNs: Syntaxerror!");
                }
                return true;
            }
            return false;
        }

        private static bool IsShortAPN(Tracer tracer, Update update, MobileConnectProfile mcp )
        {
            string msg = update.ReceivedMessage;
            tracer.WriteErrorLine("IsShortAPN: Not yet implemented! " + msg);            
            return false;
        }

        /// <summary>
        /// The inner text of the first MarketSegment element is passed unchanged, as a display
        /// name, to ChangeMarketSegment with false. As with the APN check, a found opening tag
        /// returns true even on a syntax error.
        /// </summary>
        private static bool IsChangeMarketSegment(Tracer tracer, Update update, MobileConnectProfile mcp)
        {
            string msg = update.ReceivedMessage;
            int mktStart = msg.IndexOf("<MarketSegment>");
            if (mktStart >= 0)
            {
                int mktEnd = msg.IndexOf("</MarketSegment>");
                if (mktEnd > mktStart)
                {
                    mktStart += "<MarketSegment>".Length;
                    string mkt = msg.Substring(mktStart, mktEnd - mktStart);
                    tracer.WriteTraceLine("MarketSegment Displayname='{0}'", mkt);
                    Utilities.RemotingInterface.ChangeMarketSegment(mkt, false);
                }
                else
                {
                    tracer.WriteErrorLine("MarketSegment: Syntaxerror!");
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// The text between the OpcoButtons tags is deserialized as a QualaliaProgram and appended
        /// to the profile's UserButtons. Duplicates are not checked, so each matching reply adds
        /// another entry.
        /// </summary>
        private static bool IsOpCoProgram(Tracer tracer, Update update, MobileConnectProfile mcp)
        {
            string msg = update.ReceivedMessage;
            int startProg = msg.IndexOf("<OpcoButtons>");
            if (startProg >= 0)
            {
                int endProg = msg.IndexOf("</OpcoButtons>");
                if (endProg > startProg)
                {
                    startProg += "<OpcoButtons>".Length;
                    string prog = msg.Substring(startProg, endProg - startProg);
                    tracer.WriteTraceLine("OpCo Programs='{0}'", prog);
                    QualaliaProgram qualalia = new QualaliaProgram();
                    qualalia = (QualaliaProgram)Tools.XmlString2Object(qualalia.GetType(), prog);
                    mcp.UserButtons.Add(qualalia);
                }
                else
                {
                    tracer.WriteErrorLine("OpcoButtons: Syntaxerror!");
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Frequency is checked first: Never always blocks. Daily blocks until a full day has
        /// passed since mcp.UpdateMobileConnect.DynamicUpdate, so an update 23 hours ago gives
        /// TotalDays of about 0.96 and returns false. Other frequencies apply no time limit.
        /// Roaming then filters: No runs only when not roaming, Yes only when roaming, and Always
        /// in both cases.
        /// </summary>
        private static bool IsEnabled(Update update, MobileConnectProfile mcp)
        {
            bool result = true;
            switch (update.Frequency)
            {
                case UpdateFrequency.Never:
                    return false;
                case UpdateFrequency.Daily:
                    TimeSpan span = DateTime.Now - mcp.UpdateMobileConnect.DynamicUpdate;
                    if (span.TotalDays < 1)
                    {
                        return false;
                    }
                    
                    break;
                default:
                    break;
            }
            // The roaming state comes from the last-recently-used registry value "Roaming",
            // interpreted by Tools.IsTrue.
            string x = RegistryData.ReadLastRecentlyUsed("Roaming");
            bool isRoaming = Tools.IsTrue(x);
            switch (update.Roaming)
            {
                case UpdateRoaming.No:
                    if (isRoaming)
                    {
                        result = false;
                    }
                    break;
                case UpdateRoaming.Yes:
                    if (!isRoaming)
                    {
                        result = false;
                    }
                    break;
                case UpdateRoaming.Always:
                    result = true;
                    break;
                default:
                    break;
            }
            return result;
        }
        /// <summary>
        /// This polls ReadSmsData up to 12 times, sleeping one second after each refusal, so it
        /// waits about 12 seconds at most. If sending is still not allowed, it only traces an error
        /// and the message is dropped. OutBox selects WriteSmsOnly mode, as in the special SMS
        /// path.
        /// </summary>
        private static void CallSms(OutSMSDef sms, string msg, IConnectionServices iCS)
        {
            using (Tracer tracer = new Tracer(msg))
            {
                try
                {
                    SmsData smsData = iCS.ReadSmsData();
                    for (int i = 0; i < 12; i++)
                    {
                        smsData = iCS.ReadSmsData();
                        if (smsData.SendSmsAllowed)
                        {
                            break;
                        }
                        else
                        {
                            Thread.Sleep(1000);
                        }
                    }
                    if (smsData.SendSmsAllowed)
                    {
                        SendSmsMode mode = SendSmsMode.SendSms;
                        if (sms.OutBox)
                        {
                            mode = SendSmsMode.WriteSmsOnly;
                        }
                        tracer.WriteTraceLine("Send to {0}",sms.Number);
                        iCS.SendSms(Guid.NewGuid(), sms.Number, msg, DateTime.Now, mode);
                    }
                    else
                    {
                        tracer.WriteErrorLine("Could not send! SmsData={0}",smsData);
                    }
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex);
                }
            }
        }
        /// <summary>
        /// This sleeps 500 ms before each of up to 12 network checks, so even an available network
        /// waits at least half a second and at most about 6 seconds. The command goes out in
        /// USSD.Raw mode with the fixed timeout value 5, and only if the network became available.
        /// </summary>
        private static void CallUssd(OutUssdDef ussd, string msg, IConnectionServices iCS)
        {
            using (Tracer tracer = new Tracer())
            {
                try
                {
                    bool s = iCS.ReadStates().NetworkAvailable;
                    for (int i = 0; i < 12; i++)
                    {
                        Thread.Sleep(500);
                        s = iCS.ReadStates().NetworkAvailable;
                        if (s)
                        {
                            break;
                        }
                    }
                    if (s)
                    {
                        int timeout = 5;
                        iCS.SendUssdCommand(USSD.Raw, msg, timeout);
                    }
                    else
                    {
                        tracer.WriteErrorLine("Could not USSD!");
                    }
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex);
                }
            }
        }

    }


    /// <summary>
    /// used with UssdViaApi
    /// </summary>
    public class UssdViaApi
    {
        public UssdViaApi()
        {
            MessageSent = string.Empty;
            MessageReceived = string.Empty;
            TimeSent = DateTime.MinValue; ;
            TimeReceived = DateTime.MinValue;
        }
        /// <summary>
        /// Time send ussd
        /// </summary>
        public DateTime TimeSent { get; set; }
        /// <summary>
        /// Time ussd received
        /// </summary>
        public DateTime TimeReceived { get; set; }


        public string MessageSent { get; set; }

        public string MessageReceived { get; set; }

        /// <summary>
        /// Each call overwrites the previous sent text and time, so only the latest command is
        /// kept.
        /// </summary>
        public void Sent(string message)
        {
            TimeSent = DateTime.Now;
            MessageSent = message;
        }

        /// <summary>
        /// This overwrites the last received text and stamps the time it arrived.
        /// </summary>
        public void SaveMessage(string message, MobileConnectProfile mcp )
        {
            MessageReceived = message;
            TimeReceived= DateTime.Now;
        }

        /// <summary>
        /// Unset directions print as "-". Set ones print the millisecond timestamp followed by the
        /// stored text.
        /// </summary>
        public override string ToString()
        {
            string s = "UssdViaApi";
            if (TimeSent == DateTime.MinValue)
            {
                s += " Sent:-";
            }
            else
            {
                s += " Sent:" + TimeSent.ToString("dd/MM/yyyy HH:mm:ss.fff") + ": " + MessageSent;
            }
            if (TimeReceived == DateTime.MinValue)
            {
                s += " Rcvd:-";
            }
            else
            {
                s += " Rcvd=" + TimeReceived.ToString("dd/MM/yyyy HH:mm:ss.fff") + ": " + MessageReceived;
            }
            return s;
        }

    }

}
