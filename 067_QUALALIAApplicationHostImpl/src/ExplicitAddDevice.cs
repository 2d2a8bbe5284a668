using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using Microsoft.Win32;
using Galrotro.Data;
using QUALALIA.ApplicationHost.Impl.SecondaryWindows;
using Galrotro.LogEngine;
using Galrotro.Common;
using Galrotro.Core.Contracts;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.DeviceAccess.Factory;

namespace QUALALIA.ApplicationHost.Impl
{
    internal class ExplicitAddDevice
    {
        #region Private members

        /// <summary>
        /// Our worker service
        /// </summary>
        private BackgroundWorker backgroundWorker;

        /// <summary>
        /// Need this as a reference to restart the M3-polling after adddevice
        /// </summary>
        private ServiceManager serviceManager;

        /// <summary>
        /// Indicator for stoping AddDevise Loop
        /// </summary>
        private bool doInstallDeviceLoop;

        /// <summary>
        /// Initial connection services module - used for the add device polling
        /// </summary>
        private IConnectionServices module3Interface;

        /// <summary>
        /// Temporarily store the dialog instance to be able to call functions from it later
        /// </summary>
        private frmDeviceSelection dialogAddDev;

        #endregion

        #region Public Members
        /// <summary>
        /// AddDevice form instance
        /// </summary>
        /// <value>The add device.</value>
        internal SecondaryWindows.frmAddDevice AddDevice { private get; set; }
        #endregion

        #region Private methods

        /// <summary>
        /// Used to initialize the explicate add device object
        /// </summary>
        /// <param name="serviceManager"></param>
        /// <param name="m3Interface"></param>
        internal ExplicitAddDevice(ServiceManager serviceManager, IConnectionServices m3Interface)
        {
            this.serviceManager = serviceManager;
            doInstallDeviceLoop = false;
            this.module3Interface = m3Interface;
            dialogAddDev = null;
            InitializeBackgoundWorker();
        }

        /// <summary>
        /// Forwards the device detection to the device selection dialog
        /// </summary>
        internal void CardDetected()
        {
            // Detections that arrive while no selection dialog is open are dropped.
            if(dialogAddDev != null)
                dialogAddDev.CardDetected();
        }

        /// <summary>
        /// Performs device selection
        /// </summary>
        /// <returns></returns>
        internal IDeviceEntry StartAddDevice()
        {
            IDeviceEntry result = null;

            // this needs to be called to initialize the intcall dll
            // to be ready for admin disable if 3g required to switch on the command dll
            IL1AsyncCallProvider async = DeviceAccessFactory.GetInstanceOf<IL1AsyncCallProvider>();
            // This cast requires the module passed to the constructor to also implement
            // IMobileConnectionServices. Otherwise it throws InvalidCastException before the
            // dialog is shown.
            IL1MobileAsyncCall mobileCall = async.GetalvoZoAsyncCall((IMobileConnectionServices)this.module3Interface);
            mobileCall.AsyncSignal(OpCode.SpecialCheckHardware);

            // The instance is kept in the field so that CardDetected can forward to the open
            // dialog. It is non-null only while this method runs.
            dialogAddDev = new frmDeviceSelection(false, serviceManager, this, this.module3Interface);

            DialogResult res = dialogAddDev.ShowDialog(serviceManager.ShowDialogOwner);
            // A device is returned only if the user confirmed and the dialog produced one. Cancel
            // or an OK without a device yields null.
            if(res == DialogResult.OK && dialogAddDev.NewDevice != null)
            {
                result = dialogAddDev.NewDevice;
            }

            // Clearing the field after Dispose makes later CardDetected calls no-ops instead of
            // reaching a disposed form.
            dialogAddDev.Dispose();
            dialogAddDev = null;

            return result;
        }

        /// <summary>
        /// Called, when something in the explicit AddDevice thread changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void OnBackgroundWorkerProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            using (Tracer tracer = new Tracer())
            {
                try
                {
                    // Each progress report only writes a trace line. Any exception is logged
                    // rather than raised on the UI thread.
                    tracer.WriteTraceLine("Next m3 Install drivers call");
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex);
                }
            }
        }

        /// <summary>
        /// Called, when pressing the cancel button and inform the user, that it is stopped. Otherwise, the moblin won't be reaction in 15 seconds.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnBackgroundWorkerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // restart poling in ServiceManager
            serviceManager.ResumeM3Poll();
        }

        /// <summary>
        /// Inits the backgound worker class for 
        /// explicit add device
        /// </summary>
        private void InitializeBackgoundWorker()
        {
            this.backgroundWorker = new BackgroundWorker();
            // Cancellation and progress must be enabled, or CancelAsync and ReportProgress throw
            // InvalidOperationException.
            this.backgroundWorker.WorkerSupportsCancellation = true;
            this.backgroundWorker.WorkerReportsProgress = true;

            this.backgroundWorker.DoWork += BackgroundWorkerDoWork;
            this.backgroundWorker.RunWorkerCompleted += OnBackgroundWorkerRunWorkerCompleted;
            this.backgroundWorker.ProgressChanged += OnBackgroundWorkerProgressChanged;
        }


        /// <summary>
        /// Refreshes the add device dialog
        /// </summary>
        internal void RefreshAddDevice()
        {
            // This is a no-op until the AddDevice form has been assigned.
            if (null != AddDevice)
                AddDevice.Refresh();
        }
        #endregion

        #region Implement Module-2.Interface
       
        /// <summary>
        /// Loop for explicit AddDevise - put mobile into Class Storage mode
        /// </summary>
        /// <param name="conType">Connectivity typeen</param>
        /// <param name="devType">Device type</param>
        internal void StartInstallDeviceLoop(ConnectivityType conType, DeviceType devType)
        {
            using (Tracer tracer = new Tracer("ConType=" + conType.ToString() + ";Dev=" + devType.ToString()))
            {
                try
                {
                    // Automatic M3Poll menu update changes the state. Must be disabled during explicit-add
                    this.serviceManager.SuspendM3Poll();
                    // RunWorkerAsync throws InvalidOperationException if the worker is still busy
                    // from an earlier start. That exception is caught and logged below, and
                    // polling then stays suspended until something resumes it.
                    this.backgroundWorker.RunWorkerAsync();
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex);
                }
            }
        }

        /// <summary>
        /// StopInstalDeviceLoop if timeout in UI (ApplicationViewModel.cs - timerStateChanged())
        /// </summary>
        internal void StopInstallDeviceLoop()
        {
            using (Tracer tracer = new Tracer())
            {
                try
                {
                    doInstallDeviceLoop = false;
                    // CancelAsync only sets a flag that the DoWork loop checks. Polling is resumed
                    // here right away, and it is resumed a second time when RunWorkerCompleted
                    // fires.
                    this.backgroundWorker.CancelAsync();

                    // Resume M3Poll menu update
                    this.serviceManager.ResumeM3Poll();
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex);
                }
            }
        }

        /// <summary>
        /// Method called in background for explicit AddDevice
        /// </summary>
        /// <param name="sender">Explicit AddDevice</param>
        /// <param name="e">Event argument</param>
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "Registryobject released in exception handling because of security aspects UNC project")]
        private void BackgroundWorkerDoWork(object sender, DoWorkEventArgs e)
        {
            using (Tracer tracer = new Tracer())
            {
                object actualRegValue = null;
                try
                {
                    BackgroundWorker worker = (BackgroundWorker)sender;
                    // The flag is set on the worker thread and cleared from StopInstallDeviceLoop
                    // on the caller's thread.
                    doInstallDeviceLoop = true;
                    int counter = 0;
                    if (!OsVersionHandler.IsGreaterThanXp())
                    {
                        try
                        {
                            //Jun 19, 2010 -- PlugingTest
                            //Autoplay is set to disable if any changes occurs to that registry by our application
                            //we need to reset that value to default after device selection

                            actualRegValue = Registry.GetValue("HKEY_CURRENT_USER\\Software\\Microsoft\\Windows\\CurrentVersion\\Policies\\Explorer", "NoDriveTypeAutoRun", 0);
                            // Only reached on Windows XP or earlier. Writing 0xFF here turns
                            // autoplay off for the current user while the device is searched for.
                            // The value read on the line above is what the finally block writes
                            // back.
                            Registry.SetValue("HKEY_CURRENT_USER\\Software\\Microsoft\\Windows\\CurrentVersion\\Policies\\Explorer", "NoDriveTypeAutoRun", 0XFF);
                        }
                        catch
                        {
                            tracer.WriteErrorLine("UnauthorizedAccessException in accessing Registry Key!");
                        }
                    }
                    // This loop runs at most once. The body always clears doInstallDeviceLoop
                    // after signalling AddWanDeviceSearch, even when no cancellation is pending.
                    while (doInstallDeviceLoop)
                    {
                        // CancellationPending is set by StopInstallDeviceLoop through CancelAsync.
                        // Seeing it here still lets the single search signal below go out.
                        if (worker.CancellationPending == true)
                        {
                            doInstallDeviceLoop = false;
                        }

                        tracer.WriteTraceLine("... still looping in worker thread");
                        // Progress only serves tracing. With one pass, the worker reports 10 once.
                        counter += 10;
                        backgroundWorker.ReportProgress(counter);

                        // Continue polling if it was an unsucessful AddDevice
                        // if it was a sucessful AddDevice DoInstallDrivers will be finished so the thread will be cancelled.
                        ((IMobileConnectionServices)this.module3Interface).Signal(OpCode.AddWanDeviceSearch, 0);
                        tracer.WriteTraceLine(" **** AddWanDeviceSearch called, we stop looping");
                        doInstallDeviceLoop = false;
                    }
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex);
                }
                finally
                {
                    // Registry.GetValue returns null when the Explorer policies key does not
                    // exist, so nothing is written back then. If the key exists but
                    // NoDriveTypeAutoRun does not, the default 0 is returned and 0 is written
                    // back. A failure in the read or the write is caught above, so this restore
                    // still runs on any later exception.
                    if (actualRegValue != null)
                    {
                        Registry.SetValue("HKEY_CURRENT_USER\\Software\\Microsoft\\Windows\\CurrentVersion\\Policies\\Explorer", "NoDriveTypeAutoRun", actualRegValue);
                    }
                }
            }
        }
        #endregion
    }
}
