/*
 * Keeps an in-memory record of connected devices and network adapters current for a service, and
 * tells the logged-on user's client when that record changes. Plug-and-play device-change
 * messages, mobile broadband interface changes and network-adapter awareness callbacks each update
 * the shared CurrentDeviceInformation under one lock. Each handler classifies the device with the
 * registry and the loaded lookup table before it edits the record. Any real change restarts a
 * one-shot 2000 ms timer, so a burst of events leads to a single save and notification. Initialize
 * wires the handlers and starts a background scan of devices already present; Deinitialize undoes
 * the wiring.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Microsoft.Win32;
using Galrotro.Base.Contracts;
using Galrotro.Base.Factory;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.DeviceAccess.Factory;
using Galrotro.LogEngine;
namespace Galrotro.NtService.Core
{
    internal static class DeviceManager
    {
        /// <summary>
        /// Delay in milliseconds of the one-shot timer that saves and announces device information.
        /// Each restart pushes the deadline back, so events 500 ms apart produce one save 2000 ms
        /// after the last. Initialize also passes this value when it configures adapter awareness.
        /// </summary>
        private const int DeviceInformationTimeoutInterval = 2000;
        /// <summary>
        /// Retry delay in milliseconds for adapters whose registry Connection data could not yet be
        /// read.
        /// </summary>
        private const int AdapterInformationTimeoutInterval = 500;
        /// <summary>
        /// These three strings are both the switch keys that pick modem, net or port handling in
        /// OnDeviceInstanceChildInserted and the type word written to its log lines.
        /// </summary>
        private const string ModemString = "modem";
        private const string NetString = "net";
        private const string PortString = "port";
        private static Logger logger;
        /// <summary>
        /// Opened once in Initialize and held open; GetClassAndService and GetParentIdPrefix open
        /// device instance IDs as subkeys of it.
        /// </summary>
        private static RegistryKey enumeratorKey;
        /// <summary>
        /// Held open for ExamineNewNetworkAdapters, which opens one subkey per adapter GUID in
        /// braced form to read that adapter's Connection values.
        /// </summary>
        private static RegistryKey networkAdapterKey;
        /// <summary>
        /// Maps an instance ID, class and service to a typed device description; it is null when
        /// loading failed, and lookupTableLoaded records that.
        /// </summary>
        private static IL0DeviceLookupTableInService lookupTable;
        /// <summary>
        /// Gates the device-change subscription and GatherDeviceInfo; Deinitialize clears it.
        /// </summary>
        private static bool lookupTableLoaded;
        /// <summary>
        /// Device interface class GUIDs taken from the lookup table; they filter incoming device
        /// events and drive the start-up enumeration. The list stays empty when the table did not
        /// load.
        /// </summary>
        private static List<Guid> importantGuids;
        private static IL0DelegateHandler delegateHandler;
        private static IWin32OperatingSystemMessagePump messagePump;
        private static IWin32Cfgmgr32Dll cfgmgr32Api;
        private static IWin32IphlpapiDll ipHelperApi;
        private static IWin32SetupapiDll setupApi;
        private static IL0WmiHandler wmiHandler;
        /// <summary>
        /// The shared record of devices, MBN interfaces and network adapters; every read or write
        /// of it happens inside a lock on deviceInformationLock.
        /// </summary>
        private static CurrentDeviceInformation deviceInformation;
        /// <summary>
        /// Guards deviceInformation and the adapters working list. Monitor locks are re-entrant, so
        /// the handlers can restart timers and call helpers while holding it.
        /// </summary>
        private static object deviceInformationLock;
        /// <summary>
        /// Created without a due time, so it does nothing until RestartDeviceInformationTimer calls
        /// Change.
        /// </summary>
        private static System.Threading.Timer deviceInformationTimer;
        private static MbnApiListener mbnApiListener;
        /// <summary>
        /// Working list shared by OnAwarenessChanged and the adapter retry timer. Between calls it
        /// holds only adapters that still wait for their registry Connection data.
        /// </summary>
        private static List<IL1NetworkAdapterInfo> adapters;
        private static IL1NetworkAdapterAwareness adapterAwareness;
        /// <summary>
        /// Created idle like the device timer; it only fires after RestartAdapterInformationTimer
        /// schedules a 500 ms retry.
        /// </summary>
        private static System.Threading.Timer adapterInformationTimer;
        /// <summary>
        /// The order matters. The logger is set first because every later step may log. All
        /// handlers are attached before the message pump, the MBN listener and adapter awareness
        /// are switched on, so no early notification finds a null field. The current record is
        /// saved once before the background scan begins. This returns true whenever it completes;
        /// exceptions from setup are not caught here.
        /// </summary>
        internal static bool Initialize()
        {
            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.XmlFileLog);
            RegistryKey key = Registry.LocalMachine;
            // Registry.LocalMachine is a shared root and is not disposed. Only the
            // CurrentControlSet subkey is closed; the two child keys opened from it stay open for
            // later lookups.
            using (RegistryKey subkey = key.OpenSubKey(@"SYSTEM\CurrentControlSet"))
            {
                enumeratorKey = subkey.OpenSubKey("Enum");
                networkAdapterKey = subkey.OpenSubKey(@"Control\Network\{4D36E972-E325-11CE-BFC1-08002BE10318}");
            }
            IL0DeviceLookupTableHandler handler = BaseFactory.GetInstanceOf<IL0DeviceLookupTableHandler>();
            handler.LoadDeviceLookupTable(out lookupTable);
            // A null table disables device-change handling and the start-up scan, but MBN and
            // adapter tracking still run.
            lookupTableLoaded = (null != lookupTable);
            importantGuids = new List<Guid>();       
            if (lookupTableLoaded)
            {
                // Fills importantGuids in place; the Info line below reports the table's version
                // and timestamp.
                lookupTable.GetImportantGuids(importantGuids);
                logger.Log(TraceLevel.Info, "lookup table has version {0} and timestamp {1}", lookupTable.Version, lookupTable.Timestamp);
            }
            delegateHandler = BaseFactory.GetInstanceOf<IL0DelegateHandler>();    
            messagePump = BaseFactory.GetInstanceOf<IWin32OperatingSystemMessagePump>();
            if (lookupTableLoaded)
            {
                // Subscribed only with a loaded table, because OnDeviceChangeEvent resolves every
                // device through lookupTable. Deinitialize checks the same flag before it
                // unsubscribes.
                messagePump.DeviceChangeEvent += OnDeviceChangeEvent;
            }
            cfgmgr32Api = BaseFactory.GetInstanceOf<IWin32Cfgmgr32Dll>();
            ipHelperApi = BaseFactory.GetInstanceOf<IWin32IphlpapiDll>();
            setupApi = BaseFactory.GetInstanceOf<IWin32SetupapiDll>();
            wmiHandler = BaseFactory.GetInstanceOf<IL0WmiHandler>();
            deviceInformation = new CurrentDeviceInformation();
            deviceInformationLock = new object();
            deviceInformationTimer = new System.Threading.Timer(DeviceInformationTimeout);
            mbnApiListener = new MbnApiListener(delegateHandler);
            mbnApiListener.Changed += OnMbnApiChanged;
            adapters = new List<IL1NetworkAdapterInfo>();
            adapterAwareness = DeviceAccessFactory.GetInstanceOf<IL1NetworkAdapterAwareness>();
            adapterAwareness.Changed += OnAwarenessChanged;
            adapterInformationTimer = new System.Threading.Timer(AdapterInformationTimeout);
            // Event sources are enabled only here, after every handler and timer above exists.
            BaseConfigurator.ConfigureOperatingSystemMessagePump(true);
            mbnApiListener.Start();
            DeviceAccessConfigurator.ConfigureNetworkAdapterAwareness(true, DeviceInformationTimeoutInterval);
            // Publishes the still-empty record right away, so the saved state starts consistent
            // before any scan fills it.
            SaveDeviceInformation();
            // The initial scan runs on a background thread so Initialize returns at once.
            // IsBackground keeps this thread from holding the process open at shutdown.
            Thread thread = new Thread(InitialDeviceInformation);
            thread.IsBackground = true;
            thread.Name = "INITIAL";
            logger.Log(TraceLevel.Info, "device manager started with {0} important GUIDs", importantGuids.Count.ToString());
            thread.Start();
            return true;
        }
        /// <summary>
        /// Timers are stopped first so no pending save or adapter retry is scheduled anew. Then the
        /// sources are disabled and the handlers detached, in roughly the reverse order of
        /// Initialize.
        /// </summary>
        internal static void Deinitialize()
        {
            StopDeviceInformationTimer();
            StopAdapterInformationTimer();
            BaseConfigurator.ConfigureOperatingSystemMessagePump(false);
            DeviceAccessConfigurator.ConfigureNetworkAdapterAwareness(false, 0);
            mbnApiListener.Stop();
            adapterAwareness.Changed -= OnAwarenessChanged;
            mbnApiListener.Changed -= OnMbnApiChanged;
            if (lookupTableLoaded)
            {
                messagePump.DeviceChangeEvent -= OnDeviceChangeEvent;
            }
            // Cleared after the conditional unsubscribe so the check above still sees the value
            // from Initialize. A later GatherDeviceInfo then returns at once.
            lookupTableLoaded = false;
            logger.Log(TraceLevel.Info, "device manager stopped");
        }
        /// <summary>
        /// Filters each plug-and-play notification down to device interfaces whose class GUID is
        /// listed in importantGuids, with a usable instance ID. A removal goes to
        /// OnDeviceInterfaceRemoved. An arrival is resolved to class and service from the registry,
        /// to a devnode handle and to a lookup-table entry, then sent to the handler for its device
        /// kind. Any failed step logs, except where noted, and drops the event.
        /// </summary>
        private static void OnDeviceChangeEvent(IWin32DeviceChangeEvent changeEvent)
        {
            if (null == changeEvent)
            {
                logger.Log(TraceLevel.Error, "{0}: null event", "OnDeviceChangeEvent");
                return;
            }
            // The flag named insert is set only for DEVICE_REMOVE_COMPLETE, and a set flag routes
            // the event to OnDeviceInterfaceRemoved below. An arrival leaves it false and takes
            // the insertion path. DEVNODES_CHANGED is ignored without logging.
            bool insert = false;
            switch (changeEvent.Type)
            {
                case Win32Dbt.DEVICE_REMOVE_COMPLETE:
                    insert = true;
                    break;
                case Win32Dbt.DEVICE_ARRIVAL:
                    break;
                case Win32Dbt.DEVNODES_CHANGED:
                    return;
                default:
                    logger.Log(TraceLevel.Error, "{0}: changeEvent.Type={1}", "OnDeviceChangeEvent", changeEvent.Type);
                    return;
            }
            IWin32DevBroadcastHdr header = changeEvent.Data;
            if (null == header)
            {
                logger.Log(TraceLevel.Error, "{0}: changeEvent.Data=null", "OnDeviceChangeEvent");
                return;
            }
            // Port and volume broadcasts are expected kinds and are dropped silently. Only
            // device-interface broadcasts carry the class GUID and instance ID needed below.
            if (header is IWin32DevBroadcastPort)
            {
                return;
            }
            if (header is IWin32DevBroadcastVolume)
            {
                return;
            }
            IWin32DevBroadcastDeviceInterface deviceInterface = header as IWin32DevBroadcastDeviceInterface;
            if (null == deviceInterface)
            {
                logger.Log(TraceLevel.Error, "{0}: wrong header type ({1})", "OnDeviceChangeEvent", header.GetType());
                return;
            }
            // Linear scan; with an empty importantGuids list every interface event is ignored
            // here.
            Guid deviceGuid = deviceInterface.ClassGuid;
            bool found = false;
            foreach (Guid guid in importantGuids)
            {
                if (guid.Equals(deviceGuid))
                {
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                return;
            }
            string instanceId = deviceInterface.InstanceId;
            if (string.IsNullOrEmpty(instanceId))
            {
                logger.Log(TraceLevel.Error, "{0}: deviceInstanceId is null or empty", "OnDeviceChangeEvent");
                return;
            }
            // Removal needs only the instance ID, so it skips the registry and lookup-table work
            // that arrivals need.
            if (insert)
            {
                OnDeviceInterfaceRemoved(deviceInterface);
                return;
            }
            string instanceClass;
            string instanceService;		
            // GetClassAndService logs its own failures, so this early return adds no log line.
            bool success = GetClassAndService(instanceId, out instanceClass, out instanceService);			
            if (!success)
            {
                return;
            }
            int instanceHandle = 0;
            // The devnode handle is what later parent lookups and the record key on. Without it
            // the device cannot be tied to a parent, so the arrival is logged and dropped.
            success = cfgmgr32Api.CliCmLocateDevNode(instanceId, out instanceHandle);			
            if (!success)
			{
                logger.Log(TraceLevel.Info, "{0}: inserted device interface {1} ({2}->{3}->{4}) has NO handle", "OnDeviceChangeEvent", instanceId,
                        instanceClass, instanceService, instanceHandle.ToString());
                return;
            }
            // Returns null for devices the table does not describe; only described devices are
            // tracked.
            IL0DeviceInstanceInfo deviceInstance = lookupTable.GetDeviceInstance(instanceId, instanceClass, instanceService);
            if (null == deviceInstance)
			{
                logger.Log(TraceLevel.Info, "{0}: unknown inserted device interface {1} ({2}->{3}->{4})", "OnDeviceChangeEvent",
                            instanceId, instanceClass, instanceService, instanceHandle.ToString());
                return;
			}
			// Exactly one of the typed handlers runs, chosen by the first interface the table
			// entry implements. An entry of none of these five kinds is logged as an error.
			IL0DeviceInstanceUsb usbInstance = deviceInstance as IL0DeviceInstanceUsb;
            if (null != usbInstance)
			{
				OnDeviceInstanceUsbInserted(usbInstance, instanceId, instanceHandle);
                return;
			}
			IL0DeviceInstanceModem modemInstance = deviceInstance as IL0DeviceInstanceModem;
			if (null != modemInstance)
			{
				OnDeviceInstanceModemInserted(modemInstance, instanceId, instanceHandle);
				return;
			}
			IL0DeviceInstanceNet netInstance = deviceInstance as IL0DeviceInstanceNet;
			if (null != netInstance)
			{
				OnDeviceInstanceNetInserted(netInstance, instanceId, instanceHandle);
				return;
			}
			IL0DeviceInstancePort portInstance = deviceInstance as IL0DeviceInstancePort;
			if (null != portInstance)
			{
				OnDeviceInstancePortInserted(portInstance, instanceId, instanceHandle);
				return;
			}
			IL0DeviceInstanceCdRom cdRomInstance = deviceInstance as IL0DeviceInstanceCdRom;
			if (null != cdRomInstance)
			{
				OnDeviceInstanceCdRomInserted(cdRomInstance, instanceId, instanceHandle);
				return;
			}
            logger.Log(TraceLevel.Error, "{0}: wrong device instance type ({1})", "OnDeviceChangeEvent", deviceInstance.GetType());
        }
        /// <summary>
        /// Reads ClassGUID and Service under Enum\&lt;instanceId&gt;. Class GUIDs are upper-cased
        /// before matching, so lower-case registry text still matches. The five known GUIDs become
        /// short names such as "USB" or "Ports"; any other GUID passes through as its upper-case
        /// text. Returns false, with both outputs possibly partly set, when the key is missing or
        /// either value is null or empty.
        /// </summary>
        private static bool GetClassAndService(string instanceId, out string instanceClass, out string instanceService)
        {
            instanceClass = null;
            instanceService = null;
			using (RegistryKey instanceKey = enumeratorKey.OpenSubKey(instanceId))
			{
				if (null == instanceKey)
				{
                    logger.Log(TraceLevel.Error, "{0}: instanceKey is null", "GetClassAndService");
					return false;
				}
				// A non-string value, such as a binary one, makes the as-cast yield null, and that
				// is treated like a missing value by the empty check below.
				Object value = instanceKey.GetValue("ClassGUID");
				instanceClass = value as string;
				if (null != instanceClass)
				{
					instanceClass = instanceClass.ToUpperInvariant();
					switch (instanceClass)
					{
						//"USB"
						case "{36FC9E60-C465-11CF-8056-444553540000}":
							instanceClass = "USB";
							break;
						//"CDROM"
						case "{4D36E965-E325-11CE-BFC1-08002BE10318}":
							instanceClass = "CDROM";
							break;
						//"Modem"
						case "{4D36E96D-E325-11CE-BFC1-08002BE10318}":
							instanceClass = "Modem";
							break;
						//"Net"
						case "{4D36E972-E325-11CE-BFC1-08002BE10318}":
							instanceClass = "Net";
							break;
						//"Ports"
						case "{4D36E978-E325-11CE-BFC1-08002BE10318}":
							instanceClass = "Ports";
							break;
					}
				}
				// Service is read even when the class is missing, but the class check below runs
				// first, so a missing class always decides the warning.
				value = instanceKey.GetValue("Service");
				instanceService = value as string;                			

                if (string.IsNullOrEmpty(instanceClass))
				{
					logger.Log(TraceLevel.Warning, "{0}: classValue is null or empty", "GetClassAndService");
                    return false;
				}
				if (string.IsNullOrEmpty(instanceService))
				{
					logger.Log(TraceLevel.Warning, "{0}: serviceValue is null or empty", "GetClassAndService");
                    return false;
                }
                logger.Log(TraceLevel.Verbose, "{0}: {1}->{2}->{3}", "GetClassAndService", instanceId, instanceClass, instanceService);
             }

            return true;
		}
		/// <summary>
		/// Returns the ParentIdPrefix value of the instance key, or null if the key or the value is
		/// absent. OnDeviceInstanceChildInserted also passes this as a delegate to the record's
		/// AddXxxToExistingParent methods.
		/// </summary>
		private static string GetParentIdPrefix(string instanceId)
		{
			string parentIdPrefix;
			using (RegistryKey instanceKey = enumeratorKey.OpenSubKey(instanceId))
			{
				if (null == instanceKey)
				{
                    logger.Log(TraceLevel.Error, "{0}: instanceKey is null", "GetParentIdPrefix");
					return null;
				}
			
				parentIdPrefix = instanceKey.GetValue("ParentIdPrefix") as string;
                logger.Log(TraceLevel.Info, "{0}: {1}->{2}", "GetParentIdPrefix", instanceId, parentIdPrefix);
			}
			return parentIdPrefix;
		}
		/// <summary>
		/// Runs for every removal of a watched interface class. It asks the record to drop the
		/// instance and reports whether the instance, its master or an extra parent created at
		/// insertion went away. The save timer is restarted only for a successful removal where the
		/// master was not removed.
		/// </summary>
		private static void OnDeviceInterfaceRemoved(IWin32DevBroadcastDeviceInterface deviceInterface)
		{
			string instanceId = deviceInterface.InstanceId;
			logger.Log(TraceLevel.Info, "{0}: interface {1} -> {2} -> {3}", "OnDeviceInterfaceRemoved",
						instanceId, deviceInterface.ClassGuid, deviceInterface.NetworkAdapterUniqueId);
			lock (deviceInformationLock)
			{
				bool restartTimer = false;
                string deviceId;
				bool masterIsRemoved;
                string parentId;
                // Done under the lock because the device-change thread and the timer and MBN
                // callbacks share deviceInformation.
                bool success = deviceInformation.RemoveDeviceInstance(instanceId, out deviceId, out masterIsRemoved, out parentId);
                if (success)
                {
                    logger.Log(TraceLevel.Info, "{0}: {1} is removed", "OnDeviceInterfaceRemoved", deviceId);
                    if (!masterIsRemoved)
                    {
                        restartTimer = true;
                    }
                    if (!string.IsNullOrEmpty(parentId))
                    {
                        logger.Log(TraceLevel.Info, "{0}: extra inserted parent {1} is removed", "OnDeviceInterfaceRemoved", parentId);
                    }
                }
                else
                {
                    logger.Log(TraceLevel.Warning, "{0}: unknown device interface", "OnDeviceInterfaceRemoved");
                }
                if (restartTimer)
                {
                    RestartDeviceInformationTimer();
                }
            }
        }
		/// <summary>
		/// Handles USB entries both from live arrivals and from the start-up scan. Composite
		/// devices are recorded as parents that later modem, net and port children attach to.
		/// Non-composite devices with a PcUi, PcUiCd or Win7Ui conversion are recorded as
		/// mass-storage devices, which OnDeviceInstanceCdRomInserted later looks up by handle. Only
		/// a new composite restarts the save timer.
		/// </summary>
		private static void OnDeviceInstanceUsbInserted(IL0DeviceInstanceUsb usbInstance, string instanceId, int instanceHandle)
		{
			logger.Log(TraceLevel.Info, "{0}: interface {1} ({2}->{3}->{4}->{5}->{6}->{7}->{8})", "OnDeviceInstanceUsbInserted",
		            instanceId, usbInstance.Manufacturer, usbInstance.Family, usbInstance.Type, usbInstance.Reference,
		            usbInstance.IsComposite.ToString(), usbInstance.Conversion, instanceHandle.ToString());
            if (usbInstance.IsComposite)
			{
                string prefix = null;
				// For a fake composite the registry ParentIdPrefix is looked up outside the lock
				// and passed to the record; a missing prefix is logged as a warning and passed as
				// null or empty.
				if (usbInstance.IsFakeComposite)
				{
					prefix = GetParentIdPrefix(instanceId);
                    if (string.IsNullOrEmpty(prefix))
                    {
                        logger.Log(TraceLevel.Warning, "{0}: fake composite device without parent ID prefix", "OnDeviceInstanceUsbInserted");
                    }
				}
                lock (deviceInformationLock)
                {
                    // A false return means an entry for this device already exists; it is logged
                    // as a warning, not treated as an error.
                    bool success = deviceInformation.AddCompositeDevice(usbInstance.Manufacturer, usbInstance.Reference,
															instanceId, instanceHandle, usbInstance.IsFakeComposite, prefix);
                    if (success)
                    {
                        logger.Log(TraceLevel.Info, "{0}: composite device is added", "OnDeviceInstanceUsbInserted");
                        RestartDeviceInformationTimer();
                    }
                    else
                    {
                        logger.Log(TraceLevel.Warning, "{0}: composite device already exists", "OnDeviceInstanceUsbInserted");
                    }
                }
            }
			else if (usbInstance.Conversion == L0DeviceInstanceConversionType.None)
			{
				logger.Log(TraceLevel.Info, "{0}: device needs NO conversion", "OnDeviceInstanceUsbInserted");
            }
			else if ((usbInstance.Conversion == L0DeviceInstanceConversionType.PcUi)
					|| (usbInstance.Conversion == L0DeviceInstanceConversionType.PcUiCd)
					|| (usbInstance.Conversion == L0DeviceInstanceConversionType.Win7Ui))
			{
                // A null or empty Special is normalised to string.Empty, so the record never
                // receives null here.
                string special = string.Empty;
				if (!string.IsNullOrEmpty(usbInstance.Special))
				{
					special = usbInstance.Special;
				}
                lock (deviceInformationLock)
                {
                    // Adding a mass-storage device does not restart the save timer; it only
                    // prepares a later CD-ROM arrival for conversion.
                    bool success = deviceInformation.AddMassStorageDevice(usbInstance, instanceHandle, special);
                    if (success)
                    {
                        logger.Log(TraceLevel.Info, "{0}: {1} mass storage device is added", "OnDeviceInstanceUsbInserted", usbInstance.Manufacturer);
                    }
                    else
                    {
                        logger.Log(TraceLevel.Warning, "{0}: {1} mass storage device already exists", "OnDeviceInstanceUsbInserted", usbInstance.Manufacturer);
                    }
                }
            }
			else
			{
                logger.Log(TraceLevel.Warning, "{0}: wrong conversion type ({1})", "OnDeviceInstanceUsbInserted", usbInstance.Conversion);
            }
		}
		/// <summary>
		/// The three thin wrappers tag their child kind with a type string, so
		/// OnDeviceInstanceChildInserted can share one code path.
		/// </summary>
		private static void OnDeviceInstanceModemInserted(IL0DeviceInstanceModem modemInstance, string instanceId, int instanceHandle)
		{
			OnDeviceInstanceChildInserted(modemInstance, instanceId, instanceHandle, ModemString);
		}
		private static void OnDeviceInstanceNetInserted(IL0DeviceInstanceNet netInstance, string instanceId, int instanceHandle)
		{
			OnDeviceInstanceChildInserted(netInstance, instanceId, instanceHandle, NetString);
		}
		private static void OnDeviceInstancePortInserted(IL0DeviceInstancePort portInstance, string instanceId, int instanceHandle)
		{
			OnDeviceInstanceChildInserted(portInstance, instanceId, instanceHandle, PortString);
		}
		/// <summary>
		/// Attaches a modem, net or port child to its parent in the record. The parent handle comes
		/// from the table's ancestry setting. If the record already has that parent, the child is
		/// added to it. If the parent is unknown and not fake, the parent is created from its
		/// registry data together with the child. Any string other than the modem or net constant
		/// is treated as a port, and the cast then requires a port instance.
		/// </summary>
		private static void OnDeviceInstanceChildInserted(IL0DeviceInstanceInfo childInstance, string instanceId, int instanceHandle, string instanceType)
		{
			IL0DeviceInstanceModem modemInstance = null;
			IL0DeviceInstanceNet netInstance = null;
			IL0DeviceInstancePort portInstance = null;
			// This default is always overwritten by the switch, whose default branch also covers
			// every non-modem, non-net string.
			L0DeviceInstanceAncestryType ancestry = L0DeviceInstanceAncestryType.Parent;
			string netString = string.Empty;
			switch (instanceType)
			{
				case ModemString:
					modemInstance = (IL0DeviceInstanceModem)childInstance;
					ancestry = modemInstance.Ancestry;
					break;
				case NetString:
					netInstance = (IL0DeviceInstanceNet)childInstance;
					ancestry = netInstance.Ancestry;
					// netString feeds only the log line below, adding the adapter type for net
					// children and staying empty for the others.
					netString = string.Format("->{0}", netInstance.AdapterType);
					break;
				default:
					portInstance = (IL0DeviceInstancePort)childInstance;
					ancestry = portInstance.Ancestry;
					break;
			}
			logger.Log(TraceLevel.Info, "{0}: interface {1} ({2}->{3}->{4}->{5}->{6}->{7}{8})", "OnDeviceInstanceChildInserted",
						instanceId, childInstance.Manufacturer, childInstance.Family, childInstance.Type,
						childInstance.Reference, ancestry, instanceHandle.ToString(), netString);
			bool isFake;
			// A negative handle means no parent: ancestry None, an unknown ancestry value, or a
			// failed devnode walk. GetParentHandle has already logged the reason.
			int parentHandle = GetParentHandle(ancestry, instanceHandle, out isFake);
			if (parentHandle < 0)
			{
				return;
			}
			lock (deviceInformationLock)
			{
                bool restartTimer = false;
                string parentId;
                bool success = false;
				// Each AddXxxToExistingParent sets parentId once it finds the parent. A false
				// result with a non-null parentId therefore means a duplicate child, and a null
				// parentId means no such parent is in the record.
				switch (instanceType)
				{
					case ModemString:
                        success = deviceInformation.AddModemDeviceToExistingParent(modemInstance, parentHandle, isFake,
                                                new StringInStringOutDelegate(GetParentIdPrefix), out parentId);
						break;
					case NetString:
                        success = deviceInformation.AddNetDeviceToExistingParent(netInstance, parentHandle, isFake,
                                                new StringInStringOutDelegate(GetParentIdPrefix), out parentId);
						break;
					default:
                        success = deviceInformation.AddPortDeviceToExistingParent(portInstance, parentHandle, isFake,
                                                new StringInStringOutDelegate(GetParentIdPrefix), out parentId);
						break;
				}
                if (success)
				{
                    logger.Log(TraceLevel.Info, "{0}: {1} device is added to parent with ID {2}", "OnDeviceInstanceChildInserted", instanceType, parentId);
                    restartTimer = true;
				}
				else if (parentId != null)
				{
                    logger.Log(TraceLevel.Warning, "{0}: {1} device already exists in parent with ID {2}",
                        "OnDeviceInstanceChildInserted", instanceType, parentId);
                }
                else
                {
                    // Unknown parent: the record is extended with a parent built from the devnode,
                    // unless the ancestry marked it fake or its ID, class or service cannot be
                    // read.
                    logger.Log(TraceLevel.Warning, "{0}: parent with handle {1} is not found", "OnDeviceInstanceChildInserted", parentHandle.ToString());
                    string parentInstanceId;
                    string parentInstanceClass;
                    string parentInstanceService;
                    if (!isFake && GetInstanceInformation(parentHandle, out parentInstanceId, out parentInstanceClass, out parentInstanceService))
                    {
                        // The fallback manufacturer and reference come from the child's own entry;
                        // the parent's table entry replaces them when one exists. The child's Id
                        // is always the tag passed along.
                        string parentManufacturer = null;
                        string parentReference = null;
                        string parentInstanceIdTag = null;
                        switch (instanceType)
                        {
                            case ModemString:
                                parentManufacturer = modemInstance.Manufacturer;
                                parentReference = modemInstance.Reference;
                                parentInstanceIdTag = modemInstance.Id;
                                break;
                            case NetString:
                                parentManufacturer = netInstance.Manufacturer;
                                parentReference = netInstance.Reference;
                                parentInstanceIdTag = netInstance.Id;
                                break;
                            default:
                                parentManufacturer = portInstance.Manufacturer;
                                parentReference = portInstance.Reference;
                                parentInstanceIdTag = portInstance.Id;
                                break;
                        }
                        IL0DeviceInstanceInfo parentInstance = lookupTable.GetDeviceInstance(parentInstanceId, parentInstanceClass, parentInstanceService);
                        if (null != parentInstance)
                        {
                            parentManufacturer = parentInstance.Manufacturer;
                            parentReference = parentInstance.Reference;
                        }
                        logger.Log(TraceLevel.Info, "{0}: extra inserting parent {1} ({2}->{3}->{4}->{5}->{6})", "OnDeviceInstanceChildInserted",
                            parentHandle.ToString(), parentInstanceId, parentInstanceClass,
                            parentInstanceService, parentManufacturer, parentReference);
                        // Only success matters here; a failure adds no log line and leaves the
                        // timer as it was.
                        switch (instanceType)
                        {
                            case ModemString:
                                success = deviceInformation.AddModemDeviceToNonExistingParent(parentManufacturer, parentReference,
                                                            parentInstanceId, parentHandle, parentInstanceIdTag);
                                break;
                            case NetString:
                                success = deviceInformation.AddNetDeviceToNonExistingParent(parentManufacturer, parentReference,
                                                            parentInstanceId, parentHandle, parentInstanceIdTag);
                                break;
                            default:
                                success = deviceInformation.AddPortDeviceToNonExistingParent(parentManufacturer, parentReference,
                                                            parentInstanceId, parentHandle, parentInstanceIdTag);
                                break;
                        }
                        if (success)
                        {
                            logger.Log(TraceLevel.Info, "{0}: child is successfully added to the extra inserted parent", "OnDeviceInstanceChildInserted");
                            restartTimer = true;
                        }
                    }
				}
                // One restart after either add path, still under the lock, so the delayed save
                // always sees the finished edit.
                if (restartTimer)
                {
                    RestartDeviceInformationTimer();
                }
            }
        }
		/// <summary>
		/// A CD-ROM interface is tied to the mass-storage device recorded by
		/// OnDeviceInstanceUsbInserted. The parent's handle is tried first, then the grandparent's.
		/// A match hands its conversion type and special text to the converter, and the CD-ROM
		/// itself is never stored in the record.
		/// </summary>
		private static void OnDeviceInstanceCdRomInserted(IL0DeviceInstanceCdRom cdRomInstance, string instanceId, int instanceHandle)
		{
			L0DeviceInstanceAncestryType ancestry = cdRomInstance.Ancestry;
			int parentHandle;
			cfgmgr32Api.CliCmGetParent(instanceHandle, out parentHandle);
			int grandparentHandle;
			cfgmgr32Api.CliCmGetParent(parentHandle, out grandparentHandle);
			logger.Log(TraceLevel.Info, "{0}: interface {1} ({2}->{3}->{4}->{5}->{6}->{7}->{8}->{9})", "OnDeviceInstanceCdRomInserted", instanceId,
						cdRomInstance.Manufacturer, cdRomInstance.Family, cdRomInstance.Type, cdRomInstance.Reference, ancestry,
						instanceHandle.ToString(), parentHandle.ToString(), grandparentHandle.ToString());
            lock (deviceInformationLock)
            {
                L0DeviceInstanceConversionType conversion;
                string special;
                // Example: CD-ROM handle 12, parent 9, grandparent 4. If 9 was not recorded as
                // mass storage but 4 was, the conversion stored for 4 is used.
                bool success = deviceInformation.GetMassStorageConversion(parentHandle, out conversion, out special);
                if (!success)
                {
                    success = deviceInformation.GetMassStorageConversion(grandparentHandle, out conversion, out special);
                }
                if (success)
                {
                    logger.Log(TraceLevel.Info, "{0}: mass storage conversion: {1} ({2})", "OnDeviceInstanceCdRomInserted", conversion, special);
                    // Called while the device lock is held, so the conversion runs before any
                    // other handler can change the record.
                    NtServiceCore.converterToModem.ConvertToModem(conversion, special);
                }
                else
                {
                    logger.Log(TraceLevel.Info, "{0}: no appropriate mass storage", "OnDeviceInstanceCdRomInserted");
                }
            }
		}
		/// <summary>
		/// Walks the devnode tree according to ancestry. OnceUp and Fake return the direct parent,
		/// with Fake also setting isFake. TwiceUp returns the grandparent. None and unknown values
		/// return -1, as does any failed step. Example: child 10, parent 8, grandparent 3 gives 8
		/// for OnceUp and 3 for TwiceUp.
		/// </summary>
		private static int GetParentHandle(L0DeviceInstanceAncestryType ancestry, int instanceHandle, out bool isFake)
		{
			isFake = false;
			bool upTwice = false;
			switch (ancestry)
			{
				case L0DeviceInstanceAncestryType.OnceUp:
                    logger.Log(TraceLevel.Verbose, "{0}: once-up parent", "GetParentHandle");
                    break;
				case L0DeviceInstanceAncestryType.TwiceUp:
                    logger.Log(TraceLevel.Verbose, "{0}: twice-up parent", "GetParentHandle");
					upTwice = true;					
					break;
				case L0DeviceInstanceAncestryType.Fake:
                    logger.Log(TraceLevel.Verbose, "{0}: fake parent", "GetParentHandle");
					isFake = true;
					break;
				case L0DeviceInstanceAncestryType.None:
                    logger.Log(TraceLevel.Verbose, "{0}: NO parent", "GetParentHandle");
					return -1;
				default:
                    logger.Log(TraceLevel.Warning, "{0}: wrong ancestry type ({1})", "GetParentHandle", ancestry);
					return -1;
			}
			int parentHandle;		
			bool success = cfgmgr32Api.CliCmGetParent(instanceHandle, out parentHandle);        
			if (!success)
			{
				logger.Log(TraceLevel.Error, "{0}: parent of handle {1} is not found", "GetParentHandle", instanceHandle.ToString());
				return -1;
			}
			// The second step starts from the first parent, so its log line names that handle when
			// the grandparent cannot be found.
			if (upTwice)
			{
				instanceHandle = parentHandle;
				success = cfgmgr32Api.CliCmGetParent(instanceHandle, out parentHandle);
				if (!success)
				{
					logger.Log(TraceLevel.Error, "{0}: parent of handle {1} is not found", "GetParentHandle", instanceHandle.ToString());
					return -1;
				}
			}
			return parentHandle;
		}
		/// <summary>
		/// Turns a devnode handle back into its instance ID and then into class and service.
		/// Returns false if either step fails, leaving the outputs as far as they got.
		/// </summary>
		private static bool GetInstanceInformation(int instanceHandle, out string instanceId, out string instanceClass, out string instanceService)
		{
            instanceId = null;
			instanceClass = null;
			instanceService = null;
			bool success = cfgmgr32Api.CliCmGetDeviceId(instanceHandle, out instanceId);
			if (!success)
			{
                logger.Log(TraceLevel.Error, "GetInstanceInformation: no instance ID for handle {0}", instanceHandle.ToString());
                return false;
			}
			success = GetClassAndService(instanceId, out instanceClass, out instanceService);
			if (!success)
			{
				return false;
			}
			return true;
		}

        /// <summary>
        /// The change details are only logged. The handler always re-reads the full interface list
        /// instead of applying the single arrival or removal, so a missed or repeated notification
        /// cannot leave the record out of step.
        /// </summary>
        private static void OnMbnApiChanged(MbnInterfaceChangeInfo changeInfo)
        {
            if (null == changeInfo)
            {
                logger.Log(TraceLevel.Error, "OnMbnApiChanged: changeInfo is null");
                return;
            }
            string changeString = changeInfo.IsArrival ? "arrival" : "removal";
            Guid interfaceGuid = changeInfo.Id;
            logger.Log(TraceLevel.Info, "OnMbnApiChanged: {0} {1}", changeString, interfaceGuid.ToString());
            GatherMbnInfo();
        }
        /// <summary>
        /// Hands the full current interface list to the record, which reports what was added and
        /// removed relative to what it held. Any difference restarts the save timer. Exceptions are
        /// logged so a failing update does not escape into the listener's callback thread.
        /// </summary>
        private static void OnMbnInterfacesUpdated(IEnumerable<Guid> interfaceGuids)
        {
            lock (deviceInformationLock)
            {
                try
                {
                    List<Guid> insertedGuids = new List<Guid>();
                    List<Guid> removedGuids = new List<Guid>();
                    deviceInformation.UpdateMbnInterfaces(interfaceGuids, insertedGuids, removedGuids);
                    bool restartTimer = false;
                    foreach (Guid guid in insertedGuids)
                    {
                        restartTimer = true;
                        logger.Log(TraceLevel.Info, "OnMbnInterfaceInserted: {0}", guid.ToString());
                    }
                    foreach (Guid guid in removedGuids)
                    {
                        restartTimer = true;
                        logger.Log(TraceLevel.Info, "OnMbnInterfaceRemoved: {0}", guid.ToString());
                    }
                    if (restartTimer)
                    {
                        RestartDeviceInformationTimer();
                    }
                }
                catch (Exception exception)
                {
                    logger.Log(TraceLevel.Error, exception);
                }
            }     
        }
        /// <summary>
        /// Reconciles the record's adapter list with the adapters awareness now reports. A known
        /// adapter that is still reported gets its index updated, and one that is missing is
        /// removed. Adapters left in the working list are new, and ExamineNewNetworkAdapters
        /// classifies them. Example: record {A index 5, B}, reported {A index 7, C}: A becomes
        /// index 7, B is removed and C is examined.
        /// </summary>
        private static void OnAwarenessChanged()
        {
            try
            {
                lock (deviceInformationLock)
                {
                    // Done inside the lock because the adapter retry timer reads and rewrites the
                    // same list.
                    adapterAwareness.GetAdapterInfoList(adapters);
                    bool restartTimer = false;
                    int i = 0;
                    // i advances only when the adapter is kept; after RemoveAt(i) the next adapter
                    // moves into slot i, so no entry is skipped.
                    while (i < deviceInformation.NetworkAdapters.Count)
                    {
                        Guid guid = deviceInformation.NetworkAdapters[i].UniqueId;
                        bool present = false;
                        int j = 0;
                        while (j < adapters.Count)
                        {
                            // Null reports are pruned as they are met. When the record has no
                            // adapters this loop never runs, and ExamineNewNetworkAdapters skips
                            // the nulls instead.
                            if (null == adapters[j])
                            {
                                adapters.RemoveAt(j);
                                continue;
                            }
                            if (adapters[j].UniqueId.Equals(guid))
                            {
                                present = true;
                                long index = deviceInformation.NetworkAdapters[i].Index;
                                if (index != adapters[j].Index)
                                {
                                    deviceInformation.NetworkAdapters[i].Index = adapters[j].Index;
                                    restartTimer = true;
                                }
                                // Matched entries are removed without advancing j, so several
                                // reports with the same GUID are all consumed. Only unmatched
                                // reports remain for the new-adapter pass.
                                adapters.RemoveAt(j);
                                continue;
                            }
                            j++;
                        }
                        if (present)
                        {
                            i++;
                            continue;
                        }
                        deviceInformation.NetworkAdapters.RemoveAt(i);
                        logger.Log(TraceLevel.Info, "OnAwarenessChanged: adapter (id={0}) is removed", guid);
                        restartTimer = true;
                    }
                    // Runs even when nothing was removed, so new adapters, including retries left
                    // from earlier calls, are examined on every awareness change.
                    bool initial = ExamineNewNetworkAdapters();
                    restartTimer |= initial;
                    if (restartTimer)
                    {
                        RestartDeviceInformationTimer();
                    }
                }
            }
            catch (Exception exception)
            {
                logger.Log(TraceLevel.Error, exception);
            }
        }
        /// <summary>
        /// Caller must hold deviceInformationLock. Each adapter in the working list gets its IP
        /// helper index and its PnP instance ID from the registry and is added to the record with a
        /// type. Adapters whose Connection data is still missing are kept and retried after 500 ms.
        /// Adapters with an empty GUID, no index, or an exception are dropped. Returns true if any
        /// adapter was added.
        /// </summary>
        private static bool ExamineNewNetworkAdapters()
        {
            long index = 0;
            bool restartTimer = false;
            List<IL1NetworkAdapterInfo> remainingAdapters = new List<IL1NetworkAdapterInfo>();
            foreach (IL1NetworkAdapterInfo adapterInfo in adapters)
            {
                try
                {
                    if (null == adapterInfo)
                    {
                        continue;
                    }
                    Guid guid = adapterInfo.UniqueId;
                    // An empty GUID cannot name a tcpip device or a registry key, so such an
                    // adapter is dropped rather than retried.
                    if (guid.Equals(Guid.Empty))
                    {
                        logger.Log(TraceLevel.Error, "{0}: adapter has empty GUID", "ExamineNewNetworkAdapters");
                        continue;
                    }
                    // The "B" format gives the braced GUID, which both the device name and the
                    // registry subkey name use.
                    string guidString = guid.ToString("B");
                    string deviceName = string.Format(@"\device\tcpip_{0}", guidString);
                    // The index is looked up under the name \device\tcpip_<braced GUID>; failure
                    // drops the adapter for good rather than keeping it for a retry.
                    bool success = ipHelperApi.CliGetAdapterIndex(deviceName, out index);
                    if (!success)
                    {
                        logger.Log(TraceLevel.Warning, "{0}: network adapter ID ({1}) has no index", "ExamineNewNetworkAdapters", guid);
                        continue;
                    }
                    string pnpInstanceId;
                    // There are three outcomes here. No GUID key gives an empty ID, and the
                    // adapter becomes a Pool adapter below. A GUID key without a Connection key or
                    // a string PnpInstanceID gives null, and the adapter is retried. Otherwise the
                    // real PnP instance ID is used.
                    using (RegistryKey guidKey = networkAdapterKey.OpenSubKey(guid.ToString("B")))
                    {
                        if (null == guidKey)
                        {
                            pnpInstanceId = string.Empty;
                        }
                        else
                        {
                            // Opened outside a using block and disposed right after the read. An
                            // exception from GetValue would skip that Dispose.
                            RegistryKey connectionKey = guidKey.OpenSubKey("Connection");
                            pnpInstanceId = null;
                            if (null != connectionKey)
                            {
                                pnpInstanceId = connectionKey.GetValue("PnpInstanceID") as string;
                                connectionKey.Dispose();
                            }
                        }
                    }
                    // Null means the registry is not yet filled in for this adapter, so it waits
                    // in remainingAdapters for the 500 ms retry.
                    if (null == pnpInstanceId)
                    {
                        remainingAdapters.Add(adapterInfo);
                        continue;
                    }
                    L0NetworkAdapterType adapterType = L0NetworkAdapterType.Unknown;
                    if (0 == pnpInstanceId.Length)
                    {
                        adapterType = L0NetworkAdapterType.Pool;
                    }
                    else
                    {
                        string instanceClass;
                        string instanceService;
                        success = GetClassAndService(pnpInstanceId, out instanceClass, out instanceService);
                        if (success)
                        {
                            // Adapters whose PnP device the table does not describe as net, or
                            // whose class or service cannot be read, are still added, with type
                            // Unknown.
                            IL0DeviceInstanceNet netInstance = lookupTable.GetDeviceInstance(pnpInstanceId, instanceClass, instanceService) as IL0DeviceInstanceNet;
                            if (null == netInstance)
                            {
                                logger.Log(TraceLevel.Info, "{0}: unknown inserted adapter {1} ({2}->{3}->{4})", "ExamineNewNetworkAdapters",
                                                        adapterInfo.UniqueId, pnpInstanceId, instanceClass, instanceService);
                            }
                            else
                            {
                                adapterType = netInstance.AdapterType;
                            }
                        }
                    }
                    NetworkAdapter adapter = new NetworkAdapter(pnpInstanceId, index, guid, adapterType);
                    deviceInformation.NetworkAdapters.Add(adapter);
                    logger.Log(TraceLevel.Info, "{0}: adapter (id={1}) is added", "ExamineNewNetworkAdapters", guid);
                    restartTimer = true;
                }
                catch (Exception exception)
                {
                    logger.Log(TraceLevel.Error, exception);
                }
            }
            // The working list is replaced by the adapters still waiting, so entries handled or
            // dropped above are not looked at again.
            adapters.Clear();
            adapters.AddRange(remainingAdapters);
            // Keeps retrying every 500 ms while any adapter still lacks its Connection data.
            if (adapters.Count > 0)
            {
                RestartAdapterInformationTimer();
            }
            return restartTimer;
        }
        /// <summary>
        /// Fires 2000 ms after the last restart. It first saves the record, so the save happens
        /// even with no user logged on. It then notifies the logged-on user's client. The client
        /// database stays locked while the client is fetched and told, and the finally block
        /// unlocks it on every path, including the early return when no client exists.
        /// </summary>
        private static void DeviceInformationTimeout(object notUsed)
        {
            try
            {
                logger.Log(TraceLevel.Info, "DeviceInformationTimeout");
                SaveDeviceInformation();
                string domain;
                string user;
                // A user who has no client entry simply gets no notification; this is logged at
                // Info level, not as an error.
                bool success = GetLoggedOnUser(out domain, out user);
                if (!success)
                {
                    logger.Log(TraceLevel.Info, "{0}: no logged on user", "DeviceInformationTimeout");
                    return;
                }
                ClientDatabase database = GetClientDatabase();
                if (null == database)
                {
                    logger.Log(TraceLevel.Error, "{0}: GetClientDatabase", "DeviceInformationTimeout");
                    return;
                }
                // Locked outside the inner try, so the finally unlocks only a database that was
                // actually locked.
                LockClientDatabase(database);
                try
                {
                    Client client;
                    success = GetClient(database, domain, user, out client);
                    if (!success)
                    {
                        logger.Log(TraceLevel.Info, "{0}: no client", "DeviceInformationTimeout");
                        return;
                    }
                    client.NotifyAboutDeviceInformationChanged();
                }
                catch (Exception exception)
                {
                    logger.Log(TraceLevel.Error, exception);
                }
                finally
                {
                    UnlockClientDatabase(database);
                }
            }
            catch (Exception exception)
            {
                logger.Log(TraceLevel.Error, exception);
            }
        }
        /// <summary>
        /// One-shot schedule with Infinite period, so the timer fires once. Calling it again before
        /// it fires pushes the deadline back by the full 2000 ms.
        /// </summary>
        private static void RestartDeviceInformationTimer()
        {
            logger.Log(TraceLevel.Info, "RestartDeviceInformationTimer");
            deviceInformationTimer.Change(DeviceInformationTimeoutInterval, System.Threading.Timeout.Infinite);
        }
        /// <summary>
        /// Both values Infinite leave the timer idle until a later restart.
        /// </summary>
        private static void StopDeviceInformationTimer()
        {
            logger.Log(TraceLevel.Info, "StopDeviceInformationTimer");
            deviceInformationTimer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
        }
        /// <summary>
        /// Takes the lock so the snapshot is written while no handler is changing the record; also
        /// called from Initialize before any events flow.
        /// </summary>
        private static void SaveDeviceInformation()
        {
            lock (deviceInformationLock)
            {
                ProcessCommunication.SaveCurrentDeviceInformation(deviceInformation);
            }
        }
        /// <summary>
        /// Timer-thread entry for the adapter retry. It takes the device lock that
        /// ExamineNewNetworkAdapters expects, and it restarts the save timer when a waiting adapter
        /// was finally added.
        /// </summary>
        private static void AdapterInformationTimeout(object notUsed)
        {
            try
            {
                lock (deviceInformationLock)
                {
                    bool restartTimer = ExamineNewNetworkAdapters();
                    if (restartTimer)
                    {
                        RestartDeviceInformationTimer();
                    }
                }
            }
            catch (Exception exception)
            {
                logger.Log(TraceLevel.Error, exception);
            }
        }
        /// <summary>
        /// One-shot 500 ms schedule; ExamineNewNetworkAdapters calls it again while adapters keep
        /// waiting.
        /// </summary>
        private static void RestartAdapterInformationTimer()
        {
            adapterInformationTimer.Change(AdapterInformationTimeoutInterval, System.Threading.Timeout.Infinite);
        }
        private static void StopAdapterInformationTimer()
        {
            logger.Log(TraceLevel.Info, "StopAdapterInformationTimer");
            adapterInformationTimer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
        }
        /// <summary>
        /// Returns the domain and user name from WMI when that works.
        /// </summary>
        private static bool GetLoggedOnUser(out string domain, out string user)
		{
			try { return wmiHandler.GetLoggedOnUser(out domain, out user); }
			// Mono has no WMI (NotImplementedException): the logged-on user is the one the service runs as, upper-cased as WMI gives it.
			catch (NotImplementedException) { domain = Environment.UserDomainName.ToUpper(); user = Environment.UserName.ToUpper(); return true; }
		}
        /// <summary>
        /// These four helpers wrap the client database calls so DeviceInformationTimeout reads as a
        /// sequence of steps.
        /// </summary>
        private static ClientDatabase GetClientDatabase()
        {
            return ClientDatabase.CurrentDatabase;
        }
        private static void LockClientDatabase(ClientDatabase database)
        {
            database.Lock();
        }
        private static bool GetClient(ClientDatabase database, string domain, string user, out Client client)
        {
            return database.GetClient(domain, user, out client);
        }
        private static void UnlockClientDatabase(ClientDatabase database)
        {
            database.Unlock();
        }
        /// <summary>
        /// Body of the background INITIAL thread. Devices are scanned first, then MBN interfaces
        /// are read. Both go through the same handlers as live events, so devices attached before
        /// the service started are recorded just like new arrivals.
        /// </summary>
        private static void InitialDeviceInformation()
        {
            logger.Log(TraceLevel.Info, "{0} - start", "InitialDeviceInformation");
            GatherDeviceInfo();
            GatherMbnInfo();
            logger.Log(TraceLevel.Info, "{0} - stop", "InitialDeviceInformation");
        }
        /// <summary>
        /// Enumerates present device interfaces for each important class GUID and processes each
        /// instance ID once, in two passes. USB devices are handled in the first pass, so composite
        /// parents and mass-storage entries are in the record before the second pass attaches
        /// modem, net and port children and matches CD-ROMs to mass storage by handle.
        /// </summary>
        private static void GatherDeviceInfo()
        {
            if (!lookupTableLoaded)
            {
                return;
            }
            List<string> instanceIds = new List<string>();
            // Maps instance ID to its devnode handle and table entry. The key also removes
            // duplicates when one device exposes interfaces of several watched classes.
            Dictionary<string, KeyValuePair<int, IL0DeviceInstanceInfo>> dictionaryByInstanceIds = new Dictionary<string, KeyValuePair<int, IL0DeviceInstanceInfo>>();
            // PRESENT limits the enumeration to attached devices, and DEVICEINTERFACE makes the
            // GUID a device interface class rather than a setup class.
            Win32Digcf flags = Win32Digcf.DIGCF_PRESENT | Win32Digcf.DIGCF_PROFILE | Win32Digcf.DIGCF_DEVICEINTERFACE;
            foreach (Guid guid in importantGuids)
            {
                bool success = setupApi.CliSetupDiGetClassDevs(guid, null, flags, instanceIds);
                if (!success)
                {
                    logger.Log(TraceLevel.Info, "{0}: device instance IDs are not retrieved", "GatherDeviceInfo");
                    continue;
                }
                foreach (string instanceId in instanceIds)
                {
                    // Instances that failed the handle or class lookup were not added, so a later
                    // GUID listing the same ID tries them again.
                    if (!dictionaryByInstanceIds.ContainsKey(instanceId))
                    {
                        int deviceInstanceHandle = 0;
                        success = cfgmgr32Api.CliCmLocateDevNode(instanceId, out deviceInstanceHandle);
                        if (!success)
                        {
                            logger.Log(TraceLevel.Info, "{0}: device interface {1} has NO handle", "GatherDeviceInfo", instanceId);
                            continue;
                        }
                        string instanceClass;
                        string instanceService;
                        success = GetClassAndService(instanceId, out instanceClass, out instanceService);
                        if (success)
                        {
                            IL0DeviceInstanceInfo deviceInstance = lookupTable.GetDeviceInstance(instanceId, instanceClass, instanceService);
                            IL0DeviceInstanceUsb usbInstance = deviceInstance as IL0DeviceInstanceUsb;
                            if (null != usbInstance)
                            {
                                OnDeviceInstanceUsbInserted(usbInstance, instanceId, deviceInstanceHandle);
                                // The stored entry is nulled so the second pass skips USB devices,
                                // which were already handled just above.
                                deviceInstance = null;
                            }
                            // Table misses are stored too, with a null entry, so the same ID is
                            // not looked up again for another GUID.
                            KeyValuePair<int, IL0DeviceInstanceInfo> value = new KeyValuePair<int, IL0DeviceInstanceInfo>(deviceInstanceHandle, deviceInstance);
                            dictionaryByInstanceIds.Add(instanceId, value);
                        }
                    }
                }
            }
            // Second pass: children and CD-ROMs only, now that every USB parent from the first
            // pass is in the record.
            foreach (KeyValuePair<string, KeyValuePair<int, IL0DeviceInstanceInfo>> valuePair in dictionaryByInstanceIds)
            {
                KeyValuePair<int, IL0DeviceInstanceInfo> value = valuePair.Value;
                IL0DeviceInstanceInfo instanceInfo = value.Value;
                if (null == instanceInfo)
                {
                    continue;
                }
                string instanceId = valuePair.Key;
                int instanceHandle = valuePair.Value.Key;
                IL0DeviceInstanceModem modemInstance = instanceInfo as IL0DeviceInstanceModem;
                if (null != modemInstance)
                {
                    OnDeviceInstanceModemInserted(modemInstance, instanceId, instanceHandle);
                    continue;
                }
                IL0DeviceInstanceNet netInstance = instanceInfo as IL0DeviceInstanceNet;
                if (null != netInstance)
                {
                    OnDeviceInstanceNetInserted(netInstance, instanceId, instanceHandle);
                    continue;
                }
                IL0DeviceInstancePort portInstance = instanceInfo as IL0DeviceInstancePort;
                if (null != portInstance)
                {
                    OnDeviceInstancePortInserted(portInstance, instanceId, instanceHandle);
                    continue;
                }
                IL0DeviceInstanceCdRom cdRomInstance = instanceInfo as IL0DeviceInstanceCdRom;
                if (null != cdRomInstance)
                {
                    OnDeviceInstanceCdRomInserted(cdRomInstance, instanceId, instanceHandle);
                    continue;
                }
            }
        }
        /// <summary>
        /// Reads the full set of current MBN interface GUIDs from the listener and lets
        /// OnMbnInterfacesUpdated diff it against the record. Used both at start-up and after every
        /// MBN change event.
        /// </summary>
        private static void GatherMbnInfo()
        {
            List<Guid> interfaceGuids = new List<Guid>();
            mbnApiListener.GetInterfaces(interfaceGuids);
            OnMbnInterfacesUpdated(interfaceGuids);
        }
    }
}
