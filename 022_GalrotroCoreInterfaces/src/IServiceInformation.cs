using System;
using Galrotro.Base.Contracts;
using Galrotro.Data;

namespace Galrotro.Core.Interfaces
{
    /// <summary>
    /// Component for acquiring service information
    /// </summary>
    public interface IServiceInformation
    {
        /// <summary>
        /// Gets ABC type service
        /// </summary>
        /// <param name="type">Type of requested service</param>
        /// <returns>ABC type service instance</returns>
        IRankService GetService(RankModuleType type);

        /// <summary>
        /// Set preferred service for device
        /// </summary>
        /// <param name="rankModuleType">Type of service</param>
        void SetDevicePreferredService(RankModuleType rankModuleType);

        /// <summary>
        /// An event raised when suspended abc must be changed
        /// </summary>
        event Action<bool> SuspendAbc;

        /// <summary>
        /// Raised when current mode has expired and must return to previous state
        /// </summary>
        event Action StepDownAbcSuspendMode;
    }
}
