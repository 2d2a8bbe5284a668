namespace Galrotro.Core.Internals.RasAccess
{
	using Galrotro.Core.Contracts;

	/// <summary>
	/// Implementation of the <see cref="IRasCredentials"/> interface.
	/// </summary>
	internal class RasCredentials : IRasCredentials
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="RasCredentials"/> class.
		/// </summary>
		/// <param name="user">The user name.</param>
		/// <param name="password">The password.</param>
		/// <param name="domain">The domain.</param>
		internal RasCredentials(string user, string password, string domain)
		{
			// Set once here; the setters are private, so the values never change after
			// construction.
			this.User = user;
			// Kept as a plain string in memory for as long as this object lives.
			this.Password = password;
			this.Domain = domain;
		}

		/// <summary>
		/// Gets the user name value.
		/// </summary>
		public string User { get; private set; }

		/// <summary>
		/// Gets the password value.
		/// </summary>
		public string Password { get; private set; }

		/// <summary>
		/// Gets the user domain.
		/// </summary>
		public string Domain { get; private set; }
	}
}
