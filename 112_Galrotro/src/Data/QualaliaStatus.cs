/*
 * Keeps process-wide startup and exit state in one lazily created instance and controls
 * single-instance startup. GetQualaliaStatus creates the instance under a lock and, until the
 * service has once been found running, rechecks it on each call. Initialize relies on that
 * instance already existing: it sets StartMode from the command line, waits for the service on a
 * /silent start, ends other running copies of the main process and marks non-hidden starts as
 * manual. AcquireQualaliaMutex takes a named mutex to detect a copy that is already running; if
 * one is, it signals that copy and restores its window. ReleaseQualaliaMutex later closes the
 * mutex.
 */
using System;
using Galrotro.Base.Contracts;
using Galrotro.Common;
using Galrotro.Base.Win32;

namespace Galrotro.Data
{
    #region QualaliaStatus

    /// <summary>
    /// Process-wide status of the application, handed out through GetQualaliaStatus; the constructor is
    /// private.
    /// </summary>
    public class QualaliaStatus
    {
        #region Fields

        /// <summary>
        /// Compared with == in Initialize, so the argument must match exactly, including case.
        /// </summary>
        private const string SILENT = "/silent";
        public const string VMCSILENT = "/silentQUALALIA";

        /// <summary>
        /// Kept open so the named mutex stays held. The static qualaliaMutexAcquired records
        /// whether this process owns it, which works because only one instance exists.
        /// </summary>
        private System.Threading.Mutex qualaliaMutex;
        private static Boolean qualaliaMutexAcquired;

        /// <summary>
        /// Guards the lazy creation in GetQualaliaStatus.
        /// </summary>
        private static readonly object padLock = new object();
        private static QualaliaStatus qualaliaStatus = null;

        #endregion // Fields

        #region Properties

        public QualaliaStartMode StartMode { get; set; }

        /// <summary>
        /// Hidden and Silent count as hidden. Service mode, which is set for a start with no
        /// arguments, does not, so Initialize marks such a start as manual.
        /// </summary>
        public Boolean IsHidden
        {
            get
            {
                return (StartMode == QualaliaStartMode.Hidden ||
                        StartMode == QualaliaStartMode.Silent);
            }
        }

        // the program wasn't startet by system but from the user (desktop icon)
        public Boolean WasManualStart { get; set; }

        public QualaliaExitMode ExitMode { get; set; }
        public Boolean ShowGUI { get; set; }
        public Boolean ExitGUI { get; set; }
        public Boolean Eula { get; set; }
        public DateTime ProgramStarted { get; set; }
        public Boolean ChangeOpcoAborted { get; set; }
        public Boolean CheckOpcoEulaWait { get; set; }
        public Boolean ServiceFound { get; set; }
        public Int32 SystemMessage { get; set; }
        public Boolean Explicitly { get; set; }
        public Boolean FastUserSwitch { get; private set; }
        #endregion // Properties

        #region Methods

        public override string ToString()
        {
            return "QualaliaStatus" +
                   " Service=" + FormatHandler.TF(ServiceFound) +
                   " Start=" + StartMode + "(Expl=" + FormatHandler.TF(Explicitly) + ")" +
                   " Exit=" + ExitMode +
                   " GUI|Exit|Eula=" + FormatHandler.TF(ShowGUI) + "|" + FormatHandler.TF(ExitGUI) + "|" +
                   FormatHandler.TF(Eula);
        }

        /// <summary>
        /// constructor
        /// </summary>
        private QualaliaStatus()
        {
            // Defaults
            this.ExitMode = QualaliaExitMode.Exit;
            // Defaults for a new instance; StartMode keeps its default enum value until Initialize
            // sets it.
            this.CheckOpcoEulaWait = true;
            this.ProgramStarted = DateTime.Now;
            this.Explicitly = false;
        }

        /// <summary>
        /// Returns the single QualaliaStatus instance
        /// </summary>
        public static QualaliaStatus GetQualaliaStatus()
        {
            lock (QualaliaStatus.padLock)
            {
                if (QualaliaStatus.qualaliaStatus == null)
                {
                    QualaliaStatus.qualaliaStatus = new QualaliaStatus();
                }
                // ServiceFound only ever changes from false to true here; once the service has
                // been seen running, later calls do not check again.
                if (!QualaliaStatus.qualaliaStatus.ServiceFound)
                    QualaliaStatus.qualaliaStatus.ServiceFound = IsService();
                return QualaliaStatus.qualaliaStatus;
            }
        }

        // 1. /Silent: system start
        // 2. /SilenQUALALIA: program restart => also system start!?
        // 3. Explorer: Desktop icon or Citrix (citrix start twice?)
        public void Initialize()
        {
            string error = string.Empty;
            string[] args = Environment.GetCommandLineArgs();
            // args[0] is the executable path, so the switch counts only the user arguments.
            switch (args.Length - 1)
            {
                case 0: // desktop icon
                    // Initialize writes through the static instance, so GetQualaliaStatus must have
                    // been called first or this throws NullReferenceException.
                    QualaliaStatus.qualaliaStatus.StartMode = QualaliaStartMode.Service;
                    break;
                case 1:
                    if (args[1] == SILENT) // service start or program restart
                    {
                        QualaliaStatus.qualaliaStatus.StartMode = QualaliaStartMode.Silent;

                        // Polls once a second for at most 120 tries, about two minutes. If the
                        // service never appears, startup continues with ServiceFound still false.
                        for (int tries = 0; !QualaliaStatus.qualaliaStatus.ServiceFound && tries < 120; tries++)
                        {
                            QualaliaStatus.qualaliaStatus.ServiceFound = IsService();
                            if (!QualaliaStatus.qualaliaStatus.ServiceFound)
                            {
                                System.Threading.Thread.Sleep(1000);
                            }
                        }
                    }
                    else if (args[1] == VMCSILENT) // internal use
                        QualaliaStatus.qualaliaStatus.StartMode = QualaliaStartMode.Hidden;
                    else
                    {
                        // Any other single argument is logged to the event log and aborts
                        // Initialize before other instances are killed.
                        error = "Invalid start param:" + args[1];
                        EventLogHandler.Write(error, false, System.Diagnostics.EventLogEntryType.Error);
                        throw new ApplicationException(error);
                    }
                    break;
                default:
                    // Two or more arguments are rejected in the same way.
                    error = "Invalid start params";
                    EventLogHandler.Write(error, false, System.Diagnostics.EventLogEntryType.Error);
                    throw new ApplicationException(error);
            }
            //Kill other instance of MISALIA
            KillRunningInstance();

            //Set the flag for Manual Start of the MISALIA application
            if (!IsHidden)
                WasManualStart = true;
        }

        /// <summary>
        /// Any failure, such as the service not being installed, is reported as not running.
        /// </summary>
        private static Boolean IsService()
        {
            System.ServiceProcess.ServiceController sc = null;
            try
            {
                sc = new System.ServiceProcess.ServiceController(CommonStrings.NtServiceProcessName);
                return sc.Status == System.ServiceProcess.ServiceControllerStatus.Running;
            }
            catch
            {
                return false;
            }
            finally
            {
                if (sc != null)
                {
                    sc.Dispose();
                }
            }
        }

        public Boolean AcquireQualaliaMutex()
        {
            // check for duplicate instance
            // the silent application cannot be executed!
            try
            {
                // RegisterWindowMessage returns the same system-wide message id for the same
                // string; this id is what a second copy broadcasts to the running one.
                SystemMessage =
                    (int)
                    User32Dll.CliRegisterWindowMessageW(
                        CommonStrings.GuiThreadName);
                Boolean initiallyOwned;
                // initiallyOwned is true only when this call created the named mutex and therefore
                // owns it; false means another process already holds it.
                qualaliaMutex = new System.Threading.Mutex(true, CommonStrings.SilentMutexName, out initiallyOwned);

                if (initiallyOwned)
                    qualaliaMutexAcquired = true;
                else
                {
                    EventLogHandler.Write("Mobile Broadband is already running (AcquireQualaliaMutex)",
                                          false, System.Diagnostics.EventLogEntryType.Information);
                    // A second copy signals the first through the registered message and restores
                    // its window, then returns false so the caller can stop.
                    BroadcastSystemMessage(SystemMessage);
                    Tools.RestoreProgram(CommonStrings.MainProcessName);
                    qualaliaMutexAcquired = false;
                }
            }
            catch (UnauthorizedAccessException)
            {
                EventLogHandler.Write("FastUserSwitch!", true, System.Diagnostics.EventLogEntryType.Information);
                FastUserSwitch = true;
                // On this path the mutex is not actually held, so ReleaseQualaliaMutex with
                // qualaliaMutexAcquired set must run only if qualaliaMutex was assigned.
                qualaliaMutexAcquired = true;
            }
            catch (Exception ex)
            {
                // Any other failure counts as not acquired.
                EventLogHandler.Write(ex.Message, false, System.Diagnostics.EventLogEntryType.Error);
                qualaliaMutexAcquired = false;
            }
            return qualaliaMutexAcquired;
        }

        private static Boolean BroadcastSystemMessage(Int32 msg)
        {
            try
            {
                // These flags post the message to all components without waiting for the
                // recipients and without blocking on hung ones.
                const uint BSF_POSTMESSAGE = 0x00000010;
                const uint BSF_NOHANG = 0x00000008;

                const uint BSM_ALLCOMPONENTS = 0x00000000;

                uint sFlags = BSF_POSTMESSAGE | BSF_NOHANG;
                uint dwRecipients = BSM_ALLCOMPONENTS;

                int retVal = User32Dll.CliBroadcastSystemMessageW(sFlags, ref dwRecipients, (uint)msg, IntPtr.Zero, IntPtr.Zero);
                Utilities.Logger.Log(System.Diagnostics.TraceLevel.Info, "BroadcastSystemMessage: " + msg + " returns "
                                     + retVal);
                // Returns true whenever the call itself did not throw; retVal is only logged.
                return true;
                // The return value is greater than zero if the function succeeds, it is the count of the receiving recipients that
                // processed the specified msg. The return value equals the BSM_INSTALLABLEDRIVERS, BSM_NETDRIVER, or BSM_VXDS 
                // recipients.
                // The return value is less than zero if the function is unable to get notification information about the
                // installable drivers, network drivers, or virtual device drivers.
            }
            catch (Exception ex)
            {
                Utilities.Logger.Log(System.Diagnostics.TraceLevel.Error, ex);
                return false;
            }
        }

        public void ReleaseQualaliaMutex()
        {
            if (qualaliaMutex != null)
            {
                // ReleaseMutex is allowed only on the thread that owns the mutex, so this must run
                // on the thread that called AcquireQualaliaMutex.
                if (qualaliaMutexAcquired)
                {
                    qualaliaMutex.ReleaseMutex();
                    // Close runs in both branches, but ReleaseMutex runs only when this process is
                    // recorded as the owner.
                    qualaliaMutex.Close();
                    Utilities.Logger.Log(System.Diagnostics.TraceLevel.Info, "QualaliaMutex released & closed");
                }
                else
                {
                    qualaliaMutex.Close();
                    Utilities.Logger.Log(System.Diagnostics.TraceLevel.Info, "QualaliaMutex closed");
                }
                // Cleared so that a second call only logs that the mutex is already released.
                qualaliaMutex = null;
            }
            else
                Utilities.Logger.Log(System.Diagnostics.TraceLevel.Info, "QualaliaMutex already released");
        }

        /// <summary>
        /// Makes up to 15 passes, each looking for another process with the main process name. On
        /// passes with toggle from 15 down to 10, it only waits 200 ms for that process to end;
        /// from 9 down to 1, it kills the first other process it finds. It stops once no other copy
        /// is found or after the last pass, about 3 seconds of sleeps at most.
        /// </summary>
        private void KillRunningInstance()
        {
            Boolean found = false;
            int toggle = 15;
            do
            {
                found = false;
                System.Diagnostics.Process[] misaliaAccount = System.Diagnostics.Process.GetProcessesByName(
                    CommonStrings.MainProcessName);
                foreach (System.Diagnostics.Process p in misaliaAccount)
                {
                    try
                    {
                        // Skips this process; the break below means only the first other process
                        // is handled in each pass.
                        if (p.Id == System.Diagnostics.Process.GetCurrentProcess().Id) continue;
                        found = true;
                        Utilities.Logger.Log(System.Diagnostics.TraceLevel.Verbose,
                                             "KillRunningInstance: Other MISALIA " + p.Id + " still running");
                        if (toggle < 10)
                        {
                            p.Kill();
                            Utilities.Logger.Log(System.Diagnostics.TraceLevel.Verbose,
                                                 "KillRunningInstance: kill other MISALIA");
                        }
                        System.Threading.Thread.Sleep(200);
                        break;
                    }
                    catch (System.ComponentModel.Win32Exception win32Exception)
                    {
                        // A Win32Exception, such as when the other process cannot be accessed,
                        // sets ExitGUI and ends the search at once.
                        Utilities.Logger.Log(System.Diagnostics.TraceLevel.Verbose,
                                             "KillRunningInstance: Other MISALIA " + p.Id + " still running." + win32Exception.Message);
                        ExitGUI = true;
                        return;
                    }
                    catch (Exception exception)
                    {
                        // Other errors are only logged, and the next process is tried.
                        Utilities.Logger.Log(System.Diagnostics.TraceLevel.Verbose,
                                             exception, "KillRunningInstance");
                    }
                }
                toggle--;
            } while (found == true && toggle > 0);
        }        
        #endregion // Methods
    }
    #endregion
}
