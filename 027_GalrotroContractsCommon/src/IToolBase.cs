/*
 * Minimal tool state: Enabled and Visible, both readable and writable.
 */
namespace Galrotro.Contracts.Common
{
    public interface IToolBase
    {
        bool Enabled { get; set; }
        bool Visible { get; set; }
    }
}
