using System;
using System.Diagnostics.CodeAnalysis;

namespace Galrotro.Data
{
    /// <summary>
    ///     Represents destinations for items placement.
    ///     Composite value.
    /// </summary>
    [Flags]
    [Serializable]
    public enum ShortcutDestination
    {
        /// <summary>
        ///     No destination selected.
        /// </summary>
        None = 0,

        /// <summary>
        ///     Item shall be placed on user's Desktop.
        /// </summary>
        Desktop = 1,

        /// <summary>
        ///     Item shall be placed in AllProgramsMenu.
        /// </summary>
        AllProgramsMenu = 2,

        /// <summary>
        ///     Item shall be placed on favorites.
        /// </summary>
        Favorites = 4,

        /// <summary>
        ///     Item shall be placed in all available destinations.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1008:EnumsShouldHaveZeroValue", Justification = "This is a composite value.")]
        All = Desktop + AllProgramsMenu + Favorites
    }
}
