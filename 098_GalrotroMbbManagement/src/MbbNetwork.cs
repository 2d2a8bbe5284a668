/*
 * Finds the operating system's network interface whose Id equals the device id. Each
 * ReadInformation call copies that interface's description and IPv4 byte counters into fields.
 * SentBytes and ReceivedBytes report those counters relative to a base captured after the last
 * Reset, so traffic can be counted per session. IsObsolete gates the interface search: it starts
 * true and is cleared once a match is found.
 */
using System;
using System.Net.NetworkInformation;
using System.Text;

namespace Galrotro.MbbManagement
{
    /// <summary>
    /// The Windows network interface of a device (its id is the device id) and its traffic
    /// counters. The interface is looked up again only while the object is marked obsolete.
    /// </summary>
    internal class MbbNetwork : IMbbNetwork
    {
        /// <summary>
        /// Kept between calls and replaced only while IsObsolete is set.
        /// </summary>
        private NetworkInterface m_Network;
        private string m_Description = string.Empty;
        private long m_BytesSent;
        private long m_BytesReceived;
        /// <summary>
        /// Raw counter value at the first nonzero reading after a reset; it is subtracted from the
        /// raw counters.
        /// </summary>
        private long m_BytesSentOffset;
        private long m_BytesReceivedOffset;
        /// <summary>
        /// Starting true makes the first nonzero reading the base.
        /// </summary>
        private bool m_BytesSentReset = true;
        private bool m_BytesReceivedReset = true;

        public MbbNetwork()
        {
            this.IsObsolete = true;
        }

        internal void ReadInformation(string deviceId)
        {
            // A missing match leaves IsObsolete true and any earlier interface in place, so the
            // next call searches again.
            if (this.m_Network == null || this.IsObsolete)
            {
                foreach (NetworkInterface networkInterface in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (networkInterface.Id == deviceId)
                    {
                        this.IsObsolete = false;
                        this.m_Network = networkInterface;
                        break;
                    }
                }
            }

            if (this.m_Network != null)
            {
                // Without an interface, the description and counters keep their previous values.
                this.m_Description = this.m_Network.Description;
                // Counters are read only here, so the byte properties show the values from the
                // last ReadInformation call.
                IPv4InterfaceStatistics statistics = this.m_Network.GetIPv4Statistics();
                this.m_BytesSent = statistics.BytesSent;
                this.m_BytesReceived = statistics.BytesReceived;
            }
        }

        /// <summary> Set when a connection event may have changed the interface. </summary>
        public bool IsObsolete { get; internal set; }

        public string Description
        {
            get { return this.m_Description; }
        }

        public uint InterfaceIndex
        {
            get
            {
                if (this.m_Network != null)
                {
                    return (uint)this.m_Network.GetIPProperties().GetIPv4Properties().Index;
                }

                // 0 when no interface has been found yet.
                return 0;
            }
        }

        /// <summary>
        /// The first reading after a reset becomes the base the count starts from.
        /// </summary>
        public long SentBytes
        {
            get
            {
                // The base is taken when the property is read, not when Reset is called. Example:
                // after a Reset, a reading of 5000 becomes the base and gives 0, and a later 7500
                // gives 2500. A zero counter takes no base, so the first nonzero value does.
                if (this.m_BytesSentReset && this.m_BytesSent > 0)
                {
                    this.m_BytesSentOffset = this.m_BytesSent;
                    this.m_BytesSentReset = false;
                }

                return this.m_BytesSent - this.m_BytesSentOffset;
            }
        }

        public long ReceivedBytes
        {
            get
            {
                if (this.m_BytesReceivedReset && this.m_BytesReceived > 0)
                {
                    this.m_BytesReceivedOffset = this.m_BytesReceived;
                    this.m_BytesReceivedReset = false;
                }

                return this.m_BytesReceived - this.m_BytesReceivedOffset;
            }
        }

        public void Reset()
        {
            // Only flags are set; each offset changes on the next read of its property.
            this.m_BytesSentReset = true;
            this.m_BytesReceivedReset = true;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(String.Format("Description: {0}", this.Description));
            sb.Append(String.Format(" | InterfaceIndex: {0}", this.InterfaceIndex));
            // These reads can take the base after a Reset, just as any other read of the
            // properties does.
            sb.Append(String.Format(" | BytesSent: {0}", this.SentBytes));
            sb.Append(String.Format(" | BytesReceived: {0}", this.ReceivedBytes));
            sb.Append(String.Format(" | IsObsolete: {0}", this.IsObsolete));
            return sb.ToString();
        }
    }
}
