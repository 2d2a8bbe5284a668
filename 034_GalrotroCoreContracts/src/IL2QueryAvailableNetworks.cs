using System;

namespace Galrotro.Core.Contracts
{
    public interface IL2QueryAvailableNetworks
    {
        /// <summary>
        /// Results arrive through L2OnQueryAvailableNetworks, not as a return value.
        /// </summary>
        void QueryAvailableNetworks(L2NetworkQueryType type);

        void StopQueryAvailableNetworks();

        /// <summary>
        /// Occurs when available networks are checked.
        /// </summary>
        event Action<L2OnQueryAvailableNetworksEventArgs> L2OnQueryAvailableNetworks;
    }

    /// <summary>
    /// Unknown is zero, so an unset value of this type reads as Unknown rather than as a real
    /// trigger.
    /// </summary>
    public enum L2NetworkQueryType
    {
        Unknown = 0,

        /// <summary>
        /// Executed when manual search from a manual connection attempt
        /// </summary>
        ManualSearch = 1,

        /// <summary>
        /// Executed on timeout of a first network available request
        /// </summary>
        FirstNwAvailableTimeout = 2,


    }
}
