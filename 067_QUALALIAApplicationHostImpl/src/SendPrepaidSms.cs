/*
 * Sends a prepaid SMS on a background thread, then waits to decide whether to re-enable the
 * prepaid buttons. StartSendSms gives the worker thread the caller's cultures and starts Run. Run
 * sends the message, triggers a simulated reply, sleeps, and compares the profile's SmsReceived
 * timestamp with the send time. EnablePrepaidButtons handlers are called on that worker thread,
 * not the caller's thread.
 */
using System;
using System.Threading;
using Galrotro.Base.Contracts;
using Galrotro.CommonDialogs;
using Galrotro.Data;
using Galrotro.Data.OPCO;
using Galrotro.DataAccessor;
using Galrotro.LogEngine;
using Galrotro.Model.Connection;
using QUALALIA.Common;

namespace QUALALIA.ApplicationHost.Impl
{
    internal class SendPrepaidSms
    {
        private readonly IConnectionServices remotingServer;

        private Thread myThread;

        /// <summary>
        /// Raised on timeout without a reply, after the fixed wait when no timeout is configured,
        /// and on any error. It is not raised when a reply arrives within the timeout.
        /// </summary>
        public event EventHandler EnablePrepaidButtons;
        
        private OutSMSDef mySMS;

        internal SendPrepaidSms(IConnectionServices remotingServer, OutSMSDef mySMS)
        {
            this.mySMS = mySMS;
            this.remotingServer = remotingServer;
        }

        /// <summary>
        /// Errors while creating or starting the thread are traced only, so no event fires in that
        /// case.
        /// </summary>
        internal void StartSendSms()
        {
            using (Tracer myTracer = new Tracer())
            {
                try
                {
                    myThread = new Thread(Run);
                    myThread.Name = "PREP";
                    myThread.IsBackground = true;
                    // Copying the cultures makes messages reported from Run use the caller's
                    // language settings.
                    myThread.CurrentCulture = Thread.CurrentThread.CurrentCulture;
                    myThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
                    myThread.Start();
                }
                catch (Exception ex)
                {
                    myTracer.WriteErrorLine(ex.ToString());
                }
            }
        }

        private void Run()
        {
            using (Tracer myTracer = new Tracer())
            {
                try
                {
                    // OutBox true queues the message; false sends it instantly.
                    SendSmsMode smsMode = SendSmsMode.OutBox;

                    if (mySMS.OutBox == false)
                    {
                        smsMode = SendSmsMode.Instant;
                    }

                    // The send time is captured once so a later reply can be told apart from an
                    // older one through SmsReceived.
                    DateTime timeSent = DateTime.Now;
                    ((ISmsHandler)remotingServer).SendSms(Guid.NewGuid(), mySMS.Number, mySMS.Msg, timeSent, smsMode);
                    // Simulates an incoming reply from the configured prepaid inbound number,
                    // using both settings profiles.
                    Utilities.SimulateReplySMS(
                                    OpcoSettings.Profile.PrePaidSettings.InSMS.Number,
                                    "The balance is 1234 \u20ac" + Environment.NewLine + "Best wishes," + Environment.NewLine + "Sam",
                                    6,
                                    OpcoSettings.Profile,
                                    MisaliaSettings.Profile);

                    // Timeout is in seconds, e.g. 30 gives a sleep of 30000 ms.
                    if (OpcoSettings.Profile.PrePaidSettings.Timeout > 0)
                    {
                        Thread.Sleep(OpcoSettings.Profile.PrePaidSettings.Timeout * 1000);
                        // SmsReceived earlier than timeSent means no reply has arrived since this
                        // send, so a timeout error is shown and the buttons are re-enabled.
                        if (OpcoSettings.Profile.PrePaidSettings.SmsReceived < timeSent)
                        {
                            OneParamException ex = new OneParamException("PrePaidSettings", MessageID.CouldntSetConfiguration, "Timeout");
                            DisplayMessages.ReportError(ex);

                            if (EnablePrepaidButtons!=null)
                            {
                                EnablePrepaidButtons(this, new EventArgs());
                            }
                        }
                    }
                    else
                    {
                        // With a timeout of zero or less, the code waits a fixed 15 seconds and
                        // always re-enables the buttons without checking for a reply.
                        Thread.Sleep(15000);
                        if (EnablePrepaidButtons != null)
                        {
                            EnablePrepaidButtons(this, new EventArgs());
                        }
                    }
                }
                catch (Exception ex)
                {
                    myTracer.WriteErrorLine("SendPrepaidSms: " + ex);
                    // Any failure, including a bad cast of the connection service, is shown with
                    // the same configuration message, carrying the exception text.
                    DisplayMessages.ReportError(new OneParamException("PrePaidSettings", MessageID.CouldntSetConfiguration, ex.Message));
                    if (EnablePrepaidButtons != null)
                    {
                        EnablePrepaidButtons(this, new EventArgs());
                    }
                }
            }
        }
    }
}
