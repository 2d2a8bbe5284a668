/*
 * Reports a mobile broadband device's connection state and byte counters through the Jalnetia
 * connection contract. The constructor starts a one-second timer. On each tick, if the object is
 * not disposed and State reads as Connected, it reads the sent and received byte counts. It raises
 * OnDataTransferred only when either count differs from the last pair it reported. The State,
 * DataUpload and DataDownload getters translate the device's values, falling back to Disconnected
 * or 0 when the device is missing or a read throws. Dispose stops and releases the timer, and the
 * disposed flag makes later ticks return early.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using Galrotro.Jalnetia.Contracts;
using MbnHelper;

namespace Galrotro.Jalnetia.Mbnsdk
{
    internal class JalnetiaConnection : IJalnetiaConnection, IDisposable
    {
        readonly MbbDevice m_mbbDevice;
        /// <summary>
        /// Static counter shared by every instance; each constructor increments it before copying
        /// it, so the first instance gets 1001, the next 1002.
        /// </summary>
        private static int dcobjId = 1000;
        Timer m_TimerNetwork = null;
        TimerCallback tmrCallback = null;
        bool m_disposed = false;
        /// <summary>
        /// Last byte counts passed to OnDataTransferred; starting at 0 means the first connected
        /// tick with any nonzero count raises the event.
        /// </summary>
        long m_lastReceivedBytes = 0;
        long m_lastSentBytes = 0;
        public int DcObjId;
        /// <summary>
        /// Occurs when data is transferred on the active connection.
        /// Keeps track of data used in the connection.
        /// </summary>
        public event JalnetiaActionWithTicks<ulong, ulong> OnDataTransferred;
        /// <summary>
        /// Occurs when connection state changes by the modem 
        /// </summary>
        public event JalnetiaActionWithTicks<JalnetiaConnectionState> OnStateChange;

        /// <summary>
        /// Constructor to initialize the instance
        /// </summary>
        internal JalnetiaConnection(MbbDevice mbbDevice)
        {
            dcobjId++;
            DcObjId = dcobjId;
            JalnetiaLogger.Log(TraceLevel.Info, "CTOR DcObjId={0}", DcObjId);
            m_mbbDevice = mbbDevice;
            this.tmrCallback = new TimerCallback(TimerNetwork_Tick);
            this.m_TimerNetwork = new Timer(this.tmrCallback);
            // A due time of 0 runs the first tick at once, then every 1000 ms on a timer thread,
            // so ticks can start before the constructor's caller subscribes.
            this.m_TimerNetwork.Change(0, 1000); // start in 0ms, repeat the timer every 1000ms

        }

        public JalnetiaConnectionState State
        {
            get
            {
                try
                {
                    if (m_mbbDevice != null &&
                        m_mbbDevice.Connection != null &&
                        m_mbbDevice.Connection.IsValid)
                    {
                        // Only these four activation states are mapped; any other value falls
                        // through to Disconnected below.
                        switch (m_mbbDevice.Connection.State)
                        {
                            case MbnApiActivationState.Activated:
                                return JalnetiaConnectionState.Connected;
                            case MbnApiActivationState.Activating:
                                return JalnetiaConnectionState.Connecting;
                            case MbnApiActivationState.Deactivated:
                                return JalnetiaConnectionState.Disconnected;
                            case MbnApiActivationState.Deactivating:
                                return JalnetiaConnectionState.Disconnecting;
                        }
                    }
                    // A missing device, a missing or invalid connection, or an unmapped state all
                    // report Disconnected, as does any exception below.
                    return JalnetiaConnectionState.Disconnected;
                }
                catch (Exception ex)
                {
                    JalnetiaLogger.Log(TraceLevel.Error, ex.ToString());
                    return JalnetiaConnectionState.Disconnected;
                }
            }
        }

        public ulong DataUpload
        {
            get
            {
                try
                {
                    // Math.Max clamps a negative counter to 0 before the unsigned cast, so -1
                    // reports 0 instead of wrapping to 18446744073709551615.
                    return m_mbbDevice != null ? (UInt64)Math.Max(0L, m_mbbDevice.GetNetwork().SentBytes) : 0;
                }
                catch (Exception ex)
                {
                    JalnetiaLogger.Log(TraceLevel.Error, ex.ToString());
                    return 0;
                }
            }
        }

        public ulong DataDownload
        {
            get
            {
                try
                {
                    return m_mbbDevice != null ? (UInt64)Math.Max(0L, m_mbbDevice.GetNetwork().ReceivedBytes) : 0;
                }
                catch (Exception ex)
                {
                    JalnetiaLogger.Log(TraceLevel.Error, ex.ToString());
                    return 0;
                }
            }
        }

        internal void FireOnStateChange()
        {
            JalnetiaLogger.Log(TraceLevel.Info, string.Format("JALNETIA OUT: OnStateChange {0}", this.State.ToString()));
            // Subscribers receive the current State plus a tick count taken at the moment of
            // firing.
            DelegateHandler.AsyncInvoke(OnStateChange, State, JalnetiaTickCount.TickCount);
        }

        private void FireOnDataTransferred()
        {
            // Guards direct calls as well as timer ticks after Dispose.
            if (m_disposed || m_mbbDevice == null)
            {
                return;
            }

            try
            {
                if (State == JalnetiaConnectionState.Connected)
                {
                    long receivedBytes = m_mbbDevice.GetNetwork().ReceivedBytes;
                    long sentBytes = m_mbbDevice.GetNetwork().SentBytes;
                    // A negative count on either side skips this tick and leaves the stored last
                    // values unchanged, so the next valid read is compared against the older pair.
                    if (sentBytes >= 0 && receivedBytes >= 0)
                    {
                        // Example: the last report was sent=500, recd=200; now sent=500, recd=250,
                        // so the event fires with (500, 250) as (sent, received) and those become
                        // the new last values.
                        if (sentBytes != m_lastSentBytes || receivedBytes != m_lastReceivedBytes)
                        {
                            JalnetiaLogger.Log(TraceLevel.Info, "JALNETIA OUT:OnDataTransferred:sent={0},recd={1}, ObjId={2}, DcObjId={3}",
                                (sentBytes).ToString(), (receivedBytes).ToString(), m_mbbDevice.GetNetwork().ObjId, DcObjId);
                            DelegateHandler.AsyncInvoke(OnDataTransferred, (UInt64)sentBytes, (UInt64)receivedBytes, JalnetiaTickCount.TickCount);
                            m_lastReceivedBytes = receivedBytes;
                            m_lastSentBytes = sentBytes;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.GetBaseException();
            }
        }

        private void TimerNetwork_Tick(object state)
        {
            try
            {
                if (m_disposed == false)
                {
                    // State is read here and again inside FireOnDataTransferred, so both reads
                    // must return Connected before the counters are read.
                    if (State == JalnetiaConnectionState.Connected)
                    {
                        FireOnDataTransferred();
                    }
                }

            }
            catch (Exception ex)
            {
                JalnetiaLogger.Log(TraceLevel.Error, ex.ToString());
            }
        }

        public void Dispose()
        {
            if (!m_disposed)
            {
                // Change(-1, -1) disables the timer before it is disposed. The flag is set last,
                // and a second Dispose call does nothing.
                m_TimerNetwork.Change(-1, -1);
                m_TimerNetwork.Dispose();
                m_TimerNetwork = null;
                tmrCallback = null;
                m_disposed = true;
            }
        }
    }
}
