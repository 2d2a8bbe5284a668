using Galrotro.Data;

namespace Galrotro.Core.Internals.RemotingDataManager
{
	internal static class RadioAccessTech
	{
		/// <summary>
		/// Maps MTK7604_UMTS to Mobile before the value is passed on; every other value is returned
		/// unchanged.
		/// </summary>
		internal static ConnectionType SendToGui(ConnectionType rat)
		{
			var return_value = rat;
			switch (rat)
			{
				case ConnectionType.MTK7604_UMTS:
					return_value = ConnectionType.Mobile;
					break;

				// other enum values should be send without conversion
			}
			return return_value;
		}
	}
}
