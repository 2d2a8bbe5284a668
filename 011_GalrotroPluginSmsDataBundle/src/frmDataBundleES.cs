/*
 * Lets the user pick one of two data add-ons, builds a purchase SMS from the inherited Message and
 * Number, and waits for the result while a progress bar runs. btnOK_Click creates the VMCAPI
 * instance, picks the SMS code, starts a one-second Windows Forms timer and queues SendSms on a
 * thread-pool thread, so it must run before SendSms uses qualalia. Each tick, myTimer_Tick checks
 * the shared RC state and Plugin.Parameter and, once RC is no longer Running, stops the timer and
 * hides the form. When the current-user TEST registry value asks for simulation, SendSms sends a
 * canned reply SMS to a test number instead of the purchase SMS.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.Diagnostics;
using QUALALIA;
using Microsoft.Win32;
using Galrotro.LogEngine;
using Galrotro.Data;
using Galrotro.Base.Contracts;
using Timer = System.Windows.Forms.Timer;

namespace Galrotro.Plugin.SmsDataBundle
{
    public partial class frmDataBundleES : CommonDataBundle
    {
        #region Static variables

        /// <summary>
        /// Number of one-second ticks to wait for a reply; it becomes progressBar1.Maximum, which
        /// myTimer_Tick compares against.
        /// </summary>
        private const int TIMEOUT = 60;

        /// <summary>
        /// These Spanish texts replace the designer's English texts in the constructor.
        /// </summary>
        private const string TITLE = @"Compra de bonos";
        private const string PLEASE_SELECT = @"Elige el bono de datos que quieres comprar";
        private const string IMPORTANT = @"IMPORTANTE";
        private const string INFO = @"Para información de las condiciones de los bonos, visite nuestra web aquí";
        private const string LINK_TEXT = @"Visite nuestra web aquí";
        private const string LINK = @"http://www.operator.example/particulares/servicios/modem_usb_pack_prepago/descripcion/";
        private const string OK = @"Comprar bono";
        private const string CANCEL = @"Cancelar";

        /// <summary>
        /// {0} is filled by string.Format in myTimer_Tick.
        /// </summary>
        private const string TIMEOUT_MESSAGE =
            "No se pudo verificar el código.\r\n \r\n" +
            "Pruebe a introducir de nuevo el código dentro de unos minutos.\r\n \r\n" +
            "Si el error persiste, póngase en contacto con el servicio de Soporte técnico \r\n" +
            "de su operador de red móvil.\r\n\r\n" +
            "Información de soporte técnico: {0}";

        #endregion Static variables

        /// <summary>
        /// Outcome of a purchase attempt; only Running keeps the timer waiting, and any other value
        /// makes the next tick close the form.
        /// </summary>
        private enum RcCode
        {
            NotStarted = 0,
            Timeout = 5,
            Canceled = 4,
            Error = 3,
            OK = 2,
            Running = 1,
        }

        #region Class variables

        private VMCAPI qualalia;
        /// <summary>
        /// Read and written by the button handlers and the timer tick, which all run on the UI
        /// thread.
        /// </summary>
        private RcCode RC;

        /// <summary>
        /// Ticks counted since the OK click, one per second.
        /// </summary>
        private int secondsTimeout;
        private Timer myTimer;
        #endregion

        #region Constructor
        public frmDataBundleES()
        {
            InitializeComponent();
            Text = TITLE;
            lblHeader.Text = PLEASE_SELECT;
            lblNote.Text = IMPORTANT;
            lblInfo1.Text = INFO;
            // LinkData is the value linkLabel_LinkClicked passes to Process.Start.
            linkLabel.Links[0].LinkData = LINK;
            linkLabel.Text = LINK_TEXT;
            btnOK.Text = OK;
            btnCancel.Text = CANCEL;

            // Initialise instance variables
            RC = RcCode.NotStarted;
        }
        #endregion

        #region Link label event handler
        /// <summary>
        /// Opens the link's LinkData through the shell; any failure is only logged.
        /// </summary>
        private void linkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            using (Tracer tr = new Tracer())
            {
                try
                {
                    string link = e.Link.LinkData as string;
                    tr.WriteTraceLine(link);
                    Process.Start(link);
                }
                catch (Exception ex)
                {
                    tr.WriteErrorLine(ex);
                }
            }
        }
        #endregion

        #region Form events
        private void btnOK_Click(object sender, EventArgs e)
        {
            using (Tracer tr = new Tracer())
            {
                try
                {
                    // Set timeout counter and toggle flag
                    secondsTimeout = 0;
                    // Running is the state that makes myTimer_Tick keep waiting instead of closing
                    // the form.
                    RC = RcCode.Running;

                    // Setup Form timer
                    myTimer = new Timer();
                    // A 1000 ms interval makes secondsTimeout count seconds, so 60 ticks is about
                    // one minute.
                    myTimer.Interval = 1000; // 1 seconds
                    myTimer.Tick += new EventHandler(myTimer_Tick);
                    myTimer.Start();

                    // Disable the OK button
                    btnOK.Enabled = false;
                    Cursor.Current = Cursors.WaitCursor;

                    // SendSms later uses this instance from a worker thread.
                    qualalia = new VMCAPI();
                    qualalia.Logging = false;

                    States st = qualalia.ReadStates();
                    tr.WriteTraceLine(st);

                    linkLabel.Visible = false;
                    progressBar1.Visible = true;
                    progressBar1.Enabled = true;
                    // Maximum is set to TIMEOUT so the tick comparison in myTimer_Tick stops after
                    // TIMEOUT seconds.
                    progressBar1.Maximum = TIMEOUT;

                    // Compose SMS
                    string param = string.Empty;
                    // The 750MB option is checked by default in the designer. If neither option is
                    // checked, the error is logged and the 750MB code is used.
                    if (optMensual750MB.Checked)
                        param = @"C AVA";
                    else
                        if (optMensual1_5GB.Checked)
                            param = @"C PRE";
                        else
                        {
                            tr.WriteErrorLine("NOT CHECKED!"); // as this is only for internal plugin
                            param = @"C AVA";
                        }

                    // %PARAM% in the inherited Message is replaced by the chosen code, and the
                    // text is unchanged if the placeholder is absent. The send is queued to the
                    // thread pool so the UI thread keeps running the timer.
                    string smsMessage = Message.Replace("%PARAM%", param);
                    tr.WriteTraceLine("Number=" + Number + ";Msg=" + smsMessage);

                    // Queue the SMS to be sent
                    ThreadPool.QueueUserWorkItem(state => SendSms(Number, smsMessage));
                }
                catch (Exception ex)
                {
                    tr.WriteErrorLine(ex);
                }
            }
        }

        /// <summary>
        /// Hides instead of closing, so the caller can still read DialogResult.Abort from the form.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            using (Tracer tr = new Tracer())
            {
                try
                {
                    if (RC == RcCode.Running)
                    {
                        RC = RcCode.Canceled;
                    }
                    else
                    {
                        RC = RcCode.Canceled;
                    }
                    DialogResult = DialogResult.Abort;
                    Hide();
                }
                catch (Exception ex)
                {
                    tr.WriteErrorLine(ex);
                }
            }
        }

        /// <summary>
        /// The timeout test runs before the Plugin.Parameter test, so a reply wins on the same
        /// tick. For example, on tick 60, secondsTimeout is 60 &gt;= 60, so RC becomes Timeout, but
        /// a non-null Parameter then sets RC to OK and no warning is shown.
        /// </summary>
        private void myTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                Refresh();
                secondsTimeout++;
                if (secondsTimeout >= progressBar1.Maximum)
                {
                    RC = RcCode.Timeout;
                }

                // At this point SMS has been sent, just wait for response
                if (Plugin.Parameter != null)
                {
                    RC = RcCode.OK;
                }

                // Only process if NOT running
                if (RC != RcCode.Running)
                {
                    using (Tracer tr = new Tracer(RC))
                    {
                        try
                        {
                            ResetTimer();
                            // this message is invalid if we have received a correct response in the meantime...
                            if (RC == RcCode.Timeout)
                            {
                                // Only a timeout shows this warning. Both OK and Timeout still end
                                // with DialogResult.OK, so the dialog result alone does not tell
                                // them apart.
                                MessageBox.Show(string.Format(TIMEOUT_MESSAGE, RC), TITLE, MessageBoxButtons.OK,
                                                MessageBoxIcon.Warning);
                            }

                            // must be last
                            DialogResult = DialogResult.OK;
                            Hide();
                        }
                        catch (Exception ex)
                        {
                            tr.WriteErrorLine(ex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The timer is stopped here so the same exception is not raised again every
                // second.
                Trace.WriteLine("DataBundle-TimerTick: " + ex);
                // Kill it here...
                ResetTimer();
            }
        }

        /// <summary>
        /// Stops, disposes and clears myTimer. A later call finds myTimer null, and the resulting
        /// exception is caught and logged.
        /// </summary>
        private void ResetTimer()
        {
            using (Tracer tr = new Tracer(RC))
            {
                try
                {
                    myTimer.Stop();
                    myTimer.Dispose();
                    myTimer = null;
                }
                catch (Exception ex)
                {
                    tr.WriteErrorLine(ex);
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Runs on a thread-pool thread queued by btnOK_Click and uses the qualalia instance it
        /// created.
        /// </summary>
        private void SendSms(string number, string smsMessage)
        {
            using (Tracer tr = new Tracer(number + ": " + smsMessage))
            {
                try
                {
                    string regKey, value;
                    string simulate = string.Empty, simuSendTo = string.Empty;

                    // Reads the TEST string from the current-user registry key. An empty result
                    // means normal sending.
                    RegistryHandler.GetRegistryValue(RegistryHive.CurrentUser, CommonStrings.RegistryKeyCurrentUser,
                                                          "TEST", RegistryValueKind.String, out regKey, out value);


                    if (!string.IsNullOrEmpty(regKey))
                    {
                        // Lowercasing makes the flags match in any case, and it also lowercases
                        // the extracted sendto number.
                        regKey = regKey.ToLowerInvariant();
                        if (regKey.Contains("simulatereplysms;"))
                        {
                            if (regKey.Contains("sendto:"))
                            {
                                // With "simulatereplysms;sendto:+123;", the start index + 7 skips
                                // "sendto:" and pos2 is the next ';', giving "+123". Without a
                                // closing ';', pos2 is -1, the negative length throws, and the
                                // exception is logged, so nothing is sent.
                                int pos = regKey.IndexOf("sendto:", StringComparison.Ordinal);
                                int pos2 = regKey.IndexOf(';', pos + 1);
                                simuSendTo = regKey.Substring(pos + 7, pos2 - pos - 7);
                            }
                            else
                                simuSendTo = @"+353000000000";

                            tr.WriteTraceLine("Simulation: Do NOT send!");
                            // A configured Simu.Response1 is used as the reply text; otherwise a
                            // fixed success message is sent.
                            if (!string.IsNullOrEmpty(Simu.Response1))
                            {
                                SendReplySMS(simuSendTo, Simu.Response1, 3);
                            }
                            else
                            {
                                SendReplySMS(simuSendTo, @"Your add on purchase was successful. " +
                                    "\r\n\r\nPlease disconnect and reconnect your session to ensure activation of this add on.", 3);
                            }

                            // Returning here keeps the real purchase SMS from being sent while
                            // simulating.
                            return;
                        }
                    }
                    qualalia.SendSMS(number, smsMessage, false);
                }
                catch (Exception ex)
                {
                    tr.WriteErrorLine(ex);
                }
            }
        }

        /// <summary>
        /// Blocks the calling worker thread before sending; waitSeconds 3 sleeps 3000 ms.
        /// </summary>
        private void SendReplySMS (string number, string message, int waitSeconds)
        {
            Thread.Sleep(waitSeconds * 1000);
            qualalia.SendSMS(number, message, false);
        }
        #endregion

        /// <summary>
        /// Drops the reference to the VMCAPI instance created by btnOK_Click.
        /// </summary>
        private void frmDataBundle_FormClosing(object sender, FormClosingEventArgs e)
        {
            using (Tracer tr = new Tracer())
            {
                try
                {
                    if (qualalia != null)
                    {
                        qualalia = null;
                    }
                }
                catch (Exception ex)
                {
                    tr.WriteErrorLine(ex);
                }
            }
        }

        /// <summary>
        /// Disposes designer-created components when called with disposing true, then lets the base
        /// form release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

    }
}
