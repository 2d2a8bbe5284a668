using System.Collections.Generic;

namespace Galrotro.Base.Contracts
{
    /// <summary>
    /// A firmware supported composite GSM device used for internet access
    /// </summary>
    public interface IL0CompositeDevice
    {
        /// <summary>
        /// The manufacturer as a string
        /// </summary>
        string Manufacturer { get; }

        /// <summary>
        /// The reference as a string
        /// </summary>
        string Reference { get; }

        /// <summary>
        /// The instance id of the parent composite USB bus device as a string
        /// </summary>
        string ParentInstanceId { get; }

        /// <summary>
        /// Gets a collection of modem instance ids
        /// </summary>
        /// <param name="instanceIds">The collection that contains all resulting modem instance ids on return</param>
        void GetModems(IList<string> instanceIds);

        /// <summary>
        /// Gets a collection of network adapter instance ids
        /// </summary>
        /// <param name="instanceIds">The collection that contains all resulting network adapter instance ids on return</param>
        void GetNetworkAdapters(IList<string> instanceIds);

        /// <summary>
        /// Gets a collection of serial port instance ids
        /// </summary>
        /// <param name="instanceIds">The collection that contains all resulting serial port instance ids on return</param>
        void GetPorts(IList<string> instanceIds);
    }
}
