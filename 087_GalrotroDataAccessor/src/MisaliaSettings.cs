/*
 * Loads, repairs, merges and saves the per-user mobile connection profile and exposes it through
 * static members. A read, either lazy through Profile or explicit through ReadProfile, first
 * rewrites old button entries in the XML file and then deserializes it. It then runs Init, which
 * decrypts stored passwords and, through CheckAgainstOpCo, merges operator buttons, service
 * modules and APN connection preferences into the profile. A failed read falls back to a backup
 * copy in the temp directory, then to a template or default profile. Saving clones the profile
 * through binary serialization, skips the write when the bytes match the previous save, and writes
 * the clone with its passwords encrypted, so the in-memory profile keeps plain passwords. Reads
 * and saves share one lock and static fields, so a profile must be loaded before members that use
 * profile or preferredLocation are called.
 */
namespace Galrotro.DataAccessor
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Runtime.Serialization.Formatters.Binary;
    using System.Security.Cryptography;
    using System.Text;
    using System.Xml;
    using System.Xml.Serialization;
    using Galrotro.Base.Contracts;
    using Galrotro.Common;
    using Galrotro.Data;
    using Galrotro.LogEngine;
    using Galrotro.Platform;
    using static Galrotro.Platform.OPCO;
    using Galrotro.Serializer.MobileConnectProfile;

    using AccountType = Galrotro.Data.AccountType;
    using EnvironmentData = Galrotro.Platform.EnvironmentData;
    using EventLogHandler = Galrotro.Common.EventLogHandler;
    using Location = Galrotro.Base.Contracts.Location;
    using ProtectionHandler = Galrotro.Common.ProtectionHandler;
    using StackHandler = Galrotro.Common.StackHandler;
    using Tools = Galrotro.Platform.Tools;

    public static class MisaliaSettings
    {
        private static Logger lg = Diagnostic.Logger;
        /// <summary>
        /// Operator, file system and product views are fetched once from the EnvironmentData
        /// singleton during type initialization and reused by every member.
        /// </summary>
        private static IOpcoData od = EnvironmentData.GetInstance().Opco;
        private static IFileSystemData fd = EnvironmentData.GetInstance().FileSystem;
        private static IProductData pd = EnvironmentData.GetInstance().Product;

        /// <summary>
        /// Guards profile reads, explicit loads and saves. Monitor locks are reentrant, so
        /// ReadProfile can touch Profile while holding it.
        /// </summary>
        private static readonly object lockMCP = new object();
        /// <summary>
        /// Cached operator settings. CheckAgainstOpCo refreshes this from OpcoSettings.Profile
        /// before merging, so the rest of that pass sees the current operator.
        /// </summary>
        private static OPCO opco = OpcoSettings.Profile;
        private const string MobileBroadbandProfileBackup = "MobileBroadbandProfileBackup.XML";
        /// <summary>
        /// The loaded profile. It is null until the first read and is set back to null when a read
        /// fails with an IOException.
        /// </summary>
        private static MobileConnectProfile profile;
        private static PreferredLocation preferredLocation;
        private static WindowsSettings windowsSettings;
        /// <summary>
        /// True only when the last read found no profile file and built one from the template or
        /// defaults.
        /// </summary>
        private static bool newProfile;
        /// <summary>
        /// Cleared at the start of every read and set at its end. It stays false after an
        /// IOException, so the next Profile access retries the load. It is volatile so that Profile
        /// can test it outside the lock.
        /// </summary>
        private static volatile bool profileReady;

        public static bool NewProfile
        {
            get { return newProfile; }
        }

        /// <summary>
        /// Native byte compare used by Save to detect an unchanged profile; it returns 0 when the
        /// first count bytes of both arrays are equal.
        /// </summary>
        [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int memcmp(byte[] b1, byte[] b2, UIntPtr count);

        /// <summary>
        /// Holds the binary form written by the last Save, which is compared against the next
        /// serialization to skip identical writes.
        /// </summary>
        private static MemoryStream memSave = new MemoryStream();

        /// <summary>
        /// Delegates to the PreferredLocation built in Init, so a profile must have been loaded
        /// first.
        /// </summary>
        public static Location ReadLocation(Location loc)
        {
            return preferredLocation.Read(loc);
        }

        public static void SaveLocation(Location loc)
        {
            if (loc == null)
            {
                throw new ArgumentNullException("loc");
            }

            preferredLocation.Save(loc);
        }

        /// <summary>
        /// Forces a load from the given file even when a profile is already loaded, replacing the
        /// shared profile.
        /// </summary>
        public static void ReadProfile(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentNullException("path");
            }

            lock (MisaliaSettings.lockMCP)
            {
                using (Tracer tracer = new Tracer(string.Format("Called from {0} File={1}", StackHandler.GetCaller(), path)))
                {
                    ReadProfileFromFile(tracer, path);
                    // Reads back through Profile while the lock is held. This does not reload,
                    // because the read above set profileReady. The call prepares the buttons with
                    // localized text, images and the operator settings.
                    Profile.UserButtons.Prepare(Utilities.LocalizedResource, Utilities.ImageResource, OpcoSettings.Profile, Utilities.MessageBoxCaption);
                }
            }
        }

        /// <summary>
        /// Loads lazily from the default profile file with double-checked locking; the outer ready
        /// test avoids taking the lock once a profile is fully loaded.
        /// </summary>
        public static MobileConnectProfile Profile
        {
            get
            {
                if (!profileReady)
                {
                    lock (MisaliaSettings.lockMCP)
                    {
                        // Checked again under the lock so that only one thread performs the load.
                        // If an earlier read threw an IOException, profile is null and the load is
                        // retried here.
                        if (profile == null)
                        {
                            using (Tracer tracer = new Tracer(string.Format("Called from {0}", StackHandler.GetCaller())))
                            {
                                ReadProfileFromFile(tracer, fd.MobileConnectProfileFileName);
                            }
                        }
                    }
                }

                return profile;
            }
        }

        /// <summary>
        /// Merges the operator's national and international service modules into the profile. With
        /// reset it first re-copies the GUI, switching and VPN defaults from the operator. Uses the
        /// profile field directly, so a profile must already be loaded.
        /// </summary>
        public static void InitializeServiceModules(bool reset)
        {
            lg.Log(System.Diagnostics.TraceLevel.Verbose, "InitializeServiceModules: Reset=" + reset.ToString() + ";Caller=" + StackHandler.GetCaller());
            // Held on the ABC lock of MobileConnectProfile rather than lockMCP, so it is
            // serialized with other users of that lock.
            lock (MobileConnectProfile.LockABC)
            {
                if (reset)
                {
                    profile.Gui.CopyValuesFromMiscData(OpcoSettings.Profile.Misc);
                    profile.SwitchingBehaviour.Initialize(opco.AlwaysBestConnected.SwitchingBehaviour);
                    profile.ABC.InCorporateScenario = opco.AlwaysBestConnected.AutoVpn.VpnGlobal;
                }

                // Without reset, a module list is filled only while it is empty (see
                // InitializeServiceModulesFromOPCO), so user edits survive.
                InitializeServiceModulesFromOPCO(profile.National, OpcoSettings.Profile.AlwaysBestConnected.National.Modules, reset);
                InitializeServiceModulesFromOPCO(profile.International, OpcoSettings.Profile.AlwaysBestConnected.International.Modules, reset);
            }

            // The detailed dump is written only on reset, when modules and settings were
            // overwritten.
            if (reset)
            {
                lg.Log(System.Diagnostics.TraceLevel.Verbose, "InitializeServiceModules: Reset=" + reset.ToString() + System.Environment.NewLine
                                                              + "National=" + profile.National + "Roaming= " + profile.International + System.Environment.NewLine + "SwitchingBehaviour=" + profile.SwitchingBehaviour + System.Environment.NewLine + "Gui=" + profile.Gui);
            }
        }

        /// <summary>
        /// Maps a WebSessions account to WWAN when the operator has web sessions. Any other value
        /// is returned as stored; for example, Wifi stays Wifi.
        /// </summary>
        public static AccountType GetNormalizedAccountType()
        {
            if (OpcoSettings.Profile.HasWebSession && (AccountType)od.UserAccount == AccountType.WebSessions)
            {
                return AccountType.WWAN;
            }
            else
            {
                return (AccountType)od.UserAccount;
            }
        }

        public static List<ServiceModule> ServiceModules(bool roaming)
        {
            List<ServiceModule> result = null;

            if (roaming)
            {
                result = profile.International.Modules;
            }
            else
            {
                result = profile.National.Modules;
            }

            // Sorts the profile's own list in place by Index and returns that same list, so
            // callers share the sorted order. List.Sort is not stable, so entries with an equal
            // Index may swap.
            result.Sort(delegate (ServiceModule p1, ServiceModule p2) { return p1.Index.CompareTo(p2.Index); });

            return result;
        }

        /// <summary>
        /// Save the settings and create a backup copy of MobileBroadbandProfile.xml
        /// </summary>
        public static void Save()
        {
            // The main file is written first. An exception from Save leaves the method before the
            // copy, so the backup keeps the previous file.
            using (Tracer tracer = new Tracer(string.Format("Called from {0}", StackHandler.GetCaller())))
            {
                Save(tracer, profile, fd.MobileConnectProfileFileName);

                // A failed backup copy is only traced; the main file that was just saved stays in
                // place.
                try
                {
                    File.Copy(fd.MobileConnectProfileFileName, Path.Combine(fd.TempDirectory, MobileBroadbandProfileBackup), true);
                }
                catch (Exception e)
                {
                    tracer.WriteTraceLine("Could not create backup! " + e.Message);
                }
            }
        }

        /// <summary>
        /// Writes the given settings to the default profile file. It returns the shared profile
        /// field, not the argument.
        /// </summary>
        internal static MobileConnectProfile Save(Tracer tracer, MobileConnectProfile mobileConnectSettings)
        {
            if (tracer == null)
            {
                throw new ArgumentNullException("tracer");
            }

            if (mobileConnectSettings == null)
            {
                throw new ArgumentNullException("mobileConnectSettings");
            }

            return Save(tracer, mobileConnectSettings, fd.MobileConnectProfileFileName);
        }

        /// <summary>
        /// Builds a ConnectionPreference from an APN entry. The account type decides which VPN
        /// auto-connect flag applies and which group of extra fields is copied.
        /// </summary>
        public static ConnectionPreference CreateConnectionPreference(AccountType ac, WWANProfile p)
        {
            ConnectionPreference connectionPreference = new ConnectionPreference(
                p.HomeOP,
                ac,
                p.APN,
                p.User,
                p.Pass,
                p.DNS,
                p.DNS2,
                p.DNSv6,
                p.DNS2v6);

            connectionPreference.UseWebSession = p.Network;
            // Only WebSessions uses the web-session VPN flag; every other type, Wifi included,
            // takes the WWAN flag.
            if (ac == AccountType.WebSessions)
            {
                connectionPreference.AutoConnectToVPN = opco.AlwaysBestConnected.AutoVpn.WebSessions;
            }
            else
            {
                connectionPreference.AutoConnectToVPN = opco.AlwaysBestConnected.AutoVpn.WWAN;
            }

            // A non-None security value is copied; otherwise the preference keeps whatever
            // Security its constructor gave it.
            if (p.Security != Galrotro.Data.Security.None)
            {
                connectionPreference.Security = p.Security;
            }
            else
            {
                p.Security = Galrotro.Data.Security.None;
            }

            connectionPreference.RequestAuthentDetails = p.RequestAuthentDetails;
            connectionPreference.UseAuthentication = p.UseAuthentication;
            connectionPreference.RememberPassword = p.RememberPassword;

            // Interactive credentials are prefilled from the stored user and password only when
            // the entry asks for authentication details.
            if (p.RequestAuthentDetails)
            {
                connectionPreference.InteractiveUser = p.User;
                connectionPreference.InteractivePass = p.Pass;
            }

            // Wifi preferences get addressing, name, sort order and WINS; every other type gets
            // only the manual DNS flags.
            if (ac == AccountType.Wifi)
            {
                connectionPreference.ConnectionBehaviour = p.ConnectionBehaviour;
                connectionPreference.IpAddress = p.IpAddress;
                connectionPreference.Ipv6Address = p.Ipv6Address;
                connectionPreference.Name = p.Name;
                connectionPreference.SortOrder = p.SortOrder;
                connectionPreference.PrimaryWINS = p.WINS;
                connectionPreference.SecondaryWINS = p.WINS2;
            }
            else
            {
                connectionPreference.UseManualDNS = p.ManualDNS;
                connectionPreference.UseManualDNSv6 = p.ManualDNSv6;
            }

            return connectionPreference;
        }

        /// <summary>
        /// Reconciles the profile's buttons with the operator's button table and the watched
        /// programs, then refreshes service modules, the home zone and APN connection preferences.
        /// opcoChanged clears old operator programs and resets module defaults. checkOpcoAndProfile
        /// drops non-user buttons that the operator no longer lists.
        /// </summary>
        public static void CheckAgainstOpCo(Tracer tracer, bool opcoChanged, bool checkOpcoAndProfile)
        {
            StringBuilder builder = new StringBuilder(4000);

            Customization.Publisher.OpenRegistryMonitor();
            // Reloads the operator settings before use, so the buttons and APNs below come from
            // the current operator.
            opco = OpcoSettings.Profile;
            // Removing first lets AdjustOpCoButtons add the new operator's buttons with their own
            // placement.
            if (opcoChanged)
            {
                RemoveOpcoPrograms();
            }

            QualaliaPrograms opcoButtons = opco.OpcoButtons;

            // Programs found by the directory monitor are merged into the operator's button list
            // by name. Unknown names are added; for known names the new program is logically
            // copied onto the existing entry, and that result is only logged.
            QualaliaPrograms programs = Customization.Publisher.OpenDirectoryMonitor(tracer);
            if ((programs != null) && (programs.ProgramList.Count > 0))
            {
                foreach (QualaliaProgram program in programs.ProgramList)
                {
                    QualaliaProgram p = opcoButtons[program.Name];
                    if (p == null)
                    {
                        builder.Append("*Watch New ").AppendLine(program.Print());
                        opcoButtons.Add(program);
                    }
                    else
                    {
                        QualaliaProgram program2 = p.LogicalCopy(program);
                        builder.Append("*Watch Modified ").AppendLine(program2.Print());
                    }
                }
            }

            // Runs after the watched programs were added, so they also reach the user's buttons.
            AdjustOpCoButtons(opcoButtons, builder, opcoChanged);

            if (checkOpcoAndProfile)
            {
                // Pruning comes after the merge, so every button just added from the operator list
                // survives it.
                RemoveOpCoButton(opcoButtons);
            }

            // Operator programs whose path is missing are hidden rather than removed, so the entry
            // stays in the list.
            foreach (QualaliaProgram p in profile.UserButtons.ProgramList)
            {
                if (!p.PathExist() && (p.ProgramType == L0ApplicationType.Opco))
                {
                    builder.Append("*No Path ").AppendLine(p.Print());
                    p.Mode = L0StartModus.Invisible;
                }
            }

            // The list is replaced by its sorted form before shortcuts are installed from it.
            profile.UserButtons.ProgramList = profile.UserButtons.SortedProgramList();
            profile.UserButtons.InstallShortcuts(tracer);

            // Module defaults are reset only when the operator changed.
            InitializeServiceModules(opcoChanged);

            {
                // On the first start the home zone profile is set with reset.
                bool reset = pd.Started == SetupType.First;
                opco.HomeZone.SetProfile(reset, profile);

                tracer.WriteTraceLine(builder.ToString());

                // Runs last and only adds APN entries the profile lacks.
                CopyOpcoConnectionPrefs(tracer);
            }
        }

        /// <summary>
        /// Copies operator buttons into the user's buttons. Missing names are added, and existing
        /// non-VPN ones take the operator's text, tooltip, mode and image. SMS and VPN buttons
        /// first have their mode set from the SMS permission and the operator's VPN feature.
        /// </summary>
        private static void AdjustOpCoButtons(QualaliaPrograms opcoButtons, StringBuilder sb, bool opcoChanged)
        {
            foreach (QualaliaProgram opcoProgram in opcoButtons.ProgramList)
            {
                if (opcoProgram.ProgramType == L0ApplicationType.Sms)
                {
                    opcoProgram.SetMode(SmsSettings.SmsAllowed);
                }

                if (opcoProgram.ProgramType == L0ApplicationType.VPN)
                {
                    opcoProgram.SetMode(opco.Features.VPN);
                }

                // Lookup is by Name, so a user button with the same name as an operator button is
                // treated as that button.
                QualaliaProgram userProgram = profile.UserButtons[opcoProgram.Name];
                if (userProgram == null)
                {
                    sb.AppendLine(string.Format("*Added Name={0}; Text={1}", opcoProgram.Name, opcoProgram.Text));
                    profile.UserButtons.Add(opcoProgram);
                }
                else if (userProgram.ProgramType != L0ApplicationType.VPN)
                {
                    // Existing VPN buttons skip this update and keep their current values.
                    sb.AppendLine(string.Format("*Update {0}: Text {1}=>{2}", userProgram.Name, userProgram.Text, opcoProgram.Text));
                    userProgram.Text = opcoProgram.Text;
                    userProgram.Tooltip = opcoProgram.Tooltip;
                    userProgram.Mode = opcoProgram.Mode;
                    userProgram.Image = opcoProgram.Image;

                    // Placement (CreateIn and Index) is taken from the operator only when the
                    // operator changed or the list count is zero; otherwise the user's arrangement
                    // is kept.
                    if (opcoChanged || (Profile.UserButtons.ProgramList.Count == 0))
                    {
                        userProgram.CreateIn = opcoProgram.CreateIn;
                        userProgram.Index = opcoProgram.Index;
                    }
                }
            }
        }

        /// <summary>
        /// Remove OpCo buttons not contained in OpCo table
        /// </summary>
        private static void RemoveOpCoButton(QualaliaPrograms buttons)
        {
            lg.Log(TraceLevel.Verbose, "RemoveOpCoButton called from " + StackHandler.GetCaller());

            // Walks from the end so that removing an entry does not shift the entries still to be
            // visited. With an empty list, count is -1 and nothing runs.
            int count = profile.UserButtons.ProgramList.Count - 1;
            if (count >= 0)
            {
                for (int i = count; i >= 0; i--)
                {
                    QualaliaProgram program = profile.UserButtons.ProgramList[i];

                    // It's save to delete other types: User, BL, About
                    if (program.ProgramType != L0ApplicationType.User)
                    {
                        // Matches by name against the operator list; for example, a non-user
                        // button named X stays only if the operator list holds an X.
                        if (buttons.ProgramList.Find(item => item.Name == program.Name) == null)
                        {
                            profile.UserButtons.ProgramList.Remove(program);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clears buttons left by the previous operator before new ones are merged; User buttons
        /// are always kept.
        /// </summary>
        public static void RemoveOpcoPrograms()
        {
            lg.Log(TraceLevel.Verbose, "RemoveOpcoPrograms called from " + StackHandler.GetCaller());

            int count = profile.UserButtons.ProgramList.Count - 1;
            if (count >= 0)
            {
                for (int i = count; i >= 0; i--)
                {
                    // Because && binds tighter than ||, the test removes every type other than
                    // User and VPN, plus VPN buttons whose CreateIn lacks the operator-specific
                    // flag. A VPN button with that flag stays.
                    QualaliaProgram program = profile.UserButtons.ProgramList[i];

                    // It's save to delete other types: User, BL, About
                    if (program.ProgramType != L0ApplicationType.User &&
                        program.ProgramType != L0ApplicationType.VPN ||
                        (
                        program.ProgramType == L0ApplicationType.VPN &&
                        !program.CreateIn.HasFlag(L0Destination.PgmFeaturesApplyOpcoPrefs_VF_specific)))
                    {
                        lg.Log(TraceLevel.Info, "*Removed " + program.Name);
                        profile.UserButtons.ProgramList.Remove(program);
                    }
                }
            }
        }

        /// <summary>
        /// Performs one load into the shared profile while callers hold lockMCP. Cryptographic, XML
        /// and other errors go to InitializeProfile for recovery, while an IOException clears the
        /// profile and is rethrown.
        /// </summary>
        private static void ReadProfileFromFile(Tracer tracer, string path)
        {
            try
            {
                // Marks the profile as not ready while loading, so Profile readers on other
                // threads go to the lock and wait instead of skipping it.
                profileReady = false;
                ProfilesData.InitializeMarketSegments(od.VF_PLMN, od.VF_COUNTRY); // This has to be done first.
                // A fresh instance serves as the starting object for deserialization or template
                // loading.
                profile = new MobileConnectProfile();
                // A missing file is handled as a first run: build from the template or defaults,
                // run Init, then log the reason New with no error.
                if (!File.Exists(path))
                {
                    CreateNewProfile(tracer);
                    Init(tracer);
                    InitializeProfile(tracer, "New", null);
                }
                else
                {
                    // Rewrites the XML file on disk before it is deserialized.
                    MigrateQualaliaPrograms(tracer, path);
                    newProfile = false;
                    MobileConnectProfileSerializer serializer = new MobileConnectProfileSerializer();
                    // Runs after MigrateQualaliaPrograms has rewritten old button entries in the file,
                    // so the serializer only sees the current format.
                    profile = (MobileConnectProfile)Tools.Deserialize(path, serializer, profile, true);
                    // User buttons without text are dropped before Init merges the operator
                    // buttons.
                    profile.UserButtons.ProgramList.RemoveAll(IsInvalidProgram);
                    Init(tracer);
                    // With a null error, InitializeProfile only writes an information entry.
                    InitializeProfile(tracer, "Existing", null);
                }
            }
            catch (CryptographicException e)
            {
                // Errors here, including ones thrown by Init after deserializing, lead to the
                // backup or default recovery in InitializeProfile.
                InitializeProfile(tracer, e.Message, e);
            }
            catch (XmlException e)
            {
                InitializeProfile(tracer, e.Message, e);
            }
            catch (IOException)
            {
                // Cleared so that the lazy Profile getter tries again. profileReady also stays
                // false, because the rethrow skips the line that sets it.
                profile = null;
                throw;
            }
            catch (Exception e)
            {
                InitializeProfile(tracer, e.Message, e);
            }

            profileReady = true;
        }

        /// <summary>
        /// Predicate for RemoveAll. A User-type button with null or empty Text is invalid and
        /// traced; other types may have empty text.
        /// </summary>
        private static bool IsInvalidProgram(QualaliaProgram pr)
        {
            bool invalid = string.IsNullOrEmpty(pr.Text) && (pr.ProgramType == L0ApplicationType.User);
            if (invalid)
            {
                using (Tracer tracer = new Tracer())
                {
                    tracer.WriteTraceLine("QualaliaProgram of type User must have a Text. \"{0}\" removed.", pr.Print());
                }
            }

            return invalid;
        }

        /// <summary>
        /// Fills profile from the template file when one is present and otherwise keeps the current
        /// instance, then applies the operator's defaults and sets newProfile.
        /// </summary>
        private static void CreateNewProfile(Tracer tracer)
        {
            tracer.WriteTraceLine("Create new profile.");

            MobileConnectProfileSerializer serializer = new MobileConnectProfileSerializer();

            // Uses plain concatenation, so TemplatesDirectory must end with a path separator.
            string filePath = fd.TemplatesDirectory + "MobileBroadbandProfile.xml";

            if (File.Exists(filePath))
            {
                tracer.WriteTraceLine("Read template: " + filePath);
                profile = (MobileConnectProfile)Tools.Deserialize(filePath, serializer, profile, true);
            }

            // Operator limits are applied when either the data limit or the time limit is zero;
            // for example, a template with a data limit but Time 0 still gets the operator's WWAN
            // limits.
            if (profile.UsageData.WWAN.Data == 0 || profile.UsageData.WWAN.Time == 0)
            {
                profile.UsageData.WWAN.SetLimits(opco.UsageView.UsageLimits.WWAN);
            }

            if (profile.UsageData.WLAN.Data == 0 || profile.UsageData.WLAN.Time == 0)
            {
                profile.UsageData.WLAN.SetLimits(opco.UsageView.UsageLimits.WLAN);
            }

            profile.Gui.CopyValuesFromMiscData(OpcoSettings.Profile.Misc);

            profile.Notification.AskBeforeShowingUsageDisclaimer = opco.UsageView.UsageLimits.WarnDisplay;
            profile.SwitchingBehaviour.Initialize(opco.AlwaysBestConnected.SwitchingBehaviour);
            profile.ABC.InCorporateScenario = opco.AlwaysBestConnected.AutoVpn.VpnGlobal;

            newProfile = true;
        }

        /// <summary>
        /// Logs why the profile was initialized. With a non-null error it also recovers: it loads
        /// the backup file, or else the template or defaults, writes the result to the profile file
        /// and runs Init again.
        /// </summary>
        private static void InitializeProfile(Tracer tracer, string reason, Exception error)
        {
            IEnvironmentData env = EnvironmentData.GetInstance();

            // Diagnostic text with the product, hardware, boot time and operator, written to the
            // event log in both branches.
            string s = string.Format("Reason={0} {1}\r\n{2} Boot={3}\r\n{4}", reason, env.Product, env.Hardware, env.OperatingSystem.BootTime, env.Opco);

            try
            {
                MobileConnectProfileSerializer serializer = new MobileConnectProfileSerializer();
                if (error != null)
                {
                    EventLogHandler.Write(s, false, EventLogEntryType.Error);
                    tracer.WriteErrorLine(s + Environment.NewLine + error.ToString());

                    // Try backup
                    string backup = Path.Combine(fd.TempDirectory, MisaliaSettings.MobileBroadbandProfileBackup);
                    // This is the backup copy made by the public Save.
                    if (File.Exists(backup))
                    {
                        FileInfo fi = new FileInfo(backup);
                        tracer.WriteTraceLine("Read backup from {0} created {1} last written {2}", backup, fi.CreationTime, fi.LastWriteTime);
                        profile = (MobileConnectProfile)Tools.Deserialize(backup, serializer, profile, true);
                    }
                    else
                    {
                        // Use the defaults
                        CreateNewProfile(tracer);
                    }

                    tracer.WriteErrorLine("Use new profile: " + profile.ToString());
                    // Written before Init runs, so the file receives the profile as loaded, before
                    // Init decrypts its passwords in memory.
                    Tools.Serialize(fd.MobileConnectProfileFileName, serializer, profile);

                    // Init runs again on the recovered profile, rebuilding preferredLocation and
                    // redoing the operator merge.
                    Init(tracer);
                }
                else
                {
                    EventLogHandler.Write(s, false, EventLogEntryType.Information);
                    tracer.WriteTraceLine("InitializeProfile Reason={0}", reason);
                }
            }
            catch (Exception e)
            {
                string error2 = string.Format("Initialize Profile: Second chance failed:{0}", e.Message);
                tracer.WriteErrorLine(error2);
                EventLogHandler.Write(error2, false, EventLogEntryType.Error);

                // The last fallback is an empty profile, which is initialized but not written to
                // disk.
                profile = new MobileConnectProfile();
                Init(tracer);
            }
        }

        /// <summary>
        /// Decrypts Pass and InteractivePass of each preference in place when they look encrypted;
        /// other values are left as they are.
        /// </summary>
        private static void DecryptPasswords(ConnectionPreferences connectionPreferences)
        {
            List<ConnectionPreference> l = connectionPreferences.ConnectionSettingsList;
            string pw;

            foreach (ConnectionPreference p in l)
            {
                pw = p.Pass;
                // Only values longer than 128 characters, ending with a semicolon and accepted by
                // IsEncrypted are decrypted. A short or plain password never reaches TryDecrypt.
                if (!string.IsNullOrEmpty(pw) &&
                    pw.Length > 128 &&
                    pw.EndsWith(";", StringComparison.Ordinal) &&
                    ProtectionHandler.IsEncrypted(pw))
                {
                    p.Pass = ProtectionHandler.TryDecrypt(p.Pass);
                }

                pw = p.InteractivePass;
                if (!string.IsNullOrEmpty(pw) &&
                    pw.Length > 128 &&
                    pw.EndsWith(";", StringComparison.Ordinal) &&
                    ProtectionHandler.IsEncrypted(pw))
                {
                    p.InteractivePass = ProtectionHandler.TryDecrypt(p.InteractivePass);
                }
            }
        }

        /// <summary>
        /// Prepares a freshly read profile for use; every read path, including recovery, calls it.
        /// </summary>
        private static void Init(Tracer tracer)
        {
            profile.WindowsLocs.SaveScreenResolution();
            windowsSettings = profile.WindowsLocs;
            // Location storage is tied to the profile file name and the profile's window settings;
            // ReadLocation and SaveLocation use this instance.
            preferredLocation = new PreferredLocation(fd.MobileConnectProfileFileName, windowsSettings);

            profile.SetParents();
            // Passwords stay decrypted in memory; Save encrypts only the copy that it writes.
            DecryptPasswords(profile.ConnectionData);

            // Runs the merge without an operator change, but with pruning of operator buttons the
            // operator no longer lists.
            CheckAgainstOpCo(tracer, false, true);
            // First start only: SMS settings come from the operator, the GUI is forced visible
            // unless IsQualaliaProfessional is true, and FirstConnect is set.
            if (EnvironmentData.GetInstance().Product.Started == SetupType.First)
            {
                SmsSettings.InitializeFromOpco(tracer);
                if (!EnvironmentData.GetInstance().Product.IsQualaliaProfessional)
                {
                    profile.Gui.ForceGuiVisible = true;
                }

                profile.UsageData.FirstConnect = true;
            }

            // Cleared last, so the changes made while loading and merging do not count as
            // modifications.
            profile.ConnectionData.Modified = false;
        }

        /// <summary>
        /// Fills or refreshes a module list from the operator's modules by bearer type. Without
        /// reset, a non-empty list is left unchanged. Modules the operator lacks are kept in either
        /// case.
        /// </summary>
        private static void InitializeServiceModulesFromOPCO(ServiceModules currentModules, ServiceModules opcoModules, bool reset)
        {
            if (reset || currentModules.Modules.Count == 0)
            {
                List<RankModuleType> rmodules = opcoModules.BearerTypes();
                foreach (RankModuleType type in rmodules)
                {
                    ServiceModule opcoModule = opcoModules[type];
                    ServiceModule existingMod = currentModules[type];
                    // A missing bearer type gets the operator's module; an existing one copies
                    // that module's properties.
                    if (existingMod == null)
                    {
                        currentModules.Add(opcoModule);
                    }
                    else
                    {
                        existingMod.CopyPropertiesFromModule(opcoModule);
                    }
                }

                lg.Log(System.Diagnostics.TraceLevel.Verbose, "InitializeServiceModulesFromOPCO: " + currentModules);
            }
        }

        /// <summary>
        /// Adds operator APN accounts as connection preferences when the account type is set, the
        /// sort order is positive, and no preference with the same name and APN exists. Any
        /// exception is traced, and the remaining accounts are skipped.
        /// </summary>
        private static void CopyOpcoConnectionPrefs(Tracer tracer)
        {
            try
            {
                foreach (WWANProfile wp in OpcoSettings.Profile.ApnList.ApnAccounts)
                {
                    if (wp.Account != AccountType.None && !IsConnectionPreferenceDefined(wp) && wp.SortOrder > 0)
                    {
                        // Every entry is built with AccountType.Wifi, whatever its own Account
                        // value, so the Wifi fields (name, addresses, sort order, WINS) are
                        // copied.
                        ConnectionPreference cp = CreateConnectionPreference(AccountType.Wifi, wp);
                        tracer.WriteTraceLine("NEW: " + cp);
                        ProfilesData.SetConnectionPreference(cp, OpcoSettings.Profile);
                    }
                }
            }
            catch (Exception e)
            {
                tracer.WriteErrorLine(e);
            }
        }

        private static bool IsConnectionPreferenceDefined(WWANProfile p)
        {
            foreach (ConnectionPreference cp in profile.ConnectionData)
            {
                // Both Name and APN must match, so the same name with another APN counts as not
                // defined.
                if (cp.Name == p.Name && cp.ApnName == p.APN)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Removes the OPCO dependend QualaliaPrograms and adds OpacType=User and ProgramFeaturesInToolbar.
        /// </summary>
        private static void MigrateQualaliaPrograms(Tracer tracer, string fn)
        {
            // Works on the raw XML so that old attributes can be changed before the serializer
            // sees them. The file is saved back only when migration runs.
            XmlDocument doc = new XmlDocument();
            doc.Load(fn);
            XmlNodeList nodes = doc.GetElementsByTagName("QualaliaProgram");
            // Takes the first UserButtons element under the root; the indexer yields null when
            // none exists, which ends the migration.
            XmlElement userButtons = (XmlElement)doc.SelectNodes("MobileConnectProfile/UserButtons")[0];
            if (userButtons == null)
            {
                tracer.WriteErrorLine("No UserButtons!");
                return;
            }

            XmlAttribute attrVersion = userButtons.Attributes["Version"];
            // A Version attribute marks the current format, so the file is left unchanged.
            if (attrVersion != null)
            {
                tracer.WriteTraceLine("Version= " + attrVersion.Value);
                return;
            }

            tracer.WriteTraceLine("Count= " + nodes.Count);
            int count = nodes.Count - 1;
            if (count >= 0)
            {
                // Walks backwards because MigrateQualaliaProgram can remove the node being visited.
                for (int i = count; i >= 0; i--)
                {
                    XmlElement e = (XmlElement)nodes[i];
                    MigrateQualaliaProgram(tracer, e, userButtons);
                }
            }

            tracer.WriteTraceLine("Save");
            // Saved even when no QualaliaProgram elements were found.
            doc.Save(fn);
        }

        /// <summary>
        /// Converts one old button element. When IsOPCO is true the element is removed. Otherwise
        /// IsOPCO and InToolbar are dropped, Type becomes User, and CreateIn is set from InToolbar:
        /// false gives All, while a missing or true InToolbar gives UsrToolbar.
        /// </summary>
        private static void MigrateQualaliaProgram(Tracer tracer, XmlElement p, XmlElement userButtons)
        {
            bool inToolbar = true;
            L0Destination cr = L0Destination.All;
            L0ApplicationType tp = L0ApplicationType.User;
            string n = p.Attributes["Name"].Value;
            tracer.WriteTraceLine("Name= " + n);
            // An existing Type is only traced; it is overwritten with User below.
            XmlAttribute attrType = p.Attributes["Type"];
            if (attrType != null)
            {
                tracer.WriteTraceLine("Type= " + attrType.Value);
            }

            // Old operator buttons are removed from the file; AdjustOpCoButtons adds buttons from
            // the operator table by name when they are missing.
            XmlAttribute attrIsOpco = p.Attributes["IsOPCO"];
            if (attrIsOpco != null && Tools.IsTrue(attrIsOpco.Value))
            {
                tracer.WriteTraceLine("Remove " + n + "(" + tp + ")");
                userButtons.RemoveChild(p);
                return;
            }

            tp = L0ApplicationType.User;
            if (attrIsOpco != null)
            {
                tracer.WriteTraceLine("Remove IsOPCO=false");
                p.Attributes.Remove(attrIsOpco);
            }

            XmlAttribute attrInToolbar = p.Attributes["InToolbar"];
            if (attrInToolbar != null && Tools.IsFalse(attrInToolbar.Value))
            {
                inToolbar = false;
            }

            if (attrInToolbar != null)
            {
                tracer.WriteTraceLine("Remove InToolbar");
                p.Attributes.Remove(attrInToolbar);
            }

            if (inToolbar)
            {
                cr = L0Destination.UsrToolbar;
            }

            tracer.WriteTraceLine("SetAttribute Tye=" + tp);
            p.SetAttribute("Type", tp.ToString());
            tracer.WriteTraceLine("SetAttribute CreateIn=" + cr);
            p.SetAttribute("CreateIn", cr.ToString());
        }

        /// <summary>
        /// Encrypts both passwords of each preference in place; a null container is ignored.
        /// </summary>
        private static void EncryptPasswords(ConnectionPreferences connectionPreferences)
        {
            if (connectionPreferences == null)
            {
                return;
            }

            List<ConnectionPreference> l = connectionPreferences.ConnectionSettingsList;
            foreach (ConnectionPreference p in l)
            {
                p.Pass = ProtectionHandler.TryEncrypt(p.Pass);
                p.InteractivePass = ProtectionHandler.TryEncrypt(p.InteractivePass);
            }
        }

        /// <summary>
        /// Writes the given settings to path unless their binary form matches the previous save. It
        /// returns the shared profile field whether or not it writes. Failures are logged and
        /// rethrown as OneParamException with FileWriteError.
        /// </summary>
        private static MobileConnectProfile Save(Tracer tracer, MobileConnectProfile mobileConnectSettings, string path)
        {
            if (mobileConnectSettings == null)
            {
                throw new ArgumentNullException("mobileConnectSettings");
            }

            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentNullException("path");
            }

            lock (MisaliaSettings.lockMCP)
            {
                MobileConnectProfile result = null;
                try
                {
                    // BinaryFormatter needs the whole object graph to be serializable. The 0x8000
                    // passed to the stream is only an initial capacity, which grows as needed.
                    BinaryFormatter formatter = new BinaryFormatter();
                    MemoryStream stream = new MemoryStream(0x8000);

                    formatter.Serialize(stream, mobileConnectSettings);
                    stream.Flush();
                    // The length test comes first so that memcmp stays within both arrays. Equal
                    // lengths with equal bytes mean nothing changed, so no file is written.
                    if ((memSave.Length == stream.Length) && (memcmp(memSave.ToArray(), stream.ToArray(), (UIntPtr)((uint)stream.Length)) == 0))
                    {
                        return profile;
                    }

                    // Copies the new bytes into memSave from its start, for the next comparison.
                    memSave.Position = 0L;
                    // Rewound so the Deserialize call below reads from the first byte.
                    stream.Position = 0L;
                    stream.WriteTo(memSave);

                    // Deserializing the bytes gives a separate copy, so the password encryption
                    // and screen resolution below change only that copy.
                    result = (MobileConnectProfile)formatter.Deserialize(stream);
                    stream.Dispose();
                    EncryptPasswords(result.ConnectionData);
                    if (result.WindowsLocs != null)
                    {
                        result.WindowsLocs.SaveScreenResolution();
                    }

                    MobileConnectProfileSerializer serializer = new MobileConnectProfileSerializer();
                    // The encrypted copy is what reaches the file.
                    Tools.Serialize(path, serializer, result);
                    return profile;
                }
                catch (Exception e)
                {
                    // Dump text for the log: the clone, or NULL when the failure came before
                    // cloning.
                    string d = "NULL";
                    if (result != null)
                    {
                        d = result.ToString();
                    }

                    lg.Log(System.Diagnostics.TraceLevel.Error, e, "SaveMobileConnectSettings" + Environment.NewLine
                                                                               + mobileConnectSettings + Environment.NewLine + ";Cloned=" + d + Environment.NewLine + DumpClassObject.DisplayObject(mobileConnectSettings));

                    // Callers receive a FileWriteError carrying the path; the original exception
                    // goes only to the log.
                    throw new OneParamException("Save MobileBroadbandProfile.XML", MessageID.FileWriteError, path);
                }
            }
        }
    }
}
