/*
 * Adds a lifecycle to the update contract: PreConnect, Start, Stop and Finalize, plus an IsActive
 * flag.
 */
using System.Security.Permissions;

namespace Galrotro.DeviceAccess.Contracts
{
    public interface ITrafficOptimiser : IUpdateTrafficOptimiser
    {
        void Finalize(bool windowsSessionEnding);
        bool IsActive { [EnvironmentPermissionAttribute(SecurityAction.LinkDemand, Unrestricted = true)] get; }
        void PreConnect();
        void Start();
        void Stop();
    }
}
