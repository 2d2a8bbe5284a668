/*
 * Minimal command. Execute takes tag values as params, so a call with none passes an empty array.
 */
namespace Galrotro.Gui.Interfaces.Common
{
    public interface ICommand
    {
        void Execute(params object[] tag);
    }
}
