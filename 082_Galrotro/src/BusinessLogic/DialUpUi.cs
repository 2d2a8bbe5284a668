/*
 * Process-wide singleton that forwards dial-up requests to a dial-up service assigned after
 * creation through DialUpService, and reports failure while none is assigned.
 */
using Galrotro.Core.Contracts;
using Galrotro.Core.Interfaces;


namespace Galrotro.BusinessLogic
{
    /// <summary>
    /// Implementation of the IDialUpUi interface.
    /// </summary>
    internal class DialUpUi : IDialUpUi
    {
        private static readonly object singletonLock = new object();

        private static DialUpUi instance = null;

        internal ICoreDialUpService DialUpService { get; set; }

        /// <summary>
        /// Creates the single instance under a lock on the first call; every later call returns
        /// that same object.
        /// </summary>
        internal static DialUpUi GetObject()
        {
            lock (singletonLock)
            {
                if (instance == null)
                {
                    instance = new DialUpUi();
                }
            }

            return instance;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        private DialUpUi()
        {
        }

        #region IDialUpUi Members

        /// <summary>
        /// Returns false without trying while DialUpService is null; otherwise the service's result
        /// is returned unchanged.
        /// </summary>
        public bool ConnectDialUp(string entryName)
        {
            if (DialUpService == null)
            {
                return false;
            }

            return DialUpService.ConnectDialUp(entryName);
        }


        #endregion
    }
}
