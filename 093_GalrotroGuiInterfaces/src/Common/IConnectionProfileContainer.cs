using System.Collections.Generic;
using Galrotro.Data;

namespace Galrotro.Gui.Interfaces.Common
{
    /// <summary>
    /// The connection profiles grouped per bearer. In each list the position matches the
    /// profile's SortOrder, and the profile at position 0 is the selected one.
    /// </summary>
    public interface IConnectionProfileContainer : IDictionary<RankModuleType, IList<IConnectionProfile>>
    {
    }
}
