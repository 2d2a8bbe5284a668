/*
 * Holds a connection handle and entry name behind IWin32Rasconn. The setters are internal, so only
 * this assembly fills them.
 */
using System;
using Galrotro.Base.Contracts;

namespace Galrotro.DeviceAccess.Internals.RasDeviceAccess
{
    internal class RasConnection : IWin32Rasconn
    {
        #region Interface IWin32Rasconn

        public IntPtr Handle { get; internal set; }
        public string EntryName { get; internal set; }

        #endregion

        #region Constructor

        internal RasConnection()
        {
        }

        /// <summary>
        /// Copies both values; a null argument throws before either one is set.
        /// </summary>
        internal RasConnection(IWin32Rasconn oldConnection)
        {
            Handle = oldConnection.Handle;
            EntryName = oldConnection.EntryName;
        }

        #endregion
    }
}
