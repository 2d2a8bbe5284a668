/*
 * Implements both connection interfaces with fixed answers: no module type, the name NULL, a valid
 * object, unknown status, unknown connect cause and a fixed disconnect reason. Nothing it reports
 * ever changes.
 */
namespace Galrotro.BusinessLogic
{
    using Galrotro.Core.Contracts;
    using Galrotro.Core.Interfaces;
    using Galrotro.Data;
    using Galrotro.DeviceAccess.Contracts;
    using ConnectReason = Galrotro.Core.Interfaces.ConnectReason;
    using IConnection = Galrotro.Core.Interfaces.IConnection;

    internal class NullConnection : Galrotro.Core.Interfaces.IConnection, Galrotro.Core.Contracts.IL2Connection
    {
        /// <summary>
        /// Created once per instance and returned as-is by Throughput; nothing here updates it.
        /// </summary>
        private ThroughputSample throughput = new ThroughputSample();

        public RankModuleType ModuleType => RankModuleType.None;

        public string Name => "NULL";

        public bool IsValidObject => true;

        public ConnectionStatus Status => ConnectionStatus.Unknown;

        public ThroughputSample Throughput => this.throughput;

        public ConnectReason ConnectReason => ConnectReason.UnknownCause;

        public Galrotro.Base.Contracts.L0DisconnectReason DisconnectReason => Galrotro.Base.Contracts.L0DisconnectReason.MagicallyDisconnect;

        /// <summary>
        /// Handlers are stored in the private event changed, which nothing here raises, so subscribers
        /// are never called.
        /// </summary>
        public event System.Action<IConnection> Changed { add { this.changed += value; } remove { this.changed -= value; } }

        private event System.Action<IConnection> changed;

        public IPVersionSupport IPVersionSupport
        {
            get { return IPVersionSupport.IPv4IPv6; }

            // The assigned value is discarded, so the getter still reports IPv4IPv6 afterwards.
            set { }
        }
    }
}
