using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.DataAccessor;

namespace Galrotro.BusinessLogic
{
    /// <summary>
    /// Core implementation for the graphical user interface location persistence.
    /// </summary>
    internal class GuiPersistence : IGuiPersistence
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public GuiPersistence()
        {
        }

        #region IGuiPersistence Members

        /// <summary>
        /// Reads the location (x and y values) of the specified screen.
        /// Overrides ByReference values with persisted screen location.
        /// </summary>
        /// <param name="screenName">screen for which we need the values</param>
        /// <param name="x">current x value in reference. Ref not used yet.</param>
        /// <param name="y">current y value in reference. Ref not used yet.</param>
        public void ReadLocation(string screenName, ref int x, ref int y)
        {
            // The incoming x and y go into the Location passed to MisaliaSettings.ReadLocation; the
            // returned location's values are written back to the caller's variables.
            var location = new Location(screenName, x, y);

            location = MisaliaSettings.ReadLocation(location);

            x = location.X;
            y = location.Y;
        }

        /// <summary>
        /// Saves the location (x and y values) in the persistence for the specified screen.
        /// </summary>
        /// <param name="screenName">screen for which we need to save the values</param>
        /// <param name="x">value for screen x</param>
        /// <param name="y">value for screen y</param>
        public void SaveLocation(string screenName, int x, int y)
        {
            // Persists under screenName; ReadLocation uses the same name to find the stored
            // position.
            var location = new Location(screenName, x, y);

            MisaliaSettings.SaveLocation(location);
        }

        #endregion
    }
}
