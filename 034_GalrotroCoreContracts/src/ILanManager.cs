using System;

namespace Galrotro.Core.Contracts
{
    /// <summary>
    /// This is the interface of the lan connection manager.
    /// </summary>
    [System.CLSCompliant(false)]
    public interface ILanManager : IConnectionManager
    {
        /// <summary>
        /// The event is raised when something changes.
        /// </summary>
        event EventHandler<LanManagerEventArgs> Changed;

    }
}
