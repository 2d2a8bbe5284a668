using System;
using System.Runtime.InteropServices;

namespace Galrotro.Data
{
    #region QualaliaM3Event

    /// <summary>
    /// Enumeration of available events for Galrotro Mobile Connect M3.
    /// </summary>
    [ComVisible( false ), Serializable]
    public enum QualaliaM3Event
    {
        /// <summary>
        /// No events occured.
        /// </summary>
        None = 0,
        /// <summary>
        /// The PppConnect event occured.
        /// <para>
        /// This event is raised when a connection attempt completes, 
        /// e.g. immediately after a connect command returned OK.
        /// </para>
        /// </summary>
        PppConnect = 1
    }
	#endregion
}
