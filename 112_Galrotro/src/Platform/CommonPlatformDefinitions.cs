/*
 * Configuration types for the platform part of the program, read from and written to XML through
 * the Xml* attributes and shown in property grids through the expandable converter. InUssdDef
 * takes an incoming USSD text, checks it against its pattern, raises a static event and then runs
 * its action: a message box, the browser, a plugin on the thread pool, or nothing. OwnNumberDef
 * turns a comma-separated channel list into Types and TypeCurrent, sends requests over USSD or SMS
 * through Utilities.RemotingInterface, and keeps busy and timing state that PrintBusy reports. The
 * remaining types hold WLAN, priorities-view, registration and ribbon settings, with lookups by
 * enum value or by enum name.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Drawing;
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.Threading;
using System.Windows.Forms;
using System.Security.Cryptography;

using Galrotro.Data;
using Galrotro.LogEngine;
using Galrotro.Common;
using Galrotro.Base.Contracts;

namespace Galrotro.Platform
{
    /// <summary>
    /// Rule for one kind of incoming USSD message; IsSpecial is its only entry point and returns
    /// this instance when the message was accepted and acted on.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class InUssdDef
    {
        /// <summary>
        /// Placeholder that ReplaceSpecialVars replaces with the received message in MsgBox.Text
        /// and Url.URL before the other substitutions run.
        /// </summary>
        public const string VAR_MESSAGE = "%MESSAGE%";

        /// <summary>
        /// Static, so one subscription covers every InUssdDef instance; IsSpecial raises it only
        /// after the pattern check passes and only when EventID is non-empty.
        /// </summary>
        public static event EventHandler<UssdArrivedEventArgs> OnArrived;

        /// <summary>
        /// Defaults leave the rule disabled with an empty pattern, which accepts any text once
        /// enabled; sub-objects are created so the dispatch helpers normally find them non-null.
        /// </summary>
        public InUssdDef()
        {
            Action = MessagePostAction.MessageBox;
            Enabled = false;
            EventID = string.Empty;
            Message = String.Empty;
            MsgBox = new QualaliaMessage();
            OKPattern = String.Empty;
            Plugin = new QualaliaPlugin();
            ReportError = false;
            Result = String.Empty;
            Url = new UrlDef();
        }

        //-----------------------------------------------------------------------------------

        [XmlAttribute("Enabled")]
        public bool Enabled { get; set; }

        /// <summary>
        /// When true, an exception during dispatch is rethrown from IsSpecial as OneParamException;
        /// when false it is only traced and IsSpecial returns null.
        /// </summary>
        [XmlAttribute("ReportError")]
        public bool ReportError { get; set; }

        /// <summary>
        /// Empty means every message is accepted; otherwise CheckMessage passes it with Message to
        /// Utilities.Match.
        /// </summary>
        [XmlAttribute("OKPattern")]
        public string OKPattern { get; set; }

        [XmlAttribute("Action")]
        public MessagePostAction Action { get; set; }

        [XmlAttribute("EventID")]
        public string EventID { get; set; }

        public QualaliaPlugin Plugin { get; set; }

        public QualaliaMessage MsgBox { get; set; }

        /// <summary>
        /// Only read by ToString, and only when Action is MSISDN.
        /// </summary>
        public string Result { get; set; }

        public UrlDef Url { get; set; }

        /// <summary>
        /// Runtime copy of the text last passed to IsSpecial, never null; not written to XML and
        /// hidden from the property grid.
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
        public string Message { get; set; }

        //---------------------------------------------------------------------------------------

        public override string ToString()
        {
            // Base fields first, then EventID when set, then only the sub-object that belongs to
            // the current Action.
            string s = "InUssd Enabled=" + FormatHandler.TF( this.Enabled ) + 
                "; Action=" + this.Action + "; ReportErr=" + FormatHandler.TF( this.ReportError) +
                ";OKPat=" + this.OKPattern + ";Msg=" + this.Message;
            if (!string.IsNullOrEmpty(this.EventID))
            {
                s += ";EV=" + this.EventID;
            }   // if 
            if( Action == MessagePostAction.Plugin )
                s += Environment.NewLine + "  Plugin=" + this.Plugin;
            if (Action == MessagePostAction.MessageBox && MsgBox != null)
                s += Environment.NewLine + "  MsgBox=" + this.MsgBox;
            if (Action == MessagePostAction.Browser && Url != null)
                s += Environment.NewLine + "  Browser=" + Url;
            if (Action == MessagePostAction.MSISDN && !string.IsNullOrEmpty( Result ) )
                s += Environment.NewLine + "  Result=" + Result;
            return s;
        } // ToString


        /// <summary>
        /// Returns this when enabled, the message passes CheckMessage and dispatch does not throw;
        /// returns null when disabled, when the pattern does not match, or when dispatch fails with
        /// ReportError false.
        /// </summary>
        internal InUssdDef IsSpecial( string message, MobileConnectProfile mcp )
        {
            // Message is stored before anything else because the Tracer title below and
            // CheckMessage both read it; a null message is stored as empty, while the event still
            // receives the argument as given.
            if (message == null)
                Message = string.Empty;
            else
                Message = message;

            using (Tracer tracer = new Tracer( this.ToString() ))
            {
                // A disabled rule returns before the pattern check, so the event is not raised for
                // it.
                if (!Enabled)
                {
                    tracer.WriteTraceLine("Ussd not enabled");
                    return null;
                } // if
                if (CheckMessage(this))
                {
                    try
                    {
                        // The event is copied to a local first so an unsubscribe on another thread
                        // between the null test and the call cannot make the call fail.
                        EventHandler<UssdArrivedEventArgs> arrived = OnArrived;
                        if (arrived != null && !string.IsNullOrEmpty( EventID ) )
                            arrived(this, new UssdArrivedEventArgs(EventID, message));
                        // MSISDN and any other value not listed fall through with no action, yet
                        // IsSpecial still returns this, so the message counts as handled.
                        switch (Action)
                        {
                            case MessagePostAction.MessageBox:
                                CallMessageBox(tracer, this, mcp);
                                break;
                            case MessagePostAction.Browser:
                                CallBrowser(tracer, this, mcp);
                                break;
                            case MessagePostAction.Plugin:
                                // Only plugin state errors surface here; the plugin itself runs
                                // later on a pool thread, so its exceptions never reach the catch
                                // below.
                                CallPlugin(this, mcp);
                                break;
                            case MessagePostAction.Ignore:
                                tracer.WriteTraceLine("Ignore, eat Ussd!");
                                break;
                        } // switch
                        return this;
                    }
                    catch (Exception exc)
                    {
                        tracer.WriteErrorLine(exc.ToString());
                        if( ReportError )
                            throw new OneParamException("IsSpecialUssd", MessageID.MsgEUssdPostMessageError, exc.ToString() + Environment.NewLine + this.ToString());
                        return null;
                    } // try&catch
                } // if
                return null;
            } // using
        } // IsSpecial

        /// <summary>
        /// Example: with OKPattern empty any message returns true; otherwise the outcome is
        /// whatever Utilities.Match reports for that pattern and text.
        /// </summary>
        private static bool CheckMessage(InUssdDef incoming)
        {
            if (String.IsNullOrEmpty(incoming.OKPattern))     // No criteria given -> OK
                return true;
            return Utilities.Match( incoming.OKPattern, incoming.Message );
        } // CheckMessage

        /// <summary>
        /// The text defaults to the raw message and the caption to null; a non-empty MsgBox caption
        /// or text replaces them, the text after variable substitution, and the icon always comes
        /// from MsgBox when MsgBox exists.
        /// </summary>
        private static void CallMessageBox(Tracer tracer, InUssdDef incoming, MobileConnectProfile mcp)
        {
            string caption = null;
            string text = incoming.Message;
            MessageBoxIcon icon = MessageBoxIcon.Information;
            if( incoming.MsgBox != null )
            {
                if( !string.IsNullOrEmpty( incoming.MsgBox.Caption ) )
                    caption = incoming.MsgBox.Caption;
                if( !string.IsNullOrEmpty( incoming.MsgBox.Text ) )
                {
                    text = ReplaceSpecialVars( incoming, incoming.MsgBox.Text, mcp );
                } // if
                icon = incoming.MsgBox.Icon;
            } // if
            Utilities.ShowMessage( caption, text, icon );
        } // CallMessageBox

        /// <summary>
        /// Opens the configured browser. The target defaults to the message itself, so a message
        /// that is an absolute address is opened as-is; a non-empty Url.URL takes precedence after
        /// substitution.
        /// </summary>
        private static void CallBrowser(Tracer tracer, InUssdDef incoming, MobileConnectProfile mcp)
        {
            string url = incoming.Message;
            if (incoming.Url != null && !string.IsNullOrEmpty(incoming.Url.URL) )
            {
                url = ReplaceSpecialVars(incoming, incoming.Url.URL, mcp);
            } // if

            Uri uri;
            // Anything that does not parse as an absolute URI is traced and dropped without
            // opening the browser.
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
            {
                tracer.WriteTraceLine("Invalid URL: " + url);
                return;
            } // if
            // AbsoluteUri yields the canonical form of the address, which is what the ordinal
            // prefix checks below and the browser receive.
            url = uri.AbsoluteUri;
                
            // Only http and https targets require a network interface to be up; other schemes are
            // started without this check.
            if (url.StartsWith(CommonStrings.HttpsUriScheme, StringComparison.Ordinal)
                || url.StartsWith(CommonStrings.HttpUriScheme, StringComparison.Ordinal))
            {
                if (!NetworkInterface.GetIsNetworkAvailable())
                {
                    tracer.WriteTraceLine("No IP connection!");
                    return;
                }
            }

            tracer.WriteTraceLine(url);
            // The browser path comes from the environment data singleton, and the address is
            // passed as its only parameter.
            QualaliaProcess proc = new QualaliaProcess(EnvironmentData.GetInstance().OperatingSystem.BrowserLocation);
            proc.Param = url;
            proc.Start();
        } // CallBrowser

        /// <summary>
        /// Substitution runs in a fixed order: the %MESSAGE% placeholder first, then
        /// Utilities.SubString against the message, then the profile-dependent variables from
        /// Utilities.ReplaceSpecialVars. Null or empty input gives an empty string.
        /// </summary>
        private static string ReplaceSpecialVars(InUssdDef incoming, string s, MobileConnectProfile mcp)
        {
            if (string.IsNullOrEmpty(s))
                return string.Empty;
            s = s.Replace(VAR_MESSAGE, incoming.Message);
            s = Utilities.SubString(s, incoming.Message);
            // special variables
            s = Utilities.ReplaceSpecialVars(s, mcp);
            return s;
        } // ReplaceSpecialVars

        /// <summary>
        /// An Active plugin is queued straight away. A Configured one is activated synchronously on
        /// the calling thread first and then queued. Any other state, or a missing plugin, throws
        /// ApplicationException, which IsSpecial catches.
        /// </summary>
        private static void CallPlugin(InUssdDef incoming, MobileConnectProfile mcp)
        {
            if (incoming.Plugin != null)
            {
                switch (incoming.Plugin.State)
                {
                    case L0PluginState.Active:
                        ThreadPool.QueueUserWorkItem(delegate { ExecutePlugin(incoming, mcp); });
                        break;
                    case L0PluginState.Configured:
                        incoming.Plugin.Activate();
                        ThreadPool.QueueUserWorkItem(delegate { ExecutePlugin(incoming, mcp); });
                        break;
                    default:
                        throw new ApplicationException("Invalid state " + incoming.Plugin.State);
                } // switch
            }
            else
                throw new ApplicationException("No Plugin!");
        } // CallPlugin

        /// <summary>
        /// Runs on a thread-pool thread and catches every exception, because an exception left
        /// unhandled on a pool thread ends the process; failures are only traced.
        /// </summary>
        private static void ExecutePlugin(InUssdDef incoming, MobileConnectProfile mcp)
        {
            using (Tracer tracer = new Tracer("Caller=" + StackHandler.GetCaller()))
            {
                try
                {
                    incoming.Plugin.Execute(incoming.Message, mcp);
                }
                catch (Exception exc)
                {
                    tracer.WriteErrorLine(exc);
                } // try&catch
            } // using
        } //  ExecutePlugin
    } // InUssdDef


    //**********************************************************
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class OutSMSDef
    {
        /// <summary>
        /// Enabled, OutBox and ReportError keep the bool default false; SendWhen starts as Never.
        /// </summary>
        public OutSMSDef()
        {
            Number = String.Empty;
            Msg = String.Empty;
            SendWhen = L0Hotspot.Never;
        }

        //-----------------------------------------------------------------------------------

        [XmlAttribute("Enabled")]
        public bool Enabled { get; set; }

        [XmlAttribute("SendWhen")]
        public L0Hotspot SendWhen { get; set; }

        [XmlAttribute("Number")]
        public string Number { get; set; }

        [XmlAttribute("OutBox")]
        public bool OutBox { get; set; }

        [XmlAttribute("ReportError")]
        public bool ReportError { get; set; }

        [XmlAttribute("Msg")]
        public string Msg { get; set; }

        //--------------------------------------------------------------------

        public override string ToString()
        {
            // Msg goes on its own indented line after the flags.
            return "OutSMS Enabled=" + FormatHandler.TF( Enabled ) + ";SendWhen=" + SendWhen + 
                ";Number=" + Number + ";OutBox=" + FormatHandler.TF(OutBox) + ";RepErr=" + FormatHandler.TF(this.ReportError) +
                Environment.NewLine + "\t\t " + Msg;
        } // ToString

    } // OutSMS


    //**********************************************************
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class OwnNumberDef
    {
        /// <summary>
        /// The incoming USSD and SMS rules are switched to the MSISDN action here. The type field
        /// is set directly, bypassing the Type setter, so Types stays null and TypeCurrent None
        /// until Type is assigned.
        /// </summary>
        public OwnNumberDef()
        {
            Enabled = true;
            type = String.Empty;
            OutUssd = new OutUssdDef();
            InUssd = new InUssdDef();
            InUssd.Action = MessagePostAction.MSISDN;
            InSMS = new InSMSDef();
            InSMS.Action = MessagePostAction.MSISDN;
            OutSMS = new OutSMSDef();
            Message = String.Empty;
            Timeout = 15;
            TimeReceived = DateTime.MinValue;
            TimeSent = DateTime.MinValue;
            TypeCurrent = ChannelType.None;
            WsCall = new WsCallDef();
        }

        //-----------------------------------------------------------------------------------

        [XmlAttribute("Enabled")]
        public bool Enabled { get; set; }

        /// <summary>
        /// Backing field holding the raw channel list exactly as assigned.
        /// </summary>
        private string type;

        /// <summary>
        /// Passed unchanged to SendUssdCommand as its timeout argument.
        /// </summary>
        [XmlAttribute("Timeout")]
        public Int32 Timeout { get; set; }

        [XmlIgnore]
        // This channel type will be used for request
        public ChannelType TypeCurrent { get; set; }
        
        [XmlAttribute("Type")]
        // This is the comma separated ChannelType list (will be tried one after another)
        public string Type 
        { 
            get
            {
                return type;
            }
            set
            {
                // The raw string is kept even when none of its entries parse.
                type = value;
                // A null or empty value resets TypeCurrent to None but returns before Types is
                // touched, so Types keeps its previous list.
                if (String.IsNullOrEmpty(value))
                {
                    TypeCurrent = ChannelType.None;
                    logger.Log(TraceLevel.Info, "XmlAttribute Type (channel type) is null or empty -> TypeCurrent=ChannelType.None ");
                    return;
                } // if
                // Example: "Ussd, sms ,bogus" splits into three entries; after trimming and
                // case-insensitive parsing Types becomes [Ussd, Sms], "bogus" is logged and
                // skipped, and TypeCurrent becomes Ussd.
                string[] l = value.Split(new char[] { ',' });     // comma separated list
                List<ChannelType> t = new List<ChannelType>(l.Length);
                foreach (string key in l)
                {
                    if (! string.IsNullOrEmpty(key.Trim()))
                    {
                        string sc = key.Trim();
                        try
                        {
                            // Enum.Parse with ignoreCase true also accepts numeric strings, so
                            // such an entry is added as that numeric channel value.
                            t.Add((ChannelType)Enum.Parse(typeof(ChannelType), sc, true));
                            logger.Log(TraceLevel.Info, "Added channel type " + key.Trim());
                        }
                        catch
                        {
                            logger.Log(TraceLevel.Info, "Can't add channel type " + key.Trim());
                        }
                    } // if
                } // foreach
                // A new list replaces Types on every assignment, so entries from earlier values
                // never accumulate.
                Types = t;
                if (t.Count == 0)
                {
                    logger.Log(TraceLevel.Info, "TypeCurrent=ChannelType.None" );
                    this.TypeCurrent = ChannelType.None;
                }
                else
                {
                    logger.Log(TraceLevel.Info, "TypeCurrent=" + t[0]);
                    this.TypeCurrent = t[0];
                }
            } // set
        } // Type

        /// <summary>
        /// Parsed, ordered channel list built by the Type setter; not serialized.
        /// </summary>
        [XmlIgnore]
        public List<ChannelType> Types { get; set; }

        [XmlElement("OutUssd")]  
        public OutUssdDef OutUssd { get; set; }
        
        [XmlElement("InUssd")]  
        public InUssdDef InUssd { get; set; }

        public InSMSDef InSMS { get; set; }
        
        public OutSMSDef OutSMS { get; set; }  
        
        [XmlElement("WSCall")]  
        public WsCallDef WsCall { get; set; }
        
        // State information

        [XmlIgnore]
        [Browsable(false)]
        internal bool Busy { get; set; }

        [Browsable(false)]
        [XmlIgnore]
        internal DateTime TimeBusy { get; set; }

        [XmlIgnore]
        [Browsable(false)]
        internal DateTime TimeSent { get; set; }
        
        [XmlIgnore]
        [Browsable(false)]
        internal DateTime TimeReceived { get; set; }
        
        [Browsable(false)]
        [XmlIgnore]
        internal string Message { get; set; }

        /// <summary>
        /// Field initializers run before the constructor body, so the logger already exists when
        /// the XmlSerializer later assigns Type; it is excluded from binary serialization.
        /// </summary>
        [NonSerialized]
        private readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Application);

        //--------------------------------------------------------------------------------------

        internal string PrintBusy()
        {
            string busyTime = "-";
            if (TimeBusy != DateTime.MinValue)
                busyTime = " since " + TimeBusy.ToString("dd/MM/yyyy HH:mm:ss.fff");		
            string s = "Busy=" + FormatHandler.TF(Busy) + busyTime;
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
        } // PrintBusy

        //--------------------------------------------------------------------------------------

        public override string ToString()
        {
            string s = "OwnNumber ";
            // Only the channel selected by TypeCurrent is described; None adds nothing before the
            // busy information.
            switch (this.TypeCurrent)
            {
                case ChannelType.Ussd:
                    if (OutUssd != null)
                        s += " OUT:" + OutUssd.ToString();
                    if (InUssd != null)
                        s += " IN:" + InUssd.ToString();
                    break;
                case ChannelType.Sms:
                    if (OutSMS != null)
                        s += " OUT:" + OutSMS.ToString();
                    if (InSMS != null)
                        s += " IN:" + InSMS.ToString();
                    break;
                case ChannelType.Web:
                    s += " " + WsCall.ToString();
                    break;
            } // switch
            return s + PrintBusy();
        } // ToString


        /// <summary>
        /// Sends Number followed directly by Msg as one USSD string. The cancel handler is removed
        /// and then added again so repeated calls leave a single subscription. If the send throws,
        /// the handler is not attached and the error is only traced.
        /// </summary>
        internal void CallUssd(Tracer tracer)
        {
            try
            {
                tracer.WriteTraceLine("OwnNumber: Try via USSD");
                Utilities.RemotingInterface.SendUssdCommand(USSD.Ussd, OutUssd.Number + OutUssd.Msg, Timeout);
                Utilities.RemotingInterface.OnUssdCanceled -= new EventHandler<UssdCanceledEventArgs>(UssdSessionCanceled);
                Utilities.RemotingInterface.OnUssdCanceled += new EventHandler<UssdCanceledEventArgs>(UssdSessionCanceled);
            }
            catch (Exception exc)
            {
                tracer.WriteErrorLine(exc);
            }  // try&catch
        } // CallUssd


        internal void CallSms(Tracer tracer)
        {
            try
            {
                tracer.WriteTraceLine("OwnNumber: Try via SMS");
                // Each request gets a fresh Guid and the current local time and is sent in Packed
                // mode; failures are traced, not rethrown.
                Utilities.RemotingInterface.SendSms(Guid.NewGuid(), OutSMS.Number, OutSMS.Msg, DateTime.Now , SendSmsMode.Packed);
            }
            catch (Exception exc)
            {
                tracer.WriteErrorLine(exc);
            } // try&catch
        } // CallSms

        internal void CallWs(Tracer tracer)
        {
            try
            {
                tracer.WriteTraceLine("OwnNumber: Try via WS");
                // Only writes trace lines; no request is made over this channel.
                tracer.WriteErrorLine("Not implemented yet");
            }
            catch (Exception exc)
            {
                tracer.WriteErrorLine(exc);
            } // try&catch
        } // CallWs

        /// <summary>
        /// Reacts only to cancellations of plain USSD commands and then unsubscribes itself, so a
        /// later cancellation is ignored until CallUssd subscribes again.
        /// </summary>
        internal void UssdSessionCanceled(object sender, UssdCanceledEventArgs ussdEvent)
        {
            if (ussdEvent.UssdType == USSD.Ussd)
            {
                using (Tracer tracer = new Tracer())
                {
                    tracer.WriteTraceLine("Ussd command {0} canceled, reason = {1}", ussdEvent.UssdType.ToString(), ussdEvent.ResultCode);
                    Utilities.RemotingInterface.OnUssdCanceled -= new EventHandler<UssdCanceledEventArgs>(UssdSessionCanceled);
                } // using
            } // if
        }
    } // OwnNumberDef


    //**********************************************************
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class PreferredWlan : IL0OpcoWlanDefinedNetwork
    {
        /// <summary>
        /// Preferred and Locked have private setters. Preferred is assigned only here, so it is
        /// always true.
        /// </summary>
        public PreferredWlan()
        {
            Ssid = string.Empty;
            FileName = string.Empty;
            Preferred = true;
            Locked = true;
        }

        [XmlAttribute("SSID")]
        public string Ssid { get; set; }

        [XmlAttribute("FileName")]
        public string FileName { get; set; }

        [XmlIgnore]
        public bool Preferred { get; private set; }

        // Wird fuer die Serialisierung eingesetzt wegen true/false statt True/False
        [XmlAttribute("Locked")]
        public string LockedString 
        {
            get
            {
                if (this.Locked)
                    return "true";
                else
                    return "false";
            }
            set
            {    
                switch( value )
                {
                    case "true":
                        Locked = true;
                        break;
                    case "false":
                        Locked = false;
                        break;
                    default:
                        Locked = true;
                        break;
                } // switch
            }
        }

        [XmlIgnore]
        public bool Locked { get; private set; }

        /// <summary>
        /// Authentication is set only through this property, so it is either a WisprData or null
        /// and the as-cast here returns the same object.
        /// </summary>
        [XmlElement("WISPr")]
        public WisprData Wispr
        {
            get { return this.Authentication as WisprData; }
            set { this.Authentication = value; }
        }

        [XmlIgnore]
        public IL0OpcoWlanAuthentication Authentication { get; private set; }

        /// <summary>
        /// A missing WISPr block formats as an empty value after "Wispr=".
        /// </summary>
        public override string ToString()
        {
            string wisprString = null;
            if (this.Wispr != null)
                wisprString = this.Wispr.ToString();
            return string.Format("[Ssid={0};FileName={1};Preferred={2};Locked={3};Wispr={4}]",
                Ssid,
                FileName,
                Preferred.ToString(),
                Locked.ToString(),
                wisprString
                );
        } // ToString

    } // PreferredWlan


    //*****************************************************
    /// <summary>
    /// List of preferred WLANs. Used to make the serialized output to XML 
    /// more readable.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class PreferredWlans
    {
        public PreferredWlans()
        {
            this.PreferredWlanList = new List<PreferredWlan>();
        }

        [XmlElement("PreferredWlan", typeof(PreferredWlan))]
        public List<PreferredWlan> PreferredWlanList { get; set; }

        /// <summary>
        /// Example: two entries produce "[Count=2;Wlan_0=[...];Wlan_1=[...]]". A failure such as a
        /// null list returns the exception text instead of throwing.
        /// </summary>
        public override string ToString()
        {
            try
            {
                int n = this.PreferredWlanList.Count;
                System.Text.StringBuilder sb = new System.Text.StringBuilder("[Count=", 400);
                sb.Append(n);
                for (int i = 0; i < n; i++)
                {
                    string wlanString = this.PreferredWlanList[i].ToString();
                    sb.AppendFormat(";Wlan_{0}={1}", i.ToString(), wlanString);
                }
                sb.Append("]");
                return sb.ToString();
            }
            catch (Exception exc)
            {
                return "ToString=" + exc.ToString();
            }
        } // ToString

    } // PreferredWlans

    //*****************************************************
    /// <summary>
    /// Configure the priorities (rank modules) settings for the priorities view.
    /// </summary>
    [Serializable]
    public class PrioritiesViewSettings
    {
        /// <summary>
        /// The five default modules are added through RankModuleSettingList.Add, so each module
        /// type appears at most once.
        /// </summary>
        public PrioritiesViewSettings()
        {
            AllowAddProfiles = true;
            AllowSelectNetworks = true;
            RankModuleSettings = new RankModuleSettingList();
            RankModuleSettings.Add(new RankModuleSetting() { RankModuleType = RankModuleType.Statistic });
            RankModuleSettings.Add(new RankModuleSetting() { RankModuleType = RankModuleType.StatisticRefresh });
            RankModuleSettings.Add(new RankModuleSetting() { RankModuleType = RankModuleType.Hotspots }); 
            RankModuleSettings.Add(new RankModuleSetting() { RankModuleType = RankModuleType.Multimodes }); 
            RankModuleSettings.Add(new RankModuleSetting() { RankModuleType = RankModuleType.HotspotLayer }); 
        }

        [XmlAttribute]
        public bool AllowSelectNetworks { get; set; }

        [XmlAttribute]
        public bool AllowAddProfiles { get; set; }

        [XmlArrayItem("RankModule", typeof(RankModuleSetting))]
        [XmlArray("RankModules")]
        public RankModuleSettingList RankModuleSettings { get; set; }

        /// <summary>
        /// Linear search that returns the first entry with the requested type, or null when there
        /// is none.
        /// </summary>
        public RankModuleSetting this[RankModuleType rankModuleType]
        {
            get
            {
                foreach (RankModuleSetting s in RankModuleSettings)
                {
                    if (s.RankModuleType == rankModuleType)
                    {
                        return s;
                    } // if
                } // foreach
                return null;
            } // get
        }

        /// <summary>
        /// Enum.Parse here is case-sensitive and throws for names that are not members of
        /// RankModuleType.
        /// </summary>
        public RankModuleSetting this[string rankModuleTypeName]
        {
            get
            {
                RankModuleType rankModuleType = (RankModuleType)Enum.Parse(typeof(RankModuleType), rankModuleTypeName);
                return this[rankModuleType];
            }
        }

        public override string ToString()
        {
            return " PrioritiesViewSettings AllowAddProfiles=" + FormatHandler.TF(AllowAddProfiles) + "; AllowSelectNetworks=" 
                + FormatHandler.TF(AllowSelectNetworks) + Environment.NewLine + RankModuleSettings;
        }
    } // PrioritiesViewSettings

    /// <summary>
    /// Configuration entry for single rank module.
    /// </summary>
    [Serializable]
    public class RankModuleSetting
    {
        /// <summary>
        /// An entry starts with type Unknown and profiles shown.
        /// </summary>
        public RankModuleSetting()
        {
            RankModuleType = RankModuleType.Unknown;
            ShowProfiles = true;
        }

        [XmlAttribute("RankModuleType")]
        public RankModuleType RankModuleType { get; set; }

        [XmlAttribute("ShowProfiles")]
        public bool ShowProfiles { get; set; }

        public override string ToString()
        {
            return " RankModuleSetting RankModuleType=" + RankModuleType + "; ShowProfiles=" + FormatHandler.TF( ShowProfiles ) + Environment.NewLine;
        }
    } // RankModuleSetting

    /// <summary>
    /// Add hides List.Add instead of overriding it, so the merge below applies only when called
    /// through a RankModuleSettingList reference.
    /// </summary>
    public class RankModuleSettingList : List<RankModuleSetting>
    {
        /// <summary>
        /// Example: when an entry for Statistic with ShowProfiles true already exists, adding
        /// Statistic with ShowProfiles false only updates the existing entry to false and leaves
        /// the count unchanged.
        /// </summary>
        public void Add(RankModuleSetting setting)
        {
            foreach (RankModuleSetting s in this)
            {
                if (s.RankModuleType == setting.RankModuleType)
                {
                    s.ShowProfiles = setting.ShowProfiles;
                    return;
                }
            } // foreach
            base.Add(setting);
        }
    } // RankModuleSettingList

    //**********************************************************
    // Default CommonRegs - Configuration!
    [Serializable]
    public class CommonRegistrationDef
    {
        [XmlAttribute("Enabled")]
        public bool Enabled { get; set; }

        public string RegistrationLink { get; set; }
        
        public bool Feedback { get; set; }

        /// <summary>
        /// Disabled by default, with no feedback and no registration link.
        /// </summary>
        public CommonRegistrationDef()
        {
            Enabled = false;
            Feedback = false;
            RegistrationLink = null;
        }

        public override string ToString()
        {
            // Each part ends with a line break, and the RegistrationLink part is left out when the
            // link is null.
            return "Enabled="+Enabled.ToString() + Environment.NewLine + ";Feedback=" + Feedback.ToString() + Environment.NewLine +
                (RegistrationLink != null ? (";RegistrationLink=" + RegistrationLink.ToString() + Environment.NewLine) : string.Empty);
        }
    } // CommonRegistrationDef

    
    //***************************************************************

    [Serializable]
    public class RibbonSettings
    {
        /// <summary>
        /// Six default tabs are added to RibbonTabSettings, one per L0RibbonTabType listed.
        /// </summary>
        public RibbonSettings()
        {
            IsMinimized = false;
            RibbonTabSettings = new RibbonTabSettingList();
            RibbonTabSettings.Add(new RibbonTabSetting() { Type = L0RibbonTabType.Operator });
            RibbonTabSettings.Add(new RibbonTabSetting() { Type = L0RibbonTabType.OpcoStarter });
            RibbonTabSettings.Add(new RibbonTabSetting() { Type = L0RibbonTabType.HotspotFinder });
            RibbonTabSettings.Add(new RibbonTabSetting() { Type = L0RibbonTabType.ConnectionSetter });
            RibbonTabSettings.Add(new RibbonTabSetting() { Type = L0RibbonTabType.Help });
            RibbonTabSettings.Add(new RibbonTabSetting() { Type = L0RibbonTabType.Other });
        }

        [XmlAttribute("IsMinimized")]
        public bool IsMinimized { get; set; }

        [XmlElement("RibbonTab", typeof(RibbonTabSetting))]
        public RibbonTabSettingList RibbonTabSettings { get; set; }

        /// <summary>
        /// Returns null when the list itself is null or no tab has the requested type; otherwise
        /// the first match.
        /// </summary>
        public RibbonTabSetting this[L0RibbonTabType type]
        {
            get
            {
                if (RibbonTabSettings == null)
                    return null;
                foreach (RibbonTabSetting s in RibbonTabSettings)
                {
                    if (s.Type == type)
                    {
                        return s;
                    } // if
                } // foreach
                return null;
            } // get
        }

        public RibbonTabSetting this[string type]
        {
            get
            {
                // The name must match an L0RibbonTabType member exactly; Enum.Parse is
                // case-sensitive and throws for unknown names.
                L0RibbonTabType tabType = (L0RibbonTabType)Enum.Parse(typeof(L0RibbonTabType), type);
                return this[tabType];
            }
        }

        public override string ToString()
        {
            return " RibbonSettings IsMinimized=" + FormatHandler.TF(IsMinimized) + Environment.NewLine + RibbonTabSettings;
        }
    } // RibbonSettings

    [Serializable]
    public class RibbonTabSetting
    {
        /// <summary>
        /// A tab starts visible with type Unknown until Type is set.
        /// </summary>
        public RibbonTabSetting()
        {
            Visible = true;
            Type = L0RibbonTabType.Unknown;
        }

        [XmlAttribute("Type")]
        public L0RibbonTabType Type { get; set; }

        [XmlAttribute("Visible")]
        public bool Visible { get; set; }

        public override string ToString()
        {
            return " RibbonTab Type=" + Type + " Visible=" + FormatHandler.TF( Visible ) + Environment.NewLine;
        }
    } // RibbonTabSetting
} // NameSpace
