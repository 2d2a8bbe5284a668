/*
 * Wraps an optimiser fetched from the core instance provider as an options model: Finish calls its
 * UpdateTrafficOptimiser before the base finish, and the model counts as available only when that
 * optimiser exists and reports itself available.
 */
using Galrotro.Core.Contracts;
using Galrotro.Contracts.Common;
using Galrotro.Contracts.Model;
using Galrotro.Core.Contracts.Logging;
using Galrotro.Data;

namespace Galrotro.Model.Options
{
    internal class OptimisationModel : OptionsModelBase, IOptimisationModel, IOptionsModel
    {
        private IOptionTrafficOptimiser trafficOptimiser;

        public OptimisationModel(ICoreInstanceProvider coreInstanceProvider)
            : base(LockMode.WaitForContentSilently)
        {
            // The result may be null; Finish and IsAvailable both check for that.
            trafficOptimiser = coreInstanceProvider.GetInstanceOf<IOptionTrafficOptimiser>();
        }
        public IOptionTrafficOptimiser TrafficOptimizerOptions
        {
            get { return trafficOptimiser; }
        }

        public override void Finish()
        {

            if (trafficOptimiser != null)
            {
                trafficOptimiser.UpdateTrafficOptimiser();
            }
            base.Finish();
        }
        public override bool IsAvailable
        {
            get
            {
                // A null optimiser makes the model unavailable rather than throwing.
                return (trafficOptimiser != null && trafficOptimiser.IsAvailable);
            }
        }

    }

}
