/*
 * Gathers hardware details for setup: WMI supplies the computer's manufacturer and model, the
 * registry supplies the OEM id, and WMI and the file system supply diagnostic text. The
 * constructor fills static fields that every instance shares and reads, so the last instance built
 * sets what all instances report. The OemDetermined and VF_OEMID setters write each new value to
 * the registry as well as to the field. GetDriverInfos fills the shared sysFiles list through
 * LookForSysFiles, compares each entry with the Windows drivers folder through LookInWinDrivers,
 * and empties the list when it finishes. CheckWirelessConnection runs one WQL query and maps the
 * adapter's status code through PrintNetConnectionStatus.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Text;
using Galrotro.Base.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.Platform {
    /// <summary>
    /// <para>This data access class is used in the setup</para>
    /// </summary>
    /// <exclude/>
    internal class HardwareData : IHardwareData {
        /// <summary>
        /// Registry value name under which the OEM id is read and written.
        /// </summary>
        private const string OEM_ID = "VF_OEMID";
        private const string OEM_DETERMINED = "OemDetermined";

        //this object should stay in platform, not contracts
        private enum NetConnectionStatus {
            /// <summary>
            /// Codes 0 to 12 follow the values of the Win32_NetworkAdapter NetConnectionStatus
            /// property; PrintNetConnectionStatus returns NotDefined for any other text.
            /// </summary>
            Disconnected = 0,
            Connecting = 1,
            Connected = 2,
            Disconnecting = 3,
            HardwareNotPresent = 4,
            HardwareDisabled = 5,
            HardwareMalfunction = 6,
            MediaDisconnected = 7,
            Authenticating = 8,
            AuthenticationSucceded = 9,
            AuthenticationFailed = 10,
            InvalidAddress = 11,
            CredentialsRequired = 12,
            NotDefined = 20,
            NotFound = 21
        }

        /// <summary>
        /// Static, so every HardwareData instance shares these values and each constructor call
        /// overwrites them.
        /// </summary>
        private static string model;
        private static string manuFacturer;
        private static OemDeterminedMode oemDetermined;
        private static string oemid;

        /// <summary>
        /// Working list that is only valid during one GetDriverInfos call; the finally block there
        /// sets it back to null.
        /// </summary>
        private static List<SysFile> sysFiles;

        /// <summary>
        /// Constructor, reads manufacturer and model and determines the OEM id
        /// </summary>
        public HardwareData(SetupType newBuild) {
            // For a new build the stored OEM mode and OEM id are cleared first, so the registry
            // lookup below finds no id and the manufacturer is used instead.
            if (newBuild == SetupType.NewBuild) NewBuildSetup();


            try
            {
                // If WMI returns several instances, the last one wins; if it returns none, model
                // stays as it was and is trimmed below.
                var s = new ManagementClass("Win32_ComputerSystem");
                ManagementObjectCollection cimObjectCollection = s.GetInstances();
                foreach (ManagementObject cimObject in cimObjectCollection)
                {
                    PropertyData pd = cimObject.Properties["ManuFacturer"];
                    manuFacturer = (string)pd.Value;
                    manuFacturer = manuFacturer.Trim();

                    pd = cimObject.Properties["Model"];
                    model = (string)pd.Value; // Keep origin string case
                }
                cimObjectCollection.Dispose();
                s.Dispose();
            }
            catch (NotImplementedException)
            {
                // Mono has no WMI: manufacturer and model stay unknown (empty).
                manuFacturer = string.Empty;
                model = string.Empty;
            }

            // Runs after the WMI block and after the catch, so both paths end with a trimmed
            // model.
            model = model.Trim();

            // The value read here decides the mode: for example, an empty result with manufacturer
            // "Acme" sets VF_OEMID to "Acme" with mode Preset, while a stored id is written back
            // unchanged with mode Unknown.
            oemid = RegistryData.ReadMisaliaRegistry(RegistryData.Where.Common, OEM_ID);
            if (string.IsNullOrEmpty(oemid)) {
                // Both property setters also write their value to the registry, so the chosen id
                // and mode are persisted at once.
                VF_OEMID = manuFacturer; //take this first, to be overwritten later
                OemDetermined = OemDeterminedMode.Preset;
            }
            else {
                VF_OEMID = oemid;
                OemDetermined = OemDeterminedMode.Unknown;
            }
        }

        /// <summary>
        /// Prints out all information from member instances
        /// </summary>
        public override string ToString() {
            // Concatenation with null fields gives empty text, so the catch only reports an
            // unexpected failure as a string and does not throw.
            try {
                return "HardwareData " + model +
                    " from " + manuFacturer + 
                    " OEM=" + oemid + "(" + oemDetermined+ ")" ;
            }
            catch (Exception ex) {
                return "ToString-Error: " + ex;
            }
        }

        /// <summary>
        /// Returns the model name
        /// </summary>
        public string Model {
            get { return model; }
        }

        /// <summary>
        /// Returns the manufacturer name of the device
        /// </summary>
        public string ManuFacturer {
            get { return manuFacturer; }
        }

        /// <summary>
        /// Reads come from the shared static field; every set also stores the enum name under
        /// OemDetermined in the registry.
        /// </summary>
        public OemDeterminedMode OemDetermined {
            get { return oemDetermined; }
            set {
                oemDetermined = value;
                RegistryData.WriteVfUser(OEM_DETERMINED, oemDetermined.ToString());
            }
        }

        /// <summary>
        /// Returns the VF OEM ID
        /// based on manufacturer information
        /// </summary>
        public string VF_OEMID {
            get { return oemid; }
            // Setting updates the shared field and writes the same value to the registry under
            // VF_OEMID.
            set {
                oemid = value;
                RegistryData.WriteVfUser(OEM_ID, oemid);
            }
        }

        /// <summary>
        /// Builds a text dump of every Win32_ComputerSystem instance, the caption line first and
        /// then one line per non-null property via AddPropertyLine.
        /// </summary>
        public string GetComputerSystem() {
            var sb = new StringBuilder(2000);

            sb.AppendLine("==================Win32_ComputerSystem");

            var s = new ManagementClass("Win32_ComputerSystem");
            ManagementObjectCollection cimObjectCollection = s.GetInstances();
            foreach (ManagementObject cimObject in cimObjectCollection) {
                var name = (string) cimObject["Caption"];

                sb.AppendLine(name);

                foreach (PropertyData pd in cimObject.Properties) {
                    AddPropertyLine(sb, pd);
                }
            }
            cimObjectCollection.Dispose();
            s.Dispose();

            return sb.ToString();
        }

        /// <summary>
        /// Lists signed drivers as fixed-width rows: name padded to 80, version to 14, date to 24,
        /// then the INF name.
        /// </summary>
        public string ListSignedDrivers() {
            var sb = new StringBuilder(8000);

            sb.AppendLine("==================Win32_PnPSignedDriver");
            // Header text only; its tab spacing is meant to line up with the padded columns below.
            sb.AppendLine("FriendlyName\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t   |DriverVersion |DriverDate");

            var s = new ManagementClass("Win32_PnPSignedDriver");
            ManagementObjectCollection cimObjectCollection = s.GetInstances();

            foreach (ManagementObject cimObject in cimObjectCollection) {
                var name = (string) cimObject["FriendlyName"];
                // The name falls back from FriendlyName to DeviceName to Description, and "*na*"
                // marks that all three were empty.
                if (string.IsNullOrEmpty(name)) name = (string) cimObject["DeviceName"];
                if (string.IsNullOrEmpty(name)) name = (string) cimObject["Description"];
                if (string.IsNullOrEmpty(name)) name = "*na*";

                // Drivers with no usable name are skipped; the date and INF name may still print
                // as "*na*".
                if (name != "*na*") {
                    var drVer = (string) cimObject["DriverVersion"];
                    if (string.IsNullOrEmpty(drVer)) drVer = "*na*";

                    var drDate = (string) cimObject["DriverDate"];
                    if (string.IsNullOrEmpty(drDate)) drDate = "*na*";

                    var inf = (string) cimObject["InfName"];
                    if (string.IsNullOrEmpty(inf)) inf = "*na*";

                    // Only drivers that report a version are written, so a named driver with no
                    // DriverVersion produces no row.
                    if (drVer != "*na*") {
                        sb.Append(name.PadRight(80));
                        sb.Append("|").Append(drVer.PadRight(14));
                        sb.Append("|").Append(drDate.PadRight(24));
                        sb.Append("|").AppendLine(inf);
                    }
                }
            }
            cimObjectCollection.Dispose();
            s.Dispose();

            return sb.ToString();
        }

        /// <summary>
        /// Writes one property as " Name.......: value", with the name dot-padded to 30 characters;
        /// null values add nothing.
        /// </summary>
        internal static void AddPropertyLine(StringBuilder sb, PropertyData prop) {
            if (prop.Value != null) {
                Type prtyValueType = prop.Value.GetType();
                // Array values are written one element per line under a dot-filled label, so the
                // output stays one value per line.
                if (prtyValueType.IsArray) {
                    try {
                        switch (prtyValueType.FullName) {
                            // A ushort array cannot be cast to object[], so it has its own branch
                            // that prints each element.
                            case "System.UInt16[]":
                                var ui16Array = (ushort[]) prop.Value;
                                foreach (var ui16 in ui16Array) {
                                    sb.Append(" ").Append(".".PadRight(30, '.')).Append("  ").AppendLine(ui16.ToString());
                                }
                                break;

                            default:
                                // Other value-type arrays fail this cast; the catch then writes
                                // "??" in place of the elements.
                                var o = (object[]) prop.Value;
                                sb.Append(" ").Append(prop.Name.PadRight(30, '.')).Append(": ").AppendLine("[]");
                                foreach (var u in o) {
                                    sb.Append(" ").Append(".".PadRight(30, '.')).Append("  ").AppendLine(u.ToString());
                                }
                                break;
                        }
                    }
                    catch (Exception) {
                        // Reached when the cast or an element's ToString fails, so one bad
                        // property does not stop the rest of the dump.
                        sb.Append(" ").Append(prop.Name.PadRight(30, '.')).Append(": ").AppendLine("??");
                    }
                } else {
                    sb.Append(" ").Append(prop.Name.PadRight(30, '.')).Append(": ").AppendLine(prop.Value.ToString());
                }
            }
        }

        /// <summary>
        /// Maps the status code WMI returns as text, for example "2" to Connected; text outside "0"
        /// to "12", including null, gives NotDefined.
        /// </summary>
        private static NetConnectionStatus PrintNetConnectionStatus(string netConnectionStatus) {
            switch (netConnectionStatus) {
                case "0": {
                    return NetConnectionStatus.Disconnected;
                }
                case "1": {
                    return NetConnectionStatus.Connecting;
                }
                case "2": {
                    return NetConnectionStatus.Connected;
                }
                case "3": {
                    return NetConnectionStatus.Disconnecting;
                }
                case "4": {
                    return NetConnectionStatus.HardwareNotPresent;
                }
                case "5": {
                    return NetConnectionStatus.HardwareDisabled;
                }
                case "6": {
                    return NetConnectionStatus.HardwareMalfunction;
                }
                case "7": {
                    return NetConnectionStatus.MediaDisconnected;
                }
                case "8": {
                    return NetConnectionStatus.Authenticating;
                }
                case "9": {
                    return NetConnectionStatus.AuthenticationSucceded;
                }
                case "10": {
                    return NetConnectionStatus.AuthenticationFailed;
                }
                case "11": {
                    return NetConnectionStatus.InvalidAddress;
                }
                case "12": {
                    return NetConnectionStatus.CredentialsRequired;
                }
                // NotFound is never returned here, so callers see NotDefined for any unknown code.
                default: {
                    return NetConnectionStatus.NotDefined;
                }
            }
        }

        /// <summary>
        /// Returns a report of .sys files under driverDirectory compared with the files of the same
        /// name in the Windows drivers folder, an empty string when none are found, or the
        /// exception text on failure.
        /// </summary>
        public string GetDriverInfos(string driverDirectory) {
            try {
                var ourDriversFolder = driverDirectory;
                // The trailing separator is removed so the folder prints and is searched in one
                // form.
                ourDriversFolder = Tools.EnsureNotEndsWith(ourDriversFolder, OsSpecific.DirectorySeparatorString);

                var sb = new StringBuilder(8000);
                sb.Append(">>>DriverInfos: Windows Drivers:\t\t  ");
                sb.AppendLine(Environment.GetFolderPath(Environment.SpecialFolder.System)+"\\drivers");

                sb.Append("Mobile Broadband Drivers: ").AppendLine(ourDriversFolder);
                sb.AppendLine("Driver\t\t\t\t\t\t\t|Windows Vers.\t\t\t |MC Vers.\t\t\t\t  |Windows Date\t\t   |MobileBroadband Date  ");

                // LookForSysFiles fills this static list, so it must be created before the call.
                sysFiles = new List<SysFile>();
                LookForSysFiles(ourDriversFolder);

                if (sysFiles.Count > 0) {
                    foreach (var sf in sysFiles) {
                        LookInWinDrivers(sf);

                        // "!" marks a driver with no file of the same name in the Windows drivers
                        // folder.
                        if (string.IsNullOrEmpty(sf.WinFn)){
                            sb.Append("!").AppendLine(sf.Print());
                            continue;
                        }


                        // "=" marks identical version strings, compared exactly as text.
                        if (sf.WinVersion == sf.OurVersion) { 
                            sb.Append("=").AppendLine(sf.Print());
                            continue;
                        }

                        // The ordinal comparison goes character by character, so "9.1" sorts after
                        // "10.0"; ">" means the Windows string sorts higher, "<" means it sorts
                        // lower.
                        if (String.Compare(sf.WinVersion, sf.OurVersion, StringComparison.Ordinal) > 0) { 
                            sb.Append(">").AppendLine(sf.Print());
                        } else { 
                            sb.Append("<").AppendLine(sf.Print()); 
                        }
                    }
                    return sb.ToString();
                }

                // No .sys file found gives an empty string rather than the header lines.
                return string.Empty;
            }
            catch (Exception ex) {
                return ex.ToString();
            }
            finally {
                // Clearing and nulling the shared list means the next call starts from a fresh
                // list.
                if (sysFiles != null)
                    sysFiles.Clear();
                sysFiles = null;
            }
        }

        /// <summary>
        /// Walks dir and every subfolder recursively and adds one SysFile to sysFiles for each file
        /// whose extension is ".sys", matched without regard to case.
        /// </summary>
        private static void LookForSysFiles(string dir) {
            var di = new DirectoryInfo(dir);
            FileSystemInfo[] entries = di.GetFileSystemInfos();
            foreach (FileSystemInfo fsi in entries) {
                var subDi = fsi as DirectoryInfo;
                if (subDi != null) { //dir
                    LookForSysFiles(subDi.FullName);
                }

                var fi = fsi as FileInfo;
                if (fi != null) {
                    var filename = fi.FullName;
                    // The extension test ignores case, so "DRIVER.SYS" and "driver.sys" both
                    // match.
                    if (fi.Extension.Equals(".sys", StringComparison.OrdinalIgnoreCase)) {
                        var sf = new SysFile();
                        sf.OurFullName = filename;
                        sf.OurFn = fi.Name;
                        // Creation time is stored as text in the current culture's format; the
                        // version may be null when the file has no version resource.
                        sf.OurDate = fi.CreationTime.ToString();
                        FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(filename);
                        sf.OurVersion = fileVersionInfo.FileVersion;
                        sysFiles.Add(sf);
                    }
                }
            }
        }

        /// <summary>
        /// Fills the Windows fields of sf only when a file with the same name exists in the system
        /// drivers folder; otherwise WinFn stays empty.
        /// </summary>
        private static void LookInWinDrivers(SysFile sf) {
            // The match is by file name alone, not by the subfolder the file was found in.
            var winSysFile = Environment.GetFolderPath(Environment.SpecialFolder.System) + "\\drivers\\" + sf.OurFn;
            if (File.Exists(winSysFile)) {
                var fi = new FileInfo(winSysFile);
                sf.WinFn = fi.Name;
                sf.WinFullName = fi.FullName;
                sf.WinDate = fi.CreationTime.ToString();
                FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(winSysFile);
                sf.WinVersion= fileVersionInfo.FileVersion;
            }
        }

        /// <summary>
        /// Returns true only when the first adapter whose NetConnectionID equals connection reports
        /// Disconnected, Connected or MediaDisconnected; no match or any error gives false.
        /// </summary>
        public bool CheckWirelessConnection(string connection) {
            string sQuery = "SELECT Caption, NetConnectionID, NetConnectionStatus FROM Win32_NetworkAdapter";

            try {
                // Backslashes and single quotes are escaped for the WQL string literal, so "Wi-Fi"
                // yields WHERE NetConnectionID = 'Wi-Fi'; a null name is searched as an empty
                // string.
                var escapedConnection = (connection ?? string.Empty).Replace("\\", "\\\\").Replace("'", "\\'");
                sQuery = sQuery + " WHERE NetConnectionID = '" + escapedConnection + "'";

                var selectQuery = new SelectQuery(sQuery);
                var scope = new ManagementScope("\\\\.\\root\\CIMV2");
                var searcher = new ManagementObjectSearcher(scope, selectQuery);
                ManagementObjectCollection moc = searcher.Get();

                try {
                    // Only the first result is examined because both branches of the switch
                    // return.
                    foreach (ManagementObject queryObj in moc) {
                        NetConnectionStatus netConnectionStatus = NetConnectionStatus.NotDefined;
                        var netConnectionStatusAsString = queryObj["NetConnectionStatus"].ToString();
                        var caption = (string) queryObj["Caption"];

                        netConnectionStatus = PrintNetConnectionStatus(netConnectionStatusAsString);

                        EnvironmentData.BaseLogger.Log(TraceLevel.Verbose, "CheckWirelessConnection NetConnectionID=" + connection + Environment.NewLine
                                                        + "*NetConnectionStatus=" + netConnectionStatus + Environment.NewLine
                                                        + "*Caption=" + caption);

                        // A known adapter that is connected, disconnected or without media counts
                        // as present; states such as HardwareDisabled or Authenticating count as
                        // not.
                        switch (netConnectionStatus) {
                            case NetConnectionStatus.Disconnected:
                            case NetConnectionStatus.Connected:
                            case NetConnectionStatus.MediaDisconnected: {
                                return true;
                            }
                            default: {
                                return false;
                            }
                        }
                    }
                }
                finally {
                    moc.Dispose();
                    searcher.Dispose();
                }
            }
            catch (Exception ex) {
                EnvironmentData.BaseLogger.Log(TraceLevel.Error, ex, "CheckWirelessConnection: " + sQuery);
            }

            // Reached when the query matched no adapter or an exception was logged.
            return false;
        }

        /// <summary>
        /// Clears the stored OEM mode and, through the VF_OEMID setter, the stored OEM id, for a
        /// new build.
        /// </summary>
        private void NewBuildSetup() {
            RegistryData.WriteVfUser(OEM_DETERMINED, string.Empty);
            VF_OEMID = string.Empty;
        }

        /// <summary>
        /// Pairs one driver file found under the driver folder with the file of the same name in
        /// the Windows drivers folder, for one report line.
        /// </summary>
        private class SysFile {
            private string winFn;
            private string ourFn;
            private string ourFullName;
            private string winFullName;
            private string winVersion;
            private string ourVersion;
            private string winDate;
            private string ourDate;

            /// <summary>
            /// Every field starts empty rather than null, so ToString and Print can concatenate and
            /// pad without checks.
            /// </summary>
            internal SysFile() {
                winFn = string.Empty;
                ourFn = string.Empty;
                ourFullName = string.Empty;
                winFullName = string.Empty;
                winVersion = string.Empty;
                ourVersion = string.Empty;
                winDate = string.Empty;
                ourDate = string.Empty;
            }
            public override string ToString() {
                return this.ourFullName + "; WinVer= " + winVersion + "; OurVers="
                    + ourVersion + Environment.NewLine +
                    "  WinDate=" + winDate + "; OurDate=" + ourDate +
                    "; OurFullName=" + OurFullName +
                    "; WinFullName=" + WinFullName;
            }
            /// <summary>
            /// Formats one fixed-width report row: file name padded to 32, the two versions to 24
            /// each and the two dates to 20 each.
            /// </summary>
            internal string Print() { 
                    try {
                        // FileVersion can be null; these lines replace null with empty so that
                        // PadRight below does not fail.
                        if (string.IsNullOrEmpty(ourVersion)) ourVersion = string.Empty;
                        if (string.IsNullOrEmpty(winVersion)) winVersion = string.Empty;
                        if (string.IsNullOrEmpty(winDate)) winDate = string.Empty;
                        if (string.IsNullOrEmpty(ourDate)) ourDate = string.Empty;

                        // The columns line up with the header that GetDriverInfos writes, and the
                        // marker character is added by the caller.
                        var line = ourFn.PadRight(32) + "|" +
                                   WinVersion.PadRight(24) + "|" +
                                   OurVersion.PadRight(24) + "|" +
                                   WinDate.PadRight(20) + "|" +
                                   OurDate.PadRight(20);
                        return line;
                    }
                    catch (Exception ex) {
                        return ex.ToString();
                    }
            }

            internal string OurFullName {
                get { return ourFullName; }
                set { ourFullName = value; }
            }

            internal string WinFullName {
                get { return winFullName; }
                set { winFullName = value; }
            }

            internal string WinFn {
                get { return winFn; }
                set { winFn = value; }
            }

            internal string OurFn {
                get { return ourFn; }
                set { ourFn = value; }
            }

            internal string WinVersion {
                get { return winVersion; }
                set { winVersion = value; }
            }

            internal string OurVersion {
                get { return ourVersion; }
                set { ourVersion = value; }
            }

            internal string WinDate {
                get { return winDate; }
                set { winDate = value; }
            }

            internal string OurDate {
                get { return ourDate; }
                set { ourDate = value; }
            }
        }
    }
}
