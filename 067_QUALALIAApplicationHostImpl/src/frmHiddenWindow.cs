using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Galrotro.Base.Contracts;
using Galrotro.Base.Factory;
using Galrotro.Common;
using Galrotro.LogEngine;
using Galrotro.Platform;

namespace QUALALIA.ApplicationHost.Impl
{
    /// <summary>
    ///   This class is just a hidden window to receive windows shutdown events.
    ///   In the constructor and onLoad event it is forced to be invisible.
    /// </summary>
    internal class frmHiddenWindow : Form
    {
        /// <summary>
        /// Set by WaitForDevice once the UI start is signalled, or on Windows shutdown while
        /// hidden. It releases the wait in RunModal.
        /// </summary>
        private readonly ManualResetEvent closeSignalled;
        private readonly ManualResetEvent startUISignalled;
        private readonly IContainer components;
        private readonly QualaliaStatus qualaliaStatus;
        /// <summary>
        /// Static field. WaitForDevice sets it as soon as it runs and sets it to null when it ends.
        /// </summary>
        private static AutoResetEvent cThreadSync;

        /// <summary>
        /// Only the first registered system message switches the start mode. Later copies go to the
        /// base window procedure.
        /// </summary>
        private bool detect;
        private readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.ApplicationHost);

        #region constructor

        /// <summary>
        ///   Initializes a new instance of the form.
        /// </summary>
        public frmHiddenWindow(QualaliaStatus qualaliaStatus)
        {
            closeSignalled = new ManualResetEvent(false);

            this.qualaliaStatus = qualaliaStatus;
            //
            // Required for Windows Form Designer support
            //
            components = new Container();
            SuspendLayout();

            startUISignalled = new ManualResetEvent(false);

            cThreadSync = new AutoResetEvent(false);
            cThreadSync.WaitOne(100, false);

            // Polls every 800 ms until the UI start is signalled. This is not a background thread,
            // so it keeps the process alive while it polls.
            var autoStart = new Thread(WaitForDevice);
            autoStart.Start();

            // Closing is handled here rather than by overriding OnFormClosing, so the handler runs
            // for every close reason.
            FormClosing += HiddenFormClosing;

            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(261, 61);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "frmHiddenWindow";
            StartPosition = FormStartPosition.Manual;
            ResumeLayout(false);
        }

        #endregion

        #region public methods

        /// <summary>
        /// Overrides the default dispose method.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
                }
                base.Dispose(disposing);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex, "HiddenWindow:Dispose");
                throw;
            }
        }

        /// <summary>
        /// Overrides the OnLoad method to keep the window hidden.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLoad(EventArgs e)
        {
            try
            {
                base.OnLoad(e);

                // Application.Run shows the form, so it is moved off screen, shrunk to zero size
                // and hidden on every load.
                Location = new Point(-100, -100);
                Size = new Size(0, 0);
                ShowInTaskbar = false;
                Visible = false;
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex, "HiddenWindow:OnLoad");
            }
        }

        /// <summary>
        /// In general not called. Just implemented for form dispose handling.
        /// </summary>
        private void HiddenFormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                // Only a Windows shutdown while hidden ends the process here. Any other close is
                // just logged.
                if (e.CloseReason == CloseReason.WindowsShutDown && qualaliaStatus.IsHidden)
                {
                    if (qualaliaStatus.ServiceFound)
                    {
                        // Deinitialize runs only when a service was found.
                        BaseConfigurator.Deinitialize();
                    }
                    EventLogHandler.Write("HiddenWindow: WindowsShutDown + hidden", false, EventLogEntryType.Warning);
                    // The default log file is marked and all loggers are closed before
                    // Environment.Exit, which ends the process and does not return.
                    LoggerProvider.MarkDefaultLogFileForRemoving(true);
                    LoggerProvider.CloseAllLoggers();
                    closeSignalled.Set();
                    Environment.Exit(0); //closes QUALALIA immediately
                }
                else
                {
                    logger.Log(TraceLevel.Info, "HiddenWindow: HiddenFormClosing.");
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex, "HiddenFormClosing");
            }
        }

        #endregion

        #region private methods

        /// <summary>
        /// Polls until the start of the UI is signalled.
        /// </summary>
        private void WaitForDevice()
        {
            try
            {
                cThreadSync.Set();
                // Each 800 ms timeout runs one check. The loop ends when DetectShowGui sets
                // startUISignalled.
                while (!startUISignalled.WaitOne(800, false))
                {
                    DetectShowGui();
                }
                logger.Log(TraceLevel.Info, "WaitForDevice finished");
                // Releases RunModal so it closes the form.
                closeSignalled.Set();
            }
            finally
            {
                cThreadSync = null;
            }
        }

        /// <summary>
        /// Checks whether the display mode was set to GUI and signals the start of the UI.
        /// </summary>
        private void DetectShowGui()
        {
            // Runs the check on the form's thread, the same thread on which WndProc writes
            // StartMode. Mono: InvokeRequired is true before the handle exists (the .NET Framework
            // answers false then and the check runs here), and Invoke would throw.
            if (InvokeRequired && IsHandleCreated)
            {
                Invoke(new MethodInvoker(DetectShowGui));
                return;
            }

            try
            {
                if (qualaliaStatus.StartMode == L0QualaliaStartMode.CMCRemote)
                {
                    logger.Log(TraceLevel.Info, "HiddenWindow: " + qualaliaStatus);
                    startUISignalled.Set();
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex, "HiddenWindow:DetectShowGui");
                throw;
            }
        }

        /// <summary>
        /// Override the wnd procedure
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            try
            {
                // The registered message is swallowed, not passed to the base procedure, only the
                // first time it arrives.
                if (m.Msg == qualaliaStatus.SystemMessage && !detect)
                {
                    logger.Log(TraceLevel.Verbose, "HiddenWindow: DisplayMode GUI");
                    qualaliaStatus.Explicitly = true;
                    qualaliaStatus.StartMode = L0QualaliaStartMode.CMCRemote;
                    detect = true;
                }
                else
                {
                    base.WndProc(ref m);
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex, "HiddenWindow:WndProc");
                throw;
            }
        }

        /// <summary>
        /// Create a thread for the HiddenForm, which will run until closeSignalled is set. 
        /// Afterwards the form is closed.
        /// </summary>
        public void RunModal()
        {
            // Application.Run needs its own STA thread with a message loop. The caller's cultures
            // are copied so formatting matches.
            var thread = new Thread(delegate()
                                        {
                                            Application.Run(this);
                                        })
                             {
                                 CurrentCulture = Thread.CurrentThread.CurrentCulture,
                                 CurrentUICulture = Thread.CurrentThread.CurrentUICulture,
                                 IsBackground = true,
                                 Name = "HiddenForm"
                             };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();

            // Blocks the calling thread until closeSignalled is set, then closes the form.
            closeSignalled.WaitOne();
            Close();
        }

        #endregion
    }
}
