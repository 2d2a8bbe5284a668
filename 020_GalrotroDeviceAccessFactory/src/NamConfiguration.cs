/*
 * Groups the network adapter management settings: an on/off switch, two polling intervals and the
 * known adapters, all read by NamDependencyInjector.Configure.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

using Galrotro.Base.Contracts;


namespace Galrotro.DeviceAccess.Factory
{
    /// <summary>
    /// Configuration of the network adapter management
    /// </summary>
    public struct NamConfiguration
    {

        public bool IsNetworkAdapterManagementActive { get; set; }

        /// <summary>
        /// Handed to the awareness poller when management is switched on.
        /// </summary>
        public int NetworkAdapterAwarenessInterval { get; set; }

        public int NetworkAdapterManagerInterval { get; set; }

        public IEnumerable<INetworkAdapterSetting> KnownAdapters { get; set; }
        
    }
    
  
}
