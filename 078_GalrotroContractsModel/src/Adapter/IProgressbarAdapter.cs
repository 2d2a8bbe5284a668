using Galrotro.Contracts.Model;
using Galrotro.Core.Contracts;
using Galrotro.Data;

namespace Galrotro.Contracts.Adapter
{
    /// <summary>
    /// Shows and removes progress bars, each keyed by bar type.
    /// </summary>
    public interface IProgressbarAdapter
    {
        /// <summary>
        /// Told when the next progress bar ends.
        /// </summary>
        IProgressObserver ProgressObserver { set; }

        void ShowProgressbar(ProgressbarType type, ServiceType serviceType, string text);

        void ShowGenericProgressBar(ProgressbarType type, string text);

        void RemoveProgressbar(ProgressbarType type);

        /// <summary>
        /// Removes the bar on the thread that owns it.
        /// </summary>
        void RemoveProgressbarSynchronized(ProgressbarType type);
    }
}
