/*
 * Describes one kind of expected incoming SMS and what to do when it arrives. IsSpecial stores the
 * received phone, text and time on the instance. It accepts the message only if the sender, text
 * and message class match Number, OKPattern and Class, where empty or Default settings match
 * anything. On a match it raises the static OnArrived event when EventID is set, then acts on
 * Action by showing a message box, opening a browser or running a plugin on the thread pool.
 * Placeholders in texts, URLs and plugin messages are filled from the fields IsSpecial just
 * stored.
 */
using System;
using System.ComponentModel;
using System.Net.NetworkInformation;
using System.Web;
using System.Windows.Forms;
using System.Xml.Serialization;
using Galrotro.Base.Contracts;
using Galrotro.Common;
using Galrotro.LogEngine;

namespace Galrotro.Data
{
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class InSMSDef
    {
        public const string VAR_NUMBER = "%NUMBER%";
        public const string VAR_MESSAGE = "%MESSAGE%";
        public const string VAR_TIME_SENT = "%TIME_SENT%";

        /// <summary>
        /// Static, so one subscriber hears matches from every definition; raised only for
        /// definitions with a non-empty EventID.
        /// </summary>
        public static event EventHandler<SmsArrivedEventArgs> OnArrived;

        [XmlAttribute("Enabled")]
        public bool Enabled { get; set; }

        [XmlAttribute("Number")]
        public string Number { get; set; }

        [XmlAttribute("InBox")]
        public bool InBox { get; set; }

        [XmlAttribute("ReportError")]
        public bool ReportError { get; set; }

        [XmlAttribute("Notification")]
        public SmsNotification Notification { get; set; }

        [XmlAttribute("OKPattern")]
        public string OKPattern { get; set; }

        [XmlAttribute("Action")]
        public MessagePostAction Action { get; set; }

        [XmlAttribute("Class")]
        public MessageClass Class { get; set; }

        [XmlAttribute("EventID")]
        public string EventID { get; set; }

        public QualaliaPlugin Plugin { get; set; }

        public QualaliaMessage MsgBox { get; set; }

        public string Result { get; set; }

        public UrlDef Url { get; set; }

        /// <summary>
        /// Runtime-only copies of the last SMS offered to IsSpecial; ReplaceSpecialVars and
        /// CallPlugin read them, so they reflect the latest call on this instance.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public string Phone { get; set; }

        [XmlIgnore]
        [Browsable(false)]
        public string Message { get; set; }

        [XmlIgnore]
        [Browsable(false)]
        public DateTime TimeSent { get; set; }

        public InSMSDef()
        {
            Number = string.Empty;
            OKPattern = string.Empty;
            Action = MessagePostAction.MessageBox;
            Class = MessageClass.Default;
            Result = string.Empty;
            MsgBox = new QualaliaMessage();
            Url = new UrlDef();
            Plugin = new QualaliaPlugin();
            Phone = string.Empty;
            Message = string.Empty;
            EventID = string.Empty;
        }

        /// <summary>
        /// Returns this definition on a match. It returns null when disabled, unmatched, or when an
        /// action fails with ReportError off; with ReportError on, the failure is rethrown as a
        /// OneParamException carrying the exception and this definition's text.
        /// </summary>
        internal InSMSDef IsSpecial(string phone, string message, DateTime timeSent, MobileConnectProfile mcp, MessageClass isClass)
        {
            if (!Enabled) { return null; }
            // The phone is trimmed before matching, and null inputs become empty strings so the
            // pattern checks never see null.
            Phone = phone == null ? string.Empty : phone.Trim();
            Message = message == null ? string.Empty : message;
            TimeSent = timeSent;
            if (CheckPhoneMessage(this) && IsAllowedClass(this, isClass))
            {
                using (var tracer = new Tracer(ToString()))
                {
                    try
                    {
                        // Copying the delegate to a local means an unsubscribe on another thread
                        // between the null check and the call cannot leave it null; subscribers
                        // get the raw, untrimmed phone.
                        var arrived = OnArrived;
                        if (arrived != null && !string.IsNullOrEmpty(EventID))
                        {
                            arrived(this, new SmsArrivedEventArgs(EventID, phone, message));
                        }
                        switch (Action)
                        {
                            case MessagePostAction.MessageBox: CallMessageBox(tracer, this, mcp); break;
                            case MessagePostAction.Browser: CallBrowser(tracer, this, mcp); break;
                            case MessagePostAction.Plugin: CallPlugin(this, mcp); break;
                            case MessagePostAction.Ignore: tracer.WriteTraceLine("Ignore, eat SMS!"); break;
                            // Matches with these actions run nothing here and only return the
                            // definition to the caller; HomeZoneSettings, for one, tags its
                            // definition with HomeZone.
                            case MessagePostAction.HomeZone:
                            case MessagePostAction.Voucher:
                            case MessagePostAction.Balance:
                            case MessagePostAction.Update:
                                break;
                            default: tracer.WriteTraceLine("Action:" + Action); break;
                        }
                        return this;
                    }
                    catch (Exception ex)
                    {
                        tracer.WriteErrorLine(ex.ToString());
                        if (ReportError)
                        {
                            throw new OneParamException("IncomingSMSerror", MessageID.IncomingSmsError, ex.ToString() + Environment.NewLine + ToString());
                        }
                        return null;
                    }
                }
            }
            return null;
        }

        private static bool CheckPhoneMessage(InSMSDef incoming)
        {
            if (CheckPhoneNumbers(incoming) && CheckMessage(incoming)) { return true; }
            return false;
        }

        private static bool CheckPhoneNumbers(InSMSDef incoming)
        {
            // An empty Number accepts any sender; otherwise Utilities.Match decides, with Number
            // as the pattern.
            return string.IsNullOrEmpty(incoming.Number) ? true : Utilities.Match(incoming.Number, incoming.Phone);
        }

        private static bool CheckMessage(InSMSDef incoming)
        {
            // The same rule applies to the text: an empty OKPattern accepts every message.
            return string.IsNullOrEmpty(incoming.OKPattern) ? true : Utilities.Match(incoming.OKPattern, incoming.Message);
        }

        private static bool IsAllowedClass(InSMSDef incoming, MessageClass isClass)
        {
            // A definition with Class Default accepts messages of any class; otherwise the classes
            // must be equal.
            if (incoming.Class == MessageClass.Default || incoming.Class == isClass) { return true; }
            return false;
        }

        private static void CallMessageBox(Tracer tracer, InSMSDef incoming, MobileConnectProfile mcp)
        {
            // Without a MsgBox the raw SMS text is shown with no caption and the Asterisk icon; a
            // non-empty configured Text replaces the SMS text after placeholder expansion.
            string caption = null;
            string message = incoming.Message;
            var icon = MessageBoxIcon.Asterisk;
            if (incoming.MsgBox != null)
            {
                if (!string.IsNullOrEmpty(incoming.MsgBox.Caption)) { caption = incoming.MsgBox.Caption; }
                if (!string.IsNullOrEmpty(incoming.MsgBox.Text)) { message = ReplaceSpecialVars(incoming, incoming.MsgBox.Text, mcp); }
                icon = incoming.MsgBox.Icon;
            }
            Utilities.ShowMessage(caption, message, icon);
        }

        private static void CallBrowser(Tracer tracer, InSMSDef incoming, MobileConnectProfile mcp)
        {
            // The target defaults to the SMS text itself and is replaced by the expanded Url.URL
            // when one is configured.
            string url = incoming.Message;
            if (incoming.Url != null)
            {
                if (!string.IsNullOrEmpty(incoming.Url.URL))
                {
                    url = ReplaceSpecialVars(incoming, incoming.Url.URL, mcp);
                }
            }

            // Web targets are opened only while a network is available; anything that is neither a
            // web nor a file URI is treated as a local path and gets the file scheme prefix.
            if (url.StartsWith(CommonStrings.HttpsUriScheme) || url.StartsWith(CommonStrings.HttpUriScheme))
            {
                if (!NetworkInterface.GetIsNetworkAvailable())
                {
                    tracer.WriteTraceLine("No IP connection!");
                    return;
                }
            }
            else if (!url.StartsWith(CommonStrings.FileUriScheme))
            {
                url = CommonStrings.FileUriScheme + url;
            }
            tracer.WriteTraceLine(url);
            new QualaliaProcess(EnvironmentData.GetInstance().OperatingSystem.BrowserLocation)
            {
                Param = QuoteArgument(url)
            }.Start();
        }

        /// <summary>
        /// Builds one quoted command-line argument: embedded quotes become %22, and trailing
        /// backslashes are doubled so they do not escape the closing quote. Example: C:\Docs\ has
        /// one trailing backslash and becomes "C:\Docs\\".
        /// </summary>
        private static string QuoteArgument(string value)
        {
            string s = value.Replace("\"", "%22");
            int trailing = s.Length - s.TrimEnd('\\').Length;
            return "\"" + s + new string('\\', trailing) + "\"";
        }

        /// <summary>
        /// Order matters: the three placeholders are filled first, then Utilities.SubString and
        /// Utilities.ReplaceSpecialVars work on the result, and the special-folder step writes its
        /// output back through the ref argument. Example: "%NUMBER%: %MESSAGE%" with Phone 123 and
        /// Message Hi becomes "123: Hi" before the later steps.
        /// </summary>
        private static string ReplaceSpecialVars(InSMSDef incoming, string s, MobileConnectProfile mcp)
        {
            if (string.IsNullOrEmpty(s)) { return string.Empty; }
            s = s.Replace(VAR_NUMBER, incoming.Phone);
            s = s.Replace(VAR_MESSAGE, incoming.Message);
            s = s.Replace(VAR_TIME_SENT, incoming.TimeSent.ToString());
            s = Utilities.SubString(s, incoming.Message);
            s = Utilities.ReplaceSpecialVars(s, mcp);
            EnvironmentData.GetInstance().FileSystem.SpecialFolder(s, ref s);
            return s;
        }

        /// <summary>
        /// Wraps the SMS as an unread Inbox SMS whose text is the expanded Url.URL if one is set,
        /// else the expanded SMS text. An inactive plugin is activated first, and any other state
        /// throws, which IsSpecial catches.
        /// </summary>
        private static void CallPlugin(InSMSDef incoming, MobileConnectProfile mcp)
        {
            if (incoming.Plugin != null)
            {
                var sms = new SMS();
                sms.Folder = "Inbox";
                sms.FromTo = incoming.Phone;
                sms.Id = Guid.NewGuid();
                sms.IsRead = false;
                if (!string.IsNullOrEmpty(incoming.Url.URL))
                {
                    sms.Message = ReplaceSpecialVars(incoming, incoming.Url.URL, mcp);
                }
                else
                {// Copy message property from the SMS
                    sms.Message = ReplaceSpecialVars(incoming, incoming.Message, mcp);
                }
                sms.Time = incoming.TimeSent;
                switch (incoming.Plugin.State)
                {
                    case PluginState.Active:
                        // The plugin runs on a pool thread, so its outcome never reaches
                        // IsSpecial; ExecutePlugin logs its own errors.
                        System.Threading.ThreadPool.QueueUserWorkItem(state => ExecutePlugin(sms, incoming, mcp));
                        break;
                    case PluginState.Inactive:
                        incoming.Plugin.Activate();
                        System.Threading.ThreadPool.QueueUserWorkItem(state => ExecutePlugin(sms, incoming, mcp));
                        break;
                    default:
                        throw new ApplicationException("Invalid state " + incoming.Plugin.State);
                }
            }
            else
            {
                throw new ApplicationException("No Plugin!");
            }
        }

        private static void ExecutePlugin(SMS sms, InSMSDef incoming, MobileConnectProfile mcp)
        {
            using (var tracer = new Tracer("Caller=" + StackHandler.GetCaller()))
            {
                try
                {
                    // The lock serializes runs of the same plugin, because Param holds the
                    // expanded text during the call and is restored in finally so the configured
                    // template survives for the next run.
                    lock (incoming.Plugin)
                    {
                        string original = incoming.Plugin.Param;
                        string s = Utilities.ReplaceSpecialVars(original, mcp);
                        incoming.Plugin.Param = s;
                        try
                        {
                            incoming.Plugin.Execute(sms, mcp);
                        }
                        finally
                        {
                            incoming.Plugin.Param = original;
                        }
                    }
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex);
                }
            }
        }

        public override string ToString()
        {
            string s = "InSMS Enabled=" + FormatHandler.TF(Enabled)
            + ";Number=" + Number
            + ";InBox=" + FormatHandler.TF(InBox)
            + ";Notification=" + Notification
            + ";RepErr=" + FormatHandler.TF(ReportError)
            + "; OKPat=" + OKPattern
            + ";Class=" + Class
            + Environment.NewLine + "  Action=" + Action
            + ";Phone=" + Phone
            + ";Message=" + Message;
            // Only the detail that belongs to the current Action is appended, such as the plugin
            // for Plugin or a non-empty Result for MSISDN.
            if (Action == MessagePostAction.Plugin)
            {
                s += Environment.NewLine + "  Plugin=" + Plugin;
            }
            if (Action == MessagePostAction.MessageBox && MsgBox != null)
            {
                s += Environment.NewLine + "  MsgBox=" + MsgBox;
            }
            if (Action == MessagePostAction.Browser && Url != null)
            {
                s += Environment.NewLine + "  Browser=" + Url;
            }
            if (Action == MessagePostAction.MSISDN && !string.IsNullOrEmpty(Result))
            {
                s += Environment.NewLine + "  Result=" + Result;
            }

            return s;
        }
    }
}
