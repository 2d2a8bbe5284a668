using System;
using System.Diagnostics;
using Microsoft.Win32;
using Galrotro.Base.Contracts;
using Galrotro.Data;
using Galrotro.LogEngine;

namespace CallBrowser
{
    /// <summary>
    /// Summary description for CallBrowser.
    /// </summary>
    public class CallBrowser : IPlugin
    {
        /// <summary>
        /// PLMN
        /// </summary>
        private string plmn = string.Empty;

        public CallBrowser()
        {
        }

        #region IPlugin Members

        public void Dispose()
        {
            // Dispose(bool) releases nothing, so the explicit and finalizer paths both do no work.
            // SuppressFinalize only stops the finalizer from running again after an explicit
            // Dispose.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~CallBrowser()
        {
            Dispose(false);
        }

        protected void Dispose(bool disposing)
        {
        }

        public void Initialize()
        {
            using (Tracer tracer = new Tracer())
            {
                try
                {
                    // Initialize only traces the configured Parameter. Any exception is logged and
                    // swallowed, so initialization never fails to its caller.
                    tracer.WriteTraceLine(Parameter);
                }
                catch (Exception x)
                {
                    tracer.WriteErrorLine(x);
                }
            }
        }

        public string Name
        {
            get { return "CallBrowser"; }
        }

        public string Parameter { get; set; }

        public object Execute(object param)
        {
            using (Tracer tracer = new Tracer(param))
            {
                try
                {
                    tracer.WriteTraceLine("Parameter=" + Parameter);

                    // plmn is a field, so every call overwrites the value left by the previous
                    // Execute.
                    plmn = string.Empty;
                    string key = string.Empty;
                    RegistryHandler.GetRegistryValue<string>(RegistryHive.CurrentUser,
                                                             CommonStrings.
                                                                 RegistryKeyCurrentUser,
                                                             "VF_PLMN",
                                                             RegistryValueKind.String,
                                                             out plmn, out key);

                    string fileName;
                    switch (plmn)
                    {
                        case "22601":
                            {
                                // If param is not an SMS, the cast throws, and the catch below
                                // returns that exception.
                                string message = ((SMS) param).Message;

                                int pos = message.IndexOf("https://www");
                                if (pos >= 0)
                                {
                                    message = message.Substring(pos);
                                    pos = message.LastIndexOf(". Galrotro");
                                    // The test is pos > 0 rather than >= 0 because, if the suffix
                                    // were at position 0, the URL before it would be empty.
                                    if (pos > 0)
                                    {
                                        message = message.Substring(0, pos);
                                    }
                                    else
                                    {
                                        // A missing suffix keeps the text from the prefix onward,
                                        // and the URI check below still applies to it.
                                        tracer.WriteTraceLine("Invalid Suffix: " + message);
                                    }
                                }
                                else
                                {
                                    tracer.WriteTraceLine("Invalid Prefix: " + message);
                                }
                                tracer.WriteTraceLine("VF_PLMN=" + plmn +
                                                      ";Parameter=" +
                                                      message);
                                Uri uri;
                                // Text that fails this check returns null without starting
                                // anything, the same result as a successful launch.
                                if (!Uri.TryCreate(message, UriKind.Absolute, out uri) ||
                                    uri.Scheme != Uri.UriSchemeHttps)
                                {
                                    tracer.WriteTraceLine("Invalid Url: " + message);
                                    return null;
                                }
                                fileName = uri.AbsoluteUri;
                                break;
                            }
                        default:
                            fileName = Parameter;
                            break;
                    }

                    Process process = new Process();
                    process.StartInfo.FileName = fileName;
                    process.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
                    // With ErrorDialog false, a failed start shows no dialog and surfaces as an
                    // exception in the catch below.
                    process.StartInfo.ErrorDialog = false;
                    process.Start();

                    return null;
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex);
                    return ex;
                }
            }
        }

        #endregion
    }
}
