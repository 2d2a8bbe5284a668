/*
 * Read-only SIM identity values as strings, plus security and verification flags and a TFU-typed
 * value.
 */
using Galrotro.Data;

namespace Galrotro.Core.Contracts
{
    public interface IL2CoreSimInfo
    {
        string Imsi { get; }
        string IccId { get; }
        string HomeOperatorId { get; }
        bool SecurityIsUnknown { get; }
        TFU UltraCard { get; }
        string Msisdn { get; }
        bool Verified { get; }
    }
}
