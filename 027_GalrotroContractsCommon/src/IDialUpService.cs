/*
 * Read-only network availability texts and a flag for whether profiles are available.
 */
namespace Galrotro.Contracts.Common
{
    public interface IDialUpService
    {
        string NoAvailableNetworks { get; }

        string AvailableNetworks { get; }

        bool AvailableProfiles { get; }
    }
}
