// Stand-in for a WISPr hotspot's access gateway and login server (the host that 049's plug-in speaks to
// for 082's WispRoaming), on 127.0.0.1. A client is known by its address, as a gateway knows it:
// - any page it asks for before it has logged in (the probe) is redirected (302) to the gateway's
//   redirect page; both carry the WISPr Redirect message (MessageType 100, ResponseCode 0) naming the
//   login URL, the abort URL and the location, built from the address the request came to;
// - POST wispr/login with the form fields UserName and Password checks them against the accounts
//   file and answers the AuthenticationReply (MessageType 120): ResponseCode 50 with the logoff URL
//   when they match an account, 100 when they don't (or are missing);
// - GET wispr/logoff ends the client's session: LogoffReply (MessageType 130, ResponseCode 150);
// - once logged in, pages are served as the internet would, without WISPr message.
// Accounts: one per line, "user name|password", '#' for comments.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace WisprHotspot
{
    /// <summary>
    /// The hotspot's gateway and login server on an HTTP prefix.
    /// </summary>
    public sealed class HotspotServer : IDisposable
    {
        /// <summary>The prefix served by default.</summary>
        public const string DefaultPrefix = "http://127.0.0.1:8099/";

        private const string LoginPath = "/wispr/login";
        private const string LogoffPath = "/wispr/logoff";
        private const string RedirectPath = "/wispr/redirect";
        private const string AbortPath = "/wispr/abort";
        private const string LocationName = "Test Hotspot";
        private const string AccessLocation = "00101-TEST-1";

        private readonly HttpListener listener = new HttpListener();
        private readonly string accountsFile;
        private readonly Dictionary<string, string> sessions = new Dictionary<string, string>();
        private Thread thread;

        /// <summary>
        /// The accounts file beside the program: out/WisprHotspot/Accounts.txt.
        /// </summary>
        public static string DefaultAccountsFile
        {
            get { return Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WisprHotspot"), "Accounts.txt"); }
        }

        /// <param name="prefix">HTTP prefix to serve, ending in '/'</param>
        /// <param name="accountsFile">the accounts the login server accepts</param>
        public HotspotServer(string prefix, string accountsFile)
        {
            this.listener.Prefixes.Add(prefix);
            this.accountsFile = accountsFile;
        }

        /// <summary>Starts serving on a thread of its own.</summary>
        public void Start()
        {
            this.listener.Start();
            this.thread = new Thread(this.Serve) { IsBackground = true, Name = "WisprHotspot" };
            this.thread.Start();
        }

        public void Dispose()
        {
            if (this.listener.IsListening)
                this.listener.Stop();
            this.listener.Close();
        }

        private void Serve()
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
                    return;
                }
                try
                {
                    this.Answer(context);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("WisprHotspot: {0}", e.Message);
                }
                finally
                {
                    context.Response.Close();
                }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string client = request.RemoteEndPoint.Address.ToString();
            string path = request.Url.AbsolutePath;
            string gateway = request.Url.GetLeftPart(UriPartial.Authority);

            if (path == LoginPath && request.HttpMethod == "POST")
            {
                Dictionary<string, string> form = ReadForm(request);
                string user, password;
                form.TryGetValue("UserName", out user);
                form.TryGetValue("Password", out password);
                if (user != null && password != null && this.IsAccount(user, password))
                {
                    lock (this.sessions)
                        this.sessions[client] = user;
                    Send(context.Response, 200, Page("Logged in",
                        "<AuthenticationReply><MessageType>120</MessageType><ResponseCode>50</ResponseCode>" +
                        "<ReplyMessage>Login succeeded</ReplyMessage>" +
                        "<LogoffURL>" + gateway + LogoffPath + "</LogoffURL></AuthenticationReply>"));
                }
                else
                {
                    Send(context.Response, 200, Page("Login failed",
                        "<AuthenticationReply><MessageType>120</MessageType><ResponseCode>100</ResponseCode>" +
                        "<ReplyMessage>Invalid user name or password</ReplyMessage></AuthenticationReply>"));
                }
                return;
            }

            if (path == LogoffPath)
            {
                lock (this.sessions)
                    this.sessions.Remove(client);
                Send(context.Response, 200, Page("Logged off",
                    "<LogoffReply><MessageType>130</MessageType><ResponseCode>150</ResponseCode></LogoffReply>"));
                return;
            }

            bool loggedIn;
            lock (this.sessions)
                loggedIn = this.sessions.ContainsKey(client);

            if (loggedIn)
            {
                Send(context.Response, 200, "<html><body>" + WebUtility.HtmlEncode(request.Url.ToString()) + "</body></html>");
                return;
            }

            string redirect = Page("Hotspot login",
                "<Redirect><AccessProcedure>1.0</AccessProcedure>" +
                "<AccessLocation>" + AccessLocation + "</AccessLocation>" +
                "<LocationName>" + LocationName + "</LocationName>" +
                "<LoginURL>" + gateway + LoginPath + "</LoginURL>" +
                "<AbortLoginURL>" + gateway + AbortPath + "</AbortLoginURL>" +
                "<MessageType>100</MessageType><ResponseCode>0</ResponseCode></Redirect>");

            if (path == RedirectPath || path == AbortPath)
            {
                Send(context.Response, 200, redirect);
                return;
            }

            // The probe: whatever page is asked for, the gateway sends the client to its redirect page.
            context.Response.RedirectLocation = gateway + RedirectPath + "?orig=" + Uri.EscapeDataString(request.Url.ToString());
            Send(context.Response, 302, redirect);
        }

        private bool IsAccount(string user, string password)
        {
            foreach (string line in File.ReadAllLines(this.accountsFile))
            {
                if (line.StartsWith("#", StringComparison.Ordinal))
                    continue;
                string[] fields = line.Split('|');
                if (fields.Length == 2 && fields[0].Trim() == user && fields[1].Trim() == password)
                    return true;
            }
            return false;
        }

        private static Dictionary<string, string> ReadForm(HttpListenerRequest request)
        {
            string body;
            using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
                body = reader.ReadToEnd();

            Dictionary<string, string> form = new Dictionary<string, string>();
            foreach (string field in body.Split('&'))
            {
                int equals = field.IndexOf('=');
                if (equals > 0)
                    form[WebUtility.UrlDecode(field.Substring(0, equals))] = WebUtility.UrlDecode(field.Substring(equals + 1));
            }
            return form;
        }

        /// <summary>An HTML page with the WISPr message in a comment, as gateways send it.</summary>
        private static string Page(string title, string message)
        {
            return "<html><head><title>" + title + "</title></head><body>" + title + "\r\n<!--\r\n" +
                "<WISPAccessGatewayParam>" +
                message + "</WISPAccessGatewayParam>\r\n-->\r\n</body></html>";
        }

        private static void Send(HttpListenerResponse response, int status, string page)
        {
            byte[] body = Encoding.UTF8.GetBytes(page);
            response.StatusCode = status;
            response.ContentType = "text/html; charset=utf-8";
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
        }
    }
}
