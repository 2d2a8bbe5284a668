// Stand-in for the Quick Start USB router modem's HTTP API, written from 085's client: an
// HttpListener that serves the Galrotro API (Quickstartsdk.Level1.Galrotro.MainGalrotroApiHandler)
// for the simulated modem of ModemState. Every request is a POST of
// <QuickStart><Section><Request><Verb/></Request></Section></QuickStart> to
// http://{ip}/api/client/post, answered as <QuickStart><Section><Response><Verb>...</Verb>
// </Response></Section></QuickStart>, an empty verb element for a done action, and
// <QuickStart><Error><ErrorCode/></Error></QuickStart> for a refused request; other paths get 404.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;

namespace QuickstartModem
{
    /// <summary>
    /// Serves the modem's HTTP API on an HTTP prefix (by default http://127.0.0.1:80/, the modem's
    /// own address being its gateway address). Requests run one at a time against
    /// <see cref="State"/>.
    /// </summary>
    public class ModemServer : IDisposable
    {
        /// <summary>
        /// The prefix served when none is given.
        /// </summary>
        public const string DefaultPrefix = "http://127.0.0.1:80/";

        private const string XmlDeclaration = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n";
        private const string PostPath = "/api/client/post";

        private readonly HttpListener listener;
        private readonly object requestLock = new object();
        private Thread listeningThread;

        /// <summary>
        /// Initializes a new instance of the <see cref="ModemServer"/> class with a new modem.
        /// </summary>
        /// <param name="prefix">the HTTP prefix, e.g. "http://127.0.0.1:80/"</param>
        public ModemServer(string prefix)
            : this(prefix, new ModemState())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ModemServer"/> class.
        /// </summary>
        /// <param name="prefix">the HTTP prefix, e.g. "http://127.0.0.1:80/"</param>
        /// <param name="state">the modem to serve</param>
        public ModemServer(string prefix, ModemState state)
        {
            if (!prefix.EndsWith("/", StringComparison.Ordinal))
            {
                prefix += "/";
            }

            this.Prefix = prefix;
            this.State = state;
            this.listener = new HttpListener();
            this.listener.Prefixes.Add(prefix);

            Uri uri = new Uri(prefix);
            this.GatewayAddress = uri.IsDefaultPort ? uri.Host : string.Format(CultureInfo.InvariantCulture, "{0}:{1}", uri.Host, uri.Port);
        }

        /// <summary>
        /// Gets the simulated modem.
        /// </summary>
        public ModemState State { get; private set; }

        /// <summary>
        /// Gets the HTTP prefix served.
        /// </summary>
        public string Prefix { get; private set; }

        /// <summary>
        /// Gets the address that the client puts in "http://{0}/api/...": the host, with ":port"
        /// when the port is not 80.
        /// </summary>
        public string GatewayAddress { get; private set; }

        /// <summary>
        /// Starts serving.
        /// </summary>
        public void Start()
        {
            this.listener.Start();
            this.listeningThread = new Thread(this.Listen);
            this.listeningThread.Name = "QuickstartModem";
            this.listeningThread.IsBackground = true;
            this.listeningThread.Start();
        }

        /// <summary>
        /// Stops serving.
        /// </summary>
        public void Stop()
        {
            if (this.listener.IsListening)
            {
                this.listener.Stop();
            }

            if (this.listeningThread != null)
            {
                this.listeningThread.Join(2000);
                this.listeningThread = null;
            }
        }

        /// <summary>
        /// Stops serving and frees the listener.
        /// </summary>
        public void Dispose()
        {
            this.Stop();
            this.listener.Close();
        }

        #region Serving

        private static XElement E(string name, params object[] content)
        {
            return new XElement(name, content);
        }

        private static string Text(XElement element, string name)
        {
            XElement child = (element == null) ? null : element.Element(name);
            return (child == null) ? string.Empty : child.Value.Trim();
        }

        private static string ToXml(XElement element)
        {
            return XmlDeclaration + element.ToString(SaveOptions.DisableFormatting);
        }

        private static int ToInt(string text, int defaultValue)
        {
            int value;
            return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        private static XElement Parse(string body)
        {
            try
            {
                return XElement.Parse(body.Trim('\uFEFF', ' ', '\t', '\r', '\n'));
            }
            catch (XmlException)
            {
                throw new ModemException(ModemException.BadRequest, "request is no XML");
            }
        }

        private void Listen()
        {
            while (this.listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = this.listener.GetContext();
                }
                catch (Exception)
                {
                    // The listener was stopped.
                    return;
                }

                ThreadPool.QueueUserWorkItem(this.Serve, context);
            }
        }

        private void Serve(object contextObject)
        {
            HttpListenerContext context = (HttpListenerContext)contextObject;
            try
            {
                string body;
                using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    body = reader.ReadToEnd();
                }

                string path = context.Request.Url.AbsolutePath.TrimEnd('/');
                string answer;
                if (!path.EndsWith(PostPath, StringComparison.OrdinalIgnoreCase))
                {
                    context.Response.StatusCode = 404;
                    answer = string.Empty;
                }
                else
                {
                    lock (this.requestLock)
                    {
                        answer = this.Answer(context.Request.HttpMethod.ToUpperInvariant(), body);
                    }

                    context.Response.StatusCode = 200;
                    context.Response.ContentType = "text/xml; charset=UTF-8";
                }

                byte[] bytes = Encoding.UTF8.GetBytes(answer);
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (Exception)
            {
                // The client went away: nothing to answer.
                try
                {
                    context.Response.Abort();
                }
                catch (Exception)
                {
                }
            }
        }

        private string Answer(string method, string body)
        {
            try
            {
                return ToXml(this.AnswerGalrotro(method, body));
            }
            catch (ModemException e)
            {
                return ToXml(E("QuickStart", E("Error", E("ErrorCode", e.Code))));
            }
        }

        #endregion

        #region Galrotro API

        private static string ToGalrotro(ModemSmsStatus status)
        {
            switch (status)
            {
                case ModemSmsStatus.Unread:
                    return "Unread";
                case ModemSmsStatus.Read:
                    return "AlreadyRead";
                default:
                    return "Sent";
            }
        }

        private static string ToGalrotro(ModemSimState state)
        {
            switch (state)
            {
                case ModemSimState.Ready:
                    return "Accessible";
                case ModemSimState.PinRequired:
                    return "PinRequired";
                case ModemSimState.PukRequired:
                    return "PukRequired";
                default:
                    return "SimBlocked";
            }
        }

        private static XElement GalrotroAnswer(string section, XElement verb)
        {
            return E("QuickStart", E(section, E("Response", verb)));
        }

        private XElement AnswerGalrotro(string method, string body)
        {
            if (method != "POST")
            {
                throw new ModemException(ModemException.BadRequest, "POST expected");
            }

            XElement root = Parse(body);
            XElement sectionElement = root.Elements().FirstOrDefault();
            XElement requestElement = (sectionElement == null) ? null : sectionElement.Element("Request");
            XElement verbElement = (requestElement == null) ? null : requestElement.Elements().FirstOrDefault();
            if (root.Name.LocalName != "QuickStart" || verbElement == null)
            {
                throw new ModemException(ModemException.BadRequest, "no QuickStart request");
            }

            ModemState modem = this.State;
            string section = sectionElement.Name.LocalName;
            string verb = verbElement.Name.LocalName;
            bool registered = modem.Registered;
            switch (section + "/" + verb)
            {
                case "Device/Select":
                    XElement deviceAnswer = GalrotroAnswer(section, E(verb, E("Model", modem.Model), E("Imei", modem.Imei), E("FwVersion", modem.FirmwareVersion)));
                    deviceAnswer.AddFirst(E("Version", modem.ApiVersion));
                    return deviceAnswer;

                case "Device/Connect":
                    modem.Dial("1");
                    return GalrotroAnswer(section, E(verb, string.Empty));

                case "Device/Disconnect":
                    modem.Dial("0");
                    return GalrotroAnswer(section, E(verb, string.Empty));

                case "Profiles/Select":
                    int current = modem.CurrentProfileIndex;
                    return GalrotroAnswer(section, E(verb, modem.Profiles.Select(p => E(
                        "Profile",
                        new XAttribute("id", p.Index),
                        E("IsCurrent", p.Index == current ? "True" : "False"),
                        E("IsReadOnly", "False"),
                        E("Name", p.Name),
                        E("APN", p.Apn),
                        E("UserName", p.UserName),
                        E("Password", p.Password),
                        E("Authentication", p.Authentication),
                        E("IPAddress", p.IpAddress),
                        E("PrimaryDNS", p.PrimaryDns),
                        E("SecondaryDNS", p.SecondaryDns),
                        E("PrimaryWINS", p.PrimaryWins)))));

                case "Profiles/Update":
                    XElement updated = verbElement.Element("Profile");
                    if (updated == null || Text(updated, "IsCurrent") != "True")
                    {
                        throw new ModemException(ModemException.BadRequest, "only IsCurrent can be updated");
                    }

                    modem.SetCurrentProfile(ToInt((string)updated.Attribute("id"), 0));
                    return GalrotroAnswer(section, E(verb, string.Empty));

                case "Profiles/Create":
                    XElement created = verbElement.Element("Profile");
                    if (created == null)
                    {
                        throw new ModemException(ModemException.BadRequest, "no profile");
                    }

                    XElement authentication = created.Descendants("Authentication").FirstOrDefault();
                    modem.AddProfile(
                        new ModemProfile
                        {
                            Name = Text(created, "Name"),
                            Apn = Text(created, "APN"),
                            UserName = Text(created, "UserName"),
                            Password = Text(created, "Password"),
                            Authentication = (authentication == null || authentication.Value.Length == 0) ? "NONE" : authentication.Value.Trim(),
                            IpAddress = Text(created, "IPAddress"),
                            PrimaryDns = Text(created, "PrimaryDNS"),
                            SecondaryDns = Text(created, "SecondaryDNS"),
                            PrimaryWins = Text(created, "PrimaryWINS"),
                        },
                        Text(created, "IsCurrent") == "True");
                    return GalrotroAnswer(section, E(verb, string.Empty));

                case "SIM/Select":
                    ModemSimState simState = modem.SimState;
                    bool simReady = simState == ModemSimState.Ready;
                    return GalrotroAnswer(section, E(
                        verb,
                        E("Imsi", simReady ? modem.Imsi : string.Empty),
                        E("Iccid", modem.IccId),
                        E("MSISDN", simReady ? modem.Msisdn : string.Empty),
                        E("HomeOperatorID", simReady ? modem.HomeOperatorId : string.Empty),
                        E("SIMstate", ToGalrotro(simState)),
                        E("PinOperationalState", modem.PinEnabled ? "PinEnabled" : "PinDisabled"),
                        E("PinRemainingTimes", modem.PinAttemptsRemaining),
                        E("PukRemainingTimes", modem.PukAttemptsRemaining)));

                case "CurrentNetwork/Select":
                    return GalrotroAnswer(section, E(verb, E(
                        "Network",
                        E("OperatorFullName", registered ? modem.OperatorName : string.Empty),
                        E("PLMN", registered ? modem.OperatorPlmn : string.Empty),
                        E("Bearer", registered ? "HSPA" : string.Empty),
                        E("LAC", registered ? modem.Lac.ToString(CultureInfo.InvariantCulture) : string.Empty),
                        E("CellID", registered ? modem.CellId.ToString(CultureInfo.InvariantCulture) : string.Empty),
                        E("RncID", registered ? modem.RncId.ToString(CultureInfo.InvariantCulture) : string.Empty),
                        E("NetworkRegistrationState", registered ? "Registered" : "LimitedService"),
                        E("ConnectionState", modem.ConnectionState.ToString()),
                        E("Roaming", registered && modem.Roaming ? "True" : "False"),
                        E("SignalStrength", registered ? ((modem.SignalStrength * 31) + 50) / 100 : 0),
                        E("ConnectFailureReason", string.Empty),
                        E("SORScenario", "0"),
                        E("DataTransfetBytesDownload", modem.CurrentDownload),
                        E("DataTransfetBytesUpload", modem.CurrentUpload))));

                case "SMS/Page":
                    string folder = (string)verbElement.Attribute("Folder") ?? "Inbox";
                    ModemSmsBox box = (folder == "Outbox" || folder == "Sent") ? ModemSmsBox.Outbox : ModemSmsBox.Inbox;
                    IList<ModemSms> page = modem.GetSmsPage(box, ToInt((string)verbElement.Attribute("PageNumber"), 1), ToInt((string)verbElement.Attribute("NumberOfMessgesPerPage"), 10));
                    return GalrotroAnswer(section, E(verb, page.Select(m => E(
                        "SmsMessage",
                        new XAttribute("id", m.Index),
                        E("Status", ToGalrotro(m.Status)),
                        E("Content", m.Content),
                        E("Phone", m.Phone),
                        E("Date", m.Date),
                        E("Type", "Ordinary")))));

                case "SMS/Delete":
                    modem.DeleteSms(verbElement.Elements("SmsMessage").Select(m => ToInt((string)m.Attribute("id"), -1)).ToList());
                    return GalrotroAnswer(section, E(verb, string.Empty));

                case "SMS/Send":
                    XElement message = verbElement.Element("SmsMessage");
                    if (message == null)
                    {
                        throw new ModemException(ModemException.BadRequest, "no message");
                    }

                    modem.SendSms(Text(message, "Phone"), Text(message, "Content"));
                    return GalrotroAnswer(section, E(verb, string.Empty));

                case "USSD/Send":
                    modem.SendUssd(Text(verbElement, "Command"));
                    return GalrotroAnswer(section, E(verb, string.Empty));

                case "USSD/Select":
                    return GalrotroAnswer(section, E(verb, E("Message", modem.GetUssdReply())));

                default:
                    throw new ModemException(ModemException.UnknownRequest, "unknown request " + section + "/" + verb);
            }
        }

        #endregion
    }
}
