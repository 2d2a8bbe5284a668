namespace Galrotro.Core.Internals.RasAccess
{
	using Galrotro.Core.Contracts;
	using Galrotro.DeviceAccess.Contracts;

	/// <summary>
	/// Represents a Ras Country.
	/// </summary>
	internal sealed class RasCountry : IRasCountry
	{
		/// <summary>
		/// The Level 1 RAS country.
		/// </summary>
		private readonly IL1RasCountry l1RasCountry;

		/// <summary>
		/// Initializes a new instance of the <see cref="RasCountry"/> class.
		/// </summary>
		/// <param name="l1RasCountry">The Level 1 RAS country.</param>
		internal RasCountry(IL1RasCountry l1RasCountry)
		{
			// Kept as given; Id and Name read through to it on every access, so they follow any
			// later change in the L1 object.
			this.l1RasCountry = l1RasCountry;
		}

		/// <summary>
		/// Gets the country id.
		/// </summary>
		public string Id
		{
			get
			{
				return this.l1RasCountry.Id;
			}
		}

		/// <summary>
		/// Gets the country name.
		/// </summary>
		public string Name
		{
			get
			{
				return this.l1RasCountry.Name;
			}
		}
	}
}
