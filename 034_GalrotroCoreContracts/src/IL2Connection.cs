/*
 * Base connection view with a module type, a name and a validity flag; IL2WlanConnection extends
 * it.
 */
using Galrotro.Data;

namespace Galrotro.Core.Contracts
{
    public interface IL2Connection
    {
        RankModuleType ModuleType { get; }
        string Name { get; }
        bool IsValidObject { get; }
    }
}
