using Galrotro.Gui.Interfaces.Adapter;

namespace Galrotro.Gui.Model.PrepayTopUp
{
    internal partial class PrepayTopUpModel
    {
        /// <summary>
        /// Handed over by the host (IPrepayTopUpAdapter, IPeriodicUpdaterProviderAdapter).
        /// </summary>
        public IPeriodicUpdater PeriodicUpdater
        {
            set { periodicUpdater = value; }
        }
    }
}
