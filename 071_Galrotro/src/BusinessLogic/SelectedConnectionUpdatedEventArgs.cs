/*
 * Carries the connection that became selected to handlers of a selected-connection change; the
 * value is fixed at construction and exposed read-only.
 */
using System;
using Galrotro.Core.Contracts;

namespace Galrotro.BusinessLogic
{
    /// <summary>
    /// Selected connection changed event args
    /// </summary>
    internal class SelectedConnectionUpdatedEventArgs : EventArgs
    {
        private IConnection selectedConnection;

        internal SelectedConnectionUpdatedEventArgs(IConnection selectedConnection)
        {
            this.selectedConnection = selectedConnection; 
        }
        internal IConnection SelectedConnection
        {
            get
            {
                return selectedConnection;
            }
        }

        /// <summary>
        /// String representation of this object
        /// </summary>
        /// <returns></returns>
        public override String ToString()
        {
            // Calls ToString on the stored connection, so a null connection makes this throw.
            return "SelectedConnectionUpdatedEventArgs:SelectedConnection="+selectedConnection.ToString();
        }
    }
}
