/*
 * Read-only description of one mobile network: carrier id, name, radio access technology and
 * network status, all set once by the internal constructor and stored as given.
 */
using Galrotro.DeviceAccess.Contracts;
using Galrotro.Data;


namespace Galrotro.DeviceAccess.Jalnetia
{
    internal class MobileNetworkDescription : IL1MobileNetworkDescription
    {
        internal MobileNetworkDescription(int carrierId, string name, 
			ConnectionType radioAccessTechnology, L1NetworkStatus status)
		{
		    this.CarrierId = carrierId;
		    this.Name = name;
		    this.RadioAccessTechnology = radioAccessTechnology;
		    this.Status = status;
		}
		
		
        public int CarrierId
        {
            get;
            private set;
        }

        public string Name
        {
            get;
            private set;
        }

        public ConnectionType RadioAccessTechnology
        {
            get;
            private set;
        }

        public L1NetworkStatus Status
        {
            get;
            private set;
        }

        /// <summary>
        /// Writes one bracketed line with CarrierId, Name, RadioAccessTechnology and Status in that
        /// order. The enums appear by name, and a null Name is written as empty.
        /// </summary>
        public override string ToString()
        {
            return string.Format(
                "[CarrierId={0};Name={1};RadioAccessTechnology={2};Status={3}]",
                CarrierId.ToString(), Name, this.RadioAccessTechnology.ToString(), 
                this.Status.ToString());
        }
    }
}
