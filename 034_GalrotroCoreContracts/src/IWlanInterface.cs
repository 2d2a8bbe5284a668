using System;

namespace Galrotro.Core.Contracts
{
    /// <summary>
    /// This interface describes the wlan interface.
    /// </summary>
    public interface IWlanInterface : IInterface
    {
        /// <summary>
        /// Gets the unique id that identifies this interface.
        /// </summary>
        /// <value>
        /// The unique id.
        /// </value>
        Guid UniqueId { get; }

        /// <summary>
        /// Gets a value indicating whether this is a default wlan interface.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instnace is a default wlan interface; otherwise, <c>false</c>.
        /// </value>
        bool IsDefault { get; }

        /// <summary>
        /// Gets a value indicating whether radio is enabled.
        /// </summary>
        /// <value>
        /// <c>true</c> if radio is enabled; otherwise, <c>false</c>.
        /// </value>
        bool IsEnabled { get; }

        /// <summary>
        /// Sets the wlan interface object as default.
        /// </summary>
        void SetAsDefault();

        /// <summary>
        /// Invalidates the wlan interface object.
        /// </summary>
        void InvalidateObject();
    }
}
