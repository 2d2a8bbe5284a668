/*
 * This is a mutable value holder for one network as described through IL1NetworkDescription. The
 * constructor sets its name, radio access technology, carrier ID and status. Each property reads
 * and writes one backing field, and ToString joins the four values into one line.
 */
using Galrotro.Base.Contracts;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.Data;
namespace Galrotro.DeviceAccess.Jalnetia
{
    internal class NetworkDescription : IL1NetworkDescription
    {
        private string name;

        private ConnectionType radioAccessTechnology;
        private string carrierId;
        private NetworkStatus status;

        public NetworkDescription(string name, ConnectionType rat, string cid, NetworkStatus stat)
        {
            this.name = name;
            this.radioAccessTechnology = rat;
            this.carrierId = cid;
            this.status = stat;
        }

        public override string ToString()
        {
            // The output looks like "name;RAT=x;CarrierId=y;Status=z". Because C# string
            // concatenation treats null as empty, a null name or carrier ID leaves that segment
            // blank instead of throwing.
            return this.name + ";RAT=" + this.radioAccessTechnology.ToString() + ";CarrierId=" + this.carrierId + ";Status=" + this.status.ToString();

        }

        #region IL1 NetworkDescription Members

        public string Name { get { return name; } set { name = value; } }
        public Galrotro.Data.ConnectionType RadioAccessTechnology { get { return radioAccessTechnology; } set { radioAccessTechnology = value; } }
        public string CarrierId { get { return carrierId; } set { carrierId = value; } }
        public Galrotro.Data.NetworkStatus Status { get { return status; } set { status = value; } }

        #endregion
    }
}
