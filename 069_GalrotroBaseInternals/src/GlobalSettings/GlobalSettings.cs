/*
 * Supplies timing, idle-detection and VPN client settings read from an XML settings file, loaded
 * on the first property or method access. Every public getter and method first calls
 * CheckAndExtractSettings, which uses a flag and a lock so ReadSettings runs once even with
 * concurrent callers. ReadSettings fills the Internals object and the VPN client list, and
 * ReadValue converts each child element's text with a fallback default. A failed read is logged
 * rather than thrown, and the settings still count as loaded afterwards.
 */
namespace Galrotro.Base.Internals.GlobalSettings
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Text;
    using System.Xml;

    using Galrotro.Base.Contracts;
    using Galrotro.Base.Internals;
    using Galrotro.Data;
    using Galrotro.LogEngine;

    /// <summary>
    /// Holds all internal settings
    /// </summary>
    internal sealed class GlobalSettings : IL0GlobalSettings
    {
        private readonly IFileSystemData fileSystem;
        private readonly Logger logger;

        private readonly Internals internals;

        /// <summary>
        /// Set once ReadSettings has run, whether or not it succeeded, and never reset, so the file
        /// is not read again during this object's lifetime.
        /// </summary>
        private bool extracted;
        private readonly object extractedLock;

        /// <summary>
        /// Filled in file order by ReadSettings and only read afterwards; GetVpnClient returns the
        /// first entry whose name matches.
        /// </summary>
        private readonly List<VpnClient> vpnClientList;

        public int TimeUntilSimIsReady
        {
            get
            {
                this.CheckAndExtractSettings();
                return this.internals.WaitSimReady;
            }
        }

        public int TimeUntilReportingIsFinished
        {
            get
            {
                this.CheckAndExtractSettings();
                return this.internals.WaitUntilReportingFinished;
            }
        }

        public int TimeUntilOpcoFileIsChanged
        {
            get
            {
                this.CheckAndExtractSettings();
                return this.internals.CheckForOpcofileChanged;
            }
        }
       

        /// <summary>
        /// A mobile request selects the Wwan pair, otherwise the Wlan pair; the defaults are 10 and
        /// 256 versus 8 and 512.
        /// </summary>
        public void GetMinimumIdleTimeAndMaximumIdleThroughput(bool forMobile, out long time, out long throughput)
        {
            this.CheckAndExtractSettings();
            if (forMobile)
            {
                time = this.internals.WwanIdleTime;
                throughput = this.internals.WwanIdleThreshold;
                return;
            }
            time = this.internals.WlanIdleTime;
            throughput = this.internals.WlanIdleThreshold;
        }

        /// <summary>
        /// The name comparison is exact and case-sensitive; returns null when no client matches,
        /// which includes the case where the settings file could not be read.
        /// </summary>
        public IL0GlobalVpnClient GetVpnClient(string clientName)
        {
            this.CheckAndExtractSettings();
            foreach (VpnClient currentClient in this.vpnClientList)
            {
                if (currentClient.ClientName == clientName)
                {
                    return currentClient;
                }
            }
            return null;
        }

        /// <summary>
        /// The unlocked check keeps later calls cheap. The second check inside the lock stops a
        /// thread that waited on the lock from reading the file again and adding every VPN client a
        /// second time.
        /// </summary>
        private void CheckAndExtractSettings()
        {
            if (this.extracted)
            {
                return;
            }
            lock (this.extractedLock)
            {
                //important: get latest info from flag after lock is established
                if (this.extracted)
                {
                    return;
                }
                this.ReadSettings();
                this.extracted = true;
            }
        }

        private void ReadSettings()
        {
            try
            {
                string fileName = this.fileSystem.SettingsFileName;
                // The exception is caught by the handler below, so a missing file only logs and
                // leaves all defaults in place.
                if (!File.Exists(fileName))
                {
                    throw new OneParamException("Settings", MessageID.FileDoesNotExist, fileName);
                }
                XmlDocument xmlDoc = new XmlDocument();
                // With no resolver the loader does not fetch external resources, such as DTDs,
                // that the file refers to.
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(fileName);
                // internals
                XmlElement internalsRootNode = xmlDoc.SelectSingleNode("//Intern") as XmlElement;
                this.internals.CheckForOpcofileChanged = (int)ReadValue<int>("CheckForOpcofileChanged", internalsRootNode, 60);
                this.internals.WaitSimReady = (int)ReadValue<int>("WaitSimReady", internalsRootNode, 30);
                this.internals.WaitUntilReportingFinished = (int)ReadValue<int>("WaitUntilReportingFinished", internalsRootNode, 8);
                this.internals.WwanIdleTime = (int)ReadValue<int>("WwanIdleTime", internalsRootNode, 10);
                this.internals.WwanIdleThreshold = (int)ReadValue<int>("WwanIdleThreshold", internalsRootNode, 256);
                this.internals.WlanIdleTime = (int)ReadValue<int>("WlanIdleTime", internalsRootNode, 8);
                this.internals.WlanIdleThreshold = (int)ReadValue<int>("WlanIdleThreshold", internalsRootNode, 512);
                // VPN settings
                XmlNodeList vpnNodeList = xmlDoc.SelectNodes("//VPN");
                foreach (XmlNode currentNode in vpnNodeList)
                {
                    XmlElement currentVpnElement = currentNode as XmlElement;
                    if (currentVpnElement == null || currentVpnElement.Name != "VPN")
                    {
                        continue;
                    }
                    // GetElementsByTagName collects Client elements at any depth below the VPN
                    // element, not only its direct children.
                    XmlNodeList clientNodeList = currentVpnElement.GetElementsByTagName("Client");
                    foreach (XmlNode currentClientNode in clientNodeList)
                    {
                        VpnClient currentClientElement = new VpnClient();
                        XmlAttributeCollection currentClientAttribs = currentClientNode.Attributes;
                        // A Client without a name attribute keeps a null ClientName and is found
                        // by GetVpnClient only when null is requested.
                        foreach (XmlAttribute currentAttrib in currentClientAttribs)
                        {
                            if (currentAttrib.Name == "name")
                            {
                                currentClientElement.ClientName = currentAttrib.Value;
                            }
                        }
                        XmlElement currentClientValueNode = currentClientNode as XmlElement;
                        // Missing child elements give empty strings, so each path and parameter
                        // property is non-null for every client read.
                        currentClientElement.InstallFolder = ReadValue<string>("InstallFolder", currentClientValueNode, string.Empty) as string;
                        currentClientElement.Executable = ReadValue<string>("Executable", currentClientValueNode, string.Empty) as string;
                        currentClientElement.ConnectParameter = ReadValue<string>("ConnectParameter", currentClientValueNode, string.Empty) as string;
                        currentClientElement.ConnectParameter1 = ReadValue<string>("ConnectParameter1", currentClientValueNode, string.Empty) as string;
                        currentClientElement.ConnectParameter2 = ReadValue<string>("ConnectParameter2", currentClientValueNode, string.Empty) as string;
                        currentClientElement.DisconnectParameter = ReadValue<string>("DisconnectParameter", currentClientValueNode, string.Empty) as string;
                        currentClientElement.DisconnectParameter1 = ReadValue<string>("DisconnectParameter1", currentClientValueNode, string.Empty) as string;
                        currentClientElement.BaseRegistryKey = ReadValue<string>("BaseRegistryKey", currentClientValueNode, string.Empty) as string;
                        currentClientElement.ProfileRegistryKey = ReadValue<string>("ProfileRegistryKey", currentClientValueNode, string.Empty) as string;
                        currentClientElement.StatusParameter = ReadValue<string>("StatusParameter", currentClientValueNode, string.Empty) as string;
                        currentClientElement.GlobalProfiles = ReadValue<string>("GlobalProfiles", currentClientValueNode, string.Empty) as string;
                        currentClientElement.UserProfiles = ReadValue<string>("UserProfiles", currentClientValueNode, string.Empty) as string;
                        this.vpnClientList.Add(currentClientElement);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as malformed XML or an unparsable enum value, stops reading at
                // that point; values and clients read before it stay in place.
                this.logger.Log(System.Diagnostics.TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Looks up a direct child named propertyName and converts its text by the type of
        /// defaultValue. Strings are returned as they are. Ints go through TryParse, so text like
        /// "abc" yields 0 rather than the default. Any other type is parsed as an enum ignoring
        /// case, which throws if the text or the type does not fit. A null node or a missing child
        /// returns defaultValue.
        /// </summary>
        private static object ReadValue<T>(string propertyName, XmlElement node, T defaultValue)
        {
            if (propertyName == null)
            {
                throw new ArgumentNullException("propertyName");
            }
            Type resultType = typeof(T);
            XmlNode valueElement = node != null ? node.SelectSingleNode(propertyName) : null;
            if (valueElement != null)
            {
                string resultVal = valueElement.InnerText;
                if (defaultValue is string)
                {
                    return resultVal;
                }
                if (defaultValue is int)
                {
                    int value;
                    int.TryParse(resultVal, out value);
                    return value;
                }
                return Enum.Parse(resultType, resultVal, true);
            }
            return defaultValue;
        }

        internal GlobalSettings(IFileSystemData fileSystem)
        {
            this.fileSystem = fileSystem;
            this.logger = LoggerProvider.GetKnownLogger(KnownLoggerType.CommonImplementation);
            this.extracted = false;
            this.extractedLock = new object();
            this.vpnClientList = new List<VpnClient>();
            this.internals = new Internals();
        }

        /// <summary>
        /// Only the Internals values are included, not the VPN clients. It does not call
        /// CheckAndExtractSettings, so before the first load it shows the constructor defaults.
        /// </summary>
        public override string ToString()
        {
            try
            {
                var builder = new StringBuilder(800);

                builder.AppendLine(this.internals.ToString());

                return builder.ToString();
            }
            catch (Exception ex)
            {
                return "Settings(ToString): " + ex.ToString();
            }
        }
    }

    /// <summary>
    /// The values set in the constructor are what callers see when the file is missing, unreadable
    /// or lacks an element.
    /// </summary>
    [Serializable]
    internal class Internals
    {
        internal int WaitSimReady { get; set; }

        internal int WaitUntilReportingFinished { get; set; }

        internal int CheckForOpcofileChanged { get; set; }

        internal int WwanIdleTime { get; set; }

        internal int WwanIdleThreshold { get; set; }

        internal int WlanIdleTime { get; set; }

        internal int WlanIdleThreshold { get; set; }

        internal Internals()
        {
            this.WaitUntilReportingFinished = 8;
            this.CheckForOpcofileChanged = 60;
            this.WaitSimReady = 30; // wait up to 30 seconds for SIM
            this.WwanIdleTime = 10;
            this.WwanIdleThreshold = 256;
            this.WlanIdleTime = 8;
            this.WlanIdleThreshold = 512;
        }

        /// <summary>
        /// With the defaults this gives three lines: "WaitRep=8 WaitSimReady=30;OpcoChanged=60",
        /// then ";WwanIdleTime=10;WwanIdleThreshold=256", then
        /// ";WlanIdleTime=8;WlanIdleThreshold=512".
        /// </summary>
        public override string ToString()
        {
            return "WaitRep=" + this.WaitUntilReportingFinished
                + " WaitSimReady="
                + this.WaitSimReady
                + ";OpcoChanged="
                + this.CheckForOpcofileChanged
                + Environment.NewLine
                + ";WwanIdleTime="
                + this.WwanIdleTime
                + ";WwanIdleThreshold="
                + this.WwanIdleThreshold
                + Environment.NewLine
                + ";WlanIdleTime="
                + this.WlanIdleTime
                + ";WlanIdleThreshold="
                + this.WlanIdleThreshold;
        }
    }

    /// <summary>
    /// ClientName is internal and serves as the lookup key in GetVpnClient; the other values have
    /// public getters and internal setters filled by ReadSettings.
    /// </summary>
    internal class VpnClient : IL0GlobalVpnClient
    {
        internal string ClientName { get; set; }

        public string BaseRegistryKey { get; internal set; }

        public string ProfileRegistryKey { get; internal set; }

        public string InstallFolder { get; internal set; }

        public string Executable { get; internal set; }

        public string ConnectParameter { get; internal set; }

        public string ConnectParameter1 { get; internal set; }

        public string ConnectParameter2 { get; internal set; }

        public string DisconnectParameter { get; internal set; }

        public string DisconnectParameter1 { get; internal set; }

        public string StatusParameter { get; internal set; }

        public string GlobalProfiles { get; internal set; }

        public string UserProfiles { get; internal set; }
    }
}
