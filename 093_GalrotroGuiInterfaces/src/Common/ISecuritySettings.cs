/*
 * Wraps a profile's Galrotro.Data.Security setting as a single read-write property.
 */
using Galrotro.Data;

namespace Galrotro.Gui.Interfaces.Common
{
    public interface ISecuritySettings
    {
        Galrotro.Data.Security Security { get; set; }
    }
}
