namespace Galrotro.BusinessLogic
{
    using System;

    using Galrotro.Common;
    using Galrotro.Core.Contracts;
    using Galrotro.Core.Interfaces;
    using Galrotro.Data;
    using Galrotro.DataAccessor;
    using Galrotro.Platform;

    /// <summary>
    /// This class is used as an interface between the Winform and the rest of the application.
    /// </summary>
    internal class DialUpUi : IDialUpUi
    {
        #region Private Fields (2) 

        /// <summary>
        /// The singleton sync object.
        /// </summary>
        private static readonly object singletonLock = new object();

        /// <summary>
        /// Represents the single instance of this class. It's null as long as no access has been done.
        /// </summary>
        private static DialUpUi instance = null;

        #endregion Private Fields 

        #region Public Events (1) 

        /// <summary>
        /// Fires if the progress bar view has to be closed.
        /// </summary>
        public event EventHandler<GenericEventArgs<ProgressbarType>> ProgressBarWindowClosing;

        #endregion Public Events 

        #region Properties (1) 

        /// <summary>
        /// Gets or sets the dial up service.
        /// </summary>
        /// <value>The dial up service.</value>
        internal ICoreDialUpService DialUpService
        {
            get;
            set;
        }

        #endregion Properties 

        #region Public Methods and Operators 

        /// <summary>
        /// Connects to dial up.
        /// </summary>
        /// <param name="entryName">The entry name.</param>
        /// <returns><c>true</c> if dial up is connected, otherwise <c>false</c>.</returns>
        public bool ConnectDialUp(string entryName)
        {
            // Without an attached service the call reports not connected instead of throwing.
            return this.DialUpService == null ? false : this.DialUpService.ConnectDialUp(entryName);
        }

        /// <summary>
        /// Notifies the progress bar window closing.
        /// </summary>
        public void NotifyProgressBarWindowClosing(ProgressbarType type)
        {
            // Copying the delegate first keeps a handler that unsubscribes between the null check
            // and the call from causing a NullReferenceException.
            EventHandler<GenericEventArgs<ProgressbarType>> copy = this.ProgressBarWindowClosing;
            if (copy != null)
            {
                copy(this, new GenericEventArgs<ProgressbarType>(type));
            }
        }

        #endregion Public Methods and Operators 

        #region Methods (2) 

        // Private Methods (1) 

        /// <summary>
        /// Hide constructor of <see cref="DialUpUi"/> class because it's singleton.
        /// </summary>
        private DialUpUi()
        {
        }

        // Internal Methods (1) 

        /// <summary>
        /// Gets the single instance of this class, creating it on first access.
        /// </summary>
        /// <returns>The part of the object.</returns>
        internal static DialUpUi GetObject()
        {
            // The lock makes creation atomic, so concurrent first callers all receive the same
            // instance.
            lock (DialUpUi.singletonLock)
            {
                if (instance == null)
                {
                    instance = new DialUpUi();
                }

                return instance;
            }
        }

        #endregion Methods 
    }
}
