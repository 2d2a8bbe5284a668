using System;
using Galrotro.Data.OPCO;
using Galrotro.SmsContactManager;
using Galrotro.Core.Remoting;
using Galrotro.Base.Contracts;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.LogEngine;

using Tracer    = Galrotro.LogEngine.Tracer;
using Thread    = System.Threading.Thread;
using ThreadStart = System.Threading.ThreadStart;

namespace Galrotro.BusinessLogic
{
    internal class MsisdnRetrieval
    {
        private IMobileConnectionServices rs;
        private OwnNumberDef msisdnViaSms;
        private Sms sms;
        private Thread sendThread;

        #region Internal methods

        internal MsisdnRetrieval()
        {
            rs = QualaliaRemoting.GetQualaliaRemoting().Server;
            msisdnViaSms = OpcoSettings.Profile.OwnNumber;
        }

        internal void SendSmsForMsisdn()
        {
            // Does nothing unless an enabled outgoing SMS with a destination number is configured.
            if (msisdnViaSms == null || 
                msisdnViaSms.OutSMS == null ||
                !msisdnViaSms.OutSMS.Enabled ||                
                string.IsNullOrEmpty(msisdnViaSms.OutSMS.Number)) 
            {
                return;
            }

            string message = msisdnViaSms.OutSMS.Msg ?? string.Empty;

            sms = new Sms(
                Guid.NewGuid(),
                msisdnViaSms.OutSMS.Number,
                message,
                DateTime.Now);

            // Background thread, so it never keeps the process alive; it copies the caller's
            // cultures for formatting and messages.
            sendThread = new System.Threading.Thread(new ThreadStart(Run));
            sendThread.Name = "Ssms";
            sendThread.IsBackground = true;
            sendThread.CurrentCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            sendThread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
            sendThread.Start();
        }

        private bool NetworkAvailable
        {
            get
            {
                State state = rs.ReadMobileConnectionData().ConnectionState;
                States wrapper = new States(state)
                {
                    Created = DateTime.Now,
                    QualaliaStarted = true,
                    State = state,
                    ServiceType = ServiceType.MOBILE
                };
                return wrapper.NetworkAvailable;
            }
        }

        private void Run()
        {
            using (Tracer tr = new Tracer(sms))
            {
                try
                {
                    int i;
                    // Polls once a second for up to 120 tries, about two minutes, and stops early
                    // as soon as the mobile network is available.
                    for (i = 0; i < 120; i++)
                    {
                        if (NetworkAvailable) break;
                        Thread.Sleep(1000);
                    }
                    // Checked again so that the network coming up during the last sleep still
                    // counts.
                    if (!NetworkAvailable)
                    {
                        tr.WriteErrorLine("Timeout: NetworkAvailable");
                        return;
                    }

                    // Reset before sending so the timeout check below treats any earlier reply as
                    // missing; a reply must set SmsReceived after SmsSent to count.
                    msisdnViaSms.SmsReceived = DateTime.MinValue;

                    ISmsHandler iSms = rs as ISmsHandler;
                    // If the server does not handle SMS, nothing is sent and no warning is shown.
                    if (iSms == null) return;
                    iSms.SendSms(
                        sms.Id,
                        sms.FromTo,
                        sms.Message,
                        sms.TimeCreated,
                        SendSmsMode.UConnectionRequest);
                    msisdnViaSms.SmsSent = DateTime.Now;
#if DEBUG
                    Utilities.SimulateReplySMS(OpcoSettings.Profile.OwnNumber.InSMS.Number,
                                               OpcoSettings.Profile.OwnNumber.InSMS.OKPattern + "1234567890",
                                               6,
                                               OpcoSettings.Profile,
                                               MisaliaSettings.Profile);
#endif

                    // Timeout is in seconds; zero or less disables the missing-reply warning. For
                    // example, 30 waits 30000 ms.
                    if (msisdnViaSms.Timeout > 0)
                    {
                        Thread.Sleep(msisdnViaSms.Timeout * 1000);

                        // SmsReceived still earlier than SmsSent means no reply arrived within the
                        // timeout, so the user is warned.
                        if (msisdnViaSms.SmsReceived < msisdnViaSms.SmsSent)
                        {
                            IConnectionServices iIcs = QualaliaRemoting.GetQualaliaRemoting().Server;
                            iIcs.ShowMessage(new QualaliaException("MSISDN", MessageID.RetrieveMSISDNError));
                        }
                    }
                }
                catch(Exception ex)
                {
                    // Any failure is only traced, so it never escapes the background thread.
                    tr.WriteErrorLine("SendSms: " + ex);
                }
            }
        }

        #endregion
    }
}
