using Galrotro.Data;

namespace Galrotro.Gui.Interfaces.Common
{
    /// <summary>
    /// Interface for the connection profiles presenter.
    /// </summary>
    public interface IConnectionProfile
    {
        /// <summary>
        /// Holds the id of the connection profile.
        /// </summary>
        System.Guid Id { get; }

        /// <summary>
        /// Holds the name of the connection profile.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Read-only here; ConnectionProfile also exposes a setter.
        /// </summary>
        bool Selected { get; }

        /// <summary>
        /// Holds the bearer of the connection profile.
        /// </summary>
        Galrotro.Data.RankModuleType Bearer { get; }

        /// <summary>
        /// Holds the index of the connection profile in the list.
        /// </summary>
        int SortOrder { get; set; }

        /// <summary>
        /// Holds the AutoVPN setting of the connection profile.
        /// </summary>
        bool AutoVPN { get; set; }

        /// <summary>
        /// Holds the modified flag of the connection profile.
        /// </summary>
        bool IsModified { get; set; }

        /// <summary>
        /// Read-only here; ConnectionProfile also exposes a setter.
        /// </summary>
        bool IsCustom { get; }
    }
}
