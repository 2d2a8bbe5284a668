using System;

namespace Galrotro.Core.Contracts
{
    /// <summary>
    /// This interface describes the lan interface.
    /// </summary>
    public interface ILanInterface : IInterface
    {
        /// <summary>
        /// Gets the unique id that identifies this interface.
        /// </summary>
        /// <value>
        /// The unique id.
        /// </value>
        Guid UniqueId { get; }

        /// <summary>
        /// Invalidates the lan interface object.
        /// </summary>
        void InvalidateObject();
    }
}
