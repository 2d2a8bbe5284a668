/*
 * Keeps per-user rules for handling conflicting applications and runs a background polling loop
 * that finds running ones and deactivates, ignores or reports them. Initialize loads the settings
 * file and the conflict list, keeps only the conflicts that match this machine's OEM and OS, and
 * sets up ServiceProcess. StartConflictManager then selects the client's setting, prunes its id
 * lists when the conflict revision is newer, and starts the checking thread. That thread polls
 * until StopConflictManager raises the stop flag, then reactivates what it deactivated and tells
 * the client. DeactivateConflicts, IgnoreConflicts and TrackConflicts edit a user's setting and
 * persist it. All state is static and is shared between caller threads and the checking thread
 * through plain fields.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

using Microsoft.Win32;

using Galrotro.Base.Contracts;
using Galrotro.Base.Factory;
using Galrotro.LogEngine;

#endregion

namespace Galrotro.NtService.Core
{
    internal static class ConflictManager
    {
        #region Private Constants

        /// <summary>
        /// Name of the registry value under commonKey that ReadOem returns; ScanConflicts uses that
        /// string as the machine's OEM when matching each conflict's Oem prefix.
        /// </summary>
        private const string VfOemIdValue = "VF_OEMID";
        /// <summary>
        /// Fallback polling interval, used when the loaded block's Interval is below 1; Checking
        /// multiplies it by 100, so the default of 50 becomes a 5000 ms sleep between passes.
        /// </summary>
        private const short DefaultInterval = 50;

        #endregion

        #region Private Fields

        /// <summary>
        /// Registry key name handed to ServiceProcess.Initialize at the end of Initialize.
        /// </summary>
        private static string misaliaKey = CommonStrings.RegistryKeyMisalia;
        /// <summary>
        /// Settings file that LoadSettings reads and that SaveSettings rewrites in full after every
        /// change.
        /// </summary>
        private static string settingsFilename = FilenameHandler.GetServiceSettingPath();
        /// <summary>
        /// Source file for the full conflict list, which is read once by LoadConflicts during
        /// Initialize.
        /// </summary>
        private static string conflictsFilename = FilenameHandler.GetMainConflictingApplicationPath();
        /// <summary>
        /// Subkey of HKEY_LOCAL_MACHINE from which ReadOem reads the OEM id.
        /// </summary>
        private static string commonKey = CommonStrings.RegistryKeyCommon;

        #endregion

        #region Private Static Variables

        /// <summary>
        /// Set true by Initialize but turned false by LoadAndScanConflicts when the conflict list
        /// cannot be loaded; while it is false, every public method only logs an error and returns.
        /// </summary>
        private static Boolean conflictManagerEnabled;         // Conflict Manager is enabled.

        /// <summary>
        /// Holds one Setting per domain/user pair; SetCurrentSetting and GetOldSetting both match
        /// Domain and User with == and take the first hit.
        /// </summary>
        private static ServiceSettings settings;               // Settings and what to do with the conflicting applications.
        /// <summary>
        /// Only the loaded conflicts that passed the OEM/OS filter in ScanConflicts; its Revision
        /// drives UpdateConflicts and its Interval drives the polling delay.
        /// </summary>
        private static ConflictingApplicationBlock conflicts;  // Currently valid conflicting applications.

        /// <summary>
        /// This is a reference into settings.Content, so edits made through GetOldSetting for the
        /// same user reach the running checking thread on its next pass.
        /// </summary>
        private static Setting currentSetting;                 // Setting of the current user.
        /// <summary>
        /// Set by the checking thread itself when it begins, not by StartCheckingThread, and
        /// cleared when the loop ends normally or by exception.
        /// </summary>
        private static Boolean conflictManagerStarted;         // Conflict Manager has been started and is still running.
        /// <summary>
        /// Acts as the stop request that the loop polls; it is true whenever no thread is running,
        /// so StopConflictManager without a running loop only logs.
        /// </summary>
        private static Boolean conflictManagerStopped;         // Conflict Manager has been stopped and may has been tried to reactivate the confliting applications.

        /// <summary>
        /// Unlike the two lists below, this one can hold the same id many times, because a conflict
        /// that keeps running is deactivated and added again on every pass.
        /// </summary>
        private static List<Int16> deactivatedConflicts;       // Deactivated conflicts during one run of the Conflict Manager.
        /// <summary>
        /// Each id appears once per run, so an ignored conflict is reported to the client only the
        /// first time it is seen running.
        /// </summary>
        private static List<Int16> ignoredConflicts;           // Ignored conflicts during one run of the Conflict Manager.
        /// <summary>
        /// Each id appears once per run, so a conflict the user must decide on is reported only
        /// once until the manager is restarted.
        /// </summary>
        private static List<Int16> foundConflicts;             // Found conflicts during one run of the Conflict Manager.

        private static IL0WmiHandler wmiHandler;               // To get OEM ID via WMI.

        /// <summary>
        /// Reads the conflict list file in LoadConflicts.
        /// </summary>
        private static IL0ConflictingApplicationHandlerInService conflictHandler;

        private static Logger logger;

        #endregion

        #region Public Methods

        // This method initializes the start of the conflict management logging services.

        public static void Initialize()
        {
            // The logger must exist before any Write* call; those helpers swallow exceptions, so
            // messages logged before this line are lost without error.
            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.ProfileName, "CONFLICT");

            // Both handlers must be resolved before LoadAndScanConflicts, which uses
            // conflictHandler to load the list and wmiHandler as the OEM fallback.
            wmiHandler = BaseFactory.GetInstanceOf<IL0WmiHandler>();
            conflictHandler = BaseFactory.GetInstanceOf<IL0ConflictingApplicationHandlerInService>();

            // Basic settings:

            conflictManagerEnabled = true;
            settings = null;
            conflicts = null;

            if (conflictManagerEnabled)
            {
                // Settings are loaded first and never fail (a new empty set replaces an unreadable
                // file); LoadAndScanConflicts may then switch the manager off if the conflict list
                // is missing.
                LoadSettings();
                LoadAndScanConflicts();
            }

            // Basic settings:

            currentSetting = null;
            conflictManagerStarted = false;
            // Starts as true so that a StopConflictManager call before the first start returns
            // early instead of touching the run lists, which stay null until Checking creates
            // them.
            conflictManagerStopped = true;

            // The run lists are created by Checking when a thread starts, not here.
            deactivatedConflicts = null;
            ignoredConflicts = null;
            foundConflicts = null;

            // Conflict Manager
            ServiceProcess.Initialize(misaliaKey);
        }

        // This method releases the resources and cleans up the conflict management logging services.

        public static void Deinitialize()
        {
            // Information via WMI and services on the conflicting applications:

            wmiHandler = null;
            // With the handlers gone and the enabled flag cleared below, public calls after this
            // only log and return.
            conflictHandler = null;

            // Basic settings:

            conflictManagerEnabled = false;
            settings = null;
            conflicts = null;

            // Basic settings:

            currentSetting = null;
            conflictManagerStarted = false;
            conflictManagerStopped = false;

            deactivatedConflicts = null;
            ignoredConflicts = null;
            foundConflicts = null;

            // Conflict Manager
            ServiceProcess.Deinitialize();

            // Cleared last so that ServiceProcess.Deinitialize runs first; later Write* calls hit
            // a null logger, and their catch blocks drop the message silently.
            logger = null;
        }

        // Starts the Conflict Manager. Enables the Conflict Manager Thread, which checks for configured (running) conflicting applications and handles them.

        public static void StartConflictManager(Client client)
        {
            // Every public entry point starts with this guard, so a failed conflict load turns the
            // whole manager into a no-op.
            if (!conflictManagerEnabled)
            {
                WriteErrorMessage(nameof(conflictManagerEnabled));
                return;
            }

            String domain = client.Domain;
            String user = client.User;

            // Must run before UpdateConflicts, which reads and prunes currentSetting.
            SetCurrentSetting(domain, user);
            UpdateConflicts();

            // The client is told the manager started even when a loop is already running.
            SendConflictManagerStarted(client);

            // If a loop is already running, only the current setting has been switched; that loop
            // reads currentSetting on its next pass and so takes on the new user.
            if (conflictManagerStarted)
            {
                WriteWarningMessage(nameof(conflictManagerStarted));
                return;
            }

            // Returns at once; the new thread sets conflictManagerStarted itself when it starts.
            StartCheckingThread();
        }

        // Stops the Conflict Manager. Disables the Conflict Manager Thread and if so requested also reactivates the "running" conflicting applications.

        public static void StopConflictManager(Boolean reactivateConflicts)
        {
            if (!conflictManagerEnabled)
            {
                WriteErrorMessage(nameof(conflictManagerEnabled));
                return;
            }

            if (conflictManagerStopped)
            {
                // Reached when no loop is running or a stop was already requested.
                WriteErrorMessage(nameof(conflictManagerStopped));
                return;
            }

            if (!reactivateConflicts)
            {
                // Emptying the list leaves ReactivateConflicts with no ids to restart, but the
                // client still receives the stopped notification.
                deactivatedConflicts.Clear();
            }

            // This only raises the flag; the loop sees it at its next check, which can be up to
            // one interval later, and performs any reactivation there.
            StopCheckingThread();
        }

        /// <summary>
        /// A null id list switches the user to a blanket Deactivate and clears both per-id lists.
        /// Otherwise the user is switched to Notify and each id is moved into Deactivated, taken
        /// out of Ignored if it was there. For example, Type Ignore with Ignored [3] and ids [3,5]
        /// becomes Notify with Ignored [] and Deactivated [3,5]. The settings file is written only
        /// if something changed.
        /// </summary>
        public static void DeactivateConflicts(Client client, IEnumerable<Int16> conflictIds)
        {
            if (!conflictManagerEnabled)
            {
                WriteErrorMessage(nameof(conflictManagerEnabled));
                return;
            }

            String domain = client.Domain;
            String user = client.User;

            Boolean isChanged = false;

            // Finds the stored setting for this user without making it the current one.
            var setting = GetOldSetting(domain, user);

            if (setting == null)
            {
                setting = new Setting();
                setting.Domain = domain;
                setting.User = user;
                // A new setting starts as a blanket Deactivate; if ids were passed, the else
                // branch immediately turns it into Notify.
                setting.Type = HandlingType.Deactivate;
                settings.Content.Add(setting);
                isChanged = true;
            }

            if (conflictIds == null)
            {
                if (setting.Type != HandlingType.Deactivate)
                {
                    setting.Type = HandlingType.Deactivate;
                    setting.Deactivated.Clear();
                    setting.Ignored.Clear();

                    isChanged = true;
                }
            }
            else
            {
                if (setting.Type != HandlingType.Notify)
                {
                    setting.Type = HandlingType.Notify;

                    isChanged = true;
                }

                // Ids already in Deactivated are skipped, so repeated or duplicate ids cause no
                // change and no save.
                foreach (Int16 id in conflictIds)
                {
                    if (!setting.Deactivated.Contains(id))
                    {
                        if (setting.Ignored.Contains(id))
                        {
                            setting.Ignored.Remove(id);
                        }

                        setting.Deactivated.Add(id);

                        isChanged = true;
                    }
                }
            }

            if (isChanged)
            {
                SaveSettings();
            }
        }

        /// <summary>
        /// Mirrors DeactivateConflicts with the roles swapped. A null list means a blanket Ignore
        /// with both per-id lists cleared; otherwise the user is switched to Notify and each id is
        /// moved into Ignored, taken out of Deactivated if it was there.
        /// </summary>
        public static void IgnoreConflicts(Client client, IEnumerable<Int16> conflictIds)
        {
            if (!conflictManagerEnabled)
            {
                WriteErrorMessage(nameof(conflictManagerEnabled));
                return;
            }


            String domain = client.Domain;
            String user = client.User;

            Boolean isChanged = false;

            var setting = GetOldSetting(domain, user);


            if (setting == null)
            {
                setting = new Setting();
                setting.Domain = domain;
                setting.User = user;
                setting.Type = HandlingType.Ignore;
                settings.Content.Add(setting);
                isChanged = true;
            }

            if (conflictIds == null)
            {
                if (setting.Type != HandlingType.Ignore)
                {
                    setting.Type = HandlingType.Ignore;
                    setting.Deactivated.Clear();
                    setting.Ignored.Clear();

                    isChanged = true;
                }
            }
            else
            {
                if (setting.Type != HandlingType.Notify)
                {
                    setting.Type = HandlingType.Notify;
                    isChanged = true;
                }

                // Ids already in Ignored are skipped, so only real moves mark the setting as
                // changed.
                foreach (Int16 id in conflictIds)
                {
                    if (!setting.Ignored.Contains(id))
                    {
                        if (setting.Deactivated.Contains(id))
                        {
                            setting.Deactivated.Remove(id);
                        }

                        setting.Ignored.Add(id);

                        isChanged = true;
                    }
                }
            }

            if (isChanged)
            {
                SaveSettings();
            }
        }

        /// <summary>
        /// Switches the user to Notify without touching the per-id lists. Ids already deactivated
        /// or ignored keep that handling, and every other running conflict is only reported.
        /// </summary>
        public static void TrackConflicts(Client client)
        {
            if (!conflictManagerEnabled)
            {
                WriteErrorMessage(nameof(conflictManagerEnabled));
                return;
            }


            String domain = client.Domain;
            String user = client.User;

            Boolean isChanged = false;

            var setting = GetOldSetting(domain, user);

            if (setting == null)
            {
                setting = new Setting();
                setting.Domain = domain;
                setting.User = user;
                // The new setting has no Type assigned here; the check below sets it to Notify.
                settings.Content.Add(setting);
                isChanged = true;
            }

            if (setting.Type != HandlingType.Notify)
            {
                setting.Type = HandlingType.Notify;
                isChanged = true;
            }

            if (isChanged)
            {
                SaveSettings();
            }
        }

        #endregion Public Methods

        #region Private Methods

        #region Static Helper Methods

        /// <summary>
        /// WMI fallback for the OEM name; LoadAndScanConflicts ignores the returned flag and uses
        /// whatever value the out parameter holds.
        /// </summary>
        private static Boolean GetManufacturer(out String manufacturer)
        {
            return wmiHandler.GetManufacturer(out manufacturer);
        }

        #region Conflict Manager Thread

        /// <summary>
        /// Marked as a background thread, so it does not keep the service process alive at
        /// shutdown.
        /// </summary>
        private static void StartCheckingThread()
        {
            var thread = new Thread(new ThreadStart(Checking));
            thread.IsBackground = true;
            thread.Name = "CHK";
            thread.Start();
        }

        private static void StopCheckingThread()
        {
            // Only a flag write; Checking polls it once per loop, before each pass.
            conflictManagerStopped = true;
        }

        #endregion Conflict Manager Thread

        #region Client Database

        private static ClientDatabase GetClientDatabase()
        {
            return ClientDatabase.CurrentDatabase; /* We don't need try & catch here, since ClientDatabase is thread-safe! */
        }

        /// <summary>
        /// Send methods pair this with UnlockClientDatabase in a finally block, so the lock is
        /// released even when notification throws.
        /// </summary>
        private static void LockClientDatabase(ClientDatabase database)
        {
            database.Lock();
        }

        private static Boolean GetClient(ClientDatabase database, String domain, String user, out Client client)
        {
            /* We don't need try & catch here, since ClientDatabase is thread-safe! */
            return database.GetClient(domain, user, out client);
        }

        /// <summary>
        /// Sent on every StartConflictManager call that passes the enabled check.
        /// </summary>
        private static void SendConflictManagerStarted(Client client)
        {
            client.NotifyAboutConflictManagerStarted();
        }

        private static void UnlockClientDatabase(ClientDatabase database)
        {
            database.Unlock();
        }

        #endregion Client Database

        #region Message Handler

        /// <summary>
        /// All three log helpers swallow every exception, so logging can never break the checking
        /// thread or a caller, even after Deinitialize has set logger to null.
        /// </summary>
        private static void WriteInfoMessage(String message)
        {
            try
            {
                logger.Log(TraceLevel.Info, message);
            }
            catch { }
        }

        private static void WriteWarningMessage(String message)
        {
            try
            {
                logger.Log(TraceLevel.Warning, message);
            }
            catch { }
        }

        private static void WriteErrorMessage(String message)
        {
            try
            {
                logger.Log(TraceLevel.Error, message);
            }
            catch { }
        }

        #endregion Message Handler

        #endregion Static Helper Methods

        #region Initialization Helper Methods

        /// <summary>
        /// Any failure, such as a missing file, an unreadable file or a bad format, leaves an empty
        /// ServiceSettings instead of an exception; the file is not rewritten until the next
        /// SaveSettings.
        /// </summary>
        private static void LoadSettings()
        {
            try
            {
                ServiceSettingsSerializer serializer = new ServiceSettingsSerializer();
                using (StreamReader reader = new StreamReader(settingsFilename))
                {
                    settings = (ServiceSettings)serializer.Deserialize(reader);
                    WriteInfoMessage("LOAD: Settings");
                }
            }
            catch
            {
                settings = new ServiceSettings();
                WriteInfoMessage("NEW: Settings");
            }
        }

        /// <summary>
        /// Returns null on any exception, and LoadAndScanConflicts then disables the manager.
        /// </summary>
        private static IL0ConflictingApplicationBlock LoadConflicts()
        {
            IL0ConflictingApplicationBlock loadedConflicts;
            try
            {
                conflictHandler.LoadApplications(conflictsFilename, out loadedConflicts);

                WriteInfoMessage("LOAD: Conflicts");
            }
            catch
            {
                loadedConflicts = null;
                WriteErrorMessage("loadedConflicts");
            }
            return loadedConflicts;
        }

        /// <summary>
        /// Returns null when the subkey is missing (logged as an error) or the value is absent;
        /// LoadAndScanConflicts then falls back to WMI.
        /// </summary>
        private static String ReadOem()
        {
            RegistryKey Key32 = Registry.LocalMachine;
            using (RegistryKey key = Key32.OpenSubKey(commonKey))
            {
                if (key == null)
                {
                    WriteErrorMessage(nameof(commonKey));
                    return null;
                }

                return (String)key.GetValue(VfOemIdValue);
            }
        }

        /// <summary>
        /// Maps the reported Windows version to an OS tag: 6.1 gives WIN7, 6.2 or 6.3 gives WIN8,
        /// 10.0 gives WIN10, and any other version gives null. With null, ScanConflicts keeps only
        /// conflicts whose Os is null.
        /// </summary>
        private static String ReadOs()
        {
            Version version = Environment.OSVersion.Version;
            Int32 major = version.Major;
            Int32 minor = version.Minor;
            Int32 key = major;

            switch (key)
            {
                case 6:
                    {
                        Int32 key2 = minor;
                        switch (key2)
                        {
                            case 1:
                                return "WIN7";
                            case 2:
                            case 3:
                                return "WIN8";
                        }
                        break;
                    }
                case 10:
                    {
                        Int32 key2 = minor;
                        if (key2 == 0)
                        {
                            return "WIN10";
                        }
                        break;
                    }
            }

            return null;
        }

        /// <summary>
        /// Builds the active conflict block from the loaded one. An entry is kept when its Oem is
        /// null or is a case-insensitive prefix of the machine OEM, and its Os is null or exactly
        /// equal to os. For example, machine OEM "ABCD" matches Oem "ab" but not "ABX". When the
        /// machine OEM is null, only entries with a null Oem survive.
        /// </summary>
        private static void ScanConflicts(IL0ConflictingApplicationBlock loadedConflicts, String oem, String os)
        {
            conflicts = new ConflictingApplicationBlock();
            // Revision and Interval are copied from the source so that UpdateConflicts and
            // Checking see the loaded values.
            conflicts.Revision = loadedConflicts.Revision;
            conflicts.Interval = loadedConflicts.Interval;

            WriteInfoMessage(String.Format("SCAN: rev={0}; int={1}; oem=<{2}>; os=<{3}>", conflicts.Revision.ToString(), conflicts.Interval.ToString(), oem, os));

            var message = new StringBuilder("ADD:", 128);
            var applications = new List<IL0ConflictingApplication>();
            loadedConflicts.GetApplications(applications);
            foreach (var application in applications)
            {
                String appOem = application.Oem;
                if (appOem == null || (oem != null && oem.StartsWith(appOem, StringComparison.OrdinalIgnoreCase)))
                {
                    String appOs = application.Os;
                    if (appOs == null || appOs == os)
                    {
                        conflicts.AddApplication(application);
                        message.AppendFormat("{0}id={1}", Environment.NewLine, application.Id.ToString());
                    }
                }
            }
            // Logs one line per kept id under the ADD: header.
            WriteInfoMessage(message.ToString());
        }

        /// <summary>
        /// Passes the filtered block on to ProcessCommunication; a failure is only logged and the
        /// manager stays enabled.
        /// </summary>
        private static void SaveConflicts()
        {
            try
            {
                IL0ConflictingApplicationBlock l0ConflictingApplicationBlock = conflicts;
                ProcessCommunication.SaveSpecificConflictInformation(l0ConflictingApplicationBlock);
                WriteInfoMessage("SAVE: Conflicts");
            }
            catch (Exception ex)
            {
                WriteErrorMessage(ex.ToString());
            }
        }

        #endregion Initialization Helper Methods

        #region LoadAndScanConflicts

        /// <summary>
        /// The order matters: load, then find the OEM and OS, then filter, then save the filtered
        /// block. A load failure stops the sequence and disables the manager for the rest of this
        /// Initialize cycle.
        /// </summary>
        private static void LoadAndScanConflicts()
        {
            IL0ConflictingApplicationBlock loadedConflicts = LoadConflicts();

            if (loadedConflicts == null)
            {
                conflictManagerEnabled = false;
                conflicts = null;
                return;
            }

            // ***** Get OEM (via Registry or if that's not possible via WMI) and OS *****

            String oem = ReadOem();
            // Both null and empty registry values trigger the WMI lookup.
            if (string.IsNullOrEmpty(oem))
            {
                GetManufacturer(out oem);
            }

            String os = ReadOs();

            // ***** Checks for matching OEM and OS and puts all matching applications into our Conflict Block *****

            ScanConflicts(loadedConflicts, oem, os);

            // ***** Save our new/old Conflict Block *****

            SaveConflicts();
        }

        #endregion LoadAndScanConflicts

        #region Save Settings

        /// <summary>
        /// Rewrites the whole settings file with every user's setting; on failure the error is
        /// logged and the in-memory changes remain, to be written by the next successful save.
        /// </summary>
        private static void SaveSettings()
        {
            try
            {
                ServiceSettingsSerializer serializer = new ServiceSettingsSerializer();
                using (StreamWriter writer = new StreamWriter(settingsFilename))
                {
                    serializer.Serialize(writer, settings);
                }
                WriteInfoMessage("SAVE: Settings");
            }
            catch (Exception ex)
            {
                WriteErrorMessage(ex.ToString());
            }
        }

        #endregion Save Settings

        #region SetCurrentSetting and UpdateConflicts

        /// <summary>
        /// Picks the stored setting for this user. If there is none, a new one is created with
        /// default Type, Revision and lists, added to settings, and saved at once.
        /// </summary>
        private static void SetCurrentSetting(String domain, String user)
        {
            WriteInfoMessage(String.Format("SET: dom=<{0}>; usr=<{1}>", domain, user));
            foreach (Setting setting in settings.Content)
            {
                if (setting.Domain == domain && setting.User == user)
                {
                    currentSetting = setting;
                    return;
                }
            }
            // We didn't find the specific setting, so we create a new on:

            currentSetting = new Setting();
            currentSetting.Domain = domain;
            currentSetting.User = user;

            settings.Content.Add(currentSetting);

            SaveSettings();
        }

        /// <summary>
        /// Runs only when the setting's Revision is older than the conflict block's Revision. It
        /// rebuilds Deactivated and Ignored so they hold only ids still present in the block, in
        /// block order, and then records the new revision. For example, revision 2 with Deactivated
        /// [4,9] and a block at revision 3 holding ids 4 and 7 gives Deactivated [4] at revision 3.
        /// An id found in both lists keeps only its Deactivated entry.
        /// </summary>
        private static void UpdateConflicts()
        {
            if (currentSetting.Revision < conflicts.Revision)
            {
                WriteInfoMessage(String.Format("UPD: old={0}; new={1}", currentSetting.Revision.ToString(), conflicts.Revision.ToString()));
                currentSetting.Revision = conflicts.Revision;

                List<Int16> deactivated = new List<Int16>();
                List<Int16> ignored = new List<Int16>();

                StringBuilder messageDea = new StringBuilder("DEA:");
                StringBuilder messageIgn = new StringBuilder("IGN:");

                List<IL0ConflictingApplication> conflictions = new List<IL0ConflictingApplication>();
                conflicts.GetApplications(conflictions);

                foreach (var conflict in conflictions)
                {
                    Int16 id = conflict.Id;

                    if (currentSetting.Deactivated.Contains(id))
                    {
                        deactivated.Add(id);
                        messageDea.AppendFormat("{0}id={1}", Environment.NewLine, id.ToString());
                    }
                    else if (currentSetting.Ignored.Contains(id))
                    {
                        ignored.Add(id);
                        messageIgn.AppendFormat("{0}id={1}", Environment.NewLine, id.ToString());
                    }
                }

                // The ignored ids are appended to the deactivated message, so both lists go into a
                // single log entry.
                messageDea.AppendFormat("{0}{1}", Environment.NewLine, messageIgn.ToString());

                WriteInfoMessage(messageDea.ToString());

                // Commit changed lists:

                currentSetting.Deactivated = deactivated;
                currentSetting.Ignored = ignored;

                SaveSettings();
            }
        }

        /// <summary>
        /// Uses the same Domain/User match as SetCurrentSetting, but returns null instead of
        /// creating a setting.
        /// </summary>
        private static Setting GetOldSetting(String domain, String user)
        {
            foreach (Setting setting in settings.Content)
            {
                if (setting.Domain == domain && setting.User == user)
                {
                    return setting;
                }
            }

            return null;
        }

        #endregion SetCurrentSetting and UpdateConflicts

        #region Checking

        /// <summary>
        /// Finds the client for the current setting's user under the database lock and sends it the
        /// restarted file names. A missing client is logged, exceptions from the notification are
        /// swallowed, and the lock is always released.
        /// </summary>
        private static void SendConflictManagerStopped(IEnumerable<String> processStartFileNames)
        {
            ClientDatabase clientDatabase = GetClientDatabase();

            if (clientDatabase == null)
            {
                WriteErrorMessage(nameof(GetClientDatabase));
                return;
            }

            LockClientDatabase(clientDatabase);

            try
            {
                String domain = currentSetting.Domain;
                String user = currentSetting.User;

                Client client;
                if (!GetClient(clientDatabase, domain, user, out client))
                {
                    WriteErrorMessage(nameof(GetClient));
                    return;
                }

                client.NotifyAboutConflictManagerStopped(processStartFileNames);
            }
            catch { }
            finally
            {
                UnlockClientDatabase(clientDatabase);
            }
        }

        /// <summary>
        /// Called after every pass, even when all three lists are empty, so the client receives a
        /// message each interval.
        /// </summary>
        private static void SendConflictManagerMessages(IEnumerable<Int16> deactivated, IEnumerable<Int16> ignored, IEnumerable<Int16> found)
        {
            ClientDatabase clientDatabase = GetClientDatabase();

            if (clientDatabase == null)
            {
                WriteErrorMessage(nameof(GetClientDatabase));
                return;
            }

            LockClientDatabase(clientDatabase);

            try
            {
                String domain = currentSetting.Domain;
                String user = currentSetting.User;

                Client client;
                if (!GetClient(clientDatabase, domain, user, out client))
                {
                    WriteErrorMessage(nameof(GetClient));
                    return;
                }

                client.NotifyAboutActiveConflicts(deactivated, ignored, found);
            }
            catch { }
            finally
            {
                UnlockClientDatabase(clientDatabase);
            }
        }

        /// <summary>
        /// Performs one polling pass. For each running conflict, the handling is chosen from the
        /// user's Type: a blanket Deactivate or Ignore applies to every conflict, while Notify
        /// looks up the id first in Deactivated, then in Ignored, and otherwise only reports it.
        /// Deactivation is repeated and reported on every pass while the conflict keeps running;
        /// ignored and found ids are reported only the first time in a run.
        /// </summary>
        private static void ProcessCurrentConflicts()
        {
            List<Int16> processedDeactivated = new List<Int16>();    // New deactivated conflicts during this run.
            List<Int16> processedIgnored = new List<Int16>();        // New ignored conflicts during this run.
            List<Int16> processedFound = new List<Int16>();          // New found conflicts during this run.

            var conflictions = new List<IL0ConflictingApplication>();
            conflicts.GetApplications(conflictions);

            foreach (var conflict in conflictions)
            {
                // Must come before the running check and the deactivation, because both calls act
                // on ServiceProcess's current conflict.
                ServiceProcess.SetCurrentConflict(conflict);

                if (ServiceProcess.IsCurrentConflictRunning())
                {
                    Int16 id = conflict.Id;
                    HandlingType actual;

                    switch (currentSetting.Type)
                    {
                        case HandlingType.Deactivate:
                            actual = HandlingType.Deactivate;
                            break;
                        case HandlingType.Ignore:
                            actual = HandlingType.Ignore;
                            break;
                        case HandlingType.Notify:
                            if (currentSetting.Deactivated.Contains(id))
                            {
                                actual = HandlingType.Deactivate;
                            }
                            else if (currentSetting.Ignored.Contains(id))
                            {
                                actual = HandlingType.Ignore;
                            }
                            else
                            {
                                actual = HandlingType.Notify;
                            }
                            break;
                        default:
                            // Skips this conflict entirely when the setting's Type is none of the
                            // three known values.
                            continue;
                    }


                    switch (actual)
                    {
                        case HandlingType.Deactivate:
                            ServiceProcess.DeactivateCurrentConflict();
                            // Recorded so that ReactivateConflicts can restart this conflict when
                            // the loop stops.
                            deactivatedConflicts.Add(id);
                            processedDeactivated.Add(id);
                            break;
                        case HandlingType.Ignore:
                            if(ignoredConflicts.Contains(id))
                            {
                                break;    
                            }
                            ignoredConflicts.Add(id);
                            processedIgnored.Add(id);
                            break;
                        case HandlingType.Notify:
                            if(foundConflicts.Contains(id))
                            {
                                break;
                            }
                            foundConflicts.Add(id);
                            processedFound.Add(id);
                            break;
                    }
                }
            }

            SendConflictManagerMessages(processedDeactivated, processedIgnored, processedFound);
        }

        /// <summary>
        /// Clears ServiceProcess's list of restarted file names, reactivates each conflict from the
        /// current block whose id was deactivated in this run, and sends the file names
        /// ServiceProcess collected to the client. Ids missing from the current block are not
        /// reactivated.
        /// </summary>
        private static void ReactivateConflicts()
        {
            ServiceProcess.ClearProcessStartFileNames();

            StringBuilder message = new StringBuilder("REA:");
            var conflictions = new List<IL0ConflictingApplication>();
            conflicts.GetApplications(conflictions);
            foreach (var conflict in conflictions)
            {
                Int16 id = conflict.Id;

                if (deactivatedConflicts.Contains(id))
                {
                    ServiceProcess.ReactivateConflict(conflict);
                    message.AppendFormat("{0}id={1}", Environment.NewLine, id.ToString());
                }
            }

            WriteInfoMessage(message.ToString());

            var fileNames = ServiceProcess.GetProcessStartFileNames();

            StringBuilder message2 = new StringBuilder("STRT:");
            foreach (String fileName in fileNames)
            {
                message2.AppendFormat("{0}{1}", Environment.NewLine, fileName);
            }

            WriteInfoMessage(message2.ToString());

            SendConflictManagerStopped(fileNames);
        }

        /// <summary>
        /// Body of the checking thread. It sets the run flags, creates fresh run lists, clears
        /// ServiceProcess's record of deactivated processes, and then alternates a pass with a
        /// sleep until stopped. Because the stop flag is checked only at the top of each loop, a
        /// stop requested during a sleep takes effect after that sleep ends.
        /// </summary>
        private static void Checking()
        {
            WriteInfoMessage("STRT: Checking");
            conflictManagerStarted = true;
            conflictManagerStopped = false;

            deactivatedConflicts = new List<Int16>();
            ignoredConflicts = new List<Int16>();
            foundConflicts = new List<Int16>();

            ServiceProcess.ClearDeactivatedProcessesAndConflicts();

            Int32 interval = conflicts.Interval;
            // Example: an Interval of 0 or below is replaced by 50, and an Interval of 30 gives
            // 3000 ms.
            if (interval < 1)
            {
                interval = ConflictManager.DefaultInterval;
            }
            interval *= 100;

            try
            {
                while (true)
                {
                    // The stop path restarts deactivated conflicts before clearing the started
                    // flag, so a new start cannot begin while reactivation is still running.
                    if (conflictManagerStopped)
                    {
                        ReactivateConflicts();
                        conflictManagerStarted = false;
                        WriteInfoMessage("STOP: Checking");
                        return;
                    }

                    ProcessCurrentConflicts();

                    Thread.Sleep(interval);
                }
            }
            catch(Exception ex)
            {
                // An exception ends the thread without reactivating anything; the flags are reset
                // so a later StartConflictManager can launch a new thread and StopConflictManager
                // only logs.
                conflictManagerStarted = false;
                conflictManagerStopped = true;

                WriteErrorMessage(ex.ToString());
            }
        }

        #endregion Checking

        #endregion Private Methods
    }
}
