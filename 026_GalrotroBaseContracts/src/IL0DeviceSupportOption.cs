using System.Collections.Generic;

namespace Galrotro.Base.Contracts
{
    /// <summary>
    /// All device support options for a specific library for a device
    /// </summary>
    public interface IL0DeviceSupportOption
    {
        /// <summary>
        /// The name of the library
        /// </summary>
        string LibraryName { get; }

        /// <summary>
        /// Gets a collection of preconditions to satisfy to identify the complete and proper support state
        /// </summary>
        /// <param name="preconditions">A collection which contains all preconditions on return</param>
        void GetPreconditions(IList<IL0DeviceSupportOptionPrecondition> preconditions);
    }
}
