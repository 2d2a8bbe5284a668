using Galrotro.Base.Contracts;
using Galrotro.Data;

namespace Galrotro.Base.Internals.DeviceLookupTable
{
	/// <summary>
	/// Implementation of IL0DeviceExtraInformation.
	/// </summary>
	internal class DeviceExtraInformation : IL0DeviceExtraInformation
	{
		/// <summary>
		/// Gets the name of the model.
		/// </summary>
		public string ModelName { get; internal set; }

		/// <summary>
		/// Gets an object containing extra information about the WebUi extension for the device.
		/// </summary>
		public IL0DeviceExtraInformationWebUi WebUi => this.InternalWebUi;

		/// <summary>
		/// Gets a value indicating whether the device needs an IMSI switch.
		/// </summary>
		public ImsiSwitchType ImsiSwitch { get; internal set; }

		/// <summary>
		/// Gets a value indicating whether the device is considered as &quot;embedded&quot;.
		/// </summary>
		public bool Embedded { get; internal set; }

		/// <summary>
		/// Gets a value indicating whether the device is unknown by this table.
		/// </summary>
		public bool Unknown { get; internal set; }

		/// <summary>
		/// Internal reference to the WebUi extra information.
		/// </summary>
		internal DeviceExtraInformationWebUi InternalWebUi { get; set; }

		/// <summary>
		/// Returns an independent copy; the WebUi object is cloned too, so changing the copy never
		/// touches this instance's WebUi.
		/// </summary>
		internal DeviceExtraInformation Clone()
		{
			return new DeviceExtraInformation(this);
		}

		/// <summary>
		/// Defaults describe a plain device: empty model name, no WebUi, no IMSI switch, not
		/// embedded, and not flagged unknown.
		/// </summary>
		internal DeviceExtraInformation()
		{
			this.ModelName = string.Empty;
			// A null WebUi means the model has no web interface, so WebUi returns null to callers
			// in that case.
			this.InternalWebUi = null;
			this.ImsiSwitch = ImsiSwitchType.Unknown;
			this.Embedded = false;
			this.Unknown = false;
		}

		private DeviceExtraInformation(DeviceExtraInformation original)
		{
			this.ModelName = original.ModelName;
			this.InternalWebUi = null;
			// Only clone when present; calling Clone on a null WebUi would throw
			// NullReferenceException.
			if (original.InternalWebUi != null)
			{
				this.InternalWebUi = original.InternalWebUi.Clone();
			}
			this.ImsiSwitch = original.ImsiSwitch;
			this.Embedded = original.Embedded;
			this.Unknown = original.Unknown;
		}
	}
}
