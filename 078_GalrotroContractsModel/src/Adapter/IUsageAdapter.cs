using System;
using Galrotro.Contracts.Model;
using Galrotro.Data;

namespace Galrotro.Contracts.Adapter
{
    /// <summary>
    /// Records usage per service type.
    /// </summary>
    public interface IUsageAdapter
    {
        event Action<IUsage> ResetUsageData;

        bool HasUsage { get; }

        /// <summary>
        /// usage is a running count for the bearer, and isConnected marks whether it is live.
        /// </summary>
        void SetUsage(ServiceType bearer, long usage, bool isConnected);

        void SetUpUsage();
    }
}
