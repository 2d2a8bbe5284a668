/*
 * Declares delegate types for callbacks that receive a list of Wlan or Wwan connections when they
 * change.
 */
using System;
using System.Collections.Generic;

namespace Galrotro.Core.Contracts
{
    [CLSCompliant(false)]
    public static class AbcDelegates
    {
        public delegate void WlanConnectionsChangedDelegate(List<IConnection> wlanConnections);
        public delegate void WwanConnectionsChangedDelegate(List<IConnection> wwanConnections);
    }
}
