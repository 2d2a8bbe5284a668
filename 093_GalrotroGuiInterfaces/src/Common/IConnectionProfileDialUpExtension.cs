using Galrotro.Data;

namespace Galrotro.Gui.Interfaces.Common
{
    /// <summary>
    /// Extra fields for dial-up profiles.
    /// </summary>
    public interface IConnectionProfileDialUpExtension
    {
        /// <summary>
        /// Is it the default DialUp profile?
        /// </summary>
        bool IsDefaultProfile { get; set; }

        /// <summary>
        /// Is it a lockend DialUp profile?
        /// </summary>
        bool IsLockedProfile { get; set; }

        /// <summary>
        /// Holds the profile prefix.
        /// </summary>
        string ProfilePrefix { get; set; }
    }
}
