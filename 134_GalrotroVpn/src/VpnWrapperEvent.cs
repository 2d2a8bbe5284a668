/*
 * Declares the handler signature for wrapper events carrying VpnMessageArgs.
 */
using Galrotro.Core.Contracts;

namespace Galrotro.Vpn
{
    internal delegate void VpnWrapperEvent(object sender, VpnMessageArgs args);
}
