/*
 * Launches and controls an external program through System.Diagnostics.Process, and finds the
 * executable of a default client program from the Windows registry. A caller sets the path,
 * arguments, window style and working directory, then calls Start, which creates and starts a
 * Process and can hook its exit and error-data events so they are raised again to subscribers of
 * this wrapper. The held Process field is shared state: IsRunning, MinimizeProgram, Restore,
 * Terminate, Kill and ToString all read it, and the exit handlers set it back to null. The nested
 * DefaultClients maps a "ClientType:..." string to a client category, reads that category's
 * registered open command and splits it into an existing executable path and its arguments.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

using Microsoft.Win32;
using System.Text;

using Galrotro.Base.Contracts;
using Galrotro.Base.Win32;
using Galrotro.Data.Streaming;

namespace Galrotro.Data
{
    using Logger = Utilities.Logger;

    /// <summary>
    /// Definition of QualaliaProcess Type.
    /// </summary>
    public sealed class QualaliaProcess
    {
        /// <summary>
        /// Win32 WM_SYSCOMMAND message id that MinimizeProgram sends to the main window.
        /// </summary>
        private const uint WmSysCommand = 0x0112;
        /// <summary>
        /// SC_MINIMIZE system command, passed as wParam with WmSysCommand to ask the window to
        /// minimize.
        /// </summary>
        private const int ScMinimize = 0xF020;

        /// <summary>
        /// Client types for checking whether program exists.
        /// </summary>
        public enum ClientType
        {
            /// <summary>
            /// Calendar
            /// </summary>
            Calendar,
            /// <summary>
            /// Contacts
            /// </summary>
            Contacts,
            /// <summary>
            /// Mail
            /// </summary>
            Mail,
            /// <summary>
            /// Media Player
            /// </summary>
            Media,
            /// <summary>
            /// News database
            /// </summary>
            News,
            /// <summary>
            /// Internet Browser
            /// </summary>
            InternetBrowser
        }

        /// <summary>
        /// Resolves the executable of the program registered for a client category, returning null
        /// whenever no existing file can be found.
        /// </summary>
        public static class DefaultClients
        {
            /// <summary>
            /// The placeholder takes the enum name, e.g. Calendar gives SOFTWARE\Clients\Calendar
            /// under HKLM or HKCU.
            /// </summary>
            private const string SoftwareClients = @"SOFTWARE\Clients\{0}";
            /// <summary>
            /// Takes the category and the client subkey name, e.g. Media and a player name give
            /// SOFTWARE\Clients\Media\&lt;name&gt;\shell\open\command.
            /// </summary>
            private const string SoftwareClientsShellOpen = @"SOFTWARE\Clients\{0}\{1}\shell\open\command";
            private const string ErrorNoShellOpenCommand = "Shell Open Command missing.";

            /// <summary>
            /// Accepts only the exact strings "ClientType:" plus an enum name; any other string,
            /// including null, falls to default and returns null with arguments left empty.
            /// </summary>
            internal static string GetCommandLine(string clientType, out string arguments)
            {
                arguments = string.Empty;
                ClientType vc;
                switch (clientType)
                {
                    case "ClientType:Calendar":
                        vc = ClientType.Calendar; 
                        break;
                    case "ClientType:Contacts": 
                        vc = ClientType.Contacts;
                        break;
                    case "ClientType:Mail":
                        vc = ClientType.Mail;
                        break;
                    case "ClientType:Media": 
                        vc = ClientType.Media;
                        break;
                    case "ClientType:News": 
                        vc = ClientType.News;
                        break;
                    case "ClientType:InternetBrowser":
                        vc = ClientType.InternetBrowser;
                        break;
                    default:
                        return null;
                }

                string path = GetCommandLine(vc, out arguments);
                // An empty path is turned into null, so callers see either null or a non-empty
                // path, and arguments is filled only by the private overload.
                if (string.IsNullOrEmpty(path))
                    return null;

                return path;
            }

            /// <summary>
            /// Each category gets its own lookup. Mail reads the default mail client name,
            /// InternetBrowser takes the browser location from the environment data, and the others
            /// go through HKCU and HKLM. All results pass through the same File.Exists checks. Any
            /// exception, including a registry key missing at a lookup that is not null-checked, is
            /// logged and gives null.
            /// </summary>
            private static string GetCommandLine(ClientType clientType, out string arguments)
            {
                arguments = string.Empty;
                try
                {
                    // The enum name, e.g. "News", fills the placeholders of the format strings.
                    string sClient = Enum.GetName(typeof(ClientType), clientType);
                    string subkeyShellOpen = null;
                    string s = string.Empty;
                    string subkey;
                    switch (clientType)
                    {
                        case ClientType.Mail:
                            subkey = @"SOFTWARE\Clients\Mail";
                            RegistryKey osKey = Registry.LocalMachine;
                            osKey = osKey.OpenSubKey(subkey);
                            if (osKey != null)
                            {
                                // GetValue with an empty name reads the key's default value, which
                                // holds the name of the chosen mail client.
                                s = (string)osKey.GetValue(string.Empty);
                                if (!string.IsNullOrEmpty(s))
                                    s = s.Trim(); // ignore case issues for now
                            }
                            Logger.Log(TraceLevel.Verbose, "GetCommandLine: Mail=" + s);
                            // Only the two listed names lead to a shell open command read. Any
                            // other name is left as it is and is then tested below as if it were a
                            // file path.
                            switch (s)
                            {
                                case "Microsoft Outlook":
                                case "Outlook Express":
                                    // Gives e.g. SOFTWARE\Clients\Mail\Outlook
                                    // Express\shell\open\command.
                                    subkey = subkey + @"\" + s + @"\shell\open\command";
                                    RegistryKey sk = Registry.LocalMachine;
                                    sk = sk.OpenSubKey(subkey);
                                    if (sk != null)
                                    {
                                        s = (string)sk.GetValue(string.Empty);
                                        if (!string.IsNullOrEmpty(s))
                                            s = s.Trim(); // ignore case issues for now
                                    }
                                    // remove arguments, starting with '/'
                                    int ix = s.IndexOf('/');
                                    // With ix > 0, a '/' at index 0 does not cut anything.
                                    // Example: "\"C:\App\mail.exe\" /x" becomes
                                    // "\"C:\App\mail.exe\"", and the quote handling below strips
                                    // the quotes.
                                    if (ix > 0)
                                        s = s.Substring(0, ix).Trim();
                                    break;
                                // The path is built from the Program Files folder and not from the
                                // registry, and it is checked with File.Exists like every other
                                // result.
                                case "Windows Mail":
                                    // Not installed by default on Win7, but MS can download and install as Windows Live Essentials
                                    s = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), @"Windows Mail\WinMail.EXE");
                                    break;
                                default:
                                    break;
                            }

                            break;
                        case ClientType.InternetBrowser:
                            // StartBrowser launches the same location.
                            s = EnvironmentData.GetInstance().OperatingSystem.BrowserLocation;
                            break;
                        default:
                            // Calendar, Contacts, Media and News come here. The HKCU key only
                            // controls whether the HKLM default value is read; the client name
                            // itself always comes from HKLM.
                            RegistryKey useKey = Registry.CurrentUser.OpenSubKey(string.Format(SoftwareClients, sClient), false);
                            if (useKey != null)
                                s = Registry.LocalMachine.OpenSubKey(string.Format(SoftwareClients, sClient), false).GetValue(string.Empty) as string;
                            // Falls back to the first name GetSubKeyNames returns. An empty list
                            // returns null without logging.
                            if (string.IsNullOrEmpty(s))
                            {
                                // look under the path HKEY_LOCAL_MACHINE\SOFTWARE\Clients\<client type>
                                // using the first subkey that exists in that folder
                                string[] subkeyList = Registry.LocalMachine.OpenSubKey(string.Format(SoftwareClients, sClient), false).GetSubKeyNames();
                                if (subkeyList.Length == 0)
                                    return null;

                                s = subkeyList[0];
                            }
                            subkeyShellOpen = string.Format(SoftwareClientsShellOpen, sClient, s);
                            s = Registry.LocalMachine.OpenSubKey(subkeyShellOpen, false).GetValue(string.Empty) as string;
                            // A missing command is logged here as an error, then returns null
                            // through the common check below.
                            if (string.IsNullOrEmpty(s))
                            {
                                Logger.Log(TraceLevel.Error, "GetCommandLine: " + ErrorNoShellOpenCommand);
                                s = null;
                            }
                            break;
                    }

                    if (string.IsNullOrEmpty(s))
                    {
                        Logger.Log(TraceLevel.Verbose, "GetCommandLine: " + clientType + "= null!");
                        return null;
                    }

                    Logger.Log(TraceLevel.Verbose, "GetCommandLine: " + clientType + "= " + s);

                    // A value that already names an existing file is returned whole, with
                    // arguments left empty.
                    if (File.Exists(s))
                    {
                        Logger.Log(TraceLevel.Verbose, "File exists!");
                        return s;
                    }

                    // check if value is in the form "path" -parameters
                    string realPath = string.Empty;
                    // Example: "\"C:\Apps\cal.exe\" -new" becomes C:\Apps\cal.exe" -new. The last
                    // quote then splits it into path C:\Apps\cal.exe and arguments "-new". With no
                    // closing quote, ie is -1 and the whole string is tested as the path.
                    s = s.TrimStart(new char[] { '"' });
                    int ie = s.LastIndexOf('"');
                    if (ie > 1)
                    {
                        realPath = s.Substring(0, ie);
                        // Arguments stay set even if the path check below fails and null is
                        // returned.
                        arguments = s.Substring(ie + 1).Trim();
                    }
                    else
                    {
                        realPath = s;
                    }

                    if (File.Exists(realPath))
                    {
                        Logger.Log(TraceLevel.Verbose, "File " + realPath + " exists!");
                        return realPath;
                    }

                    Logger.Log(TraceLevel.Warning, "File " + realPath + " does not exist!");
                    return null;
                }
                catch (Exception ex)
                {
                    Logger.Log(TraceLevel.Error, ex, "GetCommandLine");
                    return null;
                }
            }
        }

        /// <summary>
        /// Backing delegates for the two public events. They are changed only through the
        /// compare-exchange loops in the accessors.
        /// </summary>
        private EventHandler<EventArgs> OnProcessExitedEvent;
        private EventHandler<DataReceivedEventArgs> OnProcessErrorDataReceivedEvent;

        /// <summary>
        /// Raised by ProcessExited with this wrapper as sender and EventArgs.Empty. This happens
        /// only after events were enabled through Start or UsingCurrentProcess.
        /// </summary>
        public event EventHandler<EventArgs> OnProcessExited
        {
            // The loop builds the combined delegate from a snapshot and publishes it only if the
            // field still holds that snapshot. Otherwise it retries with the value CompareExchange
            // returned, so a concurrent add or remove is not lost.
            add { EventHandler<EventArgs> handler = this.OnProcessExitedEvent; EventHandler<EventArgs> comparand; do { comparand = handler; EventHandler<EventArgs> value2 = (EventHandler<EventArgs>)Delegate.Combine(comparand, value); handler = System.Threading.Interlocked.CompareExchange<EventHandler<EventArgs>>(ref this.OnProcessExitedEvent, value2, comparand); } while (handler != comparand); }
            remove { EventHandler<EventArgs> handler = this.OnProcessExitedEvent; EventHandler<EventArgs> comparand; do { comparand = handler; EventHandler<EventArgs> value2 = (EventHandler<EventArgs>)Delegate.Remove(comparand, value); handler = System.Threading.Interlocked.CompareExchange<EventHandler<EventArgs>>(ref this.OnProcessExitedEvent, value2, comparand); } while (handler != comparand); }
        }

        /// <summary>
        /// Forwards the Process error-data event with its original arguments, but with this wrapper
        /// as sender.
        /// </summary>
        public event EventHandler<DataReceivedEventArgs> OnProcessErrorDataReceived
        {
            add { EventHandler<DataReceivedEventArgs> handler = this.OnProcessErrorDataReceivedEvent; EventHandler<DataReceivedEventArgs> comparand; do { comparand = handler; EventHandler<DataReceivedEventArgs> value2 = (EventHandler<DataReceivedEventArgs>)Delegate.Combine(comparand, value); handler = System.Threading.Interlocked.CompareExchange<EventHandler<DataReceivedEventArgs>>(ref this.OnProcessErrorDataReceivedEvent, value2, comparand); } while (handler != comparand); }
            remove { EventHandler<DataReceivedEventArgs> handler = this.OnProcessErrorDataReceivedEvent; EventHandler<DataReceivedEventArgs> comparand; do { comparand = handler; EventHandler<DataReceivedEventArgs> value2 = (EventHandler<DataReceivedEventArgs>)Delegate.Remove(comparand, value); handler = System.Threading.Interlocked.CompareExchange<EventHandler<DataReceivedEventArgs>>(ref this.OnProcessErrorDataReceivedEvent, value2, comparand); } while (handler != comparand); }
        }

        /// <summary>
        /// Path, arguments, style and directory are copied into StartInfo at Start, so changes made
        /// later affect only the next start.
        /// </summary>
        private string programPath = string.Empty;
        private string param = string.Empty;
        /// <summary>
        /// Null until Start, UsingCurrentProcess or RunningProcess supplies a process. The exit
        /// handlers reset it to null.
        /// </summary>
        private Process process;
        /// <summary>
        /// Defaults to ProcessWindowStyle.Normal, the enum's zero value.
        /// </summary>
        private ProcessWindowStyle windowStyle;
        private string workingDirectory = string.Empty;

        public QualaliaProcess(string programPath)
        {
            this.programPath = programPath;
            this.process = null;
        }

        /// <summary>
        /// The param string becomes StartInfo.Arguments as a single command-line string.
        /// </summary>
        public QualaliaProcess(string programPath, string param)
            : this(programPath)
        {
            this.param = param;
        }

        public string ProgramPath
        {
            get { return this.programPath; }
            set { this.programPath = value; }
        }

        public string Param
        {
            get { return this.param; }
            set { this.param = value; }
        }

        public ProcessWindowStyle WindowStyle
        {
            get { return this.windowStyle; }
            set { this.windowStyle = value; }
        }

        public string WorkingDirectory
        {
            get { return this.workingDirectory; }
            set { this.workingDirectory = value; }
        }

        /// <summary>
        /// The setter replaces the held process without hooking any events; UsingCurrentProcess
        /// attaches the handlers.
        /// </summary>
        public Process RunningProcess
        {
            get { return this.process;}
            set { this.process = value; }
        }

        /// <summary>
        /// A non-null currentProcess replaces the held one; null keeps the current field. With
        /// enableRaisingEvents true, the field must be non-null. Handlers are added on every such
        /// call, so repeated calls on the same process subscribe again.
        /// </summary>
        public void UsingCurrentProcess(bool enableRaisingEvents, Process currentProcess = null)
        {
            if (currentProcess != null)
            {
                this.process = currentProcess;
            }

            if (enableRaisingEvents == false)
            {
                return;
            }

            // Process raises Exited only when EnableRaisingEvents is true, so the flag is set
            // before the handlers are attached.
            this.process.EnableRaisingEvents = true;
            this.process.Exited += new EventHandler(this.ProcessExited);
            this.process.ErrorDataReceived += new DataReceivedEventHandler(this.ProcessErrorDataReceived);
        }

        public void Start(bool enableRaisingEvents, bool asSingleton = false)
        {
            Logger.Log(TraceLevel.Info, "QualaliaProcess:" + this.programPath + ";P=" + this.param + ";Ev=" + enableRaisingEvents.ToString());
            // Singleton mode returns only while the held process is still running; the field is
            // set back to null by the exit handlers only when events are enabled.
            if (asSingleton && this.process != null && this.IsRunning())
            {
                return;
            }

            // Each start creates a new Process. The previous reference is dropped without being
            // stopped.
            this.process = new Process();
            this.process.StartInfo.FileName = this.programPath;
            this.process.StartInfo.Arguments = this.param;
            this.process.StartInfo.WindowStyle = this.windowStyle;
            this.process.StartInfo.WorkingDirectory = this.workingDirectory;
            // With ErrorDialog false, a failed start throws instead of showing a system dialog.
            // The exception is not caught here and reaches the caller.
            this.process.StartInfo.ErrorDialog = false;
            this.process.Start();

            // Attached before ProcessExited, so on exit it runs first and clears the field.
            // Subscribers of OnProcessExited then see RunningProcess as null. Without enabled
            // events it never fires.
            this.process.Exited += new EventHandler(OnExitProcess);

            // No process is passed, so the one just created is used.
            UsingCurrentProcess(enableRaisingEvents);
        }

        /// <summary>
        /// Starts a program that this class does not track: no events are hooked and the Process is
        /// neither stored nor returned. A missing file throws OneParamException with ClientNotExit.
        /// </summary>
        public static void Start(string applicationPath)
        {
            if (applicationPath == null)
                throw new ArgumentNullException("applicationPath");

            if (!File.Exists(applicationPath))
                throw new OneParamException("StartProgram", MessageID.ClientNotExit, applicationPath);

            Process app = new Process();
            app.StartInfo.FileName = applicationPath;
            app.Start();
        }

        /// <summary>
        /// Start() means no events and no singleton check, so the field is never reset on exit.
        /// </summary>
        public static void StartBrowser()
        {
            string browser = EnvironmentData.GetInstance().OperatingSystem.BrowserLocation;

            QualaliaProcess progBrowser = new Data.QualaliaProcess(browser);
            progBrowser.Start();
        }

        public static void StartBrowser(string url)
        {
            string browser = EnvironmentData.GetInstance().OperatingSystem.BrowserLocation;

            QualaliaProcess progBrowser = new Data.QualaliaProcess(browser);
            // The URL becomes the whole argument string without added quoting.
            progBrowser.Param = url;
            progBrowser.Start();
        }

        /// <summary>
        /// Logs the wrapper state and forwards the event. Exceptions from subscribers are caught
        /// and logged so they do not escape into the Process event call.
        /// </summary>
        private void ProcessErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
            try
            {
                Logger.Log(TraceLevel.Info, "QualaliaProcess-ProcessErrorDataReceived: " + this.ToString());

                EventHandler<DataReceivedEventArgs> ev = this.OnProcessErrorDataReceivedEvent;
                if (ev != null)
                {
                    ev(this, e);
                }
            }
            catch (Exception ex)
            {
                Logger.Log(TraceLevel.Error, ex, "QualaliaProcess-ProcessErrorDataReceived");
            }
        }

        /// <summary>
        /// Removing a new delegate instance works because delegate equality compares target and
        /// method. Nulling the field makes IsRunning return false and lets a singleton Start create
        /// a new process.
        /// </summary>
        private void OnExitProcess(object sender, EventArgs e)
        {
            try
            {
                if (this.process == null)
                {
                    return;
                }

                this.process.Exited -= new EventHandler(OnExitProcess);
                this.process = null;
            }
            catch (Exception ex)
            {
                Logger.Log(TraceLevel.Error, ex, "QualaliaProcess-OnExitProcess");
            }
        }

        private void ProcessExited(object sender, EventArgs e)
        {
            try
            {
                // ToString runs before the field is cleared below, but OnExitProcess may already
                // have cleared it.
                Logger.Log(TraceLevel.Info, "QualaliaProcess-ProcessExited: " + this.ToString());

                EventHandler<EventArgs> ev = this.OnProcessExitedEvent;
                if (ev != null)
                {
                    ev(this, EventArgs.Empty);
                }

                // Cleared after the subscribers run, so they can still reach RunningProcess if
                // OnExitProcess has not cleared it first.
                this.process = null;
            }
            catch (Exception ex)
            {
                Logger.Log(TraceLevel.Error, ex, "QualaliaProcess-ProcessExited");
            }
        }

        #region Public Methods

        /// <summary>
        /// Starts the program.
        /// </summary>
        public void Start()
        {
            // Starts without events, so the held process stays set after it exits and only
            // IsRunning's HasExited check reports the exit.
            this.Start(false);
        }

        /// <summary>
        /// Minimises the user program (which is the container program).
        /// </summary>
        /// <returns>True if the application was visible and was found, otherwise false.</returns>
        public bool MinimizeProgram()
        {
            try
            {
                if (IsRunning())
                {
                    // Refreshing on both sides of the wait drops cached data so that
                    // MainWindowHandle is read again. WaitForInputIdle throws for a process
                    // without a graphical interface, and the catch below turns that into false.
                    this.process.Refresh();
                    this.process.WaitForInputIdle(300); // 10 msec causes a .Net framework error if the PC is busy. 
                    this.process.Refresh();

                    IntPtr wndId = this.process.MainWindowHandle;
                    // A zero handle means no main window was found, e.g. a hidden window or one
                    // not yet created.
                    if (wndId == IntPtr.Zero)
                    {
                        Logger.Log(TraceLevel.Warning, "MinimizeProgram: " + this.programPath + " has no main window handle!");
                        return false;
                    }

                    // The SendMessage result is ignored, so true means only that the minimize
                    // message was sent.
                    User32Dll.CliSendMessageW(wndId, WmSysCommand, new IntPtr(ScMinimize), IntPtr.Zero);
                    return true;
                }
                else
                { // process isn't the main process.. may be on another thread, should be handled better..
                    return false;
                }
            }
            catch (Exception ex)
            {
                Logger.Log(TraceLevel.Error, ex, "MinimizeProgram: " + this.programPath);
                return false;
            }
        }
        /// <summary>
        /// Restores the program to it's full screen (from minimised state).
        /// </summary>
        /// <returns>True if the program exists and was visible, otherwise false.</returns>
        public bool Restore()
        {
            try
            {
                if (IsRunning())
                {
                    // Runs only while IsRunning reports the held process alive; otherwise false.
                    return Tools.RestoreProgram(this.process, this.programPath);
                }
                else
                { // process isn't the main process.. may be on another thread, should be handled better..
                    return false;
                }
            }
            catch (Exception ex)
            {
                Logger.Log(TraceLevel.Error, ex, "Restore: " + this.programPath);
                return false;
            }
        }
        /// <summary>
        /// Checks if the program is currently running.
        /// </summary>
        /// <returns>True if program is running, otherwise false.</returns>
        public bool IsRunning()
        {
            try
            {
                // Logged as an error even though a null field is the normal state after an exit
                // handler has run.
                if (this.process == null)
                {
                    Logger.Log(TraceLevel.Error, "QualaliaProcess-IsRunning: no process for " + this.programPath);
                    return false;
                }

                // Refresh discards cached process data so HasExited reflects the current state.
                this.process.Refresh();
                bool bRunning = !this.process.HasExited;
                if (bRunning)
                    Logger.Log(TraceLevel.Verbose, "QualaliaProcess: " + this.programPath + "; Id=" + this.process.Id +
                        ";StartTime=" + this.process.StartTime);
                else
                    Logger.Log(TraceLevel.Warning, "QualaliaProcess not running " + this.programPath); // not useful: process may not have started before checking!
                return bRunning;
            }
            catch (InvalidOperationException) // if no process: service is restarting
            {
                // HasExited throws InvalidOperationException when no process is associated with
                // the object; that case gives false without logging.
                return false;
            }
            catch (Exception ex)
            {
                Logger.Log(TraceLevel.Error, ex, "QualaliaProcess-IsRunning");
                return false;
            }
        }

        /// <summary>
        /// Closes the main window of the program if it is running.
        /// </summary>
        public void Terminate()
        {
            // CloseMainWindow only asks the program to close and does not wait for it to exit. The
            // process may keep running, and IsRunning is how a caller checks.
            if (IsRunning())
            {
                try
                {
                    this.process.Refresh();
                    this.process.WaitForInputIdle(500); // 10 msec causes a .Net framework error if the PC is busy. 
                    this.process.Refresh();
                    this.process.CloseMainWindow();
                }
                catch (Exception ex)
                {
                    Logger.Log(TraceLevel.Error, ex, "QualaliaProcess-Terminate");
                }
            }
        }

        /// <summary>
        /// Unlike Terminate, exceptions thrown by Process.Kill are not caught here and reach the
        /// caller.
        /// </summary>
        public void Kill()
        {
            if (IsRunning())
            {
                this.process.Kill();
            }
        }

        /// <summary>
        /// Used by the event handlers' log lines and built never to throw. The inner catch covers
        /// process access, which also refreshes the process, and the outer catch covers everything
        /// else.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder(240);
            string s;
            try
            {
                sb.AppendLine("Path=" + this.programPath + ";Par=" + this.param + ";Style=" + this.windowStyle.ToString() +
                  ";Dir=" + this.workingDirectory);
                if (this.process == null)
                    sb.AppendLine("- Process=*null*");
                else
                {
                    try
                    {
                        this.process.Refresh();
                        sb.Append("- PID=").AppendLine(this.process.Id.ToString());
                        if (this.process.HasExited)
                            sb.AppendLine("- HasExited!");
                        else
                            sb.Append("- WndTitle=").AppendLine(this.process.MainWindowTitle.ToString());
                    }
                    catch (Exception pex)
                    {
                        sb.Append("Process:").AppendLine(pex.ToString());
                    }
                }
                s = sb.ToString();
            }
            catch (Exception ex)
            {
                s = "Error: " + ex.ToString();
            }
            return s;
        }
        #endregion Public Methods
    }
}
