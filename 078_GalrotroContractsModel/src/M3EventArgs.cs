/*
 * Event data carrying one connection services object, set once when the event args are built.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Galrotro.Data;

namespace Galrotro.Contracts.Model
{
    public class M3EventArgs : EventArgs
    {
        public IConnectionServices Connection { get; private set; }

        /// <summary>
        /// Stores the given connection as is; a null argument is not rejected.
        /// </summary>
        public M3EventArgs(IConnectionServices connection)
        {
            Connection = connection;
        }
    }
}
