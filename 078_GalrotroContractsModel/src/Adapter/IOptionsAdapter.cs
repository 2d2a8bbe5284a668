using System;
using Galrotro.Platform;

namespace Galrotro.Contracts.Adapter
{
    /// <summary>
    /// The options model as the host sees it: restart and profile-save requests.
    /// </summary>
    public interface IOptionsAdapter
    {
        event EventHandler RestartNow;

        /// <summary>
        /// The value tells whether the profile is reset.
        /// </summary>
        event EventHandler<GenericEventArgs<bool>> BlSaveProfile;
    }
}
