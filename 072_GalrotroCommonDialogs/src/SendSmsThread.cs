/*
 * Worker thread that sends a list of SMS through the connection services one at a time, optionally
 * updating a progress window with the recipient and text of each message. A failure on one message
 * is logged and the loop moves on; closing the progress window stops the loop after the message in
 * flight. After the loop, RC and Error are reported through OnWorkerThreadTerminated before the
 * window is closed.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using Galrotro.SmsContactManager;
using Galrotro.Platform;
using Galrotro.LogEngine;
using Galrotro.Data;
using Galrotro.Common;
using Galrotro.CommonDialogs.Notifications;

namespace Galrotro.CommonDialogs
{
    public sealed class SendSmsThread : BaseThread
    {
        public event EventHandler<WorkerThreadEventArgs> OnWorkerThreadTerminated;
        List<Sms> smsList;
        /// <summary>
        /// Kept so Run only touches ProgressMessage when a window was requested; the base leaves it
        /// null otherwise.
        /// </summary>
        bool showProgressbar;
        string toPrefix, textPrefix, messageHeader;

        public SendSmsThread(
            IConnectionServices iCS,
            bool showProgressbar,
            List<Sms> smsList, string title, string description, string messageHeader, string toPrefix, string textPrefix)
            : base(iCS, showProgressbar, title, description, true)
        {
            this.showProgressbar = showProgressbar;
            this.smsList = smsList;
            this.toPrefix = toPrefix;
            this.textPrefix = textPrefix;
            this.messageHeader = messageHeader;
            if (showProgressbar)
            {
                ProgressMessage.UseTimer = true;
            }
            CurrentThread = new System.Threading.Thread(new ThreadStart(Run));

            // Set Culture
            CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentCulture;
            CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;

            CurrentThread.IsBackground = true;
            CurrentThread.Name = "SEND";
        }

        private void Run()
        {
            // 1-based position of the current SMS, used only in the per-message error log.
            int i = 0;
            WorkerThreadEventArgs eventArgs;
            using (Tracer myTracer = new Tracer(Name))
            {
                try
                {
                    RC = Returncode.Initialized;
                    StartTime = DateTime.Now;

                    foreach (Sms sms in smsList)
                    {
                        i++;
                        try
                        {
                            myTracer.WriteTraceLine(sms.ToString());

                            // Header, recipient and text are refreshed before each send, and
                            // ReInitPanel is called once per message.
                            if (showProgressbar && this.ProgressMessage != null)
                            {
                                // Notify progressbar text from and to
                                this.ProgressMessage.SetMessageHeader(messageHeader);
                                string progressbarFrom = toPrefix + sms.FromTo;
                                this.ProgressMessage.SetDescription(progressbarFrom);

                                string progressbarText = textPrefix + sms.Message;
                                this.ProgressMessage.SetAdditionalText(progressbarText);

                                // SMS is sent -> reinit timer
                                this.ProgressMessage.ReInitPanel();
                            }

                            // SMS to Device
                            iCS.SendSms(sms.Id, sms.FromTo, sms.Message, sms.TimeCreated, SendSmsMode.Normal);

                            // Checked only after the send, so this check never interrupts the
                            // current message. A progress-window close sets both RC to Cancelled
                            // and EndLoop, so this check wins, and return skips the Successful
                            // assignment, leaving RC Cancelled.
                            if (RC == Returncode.Cancelled)
                            {
                                myTracer.WriteTraceLine("Cancelled!");
                                return;
                            }

                            // Reached only when EndLoop is set while RC is not Cancelled; that run
                            // ends as Killed.
                            if (EndLoop)
                            {
                                myTracer.WriteTraceLine("Killed!");
                                RC = Returncode.Killed;
                                return;
                            }
                        }
                        catch (Exception innerEx)
                        {
                            // Per-message errors are swallowed: the loop continues and, if nothing
                            // else fails, the run still ends Successful. A message that throws
                            // also skips the cancel checks for that iteration.
                            myTracer.WriteErrorLine("SMS nb: " + i + Environment.NewLine + sms + Environment.NewLine + innerEx);
                        }
                    }

                    RC = Returncode.Successful;
                }
                catch (Exception ex)
                {
                    myTracer.WriteErrorLine(ex.ToString());
                    Error = ex;
                    RC = Returncode.Exception;
                }
                finally
                {
                    CurrentThreadHandle.Set();
                    EndTime = DateTime.Now;
                    // Handlers run on the worker thread while the progress window may still be
                    // open, since it is closed only afterwards.
                    if (OnWorkerThreadTerminated != null)
                    {
                        eventArgs = new WorkerThreadEventArgs(RC, Error, StartTime, EndTime);
                        OnWorkerThreadTerminated(this, eventArgs);
                    }

                    if (showProgressbar && this.ProgressMessage != null)
                    {
                        CloseProgressbar();
                    }
                }
            }
        }
    }
}
