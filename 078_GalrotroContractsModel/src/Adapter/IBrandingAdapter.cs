using System.Threading;

namespace Galrotro.Contracts.Adapter
{
    /// <summary>
    /// The branding model as the host sees it.
    /// </summary>
    public interface IBrandingAdapter
    {
        /// <summary>
        /// Receives the UI synchronization context; the property can only be set.
        /// </summary>
        SynchronizationContext SyncContext { set; }

        /// <summary>
        /// Rebuilds the branding elements.
        /// </summary>
        void SetBrandingElements();
    }
}
