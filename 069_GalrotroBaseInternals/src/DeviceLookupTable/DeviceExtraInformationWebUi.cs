using Galrotro.Base.Contracts;

namespace Galrotro.Base.Internals.DeviceLookupTable
{
	/// <summary>
	/// Implementation of IL0DeviceExtraInformationWebUi.
	/// </summary>
	internal class DeviceExtraInformationWebUi : IL0DeviceExtraInformationWebUi
	{
		/// <summary>
		/// Gets the Home URI.
		/// </summary>
		public string Home { get; internal set; }

		/// <summary>
		/// Gets the SMS URI.
		/// </summary>
		public string Sms { get; internal set; }

		/// <summary>
		/// Gets the Account URI.
		/// </summary>
		public string Account { get; internal set; }

		/// <summary>
		/// Gets the Settings URI.
		/// </summary>
		public string Settings { get; internal set; }

		/// <summary>
		/// Gets the Help URI.
		/// </summary>
		public string Help { get; internal set; }

		/// <summary>
		/// Gets the Locked URI.
		/// </summary>
		/// <remarks>This URI, if not null or empty, indicates that the modem is locked by its WebUi.</remarks>
		public string Locked { get; internal set; }

		/// <summary>
		/// All members are strings, which are immutable, so a member-wise copy is enough for an
		/// independent clone.
		/// </summary>
		internal DeviceExtraInformationWebUi Clone()
		{
			return new DeviceExtraInformationWebUi(this);
		}

		/// <summary>
		/// Every URI starts as an empty string rather than null, so Locked stays empty and the
		/// modem does not read as locked until a value is set.
		/// </summary>
		internal DeviceExtraInformationWebUi()
		{
			this.Home = string.Empty;
			this.Sms = string.Empty;
			this.Account = string.Empty;
			this.Settings = string.Empty;
			this.Help = string.Empty;
			this.Locked = string.Empty;
		}

		private DeviceExtraInformationWebUi(DeviceExtraInformationWebUi original)
		{
			this.Home = original.Home;
			this.Sms = original.Sms;
			this.Account = original.Account;
			this.Settings = original.Settings;
			this.Help = original.Help;
			this.Locked = original.Locked;
		}

		/// <summary>
		/// Intended for logging; null or empty URIs show as nothing after the equals sign, e.g.
		/// "Home=; Sms=; ...".
		/// </summary>
		public override string ToString()
		{
			return string.Format("Home={0}; Sms={1}; Account={2}; Settings={3}; Help={4}; Locked={5}", this.Home, this.Sms, this.Account, this.Settings, this.Help, this.Locked);
		}
	}
}
