using Galrotro.Base.Contracts;

namespace Galrotro.Base.CppInternals.Rasapi32Dll
{
    /// <summary>
    /// Plain holder for connection statistics. All counters are 32-bit signed, so large transfer
    /// totals beyond int.MaxValue cannot be represented here.
    /// </summary>
    internal class Win32RasStats : IWin32RasStats
    {
        #region Members

        private int bytesXmited;
        private int bytesRcved;
        private int connectDuration;

        #endregion

        #region Interface - IWin32RasStats

        public virtual int BytesXmited
        {
            get { return bytesXmited; }
            set { bytesXmited = value; }
        }

        public virtual int BytesRcved
        {
            get { return bytesRcved; }
            set { bytesRcved = value; }
        }

        public virtual int ConnectDuration
        {
            get { return connectDuration; }
            set { connectDuration = value; }
        }

        #endregion
    }
}
