/*
 * Collects mobile-broadband usage for reporting and turns each finished connection into a numbered
 * XML file waiting to be sent. Events from the UI (the UI_ methods) and from the connection layer
 * (Connected, ConnectionChanged, UpdateCurrentUsage, Statistics, Disconnect, ConnectFailed) all
 * drive one shared session object, connectionWWAN, under lockReporting. Disconnected closes the
 * session: it adds the session to the in-memory Reporting object, records usage totals in the
 * profile, writes a ReportingToSend-N.xml snapshot and then starts a fresh Reporting object. Two
 * counters, persisted in the user registry under lockREG, mark the pending range of files, and
 * LookForReportingToSend passes that range to CallReportingWebService. LoadReporting must run
 * first, because it sets the file name, the flags and the counters that every later call reads.
 */
namespace Galrotro.ReportingManager
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Xml.Serialization;

    using Galrotro.Base.Contracts;
    using Galrotro.Common;
    using Galrotro.DataAccessor;
    using Galrotro.Data;
    using Galrotro.LogEngine;
    using Galrotro.Platform;
    using Galrotro.Serializer.Reporting;
    using AccountType = Galrotro.Data.AccountType;

    /// <summary>
    /// All state is static, so the whole process shares one open session and one accumulating
    /// report, and every caller sees the same counters.
    /// </summary>
    public static class ReportingManager
    {
        #region constants

        /// <summary>
        /// never sent reporting data were sent to VSRA
        /// </summary>
        private const string ReportingNotSent = "00000000000000";

        /// <summary>
        /// Used when the ReportingVSRADirectoryFileNumberLimit registry value is missing or cannot
        /// be converted.
        /// </summary>
        private const uint reportingVsraDirectoryFileNumberLimitDefault = 100;
        /// <summary>
        /// Shared by the user-profile files, the VSRA copies and Migrate94; the literal
        /// "ReportingToSend-*.xml" search patterns used elsewhere depend on this exact prefix.
        /// </summary>
        private const string reportingVsraFilenamePrefix = "ReportingToSend-";
        /// <summary>
        /// Resolved against FileSystem.TemplatesDirectory when WriteToSend validates the VSRA copy.
        /// </summary>
        private const string reportingVsraXmlSchemaFilename = "vf_mcd_vsra_xsd_2.1.xsd";
        /// <summary>
        /// Appended directly to the ApplicationData folder path, which is why it starts with a
        /// backslash.
        /// </summary>
        private const string reportingVsraDefaultDirectory = @"\Galrotro\Galrotro Mobile Broadband\VSRA";
        #endregion

        #region static fields

        /// <summary>
        /// When true, LookForReportingToSend returns at once and starts no send.
        /// </summary>
        private static bool byePassCall = false;
        /// <summary>
        /// Set from the registry value "Reporting" in LoadReporting; it decides whether
        /// Disconnected adds the session and writes a send file, and it is also passed into
        /// QualaliaPar.
        /// </summary>
        private static bool isReportingOn;

        /// <summary>
        /// true if reporting to VSRA is ON
        /// </summary>
        private static bool isReportingVsraOn;

        /// <summary>
        /// VSRA Directory on user's data harddisk
        /// </summary>
        private static string reportingVsraDirectory;

        /// <summary>
        /// Number of Files Limit in VSRA Directory
        /// </summary>
        private static uint reportingVsraDirectoryFileNumberLimit;

        /// <summary>
        /// Lower-cased registry value TEST; here it is only traced and exposed through TestKey.
        /// </summary>
        private static string testKey = string.Empty;
        /// <summary>
        /// The report being accumulated; WriteToSend replaces it with a new Reporting after each
        /// snapshot, so every file holds the data gathered since the previous one.
        /// </summary>
        private static Reporting reportingObject;
        /// <summary>
        /// Set in LoadReporting; both the lazy ReportingSettings getter and the parameterless
        /// SaveReportingSettings read it.
        /// </summary>
        private static string reportingFilename;

        /// <summary>
        /// Guards reportingObject, connectionWWAN and oldUp/oldDown, which timers and connection
        /// callbacks can reach from different threads.
        /// </summary>
        private static readonly object lockReporting = new object();
        /// <summary>
        /// Guards lastSentNumber and currentToSendNumber together with their registry copies, so
        /// memory and registry change in step.
        /// </summary>
        private static object lockREG = new object();
        /// <summary>
        /// Filled by CheckWanSIM and later handed to SetConnected, SetDevSIM and WanSimInReporting;
        /// they keep the values from the last successful check.
        /// </summary>
        private static WanDevice wan = null;
        private static SimCard currentSim = null;
        /// <summary>
        /// Last cumulative byte counts seen; reset to 0 when a connection starts or fails. A
        /// smaller new value is logged but still stored.
        /// </summary>
        private static long oldUp = 0;
        private static long oldDown = 0;
        private static string fromLiteToProf = string.Empty;
        private static string fromLite = string.Empty;
        /// <summary>
        /// The single open session; null means none. UI_ConnectingWWAN creates it and Disconnected
        /// sets it back to null after the session has been written.
        /// </summary>
        private static ReportingUsage.Connection connectionWWAN;
        /// <summary>
        /// Defaults to "0" when the registry holds nothing.
        /// </summary>
        private static string routeToMarket = string.Empty;
        /// <summary>
        /// Counts the LookForReportingToSend calls that pass the busy check; it drives the retry on
        /// every fifth call after an error.
        /// </summary>
        private static long callNumber;
        /// <summary>
        /// Files with index lastSentNumber+1 through currentToSendNumber are pending. For example,
        /// last=3 and current=6 means files 4, 5 and 6 still need sending.
        /// </summary>
        private static long lastSentNumber;
        private static long currentToSendNumber;
        /// <summary>
        /// Rebuilt on every InitializeReportingInfo call and passed into the report's info section.
        /// </summary>
        private static Reporting.QualaliaPar ip;
        /// <summary>
        /// Taken once when the type is initialized and used for every file path built here.
        /// </summary>
        private static IFileSystemData fileSystem = EnvironmentData.GetInstance().FileSystem;
        /// <summary>
        /// The most recent send attempt; null until the first one. Its Done and Result values
        /// govern when LookForReportingToSend may start another send.
        /// </summary>
        private static CallReportingWebService callReportingWebService;
        /// <summary>
        /// Captured in LoadReporting from the OPCO and SMS settings; InitializeReportingInfo turns
        /// them into the active feature set.
        /// </summary>
        private static bool isWlanAllowed;
        private static bool isSmsAllowed;
        private static bool isDialUp;
        private static Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.ReportingManager);
        /// <summary>
        /// A reason noted by Disconnect or ConnectFailed; Disconnected uses it in place of a
        /// different incoming reason. Connected resets it to UnknownCause.
        /// </summary>
        private static L0DisconnectReason oldDiscoReason = L0DisconnectReason.UnknownCause;
        /// <summary>
        /// Lets UpdateCurrentUsage and Statistics log a missing session only once; Connected and
        /// ConnectFailed re-arm it.
        /// </summary>
        private static bool logError = true;
        #endregion

        #region static properties
        internal static Logger Logger
        {
            get { return logger; }
        }
        internal static bool IsReportingOn
        {
            get { return isReportingOn; }
        }

        /// <summary>
        /// Is reporting to VSRA on
        /// </summary>
        private static bool IsReportingVsraOn
        {
            get { return isReportingVsraOn; }
        }
        /// <summary>
        /// Directory full name where reporting data will be stored for VSRA, null if none
        /// </summary>
        private static string ReportingVsraDirectory
        {
            get { return reportingVsraDirectory; }
        }

        internal static bool ByePassCall
        {
            get { return byePassCall; }
            set { byePassCall = value; }
        }

        internal static string TestKey
        {
            get { return testKey; }
        }

        /// <summary>
        /// gets the file system object
        /// </summary>
        internal static IFileSystemData FileSystem
        {
            get { return fileSystem; }
        }
        /// <summary>
        /// Read by FixDisconnectReason: while false, Shutdown reasons are rewritten as Exit.
        /// </summary>
        public static bool WindowsShutDown { get; set; }
        #endregion

        /// <summary>
        /// gets the current reportingS object from file (in memory or if null from file)
        /// </summary>
        public static Reporting ReportingSettings
        {
            get
            {
                // Loads from reportingFilename only when no object is in memory; before
                // LoadReporting has set the file name, that name is null.
                lock (lockReporting)
                {
                    if (reportingObject == null)
                    {
                        //reporting is not running 
                        reportingObject = ReadReporting(reportingFilename);
                    }
                    //reporting is already running
                    return reportingObject;
                }
            }
        }
        #region public methods

        // <summary>
        /// The load reporting.
        /// </summary>
        public static void LoadReporting()
        {
            // Reads every registry-based setting, restores the counters, checks that the pending
            // files are consistent and, in a RunTimeAssisted start, writes an info-only send file;
            // any exception is traced and swallowed, so state can end up only partly set.
            using (var tracer = new Tracer(String.Format("*REP* Caller={0}", StackHandler.GetCaller())))
            {
                try
                {
                    // The file name must be set before ReportingSettings is read, because the
                    // getter loads from it when no object exists.
                    reportingFilename = fileSystem.ReportingFileName;
                    reportingObject = ReportingSettings;

                    // On, if nothing has been set in the registry 
                    switch (RegistryData.ReadMisaliaRegistry(RegistryData.Where.MisaliaGlobal, "Reporting").ToLowerInvariant())
                    {
                        case "on":
                        case "true":
                            isReportingOn = true;
                            break;
                        case "off":
                        case "false":
                            isReportingOn = false;
                            break;
                        default:
                            tracer.WriteErrorLine(@"HKEY_LOCAL_MACHINE\SOFTWARE\Galrotro\MISALIA:Reporting not set!");
                            isReportingOn = true;
                            break;
                    }

                    // VSRA reporting is on only when the value is "on" in any letter case; unlike
                    // "Reporting", the value "true" is not accepted here.
                    switch (RegistryData.ReadMisaliaRegistry(RegistryData.Where.MisaliaGlobal, "ReportingVSRA").ToLowerInvariant())
                    {
                        case "on":
                            isReportingVsraOn = true;
                            break;
                        case "off":
                            isReportingVsraOn = false;
                            break;
                        default:
                            isReportingVsraOn = false;
                            break;
                    }

                    #region  VSRA
                    // If creating the directory fails, VSRA is turned off, but the rest of the
                    // block still runs.
                    if (isReportingVsraOn)
                    {
                        // VSRA Directory
                        reportingVsraDirectory = RegistryData.ReadMisaliaRegistry(RegistryData.Where.MisaliaGlobal, "ReportingVSRADirectory");
                        // VSRA Directory  does not exist.  Create it.
                        if (string.IsNullOrEmpty(reportingVsraDirectory))
                        {
                            string directoryReportingVsra = string.Empty;
                            try
                            {
                                // The default is the per-user ApplicationData folder plus the
                                // fixed relative path above.
                                directoryReportingVsra = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + reportingVsraDefaultDirectory;
                                Directory.CreateDirectory(directoryReportingVsra);
                                reportingVsraDirectory = directoryReportingVsra;
                            }
                            catch
                            {
                                tracer.WriteErrorLine("Couldn't create new default directory " + directoryReportingVsra + " for VSRA reporting data.");
                                isReportingVsraOn = false;
                            }
                        }
                        //this will work even if not exist
                        string reportingVsraDirectoryExpanded = string.Empty;
                        IFileSystemData iFileSystemData = EnvironmentData.GetInstance().FileSystem;
                        // When expansion reports failure, the registry value is used unchanged as
                        // the directory.
                        var done = iFileSystemData.SpecialFolder(reportingVsraDirectory, ref reportingVsraDirectoryExpanded);
                        if (done)
                            reportingVsraDirectory = reportingVsraDirectoryExpanded;

                        // VSRA Directory  does not exist.  Create it.
                        if (!Directory.Exists(reportingVsraDirectory))
                        {
                            try
                            {
                                Directory.CreateDirectory(reportingVsraDirectory);
                            }
                            catch
                            {
                                tracer.WriteErrorLine("Couldn't create new directory "+reportingVsraDirectory+" for VSRA reporting data.");
                                isReportingVsraOn = false;
                            }
                        }

                        // Convert.ToUInt16 throws on text that is not a number or lies outside 0
                        // to 65535, and the catch then uses the default. For example, "250" gives
                        // 250, while "abc" or "70000" give 100.
                        string reportingVsraDirectoryFileNumberLimitS = RegistryData.ReadMisaliaRegistry(RegistryData.Where.MisaliaGlobal, "ReportingVSRADirectoryFileNumberLimit");
                        if (!string.IsNullOrEmpty(reportingVsraDirectoryFileNumberLimitS))
                        {
                            try
                            {
                                reportingVsraDirectoryFileNumberLimit = Convert.ToUInt16(reportingVsraDirectoryFileNumberLimitS);
                            }
                            catch
                            {
                                reportingVsraDirectoryFileNumberLimit = reportingVsraDirectoryFileNumberLimitDefault;
                            }
                        }
                        else
                            reportingVsraDirectoryFileNumberLimit = reportingVsraDirectoryFileNumberLimitDefault; //defaults
                    }
                    #endregion
                    // Upgrading Galrotro Mobile Connect Lite (version until 7.0) to Professional version (version 7.0 and greater)
                    fromLiteToProf = RegistryData.ReadMisaliaRegistry(RegistryData.Where.MisaliaGlobal, "VF_UpgradedFromLiteToProfessionalVersionNumber");
                    // Empty or null becomes string.Empty, so QualaliaPar never receives null.
                    if (String.IsNullOrEmpty(fromLiteToProf))
                    {
                        fromLiteToProf = string.Empty;
                    }

                    // From Galrotro Mobile Connect Lite version 7.0 and greater
                    fromLite = RegistryData.ReadMisaliaRegistry(RegistryData.Where.MisaliaGlobal, "VF_UpgradedFromLiteVersionNumber");
                    if (String.IsNullOrEmpty(fromLite))
                    {
                        fromLite = string.Empty;
                    }

                    // Stored as text and passed to QualaliaPar; an empty value becomes "0".
                    routeToMarket = RegistryData.ReadMisaliaRegistry(RegistryData.Where.MisaliaGlobal, "RouteToMarket");
                    if (String.IsNullOrEmpty(routeToMarket))
                    {
                        routeToMarket = "0";
                    }

                    testKey = RegistryData.ReadMisaliaRegistry(RegistryData.Where.MisaliaUser, "TEST").ToLowerInvariant();
                    // A missing registry value reads as 0, so on a first run both counters are 0
                    // and nothing is pending.
                    lastSentNumber = ReadRegValue("ReportingLastSentNumber");
                    currentToSendNumber = ReadRegValue("ReportingCurrentToSendNumber");
                    // A lower bound above the upper bound cannot describe a valid range, so both
                    // counters are reset and all pending files are deleted, along with
                    // ReportingLastSent.xml.
                    if (lastSentNumber > currentToSendNumber)
                    {
                        tracer.WriteErrorLine("Reset LastSentNumber="+lastSentNumber+";CurrentToSendNumber="+currentToSendNumber);
                        InitReportingCounters(tracer,true);
                    }
                    // These flags must be read before InitializeReportingInfo, which builds the
                    // active feature set from them.
                    isWlanAllowed = OpcoSettings.Profile.Features.WLAN;
                    isSmsAllowed = SmsSettings.SmsAllowed;
                    isDialUp = OpcoSettings.Profile.Features.DialUp;
                    tracer.WriteTraceLine("Wlan="+FormatHandler.TF(isWlanAllowed)+";SMS="+FormatHandler.TF(isSmsAllowed)+";DialUp="+FormatHandler.TF(isDialUp));

                    InitializeReportingInfo(tracer);

                    // Initialize NetworkAvailables collection
                    reportingObject.ReportingUsage.NetworkAvailables.List.Clear();

                    // On a RunTimeAssisted start, the sent timestamp is reset, files from the old
                    // folder are migrated, and every index in the pending range is checked; the
                    // first missing file resets the counters and deletes all pending files.
                    if (EnvironmentData.GetInstance().Product.Started == SetupType.RunTimeAssisted)
                    {
                        ReportingSent = ReportingNotSent;
                        Migrate94(tracer);
                        for (long idx = lastSentNumber + 1; idx <= currentToSendNumber; idx++)
                        {
                            string toSendFilename = ToSendFilename(idx);
                            if (!File.Exists(toSendFilename))
                            {
                                tracer.WriteErrorLine(toSendFilename + " is missing");
                                InitReportingCounters(tracer, true);
                                break;
                            }
                        }
                        // With ReportingUsage null, WriteToSend skips its cleanup and writes a
                        // file with only the info part; it then replaces the object, so usage
                        // collection starts fresh.
                        reportingObject.ReportingUsage = null;

                        WriteToSend(tracer);
                        Diagnostic.WriteEnvironmentData();
                    }
                    else if (currentToSendNumber == lastSentNumber)
                    {
                        if (lastSentNumber > 5000)
                            InitReportingCounters(tracer, false);
                    }

                    tracer.WriteTraceLine("Reporting="+isReportingOn+";LastSentNumber="+lastSentNumber+";CurrentToSendNumber="+currentToSendNumber+";ReportingSent="+ReportingSent+"**"+testKey);
                }
                catch (Exception e)
                {
                    tracer.WriteErrorLine(e);
                    // ignored
                }
            }

        }

        // <summary>
        /// Save the reporting
        /// </summary>
        /// <param name="globalSettings">
        /// The global settings.
        /// </param>
        /// <param name="windowsShutDown">
        /// The windows Shut Down.
        /// </param>
        public static void SaveReporting(IL0GlobalSettings globalSettings, bool windowsShutDown)
        {
            // Closes any open session with an Exit or Shutdown reason, persists the counters and
            // writes the accumulated report to reportingFilename.
            using (var tracer = new Tracer(String.Format("*REP* Caller={0};WindowsShutDown={1}",StackHandler.GetCaller(),windowsShutDown)))
            {
                try
                {
                    // Subscribers run before the open session is closed, so they still see it.
                    var handler = SaveReportingEvent;
                    if (handler != null)
                        handler(null, new EventArgs());

                    // For example, windowsShutDown true with a Connected session passes
                    // Shutdown|ConnectedArgs; FixDisconnectReason turns that into
                    // Exit|ConnectedArgs unless the WindowsShutDown property is true.
                    L0DisconnectReason reason = L0DisconnectReason.Exit;
                    if (windowsShutDown)
                        reason = L0DisconnectReason.Shutdown;

                    // With no open session, Disconnected is not called and no send file is
                    // written.
                    if (connectionWWAN != null)
                        if ((connectionWWAN.State == ReportingUsage.ConnectionState.Connected) || (connectionWWAN.State == ReportingUsage.ConnectionState.UI_Connected))
                            Disconnected(reason | L0DisconnectReason.ConnectedArgs, String.Empty);
                        else
                            Disconnected(reason | L0DisconnectReason.ConnectingArgs, String.Empty);

                    RegistryData.WriteVfUser("ReportingLastSentNumber", lastSentNumber.ToString());
                    RegistryData.WriteVfUser("ReportingCurrentToSendNumber", currentToSendNumber.ToString());
                    tracer.WriteTraceLine("Last="+lastSentNumber+";Current="+currentToSendNumber);

                    // ReportingInfoType is refreshed from the registry just before the report is
                    // saved.
                    reportingObject.Intern.PropReportingInfoType.Val = RegistryData.ReadMisaliaRegistry(RegistryData.Where.MisaliaGlobal, "ReportingInfoType");
                    SaveReportingSettings();
                }
                catch (Exception e)
                {
                    tracer.WriteErrorLine(e);
                    // ignored
                }
            }
        }
        #endregion

        #region last reporting sent
        /// <summary>
        /// Timestamp of data last sent to VSRA
        /// </summary>
        internal static string ReportingSent
        {
            private get
            {
                // Reads the user registry value "ReportingSent" and returns ReportingNotSent when
                // that value is empty; the setter writes straight back to the same key.
                string reportingSentLoc = RegistryData.ReadMisaliaRegistry(RegistryData.Where.MisaliaUser, "ReportingSent", false);
                if (string.IsNullOrEmpty(reportingSentLoc))
                    reportingSentLoc = ReportingManager.ReportingNotSent;
                return reportingSentLoc;
            }
            set { RegistryData.WriteVfUser("ReportingSent", value); }

        }
        #endregion

        #region ...
        /// <summary>
        /// Each read advances the upper bound by one and persists it, so read it exactly once per
        /// file written. For example, a current value of 6 returns 7 and leaves 7 in the registry.
        /// </summary>
        private static long NextToSendNumber
        {
            get
            {
                lock (lockREG)
                {
                    currentToSendNumber++;
                    RegistryData.WriteVfUser("ReportingCurrentToSendNumber", currentToSendNumber.ToString());
                    return currentToSendNumber;
                }
            }
        }
        /// <summary>
        /// Advances the lower bound of the pending range by one and writes it to the registry under
        /// the same lock as the upper bound.
        /// </summary>
        internal static void IncrementLastSent()
        {
            lock (lockREG)
            {
                lastSentNumber++;
                RegistryData.WriteVfUser("ReportingLastSentNumber", lastSentNumber.ToString());
            }
        }
        /// <summary>
        /// Copies both counters under one lock so callers get a consistent pair, and writes both
        /// back to the registry again.
        /// </summary>
        private static void GetCurrentGetLast(out long current, out long last)
        {
            lock (lockREG)
            {
                current = currentToSendNumber;
                last = lastSentNumber;
                // Just in case 
                RegistryData.WriteVfUser("ReportingCurrentToSendNumber", currentToSendNumber.ToString());
                RegistryData.WriteVfUser("ReportingLastSentNumber", lastSentNumber.ToString());
            }
        }
        /// <summary>
        /// Are there data to send back to VSRA, and send them
        /// </summary>
        public static void LookForReportingToSend()
        {
            // Starts at most one send at a time, and only when files are pending; a send still
            // running causes a return before callNumber is counted.
            if (byePassCall)
                return;

            if (callReportingWebService != null)
                if (!callReportingWebService.Done)
                    return;

            try
            {
                // For example, after a failed send (Result not 0), calls numbered 7, 8 and 9
                // return here and call 10 goes on.
                callNumber++;
                // after an error, retry only every fifth call
                if (callReportingWebService != null)
                    if ((callReportingWebService.Result != 0) && (callNumber % 5 != 0))
                        return;
                long last, current;
                GetCurrentGetLast(out current, out last);
                // A new CallReportingWebService object is created for each attempt and given the
                // pending range (last, current].
                if (last < current)
                {
                    Logger.Log(TraceLevel.Verbose, "LookForReportingToSend: LastSent=" + last.ToString() + ";CurrentToSend=" + current.ToString() + ";ReportingSent=" + ReportingSent);
                    callReportingWebService = new CallReportingWebService();
                    callReportingWebService.SendReportingData(last, current);
                }

            }
            catch (Exception e)
            {
                Logger.Log(TraceLevel.Error, e, "LookForReportingToSend");
            }
        }
        #endregion
        #region connection from UI

        #region TESTS
        /// <summary>
        /// Only one session may be open at a time. A second call logs and keeps the existing
        /// session. Connecting is published only when startQualaliaPrograms is true.
        /// </summary>
        public static void UI_ConnectingWWAN(DateTime started, long tickCount, bool startQualaliaPrograms)
        {
            if (connectionWWAN != null)
            {
                Logger.Log(TraceLevel.Error, "*REP* UI_ConnectingWWAN, connection open!"+StackHandler.GetCaller()+Environment.NewLine+connectionWWAN);
                return; // connection shall be null
            }
            // The start time and tick count given here become the session's start.
            connectionWWAN = new ReportingUsage.Connection(started, tickCount);
            if (startQualaliaPrograms)
                Customization.Publisher.Publish(L0Hotspot.Connecting, String.Empty, connectionWWAN);
        }
        /// <summary>
        /// If no session exists, one is created with publishing enabled, so connectionWWAN is never
        /// null when UI_Connected is reached.
        /// </summary>
        public static void UI_Connected()
        {
            if (connectionWWAN == null)
            {
                Logger.Log(TraceLevel.Warning, "*REP* UI_Connected, no connection to report created ! Trying to create ..."+StackHandler.GetCaller());
                UI_ConnectingWWAN(DateTime.Now, TickProvider.GetTickCount(), true);
            }
            connectionWWAN.UI_Connected();
        }
        /// <summary>
        /// Only stamps the disconnecting time on the session; the session stays open until
        /// Disconnected clears it.
        /// </summary>
        public static void UI_Disconnecting(bool startQualaliaPrograms)
        {
            if (connectionWWAN == null)
            {
                Logger.Log(TraceLevel.Error, "*REP* UI_Disconnecting, no connection!"+StackHandler.GetCaller());
                return; // nothing to do
            }
            var now = DateTime.Now;
            var tickCount = TickProvider.GetTickCount();
            connectionWWAN.UI_Disconnecting(now, tickCount);
            if (startQualaliaPrograms)
                Customization.Publisher.Publish(L0Hotspot.Disconnecting, String.Empty, connectionWWAN);
        }
        /// <summary>
        /// Stamps the disconnected time without closing the session; only Disconnected sets
        /// connectionWWAN back to null.
        /// </summary>
        public static void UI_Disconnected()
        {
            if (connectionWWAN == null)
            {
                Logger.Log(TraceLevel.Info, "*REP* UI_Disconnected, no connection!");
                return; // nothing to do
            }
            var now = DateTime.Now;
            var tickCount = TickProvider.GetTickCount();
            connectionWWAN.UI_Disconnected(now, tickCount);
        }

        #endregion
        #endregion

        #region connection from L0
        #region connect failed
        /// <summary>
        /// Turns a failed connect into a complete session: it makes sure a session exists with at
        /// least one event, moves it through the UI states to disconnected, and then hands it to
        /// Disconnected to be written.
        /// </summary>
        public static void ConnectFailed(
            L0DisconnectReason reason,
            string errorCode,
            ConnectionType bearer, bool roaming, int networkId,
            string lac, string cell)
        {
            // A null lac or cell is rejected later by CheckLacCell, also with
            // ArgumentNullException.
            if (errorCode == null) throw new ArgumentNullException("errorCode");

            logError = true;
            CheckLacCell(ref lac, ref cell);
            Tracer tracer = new Tracer(String.Format("*REP* B={0};R={1};N={2};E={3}|{4};Loc={5}/{6};Caller={7}", bearer, roaming, networkId, reason, errorCode, lac, cell,StackHandler.GetCaller()));
            try
            {
                // The fixed reason is stored in oldDiscoReason, so the Disconnected call at the
                // end reports this reason.
                reason = FixDisconnectReason(reason);
                oldDiscoReason = reason;
                // used for LI add-on
                Customization.Publisher.Publish(L0Hotspot.ConnectionFailed, reason.ToString(), reason.ToString());

                #region Some checks
                // Without a current device and SIM, the method returns and leaves any open session
                // as it is.
                if (! CheckWanSIM(tracer))
                    return;

                InitializeReportingInfo(tracer);
                #endregion
                #region lock and init
                lock (lockReporting)
                {
                    oldUp = 0;
                    oldDown = 0;
                    if (connectionWWAN == null)
                    {
                        // The session is created without publishing Connecting, because the
                        // publish argument is false.
                        UI_ConnectingWWAN(DateTime.Now, TickProvider.GetTickCount(),false);
                    }
                    ReportingUsage.ConnectionState connectionState = connectionWWAN.State;
                    // if connection establish while connecting
                    // should not happen
                    if (connectionState == ReportingUsage.ConnectionState.UI_Connecting)
                        connectionWWAN.SetConnected(wan, currentSim, MisaliaSettings.Profile.Gui.CurrentAccount, APN());
                    // in case of an error, we have to add a fake connection event
                    if (connectionWWAN.EvList.EventList.Count == 0)
                    {
                        // A placeholder event with zero counters; LAC and Cell become
                        // Reporting.NotAvailable when the OPCO settings do not allow reporting
                        // them.
                        var ev = new ReportingUsage.ConnectionEvent(0, networkId, false, bearer, 0, 0, lac, cell);
                        if (!OpcoSettings.Profile.ReportingData.LAC)
                            ev.LAC = Reporting.NotAvailable;
                        if (!OpcoSettings.Profile.ReportingData.Cell)
                            ev.Cell = Reporting.NotAvailable;
                        connectionWWAN.AddConnectionEvent(ev);
                    }
                    // set the wan sim
                    connectionWWAN.SetDevSIM(wan, currentSim, MisaliaSettings.Profile.Gui.CurrentAccount, APN());
                    
                    tracer.WriteTraceLine("State="+connectionState+";Con="+connectionWWAN);
                    // The switch uses the state captured before SetConnected, and walks the
                    // session through the UI steps it has not yet been through. For example,
                    // UI_Connecting goes through UI_Connected, UI_Disconnecting and
                    // UI_Disconnected in turn.
                    switch (connectionState)
                    {
                        case ReportingUsage.ConnectionState.UI_Connecting:
                            // the connect process fails ?
                            UI_Connected();
                            UI_Disconnecting(false);
                            UI_Disconnected();
                            break;
                        case ReportingUsage.ConnectionState.Connected:
                        case ReportingUsage.ConnectionState.UI_Connected:
                            UI_Disconnecting(true);
                            UI_Disconnected();
                            break;
                        case ReportingUsage.ConnectionState.UI_Disconnecting: // should not happen
                            UI_Disconnected();
                            break;
                        case ReportingUsage.ConnectionState.UI_Disconnected:
                            // should not happen
                            break;
                        case ReportingUsage.ConnectionState.Disconnected: // should not happen
                            break;
                    }
                    tracer.WriteTraceLine(connectionWWAN);
                }
                #endregion

                WanSimInReporting(tracer);
                // Called outside the lock, because Disconnected takes lockReporting itself.
                Disconnected(reason, errorCode);

            }
            catch (Exception e)
            {
                tracer.WriteErrorLine(e);
                // ignored
            }
            finally
            {
                tracer.Dispose();
            }
        }
        #endregion

        #region Connected

        /// <summary>
        /// Marks a successful connect: it records the last used connection in the registry, makes
        /// sure a session exists, attaches the device, SIM and APN, and adds the first connection
        /// event.
        /// </summary>
        public static void Connected(ConnectionType bearer,
                              bool isRoaming,
                              int networkId,
                              string lac, string cell)
        {
            logError = true;
            // Clears any reason left from an earlier disconnect, so it cannot override a later
            // one.
            oldDiscoReason = L0DisconnectReason.UnknownCause;

            CheckLacCell(ref lac, ref cell);

            Tracer tracer = new Tracer(String.Format("*REP* B={0};R={1};N={2};Loc={3}/{4};Caller={5}", bearer, isRoaming, networkId, lac, cell, StackHandler.GetCaller()));
            try
            {
                // Published before the checks, with the current session, which is null when the UI
                // has not opened one.
                Customization.Publisher.Publish(L0Hotspot.Connected, String.Empty, connectionWWAN);
                #region Some checks
                if (! CheckWanSIM(tracer))
                    return;
                #endregion
                // A new event starts with zero duration and zero byte counts; UpdateCurrentUsage
                // and Statistics fill it later.
                var ev = new ReportingUsage.ConnectionEvent(
                    0,
                    networkId,
                    isRoaming,
                    bearer,
                    0,
                    0,
                    lac,
                    cell);
                #region init reporting

                InitializeReportingInfo(tracer);
                
                // The registry gets the real APN, while the report gets APN(), which becomes
                // NotAvailable when the OPCO settings do not allow the APN to be reported.
                var apn = CurrentAPN();
                RegistryData.WriteLastRecentlyUsedConnection(currentSim.IMSI, apn, ev.NetworkId.ToString(), ev.IsRoaming, bearer, BearerName(bearer, OpcoSettings.Profile));
                var connected = DateTime.Now;
                // Disconnected clears this timestamp again by writing an empty string.
                RegistryData.WriteLastRecentlyUsedConnected(connected.ToString("yyyyMMddHHmmss"));
                apn = APN();
                #endregion
                lock (lockReporting) // locked since the 'up/down-Timer' in 'frmMain' could access this part as well
                {

                    oldUp = 0;
                    oldDown = 0;
                    // When the UI opened no session, one is created and moved to UI_Connected
                    // here, with nothing published.
                    if (connectionWWAN == null)
                    {
                        UI_ConnectingWWAN(DateTime.Now, TickProvider.GetTickCount(), false);
                        UI_Connected();
                    }

                    connectionWWAN.SetConnected(wan, currentSim, MisaliaSettings.Profile.Gui.CurrentAccount, apn);
                    WanSimInReporting(tracer);

                    // The event is added after SetConnected, so it belongs to the session that has
                    // just been set up.
                    connectionWWAN.AddConnectionEvent(ev);
                }
            }
            catch (Exception e)
            {
                tracer.WriteErrorLine(e);
                // ignored
            }
            finally
            {
                tracer.Dispose();
            }
        }
        #endregion
        #region usage data

        /// <summary>
        /// Takes cumulative byte totals for the current session and updates the last event with the
        /// current bearer, the time since connect and these totals. Negative values are dropped,
        /// while values smaller than the previous ones are logged and still used.
        /// </summary>
        public static void UpdateCurrentUsage(long down, long up)
        {
            lock (lockReporting)
            {
                if (connectionWWAN == null)
                {
                    if (logError)
                    {
                        Logger.Log(TraceLevel.Error, "*REP* UpdateCurrentUsage Down=" + down.ToString() + ";Up=" + up.ToString()+";connection is null! Caller="+StackHandler.GetCaller());
                        logError = false;
                    }
                    return; 
                }
                // Down and Up should be greater than 0
                if ((down < 0) || (up < 0))
                {
                    Logger.Log(TraceLevel.Error, "*REP* UpdateCurrentUsage Down=" + down.ToString() + ";Up=" + up.ToString()+"! Caller="+StackHandler.GetCaller());
                    return;
                }
                // down And up should be greater the last ones
                if ((down < oldDown) || (up < oldUp))
                    Logger.Log(TraceLevel.Error, "*REP* UpdateCurrentUsage Down=" + down.ToString() + ";Up=" + up.ToString() + " less old values! Caller="+StackHandler.GetCaller());

                oldUp = up;
                oldDown = down;

                var duration = connectionWWAN.TimeSinceConnected;
                connectionWWAN.EvList.Update(connectionWWAN.CurrentBearer, duration, down, up);
            }
        }
        #endregion
        #region connection changed (LTE, ...)

        /// <summary>
        /// Handles a bearer or location change. It first brings the last event up to date; if only
        /// the bearer changed within the same session leg and location, it raises the current
        /// bearer in place, and otherwise it starts a new event. The new bearer is written to the
        /// registry even when no session exists.
        /// </summary>
        public static void ConnectionChanged(ConnectionType bearer, string lac, string cell, long down, long up)
        {
            CheckLacCell(ref lac, ref cell);

            Tracer tracer = new Tracer(String.Format("*REP* B={0};Loc={1}|{2};Down|Up:{3}|{4}",bearer,lac,cell,down,up));
            try
            {
                RegistryData.WriteLastRecentlyUsedBearer(bearer, BearerName(bearer, OpcoSettings.Profile));
                lock (lockReporting)
                {
                    #region Some checks
                    if (connectionWWAN == null)
                    {
                        tracer.WriteErrorLine("connection is null!");
                        return;
                    }

                    // should be greater or equals the last ones
                    if ((down < oldDown) || (up < oldUp))
                    {
                        tracer.WriteErrorLine("less old values!");
                    }
                    oldUp = up;
                    oldDown = down;
                    #endregion
                    #region update current connection and test the connection event pair difference
                    var duration = connectionWWAN.TimeSinceConnected;
                    connectionWWAN.EvList.Update(connectionWWAN.CurrentBearer, duration, down, up);

                    // Holds the new bearer with the session's network and roaming values; its LAC
                    // and Cell are what the comparisons below use.
                    var ev = new ReportingUsage.ConnectionEvent(0, connectionWWAN.CurrentNetworkId, connectionWWAN.CurrentIsRoaming, bearer, 0, 0, lac, cell);

                    // nothing changed, we should'nt come here ever
                    if ((connectionWWAN.CurrentBearer == bearer) && (connectionWWAN.CurrentLAC == ev.LAC) && (connectionWWAN.CurrentCellId == ev.Cell))
                    {
                        tracer.WriteTraceLine("Bearer|LAC|Cell not changed! "+connectionWWAN);
                        return;
                    }
                    // For example, HSDPA to HSUPA in the same cell is G3 to G3, so
                    // HighestBearer(G3, HSUPA, HSDPA) makes HSUPA the bearer of the existing event
                    // and no new event is added.
                    var old = GetSessionLeg(connectionWWAN.CurrentBearer);
                    var current = GetSessionLeg(bearer);
                    // here the events have been changed
                    if ((old == current) && (connectionWWAN.CurrentLAC == ev.LAC) && (connectionWWAN.CurrentCellId == ev.Cell)) 
                    {
                        connectionWWAN.CurrentBearer = HighestBearer(current, bearer, connectionWWAN.CurrentBearer);
                        tracer.WriteTraceLine("Best "+old+": "+connectionWWAN.CurrentBearer);
                        connectionWWAN.EvList.LastConnectionEvent().CurrentBearer=connectionWWAN.CurrentBearer;
                    }
                    else
                    {
                        string changes = String.Empty;
                        if (old != current)
                            changes += " -LEG " + old + "->" + current;
                        if (connectionWWAN.CurrentLAC != ev.LAC)
                            changes += " -LAC " + connectionWWAN.CurrentLAC + "->" + ev.LAC;
                        if (connectionWWAN.CurrentCellId != ev.Cell)
                            changes += " -CELL " + connectionWWAN.CurrentCellId + "->" + ev.Cell;
                        
                        // Marks where the new event begins; Statistics subtracts LastDown and
                        // LastUp, and Disconnected subtracts LastDuration, to get per-event
                        // values.
                        connectionWWAN.LastDuration = duration;
                        connectionWWAN.LastDown = down;
                        connectionWWAN.LastUp = up;

                        connectionWWAN.AddConnectionEvent(ev);
                        tracer.WriteTraceLine(changes + Environment.NewLine + connectionWWAN);
                    }
                    #endregion
                }
            }
            catch (Exception e)
            {
                tracer.WriteErrorLine(e);
                // ignored
            }
            finally
            {
                tracer.Dispose();
            }
        }
        /// <summary>
        /// Ends the current event and starts a new one with the same bearer, network and location,
        /// so the usage is split at this point in time.
        /// </summary>
        public static void ConnectionChanged(long down, long up)
        {
            Tracer tracer = new Tracer(String.Format("*REP* Down={0};Up={1}", down, up));
            try
            {
                lock (lockReporting)
                {
                    #region Some checks
                    if (connectionWWAN == null)
                    {
                        tracer.WriteErrorLine("connection is null!");
                        return;
                    }

                    // should be greater or equals the last ones
                    if ((down < oldDown) || (up < oldUp))
                    {
                        tracer.WriteErrorLine("less old values!");
                    }
                    oldUp = up;
                    oldDown = down;
                    #endregion
                    #region update current connection and test the connection event pair difference
                    var duration = connectionWWAN.TimeSinceConnected;
                    connectionWWAN.EvList.Update(connectionWWAN.CurrentBearer, duration, down, up);

                    var ev = new ReportingUsage.ConnectionEvent(0, connectionWWAN.CurrentNetworkId, connectionWWAN.CurrentIsRoaming, connectionWWAN.CurrentBearer, 0, 0, connectionWWAN.CurrentLAC, connectionWWAN.CurrentCellId);

                    connectionWWAN.LastDuration = duration;
                    connectionWWAN.LastDown = down;
                    connectionWWAN.LastUp = up;

                    connectionWWAN.AddConnectionEvent(ev);
                    tracer.WriteTraceLine("interval changed. " + connectionWWAN);
                    #endregion
                }
            }
            catch (Exception e)
            {
                tracer.WriteErrorLine(e);
                // ignored
            }
            finally
            {
                tracer.Dispose();
            }
        }

        /// <summary>
        /// Fills the last event with per-event values taken from cumulative statistics. For
        /// example, Rx.Load 5000 with LastDown 1200 gives Down 3800. The bearer reported by the
        /// statistics also becomes the session's current bearer.
        /// </summary>
        public static void Statistics(ReportingUsage.ConnectionEvent stD)
        {
            if (stD == null) throw new ArgumentNullException("stD");

            // Checked before the lock, so the null test and the use of the session inside the lock
            // are not one atomic step.
            if (connectionWWAN == null)
            {
                if (logError)
                {
                    Logger.Log(TraceLevel.Error, "*REP* Statistics: connection is null! "+stD);
                    logError = false;
                }
                return; // nothing to do
            }
            ReportingUsage.ConnectionEvent res;
            lock (lockReporting)
            {
                res = connectionWWAN.EvList.LastConnectionEvent();
                res.Down = stD.Rx.Load - connectionWWAN.LastDown;
                res.DIdleDown = stD.Rx.IdleTime;
                res.QDown = stD.Rx.Quantiles;
                res.MinDown = stD.Rx.MinLoad;
                res.MaxDown = stD.Rx.MaxLoad;
                res.Up = stD.Tx.Load - connectionWWAN.LastUp;
                res.DIdleUp = stD.Tx.IdleTime;
                res.QUp = stD.Tx.Quantiles;
                res.MinUp = stD.Tx.MinLoad;
                res.MaxUp = stD.Tx.MaxLoad;
                res.Duration = stD.Duration;
                // if Layer1 changed from UMTS to GPRS or vice versa
                connectionWWAN.CurrentBearer = stD.CurrentBearer;
                res.CurrentBearer = stD.CurrentBearer;
                Logger.Log(TraceLevel.Info, "*REP* Statistics Caller="+StackHandler.GetCaller()+" "+res);
            }
        }
        
        /// <summary>
        /// Notes a disconnect request. When the reason has neither the connected nor the connecting
        /// flag, only its detail bits are kept, and ConnectingArgs or ConnectedArgs is added
        /// depending on whether a session exists. The fixed result is stored for Disconnected, and
        /// the session is only marked as disconnecting here.
        /// </summary>
        public static void Disconnect(L0DisconnectReason disconnectReason)
        {
            L0DisconnectReason disco = disconnectReason;
            if ((disco & L0DisconnectReason.ConnectAndConnectingArgs) == 0)
            {
                disco = disco & L0DisconnectReason.ConnectDetailArgs;
                if (connectionWWAN == null)
                    disco = disco | L0DisconnectReason.ConnectingArgs;
                else
                    disco = disco | L0DisconnectReason.ConnectedArgs;
            }
            oldDiscoReason = FixDisconnectReason(disco);
            Logger.Log(TraceLevel.Info, "*REP* Disconnect Caller={0} Reason={1} Fixed={2}", StackHandler.GetCaller(), disconnectReason,
                       oldDiscoReason);
            UI_Disconnecting(false);
        }

        /// <summary>
        /// Closes and writes the session: it sets the error, finishes the UI states, completes the
        /// last event's duration, adds the session to the report, records usage and
        /// network-available data, clears connectionWWAN and writes the send file.
        /// </summary>
        public static void Disconnected(L0DisconnectReason disconnectReason, string errorCode)
        {
            if (errorCode == null) throw new ArgumentNullException("errorCode");

            var tracer = new Tracer(String.Format("*REP* Caller={0}; E={1}|{2}",StackHandler.GetCaller(),disconnectReason,errorCode));
            try
            {
                disconnectReason = FixDisconnectReason(disconnectReason);
                // A different non-zero reason stored earlier by Disconnect or ConnectFailed
                // replaces the incoming one.
                if ((oldDiscoReason != disconnectReason) && (oldDiscoReason != 0))
                {
                    disconnectReason = oldDiscoReason;
                    tracer.WriteTraceLine("DisconnectReason changed to '{0}'", disconnectReason);
                }

                // The last-connected timestamp is cleared before any check, so it is cleared even
                // when there is no session.
                RegistryData.WriteLastRecentlyUsedConnected(String.Empty);

                lock (lockReporting)
                {
                    #region Some checks
                    if (connectionWWAN == null)
                    {
                        tracer.WriteErrorLine("connection is null");
                        return;
                    }
                    tracer.WriteTraceLine("CON="+connectionWWAN);
                    // A session without events is not written, and connectionWWAN is left in
                    // place.
                    if (connectionWWAN.EvList.EventList.Count == 0)
                    {
                        tracer.WriteErrorLine("Invalid connection: "+connectionWWAN);
                        return;
                    }
                    #endregion
                    #region register connection
                    connectionWWAN.SetError(disconnectReason,errorCode);
                    if ((connectionWWAN.State == ReportingUsage.ConnectionState.UI_Connected) || (connectionWWAN.State == ReportingUsage.ConnectionState.Connected))
                    {
                        UI_Disconnecting(false);
                    }
                    UI_Disconnected();
                    // should be always !=0 if there are reportables connection events
                    bool ctChanged = false;
                    // If the session never reached a connected tick count, the current tick
                    // becomes its start, so the duration computed next comes out near zero.
                    if (connectionWWAN.ConnectedTicks == 0)
                    {
                        connectionWWAN.ConnectedTicks = TickProvider.GetTickCount();
                        ctChanged = true;
                    }

                    // For example, 900 since connect minus a LastDuration of 600 gives the last
                    // event a duration of 300.
                    connectionWWAN.EvList.LastConnectionEvent().Duration = connectionWWAN.TimeSinceConnected - connectionWWAN.LastDuration;
                    // add the connection session to reporting
                    if (isReportingOn)
                        reportingObject.ReportingUsage.Connections.AddSession(connectionWWAN);
                    #endregion
                    #region write usage data
                    // Both writers read connectionWWAN, so they must run before it is set to null
                    // below.
                    WriteUsageData(tracer, disconnectReason);
                    #endregion
                    #region write network available data
                    WriteNetworkAvailable(tracer);
                    #endregion
                    #region write to send
                    tracer.WriteTraceLine("CON="+connectionWWAN +";CT="+ctChanged);
                    connectionWWAN = null;
                    // WriteToSend snapshots the report, including the session just added, and then
                    // replaces reportingObject with a new one.
                    if (isReportingOn) WriteToSend(tracer);
                    #endregion
                    Customization.Publisher.Publish(L0Hotspot.Disconnected, String.Empty, null);
                }
            }
            catch (Exception e)
            {
                tracer.WriteErrorLine(e);
                // ignored
            }
            finally
            {
                tracer.Dispose();
            }
        }
        #endregion

        /// <summary>
        /// Groups bearer types into session legs, which ConnectionChanged uses to tell an upgrade
        /// within a leg from a real change of leg. OuterSpace and any unlisted value throw
        /// InvalidOperationException.
        /// </summary>
        public static SessionLeg GetSessionLeg(ConnectionType ct)
        {
            switch (ct)
            {
                case ConnectionType.NoService:
                    return SessionLeg.NoService;
                case ConnectionType.GPRS:
                    return SessionLeg.G2;
                case ConnectionType.UMTS: //3g, hspa, hspa+dc
                    return SessionLeg.G3;
                case ConnectionType.HSDPA: //3g, hspa, hspa+dc
                    return SessionLeg.G3;
                case ConnectionType.EDGE:
                    return SessionLeg.G2;
                case ConnectionType.HSUPA: //3g, hspa, hspa+dc
                    return SessionLeg.G3;
                case ConnectionType.HSPAPLUS:
                    return SessionLeg.G3;
                case ConnectionType.DC_HSPA_PLUS: //3g, hspa, hspa+dc
                    return SessionLeg.G3;
                case ConnectionType.GSM:
                    return SessionLeg.G2;
                case ConnectionType.OuterSpace:
                    throw new InvalidOperationException("GetSessionLeg: " + ct);
                case ConnectionType.CDMA:
                    return SessionLeg.G2;
                case ConnectionType.CDMA_1X:
                    return SessionLeg.G2;
                case ConnectionType.Unknown:
                    return SessionLeg.NoService;
                case ConnectionType.LTE:
                    return SessionLeg.G4;
                case ConnectionType.IS95A:
                    return SessionLeg.G4;
                case ConnectionType.IS95B:
                    return SessionLeg.G4;
                case ConnectionType.CDMA_EVDO:
                    return SessionLeg.G4;
                case ConnectionType.EVDO_0:
                    return SessionLeg.G4;
                case ConnectionType.EVDO_A:
                    return SessionLeg.G4;
                case ConnectionType.EVDO_B:
                    return SessionLeg.G4;
                case ConnectionType.DC_HSPA_PLUS_MIMO:
                    return SessionLeg.G3;
                default:
                    throw new InvalidOperationException("GetSessionLeg: " + ct);
            }
        }

        /// <summary>
        /// Returns the better of the current and old bearer within one leg. In G2, GPRS becomes
        /// EDGE only when either one is EDGE, and GSM or CDMA give GPRS. In G3, the old bearer is
        /// kept only when it ranks above the current one in that case's list; for example, current
        /// UMTS with old HSUPA gives HSUPA. In G4, an old LTE always wins, and the EVDO family
        /// ranks IS95A, IS95B, CDMA_EVDO, EVDO_0, EVDO_A, EVDO_B. NoService gives Unknown.
        /// </summary>
        public static ConnectionType HighestBearer(SessionLeg sessionLeg, ConnectionType current, ConnectionType old)
        {
            ConnectionType retVal = ConnectionType.NoService;
            switch (sessionLeg)
            {
                case SessionLeg.NoService:
                    retVal = ConnectionType.Unknown;
                    break;
                case SessionLeg.G2: //GPRS
                    retVal = ConnectionType.GPRS;
                    switch (current)
                    {
                        case ConnectionType.GPRS:
                            if (old == ConnectionType.EDGE)
                                retVal = ConnectionType.EDGE;
                            break;
                        case ConnectionType.EDGE:
                            retVal = ConnectionType.EDGE;
                            break;
                        case ConnectionType.GSM:
                        case ConnectionType.CDMA_1X:
                        case ConnectionType.CDMA:
                            retVal = ConnectionType.GPRS;
                            break;
                        default:
                            // A current bearer outside this leg, such as UMTS passed with G2, ends
                            // up here and throws.
                            throw new InvalidOperationException("HighestBearer (G2): Current=" + current + ";Old=" + old);
                    }
                    break;
                case SessionLeg.G3: //3G, HSPA(G), HSPA+(D)
                    retVal = ConnectionType.UMTS;
                    switch (current)
                    {
                            #region Current UMTS 3G
                        case ConnectionType.UMTS:
                            if ((old == ConnectionType.GPRS) || 
                                (old == ConnectionType.EDGE))
                                retVal = ConnectionType.UMTS;
                            else if ((old == ConnectionType.HSDPA)
                                || (old == ConnectionType.HSUPA)
                                || (old == ConnectionType.HSPAPLUS)
                                || (old == ConnectionType.DC_HSPA_PLUS)
                                || (old == ConnectionType.DC_HSPA_PLUS_MIMO))
                                retVal = old;
                            else
                                retVal = ConnectionType.UMTS;
                            break;
                            #endregion
                            #region Current HSDPA
                        case ConnectionType.HSDPA:
                            if ((old == ConnectionType.HSUPA)
                                || (old == ConnectionType.HSPAPLUS)
                                || (old == ConnectionType.DC_HSPA_PLUS)
                                || (old == ConnectionType.DC_HSPA_PLUS_MIMO))
                                retVal = old;
                            else
                                retVal = ConnectionType.HSDPA;
                            break;
                            #endregion
                            #region Current HSUPA
                        case ConnectionType.HSUPA:
                            if ((old == ConnectionType.HSPAPLUS) ||
                                (old == ConnectionType.DC_HSPA_PLUS))
                                retVal = old;
                            else
                                retVal = ConnectionType.HSUPA;
                            break;
                            #endregion
                            #region Current HSPAPLUS
                        case ConnectionType.HSPAPLUS:
                            if (old == ConnectionType.DC_HSPA_PLUS)
                                retVal = old;
                            else
                                retVal = ConnectionType.HSPAPLUS;
                            break;
                            #endregion
                            #region Current DC_HSPA_PLUS
                        case ConnectionType.DC_HSPA_PLUS:
                            retVal = ConnectionType.DC_HSPA_PLUS;
                            break;
                        #endregion
                            #region Current DC_HSPA_PLUS_MIMO
                        case ConnectionType.DC_HSPA_PLUS_MIMO:
                            retVal = ConnectionType.DC_HSPA_PLUS_MIMO;
                            break;
                        #endregion
                            #region Default
                        default:
                            throw new InvalidOperationException("HighestBearer (G3): Current=" + current + ";Old=" + old);
                            #endregion
                    }
                    break;
                case SessionLeg.G4:
                    if (old == ConnectionType.LTE)
                        return ConnectionType.LTE;
                    retVal = ConnectionType.LTE;
                    switch (current)
                    {
                        case ConnectionType.LTE:
                            return ConnectionType.LTE;
                        case ConnectionType.IS95A:
                            if ((old == ConnectionType.EVDO_B) ||
                                (old == ConnectionType.EVDO_A) ||
                                (old == ConnectionType.EVDO_0) ||
                                (old == ConnectionType.CDMA_EVDO) ||
                                (old == ConnectionType.IS95B))
                                retVal = old;
                            else
                                retVal = ConnectionType.IS95A;
                            break;
                        case ConnectionType.IS95B:
                            if ((old == ConnectionType.EVDO_B) ||
                                (old == ConnectionType.EVDO_A) ||
                                (old == ConnectionType.EVDO_0) ||
                                (old == ConnectionType.CDMA_EVDO))
                                retVal = old;
                            else
                                retVal = ConnectionType.IS95B;
                            break;
                        case ConnectionType.CDMA_EVDO:
                            if ((old == ConnectionType.EVDO_B) ||
                                (old == ConnectionType.EVDO_A) ||
                                (old == ConnectionType.EVDO_0))
                                retVal = old;
                            else
                                retVal = ConnectionType.CDMA_EVDO;
                            break;
                        case ConnectionType.EVDO_0:
                            if ((old == ConnectionType.EVDO_B) ||
                                (old == ConnectionType.EVDO_A))
                                retVal = old;
                            else
                                retVal = ConnectionType.EVDO_0;
                            break;
                        case ConnectionType.EVDO_A:
                            if (old == ConnectionType.EVDO_B)
                                retVal = old;
                            else
                                retVal = ConnectionType.EVDO_A;
                            break;
                        case ConnectionType.EVDO_B:
                            retVal = ConnectionType.EVDO_B;
                            break;
                        default:
                            throw new InvalidOperationException("HighestBearer (LTE): Current=" + current + ";Old=" + old);
                    }
                    break;
                default:
                    throw new InvalidOperationException("HighestBearer (??): Current=" + current + ";Old=" + old);
            }
            return retVal;
        }
        #endregion
        #region internal methods
        /// <summary>
        /// A new Reporting instance and the reporting serializer are handed to Tools.Deserialize,
        /// and its result is cast back to Reporting.
        /// </summary>
        internal static Reporting ReadReporting(string reportingFilename)
        {
            var rep = new Reporting();
            var xmlSerializer = new ReportingSerializer();
            rep = (Reporting) Tools.Deserialize(reportingFilename, xmlSerializer, rep, false);
            return rep;
        }

        internal static void SaveReportingSettings(string reportingFilename, Reporting reporting)
        {
            var xmlSerializer = new ReportingSerializer();
            Tools.Serialize(reportingFilename, xmlSerializer, reporting);
        }

        /// <summary>
        /// The full feature set is always All; the active set is built from the captured flags,
        /// with ABC added only when the OPCO enables ABC and the switching mode is BandFilterClear
        /// or BandFilterReset. For example, WLAN and SMS allowed with ABC on and BandFilterReset
        /// give WLAN|SMS|ABC. Needs a non-null reportingObject.
        /// </summary>
        internal static void InitializeReportingInfo(Tracer tracer)
        {
            // Reporting info for this call
            FeatureSet featureSet = FeatureSet.All;
            FeatureSet activeFeatureSet = FeatureSet.None;
            if (isWlanAllowed)
                activeFeatureSet |= FeatureSet.WLAN;
            if (isSmsAllowed)
                activeFeatureSet |= FeatureSet.SMS;
            if (isDialUp)
                activeFeatureSet |= FeatureSet.DialUp;
            if (OpcoSettings.Profile.Features.ABC)
            {
                switch (MisaliaSettings.Profile.SwitchingBehaviour.SwitchingMode)
                {
                    case SwitchingBehaviourMode.None:
                        break;
                    case SwitchingBehaviourMode.BandFilterClear:
                    case SwitchingBehaviourMode.BandFilterReset:
                        activeFeatureSet |= FeatureSet.ABC;
                        break;
                }
            }
            ip = new Reporting.QualaliaPar(EnvironmentData.GetInstance().Languages.LocalizedCulture.LCID.ToString(), featureSet, activeFeatureSet, fromLite, fromLiteToProf,EnvironmentData.GetInstance().Product.Vendor , routeToMarket,isReportingOn);
            tracer.WriteTraceLine(ip.ToString());
            reportingObject.InitReportingInfo(ip, OpcoSettings.Profile, MisaliaSettings.Profile);
        }

        internal static string ToSendFilename(long index)
        {
            // Plain concatenation: index 7 gives UserProfileDirectory followed by
            // "ReportingToSend-7.xml", with no separator added in between.
            return fileSystem.UserProfileDirectory + reportingVsraFilenamePrefix + index + ".xml";
        }
        internal static void WriteToSend(Tracer tracer)
        {
            // The counter is advanced and persisted before the file is written.
            var toSend = NextToSendNumber;
            tracer.WriteTraceLine("WriteToSend ToSend="+toSend+" "+reportingObject);

            reportingObject.Intern.Validated = true;
            reportingObject.Intern.PropCreated.Val = DateTime.Now.ToString();
            reportingObject.Intern.PropIndex.Val = toSend.ToString();
            reportingObject.Intern.PropReportingInfoType.Val = RegistryData.ReadMisaliaRegistry(RegistryData.Where.MisaliaGlobal, "ReportingInfoType");
            // Attaches up to the first 250 error bytes of the default log file, passed through
            // Tools.IgnoreInvalidChars.
            reportingObject.Intern.PropError.Val = Tools.IgnoreInvalidChars(LoggerProvider.GetFirst250ErrorBytesFromDefaultLogFile());

            #region just call correction
            // Network-available entries are always removed from the file, and empty SMS or
            // connection lists are set to null.
            if (reportingObject.ReportingUsage != null)
            {
                ReportingUsage repu = reportingObject.ReportingUsage;
                repu.NetworkAvailables = null;
                if ((repu.SmsData != null) && (repu.SmsData.List != null) && (repu.SmsData.List.Count == 0))
                {
                    tracer.WriteTraceLine("No SMS!");
                    repu.SmsData = null;
                }
                if ((repu.Connections != null) && (repu.Connections.List != null) && (repu.Connections.List.Count == 0))
                {
                    tracer.WriteTraceLine("No connections!");
                    repu.Connections = null;
                }
            }
            #endregion

            // The user-profile copy is always written; the VSRA copy below is extra.
            SaveReportingSettings(ToSendFilename(toSend), reportingObject);

            if (IsReportingVsraOn)
            {
                // The copy is made only while the directory holds fewer files than the limit. For
                // example, with a limit of 100 and 100 files present, no copy is written.
                if (Directory.GetFiles(ReportingVsraDirectory, "ReportingToSend-*.xml", SearchOption.TopDirectoryOnly).Length < reportingVsraDirectoryFileNumberLimit)
                {
                    // These changes affect only the VSRA copy, because the main file has already
                    // been saved and the object is replaced at the end.
                    reportingObject.ReportingInfo.Product = null;
                    reportingObject.ReportingInfo.System = null;
                    reportingObject.Intern.PropError.Val = string.Empty;
                    var toSendFile = ReportingVsraDirectory + Path.DirectorySeparatorChar + reportingVsraFilenamePrefix + toSend + ".xml";
                    SaveReportingSettings(toSendFile, reportingObject);
                    var toSendValidate = File.ReadAllText(toSendFile);
                    const string vsraXmlSchemaFile = reportingVsraXmlSchemaFilename;
                    var xmlSchemaFullName = FileSystem.TemplatesDirectory + vsraXmlSchemaFile;
                    // A copy that fails schema validation is deleted and written again with
                    // Validated=false, so the file carries that flag.
                    if (!CallReportingWebService.Validate(tracer, toSendValidate, xmlSchemaFullName))
                    {
                        tracer.WriteTraceLine("Invalid:" + Environment.NewLine + toSendValidate);
                        reportingObject.Intern.Validated = false;
                        File.Delete(toSendFile);
                        SaveReportingSettings(toSendFile, reportingObject);
                    }
                }
            }

            // The next session collects into a fresh report, which InitializeReportingInfo fills
            // with current info.
            reportingObject = new Reporting();
            InitializeReportingInfo(tracer);
        }

        #endregion

        #region private methods
        /// <summary>
        /// Only an exact match of connected or connecting combined with Shutdown is rewritten, and
        /// only while WindowsShutDown is false. For example, ConnectedArgs|Shutdown becomes
        /// ConnectedArgs|Exit, while a value with any extra bit set passes through unchanged.
        /// </summary>
        private static L0DisconnectReason FixDisconnectReason(L0DisconnectReason disco)
        {
            bool write = false;
            L0DisconnectReason discoFixed = disco;
            if (!WindowsShutDown)
                // connected -> shutdown without Windows shutdown
                if (disco == (L0DisconnectReason.ConnectedArgs | L0DisconnectReason.Shutdown))
                {
                    write = true;
                    discoFixed = L0DisconnectReason.ConnectedArgs | L0DisconnectReason.Exit;
                }
                // connecting -> shutdown without Windows shutdown
                else if (disco == (L0DisconnectReason.ConnectingArgs | L0DisconnectReason.Shutdown))
                {
                    write = true;
                    discoFixed = L0DisconnectReason.ConnectingArgs | L0DisconnectReason.Exit;
                }

            if (write)
                Logger.Log(TraceLevel.Info, "*REP* FixDisconnectReason called from {0} In={1} Return={2}",
                           StackHandler.GetCaller(), disco, discoFixed);

            return discoFixed;
        }
        private static void SaveReportingSettings()
        {
            lock (lockReporting)
            {
                // Writes an empty report rather than nothing when no report is in memory.
                if (reportingObject == null)
                {
                    reportingObject = new Reporting();
                }
                Logger.Log(TraceLevel.Verbose, reportingObject);
                SaveReportingSettings(reportingFilename, reportingObject);
            }
        }

        /// <summary>
        /// A missing or empty value reads as 0; any other text goes to Int64.Parse, which throws on
        /// text that is not a number, and LoadReporting's catch then ends loading.
        /// </summary>
        private static long ReadRegValue(string key)
        {
            string keyValue = RegistryData.ReadMisaliaRegistry(RegistryData.Where.MisaliaUser, key);
            if (String.IsNullOrEmpty(keyValue))
                return 0;
            return Int64.Parse(keyValue);
        }
        /// <summary>
        /// Sets both counters to 0 in memory and in the registry, optionally deletes
        /// ReportingLastSent.xml, and deletes every ReportingToSend-*.xml file in the user profile
        /// directory; file errors are traced only.
        /// </summary>
        private static void InitReportingCounters(Tracer tracer, bool removeLastSent)
        {
            tracer.WriteTraceLine("Reset reg keys");
            currentToSendNumber = 0;
            RegistryData.WriteVfUser("ReportingLastSentNumber", "0");
            lastSentNumber = 0;
            RegistryData.WriteVfUser("ReportingCurrentToSendNumber", "0");
            try
            {
                #region remove ReportingLastSent.xml
                if (removeLastSent)
                {
                    var toDelete = fileSystem.UserProfileDirectory + "ReportingLastSent.xml";
                    if (File.Exists(toDelete))
                    {
                        tracer.WriteTraceLine("Delete: " + toDelete);
                        File.Delete(toDelete);
                    }
                }
                #endregion
                #region remove ReportingToSend-*.xml
                var dirInfo = new DirectoryInfo(fileSystem.UserProfileDirectory);
                var fileInfos = dirInfo.GetFiles("ReportingToSend-*.xml");
                foreach (var fileInfo in fileInfos)
                {
                    tracer.WriteTraceLine("Delete: " + fileInfo.FullName);
                    fileInfo.Delete();
                }
                #endregion
            }
            catch (Exception e)
            {
                tracer.WriteErrorLine(e);
            }
        }

        /// <summary>
        /// Adds up the session's events into one usage record and saves it with the profile; the
        /// roaming flag comes from the last event. For example, durations adding up to 1234 are
        /// stored as 123 by UsageDuration.
        /// </summary>
        private static void WriteUsageData(Tracer tracer, L0DisconnectReason disconnectReason)
        {
            bool isRoaming = false;
            UsageMobile usage = new UsageMobile(RankModuleType.USG, false)
                                    {
                                        Account = (AccountType) connectionWWAN.Account,
                                        DisconnectReason = disconnectReason.ToString(),
                                        HomeOpId = connectionWWAN.HomeOpId,
                                        IMEI = connectionWWAN.IMEI,
                                        IMSI = connectionWWAN.IMSI_NH,
                                        Start = connectionWWAN.Start
                                    };
            long durations = 0;
            long downSum = 0;
            long upSum = 0;

            foreach (ReportingUsage.ConnectionEvent ev in connectionWWAN.EvList.EventList)
            {
                isRoaming = ev.IsRoaming;
                downSum += ev.Down;
                durations += ev.Duration;
                upSum += ev.Up;
            }

            usage.IsRoaming = isRoaming;
            usage.Duration = UsageDuration(durations);
            usage.Down = Utilities.ByteConversion(downSum);
            usage.Up = Utilities.ByteConversion(upSum);
            MisaliaSettings.Profile.UsageData.AddConnection(usage);
            MisaliaSettings.Save();
        }

        /// <summary>
        /// Searches from the newest entry for the first one that started before the session, gives
        /// its DurationConnect to the session and removes it; if none is found, the session keeps
        /// 0.
        /// </summary>
        private static void WriteNetworkAvailable(Tracer tracer)
        {
            try
            {
                connectionWWAN.NetworkAvailable = 0;
                if ((reportingObject.ReportingUsage.NetworkAvailables != null) && (reportingObject.ReportingUsage.NetworkAvailables.List != null) && (reportingObject.ReportingUsage.NetworkAvailables.List.Count > 0))
                {
                    tracer.WriteTraceLine("AddNetworkAvailable:"+reportingObject.ReportingUsage.NetworkAvailables);
                    // Find first one not connected to ones connected connectionEvent
                    for (int i = reportingObject.ReportingUsage.NetworkAvailables.List.Count - 1; i >= 0; i--)
                    {
                        ReportingUsage.NetworkAvailable na = reportingObject.ReportingUsage.NetworkAvailables.List[i];
                        if (na.Start < connectionWWAN.Start)
                        {
                            connectionWWAN.NetworkAvailable = na.DurationConnect;
                            reportingObject.ReportingUsage.NetworkAvailables.List.Remove(na);
                            break;
                        }
                    }

                }
            }
            catch (Exception e)
            {
                // Ignored
                tracer.WriteTraceLine("AddNetworkAvailable: " + e);
            }
        }
        #region checks
        /// <summary>
        /// Besides returning the result, it sets wan and currentSim, which later calls in the same
        /// operation use.
        /// </summary>
        private static bool CheckWanSIM(Tracer tracer)
        {
            wan = MisaliaSettings.Profile.Wans.Current;
            if (wan == null)
            {
                tracer.WriteTraceLine("No current device!");
                return false;
            }

            // Sim settings
            currentSim = MisaliaSettings.Profile.Sims.Current;
            if (currentSim == null)
            {
                tracer.WriteTraceLine("No current sim!");
                return false;
            }
            return true;

        }

        /// <summary>
        /// If the report info lacks devices or SIMs, it is rebuilt first. Then it checks that the
        /// current device id and the hashed ICCID of the current SIM are listed, so SIMs are
        /// matched through their hashed ICCID.
        /// </summary>
        private static bool WanSimInReporting(Tracer tracer)
        {
            // check for WAN that may not end properly e.g...download history
            bool found;
            if ((reportingObject.ReportingInfo.DeviceList.Devs.Count == 0) || (reportingObject.ReportingInfo.SimCards.SimList.Count == 0))
            {
                InitializeReportingInfo(tracer);
            }

            found = false;
            foreach (ReportingInformation.Device dev in reportingObject.ReportingInfo.DeviceList.Devs.FindAll(x => x.Id == ReportingManager.wan.Id))
            {
                found = true;
                break;
            }
            if (!found)
            {
                tracer.WriteErrorLine("Device "+wan+Environment.NewLine+"not found in "+reportingObject);
                return false;
            }

            // check for SIM that may not end properly e.g...download history
            found = false;
            string hashedIccId = Tools.GetHash(currentSim.IccId);
            foreach (ReportingInformation.Sim s in reportingObject.ReportingInfo.SimCards.SimList.FindAll(x => x.IccId == hashedIccId))
            {
                found = true;
                break;
            }
            if (!found)
            {
                tracer.WriteErrorLine("SIM "+currentSim+Environment.NewLine+"not found in "+reportingObject);
                return false;
            }
            return true;
        }
        #endregion
        #region private methods
        /// <summary>
        /// Null lac or cell throws; the literal "4294967295" is rewritten as "-1" in either value.
        /// </summary>
        private static void CheckLacCell(ref string lac, ref string cell)
        {
            if (lac == null) throw new ArgumentNullException("lac");
            if (cell == null) throw new ArgumentNullException("cell");
            if (lac == "4294967295")
                lac = "-1";
            if (cell == "4294967295")
                cell = "-1";
        }
        /// <summary>
        /// Several bearer types share one display name from the OPCO; any type not listed returns
        /// its enum name.
        /// </summary>
        private static string BearerName(ConnectionType t, OPCO opco)
        {
            switch (t)
            {
                case ConnectionType.GPRS:
                    {
                        return opco.DisplayNames.GPRS;
                    }
                case ConnectionType.EDGE:
                    {
                        return opco.DisplayNames.EDGE;
                    }
                case ConnectionType.CDMA:
                    {
                        return opco.DisplayNames.GPRS;
                    }
                case ConnectionType.CDMA_1X:
                    {
                        return opco.DisplayNames.GPRS;
                    }
                case ConnectionType.GSM:
                    {
                        return opco.DisplayNames.GPRS;
                    }
                case ConnectionType.UMTS:
                    {
                        // Just 3G is "3G" not "UMTS"
                        return opco.DisplayNames.G3;
                    }
                case ConnectionType.HSDPA:
                    {
                        return opco.DisplayNames.HSDPA;
                    }
                case ConnectionType.HSUPA:
                    {
                        return opco.DisplayNames.HSUPA;
                    }
                case ConnectionType.HSPAPLUS:
                case ConnectionType.DC_HSPA_PLUS:
                    {
                        return opco.DisplayNames.HSPAPLUS;
                    }
                case ConnectionType.LTE:
                case ConnectionType.CDMA_EVDO:
                case ConnectionType.EVDO_0:
                case ConnectionType.EVDO_A:
                case ConnectionType.EVDO_B:
                case ConnectionType.IS95A:
                case ConnectionType.IS95B:
                    {
                        return opco.DisplayNames.LTE;
                    }
                default:
                    return t.ToString();
            }
        }
        private static string CurrentAPN()
        {
            // Return current APN, or "Not available" if there is no current profile
            var currentProfile = ProfilesData.Current;
            if (currentProfile == null)
                return Reporting.NotAvailable;
            return currentProfile.ApnName;
        }
        /// <summary>
        /// Reports NotAvailable when the OPCO settings do not allow the APN to be reported, and
        /// otherwise the current profile's APN.
        /// </summary>
        private static string APN()
        {
            if (!OpcoSettings.Profile.ReportingData.APN)
                return Reporting.NotAvailable;
            return CurrentAPN();
        }
        /// <summary>
        /// Divides by 10 using integer division, and values below 10 give 0. For example, 9 gives 0
        /// and 25 gives 2.
        /// </summary>
        private static long UsageDuration(long reportingDuration)
        {
            const int dur = 10;
            if (reportingDuration < dur)
                return 0;
            return reportingDuration/dur;
        }

        /// <summary>
        /// Moves pending files from the UserData folder that sits beside the application data
        /// folder into the user profile directory. It runs only when that folder holds
        /// ReportingToSend files; if any index in the pending range is missing there, all of those
        /// files are deleted instead. A failed move, for example onto an existing file, is caught
        /// and traced.
        /// </summary>
        private static void Migrate94(Tracer tracer)
        {
            try
            {
                var workDir = new DirectoryInfo(DirectoryHandler.ApplicationDataDirectory).Parent.FullName + @"\Galrotro Mobile Connect\UserData";
                if (Directory.Exists(workDir))
                {
                    var canMove = true;
                    tracer.WriteTraceLine("MIG: "+workDir);
                    var dirInfo = new DirectoryInfo(workDir);
                    var fileInfos = dirInfo.GetFiles("ReportingToSend-*");
                    if (fileInfos.Length>0)
                    {
                            for (long idx = lastSentNumber + 1; idx <= currentToSendNumber; idx++)
                            {
                                var toSendFilename = workDir + "\\" + reportingVsraFilenamePrefix + idx + ".xml";
                                tracer.WriteErrorLine("MIG: " + toSendFilename);
                                if (!File.Exists(toSendFilename))
                                {
                                    tracer.WriteTraceLine("MIG: " + toSendFilename + " is missing");
                                    canMove = false;
                                    break;
                                }
                                
                            }
                        if (canMove)
                        {
                            for (long idx = lastSentNumber + 1; idx <= currentToSendNumber; idx++)
                            {
                                var mv = workDir + "\\" + reportingVsraFilenamePrefix + idx + ".xml";
                                var fileInfo = new FileInfo(mv);
                                var toSendFilename = ToSendFilename(idx);
                                tracer.WriteTraceLine("MIG: move "+mv+"->"+toSendFilename);
                                fileInfo.MoveTo(toSendFilename);
                            }
                        }
                        else
                        {
                            for (int i = 0; i < fileInfos.Length; i++)
                            {
                                var fullName = fileInfos[i].FullName;
                                tracer.WriteTraceLine("MIG: Remove"+fullName);
                                File.Delete(fullName);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                tracer.WriteErrorLine("MIG: "+e);
            }
        }
        #endregion
        #endregion
        #region SaveReportingEvent
        
        /// <summary>
        /// Raised with a null sender at the start of SaveReporting, before any open session is
        /// closed.
        /// </summary>
        public static event EventHandler SaveReportingEvent;
        #endregion
    }
}
