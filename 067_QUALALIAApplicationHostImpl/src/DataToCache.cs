/*
 * Holds a service type, its connection data and a mobile state together; all three are set only by
 * the constructor.
 */
using Galrotro.Data;

namespace QUALALIA.ApplicationHost.Impl
{
    internal class DataToCache
    {
        internal ServiceType DataServiceType
        { get; private set; }
        internal ConnectionData Data
        { get; private set; }
        internal State MobileState
        { get; private set; }
        
        public DataToCache(ServiceType dataServiceType, ConnectionData data, State mobileState)
        {
            DataServiceType = dataServiceType;
            Data = data;
            MobileState = mobileState;
        }
    }
}
