/*
 * Wraps one System.Diagnostics.Process: callers set path, arguments, window style and working
 * directory, then Start builds and launches a new Process and keeps it in a field. That field is
 * shared state: the Exited handlers set it back to null, and IsRunning, MinimizeProgram, Restore,
 * Terminate, Kill and ToString read it, so these act on the last started process only. Exit and
 * error notifications reach outside subscribers only when Start is asked to raise events. The
 * nested DefaultClients class resolves an executable path and arguments for a client type from
 * registry entries under SOFTWARE\Clients. Static helpers launch an existing file or the
 * configured browser without keeping a handle.
 */
#region Using Directives

using System;
using System.Diagnostics;
using System.IO;
using System.Text;

using Microsoft.Win32;

using Galrotro.Base.Contracts;
using Galrotro.Base.Win32;
using Galrotro.Data;


#endregion

namespace Galrotro.Platform
{
    /// <summary>
    /// Manages a QUALALIA process.
    /// </summary>
    public sealed class QualaliaProcess
    {
        /// <summary>
        /// Event that is raised when the process exits.
        /// </summary>
        public event EventHandler<EventArgs> OnProcessExited;

        /// <summary>
        /// Event that is raised when the process writes error data.
        /// </summary>
        public event EventHandler<DataReceivedEventArgs> OnProcessErrorDataReceived;

        #region Private fields

        /// <summary>
        /// Win32 WM_SYSCOMMAND message id sent to the main window by MinimizeProgram.
        /// </summary>
        private const uint WmSysCommand = 0x0112;
        /// <summary>
        /// Win32 SC_MINIMIZE command passed as wParam with WM_SYSCOMMAND.
        /// </summary>
        private const int ScMinimize = 0xF020;

        private string programPath = string.Empty;
        private string param = string.Empty;
        private string workingDirectory = string.Empty;
        private ProcessWindowStyle windowStyle;
        /// <summary>
        /// Null until Start runs, and set back to null by the exit handlers; every instance method
        /// checks it before touching the process.
        /// </summary>
        private Process process = null;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="programPath">Path of the program.</param>
        public QualaliaProcess(string programPath)
        {
            // Only the path is stored; arguments stay empty until the two-argument constructor or
            // Param sets them.
            this.programPath = programPath;
            this.process = null;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="programPath">Path of the program.</param>
        /// <param name="param">Arguments for the program.</param>
        public QualaliaProcess(string programPath, string param)
            : this(programPath)
        {
            this.param = param;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Path for main program.
        /// </summary>
        public string ProgramPath
        {
            get
            {
                return this.programPath;
            }
            set
            {
                this.programPath = value;
            }
        }

        /// <summary>
        /// Parameter string for the main program.
        /// </summary>
        public string Param
        {
            get
            {
                return this.param;
            }
            set
            {
                this.param = value;
            }
        }

        /// <summary>
        /// Window style for the main program.
        /// </summary>
        public ProcessWindowStyle WindowStyle
        {
            get
            {
                return this.windowStyle;
            }
            set
            {
                this.windowStyle = value;
            }
        }

        /// <summary>
        /// Working directory.
        /// </summary>
        public string WorkingDirectory
        {
            get
            {
                return workingDirectory;
            }
            set
            {
                workingDirectory = value;
            }
        }

        /// <summary>
        /// Backend property for the running process.
        /// </summary>
        public Process RunningProcess
        {
            get
            {
                return this.process;
            }
            set
            {
                this.process = value;
            }
        }
        #endregion

        #region Static Properties and Methods


        /// <summary>
        /// Static methods to start processes.
        /// </summary>
        public static class DefaultClients
        {
            /// <summary>
            /// Common Softwarepath for software clients.
            /// </summary>
            /// SOFTWARE\Clients\{0}.
            private const string SoftwareClients = @"SOFTWARE\Clients\{0}";

            /// <summary>
            /// Common Softwarepath for software clients shell.
            /// </summary>
            /// SOFTWARE\Clients\{0}\{1}\shell\open\command.
            private const string SoftwareClientsShellOpen = @"SOFTWARE\Clients\{0}\{1}\shell\open\command";

            /// <summary>
            /// Error text for a missing shell open command.
            /// </summary>
            private const string ErrorNoShellOpenCommand = "Shell Open Command missing.";

            /// <summary>
            /// Gets the commandline.
            /// </summary>
            internal static string GetCommandLine(string clientType, out string arguments)
            {
                // Accepts only the exact, case-sensitive strings "ClientType:" plus an enum name;
                // for example "ClientType:Mail" maps to ClientType.Mail, and any other text
                // returns null with arguments left empty.
                arguments = string.Empty;
                ClientType type;
                switch (clientType)
                {
                    case "ClientType:Calendar":
                        {
                            type = ClientType.Calendar;
                            break;
                        }

                    case "ClientType:Contacts":
                        {
                            type = ClientType.Contacts;
                            break;
                        }

                    case "ClientType:Mail":
                        {
                            type = ClientType.Mail;
                            break;
                        }

                    case "ClientType:Media":
                        {
                            type = ClientType.Media;
                            break;
                        }

                    case "ClientType:News":
                        {
                            type = ClientType.News;
                            break;
                        }

                    case "ClientType:InternetBrowser":
                        {
                            type = ClientType.InternetBrowser;
                            break;
                        }

                    default:
                        {
                            return null;
                        }
                }

                string commandLine = GetCommandLine(type, out arguments);
                // An empty result is turned into null, so callers need to test only for null.
                if (string.IsNullOrEmpty(commandLine))
                {
                    return null;
                }

                return commandLine;
            }

            /// <summary>
            /// Gets the commandline.
            /// </summary>
            private static string GetCommandLine(ClientType clientType, out string arguments)
            {
                // arguments stays empty unless a quoted command has text after its closing quote.
                arguments = string.Empty;
                try
                {
                    // The enum name becomes the registry key part, e.g. Calendar gives
                    // SOFTWARE\Clients\Calendar.
                    string application = Enum.GetName(typeof(ClientType), clientType);
                    string path = null;
                    string fullPath = string.Empty;

                    switch (clientType)
                    {
                        case ClientType.Mail:
                            {
                                // The default value of HKLM\SOFTWARE\Clients\Mail names the
                                // default mail client, which picks the branch below.
                                path = @"SOFTWARE\Clients\Mail";
                                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(path))
                                {
                                    if (key != null)
                                    {
                                        fullPath = (string)key.GetValue(string.Empty);
                                        if (!string.IsNullOrEmpty(fullPath))
                                        {
                                            fullPath = fullPath.Trim();
                                        }
                                    }
                                }

                                Utilities.Logger.Log(TraceLevel.Verbose, "GetCommandLine: Mail=" + fullPath);
                                // Only three client names are handled; any other name stays in
                                // fullPath and later fails both File.Exists checks, so the method
                                // returns null.
                                switch (fullPath)
                                {
                                    case "Microsoft Outlook":
                                    case "Outlook Express":
                                        {
                                            // Builds the client's shell\open\command key from the
                                            // client name, e.g. SOFTWARE\Clients\Mail\Microsoft
                                            // Outlook\shell\open\command.
                                            path = path + @"\" + fullPath + @"\shell\open\command";
                                            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(path))
                                            {
                                                if (key != null)
                                                {
                                                    fullPath = (string)key.GetValue(string.Empty);
                                                    if (!string.IsNullOrEmpty(fullPath))
                                                    {
                                                        fullPath = fullPath.Trim();
                                                    }
                                                }
                                            }

                                            // Remove switches appended to the command.
                                            int pos = fullPath.IndexOf('/');
                                            // pos > 0 keeps a command that begins with a slash;
                                            // for a command of the form "C:\...\OUTLOOK.EXE" /x,
                                            // everything from the slash is cut and the quotes are
                                            // removed further down.
                                            if (pos > 0)
                                            {
                                                fullPath = fullPath.Substring(0, pos).Trim();
                                            }

                                            break;
                                        }

                                    case "Windows Mail":
                                        {
                                            // Windows Mail is found at a fixed place under Program
                                            // Files instead of in the registry.
                                            fullPath = Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), @"Windows Mail\WinMail.EXE");
                                            break;
                                        }
                                }

                                break;
                            }

                        case ClientType.InternetBrowser:
                            {
                                // The browser path comes from the environment data, not from the
                                // Clients registry key.
                                fullPath = EnvironmentData.GetInstance().OperatingSystem.BrowserLocation;
                                break;
                            }

                        default:
                            {
                                string userDefaultClient = null;
                                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(string.Format(SoftwareClients, application), false))
                                {
                                    if (key != null)
                                    {
                                        userDefaultClient = Registry.LocalMachine.OpenSubKey(string.Format(SoftwareClients, application), false).GetValue(string.Empty) as string;
                                    }
                                }

                                // With no client name from the default value, the first subkey
                                // name under HKLM\SOFTWARE\Clients\<application> is used, and no
                                // subkeys returns null.
                                if (string.IsNullOrEmpty(userDefaultClient))
                                {
                                    string[] machineList = Registry.LocalMachine.OpenSubKey(string.Format(SoftwareClients, application), false).GetSubKeyNames();

                                    if (machineList.Length == 0)
                                    {
                                        return null;
                                    }

                                    userDefaultClient = machineList[0];
                                }

                                //HKEY_LOCAL_MACHINE/SOFTWARE/Clients/application/applicationClient
                                fullPath = Registry.LocalMachine.OpenSubKey(string.Format(SoftwareClientsShellOpen, application, userDefaultClient), false).GetValue(string.Empty) as string;

                                // A missing command is logged as an error and turned into null,
                                // which the shared check below then returns.
                                if (string.IsNullOrEmpty(fullPath))
                                {
                                    Utilities.Logger.Log(TraceLevel.Error, "GetCommandLine: " + ErrorNoShellOpenCommand);
                                    fullPath = null;
                                }

                                break;
                            }
                    }

                    // Every branch ends up here, so any empty result from mail, browser or
                    // registry lookup returns null.
                    if (string.IsNullOrEmpty(fullPath))
                    {
                        Utilities.Logger.Log(TraceLevel.Verbose, "GetCommandLine: " + clientType + "= null!");
                        return null;
                    }

                    Utilities.Logger.Log(TraceLevel.Verbose, "GetCommandLine: " + clientType + "= " + fullPath);

                    // The command may hold quotes and arguments, so check the plain path first.
                    if (File.Exists(fullPath))
                    {
                        Utilities.Logger.Log(TraceLevel.Verbose, "File exists!");
                        return fullPath;
                    }

                    string exeFile = string.Empty;
                    // Parsing example: "C:\App\app.exe" -arg loses its leading quote, the last
                    // quote sits at index 14, exeFile becomes C:\App\app.exe and arguments becomes
                    // -arg.
                    fullPath = fullPath.TrimStart('"');
                    int lastQuotePos = fullPath.LastIndexOf('"');

                    // The split happens only when at least two characters come before the last
                    // quote; otherwise the whole command is tested as a file name.
                    if (lastQuotePos > 1)
                    {
                        exeFile = fullPath.Substring(0, lastQuotePos);

                        // Remove arguments from file location
                        arguments = fullPath.Substring(lastQuotePos + 1).Trim();
                    }
                    else
                    {
                        exeFile = fullPath;
                    }

                    // If the path still does not exist, for example an unquoted command followed
                    // by arguments, the result is null rather than a guess.
                    if (File.Exists(exeFile))
                    {
                        Utilities.Logger.Log(TraceLevel.Verbose, "File " + exeFile + " exists!");
                        return exeFile;
                    }
                    else
                    {
                        Utilities.Logger.Log(TraceLevel.Warning, "File " + exeFile + " does not exist!");
                        return null;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception during the registry or file lookups is logged and reported as
                    // null, so callers never see it.
                    Utilities.Logger.Log(TraceLevel.Error, ex, "GetCommandLine");
                    return null;
                }
            }
        }

        #endregion

        #region Internal Enumerators

        /// <summary>
        /// Possible types of clients for Client Registry.
        /// </summary>
        public enum ClientType
        {
            Calendar,

            Contacts,

            Mail,

            Media,

            News,

            InternetBrowser
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Starts the main QUALALIA process.
        /// </summary>
        /// <param name="enableRaisingEvents">use if you need to know when your process has exited.</param>
        /// <param name="asSingleton">Run only one instance when so true.</param>
        public void Start(bool enableRaisingEvents, bool asSingleton = false)
        {
            Utilities.Logger.Log(TraceLevel.Info, "QualaliaProcess:" + this.programPath + ";P=" + this.param + ";Ev=" + enableRaisingEvents);

            // process is tested first so that IsRunning does not log its no-process error; a
            // finished or never-started process falls through to a new start.
            if (asSingleton && this.process != null && this.IsRunning())
            {
                return; 
            }

            // Replaces any earlier Process reference, so the instance methods afterwards refer
            // only to this new process.
            this.process = new Process();

            this.process.StartInfo.FileName = this.programPath;
            this.process.StartInfo.Arguments = this.param;
            this.process.StartInfo.WindowStyle = this.windowStyle;
            this.process.StartInfo.WorkingDirectory = this.workingDirectory;
            // With ErrorDialog false, a failed start raises an exception from Start instead of
            // showing a Windows error dialog.
            this.process.StartInfo.ErrorDialog = false;
            // Always subscribed, but Process raises Exited only when EnableRaisingEvents is true,
            // so without events the field keeps its reference after the process ends.
            this.process.Exited += new EventHandler(this.OnExitProcess);

            if (enableRaisingEvents)
            {
                // enable events to catch OnProcessExited for external callers.
                this.process.EnableRaisingEvents = true;
                // Subscribed after OnExitProcess, so on exit that handler runs first and
                // OnProcessExited subscribers already see RunningProcess as null.
                this.process.Exited += new EventHandler(this.ProcessExited);
                this.process.ErrorDataReceived += new DataReceivedEventHandler(this.ProcessErrorDataReceived);
            }

            // Start it.
            this.process.Start();
        }

        /// <summary>
        /// Starts the main QUALALIA process.
        /// </summary>
        /// <param name="applicationPath">EXE root path for the process.</param>
        public static void Start(string applicationPath)
        {
            if (applicationPath == null)
            {
                // Validation happens before any process is created, so a bad path never starts
                // anything.
                throw new ArgumentNullException("applicationPath");
            }

            if (!File.Exists(applicationPath))
            {
                throw new OneParamException("StartProgram", MessageID.ErrorInFile, applicationPath);
            }

            var proc = new Process();
            proc.StartInfo.FileName = applicationPath;
            // Disposing the Process object right after Start releases only the handle held here;
            // the launched program keeps running untracked.
            proc.Start();
            proc.Dispose();
        }

        /// <summary>
        /// Launches browser.
        /// </summary>
        public static void StartBrowser()
        {
            string browserLocation = EnvironmentData.GetInstance().OperatingSystem.BrowserLocation;
            // A local instance started through Start() without events; nothing keeps track of the
            // browser afterwards.
            var vProc = new QualaliaProcess(browserLocation);
            vProc.Start();
        }

        /// <summary>
        /// Launches browser with an url.
        /// </summary>
        public static void StartBrowser(string url)
        {
            string browserLocation = EnvironmentData.GetInstance().OperatingSystem.BrowserLocation;
            // The URL is passed as the whole argument string to the browser executable.
            var vProc = new QualaliaProcess(browserLocation) { Param = url };
            vProc.Start();
        }

        private void ProcessErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
            try
            {
                Utilities.Logger.Log(TraceLevel.Info, "QualaliaProcess-ProcessErrorDataReceived: " + this);

                // The delegate is copied to a local first so an unsubscribe on another thread
                // between the null test and the call cannot leave a null to invoke.
                EventHandler<DataReceivedEventArgs> callEvt = this.OnProcessErrorDataReceived;
                if (callEvt != null)
                {
                    callEvt(this, e);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from subscribers are logged here and not passed back to the process
                // event.
                Utilities.Logger.Log(TraceLevel.Error, ex, "QualaliaProcess-ProcessErrorDataReceived");
            }
        }

        private void OnExitProcess(object sender, EventArgs e)
        {
            try
            {
                if (this.process == null)
                {
                    return;
                }

                // A new delegate for the same target and method compares equal, so this removes
                // the handler added in Start.
                this.process.Exited -= new EventHandler(this.OnExitProcess);

                // Clearing the field makes IsRunning return false and lets a later singleton Start
                // launch again.
                this.process = null;
            }
            catch (Exception ex)
            {
                Utilities.Logger.Log(TraceLevel.Error, ex, "QualaliaProcess-OnExitProcess");
            }
        }

        private void ProcessExited(object sender, EventArgs e)
        {
            try
            {
                // Logging this shows Process=*null* here, because OnExitProcess cleared the field
                // before this handler ran.
                Utilities.Logger.Log(TraceLevel.Info, "QualaliaProcess-ProcessExited: " + this);

                EventHandler<EventArgs> callEvt = this.OnProcessExited;
                if (callEvt != null)
                {
                    callEvt(this, EventArgs.Empty);
                }

                // Cleared again in case this handler runs without OnExitProcess having done it.
                this.process = null;
            }
            catch (Exception ex)
            {
                Utilities.Logger.Log(TraceLevel.Error, ex, "QualaliaProcess-ProcessExited");
            }
        }

        #region Overloads
        /// <summary>
        /// Starts the main QUALALIA process.
        /// </summary>
        public void Start()
        {
            // Starts without exit or error events, so only the field tracks the process until
            // Start is called again.
            this.Start(false);
        }
        #endregion

        /// <summary>
        /// Minimizes the program window.
        /// </summary>
        public bool MinimizeProgram()
        {
            try
            {
                if (this.IsRunning())
                {
                    // Refresh drops cached process data, WaitForInputIdle waits up to 300 ms for
                    // the window to be ready, and the second Refresh lets MainWindowHandle be read
                    // again.
                    this.process.Refresh();
                    this.process.WaitForInputIdle(300);
                    this.process.Refresh();

                    IntPtr hwnd = this.process.MainWindowHandle;
                    // Console or windowless processes report a zero handle and give false rather
                    // than sending a message.
                    if (hwnd == IntPtr.Zero)
                    {
                        Utilities.Logger.Log(TraceLevel.Warning, "MinimizeProgram: " + this.programPath + " has no main window handle!");
                        return false;
                    }

                    // Asks the window to minimize itself through the system command path instead
                    // of changing its state directly.
                    User32Dll.CliSendMessageW(hwnd, WmSysCommand, new IntPtr(ScMinimize), IntPtr.Zero);
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                Utilities.Logger.Log(TraceLevel.Error, ex, "MinimizeProgram: " + this.programPath);
                // WaitForInputIdle throws for a process without a message loop; that and any other
                // failure are logged and give false.
                return false;
            }
        }

        /// <summary>
        /// Restores the program window.
        /// </summary>
        public bool Restore()
        {
            try
            {
                if (this.IsRunning())
                {
                    // Only a running tracked process is handed to the restore helper; otherwise
                    // false is returned without a call.
                    return Tools.RestoreProgram(this.process, this.programPath);
                }

                return false;
            }
            catch (Exception ex)
            {
                Utilities.Logger.Log(TraceLevel.Error, ex, "Restore: " + this.programPath);
                return false;
            }
        }

        /// <summary>
        /// Returns wether the process is running or not.
        /// </summary>
        public bool IsRunning()
        {
            try
            {
                // Logged as an error, so callers that expect no process, such as singleton Start,
                // test the field themselves first.
                if (this.process == null)
                {
                    Utilities.Logger.Log(TraceLevel.Error, "QualaliaProcess-IsRunning: no process for " + this.programPath);
                    return false;
                }

                // Refresh is needed because HasExited and the logged details may otherwise come
                // from cached data.
                this.process.Refresh();
                bool state = !this.process.HasExited;
                if (state)
                {
                    Utilities.Logger.Log(TraceLevel.Verbose, "QualaliaProcess: " + programPath + "; Id=" + this.process.Id + ";StartTime=" + this.process.StartTime);
                }
                else
                {
                    Utilities.Logger.Log(TraceLevel.Warning, "QualaliaProcess not running " + this.programPath);
                }

                // true only while the tracked process has not exited; Id and StartTime are read
                // only for the log line.
                return state;
            }
            catch (InvalidOperationException)
            {
                // process no longer exists
                return false;
            }
            catch (Exception ex)
            {
                Utilities.Logger.Log(TraceLevel.Error, ex, "QualaliaProcess-IsRunning");
                return false;
            }
        }

        /// <summary>
        /// Terminates the main QUALALIA process.
        /// </summary>
        public void Terminate()
        {
            // Silent when nothing is running; nothing is thrown to the caller in that case.
            if (this.IsRunning())
            {
                try
                {
                    this.process.Refresh();
                    this.process.WaitForInputIdle(500);
                    this.process.Refresh();
                    // CloseMainWindow only asks the main window to close and does not wait, so the
                    // process may still be running when this returns.
                    this.process.CloseMainWindow();
                }
                catch (Exception ex)
                {
                    // Failures, such as a process with no message loop making WaitForInputIdle
                    // throw, are logged and not rethrown.
                    Utilities.Logger.Log(TraceLevel.Error, ex, "QualaliaProcess-Terminate");
                }
            }
        }

        /// <summary>
        /// Force to kill the process.
        /// </summary>
        public void Kill()
        {
            if (this.IsRunning())
            {
                // Unlike Terminate, exceptions from Kill are not caught here; the field keeps its
                // reference until an exit handler clears it.
                this.process.Kill();
            }
        }
        #endregion

        #region Overriden Methods

        /// <summary>
        /// Returns the configuration already formatted as string.
        /// </summary>
        public override string ToString()
        {
            try
            {
                // 240 is only the starting capacity; the first line always holds the stored
                // configuration.
                var sb = new StringBuilder(240);
                sb.Append("Path=").Append(this.programPath);
                sb.Append(";Par=").Append(this.param);
                sb.Append(";Style=").Append(this.windowStyle);
                sb.Append(";Dir=").AppendLine(this.workingDirectory);

                if (this.process == null)
                {
                    sb.AppendLine("- Process=*null*");
                }
                else
                {
                    // The process details have their own try, so a failure while querying the
                    // process is appended to the text and the configuration line is kept.
                    try
                    {
                        // Refresh before reading HasExited and the window title avoids reporting
                        // stale cached values.
                        this.process.Refresh();
                        sb.Append("- PID=").AppendLine(this.process.Id.ToString());
                        if (this.process.HasExited)
                        {
                            sb.AppendLine("- HasExited!");
                        }
                        else
                        {
                            sb.Append("- WndTitle=").AppendLine(this.process.MainWindowTitle.ToString());
                        }
                    }
                    catch (Exception ex)
                    {
                        sb.Append("Process:").AppendLine(ex.ToString());
                    }
                }

                return sb.ToString();
            }
            catch (Exception ex)
            {
                return ("Error: " + ex);
            }
        }
        #endregion
    }
}
