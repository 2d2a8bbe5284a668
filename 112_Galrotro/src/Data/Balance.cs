/*
 * Runs a configured balance query over SMS or USSD and shows the operator's reply to the user.
 * Send checks the channel and marks the check busy for non-USSD types. It then sends the request
 * on a thread pool thread, and for SMS it starts a background watcher that waits up to Timeout
 * seconds. Incoming traffic is offered to the matching IsResponse overload. On a match,
 * ShowBalance records the receive time, clears Busy and shows the text after the Replace/With
 * substitution. Busy, TimeSent and TimeReceived are runtime-only state shared by the caller, the
 * pool thread and the watcher, while USSD relies on a one-shot cancel event subscription.
 */
using System;
using System.Windows.Forms;
using System.Xml.Serialization;
using Galrotro.Base.Contracts;
using Galrotro.Common;
using Galrotro.LogEngine;

namespace Galrotro.Data
{
    [Serializable]
    [System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public class Balance
    {
        /// <summary>
        /// Raw title as set or deserialized; it is read back only through the BalanceTitle getter.
        /// </summary>
        private string balanceTitle;
        [XmlAttribute("Type")]
        public ChannelType Type { get; set; }

        [XmlAttribute("Replace")]
        public string Replace { get; set; }

        [XmlAttribute("With")]
        public string With { get; set; }

        [XmlAttribute("BalanceTitle")]
        public string BalanceTitle
        {
            // Resolves through Locs on every read, passing the stored text, so XML serialization
            // writes whatever that lookup returns rather than the raw field.
            get
            {
                return Locs.ReadLocalizedText("BalanceTitle", balanceTitle);
            }
            set
            {
                balanceTitle = value;
            }
        }

        /// <summary>
        /// Seconds the SMS watcher waits for a reply, also handed to SendUssdCommand; zero starts
        /// no SMS watcher, so Busy then stays set until a reply arrives.
        /// </summary>
        [XmlAttribute("Timeout")]
        public int Timeout { get; set; }

        [XmlElement("OutUssd")]
        public OutUssdDef OutUssd { get; set; }

        [XmlElement("InUssd")]
        public InUssdDef InUssd { get; set; }

        [XmlElement("OutSMS")]
        public OutSMSDef OutSMS { get; set; }

        [XmlElement("InSMS")]
        public InSMSDef InSMS { get; set; }

        [XmlElement("WSCall")]
        public WsCallDef WsCall { get; set; }

        public Localisations Locs { get; set; }

        /// <summary>
        /// Runtime-only timing and busy state, kept out of XML and the property grid;
        /// DateTime.MinValue means "not yet" and prints as "-".
        /// </summary>
        [XmlIgnore]
        [System.ComponentModel.Browsable(false)]
        internal DateTime TimeSent { get; set; }

        [XmlIgnore]
        [System.ComponentModel.Browsable(false)]
        internal DateTime TimeReceived { get; set; }

        [XmlIgnore]
        [System.ComponentModel.Browsable(false)]
        internal bool Busy { get; set; }

        /// <summary>
        /// Every nested definition is created up front so ToString, Send and IsResponse can
        /// dereference them on a freshly built instance; Timeout defaults to 15 seconds.
        /// </summary>
        public Balance()
        {
            Busy = false;
            Type = ChannelType.None;
            Replace = string.Empty;
            With = string.Empty;
            balanceTitle = string.Empty;
            Timeout = 15;
            OutUssd = new OutUssdDef();
            InUssd = new InUssdDef();
            OutSMS = new OutSMSDef();
            InSMS = new InSMSDef();
            WsCall = new WsCallDef();
            TimeSent = DateTime.MinValue;
            TimeReceived = DateTime.MinValue;
            Locs = new Localisations();
        }

        public string PrintBusy()
        {
            // Returns an empty string for USSD, whose checks never touch Busy or the timestamps,
            // so ToString appends nothing for that type.
            string s = string.Empty;
            if (Type != ChannelType.USSD)
            {
                s += "Busy=" + FormatHandler.TF(Busy);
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
            }
            return s;
        }

        public override string ToString()
        {
            // Example: Type SMS, Replace "Bal", With "Balance" and Timeout 15 give "Balance=SMS
            // (Bal->Balance) Timeout=15", then a new line with the SMS definitions and the busy
            // status.
            string s = "Balance=" + Type + " (" + Replace + "->" + With + ") Timeout=" + Timeout;
            switch (Type)
            {
                case ChannelType.SMS:
                    s += Environment.NewLine + OutSMS.ToString() + " " + InSMS.ToString();
                    break;
                case ChannelType.USSD:
                    s += Environment.NewLine + OutUssd + " " + InUssd;
                    break;
                case ChannelType.WebService:
                    s += Environment.NewLine + WsCall;
                    break;
            }
            return s + PrintBusy();
        }

        public void Send()
        {
            using (var tracer = new Tracer())
            {
                try
                {
                    if (Type == ChannelType.None)
                    {
                        tracer.WriteErrorLine("Invalid Type=" + Type);
                        return;
                    }
                    // Only non-USSD checks use the Busy gate, so a second Send while one is
                    // outstanding is logged and dropped; USSD requests are never blocked here.
                    if (Type != ChannelType.USSD)
                    {
                        if (Busy)
                        {
                            tracer.WriteErrorLine("Check Balance: " + PrintBusy());
                            return;
                        }
                        Busy = true; // set Busy flag for this balance check
                        // Stamped before the send so CallSms passes it along and PrintBusy can
                        // show when the request left.
                        TimeSent = DateTime.Now;
                    }
                    switch (Type)
                    {
                        case ChannelType.SMS:
                            // Sending on a pool thread keeps the caller from blocking on the
                            // remoting call; the watcher starts right after and relies on Busy
                            // already being true.
                            System.Threading.ThreadPool.QueueUserWorkItem(state => this.CallSms());
                            InitTimout();
                            break;
                        case ChannelType.USSD:
                            System.Threading.ThreadPool.QueueUserWorkItem(state => this.CallUssd());
                            // Removing before adding keeps exactly one subscription even when Send
                            // is called repeatedly; the handler and the USSD IsResponse each
                            // remove it again once the session ends.
                            Utilities.RemotingInterface.OnUssdCanceled -= UssdSessionCanceled;
                            Utilities.RemotingInterface.OnUssdCanceled += UssdSessionCanceled;
                            break;
                        case ChannelType.WebService:
                            break;
                    }
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex);
                }
            }
        }

        /// <summary>
        /// Used only for SMS checks with a known sender. A match returns this balance's InSMS
        /// definition, just filled by IsSpecial with the received phone, text and time; null means
        /// the SMS is not the balance reply.
        /// </summary>
        internal InSMSDef IsResponse(string fromNumber, string message, MobileConnectProfile mcp, MessageClass isClass)
        {
            if (Type == ChannelType.SMS && !string.IsNullOrEmpty(fromNumber))
            {
                if (mcp == null) { throw new ArgumentNullException("mcp"); }
                var incoming = InSMS.IsSpecial(fromNumber, message, DateTime.Now, mcp, isClass);
                if (incoming != null)
                {
                    ShowBalance(incoming.Message);
                    return InSMS;
                }
            }
            return null;
        }

        /// <summary>
        /// Every incoming USSD text is offered to InUssd while Type is USSD; a match also drops the
        /// cancel subscription, so a later cancel is not reported for a finished query.
        /// </summary>
        public InUssdDef IsResponse(string message, MobileConnectProfile mcp)
        {
            if (Type == ChannelType.USSD)
            {
                if (mcp == null) { throw new ArgumentNullException("mcp"); }
                var incoming = InUssd.IsSpecial(message, mcp);
                if (incoming != null)
                {
                    ShowBalance(incoming.Message);
                    Utilities.RemotingInterface.OnUssdCanceled -= UssdSessionCanceled;
                    return incoming;
                }
            }
            return null;
        }

        private void CallUssd()
        {
            using (var tracer = new Tracer())
            {
                try
                {
                    // The USSD string is the configured number directly followed by the message
                    // text, sent as a standard USSD command with Timeout as its limit.
                    Utilities.RemotingInterface.SendUssdCommand(USSD.Standard, OutUssd.Number + OutUssd.Msg, Timeout);
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex);
                }
            }
        }

        private void CallSms()
        {
            using (var tracer = new Tracer())
            {
                try
                {
                    // A fresh Guid identifies each outgoing request, and the TimeSent stamped in
                    // Send is passed as the message time.
                    Utilities.RemotingInterface.SendSms(Guid.NewGuid(), OutSMS.Number, OutSMS.Msg, TimeSent, SendSmsMode.Normal);
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex);
                }
            }
        }

        private void ShowBalance(string message)
        {
            // Clearing Busy below ends the watcher's polling loop early and lets the next Send
            // through; an empty BalanceTitle falls back to the generic info box instead of a
            // titled message.
            if (message == null) { throw new ArgumentNullException("message"); }
            TimeReceived = DateTime.Now;
            Busy = false; // by reponse
            Utilities.Logger.Log(System.Diagnostics.TraceLevel.Verbose, "Balance--->" + message + PrintBusy());
            if (string.IsNullOrEmpty(BalanceTitle))
            {
                Utilities.ShowMessage(MessageID.InfoBox, ReplaceMessage(message));
            }
            else
            {
                Utilities.ShowMessage(BalanceTitle, ReplaceMessage(message), MessageBoxIcon.Asterisk);
            }
        }

        private void InitTimout()
        {
            // With Timeout 0 or less no watcher is started. The background thread never keeps the
            // process alive, and copying the caller's cultures makes its logged and shown text
            // format the same way.
            if (Timeout > 0)
            {
                var balanceTimeout = new System.Threading.Thread(Run)
                {
                    Name = "WBal",
                    IsBackground = true,
                    CurrentCulture = System.Threading.Thread.CurrentThread.CurrentCulture,
                    CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentUICulture
                };
                balanceTimeout.Start();
            }
        }

        private void Run()
        {
            using (var tracer = new Tracer())
            {
                try
                {
                    // Polls once per second: with Timeout 15 and a reply after 4 seconds the loop
                    // sees Busy false on its fifth check and exits; with no reply it gives up
                    // after about 15 seconds.
                    for (int c = 0; c < Timeout; ++c)
                    {
                        if (!Busy) { break; }
                        System.Threading.Thread.Sleep(1000);
                    }
                    // Still busy means no reply was recognized in time, so the timeout is logged
                    // and shown, and Busy is cleared so a new check can be sent.
                    if (Busy)
                    {
                        EnvironmentData.BaseLogger.Log(System.Diagnostics.TraceLevel.Error, "Timeout: " + this);
                        TimeSent = DateTime.Now;
                        Utilities.ShowMessage(MessageID.ErrorBox, "Timeout");
                        Busy = false; // by timeout
                    }
                    else
                    {
                        tracer.WriteTraceLine("Done: " + PrintBusy());
                    }
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine("Run: " + ex);
                }
            }
        }

        private void UssdSessionCanceled(Object sender, UssdCanceledEventArgs ussdEvent)
        {
            // Only standard USSD sessions are handled; the handler unsubscribes itself, so it acts
            // at most once per Send.
            if (ussdEvent.UssdType == USSD.Standard)
            {
                using (var tracer = new Tracer())
                {
                    tracer.WriteTraceLine("Ussd command {0} canceled, reason = {1}", ussdEvent.UssdType.ToString(), ussdEvent.ResultCode);
                }
                Utilities.RemotingInterface.OnUssdCanceled -= UssdSessionCanceled;
                // A session problem goes unreported when Timeout is zero; every other result code
                // is shown as an error box.
                if (ussdEvent.ResultCode == UssdResultCode.SessionProblem && Timeout == 0)
                {
                    return;
                }
                Utilities.ShowMessage(MessageID.ErrorBox, ussdEvent.ResultCode.ToString());
            }
        }

        private string ReplaceMessage(string originalMessage)
        {
            // An empty Replace returns the text unchanged, which also keeps String.Replace from
            // throwing on an empty search string. Example: Replace "EUR" with "euro" turns
            // "Balance 5 EUR" into "Balance 5 euro".
            if (string.IsNullOrEmpty(Replace)) { return originalMessage; }
            return originalMessage.Replace(Replace, With);
        }
    }
}
