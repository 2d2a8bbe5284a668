/*
 * Read-only view of a named interface, with a validity flag.
 */
namespace Galrotro.Core.Contracts
{
    public interface IInterface
    {
        string Name { get; }
        bool IsValidObject { get; }
    }
}
