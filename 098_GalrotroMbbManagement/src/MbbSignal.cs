using MbnApi;

namespace Galrotro.MbbManagement
{
    /// <summary>
    /// Signal strength and signal error of a device as last read.
    /// </summary>
    internal class MbbSignal : IMbbSignal
    {
        private int m_SignalStrength;

        internal void SetSignal(IMbnSignal signal)
        {
            this.m_SignalStrength = (int)signal.GetSignalStrength();
            this.SignalError = signal.GetSignalError();
        }

        public uint SignalError { get; private set; }

        public int GetSignalStrength()
        {
            return this.m_SignalStrength;
        }
    }
}
