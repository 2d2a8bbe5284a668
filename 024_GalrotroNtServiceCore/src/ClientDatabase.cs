/*
 * Keeps the list of connected clients and finds them by process id or by domain and user. None of
 * the list methods lock on their own: callers bracket them with Lock and Unlock, which enter and
 * leave the monitor of the list itself. The static CurrentDatabase holds the shared instance.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading;

namespace Galrotro.NtService.Core
{
    internal class ClientDatabase
    {
        private List<Client> clients;

        internal static ClientDatabase CurrentDatabase { get; set; }

        internal ClientDatabase()
        {
            this.clients = new List<Client>();
        }

        /// <summary>
        /// Must be paired with Unlock on the same thread. Monitor is reentrant, so nested Lock
        /// calls need as many Unlock calls.
        /// </summary>
        internal void Lock()
        {
            Monitor.Enter(this.clients);
        }

        internal void Unlock()
        {
            Monitor.Exit(this.clients);
        }

        /// <summary>
        /// Invalid clients are dropped silently. No duplicate check is made, so the same client can
        /// be listed twice.
        /// </summary>
        internal void AddClient(Client client)
        {
            if ((null == client) || string.IsNullOrEmpty(client.Domain) || string.IsNullOrEmpty(client.User))
            {
                return;
            }

            this.clients.Add(client);
        }

        internal void RemoveClient(Client client)
        {
            if (null == client)
            {
                return;
            }

            this.clients.Remove(client);
        }

        /// <summary>
        /// Returns the first match in insertion order. On a miss the out value stays null.
        /// </summary>
        internal bool GetClient(int processId, out Client client)
        {
            client = null;

            foreach (Client c in this.clients)
            {
                if (c.ProcessId == processId)
                {
                    client = c;
                    return true;
                }
            }

            return false;
        }

        internal bool GetClient(string domain, string user, out Client client)
        {
            client = null;

            if (string.IsNullOrEmpty(domain) || string.IsNullOrEmpty(user))
            {
                return false;
            }

            foreach (Client c in this.clients)
            {
                if ((c.Domain == domain) && (c.User == user))
                {
                    client = c;
                    return true;
                }
            }

            return false;
        }
    }
}
