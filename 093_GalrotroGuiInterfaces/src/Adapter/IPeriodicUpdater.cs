/*
 * Pauses and resumes a periodic poll, and hands the updater to adapters through a write-only
 * property.
 */
namespace Galrotro.Gui.Interfaces.Adapter
{
    public interface IPeriodicUpdater
    {
        void SuspendM3Poll();
        void ResumeM3Poll();
    }

    public interface IPeriodicUpdaterProviderAdapter
    {
        IPeriodicUpdater PeriodicUpdater { set; }
    }
}
