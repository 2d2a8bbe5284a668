/*
 * Collects one reporting snapshot of product, system, WAN-device and SIM data. The static
 * constructor reads the processor name, vendor identifier, default email program and that
 * program's executable path from the registry once per type load and caches them in static fields.
 * InitReportingInfo combines those cached values with environment data, a QualaliaPar bundle, the
 * OPCO reporting data and a MobileConnectProfile's WAN devices and SIMs, and writes the result
 * into reportingInfo. The Convert helpers map device enums to fixed integer codes. IsEqualVersion
 * compares an instance with a previously sent one, and ToString dumps all sections.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using Microsoft.Win32;
using Galrotro.Base.Contracts;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.LogEngine;
using Galrotro.Platform;

namespace Galrotro.ReportingManager
{
    /// <summary>
    /// Instances are serializable, but the static registry cache is not part of any instance, so a
    /// deserialized object reads whatever the current process cached.
    /// </summary>
    [Serializable]
    public class Reporting
    {
        #region QualaliaPar
        /// <summary>
        /// Holds the caller-supplied product parameters that InitReportingInfo copies into the
        /// Product and Privacy sections; the private setters keep the values fixed after
        /// construction.
        /// </summary>
        internal sealed class QualaliaPar
        {
            #region OwnProps
            internal String LocalizedLCID { get; private set; }
            internal FeatureSet SupportedFeatures { get; private set; }
            internal FeatureSet EnabledFeatures { get; private set; }
            internal String FromLite { get; private set; }
            internal String FromLiteToProf { get; private set; }
            internal String Package { get; private set; }
            internal String RouteToMarket { get; private set; }
            internal Boolean Reporting { get; private set; }
            #endregion

            #region ctor/Destructor
            internal QualaliaPar(String localizedLCID, FeatureSet supportedFeatures, FeatureSet enabledFeatures, String fromLite, String fromLiteToProf, String package, String routeToMarket, Boolean reporting)
            {
                LocalizedLCID = localizedLCID;
                SupportedFeatures = supportedFeatures;
                EnabledFeatures = enabledFeatures;
                FromLite = fromLite;
                FromLiteToProf = fromLiteToProf;
                Package = package;
                RouteToMarket = routeToMarket;
                // The property is named the same as the enclosing class, so "this." makes the
                // assignment target the property unambiguous.
                this.Reporting = reporting;
            }
            #endregion

            #region Overrides
            /// <summary>
            /// Produces semicolon-separated key=value pairs; the FeatureSet values appear through
            /// their own ToString, and the Boolean appears as True or False.
            /// </summary>
            public override String ToString()
            {
                return "LCID=" + LocalizedLCID
                    + ";SupFeatures=" + SupportedFeatures
                    + ";EnFeatures=" + EnabledFeatures
                    + ";FromLite=" + FromLite
                    + ";FromLiteToProf=" + FromLiteToProf
                    + ";Package=" + Package
                    + ";RouteToMarket=" + RouteToMarket
                    + ";Reporting=" + Reporting;
            }
            #endregion
        }
        #endregion

        #region Constants
        /// <summary>
        /// Written into the unhashed SIM fields when they are not filled with raw values.
        /// </summary>
        public static readonly String NotAvailable = String.Empty;
        #endregion

        #region PrivateMembers
        private String id = String.Empty;
        private String productID;
        private String version;
        private InternSettings intern;
        private ReportingInformation reportingInfo;
        private ReportingUsage reportingUsage;

        // Access via Registry
        private static String processorName = String.Empty;
        private static String emailProgram = String.Empty;
        private static String emailLocation = String.Empty;
        private static String vendorIdentifier = String.Empty;
        #endregion

        #region OwnMembers
        public String Id
        {
            get { return id; }
            set { id = value; }
        }

        public String ProductID
        {
            get { return productID; }
            set { productID = value; }
        }

        public String Version
        {
            get { return version; }
            set { version = value; }
        }

        public InternSettings Intern
        {
            get { return intern; }
            set { intern = value; }
        }

        public ReportingInformation ReportingInfo
        {
            get { return reportingInfo; }
            set { reportingInfo = value; }
        }

        public ReportingUsage ReportingUsage
        {
            get { return reportingUsage; }
            set { reportingUsage = value; }
        }
        #endregion

        #region ctor/Destructor
        /// <summary>
        /// Runs once before the type is first used, so every later InitReportingInfo call reuses
        /// the same registry values; each read in InitRegistryData catches and logs its own
        /// exceptions instead of letting them escape.
        /// </summary>
        static Reporting()
        {
            InitRegistryData();
        }

        /// <summary>
        /// Starts with empty strings and non-null sub-objects, so ToString and IsEqualVersion work
        /// even before InitReportingInfo has run.
        /// </summary>
        public Reporting()
        {
            id = String.Empty;
            productID = String.Empty;
            version = String.Empty;
            intern = new InternSettings();
            reportingInfo = new ReportingInformation();
            reportingUsage = new ReportingUsage();
        }
        #endregion

        #region PrivateMethods
        /// <summary>
        /// Overwrites the snapshot in a fixed order: identity, OEM, OS, browser, email, product,
        /// privacy, devices, then SIMs. pars, opco and mcp are dereferenced without null checks. A
        /// failed section Check only writes a log entry, and the values are still stored.
        /// </summary>
        internal void InitReportingInfo(QualaliaPar pars, OPCO opco, MobileConnectProfile mcp)
        {
            IProductData pd = EnvironmentData.GetInstance().Product;
            IHardwareData hd = EnvironmentData.GetInstance().Hardware;
            IOperatingSystemData osd = EnvironmentData.GetInstance().OperatingSystem;
            IOpcoData opcoData = EnvironmentData.GetInstance().Opco;

            Boolean isModified = false;
            // True when the OPCO does not deny privacy; this value decides below which SIM fields
            // get raw values.
            Boolean HashPrivacy = !opco.ReportingData.PrivacyDenied;

            this.Intern.HashCalc = 1;

            // Init Id, ProductID & Version
            this.id = pd.MobileConnectId;
            // SetValue logs when the stored ProductID differs from the current product code and
            // always returns the new code.
            this.productID = SetValue(this.ProductID, pd.ProductCode, ref isModified);
            this.version = pd.BuildVersion.ToString();

            // Init ReportingInfo
            if (reportingInfo == null)
            {
                ReportingManager.Logger.Log(TraceLevel.Verbose, "SystemProductFromRegistry: ri");
                reportingInfo = new ReportingInformation();
            }

            this.reportingInfo.System.Oem.Id = hd.VF_OEMID;
            this.reportingInfo.System.Oem.Model = hd.Model;
            this.reportingInfo.System.Oem.Determined = (int)hd.OemDetermined;
            // Uses the processor values that the static constructor cached, not values read again
            // at this point.
            this.reportingInfo.System.Oem.ProcessorName = processorName;
            this.reportingInfo.System.Oem.VendorIdentifier = vendorIdentifier;
            if (!reportingInfo.System.Oem.Check()) { ReportingManager.Logger.Log(TraceLevel.Error, "SystemProductFromRegistry: OEM"); }

            OperatingSystem os = Environment.OSVersion;
            this.reportingInfo.System.OS.Platform = os.Platform.ToString();
            this.reportingInfo.System.OS.Name = osd.Name;
            this.reportingInfo.System.OS.Version = os.Version.ToString();
            // The OS language is stored as the numeric LCID in text form, for example "1033".
            this.reportingInfo.System.OS.Language = osd.OsCultureInfo.LCID.ToString();
            if (!reportingInfo.System.OS.Check()) { ReportingManager.Logger.Log(TraceLevel.Error, "SystemProductFromRegistry: OS"); }

            this.reportingInfo.System.Browser.Name = osd.BrowserName;
            // StripVersion cuts at the first space, so "11.0 beta" is stored as "11.0".
            this.reportingInfo.System.Browser.Version = StripVersion(osd.BrowserVersion);
            if (!reportingInfo.System.Browser.Check()) { ReportingManager.Logger.Log(TraceLevel.Error, "SystemProductFromRegistry: Browser"); }

            this.reportingInfo.System.Email.Name = emailProgram;
            // The file version is read from the email executable path cached at type load. A
            // failed Email check is logged only as a warning, while OEM, OS and Browser failures
            // are logged as errors.
            this.reportingInfo.System.Email.Version = StripVersion(FileSystemData.ReadFileVersion(emailLocation));
            if (!reportingInfo.System.Email.Check()) { ReportingManager.Logger.Log(TraceLevel.Warning, "SystemProductFromRegistry: Email"); }

            this.reportingInfo.Product.Language = pars.LocalizedLCID;
            this.reportingInfo.Product.Opco = opcoData.SetupPLMN;
            // The FeatureSet values are stored as their underlying integer values.
            this.reportingInfo.Product.SupportedFeatures = (int)pars.SupportedFeatures;
            this.reportingInfo.Product.EnabledFeatures = (int)pars.EnabledFeatures;
            this.reportingInfo.Product.RouteToMarket = pars.RouteToMarket;
            this.reportingInfo.Product.FromLite = pars.FromLite;
            this.reportingInfo.Product.FromLiteToProf = pars.FromLiteToProf;
            this.reportingInfo.Product.Package = pars.Package;

            this.reportingInfo.Product.Privacy.ReportingOn = pars.Reporting;
            this.reportingInfo.Product.Privacy.APN = opco.ReportingData.APN;
            this.reportingInfo.Product.Privacy.Cell = opco.ReportingData.Cell;
            this.reportingInfo.Product.Privacy.LAC = opco.ReportingData.LAC;
            // Stores the same flag as HashPrivacy, so the report records which SIM branch was
            // taken.
            this.reportingInfo.Product.Privacy.Hashed = !opco.ReportingData.PrivacyDenied;



            // The list is cleared first, so repeated calls replace the device entries instead of
            // adding more.
            this.reportingInfo.DeviceList.Devs.Clear();
            WanDevices wans = mcp.Wans;
            List<WanDevice> devList = new List<WanDevice>();
            wans.GetDevices(true, devList);
            foreach (WanDevice wan in devList)
            {
                ReportingInformation.Device device = new ReportingInformation.Device();
                // A device whose Check fails is still added to the list; the warning only logs its
                // ToString.
                if (!WAN2Device(wan, device))
                {
                    ReportingManager.Logger.Log(TraceLevel.Warning, "Device corrupt:" + device);
                }

                reportingInfo.DeviceList.Devs.Add(device);
            }

            // The extra braces below only open nested scopes; they do not add any conditions.
            this.reportingInfo.SimCards.SimList.Clear();
            {
                SimCards sims = mcp.Sims;
                {
                    List<SimCard> simList = new List<SimCard>();
                    sims.GetSims(true, simList);
                    foreach (SimCard sim in simList)
                    {
                        // Each Sim gets the ICCID, IMSI and own number passed through
                        // Tools.GetHash, and the home operator id as it is.
                        ReportingInformation.Sim Sim = new ReportingInformation.Sim(
                            Tools.GetHash(sim.IccId),
                            Tools.GetHash(sim.IMSI),
                            sim.HomeOpId,
                            Tools.GetHash(sim.OwnNumber)
                            );
                        // When HashPrivacy is true, the non-hashed copies are set to NotAvailable;
                        // otherwise they hold the raw SIM values.
                        if (HashPrivacy)
                        {
                            Sim.IccIdNH = NotAvailable;
                            Sim.OwnNumberNH = NotAvailable;
                            Sim.IMSINH = NotAvailable;
                        }
                        else
                        {
                            Sim.IccIdNH = sim.IccId;
                            Sim.OwnNumberNH = sim.OwnNumber;
                            Sim.IMSINH = sim.IMSI;
                        }
                        this.reportingInfo.SimCards.SimList.Add(Sim);
                    }
                    // This is set after the SIM loop through the ReportingInfo property, which
                    // uses the same field, so it is updated even when no SIMs were found.
                    ReportingInfo.LastUpdateDate = DateTime.Now;
                }
            }
        }

        /// <summary>
        /// Copies from the WanDevice d into the report entry wan, turning enums into integer codes.
        /// The return value is the entry's own Check, which the caller only logs on failure.
        /// </summary>
        private static Boolean WAN2Device(WanDevice d, ReportingInformation.Device wan)
        {
            // Init Device Profile Nodes
            wan.Connectivity = Reporting.ConvertConnectivityIntoInteger(d.Connectivity);
            wan.DriverVersion = d.DriverVersion;
            wan.FirmwareVersion = d.FirmwareVersion;
            wan.Id = d.Id;
            wan.IMEI = d.IMEI;
            wan.Manufacturer = d.Manufacturer;
            wan.Model = d.Model;
            wan.Name = d.Name;
            wan.SupportedConnection = Reporting.ConvertSupportedConnectionIntoInteger(d.SuppConnPrefs);
            wan.PreferredConnection = Reporting.ConvertPreferredConnectionIntoInteger(d.PreferredConnection);
            wan.Type = Reporting.ConvertTypeIntoInteger(d.Type);

            return wan.Check();
        }

        //Converts ConnectivityType Enum into Integer
        private static Int32 ConvertConnectivityIntoInteger(ConnectivityType connectivity)
        {
            switch (connectivity)
            {
                case ConnectivityType.TCP:
                    {
                        return 2;
                    }
                case ConnectivityType.USB:
                    {
                        return 6;
                    }
                default:
                    {
                        return 0;
                    }
            }
        }

        //Converts SupportedConnection Enum into Integer
        private static Int32 ConvertSupportedConnectionIntoInteger(PreferredWanConnection supportedConnection)
        {
            Int32 SupConn = 0;

            // A test passes only when all bits of that member are present in the input.
            if ((supportedConnection & PreferredWanConnection.GPRS) == PreferredWanConnection.GPRS)
            {
                SupConn = SupConn | 1;
            }
            if ((supportedConnection & PreferredWanConnection.GPRS_EGPRS) == PreferredWanConnection.GPRS_EGPRS)
            {
                SupConn = SupConn | 2;
            }
            if ((supportedConnection & PreferredWanConnection.EGPRS) == PreferredWanConnection.EGPRS)
            {
                SupConn = SupConn | 4;
            }
            if ((supportedConnection & PreferredWanConnection.UMTS) == PreferredWanConnection.UMTS)
            {
                SupConn = SupConn | 8;
            }
            if ((supportedConnection & PreferredWanConnection.All3GConnections) == PreferredWanConnection.All3GConnections)
            {
                SupConn = SupConn | 16;
            }
            if ((supportedConnection & PreferredWanConnection.CDMA1XRTT) == PreferredWanConnection.CDMA1XRTT)
            {
                SupConn = SupConn | 256;
            }
            if ((supportedConnection & PreferredWanConnection.CDMA1XEVDO) == PreferredWanConnection.CDMA1XEVDO)
            {
                SupConn = SupConn | 512;
            }
            if ((supportedConnection & PreferredWanConnection.ImeiUmtsHsdpa) == PreferredWanConnection.ImeiUmtsHsdpa)
            {
                SupConn = SupConn | 1024;
            }
            return SupConn;
        }

        //Converts PreferredConnection Enum into Integer
        private static Int32 ConvertPreferredConnectionIntoInteger(PreferredWanConnection preferredConnection)
        {
            switch (preferredConnection)
            {
                case PreferredWanConnection.GPRS:
                    {
                        return 1;
                    }
                case PreferredWanConnection.GPRS_EGPRS:
                    {
                        return 2;
                    }
                case PreferredWanConnection.EGPRS:
                    {
                        return 4;
                    }
                case PreferredWanConnection.UMTS:
                    {
                        return 8;
                    }
                case PreferredWanConnection.All3GConnections:
                    {
                        return 16;
                    }
                case PreferredWanConnection.CDMA1XRTT:
                    {
                        return 256;
                    }
                case PreferredWanConnection.CDMA1XEVDO:
                    {
                        return 512;
                    }
                case PreferredWanConnection.ImeiUmtsHsdpa:
                    {
                        return 1024;
                    }
                default:
                    {
                        return 0;
                    }
            }
        }

        //Converts Type Enum into Integer
        private static Int32 ConvertTypeIntoInteger(DeviceType type)
        {
            switch (type)
            {
                case DeviceType.Type3G:
                    {
                        return 1;
                    }
                case DeviceType.TypeCDMA:
                    {
                        return 4;
                    }
                default:
                    {
                        return 0;
                    }
            }
        }

        /// <summary>
        /// Compares only Version, ProductID and Id, using string value equality; the device, SIM
        /// and system sections are not part of the comparison. A null lastSent throws inside the
        /// try, and the catch then returns false.
        /// </summary>
        internal Boolean IsEqualVersion(Reporting lastSent)
        {
            try
            {
                // Get node version for all nodes
                if (Version != lastSent.Version ||
                    ProductID != lastSent.ProductID ||
                    Id != lastSent.Id)
                {
                    // Logs both sets of identity values, so the field that differs can be seen in
                    // the log.
                    ReportingManager.Logger.Log(TraceLevel.Info, "IsEqual: " +
                        "Ver=" + Version + ";ProductID=" + ProductID + ";Id=" + Id + Environment.NewLine +
                        "LastSent " +
                        "Ver=" + lastSent.Version + ";ProdID=" + lastSent.ProductID + "Id=" + lastSent.Id);
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                ReportingManager.Logger.Log(TraceLevel.Error, ex, "IsEqual");
                return false;
            }
        }

        /// <summary>
        /// Always returns current. isModified is only ever set to true here, never reset, so a
        /// caller's flag stays true once any value has changed.
        /// </summary>
        private static String SetValue(String orig, String current, ref Boolean isModified)
        {
            if (orig != current)
            {
                ReportingManager.Logger.Log(TraceLevel.Verbose, "InitializeAndCheck: orig=" + orig + ";new=" + current);
                isModified = true;
            }
            return current;
        }

        private static String StripVersion(string v)
        {
            // Only a space after the first character cuts the string; a leading space at index 0
            // leaves the input unchanged, so " 1.0" stays " 1.0".
            Int32 SpaceIndex = v.IndexOf(' ');
            if (SpaceIndex > 0)
            {
                return v.Substring(0, SpaceIndex);
            }
            else
            {
                return v;
            }
        }


        #endregion

        #region StaticMethods
        /// <summary>
        /// The order of the steps matters: the email-location step switches on the emailProgram
        /// value found just before it, and it reuses keyName from that step.
        /// </summary>
        private static void InitRegistryData()
        {
            #region CPU
            // Processor
            try
            {
                // Reads the processor name string from the first CPU's registry key; the value
                // arrives through the out parameter.
                RegistryData.GetRegistryValue<String>(RegistryHive.LocalMachine, @"HARDWARE\DESCRIPTION\System\CentralProcessor\0",
                "ProcessorNameString", RegistryValueKind.String, out processorName);
            }
            catch (Exception ex)
            {
                ReportingManager.Logger.Log(TraceLevel.Error, ex, "ProcessorName");
            }
            // Turns a null or empty result into an empty string and trims the whitespace from any
            // other value.
            if (String.IsNullOrEmpty(processorName))
            {
                processorName = String.Empty;
            }
            else
            {
                processorName = processorName.Trim();
            }
            #endregion

            // Also serves later as the key to open when the email switch selects no specific path.
            String keyName = @"SOFTWARE\Clients\Mail";
            #region EmailProgram
            // Email Program
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(keyName))
                {
                    if (key != null)
                    {
                        // Reads the key's unnamed default value, which holds the name of the
                        // configured mail client.
                        emailProgram = (String)key.GetValue(String.Empty);
                        if (!String.IsNullOrEmpty(emailProgram))
                        {
                            emailProgram = emailProgram.Trim();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ReportingManager.Logger.Log(TraceLevel.Warning, ex, "DefaultEmailProgram");
            }
            if (String.IsNullOrEmpty(emailProgram))
            {
                emailProgram = String.Empty;
            }
            else
            {
                emailProgram = emailProgram.Trim();
            }
            #endregion

            #region EmailLocation
            // Email Location
            emailLocation = String.Empty;
            try
            {
                // The match is exact and case-sensitive. The two Outlook cases only choose a
                // registry command key, while Windows Mail builds a path directly.
                switch (emailProgram)
                {
                    case "Microsoft Outlook":
                        {
                            keyName = @"SOFTWARE\Clients\Mail\Microsoft Outlook\shell\open\command";
                            break;
                        }
                    case "Outlook Express":
                        {
                            keyName = @"SOFTWARE\Clients\Mail\Outlook Express\shell\open\command";
                            break;
                        }
                    case "Windows Mail":
                        {
                            // Builds the path from the Program Files folder, passed through
                            // Tools.EnsureEndsWith with the directory separator, followed by the
                            // fixed relative path to the executable.
                            emailLocation = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
                            emailLocation = Tools.EnsureEndsWith(emailLocation, OsSpecific.DirectorySeparatorString);
                            emailLocation = emailLocation + @"Windows Mail\WinMail.EXE";
                            break;
                        }
                    default:
                        {
                            emailLocation = String.Empty;
                            break;
                        }
                }
                // Runs only when the switch did not already produce a path and a mail program name
                // is known.
                if (String.IsNullOrEmpty(emailLocation) && !String.IsNullOrEmpty(emailProgram))
                {
                    using (RegistryKey key = Registry.LocalMachine.OpenSubKey(keyName))
                    {
                        if (key != null)
                        {
                            // Parses a quoted command line: for "\"C:\\App\\mail.exe\" /x", the
                            // leading quote is trimmed, the next quote is found, and
                            // C:\App\mail.exe remains. When there is no closing quote, the whole
                            // string is kept, including any arguments.
                            emailLocation = (String)key.GetValue(String.Empty);
                            emailLocation = emailLocation.TrimStart(new char[] { '"' });
                            Int32 SpaceIndex = emailLocation.IndexOf('"');
                            if (SpaceIndex > 0)
                            {
                                emailLocation = emailLocation.Substring(0, SpaceIndex);
                            }
                        }
                    }
                    // Trims the whitespace left over from the command-line parsing.
                    emailLocation = emailLocation.Trim();
                }
            }
            catch (Exception ex)
            {
                ReportingManager.Logger.Log(TraceLevel.Warning, ex, "DefaultEmailLocation");
            }
            // An empty location makes the later file-version read in InitReportingInfo work on an
            // empty path.
            if (String.IsNullOrEmpty(emailLocation))
            {
                emailLocation = String.Empty;
            }
            #endregion

            #region VendorIdentifier
            try
            {
                // Reads the vendor identifier from the same first-CPU key as the processor name.
                RegistryData.GetRegistryValue<String>(RegistryHive.LocalMachine, @"HARDWARE\DESCRIPTION\System\CentralProcessor\0",
                "VendorIdentifier", RegistryValueKind.String, out vendorIdentifier);
                if (String.IsNullOrEmpty(vendorIdentifier))
                {
                    vendorIdentifier = String.Empty;
                }
                // Trimmed inside the try; the check after the catch also covers the case where the
                // read threw before any value was set.
                vendorIdentifier = vendorIdentifier.Trim();
            }
            catch (Exception ex)
            {
                ReportingManager.Logger.Log(TraceLevel.Error, ex, "VendorIdentifier");
            }
            if (String.IsNullOrEmpty(vendorIdentifier))
            {
                vendorIdentifier = String.Empty;
            }
            #endregion
        }
        #endregion

        #region Overrides
        public override String ToString()
        {
            // 4000 is only the initial buffer capacity; longer output still grows as needed.
            StringBuilder sb = new StringBuilder(4000);
            sb.Append("ID=").AppendLine(id);
            sb.Append("ProdID=").Append(productID).Append(";Ver=").AppendLine(version);
            // Sections that are null are skipped, so an object whose properties were set to null
            // can still be printed.
            if (intern != null) { sb.AppendLine(intern.ToString()); }
            if (reportingInfo != null) { sb.AppendLine(reportingInfo.ToString()); }
            if (reportingUsage != null) { sb.AppendLine(reportingUsage.ToString()); }

            return sb.ToString();
        }
        #endregion
    }
}
