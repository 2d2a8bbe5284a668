/*
 * Adds a non-nullable preference and mode to the base connection profile.
 */
namespace Galrotro.Core.Contracts
{
    public interface IL2WlanConnectionProfile : IConnectionProfile
    {
        bool Preferred { get; }
        L2WlanConnectionProfileMode ProfileMode { get; }
    }
}
