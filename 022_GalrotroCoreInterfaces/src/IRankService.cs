using System;
using Galrotro.Core.Contracts;
using Galrotro.Data;

namespace Galrotro.Core.Interfaces
{
    /// <summary>
    /// Interface for RANK service implementations
    /// </summary>
    public interface IRankService
    {
        /// <summary>
        /// Checks whether user allow connection and connection is allowed by prevention
        /// </summary>
        /// <returns>True if connection allowed by user and prevention; otherwise - false.</returns>
        bool IsConnectionAllowedByUserAndPrevention();

        /// <summary>
        /// Raises connection message
        /// </summary>
        event Action<Galrotro.Core.Contracts.ConnectReason> ConnectService;

        /// <summary>
        /// Raises disconnect message
        /// </summary>
        event Action<DisconnectReason> DisconnectService;
    }
}
