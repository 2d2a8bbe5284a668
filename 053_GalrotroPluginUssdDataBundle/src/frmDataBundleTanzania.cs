/*
 * Lets the user pick one option, sends that option's Tag as a USSD message through the VMCAPI
 * object on a thread-pool thread, and closes the form from a one-second WinForms timer. The worker
 * and the timer share the RC state and Plugin.Parameter: the worker stores the reply text, then
 * moves RC out of Running. Each tick counts a second, forces Timeout once TIMEOUT seconds pass,
 * and, as soon as RC is no longer Running, stops the timer, shows a message chosen by RC and hides
 * the form. Cancel only sets RC and hides the form.
 */
using System;
using System.Windows.Forms;

using Galrotro.LogEngine;
using System.Diagnostics;

namespace Galrotro.Plugin.UssdDataBundle
{
    public partial class frmDataBundleTanzania : CommonDataBundle
    {
        /// <summary>
        /// Seconds. It is the tick limit, since the timer fires every 1000 ms, and also the wait
        /// passed to SendReceiveUssd.
        /// </summary>
        private const int TIMEOUT = 120;

        private const string TITLE = "Purchase Information";
        private const string PLEASE_SELECT = "Please select the data bundle you wish to purchase:";
        private const string IMPORTANT = "IMPORTANT";
        private const string OK = "Select";
        private const string CANCEL = "Cancel";
        private const string CANCELLED_MESSAGE = "Bundle activation cancelled.";

        /// <summary>
        /// Has no format placeholders, so the string.Format call in the tick handler returns it
        /// unchanged.
        /// </summary>
        private const string TIMEOUT_MESSAGE = "Code could not be verified.\n\nPlease try entering your code again in a few minutes.\n\nIf this error persists, please contact Support at your \nmobile network operator.";

        private const string ERROR_NO_TEXT = "No return text from SIM";
        private const string ERROR_INVALID_TEXT = "Invalid reply: ";

        /// <summary>
        /// Matched as a case-insensitive substring of the USSD reply.
        /// </summary>
        private const string SUCCESS = "successfully activated";
        private const string TRYLATER = "This service is temporarily not available. Please try again in a few minutes.";

        /// <summary>
        /// Running is the only state in which the timer keeps waiting. Any other value makes the
        /// next tick close the dialog.
        /// </summary>
        private enum RcCode
        {
            NotStarted,
            Running,
            OK,
            Error,
            Cancelled,
            Timeout
        }

        private QUALALIA.VMCAPI qualalia;
        private RcCode RC;

        //=== timeout task by the timer ========
        private int secondsTimeout;
        /// <summary>
        /// A new timer is created on each Select click, and ResetTimer stops it, disposes it and
        /// sets the field to null.
        /// </summary>
        private System.Windows.Forms.Timer myTimer;
        //======================================

        public frmDataBundleTanzania()
        {
            InitializeComponent();
            // Replaces the captions set by the designer with this class's constants.
            this.Text = TITLE;
            lblHeader.Text = PLEASE_SELECT;
            btnSelect.Text = OK;
            btnCancel.Text = CANCEL;
            // NotStarted until Select is pressed; the timer does not exist yet.
            RC = RcCode.NotStarted;
        }

        private void frmDataBundleTanzania_FormClosing(object sender, FormClosingEventArgs e)
        {
            using (Tracer tracer = new Tracer())
            {
                try
                {
                    // Only drops the reference to the USSD object; nothing here disposes it.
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

        private void linkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            using (Tracer tracer = new Tracer())
            {
                try
                {
                    // Takes the target from the clicked link's data. A missing or invalid target
                    // fails inside the try and is only traced.
                    string url = e.Link.LinkData as string;
                    tracer.WriteTraceLine(url);
                    Process.Start(url);
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex);
                }
            }
        }

        private void btnSelect_Click(object sender, EventArgs e)
        {
            using (Tracer tracer = new Tracer())
            {
                try
                {
                    // Resets the count so each attempt gets the full TIMEOUT seconds.
                    secondsTimeout = 0;
                    RC = RcCode.Running;
                    myTimer = new System.Windows.Forms.Timer();
                    myTimer.Interval = 1000;
                    myTimer.Tick += new EventHandler(myTimer_Tick);
                    myTimer.Start();

                    // Disabling Select stops a second click from starting another timer and
                    // worker.
                    btnSelect.Enabled = false;
                    Cursor.Current = Cursors.WaitCursor;
                    qualalia = new QUALALIA.VMCAPI();
                    qualalia.Logging = false;//has to be false as it shows a QUALALIA pop up 
                    Galrotro.Data.States states = qualalia.ReadStates();
                    tracer.WriteTraceLine(states);

                    linkLabel.Visible = false;

                    progressBar1.Visible = true;
                    progressBar1.Enabled = true;
                    // The bar is Marquee style, so Maximum does not drive what is drawn; the tick
                    // handler uses it as the timeout limit.
                    progressBar1.Maximum = TIMEOUT;

                    // Read on the UI thread before queuing, because the worker touches no
                    // controls.
                    string ussdMessage = GetSelectedOption(tracer);
                    // SendReceiveUssd can block for up to TIMEOUT seconds. It runs off the UI thread
                    // so the timer, progress bar and Cancel keep working.
                    System.Threading.ThreadPool.QueueUserWorkItem(d => SendSelectionOption(ussdMessage));
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex);
                    // If the timer already started, the next tick shows this message as an error
                    // and closes the form.
                    Plugin.Parameter = ex.Message;
                    RC = RcCode.Error;
                }
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            using (Tracer tracer = new Tracer())
            {
                try
                {
                    RC = RcCode.Cancelled;
                    DialogResult = DialogResult.Abort;
                    this.Hide();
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
                // Counted before the check: with TIMEOUT 120, the 120th tick sets Timeout even if
                // the worker is still blocked.
                if (secondsTimeout >= progressBar1.Maximum)
                    RC = RcCode.Timeout;

                if (RC != RcCode.Running)
                {
                    using (Tracer tracer = new Tracer(RC))
                    {
                        try
                        {
                            // Stopped before any MessageBox, because the box runs a message loop
                            // and further ticks would otherwise show more boxes.
                            ResetTimer();

                            if (RC == RcCode.Timeout)
                            {
                                MessageBox.Show(string.Format(TIMEOUT_MESSAGE, RC.ToString()), TITLE, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            }
                            else
                            {
                                if (RC == RcCode.Error)
                                    MessageBox.Show(Plugin.Parameter, TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                else if (RC == RcCode.Cancelled)
                                    MessageBox.Show(CANCELLED_MESSAGE, TITLE, MessageBoxButtons.OK, MessageBoxIcon.Information);
                                else
                                {
                                    // Falls back to a fixed text so the box never shows an empty
                                    // result.
                                    if (Plugin.Parameter == null)
                                        Plugin.Parameter = ERROR_NO_TEXT;
                                    MessageBox.Show(Plugin.Parameter, TITLE, MessageBoxButtons.OK, MessageBoxIcon.Information);
                                }
                            }
                            // Set for every outcome handled here, including Error, Cancelled and
                            // Timeout.
                            DialogResult = DialogResult.OK;
                            this.Hide();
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
                // The outer catch stops the timer so a failing tick does not repeat every second.
                Trace.WriteLine("DataBundle-TimerTick: " + ex);
                ResetTimer();
            }
        }

        private void ResetTimer()
        {
            // A second call finds myTimer null; the exception that follows is caught and traced.
            using (Tracer tracer = new Tracer(RC))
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

        private void SendSelectionOption(string ussdMessage)
        {
            using (Tracer tracer = new Tracer(ussdMessage))
            {
                try
                {
                    string response = "data bundle successfully activated!";
                    // Runs on a thread-pool thread and touches no controls. RC and Plugin.Parameter
                    // are only set here, Parameter first; the dialog is closed by the next timer
                    // tick, not by this method.
                    response = qualalia.SendReceiveUssd(Galrotro.Data.USSD.SVA, ussdMessage, TIMEOUT);
                    tracer.WriteTraceLine(response);
                    Plugin.Parameter = response;
                    // Any reply without the success phrase counts as Error, and the timer then
                    // shows the reply text itself as the error. For example, "Bundle Successfully
                    // Activated" gives OK.
                    if (response.ToLower().Contains(SUCCESS.ToLower()))
                    {
                        RC = RcCode.OK;
                    }
                    else
                    {
                        RC = RcCode.Error;
                    }
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex);
                    Plugin.Parameter = ex.Message;
                    RC = RcCode.Error;
                }
            }
        }

        private string GetSelectedOption(Tracer tracer)
        {
            RadioButton button = null;
            // Only visible controls whose names start with "opt" and whose Tag is set are
            // considered. The first checked one returns its Tag text.
            foreach (Control control in Simulation.GetChildControls(this))
            {
                if ((control.Name.StartsWith("opt")) && (control.Visible) && control.Tag != null)
                {
                    button = (RadioButton)control;
                    if (button.Checked)
                    {
                        tracer.WriteTraceLine("Checked: " + control.Name + " Tag=" + control.Tag.ToString());
                        return control.Tag.ToString();
                    }
                }
            }
            // No checked option with a Tag gives null, which is still passed on as the USSD
            // message.
            return null;
        }
    }
}
