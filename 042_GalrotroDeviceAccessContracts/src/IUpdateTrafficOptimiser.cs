/*
 * A single Update method, the base that ITrafficOptimiser extends.
 */
namespace Galrotro.DeviceAccess.Contracts
{
    public interface IUpdateTrafficOptimiser
    {
        void Update();
    }
}
