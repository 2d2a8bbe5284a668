using System;
using System.Text;
using Galrotro.Base.Contracts;
using Galrotro.Data;

namespace Galrotro.Core.Internals.MobileCore
{
	/// <summary>
	/// Device. 
	/// Directly represent device like JalnetiaLibraryId and UniqueId.
	/// Some values are read from properties like CreationDate.
	/// </summary>
	internal class CoreDevice
	{
		internal string ParentInstanceId { get; set; }

		internal string ParentDeviceId { get; set; }

		internal Guid UniqueId { get; set; }

		internal string Manufacturer { get; set; }

		internal string Model { get; set; }

		internal string Name { get; set; }

		internal JalnetiaLibraryInfo LibraryInfo { get; set; }

		internal string AdapterInstanceId { get; set; }

		internal Guid NetAdapterId { get; set; }

		internal string DriverVersion { get; set; }

		internal string ComPort { get; set; }

		internal ImsiSwitchType ImsiSwitch { get; set; }

		internal bool ShouldBeEnabledAfterStart { get; set; }

		internal bool ShouldBeDisabledBeforeExit { get; set; }

		internal DeviceType Type { get; set; }

		internal PreferredWanConnection SupportedRatPreferences { get; set; }

		internal PreferredWanConnection SelectedRatPreference { get; set; }

		/// <summary>
		/// While Device in NetworkStateService is from Upnp and it's always up2date. 
		/// CoreDevice is going from DiscoveryService and it is not!
		/// </summary>
		internal bool IsPresent { get; set; }

		internal ConnectivityType Connectivity { get; set; }

		/// <summary>
		/// Firmware version
		/// </summary>
		internal string FirmwareVersion { get; set; }

		/// <summary>
		/// Imei of the Device.
		/// </summary>
		internal string Imei { get; set; }

		/// <summary>
		/// Stores whether or not last user action was disabling of device.
		/// </summary>
		internal bool LastUserActionWasDisabling { get; set; }

		/// <summary>
		/// Pin should be saved after restore
		/// </summary>
		internal bool PinShouldBeSaved { get; set; }

		/// <summary>
		/// Used to store the encrypted pin code
		/// </summary>
		internal string EncryptedPinCode { get; set; }

		/// <summary>
		/// Pin code will be stored as unsecured string (no encryption).
		/// This property should be used only on user credentials verification
		/// </summary>
		internal string DecryptedPinCode { get; set; }

		internal IL0DeviceExtraInformationWebUi DeviceExtraInformationWebUi { get; set; }

		/// <summary>
		/// BaseDevice is always a new WanDevice, even in the copy constructor. It is not copied
		/// from the source.
		/// </summary>
		internal WanDevice BaseDevice { get; private set; }

		internal CoreDevice(string parentInstanceId, string parentDeviceId)
		{
			BaseDevice = new WanDevice();
			ParentInstanceId = parentInstanceId;
			ParentDeviceId = parentDeviceId;
		}

		/// <summary>
		/// Every settable property is copied from the source instance. Reference-typed members such
		/// as LibraryInfo and DeviceExtraInformationWebUi are shared with the source, not
		/// duplicated.
		/// </summary>
		internal CoreDevice(CoreDevice right)
		{
			BaseDevice = new WanDevice();
			this.AdapterInstanceId = right.AdapterInstanceId;
			this.ComPort = right.ComPort;
			this.Connectivity = right.Connectivity;
			this.DecryptedPinCode = right.DecryptedPinCode;
			this.DeviceExtraInformationWebUi = right.DeviceExtraInformationWebUi;
			this.DriverVersion = right.DriverVersion;
			this.EncryptedPinCode = right.EncryptedPinCode;
			this.FirmwareVersion = right.FirmwareVersion;
			this.Imei = right.Imei;
			this.ImsiSwitch = right.ImsiSwitch;
			this.IsPresent = right.IsPresent;
			this.LastUserActionWasDisabling = right.LastUserActionWasDisabling;
			this.LibraryInfo = right.LibraryInfo;
			this.Manufacturer = right.Manufacturer;
			this.Model = right.Model;
			this.Name = right.Name;
			this.NetAdapterId = right.NetAdapterId;
			this.ParentDeviceId = right.ParentDeviceId;
			this.ParentInstanceId = right.ParentInstanceId;
			this.PinShouldBeSaved = right.PinShouldBeSaved;
			this.SelectedRatPreference = right.SelectedRatPreference;
			this.ShouldBeDisabledBeforeExit = right.ShouldBeDisabledBeforeExit;
			this.ShouldBeEnabledAfterStart = right.ShouldBeEnabledAfterStart;
			this.SupportedRatPreferences = right.SupportedRatPreferences;
			this.Type = right.Type;
			this.UniqueId = right.UniqueId;
		}

		/// <summary>
		/// The output includes the Imei. The pin properties are left out.
		/// </summary>
		public override string ToString()
		{
			var sb = new StringBuilder("[ParentInstanceId=");
			sb.AppendFormat("{0};ParentDeviceId={1};UniqueId={2};Manufacturer={3};Model={4};Name={5};LibraryInfo=", ParentInstanceId, ParentDeviceId, UniqueId.ToString(), Manufacturer, Model, Name);
			sb.AppendFormat("{0};AdapterInstanceId={1};NetAdapterId={2};DriverVersion={3};ComPort={4};ImsiSwitch=", LibraryInfo, AdapterInstanceId, NetAdapterId.ToString(), DriverVersion, ComPort);
			sb.AppendFormat("{0};ShouldBeEnabledAfterStart={1};ShouldBeDisabledBeforeExit={2};Type=", ImsiSwitch.ToString(), ShouldBeEnabledAfterStart.ToString(), ShouldBeDisabledBeforeExit.ToString());
			sb.AppendFormat("{0};SupportedRatPreferences={1};SelectedRatPreference=", Type.ToString(), SupportedRatPreferences.ToString());
			sb.AppendFormat("{0};IsPresent={1};Connectivity={2};FirmwareVersion={3};Imei=", SelectedRatPreference.ToString(), IsPresent.ToString(), Connectivity.ToString(), FirmwareVersion);
			sb.AppendFormat("{0};LastUserActionWasDisabling={1};PinShouldBeSaved={2}]", Imei, LastUserActionWasDisabling.ToString(), PinShouldBeSaved.ToString());
			return sb.ToString();
		}
	}
}
