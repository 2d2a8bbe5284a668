/*
 * Holds the XML-serialized settings for submitting a prepaid voucher code over SMS, USSD or a web
 * service, together with the runtime state of the request in progress. Send checks the code and
 * password, builds the outgoing text or stores the values for the web call, and queues the
 * channel-specific Call method on the thread pool. Replies reach IsResponse, which hands them to
 * CheckMessage; it compares the reply with ResultOkPattern, sets State and shows a message. Busy,
 * State and sendSeq are shared between the caller, pool threads, the USSD cancel event and the SMS
 * timeout thread. Run uses sendSeq to tell whether its request is still the current one.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Galrotro.Base.Contracts;
using Galrotro.Data;
using System.Text.RegularExpressions;
using System.Net;
using System.ComponentModel;
using System.Diagnostics;
using System.Security.Cryptography.X509Certificates;
using Galrotro.Common;
using System.Windows.Forms;
using System.Threading;
using Galrotro.LogEngine;

namespace Galrotro.Platform
{
    #region VoucherDef
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class VoucherDef
    {
        /// <summary>
        /// Placeholders in Command and in string web-service inputs, replaced by the voucher code
        /// and the password when a request is made.
        /// </summary>
        public const string CODE = "%CODE%";
        public const string PASS = "%PASS%";

        /// <summary>
        /// Sets the defaults: disabled, 16-character code and password, a 15-unit Timeout and empty
        /// sub-definitions for each channel. This way ToString and the Call methods find objects in
        /// place after plain construction.
        /// </summary>
        public VoucherDef()
        {
            Enabled = false;
            InputPattern = string.Empty;
            MinLen = 16;
            MaxLen = 16;
            Command = string.Empty;
            ResultOkPattern = string.Empty;
            UsePass = false;
            PassMinLen = 16;
            PassMaxLen = 16;
            PassPattern = string.Empty;

            // Run waits one second per unit, so for SMS this is a number of seconds. For USSD it
            // is passed straight to SendUssdCommand.
            Timeout = 15;
            OutUssd = new OutUssdDef();
            InUssd = new InUssdDef();
            InSMS = new InSMSDef();
            OutSMS = new OutSMSDef();
            WsCall = new WsCallDef();
            ShowOriginal = false;

            // DateTime.MinValue means "not yet" and is shown as "-" by PrintBusy.
            TimeSent = DateTime.MinValue;
            TimeReceived = DateTime.MinValue;
            Message = string.Empty;
            State = L0TwoWayState.StateUnknown;

            // Localized Texts
            voucherCodeTitle = string.Empty;
            voucherCodeLabel = string.Empty;
            voucherCodeRunning = string.Empty;
            voucherPassLabel = string.Empty;

            Locs = new Localisations();
        }

        #region Public Attributes
        [XmlAttribute("Enabled")]
        public bool Enabled { get; set; }
        [XmlAttribute("InputPattern")]
        public string InputPattern { get; set; }
        [XmlAttribute("MinLen")]
        public int MinLen { get; set; }
        [XmlAttribute("MaxLen")]
        public int MaxLen { get; set; }
        [XmlAttribute("Command")]
        public string Command { get; set; }
        [XmlAttribute("ResultOkPattern")]
        public string ResultOkPattern { get; set; }
        [XmlAttribute("Timeout")]
        public int Timeout { get; set; }
        [XmlAttribute("UsePass")]
        public bool UsePass { get; set; }
        [XmlAttribute("PassPattern")]
        public string PassPattern { get; set; }
        [XmlAttribute("PassMinLen")]
        public int PassMinLen { get; set; }
        [XmlAttribute("PassMaxLen")]
        public int PassMaxLen { get; set; }

        private string voucherCodeTitle;
        [XmlAttribute("VoucherCodeTitle")]
        public string VoucherCodeTitle
        {
            // Each localized getter passes its key and the configured text to
            // Locs.ReadLocalizedText, so the value read back can differ from the value that was
            // set.
            get { return Locs.ReadLocalizedText("VoucherCodeTitle", this.voucherCodeTitle); }
            set { voucherCodeTitle = value; }
        }
        private string voucherCodeLabel;
        [XmlAttribute("VoucherCodeLabel")]
        public string VoucherCodeLabel
        {
            get { return Locs.ReadLocalizedText("VoucherCodeLabel", this.voucherCodeLabel); }
            set { voucherCodeLabel = value; }
        }
        private string voucherPassLabel;
        [XmlAttribute("VoucherPassLabel")]
        public string VoucherPassLabel
        {
            get { return Locs.ReadLocalizedText("VoucherPassLabel", this.voucherPassLabel); }
            set { voucherPassLabel = value; }
        }
        private string voucherCodeRunning;
        [XmlAttribute("VoucherCodeRunning")]
        public string VoucherCodeRunning
        {
            get { return Locs.ReadLocalizedText("VoucherCodeRunning", this.voucherCodeRunning); }
            set { voucherCodeRunning = value; }
        }

        [XmlAttribute("Type")]
        public ChannelType Type { get; set; }
        [XmlAttribute("ShowOriginal")]
        public bool ShowOriginal { get; set; }
        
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
        #endregion

        #region localized text
        public Localisations Locs { get; set; }
        #endregion

        #region Internal props
        /// <summary>
        /// True while an SMS or web-service request is in flight. Send never sets it for USSD, and
        /// CheckMessage, Cancel, CallWs and the timeout thread each clear it.
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
        internal bool Busy { get; set; }

        [Browsable(false)]
        [XmlIgnore]
        internal DateTime TimeSent { get; set; }
        [Browsable(false)]
        [XmlIgnore]
        internal DateTime TimeReceived { get; set; }
        [Browsable(false)]
        [XmlIgnore]
        public string Message { get; set; }
        [Browsable(false)]
        [XmlIgnore]
        public L0TwoWayState State { get; set; }

        /// <summary>
        /// Send stores wsCode and wsPass for CallWs to use on a worker thread. wsResultTemplate
        /// keeps the first WsCall.Result so placeholders survive later calls. sendSeq counts
        /// non-USSD sends so the timeout thread can detect a newer request.
        /// </summary>
        private string wsCode;
        private string wsPass;
        private string wsResultTemplate;
        private int sendSeq;
        #endregion

        #region Internal Methods
        public string PrintBusy()
        {
            string s = string.Empty;
            // For USSD the busy state is not tracked, so nothing is printed.
            if (Type == ChannelType.Ussd)
                return s;

            s = " Busy=" + FormatHandler.TF(Busy) + ";State=" + State;
            if (TimeSent == DateTime.MinValue)
                s += " Sent:-";
            else
                s += " Sent:" + TimeSent.ToString("dd/MM/yyyy HH:mm:ss.fff");

            if (TimeReceived == DateTime.MinValue)
                s += " Rcvd:-";
            else
                s += " Rcvd=" + TimeReceived.ToString("dd/MM/yyyy HH:mm:ss.fff");
            if (!string.IsNullOrEmpty(Message))
                s += " Msg=" + Message;
            return s;
        }

        public override string ToString()
        {
            string s2 = string.Empty;
            if (UsePass == true)
            {
                s2 = " PassMin|Max|Pattern=" + PassMinLen + "|" + PassMaxLen + "|" + PassPattern;
            }
            // Only the sub-definitions for the configured channel type are included.
            switch (Type)
            {
                case ChannelType.Sms:
                    if (OutSMS != null)
                        s2 += " OUT:" + OutSMS.ToString();
                    if (InSMS != null)
                        s2 += " IN:" + InSMS.ToString();
                    break;
                case ChannelType.Ussd:
                    if (OutUssd != null)
                        s2 += " OUT:" + OutUssd.ToString();
                    if (InUssd != null)
                        s2 += " IN:" + InUssd.ToString();
                    break;
                case ChannelType.WebService:
                    s2 += " " + WsCall.ToString();
                    break;
            }

            return "Voucher Enabled=" + FormatHandler.TF(Enabled) + ";ShowOriginal=" + FormatHandler.TF(ShowOriginal) + PrintBusy()
                + System.Environment.NewLine
                + ";InPat=" + InputPattern + ";Min|MAX=" + MinLen + "|" + MaxLen + s2 + "; Command=" + Command + "; ResPat=" + ResultOkPattern
                + "; Timeout=" + Timeout
                    ;
        }


        /// <summary>
        /// Send the request
        /// </summary>
        public void Send(string code, string pass, OPCO opco, MobileConnectProfile mcp)
        {
            // Checks run in order: enabled, null arguments, lengths, then patterns, and any
            // failure throws before any state changes. The password must not be null even when
            // UsePass is off, though an empty string is allowed.
            if (Enabled == false)
                throw new InvalidOperationException("Not enabled!");

            if (string.IsNullOrEmpty(code))
                throw new ArgumentNullException("code");

            if (pass == null)
                throw new ArgumentNullException("pass");

            if (opco == null)
                throw new ArgumentNullException("opco");

            if (mcp == null)
                throw new ArgumentNullException("mcp");

            // Length
            int l=code.Length;
            // Lengths are inclusive. With the default MinLen and MaxLen of 16, a 15- or
            // 17-character code is rejected with RechargeRejected.
            if (l < MinLen || l > MaxLen)
                throw new QualaliaException("PrepayTopup:Code", MessageID.RechargeRejected);
            if (UsePass)
            {
                l = pass.Length;
                if (l < PassMinLen || l > PassMaxLen)
                    throw new QualaliaException("PrepayTopup:Pass", MessageID.RechargeRejected);
            }
            // Matching
            if (Utilities.Match(InputPattern, code) == false)
                throw new QualaliaException("PrepayTopup:Code", MessageID.RechargeRejected);
            if (UsePass)
            {
                if (Utilities.Match(PassPattern, pass) == false)
                    throw new QualaliaException("PrepayTopup:Pass", MessageID.RechargeRejected);
            }

            // The trace shows the code but only "***" for a non-empty password.
            using (Tracer tr = new Tracer(code + ";P=" + (pass.Length == 0 ? string.Empty : "***")))
            {
                if (Type != ChannelType.Ussd)
                {
                    // A second send while busy is dropped with only a trace line. When Timeout is
                    // 0, the busy flag is ignored and the send goes ahead.
                    if (Busy == true && Timeout != 0)
                    {
                        tr.WriteErrorLine("Voucher: Busy since " + TimeSent.ToString("dd/MM/yyyy HH:mm:ss.fff"));
                        return;
                    }
                    Busy = true;
                    // Incrementing sendSeq makes any timeout thread still running for an earlier
                    // send stop without reporting a timeout.
                    sendSeq++;
                    TimeSent = DateTime.Now;
                }
                string s = string.Empty;
                // State moves to Sent for every channel, and CheckMessage and Cancel act on a
                // reply only from this state.
                State = L0TwoWayState.StateSent;
                if (Type == ChannelType.WebService)
                {
                    // The code and password are kept aside and put in place of %CODE% and %PASS%
                    // when the call is made, so WsInputs keep their placeholders for later sends.
                    wsCode = code;
                    wsPass = pass;
                    tr.WriteTraceLine(ToString() + System.Environment.NewLine + s);
                }
                else
                {
                    // The %PASS% placeholder is replaced only when UsePass is set. Otherwise it
                    // stays in the message as literal text.
                    s = Command.Replace(VoucherDef.CODE, code);
                    if (this.UsePass)
                    {
                        s = s.Replace(VoucherDef.PASS, pass);
                    }
                }

                switch (Type)
                {
                    case ChannelType.Sms:
                        this.OutSMS.Msg = s;
                        tr.WriteTraceLine(ToString() + System.Environment.NewLine + s);
                        // The send runs on a pool thread so Send returns at once. The SMS channel
                        // alone also starts the timeout thread.
                        ThreadPool.QueueUserWorkItem(delegate(object param) { CallSms(opco, mcp); });

                        // timeout
                        InitTimout();
                        break;
                    case ChannelType.Ussd:
                        this.OutUssd.Msg = s;
                        ThreadPool.QueueUserWorkItem(delegate(object param) { CallUssd(opco, mcp); });
                        break;
                    case ChannelType.WebService:
                        // For the web service, Busy is cleared in CallWs's finally block, so no
                        // reply message is needed to free it.
                        ThreadPool.QueueUserWorkItem(delegate(object param) { CallWs(opco, mcp); });
                        break;
                }
            }
        }
        /// <summary>
        /// Busy is always cleared, so a running timeout thread ends at its next tick without
        /// reporting. The user is told and OK is returned only when a request was still in the Sent
        /// state. Otherwise it returns Cancel.
        /// </summary>
        public DialogResult Cancel()
        {
            if (Enabled == false)
                throw new InvalidOperationException("Not enabled!");
            using (new Tracer(this.PrintBusy()))
            {
                Busy = false;
                if (State == L0TwoWayState.StateSent)
                {
                    State = L0TwoWayState.StateCanceled;
                    Utilities.ShowMessage(MessageID.CheckingBalance, "Cancel");
                    return DialogResult.OK;
                }
                return DialogResult.Cancel;
            }
        }
        internal InSMSDef IsResponse(string fromNumber, string message
            , MobileConnectProfile mcp
            , L0MessageClass isClass)
        {
            // A reply is considered only when the voucher is enabled and the sender is known.
            // InSMS.IsSpecial decides whether the message is the voucher reply, and null means it
            // is not.
            if (Enabled == true && !string.IsNullOrEmpty(fromNumber))
            {
                InSMSDef ssms = InSMS.IsSpecial(fromNumber, message, DateTime.Now, mcp, isClass);
                if (ssms != null)
                {
                    CheckMessage(message);
                    return ssms;
                }
            }
            return null;
        }
        /// <summary>
        /// Unlike the SMS overload, this does not check Enabled. After a match, the cancel handler
        /// is removed so a later session cancel cannot mark the voucher as timed out.
        /// </summary>
        public InUssdDef IsResponse(string message, MobileConnectProfile mcp)
        {
            InUssdDef ius = InUssd.IsSpecial(message, mcp);
            if (ius != null)
            {
                CheckMessage(message);

                // Unsubscribe
                Utilities.RemotingInterface.OnUssdCanceled -= this.UssdSessionCanceled;

                return ius;
            }
            return null;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Call the server/reciever
        /// </summary>
        private void CallUssd(OPCO opco, MobileConnectProfile mcp)
        {
            using (Tracer tr = new Tracer())
            {
                try
                {
                    TimeSent = DateTime.Now;
                    // The USSD string sent is the configured number directly followed by the built
                    // message.
                    Utilities.RemotingInterface.SendUssdCommand(USSD.UssdCheckFreecell, OutUssd.Number + OutUssd.Msg, Timeout);

                    // Subscribe
                    Utilities.RemotingInterface.OnUssdCanceled -= this.UssdSessionCanceled;
                    Utilities.RemotingInterface.OnUssdCanceled += this.UssdSessionCanceled;
                }
                catch (InvalidOperationException ioe)
                {
                    tr.WriteErrorLine(ioe.Message);
                    State = L0TwoWayState.StateSendError;
                }
                catch (Exception ex)
                {
                    tr.WriteErrorLine(ex);
                    State = L0TwoWayState.StateSendError;
                }
            }
        }
        private void CallSms(OPCO opco, MobileConnectProfile mcp)
        {
            using (Tracer tr = new Tracer(this.OutSMS))
            {
                try
                {
                    // The reply time is reset so the earlier request's time is not used for the
                    // new send. OutBox selects Fixed mode instead of Submit.
                    InSMS.TimeSent = DateTime.MinValue;
                    SendSmsMode sendType = SendSmsMode.Submit;
                    if (OutSMS.OutBox)
                        sendType = SendSmsMode.Fixed;

                    TimeSent = DateTime.Now;
                    Utilities.RemotingInterface.SendSms(Guid.NewGuid(), OutSMS.Number, OutSMS.Msg, DateTime.Now, sendType);
                }
                catch (Exception ex)
                {
                    tr.WriteErrorLine(ex);
                }
            }
        }
        private void CallWs(OPCO opco, MobileConnectProfile mcp)
        {
            using (Tracer tr = new Tracer(this.WsCall))
            {
                try
                {
                    // When the call is disabled, nothing is sent, but the finally block still
                    // clears Busy.
                    if (WsCall.Enabled == true)
                    {
                        // Simulate?
                        string settings = RegistryData.ReadMisaliaRegistry(RegistryData.Where.MisaliaUser, "TEST", true);
                        // A user registry value TEST containing "SimulateWSCall;" points WsCall at
                        // a local test service. This change is written into WsCall itself and
                        // stays for later calls.
                        if (!string.IsNullOrEmpty(settings)
                            && (settings.IndexOf("SimulateWSCall;", StringComparison.OrdinalIgnoreCase) != -1))
                        {
                            WsCall.WsUrl = "http://localhost/GalrotroService/Service1.asmx";
                            WsCall.TargetNamespace = "http://tempuri.org/";
                        }
                        WebServiceProxy wsProxy = new WebServiceProxy(WsCall.Protocol, WsCall.TargetNamespace, null, null, Timeout);
                        Dictionary<string, object> dicInp = WsCall.WsInputsDic();
                        Dictionary<string, object> dicOut = WsCall.WsOutputsDic();
                        // replace variables
                        foreach (string s in new List<string>(dicInp.Keys))
                        {
                            if (dicInp[s].GetType().Name == "String")
                            {
                                if ((string)dicInp[s] == VoucherDef.CODE)
                                    dicInp[s] = wsCode;
                                else if ((string)dicInp[s] == VoucherDef.PASS)
                                    dicInp[s] = wsPass;
                                dicInp[s] = Utilities.ReplaceSpecialVars(dicInp[s].ToString(), mcp);
                            }
                        }
                        TimeSent = DateTime.Now;
                        // The result is filled in only when the call reports success and the
                        // action is Voucher. State is not changed here, and CheckMessage is not
                        // called.
                        if (wsProxy.CallWsMethod(WsCall.WsUrl, WsCall.MethodName, dicInp, ref dicOut))
                        {
                            // Get result
                            if (WsCall.Action == MessagePostAction.Voucher)
                            {
                                // The template is kept aside on the first call, so each call
                                // expands the original placeholders.
                                if (wsResultTemplate == null)
                                    wsResultTemplate = WsCall.Result;
                                string sRes = wsResultTemplate;
                                WsCall.Result = WsCallDef.ReplaceSpecialVars(sRes, dicOut, mcp);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    tr.WriteErrorLine(ex);
                }
                finally
                {
                    Busy = false;
                }
            }
        }
        /// <summary>
        /// Handles a reply whether it came by SMS or USSD. Busy is cleared first so the timeout
        /// thread stops, and the reply text and time are stored.
        /// </summary>
        private void CheckMessage(string message)
        {
            // this MUST reset any Busy flag
            using(Tracer tr=new Tracer(this.PrintBusy()))
            {
                try
                {
                    Busy = false;
                    TimeReceived = DateTime.Now;
                    this.Message = message;
                    switch (State)
                    {
                        // Only a reply to a pending Sent request is checked against
                        // ResultOkPattern. A match gives Received and shows either the reply
                        // itself or the standard success text, and a mismatch gives SendError.
                        case L0TwoWayState.StateSent:
                            if (Utilities.Match(this.ResultOkPattern, message))
                            {
                                State = L0TwoWayState.StateReceived;
                                if (ShowOriginal)
                                {
                                    tr.WriteTraceLine("OK/Original: " + ToString());
                                    Utilities.ShowMessage(string.Empty, message, MessageBoxIcon.Asterisk);
                                }
                                else
                                {
                                    tr.WriteTraceLine("OK: " + ToString());
                                    Utilities.ShowMessage(MessageID.VoucherEnteredSuccessfuly, "OK");
                                }
                            }
                            else
                            {
                                State = L0TwoWayState.StateSendError;
                                tr.WriteErrorLine("Doesn't match:" + ToString());
                                Utilities.ShowMessage(MessageID.VoucherFailedToBeEnteredClickOnTheLinkBelowToSubmitTheDetailsAgain, message);
                            }
                            break;
                        // In any other state, such as Canceled or TimedOut, the reply is just
                        // shown as it is.
                        default:
                            Utilities.ShowMessage(string.Empty, message, MessageBoxIcon.Asterisk);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    tr.WriteErrorLine(ex);
                    State = L0TwoWayState.StateSendError;
                    Utilities.ShowMessage(MessageID.VoucherFailedToBeEnteredClickOnTheLinkBelowToSubmitTheDetailsAgain, message);
                }
            }
        }
        /// <summary>
        /// Init a thread for timeout
        /// </summary>
        private void InitTimout()
        {
            // With a zero or negative Timeout, no thread starts, and Busy is cleared only by a
            // reply or by Cancel.
            if (Timeout <= 0)
                return;

            Thread thr = new Thread(new ThreadStart(Run));
            thr.Name = "WVou";
            // As a background thread it does not keep the process alive. It copies the caller's
            // culture so any message it shows uses the same language.
            thr.IsBackground = true;
            thr.CurrentCulture = Thread.CurrentThread.CurrentCulture;
            thr.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            thr.Start();
        }
        /// <summary>
        /// Reads sendSeq when the thread starts, then polls once a second for up to Timeout ticks,
        /// stopping early when Busy clears or a newer send changes sendSeq. For example, with
        /// Timeout 15 and no reply, after about 15 seconds it finds Busy still true and the same
        /// sequence, sets State to TimedOut, clears Busy and shows UnableToFetchData.
        /// </summary>
        private void Run()
        {
            using(Tracer tr=new Tracer())
            {
                try
                {
                    int i;
                    int seq = this.sendSeq;
                    for (i = 0; i < this.Timeout; i++)
                    {
                        Thread.Sleep(1000);
                        if (this.Busy == false || seq != this.sendSeq)
                            break;
                    }
                    if (this.Busy == true && seq == this.sendSeq)
                    {
                        EnvironmentData.BaseLogger.Log(TraceLevel.Error, "Timeout: " + this);
                        TimeSent = DateTime.Now;
                        this.Busy = false;
                        State = L0TwoWayState.StateTimedOut;
                        Utilities.ShowMessage(MessageID.UnableToFetchData, "Timeout");
                    }
                    else
                    {
                        tr.WriteTraceLine("Done: " + this.PrintBusy());
                    }
                }
                catch (Exception ex)
                {
                    tr.WriteErrorLine("Run: " + ex);
                }
            }
        }
        private void UssdSessionCanceled(object sender, UssdCanceledEventArgs ussdEvent)
        {
            // Only cancellation of the USSD type used by CallUssd is handled here. The handler
            // removes itself, so it reacts at most once per subscription.
            if (ussdEvent.UssdType == USSD.UssdCheckFreecell)
            {
                using (Tracer tr = new Tracer())
                {
                    tr.WriteTraceLine("Ussd command {0} canceled, reason = {1}", ussdEvent.UssdType.ToString(), ussdEvent.ResultCode);
                }

                // UnSubscribe
                Utilities.RemotingInterface.OnUssdCanceled -= this.UssdSessionCanceled;

                // State becomes TimedOut for every cancel reason. Only a session-termination
                // timeout with Timeout 0 is left without a message.
                State = L0TwoWayState.StateTimedOut;

                // if timeout OK than and nothing to show
                if (ussdEvent.ResultCode == UssdResultCode.UssdSessionTerminatonTimeout && Timeout == 0)
                    return;

                Utilities.ShowMessage(MessageID.UnableToFetchData, ussdEvent.ResultCode.ToString());
            }
            return;
        }
        #endregion
    }
    #endregion
}
