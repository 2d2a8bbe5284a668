/*
 * Opens the SMS application on demand. If it is not active, it installs the advertised SMS
 * installer feature when needed, then starts the program and brings its window forward. If a
 * process started here is still tracked, that window is restored instead. The exit handler clears
 * the tracked process, so the next request starts a new one.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Galrotro.Base.Win32;
using Galrotro.Core.Contracts;
using Galrotro.LogEngine;
using Galrotro.Platform;

namespace Galrotro.Core.Internals.SmsManager
{
    internal class SmsAppStarter : ISmsAppStarter
    {
        /// <summary>
        /// Standard Win32 message and system command values, used to restore the SMS window after
        /// launch.
        /// </summary>
        private const uint WM_SYSCOMMAND = 0x0112;
        private const long SC_RESTORE = 0xF120;

        /// <summary>
        /// Set by StartSMS and cleared by SmsAppExited; when the application reports as active, it
        /// decides between restoring and starting.
        /// </summary>
        private QualaliaProcess myProcess;
        private readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Background);

        public void StartSmsApplication()
        {
            using (Tracer tracer = new Tracer())
            {
                try
                {
                    const string feature = "SMS";

                    if (!ProductData.IsSmsApplicationActive())
                    {
                        // When SMS is missing from the system, the product's MSI feature is
                        // installed if available; otherwise the request ends without starting
                        // anything.
                        if (!EnvironmentData.GetInstance().OperatingSystem.IsSMSInstalled)
                        {
                            EnvironmentData environment = EnvironmentData.GetInstance();
                            ProductData productData = (ProductData)environment.Product;
                            string productCode = productData.ProductCode;

                            if (MsiInstall.IsFeatureAvailable(productCode, feature))
                            {
                                if (!MsiInstall.InstallAdvertisedFeature(productCode, feature))
                                {
                                    tracer.WriteTraceLine("SMS not installed by setup");
                                    return;
                                }
                            }
                            else
                            {
                                tracer.WriteTraceLine("SMS not IsFeatureAvailable");
                                return;
                            }
                        }
                        tracer.WriteTraceLine("Start");
                        StartSMS();
                    }
                    else if (myProcess != null)
                    {
                        tracer.WriteTraceLine("Restore");
                        myProcess.Restore();
                    }
                    else
                    {
                        tracer.WriteTraceLine("Restart");
                        StartSMS();
                    }
                }
                catch (Exception exc)
                {
                    logger.Log(TraceLevel.Error, exc);
                }
            }
        }

        private void StartSMS()
        {
            myProcess = new QualaliaProcess(EnvironmentData.GetInstance().FileSystem.SmsApplication);

            myProcess.OnProcessExited += SmsAppExited;
            myProcess.Start(true, false);
            if (myProcess.RunningProcess != null)
            {
                // after app is started, try to take the foreground
                for (int i = 0; i < 20; i++)
                {
                    Thread.Sleep(200);
                    myProcess.RunningProcess.WaitForInputIdle();

                    IntPtr windowHandle = myProcess.RunningProcess.MainWindowHandle;
                    if (windowHandle != IntPtr.Zero)
                    {
                        User32Dll.CliSendMessageW(windowHandle, WM_SYSCOMMAND,
                                                    new IntPtr(SC_RESTORE),
                                                    IntPtr.Zero);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Dropping the reference makes the next StartSmsApplication call start a new process
        /// instead of restoring one.
        /// </summary>
        private void SmsAppExited(object sender, EventArgs e)
        {
            using (Tracer tracer = new Tracer())
            {
                if (myProcess != null)
                {
                    myProcess = null;
                    tracer.WriteTraceLine("SmsAppExited:OK");
                }
                else
                {
                    tracer.WriteTraceLine("SmsAppExited");
                }
            }
        }
    }
}
