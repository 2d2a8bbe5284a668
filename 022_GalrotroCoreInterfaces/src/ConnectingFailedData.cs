using System.Text;

using Galrotro.Data;

namespace Galrotro.Core.Interfaces
{
    /// <summary>
    /// Represents additional data for connection failure event
    /// </summary>
    internal class ConnectingFailedData
    {
        /// <summary>
        /// Gets a reason of Disconnection
        /// </summary>
        public DisconnectReason Reason { get; private set; }

        /// <summary>
        /// Gets an error code which was happend - it is not defined if it is from MobileCore or from application itself
        /// </summary>
        public string ErrorCode { get; private set; }

        /// <summary>
        /// Gets a type of bearer - CS or PS
        /// </summary>
        public ConnectionType Bearer { get; private set; }

        /// <summary>
        /// Gets a state if phone is in roaming
        /// </summary>
        public bool Roaming { get; private set; }

        /// <summary>
        /// Gets a network id
        /// </summary>        
        public int NetworkId { get; private set; }

        /// <summary>
        /// Gets a Location Area Code        
        /// </summary>
        public string Lac { get; private set; }

        /// <summary>
        /// Gets a Cell (ID)        
        /// </summary>
        public string Cell { get; private set; }        

        /// <summary>
        /// Creates new instance of ConnectingFailedData
        /// </summary>
        /// <param name="reason">Reason of Disconnection</param>
        /// <param name="errorCode">An error code which was happend</param>
        /// <param name="bearer">A type of bearer - CS or PS</param>
        /// <param name="roaming">A state if phone is in roaming</param>
        /// <param name="networkId">Network id</param>
        /// <param name="lac">Location Area Code</param>
        /// <param name="cell">Cell (ID)</param>
        public ConnectingFailedData(DisconnectReason reason, string errorCode, ConnectionType bearer, bool roaming, int networkId,
            string lac, string cell)
        {
            // All values are stored as given with no checks; null strings and any NetworkId are
            // accepted, and the private setters keep the instance fixed after construction.
            this.Reason = reason;
            this.ErrorCode = errorCode;
            this.Bearer = bearer;
            this.Roaming = roaming;
            
            this.NetworkId = networkId;
            this.Lac = lac;
            this.Cell = cell;
        }

        /// <summary>
        /// Converts ConnectingFailedData to a string representation
        /// </summary>
        /// <returns>String representation of ConnectingFailedData</returns>
        public override string ToString()
        {
            // Initial capacity of 80 is only a starting size; the builder grows if the seven
            // fields make the text longer, so the value affects allocations only, never output.
            StringBuilder builder = new StringBuilder(80);
            builder.Append("ConnectingFailedData");

            // Fields are written in a fixed order as "Name=value;" pairs, so anything parsing
            // these log lines depends on this order and these names.
            builder.Append(": DisconnectReason=").Append(Reason.ToString());
            // A null ErrorCode, Lac or Cell appends nothing, leaving an empty value such as
            // "ErrorCode=;" rather than throwing.
            builder.Append("; ErrorCode=").Append(ErrorCode);
            builder.Append("; Bearer=").Append(Bearer.ToString());
            builder.Append("; Roaming=").Append(Roaming.ToString());
            // NetworkId is an int and is appended through the int overload, so no ToString call is
            // needed here unlike the enum and bool fields.
            builder.Append("; NetworkId=").Append(NetworkId);
            builder.Append("; Lac=").Append(Lac);
            builder.Append("; Cell=").Append(Cell);
            // The trailing semicolon closes the last pair, so every field, including Cell, ends
            // with ";".
            builder.Append(";");

            return builder.ToString();
        }
    }
}
