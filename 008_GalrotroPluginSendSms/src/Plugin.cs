/*
 * Sends an SMS through a QUALALIA.VMCAPI instance when the host calls Execute, taking the number
 * and text from Parameter. Execute creates that instance on each call and splits Parameter at its
 * first colon. It then reads a TEST string from the current user's registry. When that string
 * holds the simulation marker, a fixed reply text goes to a registry-given or default number after
 * a delay, instead of the real send. Errors are traced and returned from Execute, not thrown.
 */
using Microsoft.Win32;
using System;
using System.Threading;
using Galrotro.Base.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.Plugin.SendSms
{
    /*
     * Send an SMS to a mobile phone using mobile card or modem
     */


    public class Plugin : IL0Plugin
    {
        /// <summary>
        /// Assigned anew in each Execute call and read by SendReplySMS, so it is null before the
        /// first Execute and after Dispose(true).
        /// </summary>
        private QUALALIA.VMCAPI qualalia;

        public Plugin()
        {
        }

        // Public implementation of Dispose pattern callable by consumers. 
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~Plugin()
        {
            Dispose(false);
        }

        // Protected implementation of Dispose pattern.
        protected void Dispose(bool disposing)
        {
            // Only the explicit Dispose path clears the field; the finalizer path leaves it as it
            // is.
            if (disposing)
            {
                qualalia = null;
            }
        }

        //Entry point for your plugin. This is 1st method called after plugin host is started
        public void Initialize()
        {
            using (Tracer tracer = new Tracer())
            {
                try
                {
                    tracer.WriteTraceLine(Parameter);
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex);
                }
            }
        }

        public string Name
        {
            get { return "SendSMS"; }
        }

        public string Parameter { get; set; }

        public object Execute(object param)
        {
            using (Tracer tracer = new Tracer(param))
            {
                try
                {
                    qualalia = new QUALALIA.VMCAPI();
                    qualalia.Logging = false;


                    // A null Parameter throws here, and Execute returns that exception.
                    string v = Parameter.ToString();
                    string phone = v;
                    string message = string.Empty;
                    int pos = v.IndexOf(':');

                    // For "A:B:C" the phone is "A" and the message "B:C"; ":B" or a string without
                    // a colon becomes the phone itself with an empty message.
                    if (pos > 0)
                    {
                        phone = v.Substring(0, pos);
                        message = v.Substring(pos + 1, v.Length - pos - 1);
                    }

                    tracer.WriteTraceLine("---> Phone=" + phone + ";Msg=" + message);

                    string dataRead = string.Empty;
                    string dataReadRaw = string.Empty;

                    RegistryHandler.GetRegistryValue(RegistryHive.CurrentUser, CommonStrings.RegistryKeyCurrentUser, "TEST", RegistryValueKind.String, out dataRead, out dataReadRaw);
                    if (!String.IsNullOrEmpty(dataRead))
                    {
                        // Lowercasing makes the marker checks case-insensitive, and it also
                        // lowercases the extracted sendTo.
                        dataRead = dataRead.ToLower();
                        if (dataRead.Contains("simulatereplysms;"))
                        {
                            string sendTo = "+15550100000";
                            if (dataRead.Contains("sendto:"))
                            {
                                pos = dataRead.IndexOf("sendto:", StringComparison.OrdinalIgnoreCase);
                                // The number ends at the next semicolon; if none follows, pos2 is
                                // -1, Substring throws, and Execute returns that exception.
                                int pos2 = dataRead.IndexOf(';', pos + 1);
                                sendTo = dataRead.Substring(pos + "sendto:".Length, pos2 - pos - "sendto:".Length);
                            }
                            tracer.WriteTraceLine("Simulation: Do NOT send!");
                            SendReplySMS(sendTo, "At 15:37:45 on 03/05/2009.\r\nYour main Balance is 56.78 euro. There are 6789.0 MB remaining in your add on.\r\nYour add on expires at midnight on 04/06/2010", 2);

                            return null;
                        }
                    }


                    qualalia.SendSMS(phone, message, false);

                    return null;
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex);
                    // Callers see failure as a returned Exception rather than a thrown one; null
                    // means success.
                    return ex;
                }
            }
        }


        /// <summary>
        /// Uses the qualalia created in Execute, so it must only run after that.
        /// </summary>
        private void SendReplySMS(string number, string message, int waitSeconds)
        {
            // Blocks the calling thread; the value 2 passed from Execute gives a 2000 ms pause.
            Thread.Sleep(waitSeconds * 1000);
            qualalia.SendSMS(number, message, false);
        }
    }
}
