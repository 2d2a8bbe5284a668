/*
 * Command contract whose Execute takes any number of untyped arguments, including none.
 */
namespace Galrotro.Contracts.Common
{
    public interface ICommand
    {
        void Execute(params object[] tag);        
    }
}
