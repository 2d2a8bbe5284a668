/*
 * Requests an IPv6 change and reports the outcome through Ipv6StatusChanged with
 * Ipv6StatusChangedEventArgs.
 */
using System;

namespace Galrotro.Core.Contracts
{
    public interface IL2NicData
    {
        #region methods

        void ChangeIpv6InWindows(bool change);

        #endregion

        #region events

        event EventHandler<Ipv6StatusChangedEventArgs> Ipv6StatusChanged;

        #endregion
    }
}
