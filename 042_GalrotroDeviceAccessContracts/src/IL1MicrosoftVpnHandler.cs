/*
 * Contract for Windows VPN phonebook entries: list them, dial one with an owner window handle,
 * read status, count active connections and disconnect. The handler is disposable.
 */
using System;
using System.Collections.ObjectModel;
using System.Security.Permissions;

namespace Galrotro.DeviceAccess.Contracts
{
    public interface IL1MicrosoftVpnHandler : IDisposable
    {
        /// <summary>
        /// Like the attributed getters below, this demands unrestricted environment permission from
        /// the immediate caller only.
        /// </summary>
        [EnvironmentPermissionAttribute(SecurityAction.LinkDemand, Unrestricted = true)]
        int GetActiveVpnConnections();
        Boolean GetVpnConnectionStatus { [EnvironmentPermissionAttribute(SecurityAction.LinkDemand, Unrestricted = true)] get;}
        ReadOnlyCollection<String> PhonebookVpnEntries { [EnvironmentPermissionAttribute(SecurityAction.LinkDemand, Unrestricted = true)] get; }

        [EnvironmentPermissionAttribute(SecurityAction.LinkDemand, Unrestricted = true)]
        Boolean DialVpnEntry(String phonebookEntry, IntPtr hwndOwner);
        Boolean Disconnect();
    }
}
