/*
 * Declares read-only access to mobile connection state; implementers only expose both values.
 */
using Galrotro.DeviceAccess.Contracts;


namespace Galrotro.Core.Interfaces
{
    internal interface IMobileConState
    {
        L1MobileConState CurrentalvoZoConState { get; }
        bool FirstNwAvailableRecd { get; }

    }
}
