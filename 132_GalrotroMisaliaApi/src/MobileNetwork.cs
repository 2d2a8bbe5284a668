/*
 * An immutable record of one mobile network: operator id, name, bearer and status.
 * Mobile.CurrentNetwork fills it from the backend's connection data.
 */
using Galrotro.MisaliaApi.Contracts;

namespace Galrotro.MisaliaApi
{
    public class MobileNetwork : IMobileNetwork
    {
        #region IMobileNetwork Members

        public int OperatorID { get; private set; }
        public string Name { get; private set; }
        public ConnectionType Bearer { get; private set; }
        public NetworkStatus Status { get; private set; }

        public void Select()
        {
        }

        #endregion

        /// <summary>
        /// Defaults mark an empty record: OperatorID int.MinValue, an empty name, bearer IP and
        /// status Exit.
        /// </summary>
        public MobileNetwork()
        {
            OperatorID = int.MinValue;
            Name = string.Empty;
            Bearer = ConnectionType.IP;
            Status = NetworkStatus.Exit;
        }
        public MobileNetwork(int operatorID, string name, ConnectionType connection, NetworkStatus status)
        {
            OperatorID = operatorID;
            Name = name;
            Bearer = connection;
            Status = status;
        }

        /// <summary>
        /// For operator 5, name "Net", bearer IP and status Current this gives "OpID=5 N=Net B=IP
        /// Status=Current".
        /// </summary>
        public override string ToString()
        {
            return string.Format("OpID={0} N={1} B={2} Status={3}", OperatorID.ToString(), Name, Bearer, Status);
        }
    }
}
