/*
 * Event arguments that hand a whole list of connections to handlers. The list reference passed in
 * is stored and returned as is, so the raiser and the handlers share one List instance and see
 * each other's changes.
 */
using System.Collections.Generic;
using Galrotro.Core.Contracts;

namespace Galrotro.BusinessLogic
{
    /// <summary>
    /// ConnectionList Event Arguments
    /// </summary>
    internal class WwanConnectionListEventArgs : WwanEventArgs
    {
        #region Private Member Variables

        private List<IConnection> connections;

        #endregion

        #region Constructors
        
        /// <summary>
        /// ConnectionList event argument constructor
        /// </summary>
        /// <param name="connections"></param>
        internal WwanConnectionListEventArgs(List<IConnection> connections)
        {
            this.connections = connections;
        }
        #endregion

        #region Public Properties

        public List<IConnection> Connections
        {
            get { return connections; }
        }
        #endregion
    }

}
