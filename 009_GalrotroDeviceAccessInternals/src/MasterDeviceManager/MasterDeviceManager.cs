/*
 * Keeps an in-memory inventory of network adapters and composite devices and announces changes to
 * it through the Changed event. LinkToObjects must be called once before the rest of the class
 * does any work; until then every entry point logs an error and returns false or null. Device
 * information loaded through the communicator is reconciled against the held lists by
 * UpdateNetworkAdapterList and then UpdateCompositeDeviceList, while the synchronized updater
 * periodically calls NetworkAdaptersUpdate to refresh speed, status and byte counters. All reads
 * take InformationLock as reader and all list changes take it as writer, and each pass gathers its
 * change flags and raises them once through AsyncUpdate.
 */
namespace Galrotro.DeviceAccess.Internals.MasterDeviceManager {
	using System;
	using System.Diagnostics;
	using System.Collections.Generic;
	using System.Threading;
	using Galrotro.Base.Contracts;
	using Galrotro.DeviceAccess.Contracts;
	using Galrotro.LogEngine;

	internal class MasterDeviceManager : IL1MasterDeviceManager {
		private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Master, "MASTER");
		/// <summary>
		/// Every change bit except the two WLAN byte-counter bits; AsyncUpdate logs a change only
		/// when it carries at least one bit from this mask.
		/// </summary>
		private const L1MasterDeviceManagerChange IrrelevantLogMask =
			~(L1MasterDeviceManagerChange.WlanAdapterReceivedBytesChange | L1MasterDeviceManagerChange.WlanAdapterSentBytesChange);

		private bool linked;
		private readonly object linkedLock;

		/// <summary>
		/// Reads take linkedLock so they see the value LinkToObjects sets inside that lock.
		/// </summary>
		internal bool Linked {
			get {
				bool result = false;
				lock (this.linkedLock) {
					result = this.linked;
				}
				return result;
			}
			set {
				this.linked = value;
			}
		}

		/// <summary>
		/// Guards NetworkAdapters, CompositeDevices and the three Updated lists; writer for
		/// reconciliation and polling, reader for the Get methods.
		/// </summary>
		protected ReaderWriterLock InformationLock {
			get;
			private set;
		}

		protected List<CompositeDevice> CompositeDevices {
			get;
			private set;
		}

		protected List<NetworkAdapter> NetworkAdapters {
			get;
			private set;
		}

		/// <summary>
		/// Filled with MBN interface IDs on each device-information load; GetNetworkAdapter removes
		/// each ID it matches, so leftovers are interfaces that belong to no composite device.
		/// </summary>
		protected List<Guid> UpdatedMbnInterfaceIdList {
			get;
			private set;
		}

		/// <summary>
		/// Scratch lists filled from the loaded device information; reconciliation removes matched
		/// entries, and the entries left over are treated as new.
		/// </summary>
		protected List<IL0NetworkAdapter> UpdatedNetworkAdapterList {
			get;
			private set;
		}

		protected List<IL0CompositeDevice> UpdatedCompositeDeviceList {
			get;
			private set;
		}

		protected IL0SynchronizedUpdater NetworkAdaptersUpdater {
			get;
			private set;
		}

		protected IL0DelegateHandler DelegateHandler {
			get;
			set;
		}

		protected IWin32IphlpapiDll IpHelperApi {
			get;
			set;
		}

		protected IWin32WlanapiDll WlanApi {
			get;
			set;
		}

		protected IL0ProcessToServiceCommunicator Communicator {
			get;
			set;
		}

		public event Action<L1MasterDeviceManagerChange> Changed;

		/// <summary>
		/// Validation and assignment run under linkedLock, so a second call, or any dependency
		/// already set, throws before anything changes. NetworkAdaptersUpdate is handed to the
		/// provider as the callback the returned updater runs, and a null updater aborts the link.
		/// </summary>
		internal void LinkToObjects(IL0SynchronizedUpdaterProvider synchronizedUpdaterProvider, IL0DelegateHandler delegateHandler,
			IWin32IphlpapiDll ipHelperApi, IWin32WlanapiDll wlanApi, IL0ProcessToServiceCommunicator communicator) {
			IL0SynchronizedUpdater synchronizedUpdater = null;
			lock (this.linkedLock) {
				if (this.linked || null != this.NetworkAdaptersUpdater || null != this.DelegateHandler
						|| null != this.IpHelperApi || null != this.WlanApi || null != this.Communicator) {
					throw new InvalidOperationException("already linked");
				}
				if (null == synchronizedUpdaterProvider) {
					throw new ArgumentNullException("synchronizedUpdaterProvider");
				}
				if (null == delegateHandler) {
					throw new ArgumentNullException("delegateHandler");
				}
				if (null == ipHelperApi) {
					throw new ArgumentNullException("ipHelperApi");
				}
				if (null == wlanApi) {
					throw new ArgumentNullException("wlanApi");
				}
				if (null == communicator) {
					throw new ArgumentNullException("communicator");
				}
				synchronizedUpdater = synchronizedUpdaterProvider.GetSynchronizedUpdater(this.NetworkAdaptersUpdate);
				if (null == synchronizedUpdater) {
					throw new InvalidOperationException("synchronizedUpdater is null");
				}
				this.NetworkAdaptersUpdater = synchronizedUpdater;
				this.DelegateHandler = delegateHandler;
				this.IpHelperApi = ipHelperApi;
				this.WlanApi = wlanApi;
				this.Communicator = communicator;
				this.linked = true;
			}
			LogMessage(TraceLevel.Info, "module linked");
		}

		/// <summary>
		/// Re-examines only adapters whose type is WLAN or Unknown. A WLAN adapter that becomes
		/// another type raises WlanAdapterRemoval; a non-WLAN one that becomes WLAN raises
		/// WlanAdapterArrival. Unknown becoming LAN changes the type but raises no flag, because
		/// neither side is WLAN.
		/// </summary>
		internal void OnLoadedChanged() {
			if (false == this.CheckLinked("OnLoadedChanged")) {
				return;
			}
			LogMessage(TraceLevel.Info, "OnLoadedChanged");
			InformationLock.AcquireWriterLock(Timeout.Infinite);
			try {
				L1MasterDeviceManagerChange change = 0;
				foreach (NetworkAdapter adapter in this.NetworkAdapters) {
					L0NetworkAdapterType oldType = adapter.Type;
					if (L0NetworkAdapterType.Wlan != oldType && L0NetworkAdapterType.Unknown != oldType) {
						continue;
					}
					adapter.UpdateWlanOrUnknownNetworkAdapterType(WlanApi);
					L0NetworkAdapterType newType = adapter.Type;
					if (oldType == newType) {
						continue;
					}
					LogMessage(TraceLevel.Info, "adapter (id={0}) type is changed ({1} -> {2})", adapter.UniqueId, oldType, newType);
					if (L0NetworkAdapterType.Wlan == oldType) {
						change |= L1MasterDeviceManagerChange.WlanAdapterRemoval;
					} else if (L0NetworkAdapterType.Wlan == newType) {
						change |= L1MasterDeviceManagerChange.WlanAdapterArrival;
					}
				}
				if (0 != change) {
					AsyncUpdate(change);
				}
			} catch (Exception ex) {
				LogException(ex);
			} finally {
				InformationLock.ReleaseWriterLock();
			}
		}

		/// <summary>
		/// If loading fails, the method returns early and the finally block still releases the
		/// writer lock.
		/// </summary>
		internal void OnDeviceInformationChanged() {
			if (false == this.CheckLinked("OnDeviceInformationChanged")) {
				return;
			}
			LogMessage(TraceLevel.Info, "OnDeviceInformationChanged");
			InformationLock.AcquireWriterLock(Timeout.Infinite);
			try {
				IL0CurrentDeviceInformation information;
				bool ok = this.Communicator.LoadCurrentDeviceInformation(out information);
				if (!ok) {
					LogMessage(TraceLevel.Warning, "OnDeviceInformationChanged: device information is not loaded");
					return;
				}
				// Order matters: network adapters are reconciled first because GetNetworkAdapter,
				// reached from composite-device reconciliation, looks adapters up in
				// NetworkAdapters by instance ID.
				information.GetMbnInterfaces(this.UpdatedMbnInterfaceIdList);
				information.GetNetworkAdapters(this.UpdatedNetworkAdapterList);
				information.GetCompositeDevices(this.UpdatedCompositeDeviceList);
				L1MasterDeviceManagerChange change = 0;
				change |= this.UpdateNetworkAdapterList();
				change |= this.UpdateCompositeDeviceList();
				// Reconciling composite devices removes every MBN ID matched to a child adapter,
				// so any ID still here is logged as an orphan.
				foreach (Guid uniqueId in this.UpdatedMbnInterfaceIdList) {
					LogMessage(TraceLevel.Error, "OnDeviceInformationChanged: adapter {0} is in the list of MBN interfaces, but not a child", uniqueId);
				}
				if (0 != change) {
					AsyncUpdate(change);
				}
			} catch (Exception ex) {
				LogException(ex);
			} finally {
				InformationLock.ReleaseWriterLock();
			}
		}

		/// <summary>
		/// After starting the updater, one immediate load populates the lists instead of leaving
		/// them empty until the next notification.
		/// </summary>
		internal bool StartUpdatingNetworkAdapterList(int millisecondsTimeout) {
			if (false == this.CheckLinked("StartUpdatingNetworkAdapterList")) {
				return false;
			}
			LogMessage(TraceLevel.Info, "StartUpdatingNetworkAdapterList");
			NetworkAdaptersUpdater.StartUpdating(millisecondsTimeout);
			OnDeviceInformationChanged();
			return true;
		}

		internal bool StopUpdatingNetworkAdapterList() {
			if (false == this.CheckLinked("StopUpdatingNetworkAdapterList")) {
				return false;
			}
			LogMessage(TraceLevel.Info, "StopUpdatingNetworkAdapterList");
			NetworkAdaptersUpdater.StopUpdating();
			return true;
		}

		internal bool ForceNetworkAdapterListUpdate() {
			if (false == this.CheckLinked("ForceNetworkAdapterListUpdate")) {
				return false;
			}
			LogMessage(TraceLevel.Info, "ForceNetworkAdapterListUpdate");
			NetworkAdaptersUpdater.ForceUpdate();
			return true;
		}

		/// <summary>
		/// The three list getters below clear the caller's list and refill it; GetAllAdapters
		/// ignores the type argument.
		/// </summary>
		public bool GetLanAdapters(IList<IL1NetworkAdapter> lanAdapters) {
			if (false == this.CheckLinked("GetLanAdapters")) {
				return false;
			}
			GetAdapters(false, L0NetworkAdapterType.Lan, lanAdapters);
			return true;
		}

		public bool GetWlanAdapters(IList<IL1NetworkAdapter> wlanAdapters) {
			if (false == this.CheckLinked("GetWlanAdapters")) {
				return false;
			}
			GetAdapters(false, L0NetworkAdapterType.Wlan, wlanAdapters);
			return true;
		}

		public bool GetAllAdapters(IList<IL1NetworkAdapter> adapters) {
			if (false == this.CheckLinked("GetAllAdapters")) {
				return false;
			}
			GetAdapters(true, L0NetworkAdapterType.Unknown, adapters);
			return true;
		}

		/// <summary>
		/// Returns the first held adapter with that ID, or null; the lookup runs under the reader
		/// lock, which is released by the finally block even on the early return.
		/// </summary>
		public IL1NetworkAdapter GetAdapter(Guid adapterUniqueId) {
			if (false == this.CheckLinked("GetAdapter")) {
				return null;
			}
			InformationLock.AcquireReaderLock(Timeout.Infinite);
			try {
				foreach (NetworkAdapter adapter in this.NetworkAdapters) {
					if (adapter.UniqueId.Equals(adapterUniqueId)) {
						return adapter;
					}
				}
				return null;
			} finally {
				InformationLock.ReleaseReaderLock();
			}
		}

		/// <summary>
		/// Unlike the adapter getters, this appends to the caller's list without clearing it first.
		/// </summary>
		public bool GetCompositeDevices(IList<IL1CompositeDevice> devices) {
			if (false == this.CheckLinked("GetCompositeDevices")) {
				return false;
			}
			if (null == devices) {
				throw new ArgumentNullException("devices");
			}
			InformationLock.AcquireReaderLock(Timeout.Infinite);
			try {
				foreach (CompositeDevice device in this.CompositeDevices) {
					devices.Add(device);
				}
			} finally {
				InformationLock.ReleaseReaderLock();
			}
			return true;
		}

		/// <summary>
		/// Refreshes each held adapter from the interface entry found by its Index. Speed and
		/// status changes raise LAN or WLAN flags by type, while byte-counter changes are stored
		/// for every adapter but flagged only for WLAN. Adapters of other types are updated without
		/// raising a flag.
		/// </summary>
		protected virtual void NetworkAdaptersUpdate(object notUsed) {
			InformationLock.AcquireWriterLock(Timeout.Infinite);
			try {
				L1MasterDeviceManagerChange change = 0;
				IWin32MibIfrow information;
				int index = 0;
				while (index < this.NetworkAdapters.Count) {
					NetworkAdapter adapter = this.NetworkAdapters[index++];
					// A per-adapter catch logs the failure and moves on, so one failing adapter
					// does not stop the rest from being refreshed.
					try {
						bool isLanAdapter = false;
						bool isWlanAdapter = false;
						switch (adapter.Type) {
						case L0NetworkAdapterType.Lan:
							isLanAdapter = true;
							break;
						case L0NetworkAdapterType.Wlan:
							isWlanAdapter = true;
							break;
						}
						Guid uniqueId = adapter.UniqueId;
						bool ok = this.IpHelperApi.CliGetIfEntry(adapter.Index, out information);
						// An adapter whose entry cannot be read keeps its previous values and adds
						// no flag.
						if (false == ok) {
							continue;
						}
						if (information.Speed != adapter.Speed) {
							LogMessage(TraceLevel.Info, "adapter (id={0}) speed is changed ({1} -> {2})",
								uniqueId, adapter.Speed, information.Speed);
							adapter.Speed = information.Speed;
							if (isLanAdapter) {
								change |= L1MasterDeviceManagerChange.LanAdapterSpeedChange;
							} else if (isWlanAdapter) {
								change |= L1MasterDeviceManagerChange.WlanAdapterSpeedChange;
							}
						}
						if (information.OperStatus != adapter.Status) {
							LogMessage(TraceLevel.Info, "adapter (id={0}) status is changed ({1} -> {2})",
								uniqueId, adapter.Status, information.OperStatus);
							adapter.Status = information.OperStatus;
							if (isLanAdapter) {
								change |= L1MasterDeviceManagerChange.LanAdapterStatusChange;
							} else if (isWlanAdapter) {
								change |= L1MasterDeviceManagerChange.WlanAdapterStatusChange;
							}
						}
						if (information.InOctets != adapter.ReceivedBytes) {
							/* no logging */
							adapter.ReceivedBytes = information.InOctets;
							if (isWlanAdapter) {
								change |= L1MasterDeviceManagerChange.WlanAdapterReceivedBytesChange;
							}
						}
						if (information.OutOctets != adapter.SentBytes) {
							/* no logging */
							adapter.SentBytes = information.OutOctets;
							if (isWlanAdapter) {
								change |= L1MasterDeviceManagerChange.WlanAdapterSentBytesChange;
							}
						}
					} catch (Exception ex) {
						LogException(ex);
					}
				}
				// Flags from all adapters are combined and raised as one notification; nothing is
				// raised when no tracked value changed.
				if (0 != change) {
					AsyncUpdate(change);
				}
			} catch (Exception ex) {
				LogException(ex);
			} finally {
				InformationLock.ReleaseWriterLock();
			}
		}

		/// <summary>
		/// Output is cleared first; with retrieveAll false, only adapters whose Type equals the
		/// requested type are added.
		/// </summary>
		protected virtual void GetAdapters(bool retrieveAll, L0NetworkAdapterType type, IList<IL1NetworkAdapter> adapters) {
			if (null == adapters) {
				throw new ArgumentNullException("adapters");
			}
			InformationLock.AcquireReaderLock(Timeout.Infinite);
			try {
				adapters.Clear();
				foreach (NetworkAdapter adapter in this.NetworkAdapters) {
					if (retrieveAll || adapter.Type == type) {
						adapters.Add(adapter);
					}
				}
			} finally {
				InformationLock.ReleaseReaderLock();
			}
		}

		/// <summary>
		/// Matches held adapters to loaded ones by UniqueId. A match refreshes Index and removes
		/// every loaded entry with that ID; an unmatched held adapter is dropped in place, so index
		/// is not advanced. Example: held [A,B], loaded [B,C] gives A removed (flag by its type), B
		/// kept with C's neighbour index updated, then C added.
		/// </summary>
		protected virtual L1MasterDeviceManagerChange UpdateNetworkAdapterList() {
			L1MasterDeviceManagerChange change = 0;
			int index = 0;
			while (index < this.NetworkAdapters.Count) {
				Guid uniqueId = this.NetworkAdapters[index].UniqueId;
				bool found = false;
				int index2 = 0;
				while (index2 < this.UpdatedNetworkAdapterList.Count) {
					// Null entries are deleted while scanning, which is why index2 is not advanced
					// after RemoveAt.
					if (null == this.UpdatedNetworkAdapterList[index2]) {
						this.UpdatedNetworkAdapterList.RemoveAt(index2);
						continue;
					}
					if (this.UpdatedNetworkAdapterList[index2].UniqueId.Equals(uniqueId)) {
						found = true;
						this.NetworkAdapters[index].Index = this.UpdatedNetworkAdapterList[index2].Index;
						this.UpdatedNetworkAdapterList.RemoveAt(index2);
						continue;
					}
					index2++;
				}
				if (found) {
					index++;
					continue;
				}
				L0NetworkAdapterType oldType = this.NetworkAdapters[index].Type;
				// LAN and WLAN removals raise different flags. WLAN raises WlanAdapterRemoval, the
				// same flag used when an adapter stops being WLAN. Other adapter types are removed
				// without raising a flag.
				switch (oldType) {
				case L0NetworkAdapterType.Lan:
					change |= L1MasterDeviceManagerChange.LanAdapterRemoval;
					break;
				case L0NetworkAdapterType.Wlan:
					change |= L1MasterDeviceManagerChange.WlanAdapterRemoval;
					break;
				}
				this.NetworkAdapters.RemoveAt(index);
				LogMessage(TraceLevel.Info, "adapter (id={0}) is removed", uniqueId);
			}
			// What remains in the loaded list are adapters with no held counterpart; a null from
			// CreateNetworkAdapter skips the entry without raising a flag.
			foreach (IL0NetworkAdapter information in this.UpdatedNetworkAdapterList) {
				if (null == information) {
					continue;
				}
				NetworkAdapter adapter = NetworkAdapter.CreateNetworkAdapter(information, this.IpHelperApi, this.WlanApi);
				if (null == adapter) {
					continue;
				}
				L0NetworkAdapterType newType = adapter.Type;
				switch (newType) {
				case L0NetworkAdapterType.Lan:
					change |= L1MasterDeviceManagerChange.LanAdapterArrival;
					break;
				case L0NetworkAdapterType.Wlan:
					change |= L1MasterDeviceManagerChange.WlanAdapterArrival;
					break;
				}
				this.NetworkAdapters.Add(adapter);
				LogMessage(TraceLevel.Info, "adapter (id={0}) is added", information.UniqueId);
			}
			return change;
		}

		/// <summary>
		/// A held device matches a loaded entry when manufacturer, reference and ParentInstanceId
		/// equal its Manufacturer, Reference and InstanceId. Matched devices have their children
		/// rebuilt by IsCompositeDeviceModified; unmatched ones are removed with
		/// CompositeDeviceRemoval.
		/// </summary>
		protected virtual L1MasterDeviceManagerChange UpdateCompositeDeviceList() {
			L1MasterDeviceManagerChange change = 0;
			int index = 0;
			while (index < this.CompositeDevices.Count) {
				CompositeDevice device = this.CompositeDevices[index];
				string manufacturer = device.Manufacturer;
				string reference = device.Reference;
				string instanceId = device.InstanceId;
				bool found = false;
				int index2 = 0;
				while (index2 < this.UpdatedCompositeDeviceList.Count) {
					IL0CompositeDevice deviceInformation = this.UpdatedCompositeDeviceList[index2];
					if (null == deviceInformation) {
						this.UpdatedCompositeDeviceList.RemoveAt(index2);
						continue;
					}
					string manufacturer2 = deviceInformation.Manufacturer;
					string reference2 = deviceInformation.Reference;
					string parentInstanceId = deviceInformation.ParentInstanceId;
					// Loaded entries lacking any of the three identifying strings can never match
					// and are discarded during the scan.
					if ((String.IsNullOrEmpty(manufacturer2) || String.IsNullOrEmpty(reference2)) || String.IsNullOrEmpty(parentInstanceId)) {
						this.UpdatedCompositeDeviceList.RemoveAt(index2);
						continue;
					}
					if ((manufacturer2 == manufacturer) && (reference2 == reference) && (parentInstanceId == instanceId)) {
						found = true;
						if (this.IsCompositeDeviceModified(device, deviceInformation)) {
							this.CompositeDevices[index] = device;
							change |= L1MasterDeviceManagerChange.CompositeDeviceChange;
							LogMessage(TraceLevel.Info, "composite device (reference={0}) is modified", reference);
						}
						this.UpdatedCompositeDeviceList.RemoveAt(index2);
						continue;
					}
					index2++;
				}
				if (found) {
					index++;
					continue;
				}
				change |= L1MasterDeviceManagerChange.CompositeDeviceRemoval;
				this.CompositeDevices.RemoveAt(index);
				LogMessage(TraceLevel.Info, "composite device (reference={0}) is removed", reference);
			}
			// Leftover entries become new devices; CreateCompositeDevice returns null for a device
			// with no children, and such a device is neither added nor flagged.
			foreach (IL0CompositeDevice deviceInformation in this.UpdatedCompositeDeviceList) {
				if (null == deviceInformation) {
					continue;
				}
				string manufacturer = deviceInformation.Manufacturer;
				string reference = deviceInformation.Reference;
				string parentInstanceId = deviceInformation.ParentInstanceId;
				if (String.IsNullOrEmpty(manufacturer) || String.IsNullOrEmpty(reference)) {
					continue;
				}
				if (String.IsNullOrEmpty(parentInstanceId)) {
					continue;
				}
				CompositeDevice device = this.CreateCompositeDevice(deviceInformation);
				if (null == device) {
					continue;
				}
				this.CompositeDevices.Add(device);
				change |= L1MasterDeviceManagerChange.CompositeDeviceArrival;
				LogMessage(TraceLevel.Info, "composite device (reference={0}, mbn={1}) is added", device.Reference, device.IsMbnDevice);
			}
			return change;
		}

		/// <summary>
		/// Compares instance IDs ordinally and case-insensitively and returns the first match, or
		/// -1; callers must pass a non-null instanceId since Equals is called on it.
		/// </summary>
		protected virtual int FindNetworkAdapterListIndex(string instanceId) {
			int count = this.NetworkAdapters.Count;
			int index = 0;
			while (index < count) {
				NetworkAdapter adapter = this.NetworkAdapters[index];
				if (instanceId.Equals(adapter.InstanceId, StringComparison.OrdinalIgnoreCase)) {
					return index;
				}
				index++;
			}
			return -1;
		}

		protected virtual int FindMbnInterfaceIdListIndex(Guid uniqueId) {
			int count = this.UpdatedMbnInterfaceIdList.Count;
			int index = 0;
			while (index < count) {
				if (uniqueId.Equals(this.UpdatedMbnInterfaceIdList[index])) {
					return index;
				}
				index++;
			}
			return -1;
		}

		/// <summary>
		/// Returns the position of the first child with a case-insensitively equal instance ID, or
		/// -1.
		/// </summary>
		protected virtual int FindChildListIndex(string instanceId, IEnumerable<IL1DeviceInterface> children) {
			int index = 0;
			foreach (IL1DeviceInterface child in children) {
				if (instanceId.Equals(child.InstanceId, StringComparison.OrdinalIgnoreCase)) {
					return index;
				}
				index++;
			}
			return -1;
		}

		/// <summary>
		/// Reuses an existing Modem child with this instance ID and removes it from children, so it
		/// is not matched twice and does not count as gone. A match that is not a Modem, or no
		/// match, creates a new modem and sets isCreated.
		/// </summary>
		protected virtual Modem GetModem(string instanceId, IList<IL1DeviceInterface> children, out bool isCreated) {
			isCreated = false;
			if (String.IsNullOrEmpty(instanceId)) {
				LogMessage(TraceLevel.Error, "GetModem: corrupt modem instance ID");
				return null;
			}
			int child_index = this.FindChildListIndex(instanceId, children);
			if (child_index >= 0) {
				Modem modem = children[child_index] as Modem;
				if (null != modem) {
					children.RemoveAt(child_index);
					return modem;
				}
			}
			isCreated = true;
			return Modem.CreateModem(instanceId);
		}

		/// <summary>
		/// Same reuse-or-create rule as GetModem, applied to ComPort children.
		/// </summary>
		protected virtual ComPort GetComPort(string instanceId, IList<IL1DeviceInterface> children, out bool isCreated) {
			isCreated = false;
			if (String.IsNullOrEmpty(instanceId)) {
				LogMessage(TraceLevel.Error, "GetComPort: corrupt COM port instance ID");
				return null;
			}
			int child_index = this.FindChildListIndex(instanceId, children);
			if (child_index >= 0) {
				ComPort port = children[child_index] as ComPort;
				if (null != port) {
					children.RemoveAt(child_index);
					return port;
				}
			}
			isCreated = true;
			return ComPort.CreateComPort(instanceId);
		}

		/// <summary>
		/// Always returns the adapter object held in NetworkAdapters, never the old child, and
		/// returns null when no held adapter has this instance ID. Matching an MBN interface ID
		/// sets isMbnAdapter and consumes that ID. isCreated is set when no existing NetworkAdapter
		/// child carries the ID.
		/// </summary>
		protected virtual NetworkAdapter GetNetworkAdapter(string instanceId, IList<IL1DeviceInterface> children, out bool isCreated, out bool isMbnAdapter) {
			isCreated = false;
			isMbnAdapter = false;
			if (String.IsNullOrEmpty(instanceId)) {
				LogMessage(TraceLevel.Error, "GetNetworkAdapter: corrupt network adapter instance ID");
				return null;
			}
			int index = this.FindNetworkAdapterListIndex(instanceId);
			if (index < 0) {
				LogMessage(TraceLevel.Info, "GetNetworkAdapter: adapter {0} is in the list of children, but not with other adapters", instanceId);
				return null;
			}
			NetworkAdapter adapter = this.NetworkAdapters[index];
			index = this.FindMbnInterfaceIdListIndex(adapter.UniqueId);
			if (index >= 0) {
				isMbnAdapter = true;
				this.UpdatedMbnInterfaceIdList.RemoveAt(index);
			}
			index = FindChildListIndex(instanceId, children);
			if (index >= 0) {
				NetworkAdapter old_adapter = children[index] as NetworkAdapter;
				if (null != old_adapter) {
					children.RemoveAt(index);
					return adapter;
				}
			}
			isCreated = true;
			return adapter;
		}

		/// <summary>
		/// children stays empty here, so every modem and port is newly created; network adapters
		/// come from NetworkAdapters. IsMbnDevice becomes true if any child adapter matched an MBN
		/// interface ID.
		/// </summary>
		protected virtual CompositeDevice CreateCompositeDevice(IL0CompositeDevice deviceInfo) {
			CompositeDevice device = CompositeDevice.CreateCompositeDevice(deviceInfo.ParentInstanceId, deviceInfo.Manufacturer, deviceInfo.Reference);
			if (null == device) {
				return null;
			}
			List<IL1DeviceInterface> children = new List<IL1DeviceInterface>();
			bool isChildCreated;
			List<string> instanceIdList = new List<string>();
			deviceInfo.GetModems(instanceIdList);
			foreach (string instanceId in instanceIdList) {
				Modem modem = this.GetModem(instanceId, children, out isChildCreated);
				if (null != modem) {
					device.Children.Add(modem);
				}
			}
			children.Clear();
			deviceInfo.GetPorts(instanceIdList);
			foreach (string instanceId in instanceIdList) {
				ComPort port = this.GetComPort(instanceId, children, out isChildCreated);
				if (null != port) {
					device.Children.Add(port);
				}
			}
			children.Clear();
			deviceInfo.GetNetworkAdapters(instanceIdList);
			bool isMbnDevice = false;
			foreach (string instanceId in instanceIdList) {
				bool isMbnAdapter;
				NetworkAdapter adapter = this.GetNetworkAdapter(instanceId, children, out isChildCreated, out isMbnAdapter);
				if (null != adapter) {
					if (isMbnAdapter) {
						isMbnDevice = true;
					}
					device.Children.Add(adapter);
				}
			}
			device.IsMbnDevice = isMbnDevice;
			if (device.Children.Count < 1) {
				LogMessage(TraceLevel.Info, "CreateCompositeDevice: composite device (reference={0}) has no children and is thus ignored", device.Reference);
				return null;
			}
			return device;
		}

		/// <summary>
		/// Moves the current children into a working list, empties device.Children and rebuilds it
		/// from the loaded instance IDs, so the device is changed in place even when false is
		/// returned. It reports a change when any child had to be created, the MBN status flips, or
		/// old children are left over. Example: old [M1,P1,N1], loaded modems [M1] and adapters
		/// [N1] leaves P1 unmatched and returns true.
		/// </summary>
		protected virtual bool IsCompositeDeviceModified(CompositeDevice device, IL0CompositeDevice deviceInfo) {
			bool ret = false;
			List<IL1DeviceInterface> children = new List<IL1DeviceInterface>(device.Children);
			device.Children.Clear();
			bool isChildCreated;
			List<string> instanceIdList = new List<string>();
			deviceInfo.GetModems(instanceIdList);
			foreach (string instanceId in instanceIdList) {
				Modem modem = this.GetModem(instanceId, children, out isChildCreated);
				if (null != modem) {
					if (isChildCreated) {
						LogMessage(TraceLevel.Info, "composite device (reference={0}) has one extra modem child", device.Reference);
						ret = true;
					}
					device.Children.Add(modem);
				}
			}
			deviceInfo.GetPorts(instanceIdList);
			foreach (string instanceId in instanceIdList) {
				ComPort port = this.GetComPort(instanceId, children, out isChildCreated);
				if (null != port) {
					if (isChildCreated) {
						LogMessage(TraceLevel.Info, "composite device (reference={0}) has one extra port child", device.Reference);
						ret = true;
					}
					device.Children.Add(port);
				}
			}
			deviceInfo.GetNetworkAdapters(instanceIdList);
			bool isMbnDevice = false;
			foreach (string instanceId in instanceIdList) {
				bool isMbnAdapter;
				NetworkAdapter adapter = this.GetNetworkAdapter(instanceId, children, out isChildCreated, out isMbnAdapter);
				if (null != adapter) {
					if (isChildCreated) {
						LogMessage(TraceLevel.Info, "composite device (reference={0}) has one extra net child", device.Reference);
						ret = true;
					}
					if (isMbnAdapter) {
						isMbnDevice = true;
					}
					device.Children.Add(adapter);
				}
			}
			if (isMbnDevice != device.IsMbnDevice) {
				LogMessage(TraceLevel.Info, "composite device (reference={0}) MBN status is changed ({1} -> {2})",
					device.Reference, device.IsMbnDevice, isMbnDevice);
				device.IsMbnDevice = isMbnDevice;
				ret = true;
			}
			// Every child still in the working list was matched by none of the loaded instance IDs
			// and is counted as gone.
			int children_count = children.Count;
			if (children_count > 0) {
				LogMessage(TraceLevel.Info, "composite device (reference={0}) {1} children are gone", device.Reference, children_count);
				ret = true;
			}
			return ret;
		}

		protected virtual bool CheckLinked(string functionName) {
			if (false == this.Linked) {
				LogMessage(TraceLevel.Error, "{0}: not linked yet", functionName);
				return false;
			}
			return true;
		}

		/// <summary>
		/// The event is dispatched through DelegateHandler first; logging is then skipped when only
		/// WLAN byte-counter bits are set, for example Received|Sent alone masks to zero.
		/// </summary>
		protected virtual void AsyncUpdate(L1MasterDeviceManagerChange change) {
			DelegateHandler.AsyncInvoke(this.Changed, change);
			if (0 == (change & IrrelevantLogMask)) {
				return;
			}
			LogMessage(TraceLevel.Info, "master device manager update ({0})", change);
		}

		internal static void LogMessage(TraceLevel level, string lyric) {
			logger.Log(level, lyric);
		}

		internal static void LogMessage(TraceLevel level, string lyric, params object[] args) {
			logger.Log(level, lyric, args);
		}

		internal static void LogException(Exception ex) {
			logger.Log(TraceLevel.Error, ex);
		}

		/// <summary>
		/// Dependencies stay null and linked stays false until LinkToObjects supplies them.
		/// </summary>
		internal MasterDeviceManager() {
			this.InformationLock = new ReaderWriterLock();
			this.CompositeDevices = new List<CompositeDevice>();
			this.NetworkAdapters = new List<NetworkAdapter>();
			this.UpdatedMbnInterfaceIdList = new List<Guid>();
			this.UpdatedNetworkAdapterList = new List<IL0NetworkAdapter>();
			this.UpdatedCompositeDeviceList = new List<IL0CompositeDevice>();
			this.NetworkAdaptersUpdater = null;
			this.DelegateHandler = null;
			this.IpHelperApi = null;
			this.WlanApi = null;
			this.Communicator = null;
			this.linked = false;
			this.linkedLock = new Object();
			LogMessage(TraceLevel.Info, "module created");
		}
	}
}
