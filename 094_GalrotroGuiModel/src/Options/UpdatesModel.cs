namespace Galrotro.Gui.Model.Options
{
    using System;
    using System.Threading;
    using Galrotro.Base.Contracts;
    using Galrotro.Contracts.Model;
    using Galrotro.Core.Contracts;
    
    /// <summary>
    /// Presentation Model for Options dialog Updates tab.
    /// </summary>
    internal class UpdatesModel : OptionsModelBase, IUpdatesModel, Galrotro.Gui.Interfaces.Model.IUpdatesModel
    {
        #region Private fields.

        /// <summary>
        /// Connection detection instance. Used by UpdatesModel to perform product updates on demand.
        /// </summary>
        private readonly IEnhancedInternetDetection connectionDetectionCheck;

        /// <summary>
        /// Indicates if InternetAvailabilityCheckResult event is being handled or not.
        /// The value is being changed before event attach or detach only.
        /// </summary>
        private bool eventsAvailable;

        #endregion

        #region Constructors.

        /// <summary>
        /// Creates UpdatesModel instance.
        /// </summary>
        /// <param name="connectionDetectionCheck">Connection detection instance.</param>
        /// <param name="coreInstanceProvider">Instance provider providing access to the core. Needed to obtain modelLock.</param>
        public UpdatesModel(IEnhancedInternetDetection connectionDetectionCheck, ICoreInstanceProvider coreInstanceProvider)
            : base(coreInstanceProvider, L0LockMode.Updates)
        {
            this.connectionDetectionCheck = connectionDetectionCheck;
            // No handler is attached until CheckUpdatesNow is called.
            this.eventsAvailable = false;
        }

        #endregion

        #region Interface methods: IUpdatesModel.

        /// <summary>
        /// Gets false if product update is in progress, true otherwise.
        /// </summary>
        public override bool IsAvailable
        {
            // Update-related options are unavailable while the product lock for updating is held.
            get { return !this.coreGuiSeparation.EnvironmentDataGetInstanceProductLockUpdating; }            
        }

        /// <summary>
        /// Performs product updates, starts from internet availability check.
        /// </summary> 
        public void CheckUpdatesNow()
        {            
            // The add accessor ignores a second subscription while one is pending, so repeated
            // clicks before the result arrives attach the handler only once and start at most one
            // update.
            HandleInternetAvailabilityCheckResult += this.OnInternetAvailabilityCheckResult;
            // The result is delivered through InternetAvailabilityCheckResult, which must already
            // be attached at this point.
            this.connectionDetectionCheck.AsynchCheckForAccessToTheInternet(true);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets preference for product update before product start.
        /// </summary>
        public UpdateMode Updates
        {
            get
            {
                return this.coreGuiSeparation.MisaliaSettingsProfileUpdateMobileConnectUpdate;
            }

            set
            {
                this.coreGuiSeparation.MisaliaSettingsProfileUpdateMobileConnectUpdate = value;
            }
        }

        #endregion

        #region Private methods.

        /// <summary>
        /// Starts product update process.
        /// </summary>
        private void StartUpdateProcess()
        {
            // Current sync context is UI thread.
            SynchronizationContext sync = SynchronizationContext.Current;

            // Get software update object.
            IL0SwUpdate swUpdate = this.coreGuiSeparation.GetSwUpdate();

            // Attach event to perform actions when update service is not available.
            swUpdate.OnAsyncUpdateServiceNotConnected +=
                () =>
                {
                    // Force check for internet availability to repeat internet connectivity for service.
                    //// both checks are needed, because product update is 
                    //// performing its own check for internet availability.
                    sync.Post(
                        (object state) =>
                        {
                            // The posted call runs on the captured context, which is null when
                            // this method is not called from a thread with a synchronization
                            // context; the lambda would then throw.
                            this.connectionDetectionCheck.CheckGusAvailabilty();
                        },
                        null);
                };

            // Start product update.
            swUpdate.CheckUpdates(L0UpdateManagerMode.Visible);
        }

        /// <summary>
        /// Event which is raised by connectionDetectionCheck, return result of the internet availability operation.
        /// </summary>
        private event Action<bool> HandleInternetAvailabilityCheckResult
        {
            add
            {
                // Change status or return if event is already down.
                if (this.eventsAvailable)
                {
                    return;
                }

                // The flag is set before attaching, so it tracks the single pending subscription;
                // it is meant to be changed only here and in remove.
                this.eventsAvailable = true;
                this.connectionDetectionCheck.InternetAvailabilityCheckResult += value;
            }

            remove
            {
                // Change status or return if event is already up.
                if (!this.eventsAvailable)
                {
                    return;
                }

                // Remove only detaches when a subscription is recorded, so an unmatched removal is
                // a no-op instead of clearing the flag for a different handler.
                this.eventsAvailable = false;
                this.connectionDetectionCheck.InternetAvailabilityCheckResult -= value;
            }
        }

        /// <summary>
        /// Event handler for connectionDetectionCheck. Starts product updates if result is valid.
        /// </summary>
        /// <param name="result">The result of internet availability operation.</param>        
        private void OnInternetAvailabilityCheckResult(bool result)
        {
            // Detach before acting on the result so the handler fires once per request and a later
            // check, including the service re-check, cannot start another update.
            HandleInternetAvailabilityCheckResult -= this.OnInternetAvailabilityCheckResult;
            if (result)
            {
                this.StartUpdateProcess();
            }
        }

        #endregion
    }
}
