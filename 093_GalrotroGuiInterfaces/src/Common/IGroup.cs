using System.Collections.Generic;

namespace Galrotro.Gui.Interfaces.Common
{
    /// <summary>
    /// Used for Ribbon Groups
    /// </summary>
    public interface IGroup
    {
        /// <summary>
        /// Caption text of the group.
        /// </summary>
        string Caption { get; set; }
        bool Visible { get; set; }
        int Count { get; }

        IEnumerable<ITool> AllTools { get; }

        string Key { get; }

        ITool DialogBoxLauncher { get; set; }

        /// <summary>
        /// Return the tool with the corresponding key.
        /// If there is no such tool, return null.
        /// </summary>
        /// <param name="key">Key of the searched tool</param>
        /// <returns></returns>
        ITool GetTool(string key);

        /// <summary>
        /// Enables or disables every tool in the group at once.
        /// </summary>
        void EnableTools(bool enabled);
    }
}
