/*
 * Holds the details of a failed connection attempt (disconnect reason, error code, bearer, roaming
 * flag, network id, location area and cell) and renders them as a single log line.
 */
using System.Text;

using Galrotro.Base.Contracts;
using Galrotro.Data;

namespace Galrotro.Core.Internals.MobileCore
{
    /// <summary>
    /// Every property has a private setter, so values are fixed once the constructor has run.
    /// </summary>
    internal class ConnectingFailedInfo
    {
        internal L0DisconnectReason Reason { get; private set; }
        internal string ErrorCode { get; private set; }
        internal ConnectionType Bearer { get; private set; }
        internal bool Roaming { get; private set; }
        internal int NetworkId { get; private set; }
        internal string Lac { get; private set; }
        internal string Cell { get; private set; }

        internal ConnectingFailedInfo(L0DisconnectReason reason, string errorCode, ConnectionType bearer, bool roaming, int networkId, string lac, string cell)
        {
            Reason = reason;
            ErrorCode = errorCode;
            Bearer = bearer;
            Roaming = roaming;
            NetworkId = networkId;
            Lac = lac;
            Cell = cell;
        }

        /// <summary>
        /// Gives a single line of the form "ConnectingFailedInfo: Reason=…; ErrorCode=…; …
        /// Cell=…;"; null strings append nothing after their label. The 80 is only the builder's
        /// initial capacity.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder(80);
            sb.Append("ConnectingFailedInfo");
            sb.Append(": Reason=").Append(Reason.ToString());
            sb.Append("; ErrorCode=").Append(ErrorCode);
            sb.Append("; Bearer=").Append(Bearer.ToString());
            sb.Append("; Roaming=").Append(Roaming.ToString());
            sb.Append("; NetworkId=").Append(NetworkId);
            sb.Append("; Lac=").Append(Lac);
            sb.Append("; Cell=").Append(Cell);
            sb.Append(";");
            return sb.ToString();
        }
    }
}
