using System.IO;

namespace RalnoRen
{
    /// <summary>
    /// What the installed operator supports.
    /// </summary>
    public static class Capabilities
    {
        /// <summary>
        /// The application is supported where the home operator ships its location preferences.
        /// </summary>
        public static bool IsAppsupported(Path opCoPreferencesFilePath)
        {
            return File.Exists(opCoPreferencesFilePath.GetPath());
        }
    }
}
