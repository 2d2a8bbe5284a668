namespace Galrotro.MbbManagement
{
    /// <summary>
    /// The network interface of a device as Windows sees it.
    /// </summary>
    public interface IMbbNetwork
    {
        /// <summary> Index of the network interface, 0 when it was not found. </summary>
        uint InterfaceIndex { get; }

        /// <summary> Description of the network interface. </summary>
        string Description { get; }

        /// <summary> Bytes sent since the counters were last reset. </summary>
        long SentBytes { get; }

        /// <summary> Bytes received since the counters were last reset. </summary>
        long ReceivedBytes { get; }

        /// <summary> Starts the traffic counters of the interface again from zero. </summary>
        void Reset();
    }
}
