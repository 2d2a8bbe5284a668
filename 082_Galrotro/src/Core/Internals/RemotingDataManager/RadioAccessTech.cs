namespace Galrotro.Core.Internals.RemotingDataManager
{
	using Galrotro.Data;

	/// <summary>
	/// Generally Radio Access Technology and methods to deal with it.
	/// </summary>
	internal static class RadioAccessTech
	{
		/// <summary>
		/// Since Connection data is one class in Gui using one ConnectionType whereas Mobile Core uses ConnectionType and Bearer
		/// ConnectionType.Dual (Hsdpa+Hsupa) must be sent as ConnectionType.Hsdpa to Gui
		/// HSDPA+ would be sent as ConnectionType.Hsdpa to Gui as well, so Gui has to use the reported upload speed in this case
		/// </summary>
		/// <param name="rat">ConnectionType to check.</param>
		/// <returns>The converted type.</returns>
		internal static ConnectionType SendToGui(ConnectionType rat)
		{
			var con = rat;
			// Dual is sent as Hsdpa, and every other value passes through unchanged.
			if (con == ConnectionType.Dual)
			{
				con = ConnectionType.Hsdpa;
			}

			return con;
		}
	}
}
