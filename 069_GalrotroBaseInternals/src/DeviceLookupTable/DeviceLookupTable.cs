using System;
using System.Collections.Generic;
using Galrotro.Base.Contracts;

namespace Galrotro.Base.Internals.DeviceLookupTable
{
	/// <summary>
	/// The loaded device lookup table: the version definitions and devices the process uses, and
	/// the important interface guids and device instance rules the service uses.
	/// </summary>
	internal class DeviceLookupTable : IL0DeviceLookupTableInProcess, IL0DeviceLookupTableInService
	{
		private readonly List<IL0DeviceLookupTableVersionDefinition> versionDefinitions;
		private readonly List<Guid> importantGuids;
		/// <summary>
		/// Adapter type per driver service; the service names are compared case-insensitively.
		/// </summary>
		private readonly Dictionary<string, L0NetworkAdapterType> networkAdapterTypes;
		/// <summary>
		/// Devices by manufacturer and reference, compared case-insensitively.
		/// </summary>
		private readonly Dictionary<string, DeviceInfo> devices;
		private readonly DeviceInstanceInfoDatabase deviceInstances;

		/// <summary>
		/// Gets the version of the table.
		/// </summary>
		public string Version { get; private set; }

		/// <summary>
		/// Gets the creation time of the table, as written in it.
		/// </summary>
		public string Timestamp { get; private set; }

		public void GetLibraryAndDriverVersionDefinitions(IList<IL0DeviceLookupTableVersionDefinition> versionDefinitions)
		{
			if (versionDefinitions == null)
			{
				throw new ArgumentNullException("versionDefinitions");
			}
			versionDefinitions.Clear();
			foreach (IL0DeviceLookupTableVersionDefinition versionDefinition in this.versionDefinitions)
			{
				versionDefinitions.Add(versionDefinition);
			}
		}

		/// <summary>
		/// Returns the device, or null if the table does not hold it.
		/// </summary>
		public IL0DeviceInfo GetDevice(string manufacturer, string reference)
		{
			DeviceInfo device;
			if (manufacturer == null || reference == null || !this.devices.TryGetValue(GetDeviceKey(manufacturer, reference), out device))
			{
				return null;
			}
			return device;
		}

		public void GetImportantGuids(IList<Guid> importantGuids)
		{
			if (importantGuids == null)
			{
				throw new ArgumentNullException("importantGuids");
			}
			importantGuids.Clear();
			foreach (Guid importantGuid in this.importantGuids)
			{
				importantGuids.Add(importantGuid);
			}
		}

		/// <summary>
		/// Returns a copy of the best matching rule for the instance, or null if none matches. A
		/// network adapter instance gets the adapter type configured for its service.
		/// </summary>
		public IL0DeviceInstanceInfo GetDeviceInstance(string instanceId, string instanceClass, string instanceService)
		{
			DeviceInstanceInfo deviceInstance = this.deviceInstances.GetElement(instanceId, instanceClass, instanceService);
			if (deviceInstance != null)
			{
				// The copy describes the instance looked up: its Id is that instance's ID, not the rule's key.
				deviceInstance.Id = instanceId;
			}
			DeviceInstanceNet netInstance = deviceInstance as DeviceInstanceNet;
			L0NetworkAdapterType adapterType;
			if (netInstance != null && this.networkAdapterTypes.TryGetValue(instanceService, out adapterType))
			{
				netInstance.AdapterType = adapterType;
			}
			return deviceInstance;
		}

		internal void AddVersionDefinition(IL0DeviceLookupTableVersionDefinition versionDefinition)
		{
			this.versionDefinitions.Add(versionDefinition);
		}

		internal void AddImportantGuid(Guid importantGuid)
		{
			this.importantGuids.Add(importantGuid);
		}

		internal void AddNetworkAdapterType(string service, L0NetworkAdapterType adapterType)
		{
			this.networkAdapterTypes[service] = adapterType;
		}

		/// <summary>
		/// A later device with the same manufacturer and reference replaces an earlier one.
		/// </summary>
		internal void AddDevice(DeviceInfo device)
		{
			this.devices[GetDeviceKey(device.Manufacturer, device.Reference)] = device;
		}

		internal void AddDeviceInstance(DeviceInstanceInfo template, string id, string reference, string special)
		{
			this.deviceInstances.AddElement(template, id, reference, special);
		}

		private static string GetDeviceKey(string manufacturer, string reference)
		{
			return manufacturer + "\\" + reference;
		}

		internal DeviceLookupTable(string version, string timestamp)
		{
			this.Version = version;
			this.Timestamp = timestamp;
			this.versionDefinitions = new List<IL0DeviceLookupTableVersionDefinition>();
			this.importantGuids = new List<Guid>();
			this.networkAdapterTypes = new Dictionary<string, L0NetworkAdapterType>(StringComparer.OrdinalIgnoreCase);
			this.devices = new Dictionary<string, DeviceInfo>(StringComparer.OrdinalIgnoreCase);
			this.deviceInstances = new SubstringDeviceInstanceInfoDatabase();
		}
	}
}
