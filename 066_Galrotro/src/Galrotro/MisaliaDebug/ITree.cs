/*
 * Exposes only a settable checked state.
 */
namespace Galrotro.MisaliaDebug
{
    public interface ITree
    {
        bool IsChecked { get; set; }
    }
}
