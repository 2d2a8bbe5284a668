/*
 * Reads the lookup table file with the generated serializer, then walks the deserialized
 * manufacturers, families and devices and fills a DeviceLookupTable through its Add methods. The
 * raw element blocks are read by hand: each known element name becomes a device instance template,
 * an extra information field or a support precondition, and unknown names are logged as warnings
 * and skipped. Both public load methods share one private loader. Any exception while reading or
 * building becomes a logged error and a false result. Missing Family, Type, Reference and Special
 * attributes take the value of the enclosing block or device.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Xml;
using Galrotro.Base.Contracts;
using Galrotro.Base.Internals.DeviceLookupTable.Serializer;
using ImsiSwitchType = Galrotro.Data.ImsiSwitchType;
using Galrotro.LogEngine;
using Galrotro.Platform;

namespace Galrotro.Base.Internals.DeviceLookupTable
{
	/// <summary>
	/// Loads the device lookup table from DeviceLookupTable.xml in the XML directory of the setup.
	/// The raw blocks of the file are read as follows:
	/// LibraryAndDriverVersionDefinitions holds RegistryValue elements (attribute Name, text
	/// "HKLM\subkey:valueName"); DeviceInstances holds Usb, Net, Modem, Port and CdRom elements
	/// (attributes Id, Class, Service, Family, Type, Reference, Special, and Ancestry, or Composite,
	/// FakeComposite and Conversion for Usb); ExtraInformation holds ModelName, WebUi (attributes
	/// Home, Sms, Account, Settings, Help, Locked), ImsiSwitch, Embedded and Unknown; each support
	/// Option (attribute Library) holds MinimalVersion and MaximalVersion (attribute Name),
	/// OperatingSystem (attribute Architecture) and MbnDevice.
	/// </summary>
	internal class DeviceLookupTableHandler : IL0DeviceLookupTableHandler
	{
		/// <summary>
		/// Appended straight to XmlDirectory with no separator, so the path is only valid if that
		/// directory string already ends with one.
		/// </summary>
		private const string DeviceLookupTableFileName = "DeviceLookupTable.xml";

		private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Device, "LOOKUP");

		/// <summary>
		/// Loads the table for the process; false if the file is missing or cannot be read.
		/// </summary>
		public bool LoadDeviceLookupTable(out IL0DeviceLookupTableInProcess table)
		{
			DeviceLookupTable loadedTable;
			// The private overload's table implements both table interfaces, so the result can be
			// assigned without conversion.
			bool result = LoadDeviceLookupTable(out loadedTable);
			table = loadedTable;
			return result;
		}

		/// <summary>
		/// Loads the table for the service; false if the file is missing or cannot be read.
		/// </summary>
		public bool LoadDeviceLookupTable(out IL0DeviceLookupTableInService table)
		{
			DeviceLookupTable loadedTable;
			bool result = LoadDeviceLookupTable(out loadedTable);
			table = loadedTable;
			return result;
		}

		/// <summary>
		/// The file is read anew on every call, so each caller gets a table of its own.
		/// </summary>
		private static bool LoadDeviceLookupTable(out DeviceLookupTable table)
		{
			// Starts as null so that every false return leaves the out value null.
			table = null;
			try
			{
				string fileName = EnvironmentData.GetInstance().FileSystem.XmlDirectory + DeviceLookupTableFileName;
				if (!File.Exists(fileName))
				{
					LogMessage(TraceLevel.Error, "file does not exist ({0})", fileName);
					return false;
				}

				DeviceLookupDataBase dataBase;
				// The reader is disposed before CreateTable runs, so the file is closed while the
				// table is built.
				using (StreamReader reader = new StreamReader(fileName))
				{
					// The as cast turns a result of any other type into null, which the next check
					// reports as a wrong format.
					dataBase = new DeviceLookupDataBaseSerializer().Deserialize(reader) as DeviceLookupDataBase;
				}
				if (dataBase == null)
				{
					LogMessage(TraceLevel.Error, "device lookup table has wrong format ({0})", fileName);
					return false;
				}

				// CreateTable can throw, for example from new Guid on a malformed string. The
				// catch then returns false, so one bad entry rejects the whole file.
				table = CreateTable(dataBase);
				LogMessage(TraceLevel.Info, "device lookup table loaded (version {0}, {1})", table.Version, table.Timestamp);
				return true;
			}
			catch (Exception ex)
			{
				LogException(ex);
				// Needed if the log call after CreateTable throws, because table is already
				// assigned at that point.
				table = null;
				return false;
			}
		}

		private static DeviceLookupTable CreateTable(DeviceLookupDataBase dataBase)
		{
			DeviceLookupTable table = new DeviceLookupTable(dataBase.Version, dataBase.Timestamp);

			// GetElements gives an empty array for a missing block, so this loop needs no null
			// check.
			foreach (XmlElement element in GetElements(dataBase.LibraryAndDriverVersionDefinitions))
			{
				if (element.LocalName == "RegistryValue")
				{
					// The inner text, such as "HKLM\subkey:valueName", is passed on whole and is
					// not split here. A missing Name attribute gives an empty string.
					table.AddVersionDefinition(new DeviceLookupTableRegistryValue(element.GetAttribute("Name"), element.InnerText));
				}
				else
				{
					LogMessage(TraceLevel.Warning, "unknown version definition {0}", element.LocalName);
				}
			}

			if (dataBase.ImportantGuids != null)
			{
				foreach (string importantGuid in dataBase.ImportantGuids)
				{
					table.AddImportantGuid(new Guid(importantGuid));
				}
			}

			if (dataBase.NetworkAdapters != null)
			{
				foreach (NetworkAdapterSetting networkAdapter in dataBase.NetworkAdapters)
				{
					// AddNetworkAdapterType assigns through the indexer, so a later entry for the
					// same service replaces an earlier one. A missing or unparseable Type gives
					// Unknown.
					table.AddNetworkAdapterType(networkAdapter.Service, ParseEnum(networkAdapter.Type, L0NetworkAdapterType.Unknown));
				}
			}

			// Without manufacturers, the table holds only version definitions, guids and adapter
			// types.
			if (dataBase.DeviceManufacturers == null)
			{
				return table;
			}
			foreach (DeviceManufacturer manufacturer in dataBase.DeviceManufacturers)
			{
				if (manufacturer.DeviceFamilies != null)
				{
					foreach (DeviceFamily family in manufacturer.DeviceFamilies)
					{
						// Rules of a family come straight from the rule table, so they carry no
						// special address.
						AddDeviceInstances(table, family.DeviceInstances, manufacturer.Name, family.Type, null, null);
					}
				}
				if (manufacturer.Devices != null)
				{
					foreach (Device device in manufacturer.Devices)
					{
						// Within one manufacturer, the family rules are added before the rules and
						// info of its devices.
						AddDevice(table, manufacturer.Name, device);
					}
				}
			}
			return table;
		}

		private static void AddDevice(DeviceLookupTable table, string manufacturer, Device device)
		{
			// The exception rules of a device are addressed by manufacturer and reference.
			string special = manufacturer + "\\" + device.Reference;
			AddDeviceInstances(table, device.DeviceInstances, manufacturer, null, device.Reference, special);

			// ReadExtraInformation returns a default object when the block is missing, so every
			// device gets extra information.
			DeviceInfo deviceInfo = new DeviceInfo(manufacturer, device.Reference, ReadExtraInformation(device.ExtraInformation));
			if (device.Support != null)
			{
				foreach (SerializerHelper option in device.Support)
				{
					deviceInfo.AddSupportOption(ReadSupportOption(option));
				}
			}
			table.AddDevice(deviceInfo);
		}

		private static void AddDeviceInstances(DeviceLookupTable table, SerializerHelper instances, string manufacturer, string type, string reference, string special)
		{
			// The block's Family attribute is the default for elements that have no Family
			// attribute of their own.
			string family = (instances == null) ? null : instances.Family;
			foreach (XmlElement element in GetElements(instances))
			{
				string instanceClass = GetAttribute(element, "Class");
				string service = GetAttribute(element, "Service");
				// The ?? only replaces an absent attribute. An attribute that is present but empty
				// stays empty and overrides the family or type of the enclosing block.
				string instanceFamily = GetAttribute(element, "Family") ?? family;
				string instanceType = GetAttribute(element, "Type") ?? type;
				// Parsed for every element, but the Usb case does not use it and reads Composite,
				// FakeComposite and Conversion instead.
				L0DeviceInstanceAncestryType ancestry = ParseEnum(GetAttribute(element, "Ancestry"), L0DeviceInstanceAncestryType.None);
				DeviceInstanceInfo template;
				switch (element.LocalName)
				{
					case "Usb":
						// Each kind has its own default class when Class is absent: "USB", "Net",
						// "Modem", "Ports" or "CDROM".
						template = new DeviceInstanceUsb(instanceClass ?? "USB", service, manufacturer, instanceFamily, instanceType,
							ParseBoolean(GetAttribute(element, "Composite")), ParseBoolean(GetAttribute(element, "FakeComposite")),
							ParseEnum(GetAttribute(element, "Conversion"), L0DeviceInstanceConversionType.None));
						break;
					case "Net":
						template = new DeviceInstanceNet(instanceClass ?? "Net", service, manufacturer, instanceFamily, instanceType, ancestry);
						break;
					case "Modem":
						template = new DeviceInstanceModem(instanceClass ?? "Modem", service, manufacturer, instanceFamily, instanceType, ancestry);
						break;
					case "Port":
						template = new DeviceInstancePort(instanceClass ?? "Ports", service, manufacturer, instanceFamily, instanceType, ancestry);
						break;
					case "CdRom":
						template = new DeviceInstanceCdRom(instanceClass ?? "CDROM", service, manufacturer, instanceFamily, instanceType, ancestry);
						break;
					default:
						LogMessage(TraceLevel.Warning, "unknown device instance {0}", element.LocalName);
						// continue skips AddDeviceInstance, so an unknown element produces no
						// rule.
						continue;
				}
				// Id has no fallback, so a rule without an Id attribute is added with a null id.
				table.AddDeviceInstance(template, GetAttribute(element, "Id"), GetAttribute(element, "Reference") ?? reference, GetAttribute(element, "Special") ?? special);
			}
		}

		private static DeviceExtraInformation ReadExtraInformation(SerializerHelper extraInformation)
		{
			DeviceExtraInformation result = new DeviceExtraInformation();
			foreach (XmlElement element in GetElements(extraInformation))
			{
				switch (element.LocalName)
				{
					case "ModelName":
						result.ModelName = element.InnerText;
						break;
					case "WebUi":
						DeviceExtraInformationWebUi webUi = new DeviceExtraInformationWebUi();
						webUi.Home = element.GetAttribute("Home");
						webUi.Sms = element.GetAttribute("Sms");
						webUi.Account = element.GetAttribute("Account");
						webUi.Settings = element.GetAttribute("Settings");
						webUi.Help = element.GetAttribute("Help");
						webUi.Locked = element.GetAttribute("Locked");
						// A later WebUi element replaces an earlier one. Its missing attributes
						// come back from XmlElement.GetAttribute as empty strings, not null.
						result.InternalWebUi = webUi;
						break;
					case "ImsiSwitch":
						// Text that does not parse falls back to Unknown, and an empty element
						// does too.
						result.ImsiSwitch = ParseEnum(element.InnerText, ImsiSwitchType.Unknown);
						break;
					case "Embedded":
						result.Embedded = ParseBoolean(element.InnerText);
						break;
					case "Unknown":
						result.Unknown = ParseBoolean(element.InnerText);
						break;
					default:
						LogMessage(TraceLevel.Warning, "unknown extra information {0}", element.LocalName);
						break;
				}
			}
			return result;
		}

		private static DeviceSupportOption ReadSupportOption(SerializerHelper option)
		{
			// A null option gives a null library name and no preconditions, because GetElements
			// then returns an empty array.
			DeviceSupportOption result = new DeviceSupportOption(option == null ? null : option.Library);
			foreach (XmlElement element in GetElements(option))
			{
				switch (element.LocalName)
				{
					case "MinimalVersion":
						// Preconditions are kept in the order their elements appear in the option.
						result.AddPrecondition(new DeviceSupportOptionMinimalVersion(element.GetAttribute("Name"), element.InnerText));
						break;
					case "MaximalVersion":
						result.AddPrecondition(new DeviceSupportOptionMaximalVersion(element.GetAttribute("Name"), element.InnerText));
						break;
					case "OperatingSystem":
						result.AddPrecondition(new DeviceSupportOptionOperatingSystem(element.GetAttribute("Architecture"), element.InnerText));
						break;
					case "MbnDevice":
						result.AddPrecondition(new DeviceSupportOptionMbnDevice(ParseBoolean(element.InnerText)));
						break;
					default:
						LogMessage(TraceLevel.Warning, "unknown support precondition {0}", element.LocalName);
						break;
				}
			}
			return result;
		}

		private static XmlElement[] GetElements(SerializerHelper helper)
		{
			if (helper == null || helper.Value == null)
			{
				return new XmlElement[0];
			}
			return helper.Value;
		}

		/// <summary>
		/// Returns null for a missing attribute, so that the value of the enclosing block applies.
		/// </summary>
		private static string GetAttribute(XmlElement element, string name)
		{
			// HasAttribute separates an absent attribute (null) from one that is present but empty
			// ("").
			return element.HasAttribute(name) ? element.GetAttribute(name) : null;
		}

		private static bool ParseBoolean(string text)
		{
			// Trimming and lower-casing let " True " parse. XmlConvert.ToBoolean accepts only
			// true, false, 1 and 0, so text such as "yes" throws, and the loader catch then fails
			// the whole load. Null or empty gives false.
			return !string.IsNullOrEmpty(text) && XmlConvert.ToBoolean(text.Trim().ToLowerInvariant());
		}

		private static T ParseEnum<T>(string text, T defaultValue) where T : struct
		{
			T result;
			// The parse ignores case. Numeric text is accepted even when it matches no named
			// value, so "7" yields (T)7 rather than the default.
			if (string.IsNullOrEmpty(text) || !Enum.TryParse(text.Trim(), true, out result))
			{
				return defaultValue;
			}
			return result;
		}

		#region logging convenience methods
		internal static void LogMessage(TraceLevel level, string lyric)
		{
			logger.Log(level, lyric);
		}

		internal static void LogMessage(TraceLevel level, string lyric, params object[] args)
		{
			logger.Log(level, lyric, args);
		}

		internal static void LogException(Exception ex)
		{
			// The exception object itself is logged at Error level, not just its message.
			logger.Log(TraceLevel.Error, ex);
		}
		#endregion

		/// <summary>
		/// internal constructor to preserve interface usage
		/// </summary>
		internal DeviceLookupTableHandler()
		{
			// Logged once for each handler created, not for each table load.
			LogMessage(TraceLevel.Info, "module created");
		}
	}
}
