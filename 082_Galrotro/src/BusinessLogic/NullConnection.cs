namespace Galrotro.BusinessLogic
{
    using Galrotro.Core.Contracts;
    using Galrotro.Core.Interfaces;
    using Galrotro.Data;

    /// <summary>
    /// Placeholder connection with fixed answers: name "NULL", Unknown status and connect reason,
    /// and IPv4v6 support.
    /// </summary>
    internal class NullConnection : Galrotro.Core.Interfaces.IConnection, Galrotro.Core.Contracts.IL2Connection
    {
        /// <summary>
        /// The same sample instance is returned on every read of Throughput.
        /// </summary>
        private ThroughputSample throughput = new ThroughputSample();

        public RankModuleType ModuleType => RankModuleType.SW_TECH_MOD_NULL;

        public string Name => "NULL";

        public bool IsValidObject => true;

        public Galrotro.Core.Contracts.ConnectionStatus Status => ConnectionStatus.Unknown;

        public ThroughputSample Throughput => this.throughput;

        public ConnectReason ConnectReason => ConnectReason.Unknown;

        public Galrotro.Base.Contracts.L0DisconnectReason DisconnectReason => Galrotro.Base.Contracts.L0DisconnectReason.MagicallyDisconnect;

        /// <summary>
        /// Handlers are stored in the private event cn, which nothing here raises, so subscribers
        /// are never called.
        /// </summary>
        public event System.Action<IConnection> Changed { add { this.cn += value; } remove { this.cn -= value; } }

        private event System.Action<IConnection> cn;

        public IPVersionSupport IPVersionSupport
        {
            get { return IPVersionSupport.IPv4v6; }

            // Assigned values are discarded; the getter always reports IPv4v6.
            set { }
        }
    }
}
