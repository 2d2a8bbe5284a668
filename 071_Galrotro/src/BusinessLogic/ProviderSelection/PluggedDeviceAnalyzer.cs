/*
 * Matches the devices currently plugged in against the user's prioritized WAN entries and picks
 * the entry that becomes current. DetermineCurrentCandidate turns each composite device into a
 * PluggedDevice through CollectRelevantDeviceProperties, which queries the lookup table and,
 * through GetProviderLibraryName, chooses a provider library using the available library names and
 * the version catalog. SortOutWansForPluggedDevice then refreshes matching WAN entries and removes
 * duplicate matches from the profile. Devices with no matching entry become new entries inserted
 * at the head of the profile list. The ShowoffAdded and ShowoffRemoved flags on the shared
 * userPrioritizedDevices are reset and then raised during each pass, and the result is handed to
 * UpdateWans.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Galrotro.Base.Contracts;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.BusinessLogic.ProviderSelection
{
    public class PluggedDeviceAnalyzer
    {
        /// <summary>
        /// A manufacturer equal to this text, compared ignoring case, is replaced with an empty
        /// string before the PluggedDevice is built.
        /// </summary>
        private const string unknownString = "unknown";
        private readonly Logger logger;
        private readonly IL0DeviceLookupTableInProcess deviceLookupTable;
        private readonly UserPrioritizedDevices userPrioritizedDevices;
        /// <summary>
        /// Only support options whose LibraryName is a key here can be chosen by
        /// GetProviderLibraryName; the versions stored as values are not read in this class.
        /// </summary>
        private readonly Dictionary<string, Version> libraryNames;
        /// <summary>
        /// Catalog of named current versions used to check minimal and maximal version
        /// preconditions; a name missing from it makes such a check fail.
        /// </summary>
        private readonly Dictionary<string, Version> versionDefinitions;
        private List<IL1CompositeDevice> devices = new List<IL1CompositeDevice>();


        /// <summary>
        /// Stores its dependencies as given, without null checks; ProviderSelector constructs it
        /// only when a lookup table exists.
        /// </summary>
        internal PluggedDeviceAnalyzer(UserPrioritizedDevices userPrioritizedDevices, Dictionary<string, Version> libraryNames, Dictionary<string, Version> versionDefinitions, IL0DeviceLookupTableInProcess deviceLookupTable)
        {
            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.BusinessLogic, "MDS");
            this.libraryNames = libraryNames;
            this.userPrioritizedDevices = userPrioritizedDevices;
            this.versionDefinitions = versionDefinitions;
            this.deviceLookupTable = deviceLookupTable;
        }


        /// <summary>
        /// Returns the new or matched WAN entry that should be current, or null when no plugged
        /// device was usable and no known entry matched.
        /// </summary>
        internal WanDevice DetermineCurrentCandidate(List<IL1CompositeDevice> devices)
        {
            using (new Tracer())
            {
                List<PluggedDevice> takenPlugDevices = new List<PluggedDevice>();
                List<WanDevice> foundList = new List<WanDevice>();
                // Starts as a copy of every known WAN entry; each entry matched by a plugged
                // device is removed, so what remains afterwards is the set no longer plugged in.
                List<WanDevice> notFoundList = new List<WanDevice>(userPrioritizedDevices.WanDevices);

                // Reset on every call so the flags report only changes seen in this pass.
                userPrioritizedDevices.ShowoffAdded = false;
                userPrioritizedDevices.ShowoffRemoved = false;

                foreach (IL1CompositeDevice aDevice in devices)
                {
                    if (aDevice != null)
                    {
                        PluggedDevice pluggedDevice = CollectRelevantDeviceProperties(aDevice);
                        if (pluggedDevice != null)
                        {
                            // A usable device that matches no existing entry is kept so a new
                            // entry can be created for it.
                            bool deviceFound = SortOutWansForPluggedDevice(pluggedDevice, foundList, notFoundList);
                            if (!deviceFound)
                                takenPlugDevices.Add(pluggedDevice);
                        }
                    }
                }

                WanDevice current = null;
                // Each new entry is inserted at index 0, so with several new devices the last one
                // processed ends up first and becomes current; new A then B gives B, A, ... and
                // current = B.
                foreach (PluggedDevice pluggedDevice in takenPlugDevices)
                {
                    logger.Log(TraceLevel.Info, "New MobileDevice: {0}", pluggedDevice);
                    WanDevice newWan = userPrioritizedDevices.CreateWan(pluggedDevice);
                    if (newWan.IsShowoff == TFU.T)
                        userPrioritizedDevices.ShowoffAdded = true;

                    try
                    {
                        MisaliaSettings.Profile.Wans.Insert(0, newWan);
                    }
                    catch (Exception ex)
                    {
                        logger.Log(TraceLevel.Warning, ex, "Wans insert exception");
                        // An entry whose insert failed is skipped and never becomes current.
                        continue;
                    }
                    current = newWan;
                }

                // Newly created entries take precedence; otherwise the matched entry with the
                // lowest Index wins, e.g. found entries with Index 3 and 1 give the one with Index
                // 1.
                if (current == null && foundList.Count > 0)
                {
                    foundList.Sort((d1, d2) => { return d1.Index.CompareTo(d2.Index); });
                    current = foundList[0];
                    logger.Log(TraceLevel.Info, "Current from user list: {0}", current);
                }

                // Every unmatched entry is marked NotPlugged, but only one that was present before
                // raises ShowoffRemoved.
                foreach (WanDevice notFound in notFoundList)
                {
                    if (notFound.IsPresent)
                    {
                        userPrioritizedDevices.ShowoffRemoved = true;
                        logger.Log(TraceLevel.Info, "Device " + notFound.Name + " was removed.");
                    }

                    notFound.ActivityStatus = ActivityMode.NotPlugged;
                    logger.Log(TraceLevel.Info, "Name=" + notFound.Name + ";ActivityMode=" + notFound.ActivityStatus);
                }

                // current can still be null here and is passed on as is.
                userPrioritizedDevices.UpdateWans(current);
                return current;
            }
        }

        /// <summary>
        /// Returns true when at least one entry matched. It walks the entries from last to first.
        /// The first match met is refreshed from the plugged device and kept, and any later match
        /// is removed from the profile as a duplicate. An entry matches on equal device id, or else
        /// on the same non-empty model.
        /// </summary>
        private bool SortOutWansForPluggedDevice(PluggedDevice pluggedDevice, List<WanDevice> foundList, List<WanDevice> notFoundList)
        {
            bool deviceFound = false;
            for (int i = userPrioritizedDevices.WanDevices.Count - 1; i >= 0; i--)
            {
                WanDevice wanDevice = userPrioritizedDevices.WanDevices[i];

                logger.Log(TraceLevel.Verbose, "WanDevice: {0}", wanDevice);

                bool isPresent = wanDevice.IsPresent;

                bool isSameDevice = wanDevice.IsEqualDeviceId(pluggedDevice.Id);

                // The model fallback applies only when the entry has a model of its own.
                if (!isSameDevice)
                    isSameDevice = (!string.IsNullOrEmpty(wanDevice.Model) && pluggedDevice.Model.Equals(wanDevice.Model));

                if (!isSameDevice)
                {
                    // COM ports are compared only after a match exists, so a shared port alone
                    // never selects the kept entry; it only flags further entries as duplicates.
                    if (!deviceFound)
                        continue;

                    isSameDevice = AreComportsEqual(pluggedDevice.ComPort, wanDevice.ComPort);
                }

                if (isSameDevice)
                {
                    if (deviceFound)
                    {
                        logger.Log(TraceLevel.Info, "SortOutWansForPluggedDevice remove {0}", wanDevice);
                        MisaliaSettings.Profile.Wans.Remove(wanDevice);
                    }
                    else
                    {
                        // A changed hardware id also takes over the plugged port; the next check
                        // covers entries whose id already matched but whose port differs.
                        if (string.IsNullOrEmpty(wanDevice.HardwareID) || !wanDevice.HardwareID.Equals(pluggedDevice.Id))
                        {
                            wanDevice.HardwareID = pluggedDevice.Id;
                            wanDevice.ComPort = pluggedDevice.ComPort;
                        }

                        if (string.IsNullOrEmpty(wanDevice.ComPort) || (!wanDevice.ComPort.Equals(pluggedDevice.ComPort)))
                        {
                            wanDevice.ComPort = pluggedDevice.ComPort;
                        }

                        if (string.IsNullOrEmpty(wanDevice.Name) || !wanDevice.Name.Equals(pluggedDevice.Name))
                        {
                            wanDevice.Name = pluggedDevice.Name;
                        }

                        // The web UI settings are copied into a new WebUiSettings field by field
                        // rather than kept as the lookup-table object.
                        if (pluggedDevice.DeviceExtraInformationWebUi != null)
                        {
                            wanDevice.DeviceExtraInformationWebUi = new WebUiSettings(pluggedDevice.DeviceExtraInformationWebUi.Home, pluggedDevice.DeviceExtraInformationWebUi.Sms, pluggedDevice.DeviceExtraInformationWebUi.Account, pluggedDevice.DeviceExtraInformationWebUi.Settings, pluggedDevice.DeviceExtraInformationWebUi.Help);
                        }

                        // NetworkAdapter
                        wanDevice.NetworkAdapterId = pluggedDevice.NetAdapterId;

                        foundList.Add(wanDevice);
                        notFoundList.Remove(wanDevice);
                        deviceFound = true;
                        logger.Log(TraceLevel.Verbose, " SortOutWansForPluggedDevice found {0}", pluggedDevice);
                        logger.Log(TraceLevel.Info, "ActivityStatus=" + wanDevice.ActivityStatus);
                        // isPresent was read before any update, so an entry that was not present
                        // before this pass counts as newly added and is marked fresh.
                        if (!isPresent)
                        {
                            userPrioritizedDevices.ShowoffAdded = true;
                            wanDevice.IsFresh = true;
                        }

                        wanDevice.LibraryName = pluggedDevice.LibraryName;
                        // change the ActivityMode to AlarmInfo, this to be cleared after AlarmDetails are accessed. 
                        wanDevice.ActivityStatus = ActivityMode.AlarmInfo;
                    }
                }
            }
            return deviceFound;
        }


        /// <summary>
        /// Compare for one common port and return true if at least one common port there.
        /// </summary>
        /// <param name="pluggedPort"></param>
        /// <param name="wanPort"></param>
        /// <returns></returns>
        private bool AreComportsEqual(string pluggedPort, string wanPort)
        {
            // Both arguments are semicolon-separated port lists, as built by
            // CollectRelevantDeviceProperties; the result is true if any port appears in both,
            // ignoring case, e.g. "COM3;COM7" and "com7" give true. An empty or null side gives
            // false.
            if (string.IsNullOrEmpty(pluggedPort) || string.IsNullOrEmpty(wanPort))
                return false;

            bool result = false;
            string[] pPorts = pluggedPort.Split(new char[] { ';' });
            string[] wPorts = wanPort.Split(new char[] { ';' });
            foreach (string wPort in wPorts)
            {
                foreach (string pPort in pPorts)
                {
                    if (wPort.Equals(pPort, StringComparison.OrdinalIgnoreCase))
                    {
                        result = true;
                        break;
                    }
                }
                if (result)
                    break;
            }

            return result;
        }

        /// <summary>
        /// Builds a PluggedDevice from a composite device, or returns null after logging when the
        /// instance id is empty, RelevanceChecker rejects the device, the lookup table has no
        /// entry, or no provider library qualifies. Exceptions are logged and not rethrown.
        /// </summary>
        private PluggedDevice CollectRelevantDeviceProperties(IL1CompositeDevice compDevice)
        {
            // The tracer is disposed in the finally block so it closes on every return path.
            Tracer tracer = new Tracer(string.Format("InstanceId={0}, Reference={1}, Mbn={2}", compDevice.InstanceId, compDevice.Reference, compDevice.IsMbnDevice));
            PluggedDevice pluggedDevice = null;

            try
            {
                if (string.IsNullOrEmpty(compDevice.InstanceId))
                {
                    logger.Log(TraceLevel.Warning, "CollectRelevantDeviceProperties: mobileDevice ParentInstanceId = null or empty");
                    return null;
                }

                RelevanceChecker relevanceChecker = new RelevanceChecker(this.logger);
                bool hasMbnInterface = relevanceChecker.IsRelevantDevice(compDevice);
                if (!hasMbnInterface)
                {
                    logger.Log(TraceLevel.Info, "CollectRelevantDeviceProperties: not relevant {0}", compDevice.InstanceId);
                    return null;
                }

                // lookup-table provides library, modelname, webuisettings
                string reference = compDevice.Reference;
                string descr = compDevice.Description;
                string manufacturer = compDevice.Manufacturer;

                IL0DeviceInfo deviceInfo = this.deviceLookupTable.GetDevice(manufacturer, reference);
                if (deviceInfo == null)
                {
                    logger.Log(TraceLevel.Info, "CollectRelevantDeviceProperties: not found in lookup table {0}/{1}", manufacturer, reference);
                    return null;
                }

                string provider = GetProviderLibraryName(deviceInfo, compDevice.IsMbnDevice);
                if (string.IsNullOrEmpty(provider))
                {
                    logger.Log(TraceLevel.Info, "CollectRelevantDeviceProperties: no library for {0}/{1}", manufacturer, reference);
                    return null;
                }

                // this device is the one pluged in
                if (manufacturer.Equals(unknownString, StringComparison.OrdinalIgnoreCase))
                {
                    manufacturer = string.Empty;
                }

                // The composite device's instance id is the default id; for the two providers
                // named below, a network adapter's non-empty instance id replaces it.
                string id = compDevice.InstanceId; // parent instance
                string model = string.Empty;
                IL0DeviceExtraInformationWebUi webUiSettings = null;


                if (deviceInfo.ExtraInformation != null)
                {
                    if (!string.IsNullOrEmpty(deviceInfo.ExtraInformation.ModelName))
                    {
                        model = deviceInfo.ExtraInformation.ModelName;
                        logger.Log(TraceLevel.Info, "CollectRelevantDeviceProperties: Model={0}", model);
                    }

                    if (deviceInfo.ExtraInformation.WebUi != null)
                    {
                        webUiSettings = deviceInfo.ExtraInformation.WebUi;
                        logger.Log(TraceLevel.Info, "CollectRelevantDeviceProperties: WebUiSettings={0}", webUiSettings);
                    }
                    else
                    {
                        logger.Log(TraceLevel.Info, "CollectRelevantDeviceProperties: WebUiSettings=(null)");
                    }
                }

                // from device manager
                string devDriverVersion = (string.IsNullOrEmpty(compDevice.DriverVersion) == true ? "Unknown" : compDevice.DriverVersion);
                Guid netAdapterIndex = Guid.Empty;

                List<IL1DeviceInterface> childList = new List<IL1DeviceInterface>();

                compDevice.GetChildren(childList);

                List<string> modemPortList = new List<string>();
                List<string> comPortList = new List<string>();
                // A modem description always overrides descr, so the last modem seen wins. A COM
                // port description is used only while descr is still empty, and the last adapter
                // with a non-empty GUID supplies the adapter id.
                foreach (IL1DeviceInterface child in childList)
                {
                    IL1Modem modem = child as IL1Modem;
                    if (modem != null)
                    {
                        modemPortList.Add(modem.PortName);

                        logger.Log(TraceLevel.Info, "Added Modem: {0}, {1}", modem.PortName, modem.Description);

                        if (!string.IsNullOrEmpty(modem.Description))
                            descr = NormalizeName(modem.Description);
                    }
                    else
                    {
                        IL1ComPort comport = child as IL1ComPort;
                        if (comport != null)
                        {
                            comPortList.Add(comport.PortName);

                            if (string.IsNullOrEmpty(descr) && !string.IsNullOrEmpty(comport.Description))
                            {
                                logger.Log(TraceLevel.Info, "Name from ComPort: {0}, {1}", comport.PortName, comport.Description);
                                descr = NormalizeName(comport.Description); // From ComPort
                            }
                        }

                        // A child is checked as a network adapter only when it is not a modem, and
                        // it can be both a COM port and an adapter.
                        IL1NetworkAdapter netAdapter = child as IL1NetworkAdapter;
                        if (netAdapter != null)
                        {
                            logger.Log(TraceLevel.Verbose, "CollectRelevantDeviceProperties: adapter ConnectionName={0};Description={1};UniqueId={2};InstanceId={3};Index={4}", netAdapter.ConnectionName, netAdapter.Description, netAdapter.UniqueId, netAdapter.InstanceId, netAdapter.Index);

                            // for new autorun use network adapter instance id as device id instead of parent instance id
                            if (provider.Equals("quickstartsdk", StringComparison.OrdinalIgnoreCase)   // accept when QuickstartSDK
                                || provider.Equals("mbnsdk", StringComparison.OrdinalIgnoreCase))           // accept when MbnSDK
                            {
                                if (!string.IsNullOrEmpty(netAdapter.InstanceId))
                                {
                                    id = netAdapter.InstanceId;
                                }
                            }

                            Guid adapterId = netAdapter.UniqueId;
                            if (!adapterId.Equals(Guid.Empty))
                            {
                                logger.Log(TraceLevel.Info, "Added Adapter: Id={0}, Index={1}", netAdapter.UniqueId, netAdapter.Index);
                                netAdapterIndex = netAdapter.UniqueId;
                            }
                        }
                    }
                }

                string comPortString = string.Empty;
                // Modem ports come first, then COM ports, joined by ';' with the trailing
                // separator cut off; modem COM4 and ports COM5 and COM6 give "COM4;COM5;COM6".
                modemPortList.ForEach(port => comPortString = comPortString + port + ";");
                comPortList.ForEach(port => comPortString = comPortString + port + ";");
                if (comPortString.EndsWith(";"))
                    comPortString = comPortString.Substring(0, comPortString.Length - 1);

                logger.Log(TraceLevel.Info, "CollectRelevantDeviceProperties: Manufacturer={0}; Reference={1}; Library={2}", deviceInfo.Manufacturer, deviceInfo.Reference, provider);

                pluggedDevice = new PluggedDevice(provider, id, model, descr, manufacturer, comPortString, devDriverVersion, netAdapterIndex, webUiSettings);
                logger.Log(TraceLevel.Info, pluggedDevice);
                return pluggedDevice;
            }
            catch (Exception exc)
            {
                logger.Log(TraceLevel.Error, exc);
                // pluggedDevice is assigned only just before the successful return, so this
                // normally returns null.
                return pluggedDevice;
            }
            finally
            {
                tracer.Dispose();
            }
        }

        /// <summary>
        /// Cuts the text at the first '#' and trims it, e.g. "Mobile Modem #05" gives "Mobile
        /// Modem"; text without '#' is returned unchanged.
        /// </summary>
        private string NormalizeName(string description)
        {
            string devName = description;

            if (devName.Contains("#")) // if suffix like "#05" shall be removed from UI
            {
                devName = devName.Substring(0, devName.IndexOf('#')).Trim();
            }
            return devName;
        }


        /// <summary>
        /// Returns the LibraryName of the first support option, in the order the lookup entry gives
        /// them, whose library is among libraryNames and all of whose preconditions pass; returns
        /// null when none qualifies.
        /// </summary>
        private string GetProviderLibraryName(IL0DeviceInfo deviceInfo, bool isMbnDevice)
        {
            using (new Tracer())
            {
                List<IL0DeviceSupportOption> supportOptions = new List<IL0DeviceSupportOption>();
                deviceInfo.GetSupportOptions(supportOptions);

                List<IL0DeviceSupportOptionPrecondition> list = new List<IL0DeviceSupportOptionPrecondition>();
                foreach (IL0DeviceSupportOption deviceSupportOption in supportOptions)
                {
                    if (deviceSupportOption != null)
                    {
                        string naturalProviderName = deviceSupportOption.LibraryName;
                        if (!string.IsNullOrEmpty(naturalProviderName))
                        {
                            if (libraryNames.ContainsKey(naturalProviderName))
                            {
                                deviceSupportOption.GetPreconditions(list);

                                bool shouldProceedToNextOption = false;
                                // Any single failing precondition rejects the whole option; null
                                // preconditions are skipped.
                                foreach (IL0DeviceSupportOptionPrecondition precondition in list)
                                {
                                    if (precondition != null)
                                    {
                                        IL0DeviceSupportOptionMaximalVersion maximalVersion = precondition as IL0DeviceSupportOptionMaximalVersion;
                                        if (maximalVersion != null)
                                        {
                                            bool preconditionFulfilled = CheckMaximalVersion(maximalVersion);
                                            if (preconditionFulfilled)
                                                continue;
                                            shouldProceedToNextOption = true;
                                            break;
                                        }

                                        IL0DeviceSupportOptionMbnDevice mbnDevice = precondition as IL0DeviceSupportOptionMbnDevice;
                                        if (mbnDevice != null)
                                        {
                                            // Passes only when the option's flag equals whether
                                            // the plugged device is an MBN device.
                                            bool preconditionFulfilled = mbnDevice.Content == isMbnDevice;
                                            if (preconditionFulfilled)
                                                continue;
                                            shouldProceedToNextOption = true;
                                            break;
                                        }

                                        IL0DeviceSupportOptionMinimalVersion minimalVersion = precondition as IL0DeviceSupportOptionMinimalVersion;
                                        if (minimalVersion != null)
                                        {
                                            bool preconditionFulfilled = CheckMinimalVersion(minimalVersion);
                                            if (preconditionFulfilled)
                                                continue;
                                            shouldProceedToNextOption = true;
                                            break;
                                        }

                                        IL0DeviceSupportOptionOperatingSystem operatingSystem = precondition as IL0DeviceSupportOptionOperatingSystem;
                                        if (operatingSystem != null)
                                        {
                                            bool preconditionFulfilled = CheckOperatingSystem(operatingSystem);
                                            if (preconditionFulfilled)
                                                continue;
                                            shouldProceedToNextOption = true;
                                            break;
                                        }

                                        // A precondition of any type not handled above rejects the
                                        // option.
                                        shouldProceedToNextOption = true;
                                        break;
                                    }
                                }

                                if (!shouldProceedToNextOption)
                                    return naturalProviderName;
                            }
                        }
                    }
                }

                return null;
            }
        }


        private bool CheckMaximalVersion(IL0DeviceSupportOptionMaximalVersion precondition)
        {
            return CheckMaximalOrMinimalVersion(precondition.Name, precondition.Content, true);
        }

        private bool CheckMinimalVersion(IL0DeviceSupportOptionMinimalVersion precondition)
        {
            return CheckMaximalOrMinimalVersion(precondition.Name, precondition.Content, false);
        }

        private bool CheckOperatingSystem(IL0DeviceSupportOptionOperatingSystem precondition)
        {
            return false;
        }

        /// <summary>
        /// Returns true, so the option is not rejected, when name or content is empty or the
        /// content does not parse as a Version. It returns false when the catalog lacks the name. A
        /// maximal check passes when current &lt;= needed and a minimal check when current &gt;=
        /// needed, so an equal version passes both. With needed "2.0" as a maximum, current 2.1
        /// gives false and 2.0 gives true.
        /// </summary>
        private bool CheckMaximalOrMinimalVersion(string neededName, string neededContent, bool isMaximal)
        {
            // Parameter
            if (string.IsNullOrEmpty(neededName) || string.IsNullOrEmpty(neededContent))
                return true; // Do not remove

            Version neededVersion = null;
            try
            {
                neededVersion = new Version(neededContent);
            }
            catch
            {
                return true;
            }

            // Catalog
            Version currentVersion = null;
            this.versionDefinitions.TryGetValue(neededName, out currentVersion);
            if (currentVersion == null)
                return false;

            // Compare
            if (isMaximal)
            {
                if (currentVersion > neededVersion)
                    return false;
                return true;
            }

            if (currentVersion < neededVersion)
                return false;
            return true;
        }

    }
}
