/*
 * Exposes a single read-write Security value from Galrotro.Data.
 */
using Galrotro.Data;

namespace Galrotro.Contracts.Model
{
    public interface ISecuritySettings
    {
        Security Security { get; set; }
    }
}
