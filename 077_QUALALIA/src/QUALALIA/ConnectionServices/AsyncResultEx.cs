using System;

namespace QUALALIA.ConnectionServices
{
    #region IAsyncResultEx

    /// <summary>
    /// Interface type for Asynchronous methods.
    /// If the asynchronous method has a callback, the callback method uses this interface as the input.
    /// </summary>
    public interface IAsyncResultEx : IAsyncResult
    {
        /// <summary>
        /// Lets the caller abort the pending asynchronous operation before it completes.
        /// </summary>
        void  Cancel();
    }

    /// <summary>
    /// Delegate for Asynchronous callback function.
    /// </summary>
    public delegate void AsyncCallbackEx(IAsyncResultEx ar);

    #endregion IAsyncResultEx
}
