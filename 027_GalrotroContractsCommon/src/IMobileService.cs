/*
 * Extends the radio service contract with read-only mobile network status, such as roaming and
 * access technology.
 */
using Galrotro.Data;
namespace Galrotro.Contracts.Common
{
    public interface IMobileService : IRadioService
    {
        bool HomeZoneIndicator { get; }
        bool Roaming { get; }
        Allowed NetworkRestriction { get; }
        ConnectionType RadioAccessTechnology { get; }
    }
}
