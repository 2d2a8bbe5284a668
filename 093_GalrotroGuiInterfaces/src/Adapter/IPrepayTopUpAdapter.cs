namespace Galrotro.Gui.Interfaces.Adapter
{
    /// <summary>
    /// The prepay top-up model as the host sees it: it is handed the periodic updater.
    /// </summary>
    public interface IPrepayTopUpAdapter
    {
        IPeriodicUpdater PeriodicUpdater { set; }
    }
}
