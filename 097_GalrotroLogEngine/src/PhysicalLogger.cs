/*
 * Writes trace messages for one named log both to the debugger output and to a size-capped text
 * file in DirectoryHandler.ProcessLogDirectory. Messages written before the file exists are
 * buffered in cachedMessages. Open, or the first buffered write after the shared OpenFiles flag is
 * set, queues InitializeLogging on the thread pool; it creates the file, then writes a header and
 * the buffered text. When the counted size passes LogSettings.LogfileSize, CreateNewLogFile starts
 * a new timestamped file and trims the logger's older files. A static timer separately purges
 * files of every name, first after three minutes and then every twelve hours. Error messages are
 * also kept in memory for counting and reporting.
 */
namespace Galrotro.LogEngine
{
    #region using

    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Net;
    using System.Security;
    using System.Security.Principal;
    using System.Text;
    using System.Threading;
    using System.Timers;

    using Microsoft.Win32;

    using ThreadState = System.Threading.ThreadState;
    using Timer = System.Timers.Timer;

    #endregion

    internal sealed class PhysicalLogger
    {
        #region Constants

        /// <summary>
        /// Number of newest non-empty files left for each physical name, both when a file is
        /// rotated and by the periodic purge.
        /// </summary>
        private const int MaxNumberOfLogFiles = 3;

        /// <summary>
        /// Search glob for one physical name's files; PurgeLogfiles passes "*-*" as the name so
        /// that every logger's files match.
        /// </summary>
        private const string FileSearchingPattern = "L*-{0}.txt";

        /// <summary>
        /// Because the timestamp comes first, an ordinal sort of paths in one directory puts older
        /// files first, which both purge methods rely on.
        /// </summary>
        private const string LogFileNamingPattern = "L{0}-{1}-{2}.txt"; // yyyymmdd-time-PhysicalFileName

        #endregion

        #region Fields

        /// <summary>
        /// Static and shared by every instance: the first Open on any logger sets it. After that,
        /// any logger's buffered write can start file initialization, and rotation in
        /// CreateNewLogFile is allowed.
        /// </summary>
        internal static bool OpenFiles;

        /// <summary>
        /// When false, WriteLine discards messages, Open starts no file, Close only removes or
        /// purges files, and loggedErrors stays null.
        /// </summary>
        private readonly bool isActive;

        /// <summary>
        /// Guards logFileListener, fileSize, cachedMessages and isInitializing. Methods already
        /// holding it call WriteTraceLine, which takes it again; Monitor locks are re-entrant on
        /// the same thread, so this does not deadlock.
        /// </summary>
        private readonly object traceLock;

        private readonly string physicalName;

        private readonly List<string> loggedErrors;

        private static readonly string[] newLineForSplit = new[] { Environment.NewLine };

        /// <summary>
        /// Created during type initialization, so purging is scheduled when the class is first
        /// used, whether or not any logger is opened.
        /// </summary>
        private static readonly Timer purgeTimer = PurgeTimer();

        // (don't use blocking SharedTextWriterTraceListener because of potential write block and side effects with Events between queue insert and Flush!) 
        private TextWriterTraceListener logFileListener;

        /// <summary>
        /// Size limit read once from LogSettings; WriteTraceLine and InitializeLogging treat zero
        /// as file logging turned off.
        /// </summary>
        private static long maximumFileSize = LogSettings.LogfileSize;

        /// <summary>
        /// Characters written to the current file, counted as message length plus newline length;
        /// reset to zero when a new file starts.
        /// </summary>
        private long fileSize;

        /// <summary>
        /// Holds messages written while no file listener exists; null until the first such message
        /// and again after InitializeLogging moves it into the file.
        /// </summary>
        private StringBuilder cachedMessages;

        /// <summary>
        /// Set when an initialization is queued, so that WriteTraceLine does not queue another one
        /// for this logger.
        /// </summary>
        private bool isInitializing;

        private static DefaultTraceListener defaultListener = new DefaultTraceListener();

        #endregion

        /// <summary>
        /// Rejects a null or empty name and fixes the first file name from the current time and
        /// process id. It creates the log directory but opens no file; that waits for Open.
        /// </summary>
        internal PhysicalLogger(string physicalName, bool isActive)
        {
            if (string.IsNullOrEmpty(physicalName))
            {
                throw new ArgumentException("physicalName is null or empty");
            }

            this.physicalName = physicalName;
            this.CurrentLogFile = Path.Combine(DirectoryHandler.ProcessLogDirectory, LogFileBaseName(this.physicalName));

            this.isActive = isActive;

            Directory.CreateDirectory(DirectoryHandler.ProcessLogDirectory);

            this.logFileListener = null;
            this.loggedErrors = null;
            this.fileSize = 0;
            this.cachedMessages = null;
            this.traceLock = new object();

            if (isActive)
            {
                this.loggedErrors = new List<string>();
            }
        }

        #region Properties

        internal string CurrentLogFile { get; private set; }

        /// <summary>
        /// Reads the count under the list's own lock, consistent with concurrent adds in WriteLog.
        /// </summary>
        internal int NumberOfErrors
        {
            get
            {
                bool lockTaken = false;
                int numberOfErrors;
                try
                {
                    Monitor.Enter(this.loggedErrors, ref  lockTaken);
                    numberOfErrors = this.loggedErrors.Count;
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(this.loggedErrors);
                    }
                }

                return numberOfErrors;
            }
        }

        #endregion

        /// <summary>
        /// Errors get an extra " !!!!!!" line and are written with the flush flag set. They are
        /// also stored without that marker for NumberOfErrors and ConvertErrorsToString. Other
        /// levels go straight to WriteLine. Every exception is swallowed, so logging does not fail
        /// the caller.
        /// </summary>
        [DebuggerStepThrough]
        internal void WriteLog(TraceLevel level, string logMessage)
        {
            try
            {
                // Null or empty text is replaced by a marker so that the entry still appears in
                // the log.
                if (string.IsNullOrEmpty(logMessage))
                {
                    logMessage = "* IsNullOrEmpty *";
                }

                if (level == TraceLevel.Error)
                {
                    this.WriteLine(logMessage + Environment.NewLine + " !!!!!!", true);
                    bool lockTaken = false;
                    try
                    {
                        Monitor.Enter(this.loggedErrors, ref  lockTaken);
                        this.loggedErrors.Add(logMessage);
                    }
                    finally
                    {
                        if (lockTaken)
                        {
                            Monitor.Exit(this.loggedErrors);
                        }
                    }
                }
                else
                {
                    this.WriteLine(logMessage, false);
                }
            }
// ReSharper disable EmptyGeneralCatchClause
            catch
// ReSharper restore EmptyGeneralCatchClause
            {
                // ignored.
            }
        }

        /// <summary>
        /// Writes nothing for null text or an inactive logger. Otherwise the message is split on
        /// Environment.NewLine with blank lines dropped. A single remaining line is written as
        /// given; several lines are rejoined with every line after the first indented by four
        /// spaces. Exceptions are swallowed.
        /// </summary>
        [DebuggerStepThrough]
        internal void WriteLine(string logMessage, bool flush)
        {
            if (logMessage == null)
            {
                return;
            }

            if (!this.isActive)
            {
                return;
            }

            try
            {
                string[] lines = logMessage.Split(newLineForSplit, StringSplitOptions.RemoveEmptyEntries);
                // At most one non-blank line: the original text is passed on unchanged, including
                // any blank lines it had.
                if (lines.Length <= 1)
                {
                    this.WriteTraceLine(logMessage, flush);
                    return;
                }

                const int MoreStringWriterWill = 4;

                // Example with five lines A to E: the result is "{{ A", then "    B", "    C" and
                // "    D" on their own lines, then "}}  E". The braces mark where a long block
                // starts and ends.
                if (lines.Length > 4)
                {
                    StringBuilder builder = new StringBuilder("{{ ", logMessage.Length + (lines.Length * MoreStringWriterWill) + 4 + 4);
                    builder.AppendLine(lines[0]);
                    for (int ii = 1; ii < lines.Length - 1; ++ii)
                    {
                        builder.Append("    ").AppendLine(lines[ii]);
                    }

                    builder.Append("}}  ").Append(lines[lines.Length - 1]);
                    this.WriteTraceLine(builder.ToString(), flush);
                }
                else
                {
                    // Example with three lines A, B, C: the result is A, then "    B" and "    C"
                    // on the following lines, with no braces.
                    StringBuilder builder = new StringBuilder(lines[0], logMessage.Length + (lines.Length * MoreStringWriterWill) + 4);
                    builder.AppendLine();
                    for (int ii = 1; ii < lines.Length - 1; ++ii)
                    {
                        builder.Append("    ").AppendLine(lines[ii]);
                    }

                    builder.Append("    ").Append(lines[lines.Length - 1]);
                    this.WriteTraceLine(builder.ToString(), flush);
                }
            }
            catch
            {
                // ignored.
            }
        }

        /// <summary>
        /// For an active logger, this queues InitializeLogging on the thread pool, so the file is
        /// created asynchronously while messages written meanwhile keep going into cachedMessages.
        /// isInitializing is set under traceLock before queuing, so WriteTraceLine cannot queue a
        /// second initialization.
        /// </summary>
        internal void Open()
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(this.traceLock, ref  lockTaken);
                OpenFiles = true;
                if (this.isActive)
                {
                    this.isInitializing = true;
                    ThreadPool.QueueUserWorkItem(delegate
                        {
                            this.InitializeLogging();
                        });
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this.traceLock);
                }
            }
        }

        /// <summary>
        /// An inactive logger only deletes its file when asked and trims old files. An active one
        /// also writes performance data and a closing timestamp. It then closes the listener before
        /// any delete or purge, so the file is complete and released first. Exceptions from that
        /// last part are only traced.
        /// </summary>
        [DebuggerStepThrough]
        internal void Close(bool removeLogFile, bool removeLogFileIfNoErrors)
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(this.traceLock, ref  lockTaken);

                if (!this.isActive)
                {
                    try
                    {
                        if (removeLogFile)
                        {
                            this.RemoveCurrentLogFile();
                        }

                        this.PurgePhysicalName();
                    }
                    catch (Exception exception)
                    {
                        Trace.WriteLine("Close: " + exception.ToString());
                    }

                    return;
                }

                // removeLogFile takes precedence; removeLogFileIfNoErrors matters only when
                // removeLogFile is false, and then becomes a removal if no error was logged.
                if (!removeLogFile)
                {
                    if (removeLogFileIfNoErrors)
                    {
                        if (this.NumberOfErrors == 0)
                        {
                            removeLogFile = true;
                        }
                    }
                }

                // Passed through WriteLine so that multi-line performance data is indented like
                // other entries.
                string performanceData = OsSpecific.GetPerformanceData(true);
                this.WriteLine(performanceData, true);

                this.WriteTraceLine(this.physicalName + " closed " + ConvertDateTimeToString(DateTime.Now), false);

                try
                {
                    this.FlushAndCloseLogFile();
                    if (removeLogFile)
                    {
                        this.RemoveCurrentLogFile();
                    }
                    this.PurgePhysicalName();
                }
                catch (Exception exception)
                {
                    Trace.WriteLine("Close: " + exception.ToString());
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this.traceLock);
                }
            }
        }

        /// <summary>
        /// The Conditional attribute drops calls to this method from builds without DEBUG. When
        /// errors were logged and the current file exists, it starts a process with the log file as
        /// its file name.
        /// </summary>
        [Conditional("DEBUG")]
        internal void OpenLogWithErrorsWhenDebugging()
        {
            if (this.NumberOfErrors == 0)
            {
                return;
            }

            string primaryLogFileName = this.CurrentLogFile;
            if (!File.Exists(primaryLogFileName))
            {
                return;
            }

            Process process = new Process();
            process.StartInfo.FileName = primaryLogFileName;
            process.Start();
            process.Dispose();
            Thread.Sleep(700); // to allow launch without consuming a lot of CPU.
        }

        /// <summary>
        /// Each stored error is followed by the separator and a newline; the list is enumerated
        /// under its own lock so concurrent adds cannot disturb it. Example: errors "x" and "y"
        /// with separator ";" give "x;" and "y;" on consecutive lines.
        /// </summary>
        [DebuggerStepThrough]
        internal string ConvertErrorsToString(string separator)
        {
            StringBuilder builder = new StringBuilder(400);
            bool lockTaken = false;
            try
            {
                Monitor.Enter(this.loggedErrors, ref  lockTaken);
                foreach (string error in this.loggedErrors)
                {
                    builder.Append(error).AppendLine(separator);
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this.loggedErrors);
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// Writes all stored errors as one entry, one per line because the separator is empty;
        /// writes nothing when there are none.
        /// </summary>
        [DebuggerStepThrough]
        internal void WriteErrors()
        {
            if (this.NumberOfErrors == 0)
            {
                return;
            }

            string errors = this.ConvertErrorsToString(string.Empty);
            this.WriteTraceLine(errors, true);
        }

        /// <summary>
        /// Every message goes to the debugger listener first. With a file open, the message is
        /// written, flushed and counted, and a new file is started once the count passes
        /// maximumFileSize. Without a file, the message is buffered unless logging is off. Once
        /// OpenFiles is set, the first buffered write queues InitializeLogging.
        /// </summary>
        [DebuggerStepThrough]
        private void WriteTraceLine(string message, bool flush)
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(this.traceLock, ref  lockTaken);

                defaultListener.WriteLine(message); // ALWAYS flush!
                defaultListener.Flush();

                if (this.logFileListener != null)
                {
                    this.logFileListener.WriteLine(message);
                    this.logFileListener.Flush();

                    // Example with a 10,000,000 limit: the write that brings the count to
                    // 10,000,001 stays in the current file, and only then is the next file
                    // started. Characters are counted, not encoded bytes.
                    this.fileSize += message.Length + Environment.NewLine.Length;
                    if (this.fileSize > maximumFileSize)
                    {
                        // Runs with traceLock held. CreateNewLogFile writes through this method
                        // again; that works because the lock is re-entrant and fileSize is reset
                        // before the nested write.
                        this.CreateNewLogFile();
                    }
                }
                else
                {
                    if (maximumFileSize == 0)
                    {
                        // Logging disabled.
                        return;
                    }

                    if (this.cachedMessages == null)
                    {
                        this.cachedMessages = new StringBuilder(1024 * 8);
                    }

                    this.cachedMessages.AppendLine(message);
                    // Before any Open call, messages are only collected here and no file is
                    // created.
                    if (OpenFiles)
                    {
                        if (!this.isInitializing)
                        {
                            this.isInitializing = true;
                            ThreadPool.QueueUserWorkItem(delegate { this.InitializeLogging(); });
                        }
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this.traceLock);
                }
            }
        }

        /// <summary>
        /// Clears the reference after disposing, so WriteTraceLine falls back to buffering in
        /// cachedMessages.
        /// </summary>
        [DebuggerStepThrough]
        private void FlushAndCloseLogFile()
        {
            if (this.logFileListener != null)
            {
                this.logFileListener.Flush();
                this.logFileListener.Close();

                // do not log anything after this -->logFileListener
                this.logFileListener.Dispose();
                this.logFileListener = null;
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread when queued by Open or WriteTraceLine, and synchronously
        /// from CreateNewLogFile. An existing file with the same name is deleted first. The new
        /// file is opened for writing with read sharing, so it can be viewed while the process
        /// runs. The header needs DNS and registry lookups and is built before traceLock is taken.
        /// Exceptions are only traced, leaving the logger buffering.
        /// </summary>
        [DebuggerStepThrough]
        private void InitializeLogging()
        {
            if (maximumFileSize == 0)
            {
                // Logging disabled.
                return;
            }

            try
            {
                this.RemoveCurrentLogFile();
                Stream fileStream = new FileStream(this.CurrentLogFile, FileMode.Create, FileAccess.Write, FileShare.Read);
                TextWriterTraceListener tmpListener = new TextWriterTraceListener(fileStream);
                string header = GenerateLogHeader();

                bool lockTaken = false;
                try
                {
                    // Installing the listener, writing the header and draining the buffer in one
                    // locked step keeps other threads' messages from landing before the header or
                    // inside the buffered text.
                    Monitor.Enter(this.traceLock, ref  lockTaken);
                    this.logFileListener = tmpListener;
                    this.WriteTraceLine(header, false);
                    if (this.cachedMessages != null)
                    {
                        string cached = this.cachedMessages.ToString();
                        // The buffer is emptied and dropped before it is written. If that write
                        // passes the size limit, rotation calls InitializeLogging again, which
                        // then finds no buffered text to repeat.
                        this.cachedMessages.Length = 0;
                        this.cachedMessages = null;
                        this.WriteTraceLine(cached, true);
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(this.traceLock);
                    }
                }
            }
            catch (Exception exception)
            {
                Trace.WriteLine("InitializeLogging: " + exception);
            }
        }

        /// <summary>
        /// Called only from WriteTraceLine with traceLock held, and does nothing before OpenFiles
        /// is set. The current time is written as the last line of the old file, then the old file
        /// is closed and older files are trimmed. A fresh timestamped name is chosen and the new
        /// file is initialized synchronously. The same time is repeated after the new header, so
        /// the two files can be matched up.
        /// </summary>
        [DebuggerStepThrough]
        private void CreateNewLogFile()
        {
            if (OpenFiles == false)
            {
                return;
            }

            try
            {
                // Before closing store the current time. 
                this.fileSize = 0;
                string now = ConvertDateTimeToString(DateTime.Now);
                // fileSize was zeroed just above, so this write cannot trigger another rotation.
                this.WriteTraceLine(now, false);

                this.FlushAndCloseLogFile();

                // CurrentLogFile still names the file just closed, so this purge keeps it while
                // trimming older ones.
                this.PurgePhysicalName();

                this.fileSize = 0;
                this.CurrentLogFile = Path.Combine(DirectoryHandler.ProcessLogDirectory, LogFileBaseName(this.physicalName));

                // Called directly, not queued, so the new file exists before this method returns;
                // it takes traceLock again re-entrantly.
                this.InitializeLogging();

                this.WriteTraceLine(now, false);
            }
            catch (Exception exception)
            {
                Trace.WriteLine("CheckLogfilename: " + exception);
            }
        }

        /// <summary>
        /// One-shot timer (AutoReset false) started during type initialization; PurgeLogfiles
        /// restarts it with a longer interval after each run.
        /// </summary>
        private static Timer PurgeTimer()
        {
            Timer timer = new Timer(3 * 60 * 1000); // 180 seconds
            timer.Elapsed += PurgeLogfiles;
            timer.AutoReset = false;
            timer.Enabled = true;

            return timer;
        }

        [DebuggerStepThrough]
        private void RemoveCurrentLogFile()
        {
            try
            {
                if (File.Exists(this.CurrentLogFile))
                {
                    File.Delete(this.CurrentLogFile);
                }
            }
            catch (Exception exception)
            {
                Trace.WriteLine("RemoveCurrentLogFile: " + exception.ToString());
            }
        }

        /// <summary>
        /// Builds the name from local time as yyyyMMdd-HHmmss, the process id padded to at least
        /// four digits, and the physical name. Example: process id 123 and name "Main" give a name
        /// ending in "-0123-Main.txt".
        /// </summary>
        [DebuggerStepThrough]
        private static string LogFileBaseName(string physicalName)
        {
            if (string.IsNullOrEmpty(physicalName))
            {
                throw new ArgumentNullException("physicalName");
            }

            DateTime dateTime = DateTime.Now;

            string path = dateTime.Year.ToString("D4") + dateTime.Month.ToString("D2") + dateTime.Day.ToString("D2") + "-" + dateTime.Hour.ToString("D2")
                          + dateTime.Minute.ToString("D2") + dateTime.Second.ToString("D2");

            Process process = Process.GetCurrentProcess();
            string result = string.Format(LogFileNamingPattern, path, process.Id.ToString("D4"), physicalName);
            process.Dispose();
            return result;
        }

        /// <summary>
        /// The header records the time, process id, app domain name and version, then the OS
        /// version, IP addresses and registry product data. It continues with user, machine, roles,
        /// thread id, runtime version, CPU count and session id, and ends with the Windows
        /// identity.
        /// </summary>
        [DebuggerStepThrough]
        private static string GenerateLogHeader()
        {
            Process process = Process.GetCurrentProcess();
            StringBuilder builder = new StringBuilder(800);
            builder.AppendFormat("{0} PID={1} {2} ({3})", ConvertDateTimeToString(DateTime.Now), process.Id.ToString("D4"), AppDomain.CurrentDomain.FriendlyName,
                                 GetApplicationVersion());

            process.Dispose();

            builder.AppendLine();
            builder.Append("- ");

            builder.Append(Environment.OSVersion.ToString()); // dependency! PlatformID.Win32NT

            GetIpAddresses(builder);
            builder.Append(GetRealOsVersion());

            builder.AppendLine();
            builder.AppendFormat("- User={0} {1} {2}{3} TID={4}; NET={5}; CPUs={6}; SID={7}", Environment.UserDomainName, Environment.UserName, Environment.MachineName,
                                 GetRoles(), OsSpecific.GetCurrentThreadId().ToString("D4"), Environment.Version, Environment.ProcessorCount.ToString(),
                                 OsSpecific.GetSessionId());

            
            builder.AppendLine();
            WindowsIdentity user = WindowsIdentity.GetCurrent();
            try
            {
                builder.AppendFormat("- {0}; O={1}; A={2}; I={3}", user.User, user.Owner.ToString(), user.AuthenticationType, user.ImpersonationLevel);
            }
            catch (NotImplementedException)
            {
                // Mono gives no security identifiers for the user and owner: the name stands in.
                builder.AppendFormat("- {0}; A={1}", user.Name, user.AuthenticationType);
            }

            return builder.ToString();
        }

        /// <summary>
        /// When the base directory path contains "SetupDirectory", the last write time of
        /// .svn\wc.db in the directory holding that segment is returned. Otherwise the file version
        /// of the executable named after the app domain in the base directory is used. If neither
        /// exists, the result is "???".
        /// </summary>
        [DebuggerStepThrough]
        private static string GetApplicationVersion()
        {
            string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            int index = baseDirectory.IndexOf("SetupDirectory", 0, StringComparison.Ordinal);
            if (index != -1)
            {
                string svnPath = baseDirectory.Substring(0, index) + ".svn\\wc.db";
                FileInfo fileInfo = new FileInfo(svnPath);
                if (fileInfo.Exists)
                {
                    return "SVN update: " + fileInfo.LastWriteTime.ToString();
                }
            }

            string path = baseDirectory + LogEngineUtility.GetAppDomainName() + ".exe";
            if (File.Exists(path))
            {
                return FileVersionInfo.GetVersionInfo(path).FileVersion;
            }

            return "???";
        }

        /// <summary>
        /// Appends each address DNS returns for the machine's own name, followed by a space. On
        /// failure, the exception message is appended instead, so the header is still produced.
        /// </summary>
        [DebuggerStepThrough]
        private static void GetIpAddresses(StringBuilder builder)
        {
            builder.Append(" IP=");
            try
            {
                IPAddress[] localIpAddresses = Dns.GetHostEntry(Environment.MachineName).AddressList;
                foreach (IPAddress ipAddress in localIpAddresses)
                {
                    builder.Append(ipAddress.ToString());
                    builder.Append(" ");
                }
            }
            catch (Exception exception)
            {
                builder.Append(exception.Message);
            }
        }

        /// <summary>
        /// Setting the principal policy affects the whole app domain, not only this call. If one
        /// role check throws, only a message naming that role is returned, without the roles found
        /// so far. Any other failure returns a message with the exception text.
        /// </summary>
        [DebuggerStepThrough]
        private static string GetRoles()
        {
            try
            {
                string output = string.Empty;

                AppDomain domain = Thread.GetDomain();
                domain.SetPrincipalPolicy(PrincipalPolicy.WindowsPrincipal);

                WindowsPrincipal currentPrincipal = (WindowsPrincipal)Thread.CurrentPrincipal;
                Array roleValues = Enum.GetValues(typeof(WindowsBuiltInRole));
                foreach (object role in roleValues)
                {
                    try
                    {
                        if (currentPrincipal.IsInRole((WindowsBuiltInRole)role))
                        {
                            output += role + " ";
                        }
                    }
                    catch
                    {
                        return string.Format("{0}: Could not obtain role.", role);
                    }
                }

                return "; Roles=" + output;
            }
            catch (Exception exception)
            {
                return string.Format("Could not roles: {0}", exception.Message);
            }
        }

        /// <summary>
        /// Missing ProductName or CurrentVersion show as "PN" or "CV". Any failure, including a
        /// missing key, yields an empty string, so the header is built regardless.
        /// </summary>
        [DebuggerStepThrough]
        private static string GetRealOsVersion()
        {
            string result = string.Empty;
            try
            {
                using (var baseKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion"))
                {
                    result = " (" + (string)baseKey.GetValue("ProductName", "PN") + " " + (string)baseKey.GetValue("CurrentVersion", "CV") + ", "
                             + (string)baseKey.GetValue("ReleaseId", string.Empty) + ")";
                }
            }
            catch (Exception)
            {
                // ignored 
            }

            return result;
        }

        /// <summary>
        /// Day first, 24-hour clock, milliseconds; in a .NET custom format "/" is the current
        /// culture's date separator.
        /// </summary>
        [DebuggerStepThrough]
        private static string ConvertDateTimeToString(DateTime dateTime)
        {
            return dateTime.ToString("dd/MM/yyyy HH:mm:ss.fff");
        }

        /// <summary>
        /// Empty files are deleted and the rest are sorted oldest first. The oldest Count -
        /// MaxNumberOfLogFiles files are then deleted, except the current file. Example: five
        /// non-empty files lose the two oldest, leaving three. Errors are traced, not thrown.
        /// </summary>
        [DebuggerStepThrough]
        private void PurgePhysicalName()
        {
            try
            {
                string pattern = string.Format(FileSearchingPattern, this.physicalName);
                DirectoryInfo directory = new DirectoryInfo(DirectoryHandler.ProcessLogDirectory);
                FileInfo[] files = directory.GetFiles(pattern);

                List<string> allFiles = new List<string>(files.Length);
                foreach (FileInfo file in files)
                {
                    if (file.Length > 0)
                    {
                        allFiles.Add(file.FullName);
                    }
                    else
                    {
                        try
                        {
                            File.Delete(file.FullName);
                        }
                        catch (Exception exception)
                        {
                            Trace.WriteLine("Delete empty: " + exception.ToString());
                        }
                    }
                }

                // Sorting is okay because date and running process-id are part of the name. Also the oldest process names are first.
                allFiles.Sort();

                // keep number of remaining files in MAX ... 1
                for (int ii = allFiles.Count - MaxNumberOfLogFiles, count = 0; count < ii; ++count)
                {
                    // do not delete the current file!
                    if (this.CurrentLogFile != allFiles[count])
                    {
                        File.Delete(allFiles[count]);
                    }
                }
            }
            catch (Exception exception)
            {
                Trace.WriteLine("PurgePhysicalName: " + exception.ToString());
            }
        }

        /// <summary>
        /// Covers every physical name in the directory, including other processes' files. Each
        /// non-empty file gets a key of the path text from its last hyphen, such as "-Main.txt",
        /// then ";" and the full path. Sorting groups keys by name, oldest path first. Walking
        /// backwards, the newest file in each group counts 0, and files counting three or more are
        /// deleted. The timer is restarted even if purging failed.
        /// </summary>
        [DebuggerStepThrough]
        private static void PurgeLogfiles(object source, ElapsedEventArgs e)
        {
            try
            {
                DirectoryInfo directory = new DirectoryInfo(DirectoryHandler.ProcessLogDirectory);
                string pattern = string.Format(FileSearchingPattern, "*-*");
                FileInfo[] files = directory.GetFiles(pattern);
                List<string> allFiles = new List<string>(files.Length);
                foreach (FileInfo file in files)
                {
                    string fileName = file.FullName;
                    if (file.Length > 0)
                    {
                        int index = fileName.LastIndexOf('-'); // sortable with process and date
                        allFiles.Add(fileName.Substring(index) + ";" + fileName);
                    }
                    else
                    {
                        try
                        {
                            File.Delete(fileName);
                        }
                        catch (Exception exception)
                        {
                            Trace.WriteLine("Delete empty: " + exception.ToString());
                        }
                    }
                }

                // Sorting is okay because date and running process-id are part of the name. Also the oldest process names are first.
                allFiles.Sort();

                // keep number of remaining files in MAX ... 1
                string lastLogname = string.Empty;
                int countFiles = 0;

                for (int ii = allFiles.Count - 1; ii >= 0; --ii)
                {
                    const string Separator = ";";
                     string[] splitted = allFiles[ii].Split(Separator.ToCharArray());
                    // Same key as the previous file: same name group, one file older.
                    if (splitted[0] == lastLogname)
                    {
                       ++countFiles;
                    }
                    else
                    {
                        countFiles = 0;
                        lastLogname = splitted[0];
                    }

                    if (countFiles >= MaxNumberOfLogFiles)
                    {
                        // delete file since it is not the primary log file.
                        try
                        {
                            File.Delete(splitted[1]);
                        }
                        catch (Exception exception)
                        {
                            Trace.WriteLine("Delete: " + exception.ToString());
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Trace.WriteLine("PurgeLogfiles: " + exception.ToString());
            }

            // 24 × 60 × 60 × 1000 / 2 = 43,200,000 ms, which is twelve hours.
            const int PurgeIntervallMSec = 24 * 60 * 60 * 1000 / 2; /* twice a day */
            purgeTimer.Interval = PurgeIntervallMSec;
            purgeTimer.Start();
        }
    }
}
