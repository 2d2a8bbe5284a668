/*
 * Adds a settable Expanded flag.
 */
namespace Galrotro.Base.Contracts
{
    public interface IL0ServiceModuleExtension
    {
        bool Expanded { get; set; }
    }
}
