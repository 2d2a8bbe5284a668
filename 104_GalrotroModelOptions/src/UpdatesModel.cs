/*
 * Drives the updates page. The update mode lives in the profile, and a manual check runs in two
 * asynchronous steps. CheckUpdatesNow subscribes a one-shot handler to the internet-availability
 * result and starts the check. When the result arrives, the handler unsubscribes and, if the
 * internet is reachable, starts an update check in notify mode.
 */
using Galrotro.Contracts.Model;
using System;
using System.Threading;
using Galrotro.UpdateManager;
using Galrotro.Base.Contracts;

namespace Galrotro.Model.Options
{
    using Data;

    internal class UpdatesModel : OptionsModelBase, IUpdatesModel
    {
        private readonly IEnhancedInternetDetection connectionDetectionCheck;
        /// <summary>
        /// Guards the private event so that at most one handler is attached to the detection check
        /// at a time.
        /// </summary>
        private bool eventsAvailable;

        public UpdatesModel(IEnhancedInternetDetection connectionDetectionCheck)
            : base(LockMode.LockUpdates)
        {
            this.connectionDetectionCheck = connectionDetectionCheck;
            this.eventsAvailable = false;
        }

        public override bool IsAvailable
        {
            get
            {
                return !EnvironmentData.GetInstance().Product.LockUpdating;
            }
        }

        public void CheckUpdatesNow()
        {
            // Repeated calls before a result arrives attach no second handler, but the
            // availability check is still started again.
            this.HandleInternetAvailabilityCheckResult += this.OnInternetAvailabiltyCheckResult;
            this.connectionDetectionCheck.AsynchCheckForAccessToTheInternet(true);
        }

        public UpdateMode Updates
        {
            get
            {
                var profile = DataAccessor.MisaliaSettings.Profile;
                var mode = profile.UpdateMobileConnect.Update;

                return mode;
            }

            set
            {
                var profile = DataAccessor.MisaliaSettings.Profile;
                profile.UpdateMobileConnect.Update = value;
            }
        }

        private void StartUpdateProcess()
        {
            // Captured here so the not-connected handler runs CheckGusAvailabilty through the
            // context that was current when the update started.
            var syncContext = SynchronizationContext.Current;

            var swUpdate = new SwUpdate(DataAccessor.MisaliaSettings.Profile.UpdateMobileConnect);

            swUpdate.OnAsyncUpdateServiceNotConnected += () =>
                                             syncContext.Post(state => this.connectionDetectionCheck.CheckGusAvailabilty(),
                                                 null);

            swUpdate.CheckUpdates(UpdateManagerMode.Notify);
        }

        private event Action<GenericEventArgs<bool>> HandleInternetAvailabilityCheckResult
        {
            add
            {
                // Only an add made while no handler is attached takes effect. A remove acts only
                // while one is attached, whatever delegate is passed.
                if (false == this.eventsAvailable)
                {
                    this.eventsAvailable = true;
                    this.connectionDetectionCheck.InternetAvailabiltyCheckResult += value;
                }
            }
            remove
            {
                if (true == this.eventsAvailable)
                {
                    this.eventsAvailable = false;
                    this.connectionDetectionCheck.InternetAvailabiltyCheckResult -= value;
                }
            }
        }

        private void OnInternetAvailabiltyCheckResult(GenericEventArgs<bool> result)
        {
            // Unsubscribing first makes the handler one-shot and lets the next CheckUpdatesNow
            // attach it again.
            this.HandleInternetAvailabilityCheckResult -= this.OnInternetAvailabiltyCheckResult;

            if (true == result.Value)
            {
                 this.StartUpdateProcess();
            }
        }
    }
}
