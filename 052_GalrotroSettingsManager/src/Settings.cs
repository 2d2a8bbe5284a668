/*
 * Loads device identification entries, internal tuning values, VPN client definitions and known
 * network adapters from one XML settings file into a process-wide instance, and offers lookups
 * over them. GetSettings creates the instance once under a lock and fills it through ReadSettings.
 * ReadSettings builds each list, finds elements anywhere in the document and turns their child
 * element text into typed values through ReadValue. The lookup methods only read the lists, so
 * they rely on ReadSettings having run first. An error while reading is logged, and the instance
 * keeps whatever was loaded before it.
 */
using System;
using System.Xml;
using System.IO;
using System.Xml.Serialization;
using System.Diagnostics;
using Galrotro.Data;
using Galrotro.Platform;
using Galrotro.Base.Contracts;
using System.Text;
using System.Collections.Generic;

namespace Galrotro.SettingsManager
{
    /// <summary>
    /// Read-only settings.
    /// </summary>
    public sealed class Settings
    {
        /// <summary>
        /// Gets the get settings.
        /// </summary>
        /// <value>The get settings.</value>
        public static Settings GetSettings
        {
            get
            {
                // Concurrent first callers wait on the lock, so the file is read only once and no
                // caller of GetSettings gets the instance before ReadSettings has finished with
                // it.
                lock (singletonLock)
                {
                    if (settings == null)
                    {
                        settings = new Settings();
                        // The object ReadSettings returns is discarded; if the file is missing or
                        // unreadable, the error is logged inside ReadSettings and this instance is
                        // still cached, with default Intern values and empty or partly filled
                        // lists.
                        settings.ReadSettings(EnvironmentData.GetInstance().FileSystem.SettingsFileName);
                    }
                    return settings;
                }
            }
        }

        /// <summary>
        /// Gets the parameters for internals.
        /// </summary>
        /// <value>The intern.</value>
        public Internals Intern
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the identification entry for device with specified 
        /// friendlyName or returns null if not found.
        /// </summary>
        /// <param name="friendlyName">Friendly name of the device.</param>
        /// <returns></returns>
        public DeviceIdentification GetIdentificationEntry(string friendlyName)
        {
            // Entries are tried in file order and the first whose stored name is a
            // case-insensitive prefix of the argument wins, e.g. a stored MODEM matches "Modem 2
            // (USB)". An entry with an empty name matches every argument, so it shadows all
            // entries after it. friendlyName must not be null, or StartsWith throws.
            foreach (DeviceIdentification dev in identificationList)
            {
                if (friendlyName.StartsWith(dev.FriendlyName, StringComparison.OrdinalIgnoreCase))
                {
                    return dev;
                }
            }

            // indicates that no entry is found
            return null;
        }

        /// <summary>
        /// Gets the VPN client settings for the specified client name.
        /// </summary>
        /// <param name="clientName">Name of the client.</param>
        /// <returns></returns>
        public IVpnClientSettings GetVpnClientSettings(string clientName)
        {
            // The comparison is exact and case-sensitive; the first Client in file order with that
            // name is returned, so later duplicates are reachable only through
            // GetVpnClientSettingsList.
            foreach (IVpnClientSettings client in vpnClientsInfoList)
            {
                if (client.ClientName == clientName)
                {
                    return client;
                }
            }

            // indicates that no entry is found
            return null;
        }

        /// <summary>
        /// Gets all VPN client settings for the specified client name.
        /// </summary>
        /// <param name="clientName">Name of the client.</param>
        /// <returns></returns>
        public IList<IVpnClientSettings> GetVpnClientSettingsList(string clientName)
        {
            // A new list is returned on every call, empty when no client matches, so callers can
            // change it without touching the stored settings.
            IList<IVpnClientSettings> clientSettingsList = new List<IVpnClientSettings>();

            foreach (IVpnClientSettings client in vpnClientsInfoList)
            {
                if (client.ClientName == clientName)
                {
                    clientSettingsList.Add(client);
                }
            }
            return clientSettingsList;
        }

        /// <summary>
        /// Adds the known network adapter settings (adapter service and its type) to the
        /// specified list.
        /// </summary>
        /// <param name="adapterInfoList">The list to fill.</param>
        public void GetAdapterInfoList(IList<INetworkAdapterSetting> adapterInfoList)
        {
            // Appends to the caller's list without clearing it, so calling twice with the same
            // list adds every adapter twice.
            foreach (INetworkAdapterSetting adapter in networkAdapterList)
            {
                adapterInfoList.Add(adapter);
            }
        }

        /// <summary>
        /// Overrides ToString().
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            try
            {
                // 800 is only the initial capacity; the builder grows as needed.
                StringBuilder sb = new StringBuilder(800);
                // Throws when Intern or the list is null, as on an instance made with the public
                // constructor; the catch below turns that into a message string instead.
                sb.AppendLine(this.Intern.ToString());
                foreach (DeviceIdentification dev in identificationList)
                {
                    sb.AppendLine(dev.ToString());
                }

                return sb.ToString();
            }
            catch (Exception ex)
            {
                return "Settings(ToString): " + ex.ToString();
            }
        }

        private static readonly object singletonLock = new object();
        /// <summary>
        /// Cached instance, created and read only inside GetSettings while singletonLock is held.
        /// </summary>
        private static Settings settings = null;
        /// <summary>
        /// Filled in file order; that order decides which entry GetIdentificationEntry returns.
        /// </summary>
        private List<DeviceIdentification> identificationList;
        private List<IVpnClientSettings> vpnClientsInfoList;
        private List<INetworkAdapterSetting> networkAdapterList;

        /// <summary>
        /// Leaves Intern and all lists null; GetSettings is the only path that runs ReadSettings to
        /// fill them.
        /// </summary>
        public Settings()
        {
        }

        private Settings ReadSettings(string fn)
        {
            try
            {
                // Creating these before the file check means that, even when reading fails,
                // lookups on the cached instance find empty lists rather than null.
                this.Intern = new Internals();
                identificationList = new List<DeviceIdentification>(32);
                vpnClientsInfoList = new List<IVpnClientSettings>();
                networkAdapterList = new List<INetworkAdapterSetting>();

                if (!File.Exists(fn))
                {
                    // Caught below and logged, like any other error in this method.
                    throw new OneParamException("Settings", MessageID.FileDoesNotExist, fn);
                }

                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(fn);
                // The // path picks DeviceIdentification elements at any depth; nodes that are not
                // elements are skipped by the check below.
                XmlNodeList xnl = xmlDoc.SelectNodes("//DeviceIdentification");
                foreach (XmlNode node in xnl)
                {
                    XmlElement xmlElem = node as XmlElement;
                    if (xmlElem != null)
                    {
                        DeviceIdentification oemNdis = new DeviceIdentification();
                        // The FriendlyName setter upper-cases the value, and a missing element
                        // gives an empty name.
                        oemNdis.FriendlyName = (string)ReadValue<string>("FriendlyName", xmlElem, string.Empty);
                        oemNdis.ConnectivityType = (ConnectivityType)ReadValue<ConnectivityType>("ConnectivityType", xmlElem, ConnectivityType.Unknown);
                        // Enum.Parse inside ReadValue ignores case and accepts comma-separated
                        // flag names or a number: "EnableOnStart, DisableOnExit" and "6" both give
                        // 0x0006. A name that is not a member throws and ends the whole read.
                        oemNdis.DeviceMode = (DeviceIdentification.DeviceIdentificationMode)ReadValue<DeviceIdentification.DeviceIdentificationMode>("DeviceMode", xmlElem, DeviceIdentification.DeviceIdentificationMode.None);

                        identificationList.Add(oemNdis);
                    }
                }

                // internal settings
                XmlElement hostContrElem = xmlDoc.SelectSingleNode("//Intern") as XmlElement;
                // With no Intern element, hostContrElem is null and every value below falls back
                // to the defaults the Internals constructor also sets; element text that is not a
                // number yields 0, not the default.
                this.Intern.CheckForOpcofileChanged = (int)ReadValue<int>("CheckForOpcofileChanged", hostContrElem, 60);
                this.Intern.WaitSimReady = (int)ReadValue<int>("WaitSimReady", hostContrElem, 30);
                this.Intern.WaitUntilReportingFinished = (int)ReadValue<int>("WaitUntilReportingFinished", hostContrElem, 8);
                this.Intern.WlanStopList = (string)ReadValue<string>("WlanStopList", hostContrElem, "Local Area,LAN,1394,");
                this.Intern.WwanIdleTime = (int)ReadValue<int>("WwanIdleTime", hostContrElem, 10);
                this.Intern.WwanIdleThreshold = (int)ReadValue<int>("WwanIdleThreshold", hostContrElem, 256);
                this.Intern.WlanIdleTime = (int)ReadValue<int>("WlanIdleTime", hostContrElem, 8);
                this.Intern.WlanIdleThreshold = (int)ReadValue<int>("WlanIdleThreshold", hostContrElem, 512);

                // VPN client configurations
                vpnClientsInfoList = new List<IVpnClientSettings>();
                // A VPN element may hold several Client elements, and GetElementsByTagName finds
                // them at any depth beneath it.
                xnl = xmlDoc.SelectNodes("//VPN");
                foreach (XmlNode node in xnl)
                {
                    XmlElement xmlElem = node as XmlElement;
                    if (xmlElem != null && xmlElem.Name == "VPN")
                    {
                        XmlNodeList clientList = xmlElem.GetElementsByTagName("Client");
                        foreach (XmlNode clientNode in clientList)
                        {
                            IVpnClientSettings vpnClient = new VpnClientSettings();
                            XmlAttributeCollection clientAttrList = clientNode.Attributes;
                            // A Client without a name attribute keeps ClientName null and is found
                            // only when null is passed to the lookups.
                            foreach (XmlAttribute clientAttribute in clientAttrList)
                            {
                                if (clientAttribute.Name == "name")
                                {
                                    vpnClient.ClientName = clientAttribute.Value;
                                }
                            }
                            XmlElement clientElem = clientNode as XmlElement;
                            // Each missing child element gives an empty string;
                            // GetElementsByTagName returns only elements, so clientElem is not
                            // null here.
                            vpnClient.InstallFolder = ReadValue<string>("InstallFolder", clientElem, string.Empty) as string;
                            vpnClient.Executable = ReadValue<string>("Executable", clientElem, string.Empty) as string;
                            vpnClient.ConnectParameter = ReadValue<string>("ConnectParameter", clientElem, string.Empty) as string;
                            vpnClient.ConnectParameter1 = ReadValue<string>("ConnectParameter1", clientElem, string.Empty) as string;
                            vpnClient.ConnectParameter2 = ReadValue<string>("ConnectParameter2", clientElem, string.Empty) as string;
                            vpnClient.DisconnectParameter = ReadValue<string>("DisconnectParameter", clientElem, string.Empty) as string;
                            vpnClient.DisconnectParameter1 = ReadValue<string>("DisconnectParameter1", clientElem, string.Empty) as string;
                            vpnClient.BaseRegistryKey = ReadValue<string>("BaseRegistryKey", clientElem, string.Empty) as string;
                            vpnClient.ProfileRegistryKey = ReadValue<string>("ProfileRegistryKey", clientElem, string.Empty) as string;
                            vpnClient.StatusParameter = ReadValue<string>("StatusParameter", clientElem, string.Empty) as string;
                            vpnClient.GlobalProfiles = ReadValue<string>("GlobalProfiles", clientElem, string.Empty) as string;
                            vpnClient.UserProfiles = ReadValue<string>("UserProfiles", clientElem, string.Empty) as string;

                            vpnClientsInfoList.Add(vpnClient);
                        }
                    }
                }

                // known network adapters
                xnl = xmlDoc.SelectNodes("//NetworkAdapter");
                foreach (XmlNode node in xnl)
                {
                    XmlElement xmlElem = node as XmlElement;
                    if (xmlElem != null)
                    {
                        NetworkAdapterSetting adapter = new NetworkAdapterSetting();
                        // Type goes through Enum.Parse like DeviceMode, and HasParent through
                        // Tools.IsTrue on the element text.
                        adapter.Service = (string)ReadValue<string>("Service", xmlElem, string.Empty);
                        adapter.Type = (NetworkAdapterType)ReadValue<NetworkAdapterType>("Type", xmlElem, NetworkAdapterType.Unknown);
                        adapter.HasParent = (bool)ReadValue<bool>("HasParent", xmlElem, false);

                        networkAdapterList.Add(adapter);
                    }
                }

                return this;
            }
            catch (Exception ex)
            {
                EnvironmentData.BaseLogger.Log(TraceLevel.Error, ex, "ReadSettings");
                // The instance returned here has null lists, but GetSettings ignores the return
                // value, so the cached instance keeps the lists created above.
                return new Settings();
            }
        }

        private static object ReadValue<T>(string propertyName, XmlElement node, T defaultValue)
        {
            if (propertyName == null)
                throw new ArgumentNullException("propertyName");

            Type t = typeof(T);
            // propertyName is used as a relative XPath, so it selects the first child element with
            // that name; a null node counts as missing.
            XmlNode valueNode = node != null ? node.SelectSingleNode(propertyName) : null;
            if (valueNode != null)
            {
                string value = valueNode.InnerText;
                // The branch follows the runtime type of defaultValue, not T; a string returns the
                // raw text, so an empty element gives an empty string rather than the default.
                if (defaultValue is string)
                    return value;

                if (defaultValue is int)
                {
                    int iVal;
                    // The TryParse result is ignored, so text such as "abc" or an empty element
                    // gives 0, while only a missing element gives the default.
                    int.TryParse(value, out iVal);
                    return iVal;
                }

                if (defaultValue is bool)
                {
                    return Tools.IsTrue(value);
                }

                // Any other T is treated as an enum; parsing ignores case, and text naming no
                // member throws ArgumentException to the caller.
                return Enum.Parse(t, value, true);
            }

            // Returned boxed, so callers cast back to T.
            return defaultValue;
        }
    } // Settings
}
