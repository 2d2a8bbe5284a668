/*
 * Extends the connection-list arguments with a flag telling whether the change was an addition, so
 * one event delivers the updated list together with the kind of change. The list is passed to
 * WwanConnectionListEventArgs unchanged.
 */
using System.Collections.Generic;
using Galrotro.Core.Contracts;

namespace Galrotro.BusinessLogic
{
    /// <summary>
    /// Connection list changed event args
    /// </summary>
    internal class WwanConnectionsChangedEventArgs : WwanConnectionListEventArgs
    {
        #region Private membervariables

        /// <summary>
        /// False means the list changed for some reason other than an addition, as decided by
        /// whoever raises the event.
        /// </summary>
        private bool connectionAdded;

        #endregion

        #region Constructors

        /// <summary>
        /// List changed event argument constructor
        /// </summary>
        /// <param name="connections"></param>
        /// <param name="connectionAdded"></param>
        internal WwanConnectionsChangedEventArgs(List<IConnection> connections, bool connectionAdded)
            : base(connections)
        {
            this.connectionAdded = connectionAdded;
        }
        #endregion

        #region Public Properties

        public bool ConnectionAdded
        {
            get { return connectionAdded; }
        }

        #endregion
    }
}
