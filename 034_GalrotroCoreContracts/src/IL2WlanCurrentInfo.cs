/*
 * Status snapshot: three negative flags for connection, interface and profile, plus a
 * ConnectionStatus value.
 */
using Galrotro.DeviceAccess.Contracts;

namespace Galrotro.Core.Contracts
{
    public interface IL2WlanCurrentInfo
    {
        #region properties

        bool NoConnection { get; }

        bool NoInterface { get; }

        bool NoProfile { get; }

        ConnectionStatus Status { get; }

        #endregion
    }
}
