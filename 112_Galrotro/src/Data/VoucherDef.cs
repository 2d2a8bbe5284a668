/*
 * Holds the XML-serializable settings for submitting a voucher code and optional pass over SMS,
 * USSD or a web-service call, together with the runtime state of the current request. Send checks
 * the code and pass, fills the Command template (or keeps code and pass aside for the web-service
 * call) and queues the network work on a thread-pool thread; SMS sends also start a one-second
 * polling timeout thread. Replies come back through the IsResponse overloads, and CheckMessage
 * compares them with ResultOkPattern, updates State, Busy, TimeReceived and Message, and shows the
 * outcome. Busy, State, sendSeq and TimeSent are read and written by the calling thread, pool
 * workers and the timeout thread without locking. WsCallDef turns its WsParam lists into typed
 * name/value dictionaries and fills %name% placeholders in its result, message box text and
 * browser URL.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Forms;
using System.Threading;
using System.Xml.Serialization;

using Galrotro.Base.Contracts;
using Galrotro.Common;
using Galrotro.LogEngine;

namespace Galrotro.Data
{
    /// <summary>
    /// Definition of Voucher.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class VoucherDef
    {
        /// <summary>
        /// Placeholders that Send replaces in Command, and that CallWs matches as whole input
        /// values; e.g. Command "*123*%CODE%#" with code 1234 becomes "*123*1234#".
        /// </summary>
        public const string CODE = "%CODE%";
        public const string PASS = "%PASS%";

        /// <summary>
        /// Send and Cancel throw on a disabled definition, and the SMS IsResponse overload ignores
        /// replies for it.
        /// </summary>
        [XmlAttribute("Enabled")]
        public bool Enabled { get; set; }

        /// <summary>
        /// Checked against the code with Utilities.Match after the length check; a mismatch raises
        /// the same size error as a bad length.
        /// </summary>
        [XmlAttribute("InputPattern")]
        public string InputPattern { get; set; }

        /// <summary>
        /// Minimum length of the voucher code.
        /// </summary>
        [XmlAttribute("MinLen")]
        public int MinLen { get; set; }

        /// <summary>
        /// Maximum length of the voucher code.
        /// </summary>
        [XmlAttribute("MaxLen")]
        public int MaxLen { get; set; }

        [XmlAttribute("Command")]
        public string Command { get; set; }

        /// <summary>
        /// A reply matching this pattern turns a Running request into OK in CheckMessage; any other
        /// reply to a Running request marks it Error.
        /// </summary>
        [XmlAttribute("ResultOkPattern")]
        public string ResultOkPattern { get; set; }

        /// <summary>
        /// Seconds. Run uses it as a count of one-second sleeps, and it is passed to
        /// SendUssdCommand and the web-service proxy. Zero starts no SMS timeout thread and lets
        /// Send go ahead even while Busy.
        /// </summary>
        [XmlAttribute("Timeout")]
        public int Timeout { get; set; }

        /// <summary>
        /// When false the pass is neither length- nor pattern-checked nor put into Command, though
        /// Send still requires it to be non-null.
        /// </summary>
        [XmlAttribute("UsePass")]
        public bool UsePass { get; set; }

        [XmlAttribute("PassPattern")]
        public string PassPattern { get; set; }

        [XmlAttribute("PassMinLen")]
        public int PassMinLen { get; set; }

        [XmlAttribute("PassMaxLen")]
        public int PassMaxLen { get; set; }

        string voucherCodeTitle;
        [XmlAttribute("VoucherCodeTitle")]
        public string VoucherCodeTitle
        {
            // The getter asks Locs for the text under this key, passing the XML-configured value
            // as the second argument; the setter stores only the configured value. The three
            // labels below work the same way.
            get { return Locs.ReadLocalizedText("VoucherCodeTitle", this.voucherCodeTitle); }
            set { this.voucherCodeTitle = value; }
        }

        string voucherCodeLabel;
        [XmlAttribute("VoucherCodeLabel")]
        public string VoucherCodeLabel
        {
            get { return Locs.ReadLocalizedText("VoucherCodeLabel", this.voucherCodeLabel); }
            set { this.voucherCodeLabel = value; }
        }

        string voucherPassLabel;
        [XmlAttribute("VoucherPassLabel")]
        public string VoucherPassLabel
        {
            get { return Locs.ReadLocalizedText("VoucherPassLabel", this.voucherPassLabel); }
            set { this.voucherPassLabel = value; }
        }

        string voucherCodeRunning;
        [XmlAttribute("VoucherCodeRunning")]
        public string VoucherCodeRunning
        {
            get { return Locs.ReadLocalizedText("VoucherCodeRunning", this.voucherCodeRunning); }
            set { this.voucherCodeRunning = value; }
        }

        /// <summary>
        /// Picks the branch in Send, ToString and PrintBusy; USSD requests skip the Busy, sendSeq
        /// and timeout bookkeeping.
        /// </summary>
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

        public Localisations Locs { get; set; }

        /// <summary>
        /// wsCode and wsPass keep the last code and pass from Send for CallWs to put in;
        /// wsResultTemplate is the first WsCall.Result seen; sendSeq counts non-USSD sends so a
        /// timeout thread can tell whether a newer send has replaced the one it watches.
        /// </summary>
        private string wsCode;
        private string wsPass;
        private string wsResultTemplate;
        private int sendSeq;

        /// <summary>
        /// To track the state of the command, in Sending..., Done or Timeout.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        internal bool Busy { get; set; }

        /// <summary>
        /// The time in which the message is sent to the network.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        internal DateTime TimeSent { get; set; }

        /// <summary>
        /// The time the message is received by the Pc.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        internal DateTime TimeReceived { get; set; }

        /// <summary>
        /// The message received from network in response to the sending.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public string Message { get; set; }

        /// <summary>
        /// Send sets Running; CheckMessage, Cancel, Run, UssdSessionCanceled or a failed USSD send
        /// then move it to OK, Error, Canceled or Timeout.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public TwoWayState State { get; set; }  

        /// <summary>
        /// Constructor.
        /// </summary>
        public VoucherDef()
        {
            Enabled = false;
            InputPattern = string.Empty;
            MinLen = 16;  // Initial default min
            MaxLen = 16;  // Initial default max
            Command = string.Empty;
            ResultOkPattern = string.Empty;
            UsePass = false;
            PassMinLen = 16;  // Initial default min
            PassMaxLen = 16;  // Initial default max
            PassPattern = string.Empty;
            Timeout = 15; // Just a wait time. Command may finish earlier
            OutUssd = new OutUssdDef();
            InUssd = new InUssdDef();
            InSMS = new InSMSDef();
            OutSMS = new OutSMSDef();
            WsCall = new WsCallDef();
            ShowOriginal = false;
            TimeSent = DateTime.MinValue;
            TimeReceived = DateTime.MinValue;
            Message = string.Empty;
            this.State = TwoWayState.NotStarted;
            voucherCodeTitle = string.Empty;
            voucherCodeLabel = string.Empty;
            voucherCodeRunning = string.Empty;
            voucherPassLabel = string.Empty;
            Locs = new Localisations();
        }

        /// <summary>
        /// Builds the status suffix used in traces and ToString: empty for USSD, otherwise Busy,
        /// State, the sent and received times to the millisecond (DateTime.MinValue printed as "-")
        /// and the last reply if any.
        /// </summary>
        public string PrintBusy()
        {
            string busy;
            if (Type == ChannelType.Ussd)
            {
                busy = string.Empty;
            }
            else
            {
                busy = " Busy=" + FormatHandler.TF(Busy) + ";State=" + this.State;
                if (TimeSent == DateTime.MinValue)
                    busy += " Sent:-";
                else
                    busy += " Sent:" + TimeSent.ToString("dd/MM/yyyy HH:mm:ss.fff");
                if (TimeReceived == DateTime.MinValue)
                    busy += " Rcvd:-";
                else
                    busy += " Rcvd=" + TimeReceived.ToString("dd/MM/yyyy HH:mm:ss.fff");
                if (!string.IsNullOrEmpty(Message))
                    busy += " Msg=" + Message;
            }
            return busy;
        }

        public override string ToString()
        {
            // Pass limits and pattern are printed only when UsePass is set; the pass value itself
            // is not part of this text.
            string pass = string.Empty;
            if (UsePass)
            {
                pass = " PassMin|Max|Pattern=" + this.PassMinLen + "|" + this.PassMaxLen + "|" + this.PassPattern;
            }
            string cmdDetails = string.Empty;
            // Only the active channel's sub-definitions are appended.
            switch (Type)
            {
                case ChannelType.Sms:
                    if (this.OutSMS != null)
                        cmdDetails += " OUT:" + OutSMS.ToString();
                    if (this.InSMS != null)
                        cmdDetails += " IN:" + InSMS.ToString();
                    break;
                case ChannelType.Ussd:
                    if (this.OutUssd != null)
                        cmdDetails += " OUT:" + OutUssd.ToString();
                    if (this.InUssd != null)
                        cmdDetails += " IN:" + InUssd.ToString();
                    break;
                case ChannelType.WSCall:
                    cmdDetails += " " + WsCall.ToString();
                    break;
            }
            return "Voucher Enabled=" + FormatHandler.TF(Enabled) + ";ShowOriginal=" + FormatHandler.TF(ShowOriginal) + 
                PrintBusy() + Environment.NewLine +
                ";InPat=" + InputPattern + ";Min|MAX=" + MinLen + "|" + MaxLen + pass + cmdDetails + "; Command=" + Command + "; ResPat=" + ResultOkPattern + "; Timeout=" + this.Timeout;
        }

        /// <summary>
        /// Checks and dispatches one voucher request. The checks run in order: enabled, non-empty
        /// code, non-null pass, opco and mcp, code length within MinLen..MaxLen inclusive, pass
        /// length when UsePass, then both patterns; with the default 16/16, a 15-character code
        /// fails. Length and pattern failures all raise QualaliaException with the voucher-size
        /// message. The network call runs on a pool thread, so Send returns before any reply
        /// arrives.
        /// </summary>
        public void Send(string code, string pass, OPCO opco, MobileConnectProfile mcp)
        {
            if (!Enabled)
                throw new InvalidOperationException("Not enabled!");
            if (string.IsNullOrEmpty(code))
                throw new ArgumentNullException("code");
            if (pass == null)
                throw new ArgumentNullException("pass");
            if (opco == null)
                throw new ArgumentNullException("opco");
            if (mcp == null)
                throw new ArgumentNullException("mcp");
            int len = code.Length;
            if (len < MinLen || len > MaxLen)
                throw new QualaliaException("PrepayTopup:Code", MessageID.APP_COM_VOUCHER_SIZE);
            if (UsePass)
            {
                len = pass.Length;
                if (len < PassMinLen || len > PassMaxLen)
                    throw new QualaliaException("PrepayTopup:Pass", MessageID.APP_COM_VOUCHER_SIZE);
            }
            if (!Utilities.Match(InputPattern, code))
                throw new QualaliaException("PrepayTopup:Code", MessageID.APP_COM_VOUCHER_SIZE);
            if (UsePass && !Utilities.Match(PassPattern, pass))
                throw new QualaliaException("PrepayTopup:Pass", MessageID.APP_COM_VOUCHER_SIZE);

	        // The trace label shows the code but masks the pass.
	        using (Tracer tracer = new Tracer(code + ";P=***"))
	        {
                // A non-USSD send is refused while an earlier one is still Busy, unless Timeout is
                // 0; the refusal is only traced, so the caller gets no exception. Incrementing
                // sendSeq makes any timeout thread still watching an older send stop without
                // acting.
                if (Type != ChannelType.Ussd)
                {
                    if (Busy && Timeout != 0)
                    {
                        tracer.WriteErrorLine("Voucher: Busy since " + this.TimeSent.ToString("dd/MM/yyyy HH:mm:ss.fff"), new object[0]);
                        return;
                    }
                    Busy = true;
                    sendSeq++;
                    TimeSent = DateTime.Now;
                }

		        string msg = string.Empty;
		        this.State = TwoWayState.Running;
		        if (Type == ChannelType.WSCall)
		        {
			        // The code and PIN are kept aside and put in place of the placeholders when
			        // the call is made, so the configured inputs keep their placeholders for
			        // later sends.
			        this.wsCode = code;
			        this.wsPass = pass;
			        tracer.WriteTraceLine(ToString() + Environment.NewLine + msg, new object[0]);
		        }
		        else
		        {
			        // For SMS and USSD the template is filled here; %PASS% stays untouched in the
			        // text when UsePass is false.
			        msg = Command.Replace(CODE, code);
			        if (UsePass)
				        msg = msg.Replace(PASS, pass);
		        }

                // Each channel's sub-definition gets the filled message before its worker is
                // queued, because the worker sends OutSMS.Msg or OutUssd.Msg.
                switch (Type)
		        {
                    case ChannelType.Sms:
				        OutSMS.Msg = msg;
				        tracer.WriteTraceLine(ToString() + Environment.NewLine + Command, new object[0]);
				        // CallSms runs on a pool thread, so it may start before or after the
				        // timeout thread below.
				        ThreadPool.QueueUserWorkItem(delegate { CallSms(opco, mcp); });
                        // Wait for response as well if timeout set
                        InitTimout();
                        break;

                    case ChannelType.Ussd:
                        OutUssd.Msg = msg;
				        // No timeout thread is started for USSD; Timeout goes to SendUssdCommand,
				        // and a cancel arrives through UssdSessionCanceled.
				        ThreadPool.QueueUserWorkItem(delegate { CallUssd(opco, mcp); });
                        break;

                    case ChannelType.WSCall:
				        // No timeout thread either; the proxy receives Timeout itself, and CallWs
				        // clears Busy when it finishes.
				        ThreadPool.QueueUserWorkItem(delegate { CallWs(opco, mcp); });
				        break;
		        }
            }
        }

        /// <summary>
        /// Cancel this in case active.
        /// </summary>
        public DialogResult Cancel()
        {
            // Clears Busy whatever the state, so a waiting timeout thread ends by logging Done
            // instead of timing out. Only a Running request becomes Canceled and returns OK;
            // otherwise DialogResult.Cancel is returned.
            if (!Enabled)
                throw new InvalidOperationException("Not enabled!");
            using (Tracer tracer = new Tracer(PrintBusy()))
            {
                Busy = false;
                if (this.State == TwoWayState.Running)
                {
                    this.State = TwoWayState.Canceled;
                    Utilities.ShowMessage(MessageID.APP_COM_VOUCHER_CANCELED, "Cancel");
                    return DialogResult.OK;
                }
                else
                {
                    return DialogResult.Cancel;
                }
            }
        }

        /// <summary>
        /// SMS reply check: InSMS.IsSpecial decides whether the message belongs to this voucher; a
        /// match goes through CheckMessage and is returned, otherwise null. An empty sender number
        /// never matches.
        /// </summary>
        internal InSMSDef IsResponse(string fromNumber, string message, MobileConnectProfile mcp, MessageClass isClass)
        {
            if (Enabled && !string.IsNullOrEmpty(fromNumber))
            {
                InSMSDef isMsg = this.InSMS.IsSpecial(fromNumber, message, DateTime.Now, mcp, isClass);
                if (isMsg != null)
                {
                    CheckMessage(message);
                    return isMsg;
                }
            }
            return null;
        }

        /// <summary>
        /// USSD reply check through InUssd.IsSpecial. A match goes through CheckMessage and also
        /// unsubscribes the cancel handler, so a later USSD cancel no longer turns the finished
        /// request into Timeout.
        /// </summary>
        public InUssdDef IsResponse(string message, MobileConnectProfile mcp)
        {
            InUssdDef isMsg = this.InUssd.IsSpecial(message, mcp);
            if (isMsg != null)
            {
                CheckMessage(message);
                Utilities.RemotingInterface.OnUssdCanceled -= new EventHandler<UssdCanceledEventArgs>(UssdSessionCanceled);
                return isMsg;
            }
            return null;
        }

        /// <summary>
        /// Runs on a pool thread. The cancel handler is removed before being added so repeated
        /// sends leave a single subscription, and it is attached only after SendUssdCommand returns
        /// without throwing.
        /// </summary>
        private void CallUssd(OPCO opco, MobileConnectProfile mcp)
        {
            Tracer tracer = new Tracer();
            try
            {
                this.TimeSent = DateTime.Now;
                Utilities.RemotingInterface.SendUssdCommand(USSD.Service, OutUssd.Number + OutUssd.Msg, this.Timeout);
                Utilities.RemotingInterface.OnUssdCanceled -= new EventHandler<UssdCanceledEventArgs>(UssdSessionCanceled);
                Utilities.RemotingInterface.OnUssdCanceled += new EventHandler<UssdCanceledEventArgs>(UssdSessionCanceled);
            }
            catch (InvalidOperationException ioe)
            {
                // An InvalidOperationException is traced by its message only, any other exception
                // in full; both end in Error.
                tracer.WriteErrorLine(ioe.Message, new object[0]);
                this.State = TwoWayState.Error;
            }
            catch (Exception e)
            {
                tracer.WriteErrorLine(e);
                this.State = TwoWayState.Error;
            }
            finally
            {
                tracer.Dispose();
            }
        }

        /// <summary>
        /// Runs on a pool thread. A failed send is only traced, so Busy and State are left for the
        /// timeout thread, a reply or Cancel to change.
        /// </summary>
        private void CallSms(OPCO opco, MobileConnectProfile mcp)
        {
            Tracer tracer = new Tracer(OutSMS);
            try
            {
                InSMS.TimeSent = DateTime.MinValue;
                SendSmsMode mode = SendSmsMode.DirectSend;
                // The OutBox setting selects outbox mode over direct send; each send gets a new
                // Guid.
                if (OutSMS.OutBox)
                    mode = SendSmsMode.Outbox;
                this.TimeSent = DateTime.Now;
                Utilities.RemotingInterface.SendSms(Guid.NewGuid(), OutSMS.Number, OutSMS.Msg, DateTime.Now, mode);
            }
            catch (Exception e)
            {
                tracer.WriteErrorLine(e);
            }
            finally
            {
                tracer.Dispose();
            }
        }

        /// <summary>
        /// Runs on a pool thread and does nothing when WsCall is disabled, though Busy is still
        /// cleared in finally.
        /// </summary>
        private void CallWs(OPCO opco, MobileConnectProfile mcp)
        {
            Tracer tracer = new Tracer(WsCall);
            try
            {
                if (this.WsCall.Enabled)
                {
                    // When the TEST registry value contains "simulatewscall;" in any case, the URL
                    // and namespace are overwritten in the WsCall object itself, so later calls
                    // keep the override.
                    string test = RegistryData.ReadMisaliaRegistry(RegistryData.Where.Both, "TEST", true);
                    if (!string.IsNullOrEmpty(test) && test.IndexOf("simulatewscall;", StringComparison.OrdinalIgnoreCase) != -1)
                    {
                        // Force internal overrides
                        this.WsCall.WsUrl = "http://localhost/GalrotroService/Service1.asmx";
                        this.WsCall.TargetNamespace = "http://tempuri.org/";
                    }

                    WebServiceProxy wsProxy = new WebServiceProxy(this.WsCall.Protocol, this.WsCall.TargetNamespace, null, null, this.Timeout);
                    Dictionary<string, object> wsInputs = WsCall.WsInputsDic();
                    Dictionary<string, object> wsOutputs = WsCall.WsOutputsDic();
                    // The keys are copied to a list because values are reassigned while looping.
                    // Only string values change: a value exactly equal to %CODE% or %PASS% becomes
                    // the kept code or pass, then Utilities.ReplaceSpecialVars runs on every
                    // string value; e.g. input Code = "%CODE%" with code 1234 becomes "1234",
                    // while "x%CODE%" is not replaced here.
                    foreach (string s in new List<string>(wsInputs.Keys))
                    {
                        if (wsInputs[s].GetType().Name == "String")
                        {
                            if ((string)wsInputs[s] == VoucherDef.CODE)
                                wsInputs[s] = wsCode;
                            else if ((string)wsInputs[s] == VoucherDef.PASS)
                                wsInputs[s] = wsPass;
                            wsInputs[s] = Utilities.ReplaceSpecialVars((string)wsInputs[s], mcp);
                        }
                    }

                    this.TimeSent = DateTime.Now;
                    // Outputs are passed by ref so the proxy can fill in returned values; Result
                    // is expanded only when the call reports success.
                    if (wsProxy.CallWsMethod(WsCall.WsUrl, WsCall.MethodName, wsInputs, ref wsOutputs))
                    {
                        // The Result template is kept aside on the first call, so each call
                        // expands the original %name% placeholders.
                        if (WsCall.Action == MessagePostAction.Voucher)
                        {
                            if (wsResultTemplate == null)
                                wsResultTemplate = WsCall.Result;
                            string s = wsResultTemplate;
                            // E.g. a template "Balance %Amount%" with string output Amount = "10"
                            // gives "Balance 10"; non-string outputs are not substituted.
                            this.WsCall.Result = WsCallDef.ReplaceSpecialVars(s, wsOutputs, mcp);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                tracer.WriteErrorLine(e);
            }
            finally
            {
                // Clearing Busy here, after success, failure or a disabled call, ends the busy
                // period of a web-service request.
                this.Busy = false;
                tracer.Dispose();
            }
        }

        /// <summary>
        /// Records a reply that has been matched to this voucher: clears Busy, stamps TimeReceived
        /// and stores the text, which also stops a waiting timeout thread. Only a Running request
        /// is judged against ResultOkPattern; in any other state the raw reply is just shown, e.g.
        /// a reply after a timeout is displayed but State stays Timeout.
        /// </summary>
        private void CheckMessage(string message)
        {
            Tracer tracer = new Tracer(PrintBusy());
            try
            {
                this.Busy = false;
                this.TimeReceived = DateTime.Now;
                this.Message = message;
                switch (this.State)
                {
                    case TwoWayState.Running:
                        if (Utilities.Match(ResultOkPattern, message))
                        {
                            this.State = TwoWayState.OK;
                            // ShowOriginal displays the network's own reply text instead of the
                            // standard OK message.
                            if (ShowOriginal)
                            {
                                tracer.WriteTraceLine("OK/Original: " + ToString(), new object[0]);
                                Utilities.ShowMessage(string.Empty, message, MessageBoxIcon.Asterisk);
                            }
                            else
                            {
                                tracer.WriteTraceLine("OK: " + ToString(), new object[0]);
                                Utilities.ShowMessage(MessageID.APP_COM_VOUCHER_OK, "OK");
                            }
                        }
                        else
                        {
                            this.State = TwoWayState.Error;
                            tracer.WriteErrorLine("Doesn't match:" + ToString(), new object[0]);
                            Utilities.ShowMessage(MessageID.APP_COM_VOUCHER_ERR, message);
                        }
                        break;
                    case TwoWayState.NotStarted:
                    case TwoWayState.OK:
                    case TwoWayState.Error:
                    case TwoWayState.Canceled:
                    case TwoWayState.Timeout:
                        Utilities.ShowMessage(string.Empty, message, MessageBoxIcon.Asterisk);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                // A failure while judging or showing the reply marks Error and shows the reply
                // under the error message.
                tracer.WriteErrorLine(e);
                this.State = TwoWayState.Error;
                Utilities.ShowMessage(MessageID.APP_COM_VOUCHER_ERR, message);
            }
            finally
            {
                tracer.Dispose();
            }
        }

        /// <summary>
        /// Starts a background thread running Run only when Timeout is positive; it copies the
        /// caller's cultures so formatting and resource lookups on that thread follow the caller's.
        /// </summary>
        private void InitTimout()
        {
            if (this.Timeout > 0)
            {
                Thread thread = new Thread(new ThreadStart(this.Run));
                thread.Name = "WVou";
                thread.IsBackground = true;
                thread.CurrentCulture = Thread.CurrentThread.CurrentCulture;
                thread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
                thread.Start();
            }
        }

        /// <summary>
        /// Sleeps one second at a time up to Timeout times, stopping early when Busy clears or
        /// sendSeq changes, and always sleeps at least once. It declares a timeout only if the same
        /// send is still Busy; e.g. with Timeout 15 and a reply after 4 s, it exits after the 4th
        /// or 5th sleep and logs Done.
        /// </summary>
        private void Run()
        {
            Tracer tracer = new Tracer();
            try
            {
                int lp = 0;
                // seq marks the send this thread watches; a newer Send increments sendSeq and
                // makes this thread finish without acting.
                int seq = this.sendSeq;
                do
                {
                    Thread.Sleep(1000);
                    lp++;
                } while (lp < Timeout && Busy && seq == this.sendSeq);
                if (Busy && seq == this.sendSeq)
                {
                    EnvironmentData.BaseLogger.Log(TraceLevel.Error, "Timeout: " + this);
                    this.TimeSent = DateTime.Now;
                    Busy = false;
                    this.State = TwoWayState.Timeout;
                    Utilities.ShowMessage(MessageID.APP_COM_VOUCHER_TIMEOUT, "Timeout");
                }
                else
                {
                    tracer.WriteTraceLine("Done: " + PrintBusy(), new object[0]);
                }
            }
            catch (Exception e)
            {
                tracer.WriteErrorLine("Run: " + e, new object[0]);
            }
            finally
            {
                tracer.Dispose();
            }
        }

        /// <summary>
        /// Reacts only to service USSD cancels: it unsubscribes itself, marks Timeout and shows the
        /// result code as a timeout message, except in the aborted case below.
        /// </summary>
        private void UssdSessionCanceled(object sender, UssdCanceledEventArgs ussdEvent)
        {
            if (ussdEvent.UssdType == USSD.Service)
            {
                using (Tracer t = new Tracer())
                {
                    t.WriteTraceLine("Ussd command {0} canceled, reason = {1}", new object[] { ussdEvent.UssdType.ToString(), ussdEvent.ResultCode });
                }
                Utilities.RemotingInterface.OnUssdCanceled -= new EventHandler<UssdCanceledEventArgs>(UssdSessionCanceled);
                this.State = TwoWayState.Timeout;
                // Code 10 = Command was aborted. Only valid if timeout = 0 ! 
                if (ussdEvent.ResultCode == UssdResultCode.CommandAborted && this.Timeout == 0)
                    return;
                Utilities.ShowMessage(MessageID.APP_COM_VOUCHER_TIMEOUT, ussdEvent.ResultCode.ToString());
            }
        }
    }

    /// <summary>
    /// Describes a certain WS command.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class WsCallDef
    {
        [XmlAttribute("Enabled")]
        public bool Enabled { get; set; }

        /// <summary>
        /// CallWs expands Result only for the Voucher action; the default is MessageBox.
        /// </summary>
        [XmlAttribute("Action")]
        public MessagePostAction Action { get; set; }

        /// <summary>
        /// The URL for target.
        /// </summary>
        [XmlAttribute("Url")]
        public string WsUrl { get; set; }

        /// <summary>
        /// The target namespace where this method resides.
        /// </summary>
        [XmlAttribute("TargetNamespace")]
        public string TargetNamespace { get; set; }

        [XmlAttribute("Protocol")]
        public WsProtocol Protocol { get; set; }

        [XmlAttribute("MethodName")]
        public string MethodName { get; set; }

        /// <summary>
        /// Repeated WsInput and WsOutput XML elements; each becomes one dictionary entry keyed by
        /// Name, so duplicate names make WsInputsDic or WsOutputsDic throw.
        /// </summary>
        [XmlElement("WsInput", typeof(WsParam))]
        public List<WsParam> WsInputs { get; set; }

        [XmlElement("WsOutput", typeof(WsParam))]
        public List<WsParam> WsOutputs { get; set; }

        public QualaliaPlugin Plugin { get; set; }

        public QualaliaMessage MsgBox { get; set; }

        /// <summary>
        /// The result of the action, used in conjunction with the action types Voucher or PostTest.
        /// </summary>
        public string Result { get; set; }

        public UrlDef Url { get; set; }

        public WsCallDef()
        {
            this.Action = MessagePostAction.MessageBox;
            this.Protocol = WsProtocol.SoapHttp;
            this.TargetNamespace = string.Empty;
            this.WsUrl = string.Empty;
            this.MethodName = string.Empty;
            this.WsInputs = new List<WsParam>();
            this.WsOutputs = new List<WsParam>();
            this.Result = string.Empty;
            this.MsgBox = new QualaliaMessage();
            this.Plugin = new QualaliaPlugin();
            this.Url = new UrlDef();
        }

        /// <summary>
        /// Builds a new dictionary on each call, so the substitutions CallWs makes never change the
        /// configured WsInputs.
        /// </summary>
        public Dictionary<string, object> WsInputsDic()
        {
            Dictionary<string, object> dic = new Dictionary<string,object>();
            foreach (WsParam wsp in this.WsInputs)
            {
                AddParam2Dic(wsp, ref dic);
            }
            return dic;
        }

        public Dictionary<string, object> WsOutputsDic()
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            foreach (WsParam wsp in this.WsOutputs)
            {
                AddParam2Dic(wsp, ref dic);
            }
            return dic;
        }

        /// <summary>
        /// Shows MsgBox.Text with %name% placeholders filled from dic; a null or empty Caption is
        /// passed as null, and nothing is shown when MsgBox is null.
        /// </summary>
        public void CallMessageBox(Dictionary<string, object> dic, MobileConnectProfile mcp)
        {
            string caption = null;
            MessageBoxIcon mbi = MessageBoxIcon.Asterisk;
            if (this.MsgBox != null)
            {
                if (!string.IsNullOrEmpty(this.MsgBox.Caption))
                    caption = this.MsgBox.Caption;
                string s = this.MsgBox.Text;
                s = ReplaceSpecialVars(s, dic, mcp);
                mbi = this.MsgBox.Icon;
                Utilities.ShowMessage(caption, s, mbi);
            }
        }

        /// <summary>
        /// Opens the configured URL in the system browser after filling placeholders. For http or
        /// https pages it first checks that a network interface is up and returns with a trace line
        /// otherwise; any other text, including an empty page when no URL is set, goes to the
        /// browser as it is.
        /// </summary>
        public void CallBrowser(Tracer tracer, Dictionary<string, object> dic, MobileConnectProfile mcp)
        {
            string page = string.Empty;
            if (this.Url != null && !string.IsNullOrEmpty(this.Url.URL))
            {
                page = this.Url.URL;
                page = ReplaceSpecialVars(page, dic, mcp);
            }
            if (page.StartsWith(CommonStrings.HttpsUriScheme) || page.StartsWith(CommonStrings.HttpUriScheme))
            {
                if (!System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable())
                {
                    tracer.WriteTraceLine("No IP connection!", new object[0]);
                    return;
                }
            }
            tracer.WriteTraceLine(page, new object[0]);
            QualaliaProcess temp = new QualaliaProcess(EnvironmentData.GetInstance().OperatingSystem.BrowserLocation);
            temp.Param = page;
            temp.Start();
        }

        /// <summary>
        /// An inactive plugin is activated on the calling thread before its execution is queued;
        /// any other state, or a null Plugin, throws ApplicationException. Execution runs on a pool
        /// thread, and ExecutePlugin only traces its exceptions.
        /// </summary>
        public void CallPlugin(Tracer tracer, Dictionary<string, object> dic, MobileConnectProfile mcp)
        {
            if (this.Plugin != null)
            {
                switch (this.Plugin.State)
                {
                    case PluginState.Active:
                        ThreadPool.QueueUserWorkItem(delegate { ExecutePlugin(this, mcp); });
                        break;

                    case PluginState.Inactive:
                        this.Plugin.Activate();
                        ThreadPool.QueueUserWorkItem(delegate { ExecutePlugin(this, mcp); });
                        break;

                    default:
                        throw new System.ApplicationException("Invalid state " + this.Plugin.State);
                }
            }
            else
                throw new System.ApplicationException("No Plugin!");
        }

        /// <summary>
        /// Replaces %key% with each string value in dic, then applies Utilities.ReplaceSpecialVars
        /// with mcp; null or empty input is returned unchanged. Non-string values are skipped, so
        /// "%Count%" for an Integer parameter stays in the text.
        /// </summary>
        public static string ReplaceSpecialVars(string s, Dictionary<string, object> dic, MobileConnectProfile mcp)
        {
            if (!string.IsNullOrEmpty(s))
            {
                foreach (string s2 in dic.Keys)
                {
                    if (dic[s2].GetType().Name == "String")
                        s = s.Replace('%' + s2 + '%', dic[s2].ToString());
                }
                s = Utilities.ReplaceSpecialVars(s, mcp);
            }
            return s;
        }

        /// <summary>
        /// Each parameter is written as Name/Value plus a comma, and Substring drops the last
        /// character before the closing parenthesis; e.g. inputs A=1 and B=2 give
        /// ";WsInputs=(A/1,B/2)".
        /// </summary>
        public override string ToString()
        {
            string inputs = string.Empty;
            inputs += ";WsInputs=(";
            foreach (WsParam wsp in this.WsInputs)
                inputs += wsp.Name + "/" + wsp.Value + ",";
            string outputs = string.Empty;
            outputs += ";WsOutputs=(";
            foreach (WsParam wsp in this.WsOutputs)
                outputs += wsp.Name + "/" + wsp.Value + ",";
            return ("WsCall Protocol=" + this.Protocol + ";TargetNamespace=" + this.TargetNamespace + ";WsUrl=" + this.WsUrl + ";MethodName=" + this.MethodName + inputs.Substring(0, inputs.Length - 1) + ")" + outputs.Substring(0, outputs.Length - 1) + ")");
        }

        /// <summary>
        /// Runs on a pool thread; plugin exceptions are traced and do not leave the callback.
        /// </summary>
        private static void ExecutePlugin(WsCallDef wsCall, MobileConnectProfile mcp)
        {
            using (Tracer tracer = new Tracer("Caller=" + StackHandler.GetCaller()))
            {
                try
                {
                    wsCall.Plugin.Execute(wsCall, mcp);
                }
                catch (Exception e)
                {
                    tracer.WriteErrorLine(e);
                }
            }
        }

        /// <summary>
        /// Converts the string Value to the type named by Type, so the proxy receives typed
        /// arguments. Empty values become 0, false, 0m, 1900-01-01 or an empty string. Non-empty
        /// Decimal and DateTime values are parsed with the invariant culture, so "12.50" gives
        /// 12.50m on any machine locale. Integer and Boolean use plain Convert calls, and text they
        /// cannot parse throws.
        /// </summary>
        private static void AddParam2Dic(WsParam param, ref Dictionary<string, object> dic)
        {
            string key = new string(param.Name.ToCharArray());
            object value = new object();
            value = null;
            switch (param.Type)
            {
                case WsParamType.Integer:
                    if (string.IsNullOrEmpty(param.Value))
                        value = 0;
                    else
                        value = Convert.ToInt32(param.Value);
                    break;

                case WsParamType.Boolean:
                    if (string.IsNullOrEmpty(param.Value))
                        value = false;
                    else
                        value = Convert.ToBoolean(param.Value);
                    break;

                case WsParamType.Decimal:
                    if (string.IsNullOrEmpty(param.Value))
                        value = Convert.ToDecimal(0, CultureInfo.InvariantCulture.NumberFormat);
                    else
                        value = Convert.ToDecimal(param.Value, CultureInfo.InvariantCulture.NumberFormat);
                    break;

                case WsParamType.DateTime:
                    if (string.IsNullOrEmpty(param.Value))
                        value = Convert.ToDateTime("1900-01-01", CultureInfo.InvariantCulture.DateTimeFormat);
                    else
                        value = Convert.ToDateTime(param.Value, CultureInfo.InvariantCulture.DateTimeFormat);
                    break;

                case WsParamType.String:
                default:
                    if (string.IsNullOrEmpty(param.Value))
                        value = string.Empty;
                    else
                        value = param.Value;
                    break;
            }
            dic.Add(key, value);
        }
    }

    /// <summary>
    /// Describes input or output parameter for a webservice call.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class WsParam
    {
        /// <summary>
        /// Serves both as the dictionary key and as the name inside a %Name% placeholder.
        /// </summary>
        [XmlAttribute("Name")]
        public string Name { get; set; }

        [XmlAttribute("Type")]
        public WsParamType Type { get; set; }

        [XmlAttribute("Value")]
        public string Value { get; set; }

        public WsParam()
        {
            this.Name = string.Empty;
            this.Type = WsParamType.String;
            this.Value = string.Empty;
        }
    }
}
