/*
 * Decides which mobile broadband device should be the current default by matching the devices
 * detected now against the user's prioritized device list. DetermineCurrentCandidate drives the
 * work. CollectRelevantDeviceProperties reduces each detected composite device to a PluggedDevice,
 * using the lookup table and GetProviderLibraryName with its version checks to pick a provider
 * library. SortOutWansForPluggedDevice then matches that device against the stored WanDevice
 * entries and updates them in place. Unmatched plugged devices become new top-priority entries and
 * unmatched stored entries are marked not available. The ShowoffAdded and ShowoffRemoved flags on
 * the shared userPrioritizedDevices are reset at the start of each pass and raised during it.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System;
using Galrotro.Base.Contracts;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.Core.Internals.ProviderSelection
{
	/// <summary>
	/// Checks if in current environment prioritized device is plugged xor tethery device.
	/// </summary>
    internal class PluggedDeviceAnalyzer
    {
        /// <summary>
        /// Compared case-insensitively against the manufacturer name; on a match the PluggedDevice
        /// gets an empty manufacturer instead.
        /// </summary>
        private const string unknownString = "unknown";
		private readonly Logger logger;
	    /// <summary>
	    /// Resolves manufacturer plus reference to device info; a null result means the detected
	    /// device is skipped.
	    /// </summary>
	    private readonly IL0DeviceLookupTableInProcess deviceLookupTable;
	   	/// <summary>
	   	/// Shared state: its WanDevices entries are mutated here and its Showoff flags are set by
	   	/// DetermineCurrentCandidate.
	   	/// </summary>
	   	private readonly UserPrioritizedDevices userPrioritizedDevices;
        /// <summary>
        /// Only the keys are read: a support option is chosen only if its library name is a key
        /// here.
        /// </summary>
        private readonly Dictionary<string, Version> libraryNames;
		/// <summary>
		/// Maps a component name to its installed version for the minimal and maximal version
		/// preconditions; a name missing here fails those checks.
		/// </summary>
		private readonly Dictionary<string, Version> versionDefinitions;

		/// <summary>
		/// Keeps the given dictionaries and table by reference, so later changes the caller makes
		/// to them are seen here.
		/// </summary>
		internal PluggedDeviceAnalyzer(UserPrioritizedDevices userPrioritizedDevices, Dictionary<string, Version> libraryNames, Dictionary<string, Version> versionDefinitions, IL0DeviceLookupTableInProcess deviceLookupTable)
        {
            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.MobileDevices, "MDS");
            this.libraryNames = libraryNames;
			this.userPrioritizedDevices = userPrioritizedDevices;
			this.versionDefinitions = versionDefinitions;
			this.deviceLookupTable = deviceLookupTable;
		}

		/// <summary>
		/// Calculates device which should be used as the current default device setting by the MDS.
		/// Creates a <see cref="WanDevice"/> for the plugged device.
		/// Updates device profile.
		/// </summary>
		/// <param name="devices">detected devices</param>
		/// <returns>the current default device, or null if not available</returns>
	    internal WanDevice DetermineCurrentCandidate(List<IL1CompositeDevice> devices)
		{
			using (new Tracer())
            {
				// Plugged devices that matched no stored entry; each one becomes a new WanDevice
				// below.
				List<PluggedDevice> pluggedDevices = new List<PluggedDevice>();
				List<WanDevice> foundInsideList = new List<WanDevice>();
				// Starts with every stored entry. Each match is removed, so the entries left after
				// the loop are the stored devices that are not plugged in now.
				List<WanDevice> notFoundInsideList = new List<WanDevice>(userPrioritizedDevices.WanDevices);

				// Reset on every call so both flags describe only this detection pass.
				userPrioritizedDevices.ShowoffAdded = false;
				userPrioritizedDevices.ShowoffRemoved = false;
				// find relevant device properties
				foreach (IL1CompositeDevice compDevice in devices)
				{
					// Null entries in the detected list are skipped.
					if (compDevice != null)
					{
						PluggedDevice pluggedDevice = CollectRelevantDeviceProperties(compDevice);
					 
						if(pluggedDevice != null)
						{
							// Besides returning the match result, this moves matched entries from
							// notFoundInsideList to foundInsideList.
							bool found = SortOutWansForPluggedDevice(pluggedDevice, foundInsideList, notFoundInsideList);
							if(!found)
							{
								pluggedDevices.Add(pluggedDevice);		// detected device not found in profile persistance
							}
						}
					}
				}

                WanDevice current = null;
			
				// for devices, which were not found in profile persistance
				foreach (PluggedDevice pluggedDevice in pluggedDevices)
                {
                    logger.Log(TraceLevel.Info, "New MobileDevice: {0}", pluggedDevice);
					// Once ShowoffAdded is set here it stays set, even if the insert below fails.
					WanDevice newWan = userPrioritizedDevices.CreateWan(pluggedDevice);
                    if (newWan.IsShowoff == TFU.True)
                    {
                        userPrioritizedDevices.ShowoffAdded = true;
                    }
                    // If the insert throws, the device is logged and skipped, so it never becomes
                    // current.
                    try
				    {
						// insert item with highest priority in the list
						MisaliaSettings.Profile.Wans.Insert(0, newWan);
					}
					catch(Exception e)
					{
						logger.Log(TraceLevel.Warning, e, "Wans insert exception");
				    	continue; //item already exist
					}
					// With several new devices the last successful insert wins, and it also sits
					// at index 0. Example: new A then B gives the list [B, A, ...] and current =
					// B.
					current = newWan;
				}
                                       
                // device not found in detected devices -> take first found device from user priority list
                if (current == null && foundInsideList.Count > 0)
                {
					// Reached only when no new device was added. Sorting ascending by Index picks
					// the lowest Index: matched entries with Index 3 and 1 give the one with Index
					// 1.
					foundInsideList.Sort(delegate(WanDevice d1, WanDevice d2) { return d1.Index.CompareTo(d2.Index); });
                    current = foundInsideList[0];
                    logger.Log(TraceLevel.Info, "Current from user list: {0}", current);
                }

                // set activity mode for devices, which were not found inside the list of detected devices
                foreach (WanDevice wanDevice in notFoundInsideList)
                {
                    // An entry marked present before this pass but not detected now counts as
                    // removed.
                    if (wanDevice.IsPresent == true)
                    {
                        userPrioritizedDevices.ShowoffRemoved = true;
                        logger.Log(TraceLevel.Info, "Device " + wanDevice.Name + " was removed.");
                    }

                    // Every unmatched stored entry, including duplicates that were not cleaned up,
                    // ends as NotAvailable.
                    wanDevice.ActivityStatus = ActivityMode.NotAvailable;
                    logger.Log(TraceLevel.Info, "Name=" + wanDevice.Name + ";ActivityMode=" + wanDevice.ActivityStatus);
                }

				// Called even when current is null, which happens when nothing matched and nothing
				// new was added.
				userPrioritizedDevices.UpdateWans(current);

				return current;
			}
		}

		/// <summary>
		/// Walks the stored entries from last to first and tests them in order: parent instance id,
		/// then non-empty model, then adapter instance id. The first matching entry is refreshed
		/// from the plugged device. Later matches, which can also match through shared COM ports,
		/// are removed from the profile as duplicates. Returns whether any entry matched.
		/// </summary>
		private bool SortOutWansForPluggedDevice(PluggedDevice pluggedDevice, List<WanDevice> foundList, List<WanDevice> notFoundList)
		{
			bool found = false;
			// search device from list of all available devices from profile tree
			for (int j = userPrioritizedDevices.WanDevices.Count - 1; j >= 0; j--)
			{
				WanDevice wanDevice = userPrioritizedDevices.WanDevices[j];
				logger.Log(TraceLevel.Verbose, "WanDevice: {0}", wanDevice);
				// for comparison purposes 
				// device is treated as present, it it was plugged before (value false), or it is plugged in now
				bool isPreviouslyPresent = wanDevice.IsPresent;
				
				bool ok = wanDevice.IsEqualDeviceId(pluggedDevice.ParentInstanceId);
				
				if (!ok)
				{
					// A blank stored model never matches, so devices without a model name are not
					// merged by model.
					ok = !string.IsNullOrEmpty(wanDevice.Model) && pluggedDevice.Model == wanDevice.Model;
				}
				if (!ok)
				{
					ok = wanDevice.IsEqualDeviceId(pluggedDevice.AdapterInstanceId);
				}
				if (!ok)
				{
					// COM port overlap is tested only after a first match, so it can flag
					// duplicates but never chooses the primary entry.
					if(!found)					// search for devices with same com ports
					{
						continue;
					}
					ok = AreComportsEqual(pluggedDevice.ComPort, wanDevice.ComPort);
				}
				// device found in the overall device list
				if (ok)
				{
					if (found)
					{
						// if the device is in the list twice its cleaned up
                        logger.Log(TraceLevel.Info, "SortOutWansForPluggedDevice remove {0}", wanDevice);
					    // The duplicate is not removed from notFoundList, so
					    // DetermineCurrentCandidate later marks it NotAvailable.
					    MisaliaSettings.Profile.Wans.Remove(wanDevice);
						continue;
					}

					string str = wanDevice.HardwareID;
					string strWpdPort = pluggedDevice.ParentInstanceId;
					// The net effect of each of these three checks is that the stored field ends
					// equal to the plugged device's value.
					if (string.IsNullOrEmpty(str) || str != strWpdPort)
					{
						wanDevice.HardwareID = strWpdPort;
					}

					string strATPort = wanDevice.ComPort;
					string strAtCurr = pluggedDevice.ComPort;
					if (string.IsNullOrEmpty(strATPort) || strATPort != strAtCurr)
					{
						wanDevice.ComPort = strAtCurr;
					}

					string strName = wanDevice.Name;
					string strNameCurr = pluggedDevice.Name;
					if (string.IsNullOrEmpty(strName) || strName != strNameCurr)
					{
						wanDevice.Name = strNameCurr;
					}

					// Overwritten unconditionally, so a device without a network adapter stores an
					// empty instance id and Guid.Empty.
					wanDevice.NetworkAdapterInstanceId = pluggedDevice.AdapterInstanceId;
                    // Without web UI information the stored settings are kept rather than cleared.
                    if (pluggedDevice.DeviceExtraInformationWebUi != null)
                    {
                        wanDevice.DeviceExtraInformationWebUi = new WebUiSettings(
                            pluggedDevice.DeviceExtraInformationWebUi.Home,
                            pluggedDevice.DeviceExtraInformationWebUi.Sms,
                            pluggedDevice.DeviceExtraInformationWebUi.Account,
                            pluggedDevice.DeviceExtraInformationWebUi.Settings,
                            pluggedDevice.DeviceExtraInformationWebUi.Help
                            );
                    }
			        wanDevice.NetworkAdapterId = pluggedDevice.NetAdapterId;

					foundList.Add(wanDevice);
					notFoundList.Remove(wanDevice);
					
					found = true;

                    logger.Log(TraceLevel.Verbose, " SortOutWansForPluggedDevice found {0}", pluggedDevice);
					logger.Log(TraceLevel.Info, "ActivityStatus=" + wanDevice.ActivityStatus);

					// Uses the IsPresent value captured before any field was updated in this
					// iteration.
					if (!isPreviouslyPresent)
					{
						userPrioritizedDevices.ShowoffAdded = true;
						wanDevice.IsFresh = true;
					}
					
					wanDevice.LibraryName = pluggedDevice.LibraryName;
					bool isPresentDevice = IsPresentDevice(wanDevice.ActivityStatus);
					
					// Offline, Online, WwanUp and Connected are kept; any other status, such as
					// NotAvailable, becomes Online.
					if(!isPresentDevice)
					{
						wanDevice.ActivityStatus = ActivityMode.Online;
					}
					wanDevice.ImsiSwitch = pluggedDevice.ImsiSwitch;
				}
			}
			return found;
		}

		private bool IsPresentDevice(ActivityMode activityMode)
		{
			switch (activityMode)
			{
			case ActivityMode.Offline:
			case ActivityMode.Online:
			case ActivityMode.WwanUp:
			case ActivityMode.Connected:
				return true;
			default:
				return false;
			}
		}

		/// <summary>
		/// Both values are semicolon-separated port lists, and one case-insensitive common entry is
		/// enough. Example: "COM3;COM4" against "com4" gives true. A null or empty side always
		/// gives false.
		/// </summary>
		private bool AreComportsEqual(string pluggedPort, string wanPort)
		{
		    if (string.IsNullOrEmpty(pluggedPort) || string.IsNullOrEmpty(wanPort))
		    {
		        return false;
		    }
			bool found = false;
			string[] pluggedPortsArr = pluggedPort.Split(';');
			string[] wanPortsArr = wanPort.Split(';');

			foreach (string wanP in wanPortsArr)
			{
				foreach (string pluggedP in pluggedPortsArr)
				{
					if (wanP.Equals(pluggedP, StringComparison.OrdinalIgnoreCase))
					{
						found = true;
						break;
					}
				}
				if (found)
				{
					break;
				}
			}
			return found;
		}

		/// <summary>
		/// Filters the device in order and returns null at the first failure: missing instance id,
		/// not relevant, not in the lookup table, no usable provider library. Otherwise it gathers
		/// model, web UI, IMSI switch, embedded flag, ports, adapter ids and one driver description
		/// and version into a PluggedDevice. Any exception is logged and returns null, because
		/// result is assigned only just before the normal return.
		/// </summary>
		private PluggedDevice CollectRelevantDeviceProperties(IL1CompositeDevice compDevice)
        {
			string mobileDeviceId = compDevice.InstanceId;
			string reference = compDevice.Reference;
			bool isMbnDevice = compDevice.IsMbnDevice;
			
			using (new Tracer(string.Format("InstanceId={0}, Reference={1}, Mbn={2}", mobileDeviceId, reference, isMbnDevice)))
			{
				PluggedDevice result = null;
				try
				{
					if (string.IsNullOrEmpty(mobileDeviceId))
					{
						logger.Log(TraceLevel.Warning, "CollectRelevantDeviceProperties: mobileDevice ParentInstanceId = null or empty");
						return null;
					}

					RelevanceChecker relevanceChecker = new RelevanceChecker(logger);
					bool isRelevant = relevanceChecker.IsRelevantDevice(compDevice);

					if (!isRelevant)
					{
						logger.Log(TraceLevel.Info, "CollectRelevantDeviceProperties: not relevant {0}", mobileDeviceId);
						return null;
					}

					string manuName = compDevice.Manufacturer;
					// The manufacturer name is used here before any "unknown" replacement, so the
					// lookup sees the raw value.
					IL0DeviceInfo deviceInfo = deviceLookupTable.GetDevice(manuName, reference);
					if (deviceInfo == null)
					{
						logger.Log(TraceLevel.Info, "CollectRelevantDeviceProperties: not found in lookup table {0}/{1}", manuName, reference);
						return null;
					}

					string libName = GetProviderLibraryName(deviceInfo, isMbnDevice);
					if (string.IsNullOrEmpty(libName))
					{
						logger.Log(TraceLevel.Info, "CollectRelevantDeviceProperties: no library for {0}/{1}", manuName, reference);
						return null;
					}

					// Replaced only after the library lookup, so the lookup above used the
					// original name.
					if (manuName.Equals(unknownString, StringComparison.OrdinalIgnoreCase))
					{
						manuName = string.Empty;
					}

					// These defaults stand when the device info has no extra information: empty
					// model, no web UI, no IMSI switch, not embedded.
					string model = string.Empty;
                    IL0DeviceExtraInformationWebUi deviceExtraInformationWebUi = null;
                    L0ImsiSwitchType imsiSwitch = L0ImsiSwitchType.None;
                    bool embedded = false;
					IL0DeviceExtraInformation extraInformation = deviceInfo.ExtraInformation;
					if (extraInformation != null)
					{
						string modelName = extraInformation.ModelName;
						if (!string.IsNullOrEmpty(modelName))
						{
							model = modelName;
							logger.Log(TraceLevel.Info, "CollectRelevantDeviceProperties: Model={0}", model);
						}

                        IL0DeviceExtraInformationWebUi webUi = extraInformation.WebUi;
                        if (webUi != null)
                        {
                            deviceExtraInformationWebUi = webUi;
                            logger.Log(TraceLevel.Info, "CollectRelevantDeviceProperties: WebUiSettings={0}", deviceExtraInformationWebUi);
                        }
                        else
                        {
                            logger.Log(TraceLevel.Info, "CollectRelevantDeviceProperties: WebUiSettings=(null)");
                        }

                        imsiSwitch = extraInformation.ImsiSwitch;
                        if (imsiSwitch != L0ImsiSwitchType.None)
                        {
                            logger.Log(TraceLevel.Info, "CollectRelevantDeviceProperties: IMSI switch={0}", imsiSwitch);
                        }
                        embedded = extraInformation.Embedded;
					}

					List<IL1DeviceInterface> subDevices = new List<IL1DeviceInterface>();
					compDevice.GetChildren(subDevices);

					List<string> comPorts = new List<string>();
					string netAdapterInstanceId = string.Empty;
					Guid netAdapterId = Guid.Empty;
					List<string> adapterDescriptions = new List<string>();
					List<string> adapterDriverVersions = new List<string>();
					List<string> comPortsDescriptions = new List<string>();
					List<string> driverModemDescriptions = new List<string>();
					List<string> driverModemVersions = new List<string>();
					List<string> driverComPortVersions = new List<string>();

					// Each child is tested as modem, then COM port, then network adapter. If
					// several adapters exist, the last one's unique id and instance id win.
					foreach (IL1DeviceInterface subDevice in subDevices)
					{
						IL1Modem modem = subDevice as IL1Modem;
						if (modem != null)
						{
							string portName = modem.PortName;
							string portDescription = modem.Description;
							comPorts.Add(portName);
							logger.Log(TraceLevel.Info, "Added Modem: {0}, {1}", portName, portDescription);
							driverModemDescriptions.Add(portDescription);
							driverModemVersions.Add(modem.DriverVersion);
							continue;
						}
						IL1ComPort comport = subDevice as IL1ComPort;
						if (comport != null)
						{
							string portName = comport.PortName;
							string portDescription = comport.Description;
							comPorts.Add(portName);	
							comPortsDescriptions.Add(portDescription);
							driverComPortVersions.Add(comport.DriverVersion);
							continue;
						} 
						IL1NetworkAdapter netAdapter = subDevice as IL1NetworkAdapter;
						if (netAdapter != null)
						{
							adapterDescriptions.Add(netAdapter.Description);
							adapterDriverVersions.Add(netAdapter.DriverVersion);

							netAdapterId = netAdapter.UniqueId;
							netAdapterInstanceId = netAdapter.InstanceId;
							long index = netAdapter.Index;
							logger.Log(TraceLevel.Verbose, "CollectRelevantDeviceProperties: adapter Description={0};UniqueId={1};InstanceId={2};Index={3}", 
								netAdapter.Description,
								netAdapterId,
								netAdapterInstanceId,
								index);
							if (netAdapterId != Guid.Empty)
							{
								logger.Log(TraceLevel.Info, "Added Adapter: Id={0}, Index={1}", netAdapterId, index);
							}
						}
					}

					string portNamesString = string.Empty;
                    // Joins the port names in child order, for example COM3 and COM4 into
                    // "COM3;COM4", the format AreComportsEqual splits.
                    comPorts.ForEach(port => portNamesString += (port + ';'));
                    portNamesString = portNamesString.TrimEnd(';');

					// The description and version lists are built in the same order (modems, COM
					// ports, adapters), so index i refers to the same child in both.
					List<string> unifiedDescriptions = new List<string>(driverModemDescriptions);
                    unifiedDescriptions.AddRange(comPortsDescriptions);
                    unifiedDescriptions.AddRange(adapterDescriptions);

					List<string> unifiedVersions = new List<string>(driverModemVersions);
					unifiedVersions.AddRange(driverComPortVersions);
					unifiedVersions.AddRange(adapterDriverVersions);

					// find first not null reference of description and version
					// The search is important, since if one of the found devices driverModem/driverCom/netAdapter is null but the 
					// other is not it might be retrieved by searching one of the other lists.
					int listsCount = unifiedDescriptions.Count;
					string driverRef = string.Empty;
					string versionRef = string.Empty;
					// Takes the first non-empty description and its version, using "Unknown" if
					// that version is empty. Example: descriptions ["", "Port A"] with versions
					// ["1.0", ""] give Port A and "Unknown". With no description both stay empty.
					for (int i = 0; i < listsCount; i++) 
					{
						string desc = unifiedDescriptions[i];
						if (!string.IsNullOrEmpty(desc))
						{
							driverRef = desc;
							versionRef = unifiedVersions[i];
							if (!string.IsNullOrEmpty(versionRef))
							{
								break;
							}
							versionRef = "Unknown";
							break;
						}
					}
					
					logger.Log(TraceLevel.Info, "CollectRelevantDeviceProperties: Manufacturer={0}; Reference={1}; Library={2}", manuName, reference, libName);

					result = new PluggedDevice
                        (
						libName,
						mobileDeviceId,
						netAdapterInstanceId,
						model,
						driverRef,
						manuName,
						portNamesString,
						versionRef,
						netAdapterId,
                        deviceExtraInformationWebUi,
                        imsiSwitch,
                        embedded
				        );
					logger.Log(TraceLevel.Info, result);
					return result;
				}
				catch (Exception e)
				{
					// result is still null here whenever the exception came before the constructor
					// call.
					logger.Log(TraceLevel.Error, e);
					return result;
				}
			}
        }

        /// <summary>
        /// Returns the library name of the first support option, in the order GetSupportOptions
        /// delivers, whose name is a key of libraryNames and whose preconditions all pass. Null
        /// options and null preconditions are ignored. Returns null when no option qualifies.
        /// </summary>
        private string GetProviderLibraryName(IL0DeviceInfo deviceInfo, bool isMbnDevice)
        {
            using (new Tracer())
            {
                List<IL0DeviceSupportOption> supportOptions = new List<IL0DeviceSupportOption>();
                deviceInfo.GetSupportOptions(supportOptions);

                List<IL0DeviceSupportOptionPrecondition> preconditions = new List<IL0DeviceSupportOptionPrecondition>();
				foreach (IL0DeviceSupportOption supportOption in supportOptions) 
				{
					if (supportOption != null)
					{
						string libName = supportOption.LibraryName;
						if (!string.IsNullOrEmpty(libName) && libraryNames.ContainsKey(libName))
						{
							supportOption.GetPreconditions(preconditions);
							bool fail = false;
							foreach (IL0DeviceSupportOptionPrecondition precondition in preconditions)
							{
								if (precondition != null)
								{
									IL0DeviceSupportOptionMaximalVersion maximalVersion = precondition as IL0DeviceSupportOptionMaximalVersion;
									if (maximalVersion != null)
									{
										bool ok = CheckMaximalVersion(maximalVersion);
										if (!ok) 
										{
											fail = true;
											break;
										}
									}
									else
									{
										IL0DeviceSupportOptionMbnDevice mbnDevice = precondition as IL0DeviceSupportOptionMbnDevice;
										if (mbnDevice != null)
										{
											// The option's MBN requirement must equal whether the
											// detected device is an MBN device, in both
											// directions.
											bool isMbn = mbnDevice.Content;
											if (isMbn != isMbnDevice)
											{
												fail = true;
												break;
											}
										}
										else
										{
											IL0DeviceSupportOptionMinimalVersion minimalVersion = precondition as IL0DeviceSupportOptionMinimalVersion;
											if (minimalVersion != null)
											{
												bool ok = CheckMinimalVersion(minimalVersion);
												if (!ok) 
												{
													fail = true;
													break;
												}		
											}
											else
											{
												IL0DeviceSupportOptionOperatingSystem operatingSystem = precondition as IL0DeviceSupportOptionOperatingSystem;
												if (operatingSystem != null)
												{
									                bool ok = CheckOperatingSystem(operatingSystem);
													if (!ok) 
													{
													    fail = true;
													    break;
													}
									            }
											    else
											    {
											        // Any precondition type not recognised above fails
											        // the option.
											        fail = true;
											        break;
											    }
											}
										}
									}
								}
							}
							// An option with no preconditions passes.
							if (!fail)
							{
								return libName;
							}
						}
					}
				}
            }
            return null;

        }

		private bool CheckMaximalVersion(IL0DeviceSupportOptionMaximalVersion precondition)
		{
			// A maximal-version precondition fails when the installed version is above its
			// content.
			return CheckMaximalOrMinimalVersion(precondition.Name, precondition.Content, true);
		}

		private bool CheckMinimalVersion(IL0DeviceSupportOptionMinimalVersion precondition)
		{
			// A minimal-version precondition fails when the installed version is below its
			// content.
			return CheckMaximalOrMinimalVersion(precondition.Name, precondition.Content, false);
		}
        
        private bool CheckOperatingSystem(IL0DeviceSupportOptionOperatingSystem precondition)
		{
            return false;
		}

		/// <summary>
		/// A precondition that is missing a name or content, or has content that does not parse as
		/// a Version, passes. A component with no installed version fails. Equal versions pass both
		/// checks. Example: maximum "2.0" with 2.1 installed gives false, and with 2.0 installed
		/// gives true.
		/// </summary>
		private bool CheckMaximalOrMinimalVersion(string neededName, string neededContent, bool isMaximal)
		{
		    if (string.IsNullOrEmpty(neededName) || string.IsNullOrEmpty(neededContent))
		    {
		        return true;
		    }
		    Version neededVersion = null;
		    try
		    {
		        neededVersion = new Version(neededContent);
		    }
		    catch
		    {
		        return true;
		    }

		    Version currentVersion;
		    // Safe from a null key because the name was checked above; a missing name leaves
		    // currentVersion null.
		    versionDefinitions.TryGetValue(neededName, out currentVersion);
		    if (currentVersion == null)
		    {
		        // if we have no such file -> so current situation seems to not
                // support the software
                return false;
		    }
		    
		    if (isMaximal)
		    {
		        if (currentVersion > neededVersion)
		        {
		            // profile device demands lower version of driver as installed
		            return false;
		        }
		    }
		    else 
		    {
		        if (currentVersion < neededVersion)
		        {
		            return false;
		        }
		    }

		    return true;
		}
    }
}
