/*
 * A keyed, captioned group of ITool items. Tools can be looked up by key, counted, and enabled or
 * disabled together, and one tool can serve as its dialog box launcher.
 */
using System.Collections.Generic;

namespace Galrotro.Contracts.Common
{
    public interface IGroup
    {
        string Caption { get; set; }

        bool Visible { get; set; }

        int Count { get; }

        IEnumerable<ITool> AllTools { get; }

        string Key { get; }

        ITool DialogBoxLauncher { get; set; }

        ITool GetTool(string key);

        void EnableTools(bool enabled);
    }
}
