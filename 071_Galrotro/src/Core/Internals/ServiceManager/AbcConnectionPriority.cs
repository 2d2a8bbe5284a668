/*
 * Describes one connection's place in the connection priority order. Besides the priority, it
 * holds flags for enabled, connect allowed and disconnect allowed. It can be built as a copy, from
 * explicit values, or from a bearer setting. Setting ConnectEnabled also pushes the value to a
 * WLAN connection's IsConnectAllowed. ToString renders a fixed-width diagnostic line.
 */
namespace Galrotro.Core.Internals.ServiceManager
{
    using System.Text;

    using Galrotro.Core.Contracts;
    using Galrotro.Core.Interfaces;
    using Galrotro.Platform;

    internal class AbcConnectionPriority
    {
        internal IConnection connection;
        internal int priority;
        internal bool isEnabled;
        private bool connectEnabled;
        internal bool disconnectEnabled;

        internal AbcConnectionPriority(AbcConnectionPriority inObj)
        {
            connection = inObj.connection;
            priority = inObj.priority;
            isEnabled = inObj.isEnabled;
            // The copy takes the connection reference itself, so the copy and the original point
            // at the same connection object.
            connectEnabled = inObj.ConnectEnabled;
            disconnectEnabled = inObj.disconnectEnabled;
        }

        internal AbcConnectionPriority(IConnection connection, int priority,
            bool connectEnabled, bool disconnectEnabled)
        {
            // Entries built from explicit values always start enabled, whatever the connect and
            // disconnect flags are.
            this.connection = connection;
            this.priority = priority;
            this.isEnabled = true;
            this.connectEnabled = connectEnabled;
            this.disconnectEnabled = disconnectEnabled;
        }

        internal AbcConnectionPriority(AbcBearerSetting bearerSetting)
        {
            // Bearer-based entries have no connection yet. Their connect and disconnect flags
            // simply follow isEnabled, so a disabled bearer gets false, false.
            connection = null;
            priority = bearerSetting.priority;
            isEnabled = bearerSetting.isEnabled;

            if (isEnabled)
            {
                connectEnabled = true;
                disconnectEnabled = true;
            }
            else
            {
                connectEnabled = false;
                disconnectEnabled = false;
            }
        }

        /// <summary>
        /// The constructors assign the field directly, so a WLAN connection's IsConnectAllowed is
        /// updated only when this property is assigned later.
        /// </summary>
        internal bool ConnectEnabled
        {
            get
            {
                return connectEnabled;
            }
            set
            {
                connectEnabled = value;

                // A null connection or a non-WLAN connection makes the 'is' test false, and only
                // the field changes.
                if (connection is IWlanConnection)
                {
                    (connection as IWlanConnection).IsConnectAllowed = value;
                }
            }
        }

        public override string ToString()
        {
            // 240 is only the initial capacity; the builder grows if the line is longer.
            StringBuilder builder = new StringBuilder(240);

            builder.Append("AbcConnectionPriority =>");

            if (connection != null)
            {
                // {0,-23} left-aligns the name in 23 characters padded with spaces, and longer
                // names are not cut. The null branch uses a width of 13.
                builder.AppendFormat(" connection: {0,-23};", connection.Name);
                builder.AppendFormat("({0,-11});", connection.Status);
            }
            else
            {
                builder.AppendFormat(" connection: {0,-13};", "null");
            }
                
            builder.AppendFormat(" priority: {0}", priority.ToString());
            builder.AppendFormat(" isEnabled: {0,-5}", isEnabled.ToString());
            builder.AppendFormat(" connectEnabled: {0,-5}",connectEnabled.ToString());
            builder.AppendFormat(" disconnectEnabled: {0,-5}", disconnectEnabled.ToString());

            return builder.ToString();
        }
    }
}
