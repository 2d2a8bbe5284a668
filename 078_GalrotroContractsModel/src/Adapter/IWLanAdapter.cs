using System.Collections.Generic;
using Galrotro.Contracts.Common;

namespace Galrotro.Contracts.Adapter
{
    /// <summary>
    /// The WLAN profiles as the connections model reads and deletes them.
    /// </summary>
    public interface IWLanAdapter
    {
        /// <summary>
        /// Rebuilds the preferred and other profile lists.
        /// </summary>
        void UpdateWlanConnectionProfiles();

        /// <summary>
        /// Clears both lists and fills them with the current profiles.
        /// </summary>
        void GetWlanConnectionProfiles(IList<IConnectionProfile> preferred, IList<IConnectionProfile> other);

        /// <summary>
        /// The returned bool reports whether the deletion happened.
        /// </summary>
        bool DeleteProfile(string profileName);
    }
}
