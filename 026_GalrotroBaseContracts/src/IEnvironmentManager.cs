/*
 * Provides network adapter settings by adding them to a list the caller supplies.
 */
using System.Collections.Generic;

namespace Galrotro.Base.Contracts
{
    public interface IEnvironmentManager
    {
        void GetNetworkAdapterSettings(IList<INetworkAdapterSetting> networkAdapterSettings);
    }
}
