/*
 * Holds the parameter set for the device access factory; its one property carries the network
 * adapter management settings.
 */
using System.Xml.Serialization;

using Galrotro.Base.Contracts;


namespace Galrotro.DeviceAccess.Factory
{
    /// <summary>
    /// Contains all parameterization data
    /// </summary>
    public struct DeviceAccessConfiguration
    {


        public NamConfiguration NetworkAdapterManagementConfiguration { get; set; }
        


    }
    
    
    
    
}
