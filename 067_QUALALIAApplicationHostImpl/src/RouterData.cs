using Galrotro.Data;

namespace QUALALIA.ApplicationHost.Impl
{
    /// <summary>
    /// Connection data that a mobile router reports while no modem is plugged in. Nothing in the
    /// tree reads such a router, so it holds no data and the mobile service shows the modem's state.
    /// </summary>
    internal class RouterData
    {
        internal bool HasData { get { return RcData != null; } }

        internal bool IsAustralia { get; private set; }

        internal ConnectionData RcData { get; private set; }
    }
}
