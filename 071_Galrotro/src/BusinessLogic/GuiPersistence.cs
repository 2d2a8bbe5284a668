/*
 * Keeps per-screen window positions in the settings store, wrapping the screen name and
 * coordinates in a Location that MisaliaSettings reads or saves.
 */
namespace Galrotro.BusinessLogic
{
	using Galrotro.Base.Contracts;
	using Galrotro.Core.Contracts;
	using Galrotro.DataAccessor;

	/// <summary>
	/// Save MB GUI status
	/// </summary>
	internal class GuiPersistence : IGuiPersistence
	{
		/// <summary>
		/// The caller's x and y go into the lookup and are overwritten with whatever coordinates
		/// the returned Location holds.
		/// </summary>
		public void ReadLocation(string screenName, ref int x, ref int y)
		{
			Location loc = new Location(screenName, x, y);
			loc = MisaliaSettings.ReadLocation(loc);
			x = loc.X;
			y = loc.Y;
		}

		public void SaveLocation(string screenName, int x, int y)
		{
			Location loc = new Location(screenName, x, y);
			MisaliaSettings.SaveLocation(loc);
		}
	}
}
