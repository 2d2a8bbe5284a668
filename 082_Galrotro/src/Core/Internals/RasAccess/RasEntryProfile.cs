namespace Galrotro.Core.Internals.RasAccess
{
	using Galrotro.Core.Contracts;
	using Galrotro.DeviceAccess.Contracts;

	/// <summary>
	/// Implementation of the <see cref="IRasEntryProfile"/> interface.
	/// </summary>
	internal sealed class RasEntryProfile : IRasEntryProfile
	{
		/// <summary>
		/// The Level 1 RAS entry profile.
		/// </summary>
		private readonly IL1RasEntryProfile l1RasEntryProfile;

		/// <summary>
		/// Initializes a new instance of the <see cref="RasEntryProfile"/> class.
		/// </summary>
		/// <param name="l1RasEntryProfile">The <see cref="IL1RasEntryProfile"/> interface.</param>
		internal RasEntryProfile(IL1RasEntryProfile l1RasEntryProfile)
		{
			// Every property below reads straight through this L1 object, with no copy or cache.
			this.l1RasEntryProfile = l1RasEntryProfile;
		}

		/// <summary>
		/// Gets the entry name.
		/// </summary>
		/// <value>
		/// The entry name.
		/// </value>
		public string EntryName
		{
			get
			{
				// No local state is kept, so each value is whatever the L1 profile reports at the
				// time of the call.
				return this.l1RasEntryProfile.EntryName;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the entry is defined as an AutoVPN.
		/// </summary>
		/// <value>
		/// <c>true</c> if [Auto vpn]; otherwise, <c>false</c>.
		/// </value>
		public bool AutoVpn
		{
			get
			{
				return this.l1RasEntryProfile.AutoVpn;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the entry is a default one.
		/// </summary>
		/// <value>
		/// <c>true</c> if [default entry]; otherwise, <c>false</c>.
		/// </value>
		public bool DefaultEntry
		{
			get
			{
				return this.l1RasEntryProfile.DefaultEntry;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the entry is locked.
		/// </summary>
		/// <value>
		/// <c>true</c> if the entry is locked; otherwise, <c>false</c>.
		/// </value>
		public bool LockedEntry
		{
			get
			{
				return this.l1RasEntryProfile.LockedEntry;
			}
		}

		/// <summary>
		/// Gets the entry prefix.
		/// </summary>
		/// <value>
		/// The entry prefix.
		/// </value>
		public string EntryPrefix
		{
			get
			{
				return this.l1RasEntryProfile.EntryPrefix;
			}
		}
	}
}
