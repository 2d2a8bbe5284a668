/*
 * Runs the Irish data-bundle purchase dialog. Buy maps the selected option to Addon1, Addon2 or
 * Addon3, puts it into the %PARAM% slot of Message, and queues the send on a thread-pool thread.
 * That send goes through VMCAPI, or in test mode a canned reply goes to a configured number. A
 * one-second UI timer drives a marquee and ends the dialog when Plugin.Parameter becomes non-null
 * or 90 ticks pass, warning on timeout. RC carries the run state between the click, cancel and
 * timer handlers.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Galrotro.Base.Contracts;
using Galrotro.Data;
using Galrotro.LogEngine;
using Galrotro.Platform;
using QUALALIA;

namespace Galrotro.Plugin.SmsDataBundle
{
#pragma warning disable 0169
   public partial class frmDataBundleIE : CommonDataBundle
   {
      #region Private Data
      /// <summary>
      /// Becomes the progress bar maximum, which the tick handler compares its count against.
      /// </summary>
      private const Int32 TIMEOUT = 90;
      private const string TITLE = "Purchase Information";
      private const String LINK = "http://www.operator-ie.example/prepaymobilebroadband/bundlepricing";
      /// <summary>
      /// The {0} slot receives RC, which is always Timeout when this text is shown.
      /// </summary>
      private const String TIMEOUT_MESSAGE = "Your data add on could not be verified.\r\n\r\n"
                                             + "If this error persists, please contact Support \r\n"
                                             + "at your mobile network operator.\r\n"
                                             + "\r\n"
                                             + "Support information:\r\n"
                                             + "{0}";

      /// <summary>
      /// Created on each Buy click and dropped when the form closes.
      /// </summary>
      private VMCAPI qualalia;

      /// <summary>
      /// Number of one-second ticks since Buy was clicked.
      /// </summary>
      private Int32 secondsTimeout;

      private RcCode RC;
      private enum RcCode
      {
         NotStarted,
         Running,
         OK,
         Error,
         Canceled,
         Timeout
      }

      /// <summary>
      /// Null before Buy is clicked and after ResetTimer.
      /// </summary>
      private System.Windows.Forms.Timer myTimer;
      #endregion Private Data

      #region Constructor

      public frmDataBundleIE()
      {
         InitializeComponent();
         Text = TITLE;

         // The URL travels in LinkData, and the click handler reads it back from the event.
         linkLabel.Links[0].LinkData = LINK;

         RC = RcCode.NotStarted;
      }

      #endregion Constructor

      #region GUI Events

      private void linkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
      {
         using (var tracer = new Tracer())
         {
            try
            {
               var target = e.Link.LinkData as string;
               tracer.WriteTraceLine(target);
               // Failures to open the link are only logged.
               Process.Start(target);
            }
            catch (Exception ex)
            {
               tracer.WriteErrorLine(ex);
            }
         }
      }

      private void btnOK_Click(object sender, EventArgs e)
      {
         using (var tracer = new Tracer())
         {
            try
            {
               secondsTimeout = 0;

               RC = RcCode.Running;
               // A Windows Forms timer ticks on the UI thread, so its handler can touch controls
               // while the send runs elsewhere.
               myTimer = new System.Windows.Forms.Timer {Interval = 1000};
               myTimer.Tick += myTimer_Tick;
               myTimer.Start();

               // Prevents a second purchase from starting while one is running.
               btnOK.Enabled = false; // Disable button OK
               Cursor.Current = Cursors.WaitCursor;

               qualalia = new VMCAPI {Logging = false};

               States states = qualalia.ReadStates();
               tracer.WriteTraceLine(states);

               //Variables
               linkLabel.Visible = false;
               progressBar1.Visible = true;
               progressBar1.Enabled = true;
               // The tick handler uses this maximum as its timeout limit.
               progressBar1.Maximum = TIMEOUT;

               string param = String.Empty;
               // Monthly is the fallback: it applies whenever neither Daily nor Weekly is checked.
               if (optDaily.Checked)
               {
                  param = "Addon1";
                  
               }
               else if(optWeekly.Checked)
               {
                  param = "Addon2";
                  
               }
               else
               {
                 param = "Addon3";
                 
               }
               // For example, Message "BUY %PARAM%" with Weekly selected gives "BUY Addon2".
               string smsMessage = Message.Replace("%PARAM%", param);

               
             
               tracer.WriteTraceLine("Number=" + Number + ";Msg=" + smsMessage);
               
               // Wait for MEP to process.
               ThreadPool.QueueUserWorkItem(n => SendSms(Number, smsMessage));
            }
            catch (Exception ex)
            {
               tracer.WriteErrorLine(ex);
            }
         }
      }

      private void btnCancel_Click(object sender, EventArgs e)
      {
         using (var tracer = new Tracer())
         {
            try
            {
               RC = RcCode.Canceled;
               // A non-None result ends ShowDialog in Plugin.Execute; the timer is stopped later
               // by FormClosing.
               DialogResult = DialogResult.Abort;

               Hide();
            }
            catch (Exception ex)
            {
               tracer.WriteErrorLine(ex);
            }
         }
      }

      private void myTimer_Tick(object sender, EventArgs e)
      {
         try
         {
            Refresh();
            secondsTimeout++;

            // With a maximum of 90, the 90th tick makes secondsTimeout 90 and marks a timeout.
            if (secondsTimeout >= progressBar1.Maximum)
            {
               RC = RcCode.Timeout;
            }

            // Checked after the timeout test, so a Parameter that arrives on the last tick still
            // counts as OK.
            if (Plugin.Parameter != null)
            {
               RC = RcCode.OK;
            }

            //Process end or timeout
            if (RC != RcCode.Running)
            {
               using (var tracer = new Tracer(RC))
               {
                  try
                  {
                     // Stopped before MessageBox runs its message loop, so further ticks cannot
                     // enter this block again.
                     ResetTimer();

                     if (RC == RcCode.Timeout)
                     {
                        MessageBox.Show(string.Format(TIMEOUT_MESSAGE, RC), TITLE, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                     }

                     // OK and timeout both end with DialogResult.OK, so the result alone does not
                     // tell them apart.
                     DialogResult = DialogResult.OK;
                     Hide();
                  }
                  catch (Exception ex)
                  {
                     tracer.WriteErrorLine(ex);
                  }
               }
            }
         }
         catch (Exception ex)
         {
            Trace.WriteLine("DataBundle-TimerTick: " + ex);
            // Stops the timer so the same error is not raised every second.
            ResetTimer();
         }
      }

      private void ResetTimer()
      {
         using (var tracer = new Tracer(RC))
         {
            try
            {
               myTimer.Stop();
               myTimer.Dispose();
               myTimer = null;
            }
            catch (Exception ex)
            {
               tracer.WriteErrorLine(ex);
            }
         }
      }

      private void SendSms(String number, String smsMessage)
      {
         using (var tracer = new Tracer(number + ": " + smsMessage))
         {
            try
            {
               var testRead = String.Empty;
               String error;

               // A global "TEST" value, separate from the "Test" plus plugin name value that
               // Simulation reads.
               RegistryHandler.GetRegistryValue(RegistryHive.CurrentUser, CommonStrings.RegistryKeyCurrentUser, "TEST", RegistryValueKind.String, out testRead, out error);

               if (!String.IsNullOrEmpty(testRead))
               {
                  testRead = testRead.ToLowerInvariant();
                  // Lower-cased first, so the match ignores case; the marker must end with a
                  // semicolon.
                  if (testRead.Contains("simulatereplysms;"))
                  {
                     // Sending to Galrotro number
                     var sendTo = "+353870000000";
                     if (testRead.Contains("sendto:"))
                     {
                        // For "simulatereplysms;sendto:123;", the text from 7 characters past
                        // "sendto:" up to the next ';' is "123".
                        var s = testRead.IndexOf("sendto:", StringComparison.Ordinal);
                        var e = testRead.IndexOf(';', s + 1);
                        sendTo = testRead.Substring(s + 7, e - s - 7);
                     }
                     
                     tracer.WriteTraceLine("Simulation: Do NOT send!");
                     // A Response1 value from Simulation takes priority over the built-in success
                     // text.
                     if (!String.IsNullOrEmpty(Simu.Response1))
                     {
                        SendReplySMS(sendTo, Simu.Response1, 3);
                     }
                     else
                     {
                        SendReplySMS(sendTo,"Your add on purchase was successful. \r\n\r\nPlease disconnect and reconnect your session to ensure activation of this add on.", 3);
                     }
                     // The real purchase SMS is not sent in this mode.
                     return;
                  }
               }
               qualalia.SendSMS(number, smsMessage, false);
            }
            catch (Exception ex)
            {
               tracer.WriteErrorLine(ex);
            }
         }
      }

      private void SendReplySMS(String number, String message, int waitSeconds)
      {
         // Sleeps on the pool thread, so the UI keeps updating.
         Thread.Sleep(waitSeconds * 1000);
         qualalia.SendSMS(number, message, false);
      }

      private void frmDataBundleIE_FormClosing(object sender, FormClosingEventArgs e)
      {
         using (var tracer = new Tracer())
         {
            try
            {
               // The timer is already null if the tick handler finished the run or Buy was never
               // clicked.
               if (myTimer != null)
               {
                  ResetTimer();
               }
               if (qualalia != null)
               {
                  qualalia = null;
               }
            }
            catch (Exception ex)
            {
               tracer.WriteErrorLine(ex);
            }
         }
      }

      #endregion GUI Events
   }
#pragma warning restore 0169
}
